/*
 * Loads a language-specific embedded XML resource and keeps it current as the locale changes. The
 * constructor and each LocaleChanged event run InitializeDocument, which builds a name such as
 * Texts_EN.xml from the base file name and current language, asks the resource factory for it, and
 * falls back to the DE variant. The found inner provider is held in _xDocumentProvider, and all
 * public reads and copies are delegated to it.
 */
using System.IO;
using System.Xml.Linq;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.Libs.App.FileIO
{
    public class LocalizedResourceDocumentProvider : IXDocumentProvider, IDocumentProvider, IStringDocumentProvider
    {
        public string FallbackLanguage { get; } = "DE";

        private readonly IResourceXDocumentFactory _resourceXDocumentFactory;
        private readonly string _fileName;
        private readonly ILocaleProvider _localeProvider;

        private string _language;
        private IXDocumentProvider _xDocumentProvider;
        private readonly string _defaultExtension = ".xml";

        /// <summary>
        /// Because InitializeDocument runs here, construction throws FileNotFoundException when
        /// neither the current-language resource nor the fallback resource exists.
        /// </summary>
        public LocalizedResourceDocumentProvider(IResourceXDocumentFactory resourceXDocumentFactory, string fileName, IUpdateableLocaleProvider localeProvider)
        {
            localeProvider.LocaleChanged += OnLocaleChanged;
            _resourceXDocumentFactory = resourceXDocumentFactory;
            _fileName = fileName;
            _localeProvider = localeProvider;
            InitializeDocument();
        }

        public void CopyToFolder(string folder, bool overwrite)
        {
            _xDocumentProvider.CopyToFolder(folder, overwrite);
        }

        public XDocument GetXDocument()
        {
            return _xDocumentProvider.GetXDocument();
        }

        public string GetStringDocument()
        {
            // Only inner providers that also implement IStringDocumentProvider can supply raw
            // text; any other kind raises InvalidOperationException.
            if (!(_xDocumentProvider is IStringDocumentProvider stringDocumentProvider))
            {
                throw new System.InvalidOperationException("Can't get the string contents from the resource document.");
            }
            return stringDocumentProvider.GetStringDocument();
        }

        private void InitializeDocument()
        {
            string currentLanguage = GetCurrentLanguage();
            // With locale language "en" and file name "Texts.xml", this looks up Texts_EN.xml; if
            // that is absent, the next call tries Texts_DE.xml.
            if (!_resourceXDocumentFactory.TryCreateDocument(GetFilenameForLanguage(_fileName, currentLanguage), out var xDocumentProvider))
            {
                _resourceXDocumentFactory.TryCreateDocument(GetFilenameForFallbackLanguage(_fileName), out xDocumentProvider);
                // On a later locale change this throw leaves the previously loaded document in
                // place, because only a found document replaces it.
                if (xDocumentProvider == null)
                {
                    throw new FileNotFoundException("File not found", _fileName);
                }
            }
            _xDocumentProvider = xDocumentProvider;
        }

        private string GetFilenameForFallbackLanguage(string baseFileName)
        {
            return GetFilenameForLanguage(baseFileName, FallbackLanguage);
        }

        /// <summary>
        /// Path.GetFileNameWithoutExtension drops any directory part, so "res/Texts.xml" with
        /// language "fr" becomes "Texts_FR.xml"; the language is upper-cased before joining.
        /// </summary>
        private string GetFilenameForLanguage(string baseFileName, string language)
        {
            string extension = GetExtension(baseFileName);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(baseFileName);
            _language = language.ToUpper();
            var localizedFileName = fileNameWithoutExtension + "_" + _language + extension;
            return localizedFileName;
        }

        private string GetExtension(string moduleFileName)
        {
            var extension = Path.GetExtension(moduleFileName);
            // A base name with no extension gets .xml, so "Texts" becomes "Texts_EN.xml".
            if (string.IsNullOrWhiteSpace(extension))
            {
                return _defaultExtension;
            }
            return extension;
        }

        private string GetCurrentLanguage()
        {
            if (_localeProvider == null)
            {
                return FallbackLanguage.ToUpper();
            }
            // Only the language part of the locale is used, upper-cased to match the resource
            // naming.
            return _localeProvider.GetLocale().Language.ToUpper();
        }

        /// <summary>
        /// The locale argument is not used; InitializeDocument reads the language back from the
        /// locale provider.
        /// </summary>
        private void OnLocaleChanged(Locale locale)
        {
            InitializeDocument();
        }
    }
}
