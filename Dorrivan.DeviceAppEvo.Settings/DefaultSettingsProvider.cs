/*
 * Builds the app's default Settings from an XML document supplied by a named, injected provider.
 * The document is read and mapped only on the first GetSettings call, through a Lazy. Each
 * property comes from the value attribute of a child of the root Settings element with the same
 * name; a missing attribute leaves the property at its default.
 */
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Settings.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.FileIO.Contracts;
using System;
using System.Xml.Linq;
using Unity;

namespace Dorrivan.DeviceAppEvo.Settings
{
    public class DefaultSettingsProvider : IDefaultSettingsProvider
    {
        #region Fields

        /// <summary>
        /// Lazy's default thread-safe mode runs LoadFromDocument at most once, and an exception it
        /// throws is cached and rethrown on later reads.
        /// </summary>
        private readonly Lazy<Core.Settings> _lazySettings;
        private readonly IXDocumentProvider _xDocumentProvider;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Unity injects the provider registered under the name SettingsResourceDocument, not the
        /// default registration.
        /// </summary>
        public DefaultSettingsProvider([Dependency("SettingsResourceDocument")]IXDocumentProvider xDocumentProvider)
        {
            // Creating the Lazy before the provider is assigned works because LoadFromDocument
            // runs only when Value is first read.
            _lazySettings = new Lazy<Core.Settings>(LoadFromDocument);
            _xDocumentProvider = xDocumentProvider;
        }

        #endregion Constructors

        #region Methods

        public Core.Settings GetSettings()
        {
            var result = _lazySettings.Value;
            return result;
        }

        /// <summary>
        /// Convert.ChangeType parses the attribute text; for bool, "true" gives true and unparsable
        /// text throws FormatException. Null text cannot become a value type, so callers check
        /// HasValue first.
        /// </summary>
        private static T GetValue<T>(XDocument document, string elementName) =>
            (T)Convert.ChangeType(document.Element("Settings")?.Element(elementName)?.Attribute("value")?.Value, typeof(T));

        private static bool HasValue(XDocument document, string elementName) =>
            document.Element("Settings")?.Element(elementName)?.Attribute("value") != null;

        /// <summary>
        /// A null attribute of "true" yields null even when a value attribute is present.
        /// </summary>
        private static bool IsNull(XDocument document, string elementName)
        {
            var attrib = document.Element("Settings")?.Element(elementName)?.Attribute("null");
            return attrib != null && (bool)Convert.ChangeType(attrib.Value, typeof(bool));
        }

        private T GetReferenceTypeValue<T>(XDocument document, string elementName)
            where T : class =>
            HasValue(document, elementName) && !IsNull(document, elementName)
            ? GetValue<T>(document, elementName)
            : default;

        /// <summary>
        /// Value types have no null marker, so only a missing value attribute falls back to
        /// default, e.g. false for bool.
        /// </summary>
        private T GetValueTypeValue<T>(XDocument document, string elementName) =>
            HasValue(document, elementName)
            ? GetValue<T>(document, elementName)
            : default;

        private Core.Settings LoadFromDocument()
        {
            var document = _xDocumentProvider.GetXDocument();
            // Element names come from SettingsBase property names via nameof, so renaming a
            // property changes which element is read.
            var result = new Core.Settings
            {
                ServiceContact = GetReferenceTypeValue<Libs.App.Core.Contact>(document, nameof(SettingsBase.ServiceContact)),
                NotificationsEnabled = GetValueTypeValue<bool>(document, nameof(SettingsBase.NotificationsEnabled)),
                EnableLogging = GetValueTypeValue<bool>(document, nameof(SettingsBase.EnableLogging)),
                IsFirstLaunch = GetValueTypeValue<bool>(document, nameof(SettingsBase.IsFirstLaunch)),
                Language = GetReferenceTypeValue<string>(document, nameof(SettingsBase.Language)),
                EnableCrashLog = GetValueTypeValue<bool>(document, nameof(SettingsBase.EnableCrashLog))
            };
            return result;
        }
        #endregion Methods
    }
}
