/*
 * Tests seal checks and the app's shortcuts end to end, each on a fresh phone in its own temp
 * folder. Start writes a 40 by 20 test picture into the phone's data folder and hands it to the
 * phone's camera. When locations are given, Start also stores seal checks through the app's
 * container and opens their list. Tap reads the current screen without waiting, so each step
 * depends on the previous command leaving the screen settled; Until polls the screen when a change
 * lags, such as search filtering. Assertions read the screen dumps and the files the app writes
 * under the data folder.
 */
using System;
using System.IO;
using System.Linq;
using CloudServer;
using DeviceAppEvo.Tests.Platform;
using DeviceAppEvo.Tests.Views;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using PhoneHost;
using Prism.Ioc;
using SkiaSharp;
using Xunit;

namespace DeviceAppEvo.Tests.EndToEnd
{
    /// <summary>The seal check jobs and the app's shortcuts, as a user does them in the app as the phone host starts it.</summary>
    [Collection(PhoneState.Name)]
    public sealed class SealChecksTests : IDisposable
    {
        /// <summary>
        /// One phone per test; Dispose skips it when Start failed before it was set.
        /// </summary>
        private Phone _phone;

        public void Dispose() => _phone?.Dispose();

        [Fact]
        public void A_seal_check_is_added_with_a_photo_turned_and_saved()
        {
            Start();
            _phone.Execute("menu");
            Tap("row: Siegelnahtprüfungen");
            Tap("Neue Siegelnahtprüfung");
            // Turning the 40 by 20 picture a quarter turn is what makes the stored image 20 wide
            // and 40 high, as checked below.
            Tap("ic_rotate_right.png");
            Tap("Gerät wählen");
            // Pick selects the named option in the picker with this element number.
            _phone.Execute($"pick {Number("MELAseal Pro")} MELAseal Pro");
            _phone.Execute($"type {Number("Standort des Siegelgeräts")} Labor");
            var list = Tap("Speichern");

            Assert.Contains("MELAseal Pro | Labor", list);
            Assert.Contains("toast: Die Siegelnahtprüfung wurde gespeichert.", list);
            // Single requires exactly one stored image file, so both a missing and an extra file
            // fail the test.
            using var stored = SKBitmap.Decode(Directory.GetFiles(Path.Combine(_phone.DataFolder, "files", "img")).Single());
            Assert.Equal((20, 40), (stored.Width, stored.Height));
        }

        [Fact]
        public void Seal_checks_are_searched_and_sorted()
        {
            // "Labor" is newest, "Praxis" one day older, and "Lager" two days older.
            Start("Labor", "Praxis", "Lager");
            Tap("ToolbarSearch");
            _phone.Execute($"type {Number("search:")} la");
            // "la" matches "Labor" and "Lager" but not "Praxis". Until waits because the filtering
            // can lag behind the typing.
            Assert.DoesNotContain("Praxis", Until(screen => !screen.Contains("Praxis")));

            _phone.Execute($"pick {Number("Sortieren nach")} Standort");
            // Read before changing the direction: the list is expected in descending order at
            // first.
            var descending = _phone.Screen();
            var ascending = _phone.Execute($"pick {Number("[Absteigend|")} Aufsteigend");

            // "Lager" sorts after "Labor" ("g" after "b"), so in descending order it comes first.
            Assert.True(descending.IndexOf("Lager") < descending.IndexOf("Labor"));
            Assert.True(ascending.IndexOf("Labor") < ascending.IndexOf("Lager"));
            Assert.DoesNotContain("Praxis", ascending);
        }

        [Fact]
        public void Several_seal_checks_are_selected_and_deleted_and_one_from_its_detail_page()
        {
            Start("Labor", "Praxis", "Lager");
            // Tapping a photo selects its seal check, and the "Praxis" tap adds a second one, as
            // the prompt's count of 2 confirms.
            Tap("image: (StreamImageSource)");
            Tap("Praxis");
            Tap("ic_delete.png");
            Assert.Contains("Möchten Sie 2 Siegelnahtprüfungen löschen?", _phone.Screen());
            var left = _phone.Execute("answer ok");
            Assert.Single(left.Split('\n'), line => line.Contains("row:"));

            // Opens the one remaining seal check's detail page, whose delete icon removes it
            // alone.
            Tap("row:");
            Assert.Contains("== Siegelnahtprüfung ==", _phone.Screen());
            Tap("ic_delete.png");
            var empty = _phone.Execute("answer ok");

            Assert.Contains("Noch keine Siegelnahtprüfungen", empty);
            // Deleting every seal check must also remove their image files.
            Assert.Empty(Directory.GetFiles(Path.Combine(_phone.DataFolder, "files", "img")));
        }

        [Fact]
        public void Seal_checks_are_shared_as_HTML_documents_several_from_the_list_and_one_from_its_detail_page()
        {
            Start("Labor", "Praxis");
            Tap("image: (StreamImageSource)");
            Tap("Praxis");
            var several = Tap("ic_share.png");
            // With the shared selection done, tapping "Praxis" opens its detail page, whose share
            // icon shares only that seal check.
            Tap("Praxis");
            var one = Tap("ic_share.png");

            // Takes the file list after ": " on the line starting with "shared " and splits it at
            // ", " into paths.
            var files = several.Split('\n').Single(line => line.StartsWith("shared ")).Split(": ")[1].Trim().Split(", ");
            // Each file is named by whether its HTML contains "Labor", so this also checks their
            // order.
            Assert.Equal(new[] { "Labor", "Praxis" }, files.Select(file => File.ReadAllText(file).Contains("Labor") ? "Labor" : "Praxis"));
            Assert.Contains("Praxis", File.ReadAllText(one.Split('\n').Single(line => line.StartsWith("shared ")).Split(": ")[1].Trim()));
        }

        [Fact]
        public void The_add_seal_check_shortcut_opens_the_camera_and_the_new_seal_check()
        {
            Start();
            // The shortcut takes the prepared picture from the camera and opens the new seal
            // check.
            _phone.Execute("shortcut add-seal-check");
            _phone.WaitFor("Neue Siegelnahtprüfung");
            // Saving with neither device nor location still adds a row with the photo.
            var list = Tap("Speichern");

            Assert.Contains("== Siegelnahtprüfungen ==", list);
            Assert.Contains("row: (StreamImageSource)", list);
        }

        [Fact]
        public void The_scan_error_code_shortcut_finds_the_solution_in_the_cloud_troubleshooting_data()
        {
            // A local cloud server on the bundled troubleshooting data; its port is passed to the
            // app through Start.
            using var cloud = new Server(Path.Combine(AppContext.BaseDirectory, "CloudServerData"), Directory.CreateTempSubdirectory().FullName);
            cloud.Start();
            Start(cloud.Port);
            _phone.Execute("shortcut scan-error-code");

            // A code with no entry in the data gives the not-found message; the second code is
            // expected to match the door seal solution.
            _phone.Execute("scan EV:99 SN:201841-B0001");
            Assert.Contains("Zu diesem Fehlercode wurde keine Lösung gefunden.", _phone.WaitFor("Lösung gefunden"));
            _phone.Execute("scan EV:12 SN:201841-B0001");
            Assert.Contains("Türdichtung reinigen", _phone.WaitFor("Türdichtung reinigen"));
            // Going back from the solution lands on the troubleshooting page.
            Assert.Contains("== Fehlerhilfe ==", _phone.Execute("back"));
        }

        /// <summary>
        /// Starts the app with a photo laid ready for the camera; with seal checks of these locations (and that photo,
        /// each a day older than the one before), it shows their list.
        /// </summary>
        private void Start(params string[] locations) => Start(null, locations);

        /// <summary>
        /// With no locations, only the picture is prepared and the screen stays where the app
        /// started.
        /// </summary>
        private void Start(int? cloudPort, params string[] locations)
        {
            _phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, phone =>
            {
                phone.CloudPort = cloudPort;
                return PhoneHost.Program.CreateApp(phone);
            });
            var photo = Path.Combine(_phone.DataFolder, "photo.jpg");
            File.WriteAllBytes(photo, ImageProcessorTests.Picture(40, 20));
            _phone.Execute("picture " + photo);
            if (locations.Length == 0) return;

            // The container is read here, but it is used only inside the UI-thread call.
            var container = ((Dorrivan.DeviceAppEvo.App)_phone.App).Container;
            _phone.Ui.Invoke(() =>
            {
                for (var i = 0; i < locations.Length; i++)
                {
                    var sealCheck = container.Resolve<ISealCheckFactory>().CreateSealCheck();
                    sealCheck.Location = locations[i];
                    // The i-th seal check is dated i days before its creation time, for both
                    // dates. For example, "Lager" at index 2 ends up two days older.
                    sealCheck.DateCreated = sealCheck.DateRecorded = sealCheck.DateCreated.AddDays(-i);
                    sealCheck.ImageSource = File.ReadAllBytes(photo);
                    container.Resolve<IAddSealCheckService>().AddSealCheck(sealCheck);
                }
            });
            _phone.Execute("menu");
            Tap("row: Siegelnahtprüfungen");
        }

        private string Number(string text) => PagesTests.Number(_phone.Screen(), text);

        /// <summary>
        /// Looks the text up on the current screen without waiting for it.
        /// </summary>
        private string Tap(string text) => _phone.Execute("tap " + Number(text));

        /// <summary>The screen once the condition holds for it, or the last screen after ten seconds.</summary>
        private string Until(Func<string, bool> holds)
        {
            var screen = _phone.Screen();
            // Reads the screen repeatedly without pausing, until the condition holds or ten
            // seconds have passed.
            for (var end = DateTime.UtcNow.AddSeconds(10); !holds(screen) && DateTime.UtcNow < end;) screen = _phone.Screen();
            return screen;
        }
    }
}
