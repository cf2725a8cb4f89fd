// Stand-in program for Evolution devices and the MELAview gateway on loopback; see SimulatedDevice.cs and Gateway.cs.
//
// Usage: dotnet run --project stubs/EvolutionDevice -- [--device IP:SHORTHAND:NUMBER]... [--gateway IP] [options]
//   --device IP:SHORTHAND:NUMBER  a device on its own address (127.0.0.2, 127.0.0.3, ...), with a type shorthand that
//                                 DeviceMappings knows (41-B, 44-B, 10E-DTA) and its manufacturing number; its serial is
//                                 2018 + SHORTHAND + NUMBER as four digits (127.0.0.2:41-B:1 gives 201841-B0001).
//   --http-port N                 port of the devices' GET /data.xml (default 80; the app always asks on 80).
//   --speed X                     device seconds per real second (default 60: a program minute per second).
//   --gateway IP                  start the MELAview gateway on IP (e.g. 127.0.0.1, the app's UdpBroadcastAddress).
//   --gateway-port N              its UDP discovery and TCP command port (default 12345).
//   --answer-port N               port the discovery answer goes to on the sender's address (default 12346).
//   --archive DIR                 where the gateway stores archived seal checks (default MelaviewArchive here).
// Commands on standard input (N = the device's place in the --device list, from 1, or its IP):
//   start N [PROGRAM]   start program PROGRAM (default 1): heating, pre-vacuum (autoclaves), sterilizing, drying,
//                       then finished by itself
//   finish N            let the running program end at once (finished)
//   cancel N            cancel the running program
//   error N [EVENT]     malfunction with event number EVENT (default 35 for autoclaves, 51 for MELAtherm)
//   status              one line per device
//   quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace EvolutionDevice
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var specs = new List<string>();
            int httpPort = 80, gatewayPort = 12345, answerPort = 12346;
            double speed = 60;
            string gatewayAddress = null, archive = Path.GetFullPath("MelaviewArchive");
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--device": specs.Add(args[i + 1]); break;
                    case "--http-port": httpPort = int.Parse(args[i + 1]); break;
                    case "--speed": speed = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
                    case "--gateway": gatewayAddress = args[i + 1]; break;
                    case "--gateway-port": gatewayPort = int.Parse(args[i + 1]); break;
                    case "--answer-port": answerPort = int.Parse(args[i + 1]); break;
                    case "--archive": archive = Path.GetFullPath(args[i + 1]); break;
                    default: throw new ArgumentException($"Unknown option {args[i]}.");
                }
            }

            var devices = specs.Select(spec => spec.Split(':')).Select(part =>
                new SimulatedDevice(IPAddress.Parse(part[0]), part[1], int.Parse(part[2]), httpPort) { Speed = speed }).ToList();
            foreach (var device in devices)
            {
                device.Start();
            }

            var gateway = gatewayAddress == null ? null : new Gateway(IPAddress.Parse(gatewayAddress), archive, devices, gatewayPort, answerPort);
            gateway?.Start();
            if (gateway != null)
            {
                Console.WriteLine($"MELAview gateway on {gateway.Address}:{gateway.Port} (archive {archive}).");
            }

            PrintStatus(devices);
            for (string line; (line = Console.ReadLine()) != null;)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var device = words.Length > 1 ? devices.Where((d, i) => words[1] == $"{i + 1}" || words[1] == d.Address.ToString()).FirstOrDefault() : null;
                var number = words.Length > 2 && int.TryParse(words[2], out var n) ? n : (int?)null;
                switch (words.FirstOrDefault())
                {
                    case null: continue;
                    case "quit": return;
                    case "status": PrintStatus(devices); continue;
                    case "start" when device != null: device.StartProgram(number ?? 1); break;
                    case "finish" when device != null: device.Finish(); break;
                    case "cancel" when device != null: device.Cancel(); break;
                    case "error" when device != null: device.Fail(number ?? (device.Family == "MELAtherm" ? 51 : 35)); break;
                    default: Console.WriteLine("Commands: start N [PROGRAM], finish N, cancel N, error N [EVENT], status, quit"); continue;
                }

                PrintStatus(new[] { device });
            }

            // Without standard input (e.g. started in the background) it runs until stopped.
            Thread.Sleep(Timeout.Infinite);
        }

        private static void PrintStatus(IEnumerable<SimulatedDevice> devices)
        {
            foreach (var device in devices)
            {
                Console.WriteLine($"{device.Address}:{device.Port} {device.SerialNumber} {device.Designation}: {device.State}");
            }
        }
    }
}
