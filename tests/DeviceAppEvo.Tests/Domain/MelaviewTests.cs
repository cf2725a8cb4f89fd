/*
 * Tests device discovery and seal check archiving against loopback peers that play the remote
 * side. A UdpClient waits for the discovery broadcast and answers with the ASCII text MELAview to
 * a known answer port; a TcpListener, through ServeAsync, reads one newline-ended command, writes
 * a canned answer and collects everything the app sends until it closes the connection. The device
 * list answer is binary-serialized with a binder that rewrites the assembly name in the stream.
 * Containers come from DomainData.Load, so the detected or saved IP address lands in a temporary
 * settings database that the tests can read back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Communication.Discovery;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Export;
using Dorrivan.DeviceAppEvo.Export.Contracts;
using Dorrivan.Libs.App.Communication;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Communication.TcpCommunication.DeviceDetermination;
using Dorrivan.Libs.App.Communication.TcpCommunication.SealChecks;
using Dorrivan.Libs.App.Communication.UdpCommunication;
using DeviceAppEvo.Tests.Libs;
using Prism.Events;
using Prism.Ioc;
using Xunit;
using Archiver = Dorrivan.DeviceAppEvo.Communication.SealCheckArchiver.SealCheckArchiver;
using ContractsDevice = Dorrivan.Libs.App.Communication.Contracts.Device;
using Timer = Dorrivan.Libs.App.Threading.Timer;

namespace DeviceAppEvo.Tests.Domain
{
    public class MelaviewTests
    {
        /// <summary>MELAview's TCP side: reads one command line, answers, then reads what follows until the app closes.</summary>
        private static async Task<(string Command, string Files)> ServeAsync(TcpListener listener, byte[] answer)
        {
            // Accepts exactly one connection; a second connection from the app would never be
            // served.
            using var client = await listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            var command = new StringBuilder();
            // Reads one byte at a time so that nothing past the newline is consumed before the
            // answer is written.
            for (int b; (b = stream.ReadByte()) != '\n';)
            {
                command.Append((char)b);
            }
            await stream.WriteAsync(answer);
            var rest = new MemoryStream();
            // CopyToAsync returns only when the app closes its side, so the returned text is
            // everything sent after the command.
            await stream.CopyToAsync(rest);
            // TrimEnd accepts both \n and \r\n line ends, so the command compares equal to e.g.
            // GetDevices.
            return (command.ToString().TrimEnd('\r'), Encoding.UTF8.GetString(rest.ToArray()));
        }

        /// <summary>The device list as MELAview serializes it, naming its own assembly.</summary>
        private static byte[] DeviceList(params (string SerialNumber, string IpAddress)[] devices)
        {
            var list = devices.Select(d =>
            {
                var device = new ContractsDevice();
                // The private fields are set by reflection; if a field name stops matching,
                // GetField returns null and SetValue throws NullReferenceException.
                typeof(ContractsDevice).GetField("m_SerialNumber", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(device, d.SerialNumber);
                typeof(ContractsDevice).GetField("m_IpAddress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(device, d.IpAddress);
                return device;
            }).ToList();
            using var stream = new MemoryStream();
            // With this binder the stream names the device type's assembly as Melaview.Server
            // instead of the test-side assembly.
            new BinaryFormatter { Binder = new SenderAssembly() }.Serialize(stream, list);
            return stream.ToArray();
        }

        private class SenderAssembly : SerializationBinder
        {
            /// <summary>
            /// Only serialization goes through this binder, so binding back to a type is never
            /// needed.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName) => throw new NotSupportedException();

            public override void BindToName(Type type, out string assemblyName, out string typeName)
            {
                // A null assembly name keeps the default for every type other than the device
                // type.
                assemblyName = type == typeof(ContractsDevice) ? "Melaview.Server" : null;
                // Generic type names embed their arguments' assembly names, e.g. List`1[[…Device,
                // <contracts assembly full name>]] becomes List`1[[…Device, Melaview.Server]].
                typeName = type.FullName.Replace(typeof(ContractsDevice).Assembly.FullName, "Melaview.Server");
            }
        }

        [Fact]
        public async Task Devices_are_found_through_the_melaview_that_answers_the_broadcast()
        {
            // Checks the module's registration only; the test itself builds a UdpCommunication on
            // loopback ports.
            Assert.IsType<UdpCommunication>(Modules.Load(new CommunicationModule()).Resolve<IUdpCommunication>());
            var container = DomainData.Load();
            var answerPort = DomainData.FreePort(SocketType.Dgram);
            using var udpPeer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            var tcpPeer = new TcpListener(IPAddress.Loopback, 0);
            tcpPeer.Start();
            // Waits for one broadcast and replies to the sender's address at the port the app
            // listens on for answers.
            var broadcastAnswered = Task.Run(async () =>
            {
                var broadcast = await udpPeer.ReceiveAsync();
                await udpPeer.SendAsync(Encoding.ASCII.GetBytes("MELAview"), new IPEndPoint(broadcast.RemoteEndPoint.Address, answerPort));
            });
            // The TCP peer is listening before discovery starts, so the follow-up device list
            // request finds it.
            var deviceListSent = ServeAsync(tcpPeer, DeviceList(("201841-B0001", "10.2.2.2:80"), ("2018XY0001", "10.2.2.3")));
            using var udp = new UdpCommunication(((IPEndPoint)udpPeer.Client.LocalEndPoint).Port, answerPort, null, IPAddress.Loopback);
            // The timer period of one minute is longer than the ten second wait below.
            var discoverer = new DeviceDiscoverer(new EventAggregator(), udp, new TcpCommunicationDeviceDetermination(((IPEndPoint)tcpPeer.LocalEndpoint).Port),
                Timer.CreateTimerWithPeriod(TimeSpan.FromMinutes(1)), container.Resolve<IMelaviewIpAddressProvider>(), container.Resolve<IDeviceTypeShorthandParser>());
            var received = new TaskCompletionSource();
            discoverer.DevicesReceived += () => received.TrySetResult();

            discoverer.StartDeviceDiscovery();
            // WaitAsync throws TimeoutException if DevicesReceived is not raised within ten
            // seconds.
            await received.Task.WaitAsync(TimeSpan.FromSeconds(10));

            Assert.Equal("GetDevices", (await deviceListSent).Command);
            var device = Assert.Single(discoverer.GetDiscoveredDevices());
            Assert.Equal(("201841-B0001", "10.2.2.2", "41-B"), (device.SerialNumber, device.IpAddress, device.TypeShorthand));
            // Discovery stores the address that answered the broadcast, here loopback, through the
            // provider.
            Assert.Equal(IPAddress.Loopback, container.Resolve<IMelaviewIpAddressProvider>().LoadMelaviewIpAddress());
            tcpPeer.Stop();
        }

        [Fact]
        public async Task Melaview_is_detected_again_after_a_canceled_detection()
        {
            var container = DomainData.Load();
            var answerPort = DomainData.FreePort(SocketType.Dgram);
            using var udpPeer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            using var udp = new UdpCommunication(((IPEndPoint)udpPeer.Client.LocalEndPoint).Port, answerPort, null, IPAddress.Loopback);
            // Detection only uses the UDP side and the address provider, so the other dependencies
            // are null.
            var archiver = new Archiver(null, null, null, udp, container.Resolve<IMelaviewIpAddressProvider>());
            var outcome = "";
            // Nothing answers the first broadcast, so this token cancels the first detection after
            // 300 ms.
            using var cancel = new CancellationTokenSource(TimeSpan.FromMilliseconds(300));

            await archiver.DetectMelaviewAsync(_ => Task.CompletedTask, () => outcome += "failed ", () => outcome += "canceled ", cancel.Token);
            // Consumes the broadcast of the canceled detection, so the peer task below answers the
            // second one.
            await udpPeer.ReceiveAsync();
            var broadcastAnswered = Task.Run(async () =>
            {
                var broadcast = await udpPeer.ReceiveAsync();
                await udpPeer.SendAsync(Encoding.ASCII.GetBytes("MELAview"), new IPEndPoint(broadcast.RemoteEndPoint.Address, answerPort));
            });
            // With a null token the second detection relies on the peer's answer; the expected
            // outcome shows failed is never called.
            await archiver.DetectMelaviewAsync(_ => { outcome += "detected"; return Task.CompletedTask; }, () => outcome += "failed", () => outcome += "canceled", null);

            Assert.Equal("canceled detected", outcome);
            await broadcastAnswered;
        }

        /// <summary>
        /// Three cases: OK sends the file; NOK reports RejectedBecauseOtherCommandIsProcessing and
        /// nothing follows the command; a stopped listener yields HostTimeout. The file name joins
        /// DateCreated 20240301 with DateRecorded 20240305_140709, and the text is file name, \x1C,
        /// HTML, \x1C.
        /// </summary>
        [Theory]
        [InlineData("OK", null, "SealCheck_20240301_20240305_140709.html\x1C<h1>[SealCheck]</h1><p>Vacuklav 05.03.2024 14:07:09 AQI=</p>\x1C")]
        [InlineData("NOK", SendSealCheckError.RejectedBecauseOtherCommandIsProcessing, "")]
        [InlineData(null, SendSealCheckError.HostTimeout, null)]
        public async Task Seal_checks_are_archived_on_melaview_as_html_files(string answer, SendSealCheckError? expectedError, string expectedFiles)
        {
            var container = DomainData.Load();
            // The archiver connects to the saved address, here loopback.
            container.Resolve<IMelaviewIpAddressProvider>().SaveMelaviewIpAddress(IPAddress.Loopback);
            var peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            var port = ((IPEndPoint)peer.LocalEndpoint).Port;
            var served = answer == null ? null : ServeAsync(peer, Encoding.ASCII.GetBytes(answer + "\r\n"));
            if (answer == null)
            {
                // With the listener stopped the port is closed, so the connection attempt fails.
                peer.Stop();
            }
            var archiver = new Archiver(container.Resolve<ISealCheckWriterFactory>(), new SealCheckFileNameProvider(),
                new TcpCommunicationSealChecks(port), null, container.Resolve<IMelaviewIpAddressProvider>());
            archiver.SetSealChecksToArchive(new[] { new SealCheck { DeviceDesignation = "Vacuklav", DateCreated = new DateTime(2024, 3, 1), DateRecorded = DomainData.Now, ImageSource = new byte[] { 1, 2 } } });
            var result = new TaskCompletionSource<SendSealCheckError?>();

            // Success sets null and failure sets the error, so one awaited task covers all three
            // cases.
            await archiver.ContinueArchiveAsync(() => result.TrySetResult(null), e => result.TrySetResult(e), CancellationToken.None);

            Assert.Equal(expectedError, await result.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            if (served != null)
            {
                // The command line and the files sent after it are only checked when a peer
                // answered.
                Assert.Equal(("TransmitFilesToMelDoc", expectedFiles), await served);
                peer.Stop();
            }
        }
    }
}
