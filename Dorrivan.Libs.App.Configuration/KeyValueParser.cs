/*
 * Reads configuration from an XML document supplied by IXDocumentProvider: the root element's
 * "default" attribute and the key and value attributes of each direct KeyValuePair child. Every
 * property read and every Parse call fetches the document again from the provider. Parse refills
 * one shared list and returns an array copy of it, so callers do not hold the internal list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dorrivan.Libs.App.Configuration.Contracts;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using KeyValuePair = Dorrivan.Libs.App.Configuration.Contracts.KeyValuePair;

namespace Dorrivan.Libs.App.Configuration
{
    public class KeyValueParser : IKeyValueParser
    {
        private readonly IXDocumentProvider _xDocumentProvider;
        private readonly List<KeyValuePair> _keyValuePairs = new List<KeyValuePair>();

        public KeyValueParser(IXDocumentProvider xDocumentProvider)
        {
            _xDocumentProvider = xDocumentProvider;
        }
        
        public string Default
        {
            get
            {
                XAttribute elem = _xDocumentProvider
                    .GetXDocument()
                    .Root?
                    .Attribute("default");
                
                if (elem != null)
                {
                    return elem.Value;
                }
                
                // Callers are expected to check HasDefault first, as ConfigDictionary does.
                throw new InvalidOperationException();
            }
        }
        
        public bool HasDefault
        {
            get
            {
                var val = _xDocumentProvider
                    .GetXDocument()
                    .Root?
                    .Attribute("default");

                return val != null;
            }
        }


        /// <summary>
        /// Reads the pairs anew on each call.
        /// </summary>
        public KeyValuePair[] Parse()
        {
            // Clearing the list stops repeated calls from returning pairs left over from earlier
            // parses.
            _keyValuePairs.Clear();
            foreach (XElement keyValuePairElement in GetKeyValuePairs())
            {
                ParseKeyValuePair(keyValuePairElement);
            }

            return _keyValuePairs.ToArray();
        }

        private IEnumerable<XElement> GetKeyValuePairs()
        {
            // A document with no root yields an empty sequence, so Parse returns an empty array.
            // The element name is matched exactly.
            return _xDocumentProvider.GetXDocument().Root?
                .Elements("KeyValuePair") ?? Array.Empty<XElement>();
        }

        private void ParseKeyValuePair(XElement keyValuePairElement)
        {
            var key = keyValuePairElement.Attribute("key");
            var value = keyValuePairElement.Attribute("value");

            // An element missing either attribute is skipped silently rather than reported.
            if (key != null && value != null)
            {
                _keyValuePairs.Add(new KeyValuePair(key.Value, value.Value));
            }
        }
    }
}
