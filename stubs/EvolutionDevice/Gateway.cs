// Stand-in for the MELAview gateway (also the seal-check archive): answers the app's UDP discovery and its TCP commands
// GetDevices (the device list as the app's DeviceSerializer reads it) and TransmitFilesToMelDoc (files stored in a folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using ContractsDevice = Dorrivan.Libs.App.Communication.Contracts.Device;

namespace EvolutionDevice
{
    /// <summary>
    /// UDP on Address:Port: any datagram is answered with "MELAview" to the sender's address on AnswerPort.
    /// TCP on Address:Port: one command line per connection; a connection without a command is just accepted.
    /// </summary>
    public class Gateway : IDisposable
    {
        private readonly TcpListener _tcp;
        private readonly UdpClient _udp;

        public Gateway(IPAddress address, string archiveFolder, IEnumerable<SimulatedDevice> devices, int port = 12345, int answerPort = 12346)
        {
            Address = address;
            ArchiveFolder = archiveFolder;
            Devices = devices.ToList();
            Port = port;
            AnswerPort = answerPort;
            _tcp = new TcpListener(address, port);
            _udp = new UdpClient(new IPEndPoint(address, port));
        }

        public IPAddress Address { get; }

        /// <summary>TCP and UDP port of the commands and the discovery.</summary>
        public int Port { get; }

        public int AnswerPort { get; }

        /// <summary>Where the archived seal-check files go.</summary>
        public string ArchiveFolder { get; }

        /// <summary>The devices GetDevices lists (may change while running).</summary>
        public List<SimulatedDevice> Devices { get; }

        public void Start()
        {
            Directory.CreateDirectory(ArchiveFolder);
            _tcp.Start();
            Task.Run(AnswerDiscoveryAsync);
            Task.Run(AcceptAsync);
        }

        public void Dispose()
        {
            _tcp.Stop();
            _udp.Dispose();
        }

        /// <summary>The list as the gateway sends it: BinaryFormatter, List of the communication contracts' Device, "ip:port" addresses.</summary>
        public byte[] SerializeDevices()
        {
            var list = Devices.ToList().Select(d =>
            {
                var device = new ContractsDevice();
                Set(device, "m_SerialNumber", d.SerialNumber);
                Set(device, "m_IpAddress", $"{d.Address}:{d.Port}");
                Set(device, "m_Designation", d.Designation);
                return device;
            }).ToList();
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, list);
                return stream.ToArray();
            }
        }

        private static void Set(ContractsDevice device, string field, string value) =>
            typeof(ContractsDevice).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device, value);

        private async Task AnswerDiscoveryAsync()
        {
            var answer = Encoding.ASCII.GetBytes("MELAview");
            while (true)
            {
                try
                {
                    var request = await _udp.ReceiveAsync();
                    await _udp.SendAsync(answer, answer.Length, new IPEndPoint(request.RemoteEndPoint.Address, AnswerPort));
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    // An unreachable answer port shows up on the next receive; the gateway keeps listening.
                }
            }
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _tcp.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var command = new StringBuilder();
                    for (int b; (b = stream.ReadByte()) >= 0 && b != '\n';)
                    {
                        command.Append((char)b);
                    }

                    switch (command.ToString().TrimEnd('\r'))
                    {
                        case "GetDevices":
                            stream.Write(SerializeDevices());
                            break;
                        case "TransmitFilesToMelDoc":
                            stream.Write(Encoding.ASCII.GetBytes("OK\r\n"));
                            var received = new MemoryStream();
                            stream.CopyTo(received);
                            StoreFiles(received.ToArray());
                            break;
                    }
                }
                catch (IOException)
                {
                    // The app closed the connection early.
                }
            }
        }

        /// <summary>Files arrive as name 0x1C contents 0x1C, one after another.</summary>
        private void StoreFiles(byte[] data)
        {
            var start = 0;
            string name = null;
            for (var i = 0; i < data.Length; i++)
            {
                if (data[i] != 0x1C)
                {
                    continue;
                }

                if (name == null)
                {
                    name = Path.GetFileName(Encoding.UTF8.GetString(data, start, i - start));
                }
                else
                {
                    File.WriteAllBytes(Path.Combine(ArchiveFolder, name), data.Skip(start).Take(i - start).ToArray());
                    Console.WriteLine($"Archived {name}");
                    name = null;
                }

                start = i + 1;
            }
        }
    }
}
