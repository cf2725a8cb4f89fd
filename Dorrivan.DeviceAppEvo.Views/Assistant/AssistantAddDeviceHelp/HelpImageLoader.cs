/*
 * Loads the help images for a given type from an XML resource, using the document for the current
 * settings locale and falling back to the default locale's document when that one is absent. The
 * name builder turns the type and locale into a file name, the resource factory tries to open that
 * file, and each direct child of the document's root is passed to the parser. Parsing is lazy, so
 * elements are only read once the returned sequence is enumerated.
 */
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Unity;

namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp
{
    internal class HelpImageLoader
    {
        private readonly Locale _defaultLocale;
        private readonly ILocaleProvider _localeProvider;
        private readonly HelpImagesDocumentNameBuilder _helpImagesDocumentNameBuilder;
        private readonly HelpImageParser _helpImageParser;
        private readonly IResourceXDocumentFactory _documentFactory;

        public HelpImageLoader(
            [Dependency("SettingsLocaleProvider")] ILocaleProvider localeProvider,
            HelpImagesDocumentNameBuilder helpImagesDocumentNameBuilder,
            [Dependency("DefaultLocale")] Locale defaultLocale,
            IResourceXDocumentFactory documentFactory,
            HelpImageParser helpImageParser)
        {
            _localeProvider = localeProvider;
            _helpImagesDocumentNameBuilder = helpImagesDocumentNameBuilder;
            _defaultLocale = defaultLocale;
            _documentFactory = documentFactory;
            _helpImageParser = helpImageParser;
        }

        /// <summary>
        /// For example, type "Premium" with locale language "de" tries "PremiumHelpImages_DE.xml"
        /// first, then the default locale's file; result is set by whichever callback finds a
        /// document.
        /// </summary>
        public IEnumerable<HelpImage> GetHelpImages(string type)
        {
            Locale currentLocale = _localeProvider.GetLocale();

            IEnumerable<HelpImage> result = null;

            LoadLocalizedFile(type, currentLocale,
                document => result = ParseHelpImages(document),
                () =>
                {
                    LoadLocalizedFile(type, _defaultLocale,
                        document => result = ParseHelpImages(document),
                        () =>
                        {
                            // Reached only when neither the current nor the default locale has a
                            // document, so the caller gets an exception instead of a null result.
                            throw new Exception();
                        });
                });

            return result;
        }

        /// <summary>
        /// This is an iterator, so each enumeration of the result parses the elements again and
        /// calls the localizer again.
        /// </summary>
        private IEnumerable<HelpImage> ParseHelpImages(XDocument document)
        {
            foreach (var element in GetElementsBelowRoot(document))
            {
                yield return _helpImageParser.ParseFromXElement(element);
            }
        }

        private IEnumerable<XElement> GetElementsBelowRoot(XDocument document)
        {
            // A document without a root yields an empty sequence instead of throwing; nested
            // elements below the root's children are not read.
            return document.Root?.Elements() ?? Enumerable.Empty<XElement>();
        }

        /// <summary>
        /// Exactly one of the two callbacks runs, depending on whether the factory can create the
        /// document.
        /// </summary>
        private void LoadLocalizedFile(string baseName, Locale locale, 
            Action<XDocument> onLoadedFile,
            Action onFileNotFound)
        {
            var fileName = _helpImagesDocumentNameBuilder.BuildName(baseName, locale);

            if (_documentFactory.TryCreateDocument(fileName, out var documentProvider))
            {
                onLoadedFile(documentProvider.GetXDocument());
            }
            else
            {
                onFileNotFound();
            }
        }
    }
}
