/*
 * PhoneState is the xUnit collection that every test class changing static phone state joins by
 * name, so xUnit runs those classes one after another. SystemServicesTests covers four services.
 * The camera permission checker is tested with and without a refusal. The WiFi checker is tested
 * on each network profile. The internet checker probes a local TCP listener, and a decorator maps
 * file extensions to MIME types. Each test that changes shared state restores it in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Dorrivan.Libs.App.SystemServices;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xunit;

namespace DeviceAppEvo.Tests.Platform
{
    /// <summary>Tests that set the phone's state (network, permissions, model, display) run one at a time.</summary>
    [CollectionDefinition(Name)]
    public class PhoneState
    {
        /// <summary>
        /// Every Collection attribute must repeat this exact string to join the collection.
        /// </summary>
        public const string Name = "Platform phone state";
    }

    [Collection(PhoneState.Name)]
    public class SystemServicesTests
    {
        [Theory]
        [InlineData(false, "granted")]
        [InlineData(true, "denied")]
        public async Task Permission_checker_asks_the_user_and_reports_the_answer(bool userRefuses, string expected)
        {
            var denied = CrossPermissions.Current.Denied;
            // The denied set is shared with other tests, so it is changed under a lock on itself.
            // Camera is added only for the refusing case, which is what makes the request come
            // back denied.
            lock (denied) if (userRefuses) denied.Add(Permission.Camera);
            try
            {
                var checker = BasePermissionChecker.CreateCameraPermissionChecker();
                var answer = "";

                // The four callbacks cover granted, denied, denied before, and an error message.
                // The expected values show that a refusal goes to the second callback, not the
                // third.
                await checker.CheckAndRequestPermissionAsync(() => answer = "granted", () => answer = "denied",
                    () => answer = "denied before", e => answer = e.Message);

                Assert.Equal(expected, answer);
                Assert.Equal(!userRefuses, checker.HasPermission);
                // This overload returns the answer as a bool and calls back only on an error.
                Assert.Equal(!userRefuses, await checker.CheckAndRequestPermissionAsync(e => answer = e.Message));
            }
            finally
            {
                lock (denied) denied.Remove(Permission.Camera);
            }
        }

        [Theory]
        [InlineData(ConnectionProfile.WiFi, true)]
        [InlineData(ConnectionProfile.Cellular, false)]
        public void WiFi_checker_sees_only_a_WiFi_link(ConnectionProfile link, bool expected)
        {
            Connectivity.SetNetwork(NetworkAccess.Internet, link);
            try
            {
                Assert.Equal(expected, new WiFiConnectionChecker().IsConnected());
            }
            finally
            {
                // The network goes back to internet over WiFi for the tests that follow.
                Connectivity.SetNetwork(NetworkAccess.Internet, ConnectionProfile.WiFi);
            }
        }

        [Fact]
        public async Task Internet_checker_connects_to_the_configured_probe()
        {
            // Port 0 lets the operating system pick a free port, which is read back on the next
            // line.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var checker = new InternetConnectionChecker("127.0.0.1", port);

            Assert.True(await checker.IsConnectedAsync());
            Assert.False(await checker.IsNotConnectedAsync());
            Assert.True(await checker.IsReachableAsync("localhost", port));

            // With the listener stopped, nothing accepts on that port, so the probes that follow
            // must report no connection.
            listener.Stop();
            bool? checkedResult = null;
            checker.CheckConnection(connected => checkedResult = connected, () => { });
            // Assert.False fails on null, so this passes only if CheckConnection called back with
            // false before it returned.
            Assert.False(checkedResult);
            Assert.False(await checker.IsReachableAsync("localhost", port));
        }

        [Theory]
        [InlineData("Manual.pdf", "application/pdf")]
        [InlineData("Manual", "*/*")]
        public void Documents_get_the_mime_type_mapped_to_their_extension(string fileName, string expected)
        {
            var factory = new MimeTypeDocumentFactoryDecorator(new DocumentFactory(),
                new Dictionary<string, string> { [".pdf"] = "application/pdf" });

            Assert.Equal(expected, factory.CreateFromStream(Stream.Null, fileName).MimeType);
        }
    }
}
