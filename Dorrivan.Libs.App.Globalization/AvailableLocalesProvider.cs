/*
 * Reads the Locale elements under the root of an XML document from the injected provider and turns
 * each into a Locale. The locales are cached on the first call. GetAvailableLocales only reads the
 * document while the cache is null. After that it returns copies of the cached list, so later
 * changes to the document are not seen.
 */
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorrivan.Libs.App.Globalization
{
    public class AvailableLocalesProvider : IAvailableLocalesProvider
    {
        private readonly IXDocumentProvider _xDocumentProvider;
        /// <summary>
        /// Null means not yet loaded. LoadLocalesFromFile sets it to an empty list before parsing,
        /// so a document with no locales still counts as loaded.
        /// </summary>
        private List<Locale> _locales;

        public AvailableLocalesProvider(IXDocumentProvider xDocumentProvider)
        {
            _xDocumentProvider = xDocumentProvider;
        }

        public Locale[] GetAvailableLocales()
        {
            // A document without Locale elements gives an empty list.
            if (!LocalesAreLoaded())
            {
                LoadLocalesFromFile();
            }

            return this.GetLoadedLocales();
        }

        private static bool GetBoolValueOrFalse(XElement localeElement, string name)
        {
            var attribute = localeElement.Attribute(name)?.Value;

            // A missing attribute, or text that bool.TryParse rejects such as "yes", gives false.
            // TryParse ignores case, so "True" and "true" both give true.
            if (attribute != null && bool.TryParse(attribute, out var result))
            {
                return result;
            }

            return false;
        }

        private static string? GetStringValueOrNull(XElement localeElement, string name)
        {
            return localeElement.Attribute(name)?.Value;
        }

        private void AddLocale(Locale locale)
        {
            if (_locales == null)
            {
                _locales = new List<Locale>();
            }

            _locales.Add(locale);
        }

        private Locale[] GetLoadedLocales()
        {
            // ToArray builds a new array on each call, so a caller changing the returned array
            // does not change the cache.
            return _locales!.ToArray();
        }

        private IEnumerable<XElement> GetLocaleElements(XDocument xDocument)
        {
            // Takes only direct children of the root named Locale, so nested Locale elements are
            // ignored.
            return xDocument.Root?.Elements("Locale") ?? Enumerable.Empty<XElement>();
        }

        private XDocument? GetXDocument()
        {
            return _xDocumentProvider.GetXDocument();
        }

        private void LoadLocalesFromFile()
        {
            var doc = GetXDocument();
            _locales = new List<Locale>();

            foreach (var localeElement in GetLocaleElements(doc!))
            {
                var parsedLocale = ParseLocale(localeElement);
                AddLocale(parsedLocale);
            }
        }

        private bool LocalesAreLoaded()
        {
            return _locales != null;
        }

        private Locale ParseLocale(XElement localeElement)
        {
            var name = GetStringValueOrNull(localeElement, "name");
            var language = GetStringValueOrNull(localeElement, "language");

            // For example, default="true" produces a default locale. A missing name or language
            // attribute is passed on as null.
            if (GetBoolValueOrFalse(localeElement, "default"))
            {
                return Locale.CreateDefault(language!, name!);
            }

            return Locale.Create(language!, name!);
        }
    }
}
