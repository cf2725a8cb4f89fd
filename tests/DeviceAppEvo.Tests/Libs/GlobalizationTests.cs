/*
 * Covers localized strings, text placeholders and locale lists. An in-memory factory serves XML
 * texts keyed by file names such as Strings_DE.xml. The localized document provider picks the file
 * for the locale of a test locale provider and reloads it when that provider raises LocaleChanged.
 * The string localizer reads keys from that document, and the text localizer fills {{L:key}}
 * placeholders through it.
 */
using System.Collections.Generic;
using System.IO;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.Globalization;
using Dorrivan.Libs.App.Globalization.Contracts;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class GlobalizationTests
    {
        /// <summary>
        /// Only Strings has a German file, while Errors exists in English only, which the fallback
        /// test relies on. The English Hello sits inside a Group, so keys are expected to be found
        /// below the root's direct children too.
        /// </summary>
        private static readonly XmlDocumentFactory Texts = new XmlDocumentFactory(new Dictionary<string, string>
        {
            ["Strings_DE.xml"] = "<Texts><Text key='Hello'>Hallo</Text></Texts>",
            ["Strings_EN.xml"] = "<Texts><Group><Text key='Hello'>Hello</Text></Group><Text key='Blank'> </Text></Texts>",
            ["Errors_EN.xml"] = "<Texts><Text key='E'>Error</Text></Texts>",
        });

        private static StringLocalizer Localizer(string file, TestLocaleProvider locale) =>
            new StringLocalizer(new LocalizedResourceDocumentProvider(Texts, file, locale), locale);

        /// <summary>
        /// "fr" has no Strings file and is expected to fall back to German.
        /// </summary>
        [Theory]
        [InlineData("en", "Hello")]
        [InlineData("fr", "Hallo")]
        public void Strings_come_in_the_current_language_or_the_german_fallback(string language, string expected)
        {
            Assert.Equal(expected, Localizer("Strings", new TestLocaleProvider(language)).GetString("Hello"));
        }

        [Fact]
        public void A_locale_change_reloads_the_strings_and_unknown_or_blank_keys_give_empty()
        {
            var locale = new TestLocaleProvider("de");
            var localizer = Localizer("Strings", locale);

            // Changing the locale after construction is expected to reload the English file
            // through the LocaleChanged event.
            locale.SetLocale(Locale.Create("en"));

            Assert.Equal("Hello", localizer.GetString("Hello"));
            // A whitespace-only text and an unknown key both give an empty string.
            Assert.Equal(string.Empty, localizer.GetString("Blank"));
            Assert.Equal(string.Empty, localizer.GetString("Missing"));
        }

        [Fact]
        public void A_language_without_file_or_fallback_keeps_the_loaded_document()
        {
            var locale = new TestLocaleProvider("en");
            var document = new LocalizedResourceDocumentProvider(Texts, "Errors", locale);

            // For "fr" there is neither an Errors file nor a German one, so the reload throws out
            // of the event call. The document loaded before then stays in place.
            Assert.Throws<FileNotFoundException>(() => locale.SetLocale(Locale.Create("fr")));

            Assert.Equal("Error", document.GetXDocument().Root.Value);
        }

        [Fact]
        public void Text_placeholders_are_filled_from_the_strings()
        {
            var localizer = Localizer("Strings", new TestLocaleProvider("de"));
            var textLocalizer = new TextLocalizer(new LocalizableFieldFactory(localizer));

            // Every occurrence of the placeholder is replaced, not only the first.
            Assert.Equal("<p>Hallo Welt, Hallo</p>", textLocalizer.LocalizeText("<p>{{L:Hello}} Welt, {{L:Hello}}</p>"));
        }

        [Fact]
        public void Available_locales_are_read_with_their_default_flag()
        {
            // The default flag is expected true for 'true' and false for 'yes'. An empty Locales
            // element gives an empty list.
            var locales = new AvailableLocalesProvider(new XmlDocumentProvider(
                "<Locales><Locale language='de' name='Deutsch' default='true'/><Locale language='en' name='English' default='yes'/></Locales>"))
                .GetAvailableLocales();

            Assert.Equal(new[] { "de", "en" }, new[] { locales[0].Language, locales[1].Language });
            Assert.Equal(new[] { true, false }, new[] { locales[0].IsDefault, locales[1].IsDefault });
            Assert.Empty(new AvailableLocalesProvider(new XmlDocumentProvider("<Locales/>")).GetAvailableLocales());
        }

        [Theory]
        [InlineData("de-AT (Deutsch)", "de", "Deutsch")]
        [InlineData("en", "en", null)]
        public void Locales_are_parsed_from_text(string text, string language, string name)
        {
            var locale = Locale.Parse(text);

            Assert.Equal((language, name), (locale.Language, locale.Name));
        }
    }
}
