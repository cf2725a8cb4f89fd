/*
 * Tests the start, settings, information pages, service contact and connection banners end to end.
 * The constructor starts a phone in a fresh temp folder, keeps the first screen for the assistant
 * check, and skips the assistant until its button is gone, so every test begins on the device
 * list. Tap and Toggle work on a screen passed in and turn a text into its element number on that
 * screen; Menu and Settings chain these to open pages. Some tests reach into the Unity container
 * behind Prism to change repositories or registrations directly, some of them on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DeviceAppEvo.Tests.Platform;
using DeviceAppEvo.Tests.Views;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.Libs.App.SystemServices;
using Dorrivan.Libs.App.SystemServices.Contracts;
using PhoneHost;
using Prism.Unity;
using Unity;
using Unity.Injection;
using Xunit;
using Contact = Dorrivan.Libs.App.Core.Contact;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace DeviceAppEvo.Tests.EndToEnd
{
    /// <summary>
    /// The app as the phone host starts it, used by its screen: the start, the settings, the information pages, the
    /// service contact and the connection banners.
    /// </summary>
    [Collection(PhoneState.Name)]
    public sealed class SettingsTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor, so the phone exists when the
        /// constructor reads the first screen.
        /// </summary>
        private readonly Phone _phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, PhoneHost.Program.CreateApp);
        private readonly string _firstScreen;

        /// <summary>The first launch's assistant is skipped page by page.</summary>
        public SettingsTests()
        {
            // Kept before anything is skipped, because only the first assistant page offers
            // restoring a backup.
            var screen = _firstScreen = _phone.Screen();
            while (screen.Contains("button: Überspringen")) screen = Tap(screen, "button: Überspringen");
        }

        /// <summary>
        /// Unwraps Prism's container extension to reach Unity itself, whose RegisterType replaces
        /// the app's registrations.
        /// </summary>
        private IUnityContainer Unity => ((UnityContainerExtension)((Dorrivan.DeviceAppEvo.App)_phone.App).Container).Instance;

        public void Dispose() => _phone.Dispose();

        [Fact]
        public void The_app_starts_with_the_first_launch_assistant_then_shows_the_devices_in_the_menu_shell()
        {
            var screen = _phone.Execute("menu");

            Assert.Contains("Sicherung wiederherstellen", _firstScreen);
            // "menu" opens the menu over the device list, so the dump starts with the list page's
            // title.
            Assert.StartsWith("== Geräte ==", screen);
            Assert.Contains("Noch keine Geräte hinzugefügt", screen);
            Assert.Contains("-- menu --", screen);
            Assert.Contains("row: Einstellungen", screen);
        }

        [Fact]
        public void A_language_picked_in_the_settings_changes_the_app_s_texts()
        {
            // Each tap returns the new screen, which becomes the screen the next tap is looked up
            // in.
            var screen = Tap(Tap(Settings(), "row: Sprache"), "row: English");
            Assert.Contains("The language was changed.", screen);
            // Confirming the dialog returns to the settings, now shown in English.
            screen = _phone.Execute("answer ok");
            Assert.StartsWith("== Settings ==", screen);
            Assert.Contains("row: Language | English", screen);
            Assert.Contains("row: Privacy statement", _phone.Execute("menu"));
        }

        [Fact]
        public void Keep_screen_on_keeps_it_on_while_the_devices_are_shown()
        {
            _phone.Ui.Invoke(() => Unity.Resolve<IDeviceRepository>().SaveDevice(new Device { IpAddress = "127.0.0.59", SerialNumber = "201841-B0059", TypeShorthand = "41-B", Designation = "Praxis" }));

            // Toggle flips the switch that follows the row.
            Toggle(Settings(), "row: Bildschirm anlassen");
            var screen = Tap(_phone.Execute("menu"), "row: Geräte");

            // The harness writes the screen-on state into the dump; it may show only after the
            // list has appeared.
            Assert.Contains("the screen stays on", screen.Contains("the screen stays on") ? screen : _phone.WaitFor("the screen stays on"));
        }

        [Fact]
        public void Consent_to_crash_reports_is_kept()
        {
            var screen = Toggle(Settings(), "row: Fehlerberichte senden");

            // The line after the row's label holds its switch, and its state is read there.
            Assert.Contains("switch: on", screen.Split('\n').SkipWhile(line => !line.Contains("Fehlerberichte")).ElementAt(1));
            // The consent must also be stored in the settings repository, not just shown.
            Assert.True(Unity.Resolve<ISettingsRepository>().LoadSettings().EnableCrashLog);
        }

        [Fact]
        public void The_MELAview_address_is_forgotten()
        {
            var provider = Unity.Resolve<IMelaviewIpAddressProvider>();
            // An address is saved first, so there is something for the settings entry to forget.
            provider.SaveMelaviewIpAddress(IPAddress.Parse("127.0.0.9"));

            var screen = Tap(Settings(), "row: MELAview-Adresse vergessen");

            Assert.Contains("toast: MELAview-IP entfernt", screen);
            // A MELAview answering the app's discovery on this machine may be found again, but not the forgotten one.
            Assert.NotEqual(IPAddress.Parse("127.0.0.9"), provider.LoadMelaviewIpAddress());
        }

        /// <summary>
        /// Two pages are opened from the menu and one from the settings.
        /// </summary>
        [Theory]
        [InlineData(false, "row: Impressum", "Impressum Dorrivan GmbH Industriestraße 1, 10115 Berlin, Deutschland")]
        [InlineData(false, "row: Datenschutz", "Datenschutzerklärung Dorrivan nimmt den Schutz Ihrer Daten ernst.")]
        [InlineData(true, "row: Open-Source-Lizenzen", "Acr.UserDialogs MIT")]
        public void Information_pages_show_their_text_in_the_theme_s_colours(bool inSettings, string entry, string text)
        {
            var screen = Tap(inSettings ? Settings() : _phone.Execute("menu"), entry);
            Assert.Contains(text, screen);
            Assert.Contains("body { background-color: #ffffff; color: #000000; }", screen);

            // Switching to the dark theme must render the page again in the dark colours.
            Assert.Contains("body { background-color: #2c2c2e; color: #8e8e93; }", _phone.Execute("theme dark"));
        }

        [Fact]
        public void A_service_contact_is_picked_from_the_sorted_and_filtered_phone_book_shown_and_reset()
        {
            // The phone book the harness reads contains three contacts; only "Anna Zeller" has a
            // phone number and an e-mail address.
            File.WriteAllText(Path.Combine(_phone.DataFolder, "contacts.json"), @"[
                {""Id"":""1"",""DisplayName"":""Anna Zeller"",""GivenName"":""Anna"",""FamilyName"":""Zeller"",""PhoneNumbers"":[""0301111""],""EMailAddresses"":[""anna@dsn.test""]},
                {""Id"":""2"",""DisplayName"":""Bernd Adler"",""GivenName"":""Bernd"",""FamilyName"":""Adler""},
                {""Id"":""3"",""DisplayName"":""Carla Meier"",""GivenName"":""Carla"",""FamilyName"":""Meier""}]");

            var screen = Tap(Settings(), "row: Servicekontakt | Auswählen");
            // The default order is by family name, ascending: Adler, Meier, Zeller.
            Assert.Equal(new[] { "Bernd Adler", "Carla Meier", "Anna Zeller" }, Rows(screen));
            Tap(screen, "tap: Aufsteigend");
            // The direction is chosen from a question that opens after the tap.
            screen = _phone.Execute("answer Absteigend");
            Assert.Equal(new[] { "Anna Zeller", "Carla Meier", "Bernd Adler" }, Rows(screen));
            Tap(screen, "tap: Nachname");
            screen = _phone.Execute("answer Vorname");
            // By given name, descending: Carla, Bernd, Anna.
            Assert.Equal(new[] { "Carla Meier", "Bernd Adler", "Anna Zeller" }, Rows(screen));
            _phone.Execute("type " + PagesTests.Number(screen, "search:") + " Zel");
            // Until waits for the search to leave a single row.
            screen = Until(s => Rows(s).Length == 1);

            // Selects the contact and saves it, so the settings row shows the contact's name.
            screen = Tap(Tap(screen, "row: Anna Zeller"), "button: Speichern");
            screen = Tap(screen, "row: Servicekontakt | Anna Zeller");
            Assert.Contains("anna@dsn.test", screen);
            // Resetting asks for confirmation; after "ok" the row offers a new choice.
            Tap(screen, "toolbar: ResetToolbarItem");
            Assert.Contains("row: Servicekontakt | Auswählen", _phone.Execute("answer ok"));
        }

        [Fact]
        public void The_contact_page_calls_or_writes_to_the_service_contact_or_says_that_none_is_set()
        {
            var screen = Tap(Menu("row: Kontakt"), "label: Service kontaktieren");
            Assert.Contains("Sie haben noch keinen Servicekontakt festgelegt.", screen);
            _phone.Execute("answer ok");
            // The contact is saved straight through the repository, without using the picker.
            var settings = Unity.Resolve<ISettingsRepository>();
            var withContact = settings.LoadSettings();
            withContact.ServiceContact = new Contact { GivenName = "Eva", FamilyName = "Berg", PhoneNumbers = new[] { "0301234" }, EMailAddresses = new[] { "eva@service.test" } };
            settings.SaveSettings(withContact);

            screen = Menu("row: Kontakt");
            // The sheet lists the e-mail address first, then the phone number.
            Tap(screen, "label: Eva Berg kontaktieren");
            Assert.Contains("opened tel:0301234", _phone.Execute("answer 2"));
            Tap(screen, "label: Eva Berg kontaktieren");
            Assert.Contains("opened mailto:eva@service.test", _phone.Execute("answer 1"));
        }

        [Fact]
        public void The_Wi_Fi_and_internet_banners_follow_the_phone_s_network_and_the_internet_probe()
        {
            // Port 0 lets the operating system pick a free port. While the listener is started,
            // connections to it succeed.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Replaces the app's checker with one that probes this listener, so stopping the
            // listener makes the probe fail.
            _phone.Ui.Invoke(() => Unity.RegisterType<IInternetConnectionChecker, InternetConnectionChecker>(
                new InjectionConstructor("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port)));
            try
            {
                // On a mobile network the Wi-Fi banner shows.
                Assert.Contains("Kein WLAN verfügbar", _phone.Execute("network mobile"));
                _phone.Execute("network wifi");
                Assert.DoesNotContain("Kein WLAN verfügbar", Until(s => !s.Contains("Kein WLAN")));

                Menu("row: Handbücher");
                // While the listener accepts, the probe succeeds and the internet banner
                // disappears.
                Assert.DoesNotContain("Keine Internetverbindung", Until(s => !s.Contains("Keine Internetverbindung")));
                listener.Stop();
                // Switching the network after the listener stops leads to a failed probe and the
                // internet banner.
                Assert.Contains("Keine Internetverbindung", _phone.Execute("network mobile"));
            }
            finally
            {
                // Stops the listener and restores Wi-Fi even when an assertion above failed.
                listener.Stop();
                _phone.Execute("network wifi");
            }
        }

        /// <summary>
        /// Taps the text's element number as found on the given screen, without waiting.
        /// </summary>
        private string Tap(string screen, string text) => _phone.Execute("tap " + PagesTests.Number(screen, text));

        /// <summary>Flips the switch that follows the row.</summary>
        private string Toggle(string screen, string row) => _phone.Execute("toggle " + (int.Parse(PagesTests.Number(screen, row)) + 1));

        private string Menu(string entry) => Tap(_phone.Execute("menu"), entry);

        private string Settings() => Menu("row: Einstellungen");

        /// <summary>The screen once it meets the condition (the app's throttled and animated work done), or after ten seconds.</summary>
        private string Until(Func<string, bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            var screen = _phone.Screen();
            while (!condition(screen) && DateTime.UtcNow < end)
            {
                // Sleeps 100 ms between reads, so the app can finish its throttled and animated
                // work.
                Thread.Sleep(100);
                screen = _phone.Screen();
            }

            return screen;
        }

        /// <summary>
        /// Returns the text of each element row without its number. For example, "[7] row: Anna
        /// Zeller" gives "Anna Zeller"; group and other lines are left out.
        /// </summary>
        private static string[] Rows(string screen) =>
            screen.Split('\n').Where(line => line.Contains("] row: ")).Select(line => line.Substring(line.IndexOf("row: ") + 5).Trim()).ToArray();
    }
}
