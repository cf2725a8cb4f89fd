using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using CloudServer;
using DeviceAppEvo.Tests.Platform;
using DeviceAppEvo.Tests.Views;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.DeviceAppEvo.Views.Devices;
using Dorrivan.DeviceAppEvo.Views.Menu;
using EvolutionDevice;
using PhoneHost;
using Prism.Ioc;
using Xunit;

namespace DeviceAppEvo.Tests.EndToEnd
{
    /// <summary>The device and MELAview jobs, as a user does them in the app as the phone host starts it, against the device stand-in.</summary>
    [Collection(PhoneState.Name)]
    public sealed class DevicesTests : IDisposable
    {
        /// <summary>
        /// A longer wait for WaitFor, used where the screen only changes after the app polls a
        /// device, searches the network or reaches the cloud server.
        /// </summary>
        private static readonly TimeSpan Poll = TimeSpan.FromSeconds(20);
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own empty data folder.
        /// Restarting the phone with the same folder within one test keeps what the app stored,
        /// which the reorder and demo-mode tests rely on.
        /// </summary>
        private readonly string _data = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Every simulated device and gateway started by the helpers, so that Dispose can stop them
        /// whatever the test's outcome.
        /// </summary>
        private readonly List<IDisposable> _standIns = new List<IDisposable>();
        /// <summary>
        /// Set by Start and replaced when a test restarts the app.
        /// </summary>
        private Phone _phone;

        public void Dispose()
        {
            // Null-conditional because a test can fail before any phone is started.
            _phone?.Dispose();
            _standIns.ForEach(standIn => standIn.Dispose());
        }

        [Fact]
        public void A_device_is_added_by_its_address_after_an_unreachable_address_shows_its_error()
        {
            Device("127.0.0.70", "41-B", 70);
            Start();
            AddManually("Vacuklav", "IP-Adresse eingeben");

            // Number finds the entry field's element number on the current screen, so the typed
            // address goes into that field.
            _phone.Execute($"type {Number("entry:")} 127.0.0.79");
            Tap("button: Verbinden");
            Assert.Contains("Das Gerät ist nicht in Ihrem lokalen Netzwerk.", _phone.WaitFor("lokalen Netzwerk"));
            _phone.Execute($"type {Number("entry:")} 127.0.0.70");
            Tap("button: Verbinden");
            _phone.WaitFor("201841-B0070");
            Tap("button: Speichern");

            // A device row reads: type image, type name, state image, state text.
            Assert.Contains("row: device_vacuklav41b.png | Vacuklav 41 B+ Evolution | State_Standby.png | Bereit", _phone.WaitFor("Bereit"));
        }

        [Fact]
        public void A_device_is_added_by_scanning_its_QR_code_after_a_foreign_code_is_refused()
        {
            Device("127.0.0.71", "44-B", 71);
            Start();
            AddManually("Vacuklav", "Mit QR-Code hinzufügen");
            // Tapping only when the prompt is shown keeps the test independent of whether the
            // permission was already granted.
            if (_phone.Screen().Contains("Zugriff erlauben")) Tap("Zugriff erlauben"); // asked once a run

            // Scanning text that is not in the device code format is refused at once, so the
            // screen returned by Execute already holds the message.
            Assert.Contains("Der QR-Code gehört zu keinem Evolution-Gerät.", _phone.Execute("scan https://example.org"));
            _phone.Execute("scan IP:127.0.0.71 SN:201844-B0071");
            _phone.WaitFor("201844-B0071");
            Tap("button: Speichern");

            Assert.Contains("row: device_vacuklav44b.png | Vacuklav 44 B+ Evolution", _phone.WaitFor("Vacuklav 44"));
        }

        [Fact]
        public void A_refused_camera_permission_is_explained_on_the_way_to_the_QR_code_scan()
        {
            Start();
            // Denying before the scan page is opened makes the permission request fail when the
            // user taps to allow it.
            _phone.Execute("deny camera");
            AddManually("Vacuklav", "Mit QR-Code hinzufügen");

            Assert.Contains("Der Zugriff auf die Kamera wurde verweigert.", Tap("Zugriff erlauben"));
        }

        [Fact]
        public void Devices_are_found_through_the_MELAview_and_one_is_added_from_the_list()
        {
            var devices = new[] { Device("127.0.0.72", "41-B", 72), Device("127.0.0.73", "10E-DTA", 73) };
            Gateway(IPAddress.Loopback, devices); // where the app's discovery broadcast goes
            Start();

            Tap("Gerät hinzufügen");
            Tap("Geräte über MELAview suchen");
            // Waits for the second device's serial before checking the first device's row, with
            // both expected to be listed by then.
            var found = _phone.WaitFor("201810E-DTA0073", Poll);
            Assert.Contains("row: device_vacuklav41b.png | Vacuklav 41 B+ Evolution | 201841-B0072 | 127.0.0.72", found);
            // Only the tapped device is selected; the assertion at the end checks that the other
            // found device was not saved.
            Tap("201810E-DTA0073");
            Tap("button: Speichern");

            var list = _phone.WaitFor("MELAtherm");
            Assert.Contains("row: device_melatherm10.png | MELAtherm 10 Evolution", list);
            Assert.DoesNotContain("Vacuklav", list);
        }

        [Fact]
        public void The_device_list_and_status_page_follow_the_program_to_its_end_and_a_malfunction()
        {
            var device = Device("127.0.0.74", "10E-DTA", 74);
            device.Speed = 1;
            Start(Saved((device, "Hall")));

            device.StartProgram();
            // While a program runs, the row shows the designation, the remaining time with its
            // unit, and the state text.
            Assert.Contains("Hall | 28 | min | Programm läuft", _phone.WaitFor("Programm läuft", Poll));
            // Tapping the row opens the status page, which names the running program.
            Assert.Contains("label: Vario-TD", Tap("Hall"));
            device.Finish();
            Assert.Contains("label: Erfolgreich", _phone.WaitFor("Erfolgreich", Poll));
            // Goes back to the list before the failure, so that the malfunction is checked in the
            // list row and not on the status page.
            _phone.Execute("back");
            device.Fail(51);

            Assert.Contains("Hall | State_Error.png | Störung", _phone.WaitFor("Störung", Poll));
        }

        [Fact]
        public void A_malfunction_is_opened_from_the_device_through_its_history_down_to_its_solution_from_the_cloud()
        {
            // A local cloud server built from the data bundled in the test output, with its own
            // temp folder; `using` stops it at the end of the test.
            using var cloud = new Server(Path.Combine(AppContext.BaseDirectory, "CloudServerData"), Directory.CreateTempSubdirectory().FullName);
            cloud.Start();
            var device = Device("127.0.0.80", "41-B", 80);
            // Passing the port makes the app send its cloud requests to this local server.
            Start(Saved((device, "Labor")), cloud.Port);
            // Waiting for the ready state first means the history holds a ready entry before the
            // error entry.
            _phone.WaitFor("Bereit", Poll);
            // The error code given here is expected to be linked to the door seal text and to the
            // cloud solution checked below.
            device.Fail(12);

            Tap("Labor");
            Assert.Contains("label: Nicht erfolgreich", _phone.WaitFor("Nicht erfolgreich", Poll));
            Tap("toolbar: Verlauf");
            Assert.Contains("row: State_Error.png | Störung", Tap("row: State_Standby.png | Bereit")); // no error or warning: the history stays
            Assert.Contains("label: Door seal dirty or damaged.", Tap("row: State_Error.png | Störung"));
            // The solution is fetched from the cloud server, hence the longer wait.
            Tap("button: Lösung");
            Assert.Contains("label: Türdichtung reinigen und auf Risse prüfen", _phone.WaitFor("Türdichtung reinigen", Poll));
        }

        [Fact]
        public void Devices_are_reordered_renamed_and_deleted_from_the_list()
        {
            // Two saved devices: "Labor" is saved first and "Halle" second.
            Start(Saved((Device("127.0.0.81", "41-B", 81), "Labor"), (Device("127.0.0.82", "10E-DTA", 82), "Halle")));
            _phone.WaitFor("Halle");

            Tap("StartListEditToolbarIcon");
            // While the list is in edit mode, the menu's swipe gesture must be off.
            var wrapper = (MenuViewWrapper)_phone.App.MainPage;
            Assert.False(wrapper.IsGestureEnabled);
            // Moves the "Halle" row to position 1.
            _phone.Execute($"move {Number("Halle")} 1");
            Tap("EndListEditToolbarIcon");
            // Restarting on the same data folder is a second launch. The assistant is not expected
            // again, and the list must come back in the order saved by the move.
            _phone.Dispose();
            _phone = Phone.Start(_data, PhoneHost.Program.CreateApp);
            Assert.Matches("(?s)Halle .* Labor ", _phone.WaitFor("Halle"));
            Tap("action: Bearbeiten");
            _phone.Execute($"type {Number("entry:")} Halle 2");
            var renamed = Tap("button: Speichern");
            // The element two after the "Labor" row is taken to be that row's delete action; the
            // confirmation is answered on the next line.
            _phone.Execute($"tap {int.Parse(Number("| Labor |")) + 2}");
            var deleted = _phone.Execute("answer Ja");

            // The screen after the rename is kept separately, so the rename is checked before the
            // deletion changes the list.
            Assert.Matches("(?s)Halle 2 .* Labor ", renamed);
            Assert.Contains("Halle 2", deleted);
            Assert.DoesNotContain("Labor", deleted);
        }

        [Fact]
        public void Menu_lists_the_top_pages_in_groups_and_opens_one_on_a_new_stack()
        {
            Start();
            _phone.Execute("menu");
            Tap("row: Einstellungen");
            Tap("row: Sprache");

            // Keeps only the element lines after the menu marker and drops each line's element
            // number. For example, "[12] row: Geräte" becomes "row: Geräte".
            var menu = _phone.Execute("menu").Split('\n').SkipWhile(line => !line.Contains("-- menu --")).Where(line => line.StartsWith("[")).Select(line => line.Substring(line.IndexOf(' ') + 1).Trim());
            Assert.Equal(new[] { "group: Meine Geräte (disabled)", "row: Geräte", "row: Siegelnahtprüfungen", "row: Fehlerhilfe", "group: Hilfe und Service (disabled)",
                "row: Handbücher", "row: Tutorials", "row: Kontakt", "row: Einstellungen", "row: Impressum", "row: Datenschutz" }, menu);
            // Settings and the language page were opened before this, so the single-entry
            // assertion shows that a menu choice starts a new navigation stack.
            Tap("row: Geräte");
            Assert.IsType<DevicesPage>(Assert.Single(((MenuViewWrapper)_phone.App.MainPage).Detail.Navigation.NavigationStack));
        }

        [Fact]
        public void Selected_seal_checks_are_archived_to_the_MELAview_connected_by_its_address()
        {
            // The gateway listens on its own address and lists no devices; the app reaches it only
            // through the address typed later.
            var gateway = Gateway(IPAddress.Parse("127.0.0.75"));
            Start(app =>
            {
                foreach (var location in new[] { "Labor", "Praxis" })
                {
                    // The seal checks are stored through the app's container on the UI thread,
                    // inside Start after the assistant has been skipped.
                    var sealCheck = app.Resolve<ISealCheckFactory>().CreateSealCheck();
                    (sealCheck.Location, sealCheck.ImageSource) = (location, ImageProcessorTests.Picture(40, 20));
                    app.Resolve<IAddSealCheckService>().AddSealCheck(sealCheck);
                }
            });
            _phone.Execute("menu");
            Tap("row: Siegelnahtprüfungen");
            // The photo element follows the row, and tapping it selects only "Praxis" for
            // archiving.
            _phone.Execute($"tap {int.Parse(Number("Praxis")) + 1}"); // its photo, after its row
            Tap("ic_archive.png");

            _phone.WaitFor("help_melaview", Poll);
            Tap("button: Weiter");
            Tap("IP-Adresse eingeben");
            _phone.Execute($"type {Number("entry:")} 127.0.0.75");
            var archived = Tap("button: Verbinden");

            // The toast may already be in the screen returned by the tap, or it may appear later.
            Assert.Contains("toast: Die Siegelnahtprüfungen wurden archiviert.", archived.Contains("archiviert") ? archived : _phone.WaitFor("archiviert", Poll));
            SpinWait.SpinUntil(() => Directory.GetFiles(gateway.ArchiveFolder).Length > 0, 5000); // stored once the app hangs up
            // With only "Praxis" selected, exactly one archive file is expected, holding its
            // location as a table cell.
            Assert.Contains("<td>Praxis</td>", File.ReadAllText(Assert.Single(Directory.GetFiles(gateway.ArchiveFolder))));
        }

        [Fact]
        public void Demo_mode_switched_on_in_the_settings_runs_the_four_demo_devices_after_a_restart()
        {
            Start();
            _phone.Execute("menu");
            Tap("row: Einstellungen");
            // Five taps on the version entry bring up the demo-mode question, which is answered
            // yes.
            for (var i = 0; i < 5; i++) Tap("Version");
            _phone.Execute("answer Ja");
            _phone.Dispose();

            // Restarting on the same data folder brings the app back with demo mode on.
            _phone = Phone.Start(_data, PhoneHost.Program.CreateApp);
            Assert.Contains("label: Demomodus", _phone.Execute("menu"));
            _phone.Execute("menu");
            Tap("Gerät hinzufügen");
            var demo = Tap("Geräte über MELAview suchen");
            // In demo mode the search lists four devices, all sharing one address.
            Assert.Equal(4, demo.Split('\n').Count(line => line.Contains("| 192.168.3.1")));
            Tap("201810E-DTB0002");
            Tap("button: Speichern");

            // The demo device is either running a program or on standby, so the pattern accepts
            // either row.
            Assert.Matches("MELAtherm 10 Evolution - 2 \\| (\\d+ \\| min \\| Programm läuft|State_Standby.png \\| Bereit)", _phone.WaitFor("MELAtherm"));
        }

        private SimulatedDevice Device(string address, string shorthand, int number)
        {
            var device = new SimulatedDevice(IPAddress.Parse(address), shorthand, number);
            device.Start();
            _standIns.Add(device);
            return device;
        }

        /// <summary>
        /// Starts a gateway with its own temp archive folder that lists the given devices, and
        /// registers it for disposal.
        /// </summary>
        private Gateway Gateway(IPAddress address, params SimulatedDevice[] devices)
        {
            var gateway = new Gateway(address, Directory.CreateTempSubdirectory().FullName, devices);
            gateway.Start();
            _standIns.Add(gateway);
            return gateway;
        }

        /// <summary>Starts the app on a new phone, skips the first-start assistant and shows the devices with what the user has stored since.</summary>
        private void Start(Action<IContainerProvider> stored = null, int? cloudPort = null)
        {
            // The cloud port is set on the phone before the host creates the app, so the app is
            // built with it.
            _phone = Phone.Start(_data, phone =>
            {
                phone.CloudPort = cloudPort;
                return PhoneHost.Program.CreateApp(phone);
            });
            // The assistant is skipped over three pages.
            for (var i = 0; i < 3; i++)
            {
                var skipped = _phone.WaitFor("Überspringen");
                var next = Tap("Überspringen");
                // Reads the screen again, up to 50 times, until it differs from the page just
                // skipped, so the next WaitFor cannot match the old page.
                for (var tries = 0; next == skipped && tries < 50; tries++) next = _phone.Screen(); // the next page, not the skipped one again
            }

            if (stored == null) return;
            // Runs on the UI thread against the running app's Prism container, so the stored data
            // goes into the app's own repositories.
            _phone.Ui.Invoke(() => stored(((Dorrivan.DeviceAppEvo.App)_phone.App).Container));
            _phone.Execute("menu");
            // Opening the list again from the menu shows what was just stored.
            Tap("row: Geräte"); // the list as stored
        }

        /// <summary>Stores the stand-in devices under these designations, as the user saved them.</summary>
        private static Action<IContainerProvider> Saved(params (SimulatedDevice Device, string Designation)[] devices) => app =>
        {
            foreach (var (device, designation) in devices)
            {
                app.Resolve<IDeviceRepository>().SaveDevice(new Dorrivan.DeviceAppEvo.Core.Device
                {
                    SerialNumber = device.SerialNumber, Designation = designation, TypeShorthand = device.TypeShorthand, IpAddress = device.Address.ToString(),
                });
            }
        };

        /// <summary>From the device list through the assistant's pages for adding a device of the type in the way chosen.</summary>
        private void AddManually(string type, string way)
        {
            Tap("Gerät hinzufügen");
            Tap("Gerät manuell hinzufügen");
            Tap(type);
            Tap("button: Weiter");
            Tap(way);
        }

        /// <summary>
        /// The element number of the text on the screen as it is now, without waiting.
        /// </summary>
        private string Number(string text) => PagesTests.Number(_phone.Screen(), text);

        /// <summary>
        /// Waits for the text, takes its number from that same screen, and returns the screen after
        /// the tap.
        /// </summary>
        private string Tap(string text) => _phone.Execute("tap " + PagesTests.Number(_phone.WaitFor(text), text));
    }
}
