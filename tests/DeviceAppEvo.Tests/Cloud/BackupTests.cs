/*
 * Runs the backup library's Google Drive client against a local server started for each test. The
 * test class itself is registered as the app's clock, its list of files to back up and its public
 * backup folder. The constructor builds a container with the compression and file modules, adds
 * OAuth and Drive settings pointing at the server's base URL, and only then lets BackupModule
 * register its types, so they resolve against these instances. Accounts are kept in a JSON file
 * inside the test's temporary folder, and a test moves _now to control the time that names each
 * backup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CloudServer;
using DeviceAppEvo.Tests.Libs;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.Libs.App.Backup;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Compression;
using Dorrivan.Libs.App.Configuration;
using Dorrivan.Libs.App.Configuration.Contracts;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Ioc;
using Prism.Unity;
using Unity;
using Xamarin.Auth;
using Xunit;

namespace DeviceAppEvo.Tests.Cloud
{
    /// <summary>
    /// The backup jobs of Dorrivan.Libs.App.Backup as the app registers them, against the cloud stand-in; this class is the app's clock, its
    /// backupable files and its backup folder.
    /// </summary>
    [Collection(PhoneState.Name)]
    public class BackupTests : ITimestampProvider, IBackupableContentProvider, IBackupDirectoryProvider, IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
        private readonly Server _server;
        private readonly IContainerExtension _container = Modules.Load(new CompressionModule(), new FileIOModule());
        private DateTime _now = DateTime.Now;

        public BackupTests()
        {
            // The server reads its seed data from CloudServerData next to the test binaries and
            // keeps what it stores in the cloud subfolder of this test's folder.
            _server = new Server(Path.Combine(AppContext.BaseDirectory, "CloudServerData"), Path.Combine(_folder, "cloud"));
            _server.Start();
            // FilePath is static, so it is set again for every test, and the PhoneState collection
            // keeps tests from running in parallel on it.
            AccountStore.FilePath = Path.Combine(_folder, "accounts.json");
            Directory.CreateDirectory(AppFolder);
            var url = _server.BaseUrl;
            var unity = ((UnityContainerExtension)_container).Instance;
            // The settings are key/value pairs in XML. The auth, token and Drive API addresses all
            // sit under the server's base URL, so no request leaves the machine.
            unity.RegisterInstance<IConfigDictionary<string>>("PlatformConfigurationDictionary", new ConfigDictionary<string>(new KeyValueParser(
                new XmlDocumentProvider($@"<Root><KeyValuePair key='OAuth2ClientId' value='app'/><KeyValuePair key='OAuth2Scope' value='drive.file'/>
                    <KeyValuePair key='OAuth2AuthEndpoint' value='{url}oauth2/auth'/><KeyValuePair key='OAuth2TokenEndpoint' value='{url}oauth2/token'/>
                    <KeyValuePair key='OAuth2RedirectUrl' value='de.dorrivan.deviceapp:/oauth2redirect'/>
                    <KeyValuePair key='BackupFolder' value='DeviceApp'/><KeyValuePair key='GoogleDriveApiUrl' value='{url}'/></Root>"))));
            unity.RegisterInstance("DeviceName", "Test phone");
            unity.RegisterInstance("AppBaseFolder", AppFolder);
            unity.RegisterInstance<ITimestampProvider>(this);
            unity.RegisterInstance<IBackupableContentProvider>(this);
            unity.RegisterInstance<IBackupDirectoryProvider>(this);
            // BackupModule registers its types last, after the instances it is expected to resolve
            // against.
            new BackupModule().RegisterTypes(_container);
        }

        private string AppFolder => Path.Combine(_folder, "app");

        private string AppFile => Path.Combine(AppFolder, "devices.db");

        public DateTime GetTimestamp() => _now;

        /// <summary>The app's files, relative paths with a leading separator as the app makes them.</summary>
        public BackupElement[] GetElementsToBackup() =>
            Directory.GetFiles(AppFolder).Select(file => new BackupElement(file, file.Replace(AppFolder, string.Empty))).ToArray();

        public string GetBackupBaseDirectory() => Path.Combine(_folder, "public");

        public void Dispose() => _server.Dispose();

        [Fact]
        public async Task Google_Drive_uploads_report_rising_progress_and_lists_every_page_dated_by_name_or_creation_time()
        {
            // With one file per page, listing two backups needs two pages, so paging is exercised.
            _server.PageSize = 1;
            Assert.True((await _container.Resolve<IAuthentication>().RequestAuthenticationAsync()).IsSuccessful);
            // Random bytes do not compress away, so the upload stays large enough to report
            // progress more than twice, as asserted below.
            var contents = new byte[600_000];
            new Random(1).NextBytes(contents);
            File.WriteAllBytes(AppFile, contents);
            var client = _container.Resolve<IBackupClientFactory>().CreateRemoteBackupClient();
            var progress = new List<double>();
            // The first backup is dated 70 seconds back and cut to whole seconds. This matches the
            // seconds-only time in its file name, so the equality check below can hold.
            _now = DateTime.Now.AddSeconds(-70);
            _now = _now.AddTicks(-(_now.Ticks % TimeSpan.TicksPerSecond));
            await client.CreateBackupAsync(progress.Add);
            var named = _now;
            // 61 minutes back, the name's time lies more than two minutes from Drive's creation
            // time, so the listing falls back to the creation time, which is near now.
            _now = DateTime.Now.AddMinutes(-61);
            await client.CreateBackupAsync();

            // Exactly one reported value reaches 1.0, and the values never decrease.
            Assert.Equal(new[] { 1.0 }, progress.Where(p => p >= 1));
            Assert.True(progress.Count > 2 && progress.SequenceEqual(progress.OrderBy(p => p)));
            var files = (await client.ListBackupFilesAsync()).OrderBy(f => f.Timestamp).ToArray();
            Assert.Equal(2, files.Length);
            Assert.All(files, f => Assert.Equal("Test phone", f.DeviceName));
            Assert.Equal($"backup_{named:yyyy-MM-dd_HHmmss}.zip", files[0].Name);
            // The name's time stands within two minutes of Drive's creation time, else the creation time does.
            Assert.Equal(named, files[0].Timestamp);
            Assert.True(DateTime.Now - files[1].Timestamp < TimeSpan.FromMinutes(1));
        }

        [Theory]
        [InlineData(true, null, null, false, null)]
        [InlineData(true, "unknown", null, false, BackupError.NotAuthentificated)]
        [InlineData(false, null, "unknown", false, BackupError.NotAuthentificated)]
        [InlineData(false, null, null, true, BackupError.ConnectionFailed)]
        public async Task Expired_and_unknown_tokens_refresh_or_fail_the_backup(bool expired, string refreshToken, string accessToken,
            bool serverDown, BackupError? error)
        {
            var authentication = _container.Resolve<IAuthentication>();
            await authentication.RequestAuthenticationAsync();
            var store = AccountStore.Create();
            var account = (await store.FindAccountsForServiceAsync("GoogleOAuth2")).Single();
            // A null parameter keeps the token issued by the server. expires_at is written in RFC
            // 1123 form, either one minute past or 30 minutes ahead.
            account.Properties["refresh_token"] = refreshToken ?? account.Properties["refresh_token"];
            account.Properties["access_token"] = accessToken ?? account.Properties["access_token"];
            account.Properties["expires_at"] = DateTime.UtcNow.AddMinutes(expired ? -1 : 30).ToString("R");
            await store.SaveAsync(account, "GoogleOAuth2");
            File.WriteAllText(AppFile, "data");
            // Stopping the server before the backup makes the connection fail. Dispose also runs
            // at teardown.
            if (serverDown) _server.Dispose();

            var exception = await Record.ExceptionAsync(() =>
                _container.Resolve<IBackupClientFactory>().CreateRemoteBackupClient().CreateBackupAsync());

            // The library's error factory maps the exception to the expected BackupError. No
            // exception means no error, as in the first case, where the expired token is
            // refreshed.
            Assert.Equal(error, exception == null ? null : _container.Resolve<IBackupErrorFactory>().CreateFromException(exception));
            // The account stays authenticated unless the refresh token was replaced. An unknown
            // access token alone fails the backup but does not sign the account out.
            Assert.Equal(refreshToken == null, await authentication.IsAuthenticatedAsync());
        }
    }
}
