/*
 * Drives the app end to end through the phone host's text commands, reading its screens as text.
 * The constructor copies the CloudServerData files into a temporary data folder that tests may
 * edit, starts Server on it and points AccountStore at a file in the same folder. The phone is
 * started lazily on first use, with the server's port. Helpers find a screen line by its text,
 * take the id in brackets at its start and send a command for it, or wait until a text appears or
 * disappears.
 */
using System;
using System.IO;
using System.Linq;
using CloudServer;
using DeviceAppEvo.Tests.Platform;
using PhoneHost;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xunit;

namespace DeviceAppEvo.Tests.EndToEnd
{
    /// <summary>
    /// The cloud jobs through the app as the phone host starts it, against the cloud stand-in started on a free port that
    /// the host hands the app, on a copy of its data that a test may change.
    /// </summary>
    [Collection(PhoneState.Name)]
    public sealed class CloudTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly Server _server;
        private Phone _phone;

        public CloudTests()
        {
            var data = Path.Combine(AppContext.BaseDirectory, "CloudServerData");
            foreach (var file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                // File.Copy does not create folders, so the copy's subfolder is created first.
                Directory.CreateDirectory(Path.GetDirectoryName(Data(Path.GetRelativePath(data, file))));
                File.Copy(file, Data(Path.GetRelativePath(data, file)));
            }

            _server = new Server(Data(""), Path.Combine(_folder, "cloud"));
            _server.Start();
            // AccountStore.FilePath is static, so each test sets it to its own file.
            AccountStore.FilePath = Path.Combine(_folder, "accounts.json");
        }

        /// <summary>
        /// Starts the phone on first access, in the phone subfolder.
        /// </summary>
        private Phone Phone => _phone ??= Start("phone");

        public void Dispose()
        {
            // _phone stays null if a test never used Phone.
            _phone?.Dispose();
            _server.Dispose();
            // Resets the static network state, which the manuals test switches to mobile.
            Connectivity.SetNetwork(NetworkAccess.Internet, ConnectionProfile.WiFi);
        }

        [Fact]
        public void Google_sign_in_Drive_backup_with_progress_and_cancel_restore_from_the_list_and_sign_out()
        {
            // The backup button is disabled until the user signs in.
            Assert.Contains("Sicherung in Google Drive erstellen (disabled)", Open("Einstellungen"));
            Until(Tap("Bei Google anmelden"), "Von Google abmelden");
            var large = Path.Combine(Phone.DataFolder, "files", "img", "large.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(large));
            // 2,000,000 bytes fill eight 256 KiB parts, about two seconds of upload at the delay
            // below; seed 1 makes the contents the same on every run.
            var contents = new byte[2_000_000];
            new Random(1).NextBytes(contents);
            File.WriteAllBytes(large, contents);

            // Each 256 KiB of the upload takes a quarter of a second, so the user sees its progress and can cancel it.
            _server.UploadDelay = TimeSpan.FromMilliseconds(250);
            Assert.Matches(@"-- dialog: Wird gespeichert\.\.\. \d+% --\s+\(1\) Abbrechen", Until(Tap("Sicherung in Google Drive erstellen"), "% --"));
            Assert.Contains("toast: Abgebrochen", Until(Phone.Execute("answer Abbrechen"), "toast:"));
            // Resetting the delay and deleting the large file keeps the second backup quick.
            _server.UploadDelay = TimeSpan.Zero;
            File.Delete(large);
            Assert.Contains("toast: Die Sicherung wurde erstellt.", Until(Tap("Sicherung in Google Drive erstellen"), "toast:"));

            // The toggle after backing up is undone by the restore, shown as switch: off below.
            Do("toggle", "Bildschirm anlassen", "switch:");
            // The canceled upload left no backup, so exactly one backup_ line is listed.
            Assert.Single(Until(Tap("Sicherung aus Google Drive wiederherstellen"), "backup_").Split('\n'), line => line.Contains("backup_"));
            Tap("backup_");
            Assert.Contains("toast: Die Sicherung wurde wiederhergestellt.", Until(Phone.Execute("answer ok"), "toast:"));
            Assert.Contains("switch: off", Line("Bildschirm anlassen", "switch:"));

            // With the cloud unreachable the backup only tells that it needs the internet.
            _server.Dispose();
            var offline = Until(Tap("Sicherung in Google Drive erstellen"), "Internetverbindung nötig");
            Assert.Contains("Für die Sicherung ist eine Internetverbindung nötig.", offline);
            // Even after the dialog is dismissed no success toast appears.
            Assert.DoesNotContain("toast: Die Sicherung wurde erstellt.", offline + Phone.Execute("answer ok"));

            Assert.Contains("Sicherung in Google Drive erstellen (disabled)", Tap("Von Google abmelden"));
            // Signing out leaves an empty account list in the store file.
            Assert.Equal("[]", File.ReadAllText(AccountStore.FilePath));
        }

        [Fact]
        public void A_local_backup_is_restored_in_the_settings_and_by_the_first_start_assistant_of_a_new_phone()
        {
            Open("Einstellungen");
            // Toggled on before the backup and off after it, so the restore below shows switch:
            // on.
            Do("toggle", "Bildschirm anlassen", "switch:");
            Assert.Contains("toast: Die Sicherung wurde erstellt.", Until(Tap("Lokale Sicherung erstellen"), "toast:"));
            Do("toggle", "Bildschirm anlassen", "switch:");
            Tap("Lokale Sicherung wiederherstellen");
            Tap("backup_");
            Assert.Contains("toast: Die Sicherung wurde wiederhergestellt.", Until(Phone.Execute("answer ok"), "toast:"));
            Assert.Contains("switch: on", Line("Bildschirm anlassen", "switch:"));
            var backups = Path.Combine("external", "MELAconnect", "Backups");
            // The local backup is the only file in the backups folder.
            var backup = Directory.GetFiles(Path.Combine(Phone.DataFolder, backups)).Single();
            // The first phone is disposed before the second starts.
            _phone.Dispose();

            // Places the backup at the same relative path in the new phone's folder.
            File.Copy(backup, Path.Combine(Directory.CreateDirectory(Path.Combine(_folder, "new phone", backups)).FullName, Path.GetFileName(backup)));
            _phone = Start("new phone");
            // The storage access granted to the first phone stays granted in this process.
            if (Tap("Lokale Sicherung wiederherstellen").Contains("Zugriff erlauben")) Tap("Zugriff erlauben");
            Assert.Contains("toast: Die Sicherung wurde wiederhergestellt.", Until(Tap("backup_"), "toast:"));
            // After the restore the first-start assistant ends on the devices screen.
            Assert.Contains("== Geräte ==", Phone.Screen());
            Open("Einstellungen");
            Assert.Contains("switch: on", Line("Bildschirm anlassen", "switch:"));
        }

        [Fact]
        public void Troubleshooting_syncs_the_errors_filters_them_by_code_and_device_type_opens_a_solution_and_shares_the_issue()
        {
            // The page opens with no error data; the file written next is only picked up when the
            // user loads the error database.
            File.Delete(Data("DeviceErrors.json"));
            Open("Fehlerhilfe");
            // Two entries share code 41 on different devices and one has code 7; the first entry's
            // cause text lists sub-causes after a) and b) lines.
            File.WriteAllText(Data("DeviceErrors.json"), @"[
                {""Id"":""1"",""ErrorCode"":""41"",""CauseDescription"":""Tür offen\na)\nDichtung verschlissen\nb)\nKein Strom"",
                 ""SolutionDescription"":""Tür schließen\na)\nDichtung prüfen\nb)\nService rufen"",""Device"":""41-B"",""DeviceLongName"":""Vacuklav 41 B+ Evolution"",""Language"":""de""},
                {""Id"":""2"",""ErrorCode"":""41"",""CauseDescription"":""Schlauch geknickt"",""SolutionDescription"":""Schlauch gerade legen"",""Device"":""10E-DTA"",""DeviceLongName"":""MELAtherm 10 Evolution"",""Language"":""de""},
                {""Id"":""3"",""ErrorCode"":""7"",""CauseDescription"":""Wasser leer"",""SolutionDescription"":""Wasser nachfüllen"",""Device"":""41-B"",""DeviceLongName"":""Vacuklav 41 B+ Evolution"",""Language"":""de""}]");

            Assert.Contains("Wasser leer", Until(Tap("Fehlerdatenbank laden"), "Wasser leer"));
            // Typing 41 hides the code 7 entry; Without waits for the background filter.
            var byCode = Without(Do("type", "search:", "search:", "41"), "Wasser leer");
            Tap("tap: Alle");
            // Picking the device type hides the code 41 entry of the other device.
            var byType = Without(Do("pick", "picker:", "picker:", "Vacuklav 41 B+ Evolution"), "Schlauch geknickt");
            Tap("Tür offen");
            // The solution screen shows Dichtung prüfen once and keeps the other sub-cause
            // tappable.
            var solution = Tap("tap: Dichtung verschlissen");
            Tap("ic_share.png");
            Do("type", "Seriennummer", "entry:", "201841-B0007");
            var shared = Tap("button: Teilen");

            Assert.Contains("Schlauch geknickt", byCode);
            Assert.Contains("tap: Kein Strom", solution);
            Assert.Single(solution.Split('\n'), line => line.Contains("Dichtung prüfen"));
            // Removing \r makes the comparison independent of line endings.
            Assert.Contains("shared \"\": Gerätetyp: Vacuklav 41 B+ Evolution\nFehlercode: 41\nSeriennummer: 201841-B0007", shared.Replace("\r", ""));
        }

        [Fact]
        public void The_contact_form_shows_what_is_missing_then_the_mail_arrives_in_the_outbox()
        {
            Open("Kontakt");
            Tap("E-Mail an Dorrivan");
            // An empty form reports the missing contact and the missing message together.
            var empty = Tap("button: Senden");
            Do("type", "E-Mail-Adresse", "entry:", "eva.berg");
            var invalid = Tap("button: Senden");
            Do("type", "E-Mail-Adresse", "entry:", "eva@service.test");
            Do("type", "Nachricht", "editor:", "Die Tür schließt nicht.");
            var sent = Until(Tap("button: Senden"), "toast:");

            Assert.Contains("Bitte geben Sie eine E-Mail-Adresse oder Telefonnummer ein.", empty);
            Assert.Contains("Bitte geben Sie eine Nachricht ein.", empty);
            Assert.Contains("Die E-Mail-Adresse ist ungültig.", invalid);
            Assert.Contains("toast: Die E-Mail wurde gesendet.", sent);
            // The sent mail is checked in the server's outbox file as JSON fields.
            Assert.Contains("\"SenderEMail\":\"eva@service.test\"", File.ReadAllText(_server.OutboxFile));
            Assert.Contains("\"Message\":\"Die Tür schließt nicht.\"", File.ReadAllText(_server.OutboxFile));
        }

        [Fact]
        public void Manuals_are_listed_refreshed_downloaded_over_the_mobile_network_when_agreed_opened_and_deleted()
        {
            var listed = Open("Handbücher");
            // Adds a manual to the server's list after the first listing, so only the refresh can
            // show it.
            File.WriteAllText(Data("manuals", "Manuals_DE.xml"), File.ReadAllText(Data("manuals", "Manuals_DE.xml"))
                .Replace("</Manuals>", "<Manual deviceTypeName='Vacuklav 44 B+ Evolution' fileName='Vacuklav44B_DE.pdf' fileSize='2097152'/></Manuals>"));
            // 2097152 bytes are 2 MiB, listed as | 2.
            var refreshed = Until(Tap("ic_refresh.png"), "Vacuklav44B_DE.pdf");

            // On the mobile network the download asks first.
            Phone.Execute("network mobile");
            var question = Until(Do("tap", "Vacuklav41B_DE.pdf", "action: Herunterladen"), "-- dialog:");
            Until(Phone.Execute("answer Ja"), "Heruntergeladen");
            var opened = Tap("row: Vacuklav41B_DE.pdf");
            var deleted = Do("tap", "Vacuklav41B_DE.pdf", "action: Löschen");

            Assert.Contains("group: Vacuklav 41 B+ Evolution", listed);
            Assert.DoesNotContain("Vacuklav44B_DE.pdf", listed);
            Assert.Contains("Vacuklav44B_DE.pdf | 2", refreshed);
            Assert.Contains("-- dialog: Mobile Daten --", question);
            var document = Path.Combine(Phone.DataFolder, "documents", "Vacuklav41B_DE.pdf");
            Assert.Contains("opened " + document, opened);
            // The opened file has the same bytes as the server's copy.
            Assert.Equal(File.ReadAllBytes(Data("manuals", "Vacuklav41B_DE.pdf")), File.ReadAllBytes(document));
            Assert.DoesNotContain("Heruntergeladen", deleted);
            // Deleting removes the downloaded copy under files/manuals.
            Assert.False(File.Exists(Path.Combine(Phone.DataFolder, "files", "manuals", "Vacuklav41B_DE.pdf")));
        }

        [Fact]
        public void Tutorials_are_listed_and_refreshed_and_a_video_opens_the_player_with_its_id()
        {
            var listed = Open("Tutorials");
            // Renames a tutorial on the server, which the refresh must show.
            File.WriteAllText(Data("tutorials", "Tutorials_DE.xml"), File.ReadAllText(Data("tutorials", "Tutorials_DE.xml")).Replace("Gerät verbinden", "Gerät koppeln"));
            var refreshed = Until(Tap("ic_refresh.png"), "Gerät koppeln");
            // The player opens a web view whose URL holds the tutorial id.
            var player = Until(Tap("Türdichtung reinigen"), "web:");

            Assert.Contains("Gerät verbinden", listed);
            Assert.DoesNotContain("Gerät verbinden", refreshed);
            Assert.Contains("web: https://www.youtube.com/embed/tutorial-seal?", player);
        }

        private Phone Start(string phoneFolder) => Phone.Start(Path.Combine(_folder, phoneFolder), phone =>
        {
            // The port is set before the app is created so the app reaches this test's server.
            phone.CloudPort = _server.Port;
            return PhoneHost.Program.CreateApp(phone);
        });

        /// <summary>
        /// Paths are under the test folder's data subfolder; Data("") gives the folder itself.
        /// </summary>
        private string Data(params string[] path) => Path.Combine(new[] { _folder, "data" }.Concat(path).ToArray());

        private string Open(string menuRow)
        {
            // Opens the menu first, then taps its row.
            Phone.Execute("menu");
            return Tap("row: " + menuRow);
        }

        private string Tap(string text) => Do("tap", text);

        /// <summary>The screen if it holds the text, else the next that does (a line under the screen is shown once).</summary>
        private string Until(string screen, string text) => screen.Contains(text) ? screen : Phone.WaitFor(text);

        /// <summary>The screen once it no longer holds the text (the app filters a list in the background); fails if it stays.</summary>
        private string Without(string screen, string text)
        {
            // Re-reads the screen up to 50 times before the assertion fails.
            for (var tries = 0; screen.Contains(text) && tries < 50; tries++) screen = Phone.Screen();
            Assert.DoesNotContain(text, screen);
            return screen;
        }

        /// <summary>Runs the command on the first item of the kind at or below the screen line that holds the text.</summary>
        private string Do(string verb, string text, string kind = "", string argument = "")
        {
            var line = Line(text, kind);
            // Takes the text between the leading [ and the first ], e.g. [12] tap: Alle gives the
            // command tap 12 followed by the argument.
            return Phone.Execute($"{verb} {line.Substring(1, line.IndexOf(']') - 1)} {argument}");
        }

        private string Line(string text, string kind)
        {
            var screen = Phone.Screen();
            // Skips to the first line holding the text, then takes the first line from there, that
            // line included, that holds the kind and starts with [; otherwise it throws with the
            // whole screen in the message.
            return screen.Split('\n').SkipWhile(line => !line.Contains(text)).FirstOrDefault(line => line.Contains(kind) && line.StartsWith("["))
                   ?? throw new InvalidOperationException($"no {kind} at {text} on the screen:\n{screen}");
        }
    }
}
