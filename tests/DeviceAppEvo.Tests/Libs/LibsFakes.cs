/*
 * Shared fakes for the library tests. They provide documents parsed from inline XML, a set of such
 * documents keyed by file name, and a locale provider that tests set directly. They also provide
 * platform folders rooted in one temporary folder, and a helper that fills a Unity container from
 * module registrations. The locale provider raises its event synchronously inside SetLocale and
 * RefreshLocale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.PlatformValues.Contracts;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;

namespace DeviceAppEvo.Tests.Libs
{
    /// <summary>Test helpers: documents from inline XML, a settable locale, modules in a container.</summary>
    internal class XmlDocumentProvider : IXDocumentProvider
    {
        private readonly string _xml;

        public XmlDocumentProvider(string xml) => _xml = xml;

        /// <summary>
        /// Parses the text on every call, so each caller gets its own document.
        /// </summary>
        public XDocument GetXDocument() => XDocument.Parse(_xml);

        public void CopyToFolder(string folder, bool overwrite) => throw new NotSupportedException();
    }

    /// <summary>Serves inline XML documents by file name, as the embedded resources would be.</summary>
    internal class XmlDocumentFactory : IResourceXDocumentFactory
    {
        private readonly Dictionary<string, string> _files;

        public XmlDocumentFactory(Dictionary<string, string> files) => _files = files;

        /// <summary>
        /// An unknown name gives false and a null provider, which lets callers try another file.
        /// </summary>
        public bool TryCreateDocument(string fileName, out IXDocumentProvider xDocumentProvider)
        {
            xDocumentProvider = _files.TryGetValue(fileName, out var xml) ? new XmlDocumentProvider(xml) : null;
            return xDocumentProvider != null;
        }

        /// <summary>
        /// Unlike TryCreateDocument, an unknown name throws KeyNotFoundException from the
        /// dictionary indexer.
        /// </summary>
        public IXDocumentProvider CreateDocument(string fileName) => new XmlDocumentProvider(_files[fileName]);

        /// <summary>
        /// Assembly and namespace are ignored, so lookup goes by file name only.
        /// </summary>
        public bool TryCreateDocument(Assembly assembly, string @namespace, string fileName, out IXDocumentProvider xDocumentProvider) =>
            TryCreateDocument(fileName, out xDocumentProvider);

        public IXDocumentProvider CreateDocument(Assembly assembly, string @namespace, string fileName) => CreateDocument(fileName);
    }

    internal class TestLocaleProvider : IUpdateableLocaleProvider
    {
        private Locale _locale;

        public TestLocaleProvider(string language) => _locale = Locale.Create(language);

        public event Action<Locale> LocaleChanged;

        public Locale GetLocale() => _locale;

        /// <summary>
        /// The locale is stored before the event fires, so handlers calling GetLocale see the new
        /// value. An exception from a handler reaches the caller of SetLocale after the locale has
        /// already changed.
        /// </summary>
        public void SetLocale(Locale locale)
        {
            _locale = locale;
            LocaleChanged?.Invoke(locale);
        }

        /// <summary>
        /// Raises the event again with the unchanged locale, so listeners reload.
        /// </summary>
        public void RefreshLocale() => LocaleChanged?.Invoke(_locale);
    }

    /// <summary>The app's folders under one temporary folder.</summary>
    internal class TestPlatformValues : IPlatformValues
    {
        private readonly string _folder;

        public TestPlatformValues(string folder) => _folder = folder;

        public string AppBaseFolder => _folder;

        public string PublicExternalFilesDir => _folder;

        public string ImageFolderPath => Path.Combine(_folder, "img");

        /// <summary>
        /// Private external files go straight into the root folder, while images go into its "img"
        /// subfolder.
        /// </summary>
        public string GetPrivateExternalFileName(string baseFileName) => Path.Combine(_folder, baseFileName);

        public string GetVersion() => "1.0";
    }

    internal static class Modules
    {
        /// <summary>A container with the modules' registrations, as the app's module catalog makes them.</summary>
        public static IContainerExtension Load(params IModule[] modules)
        {
            // Each call makes a new container, so registrations made in one test don't reach
            // another. Only RegisterTypes is called and OnInitialized is not, so the modules are
            // registered but not initialized.
            var container = new UnityContainerExtension();
            foreach (var module in modules)
            {
                module.RegisterTypes(container);
            }
            return container;
        }
    }
}
