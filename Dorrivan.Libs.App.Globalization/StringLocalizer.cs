using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorrivan.Libs.App.Globalization
{
    /// <summary>
    /// Builds a key-to-text dictionary from every Text element in the localized document and
    /// answers lookups from it. The constructor subscribes to LocaleChanged and loads the strings
    /// at once. Each locale change rebuilds the whole dictionary, replacing the old one.
    /// </summary>
    public sealed class StringLocalizer : IStringLocalizer
    {
        private readonly IXDocumentProvider _localizedDocumentProvider;
        private readonly ILocaleProvider _localeProvider;
        private Dictionary<string, string>? _dictionary;

        public StringLocalizer(IXDocumentProvider localizedDocumentProvider, IUpdateableLocaleProvider localeProvider)
        {
            localeProvider.LocaleChanged += OnLocaleChanged;

            _localizedDocumentProvider = localizedDocumentProvider;
            _localeProvider = localeProvider;

            InitializeStrings();
        }

        public string GetString(string key)
        {
            if (_dictionary != null && _dictionary.ContainsKey(key))
            {
                return _dictionary[key];
            }

            // An unknown key and a missing document both give an empty string, never null.
            return string.Empty;
        }

        private static bool IsValidDictionaryEntry(XElement? e)
        {
            // An entry needs a non-blank key attribute and non-blank text. For example, <Text
            // key="a"> </Text> is skipped. Value joins the text of all descendants.
            return !string.IsNullOrWhiteSpace(e?.Attribute("key")?.Value) && !string.IsNullOrWhiteSpace(e.Value);
        }

        private static string GetValue(XElement element)
        {
            return element.Value;
        }

        private static string GetKey(XElement element)
        {
            return element.Attribute("key")!.Value;
        }

        private void OnLocaleChanged(Locale obj)
        {
            InitializeStrings();
        }

        private void InitializeStrings()
        {
            _localeProvider.GetLocale();
            _dictionary = ParseEntriesFromDocument(_localizedDocumentProvider.GetXDocument());
        }

        private Dictionary<string, string>? ParseEntriesFromDocument(XDocument? languageDocument)
        {
            if (languageDocument == null)
            {
                // A null document leaves the dictionary null, so GetString returns an empty string
                // for every key until a later reload.
                return null;
            }

            // When two valid Text elements share a key, the first one in document order is kept.
            return languageDocument.Descendants("Text").Where(IsValidDictionaryEntry).GroupBy(GetKey).ToDictionary(g => g.Key, g => GetValue(g.First()));
        }
    }
}
