/*
 * Checks the app assembly's embedded resources by loading them through the same library classes
 * the app uses: texts per language, device mappings and images, default settings, locales and the
 * HTML documents. General resources come from the Resources namespace and texts from its Texts
 * sub-namespace. Text keys are found by scanning the solution's source folders with regular
 * expressions, so the key test fails whenever code, XAML, an enum or a document names a key that
 * has no text. Languages feeds the key test one case for each locale in Locales.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DeviceAppEvo.Tests.Libs;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Export;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.DeviceAppEvo.Settings;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Configuration;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization;
using Dorrivan.Libs.App.Manuals.Contracts;
using Prism.Ioc;
using Prism.Unity;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace DeviceAppEvo.Tests.App
{
    /// <summary>The App's embedded resources, read through the parts that load them.</summary>
    public class ResourcesTests
    {
        private const string Namespace = "Dorrivan.DeviceAppEvo.Resources";
        /// <summary>
        /// Loading by assembly name needs the app assembly to be resolvable from the test's output
        /// folder.
        /// </summary>
        private static readonly Assembly AppAssembly = Assembly.Load("Dorrivan.DeviceAppEvo");
        private static readonly ResourceXDocumentFactory Resources = new ResourceXDocumentFactory(AppAssembly, Namespace);
        private static readonly ResourceXDocumentFactory Texts = new ResourceXDocumentFactory(AppAssembly, Namespace + ".Texts");
        /// <summary>
        /// Runs once, when the type is initialized, and every test that reads source or data files
        /// builds its paths from this root.
        /// </summary>
        private static readonly string Root = FindRoot();

        /// <summary>How the XAML and the code name text keys.</summary>
        private static readonly Regex[] XamlKeys = { new Regex(@"\{markupExtensions:Localize\s+(?:Key=)?(\w+)"), new Regex(@"(?:Binding|BindingContext)\s*\[(\w+)\]") };
        /// <summary>
        /// The first pattern catches indexer lookups such as viewModel["Key"]. The second catches
        /// Localizer.GetString calls, including the form GetString(flag ? "A" : "B"), which
        /// captures both keys. The third catches AppResources members, TEXT_KEY_ constants and the
        /// first string argument of the three named helpers.
        /// </summary>
        private static readonly Regex[] CodeKeys =
        {
            new Regex(@"\b(?:this|base|[vV]iewModel)\s*\[\s*""(\w+)""\s*\]"),
            new Regex(@"[Ll]ocalizer\s*\.GetString\(\s*(?:[\w.]+\s*\?\s*""(\w+)""\s*:\s*)?""(\w+)"""),
            new Regex(@"(?:AppResources\.|TEXT_KEY_\w+\s*=\s*""|(?:CreateCell|ShowMessageForTextKey|FormatLine)\(\s*"")(\w+)"),
        };

        /// <summary>
        /// Each available locale becomes one theory row that holds only its language code.
        /// </summary>
        public static IEnumerable<object[]> Languages() =>
            new AvailableLocalesProvider(Resources.CreateDocument("Locales.xml")).GetAvailableLocales().Select(locale => new object[] { locale.Language });

        /// <summary>
        /// Walks up from the test output folder until a folder holds DeviceAppEvo.sln. If no
        /// ancestor does, Parent becomes null and the next check throws.
        /// </summary>
        private static string FindRoot()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "DeviceAppEvo.sln")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }

        private static StringLocalizer Localizer(string file, string language)
        {
            // The file name uses the upper-cased language, so "en" looks for Strings_EN.xml. The
            // assert message names the file and the language when that file is absent.
            Assert.True(Texts.TryCreateDocument($"{file}_{language.ToUpperInvariant()}.xml", out _), $"{file} in {language}");
            var locale = new TestLocaleProvider(language);
            return new StringLocalizer(new LocalizedResourceDocumentProvider(Texts, file, locale), locale);
        }

        private static ResourceDocumentProvider Html(string document) => new ResourceDocumentProvider(AppAssembly, Namespace, document);

        /// <summary>
        /// Yields the key inside each {{L:Key}} placeholder, for example Title from {{L:Title}}.
        /// </summary>
        private static IEnumerable<string> PlaceholderKeys(string document) =>
            Regex.Matches(Html(document).GetStringDocument(), @"\{\{L:(\w+)\}\}").Select(match => match.Groups[1].Value);

        /// <summary>
        /// Scans every Dorrivan.* folder under the root recursively and skips anything under bin or
        /// obj. XAML files use XamlKeys, C# files use CodeKeys, and other files use no patterns.
        /// Skip(1) drops the whole-match group, and only successful groups are kept, so a plain
        /// GetString call yields one key and the conditional form yields two.
        /// </summary>
        private static IEnumerable<string> SourceKeys() =>
            from part in Directory.EnumerateDirectories(Root, "Dorrivan.*")
            from file in Directory.EnumerateFiles(part, "*.*", SearchOption.AllDirectories)
            where !Regex.IsMatch(file, @"[\\/](bin|obj)[\\/]")
            from regex in file.EndsWith(".xaml") ? XamlKeys : file.EndsWith(".cs") ? CodeKeys : Array.Empty<Regex>()
            from Match match in regex.Matches(File.ReadAllText(file))
            from Group key in match.Groups.Cast<Group>().Skip(1).Where(found => found.Success)
            select key.Value;

        /// <summary>The keys the view models build from enum members.</summary>
        private static IEnumerable<string> EnumKeys() =>
            new[] { typeof(DeviceError), typeof(DeviceValidationError), typeof(BackupError), typeof(RestoreError), typeof(SendSealCheckError), typeof(ManualDownloadError) }
                .SelectMany(type => Enum.GetNames(type).Select(name => $"{type.Name}_{name}"))
                .Concat(Enum.GetNames(typeof(SealCheckSortColumn)))
                .Concat(Enum.GetNames(typeof(SortDirection)).Select(name => nameof(SortDirection) + name));

        [Theory]
        [MemberData(nameof(Languages))]
        public void Every_text_key_that_the_code_XAML_and_documents_use_has_a_text(string language)
        {
            // Only images marked localize="true" contribute their text attribute as a key, taken
            // from three help-image files in the test's language.
            var helpTexts = new[] { "Premium", "MELAtherm", "MELAview" }
                .SelectMany(type => Resources.CreateDocument($"{type}HelpImages_{language.ToUpperInvariant()}.xml").GetXDocument().Root.Elements())
                .Where(image => (string)image.Attribute("localize") == "true").Select(image => (string)image.Attribute("text"));
            // Errors gets no keys, so its only check is the file-exists assert inside Localizer.
            var keysByFile = new Dictionary<string, IEnumerable<string>>
            {
                ["Strings"] = SourceKeys().Concat(EnumKeys()).Concat(helpTexts).Concat(PlaceholderKeys("SealCheckTemplate.html")),
                ["Errors"] = Enumerable.Empty<string>(),
                ["Imprint"] = PlaceholderKeys("Imprint.html"),
                ["PrivacyStatement"] = PlaceholderKeys("PrivacyStatement.html"),
            };

            foreach (var (file, keys) in keysByFile)
            {
                var localizer = Localizer(file, language);
                // A key counts as missing when GetString returns an empty string. Distinct lists
                // each missing key once, prefixed by its file.
                Assert.Empty(keys.Distinct().Where(key => localizer.GetString(key) == string.Empty).Select(key => $"{file}: {key}").ToArray());
            }
        }

        [Fact]
        public void Device_types_images_locales_and_default_settings_load_through_their_parts()
        {
            // The mappings document is registered under the name DeviceMappings before the mapper
            // is resolved, so the resolution can use it.
            var container = Modules.Load(new DevicesModule());
            ((UnityContainerExtension)container).Instance.RegisterInstance<IXDocumentProvider>("DeviceMappings", Resources.CreateDocument("DeviceMappings.xml"));
            var mapper = container.Resolve<IDeviceTypeMapper>();
            var images = new[] { "DeviceImages.xml", "DeviceImages_Large.xml" }.Select(file => new ConfigDictionary<string>(new KeyValueParser(Resources.CreateDocument(file))));
            // Collects every "Device" value in the cloud server's DeviceErrors.json. Each distinct
            // value must map to a shorthand present in both the normal and the large image
            // dictionaries.
            var troubleshootingTypes = Regex.Matches(File.ReadAllText(Path.Combine(Root, "stubs", "CloudServer", "data", "DeviceErrors.json")), @"""Device"":""([^""]+)""");

            foreach (var type in troubleshootingTypes.Select(match => match.Groups[1].Value).Distinct())
            {
                var shorthand = mapper.GetMappingByTroubleshootingShorthand(type).Shorthand;
                Assert.All(images, dictionary => Assert.True(dictionary.ContainsKey(shorthand), shorthand));
            }
            Assert.Equal("Vacuklav 44 B+ Evolution", mapper.GetMappingByShorthand("44-B").FullTypeName);
            Assert.Equal("10E-DTA", container.Resolve<IDeviceTypeShorthandParser>().ParseDeviceTypeFromSerialNumber("201810E-DTA0001"));

            var settings = new DefaultSettingsProvider(Resources.CreateDocument("Settings.xml")).GetSettings();
            // The defaults are expected to be first launch and notifications on, with no service
            // contact and no language set.
            Assert.Equal((true, null, null, true), (settings.IsFirstLaunch, settings.ServiceContact, settings.Language, settings.NotificationsEnabled));
            Assert.Equal("de", new AvailableLocalesProvider(Resources.CreateDocument("Locales.xml")).GetAvailableLocales().Single(locale => locale.IsDefault).Language);
        }

        [Fact]
        public async Task The_seal_check_template_is_filled_by_the_export()
        {
            // Uses the English Strings texts, which supply the labels the template's placeholders
            // are filled with.
            var textLocalizer = new TextLocalizer(new LocalizableFieldFactory(Localizer("Strings", "en")));
            using var stream = new MemoryStream();

            // The writer renders the template into the memory stream, and the stream's bytes are
            // then read as UTF-8.
            await new SealCheckWriterFactory(Html("SealCheckTemplate.html"), textLocalizer).CreateWriterFromStream(stream)
                .WriteSealCheckAsync(new SealCheck { DeviceDesignation = "Sealer 3", DateRecorded = new DateTime(2024, 3, 5, 14, 7, 9), ImageSource = new byte[] { 1, 2, 3 } });

            var html = Encoding.UTF8.GetString(stream.ToArray());
            Assert.Contains("<th>Sealing device</th><td>Sealer 3</td>", html);
            // The date is written day.month.year with seconds, even though the labels are English.
            Assert.Contains("<td>05.03.2024 14:07:09</td>", html);
            // The image bytes 1, 2, 3 are embedded as base64, which is "AQID".
            Assert.Contains("base64,AQID", html);
            // No "{{" may remain, so every placeholder in the template was replaced.
            Assert.DoesNotContain("{{", html);
        }

        [Theory]
        [InlineData("Imprint.html", "<style>\\s*h1 \\{ color: #ff0000; \\}")]
        [InlineData("PrivacyStatement.html", "<style>\\s*h1 \\{ color: #ff0000; \\}")]
        [InlineData("Licenses.html", "<style>\\s*h1 \\{ color: #ff0000; \\}")]
        public void The_html_documents_take_the_theme_colours(string document, string expected)
        {
            // The decorator injects a style rule that colours h1 with HeaderColor; Color.Red comes
            // out as #ff0000.
            Assert.Matches(expected, new InjectCssResourceDocumentProviderDecorator(Html(document)) { HeaderColor = Color.Red }.GetStringDocument());
        }
    }
}
