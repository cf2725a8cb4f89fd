// Stand-in for one Evolution device (a Vacuklav autoclave or a MELAtherm thermo-disinfector): serves its status
// document GET /data.xml over HTTP on its own address, with the values its simulated program run gives at that moment.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading.Tasks;

namespace EvolutionDevice
{
    /// <summary>
    /// One device. Its program runs in accelerated time (Speed device seconds per real second) through the phases of
    /// its family and ends finished, or is cancelled or stopped by a malfunction on command.
    /// </summary>
    public class SimulatedDevice : IDisposable
    {
        private const string Idle = "Standby", Running = "Running", Finished = "Finished", Cancelled = "Cancelled", Malfunction = "Malfunction";

        /// <summary>Designation and family per type shorthand (the ones DeviceMappings and DeviceErrors.json hold).</summary>
        private static readonly (string Shorthand, string Designation, string Family)[] Types =
        {
            ("41-B", "Vacuklav 41 B+ Evolution", "Premium"),
            ("44-B", "Vacuklav 44 B+ Evolution", "Premium"),
            ("10E-DTA", "MELAtherm 10 Evolution", "MELAtherm"),
        };

        /// <summary>Phases of a run: x280 code, step name, device minutes, start/end temperature (°C) and pressure (bar).</summary>
        private static readonly Phase[] AutoclavePhases =
        {
            new Phase(1, "Heating", 5, 20, 121, 0, 1),
            new Phase(2, "Pre-vacuum", 8, 121, 115, 1, -0.8),
            new Phase(4, "Sterilizing", 6, 134, 134, 2.1, 2.1),
            new Phase(20, "Drying", 10, 134, 80, 0, -0.9),
        };

        private static readonly Phase[] DisinfectorPhases =
        {
            new Phase(1, "Heating", 8, 20, 93, 0, 0),
            new Phase(4, "Disinfecting", 5, 93, 93, 0, 0),
            new Phase(20, "Drying", 15, 93, 60, 0, 0),
        };

        private static readonly string[] AutoclavePrograms = { "Universal-B", "Quick-S", "Gentle-B", "Prion-B" };
        private static readonly string[] DisinfectorPrograms = { "Vario-TD", "Intensive", "Eco", "Rinse" };

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private string _state = Idle;
        private int _programNumber;
        private DateTime _startedAt;
        private TimeSpan _stoppedAt;
        private int _eventNumber;
        private int _batchesTotal, _batchesSuccessful, _batchesDay;

        public SimulatedDevice(IPAddress address, string typeShorthand, int manufacturingNumber, int port = 80)
        {
            Address = address;
            TypeShorthand = typeShorthand;
            ManufacturingNumber = manufacturingNumber;
            Port = port;
            var type = Types.FirstOrDefault(t => t.Shorthand == typeShorthand);
            Designation = type.Designation ?? typeShorthand;
            Family = type.Family ?? "Premium";
        }

        public IPAddress Address { get; }

        public int Port { get; }

        public string TypeShorthand { get; }

        public int ManufacturingNumber { get; }

        public int ManufacturingYear { get; set; } = 2018;

        /// <summary>x100 x110 x120 as the app joins them, e.g. 201841-B0001.</summary>
        public string SerialNumber => $"{ManufacturingYear}{TypeShorthand}{ManufacturingNumber:D4}";

        public string Designation { get; }

        /// <summary>Root attribute type: "Premium" (autoclave) or "MELAtherm".</summary>
        public string Family { get; }

        /// <summary>Device seconds per real second (default 60: one program minute per second).</summary>
        public double Speed { get; set; } = 60;

        /// <summary>Firmware version in the root attribute version.</summary>
        public string Version { get; set; } = "1.0";

        private Phase[] Phases => Family == "MELAtherm" ? DisinfectorPhases : AutoclavePhases;

        private TimeSpan Duration => TimeSpan.FromMinutes(Phases.Sum(p => p.Minutes));

        /// <summary>Starts serving http://Address:Port/data.xml.</summary>
        public void Start()
        {
            _listener.Prefixes.Add($"http://{Address}:{Port}/");
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public void Dispose() => _listener.Close();

        /// <summary>Starts program programNumber from its first phase (also after a malfunction or cancel).</summary>
        public void StartProgram(int programNumber = 1)
        {
            lock (_lock)
            {
                Update();
                _programNumber = programNumber;
                _startedAt = DateTime.UtcNow;
                _state = Running;
                _eventNumber = 0;
                _batchesTotal++;
                _batchesDay++;
            }
        }

        /// <summary>Lets the running program reach its end at once.</summary>
        public void Finish() => Stop(Finished, 0);

        public void Cancel() => Stop(Cancelled, 0);

        /// <summary>Stops the program (if any) with a malfunction showing event eventNumber.</summary>
        public void Fail(int eventNumber) => Stop(Malfunction, eventNumber);

        /// <summary>The state the app reads (x280 maps it), e.g. "Sterilizing", "Finished" or "Malfunction".</summary>
        public string State
        {
            get
            {
                lock (_lock)
                {
                    Update();
                    return _state == Running ? PhaseAt(Elapsed()).Name : _state;
                }
            }
        }

        /// <summary>The status document as GET /data.xml returns it now.</summary>
        public string StatusDocument()
        {
            lock (_lock)
            {
                Update();
                var de = CultureInfo.GetCultureInfo("de-DE");
                var elapsed = _state == Running ? Elapsed() : _stoppedAt;
                var phase = PhaseAt(elapsed);
                var index = Array.IndexOf(Phases, phase);
                var inPhase = elapsed.TotalMinutes - Phases.Take(index).Sum(p => p.Minutes);
                var share = _programNumber == 0 ? 0 : Math.Min(1, inPhase / phase.Minutes);
                var programs = Family == "MELAtherm" ? DisinfectorPrograms : AutoclavePrograms;
                var code = _state == Running ? phase.Code : _state == Finished ? 21 : _state == Cancelled ? 9 : _state == Malfunction ? 14 : 0;
                var values = new object[]
                {
                    ManufacturingYear, TypeShorthand, ManufacturingNumber, _programNumber,
                    _programNumber == 0 ? "" : _programNumber <= programs.Length ? programs[_programNumber - 1] : $"Program {_programNumber}",
                    _programNumber == 0 ? 0 : index + 1, _programNumber == 0 ? "" : _state == Finished ? "Program end" : phase.Name,
                    elapsed.ToString(@"hh\:mm\:ss"), _state == Finished ? 1 : _state == Running || _state == Idle ? 0 : 2,
                    _eventNumber == 0 ? "" : _eventNumber.ToString(),
                    _eventNumber == 0 ? "" : $"Event {_eventNumber}",
                    _eventNumber == 0 ? "" : EventBody(_eventNumber),
                    Duration.ToString(@"hh\:mm\:ss"), _batchesTotal, _batchesSuccessful, _batchesDay,
                    (phase.PressureStart + share * (phase.PressureEnd - phase.PressureStart)).ToString("0.0", de),
                    (_programNumber == 0 ? 20 : phase.TemperatureStart + share * (phase.TemperatureEnd - phase.TemperatureStart)).ToString("0.0", de),
                    code, _state == Running ? Math.Ceiling((Duration - elapsed).TotalMinutes).ToString(CultureInfo.InvariantCulture) : "0",
                    1000 - _batchesTotal, DateTime.Today.AddYears(1).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
                };
                var xml = new StringBuilder($"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<data type=\"{Family}\" version=\"{Version}\">\n");
                for (var i = 0; i < values.Length; i++)
                {
                    xml.Append($"  <x{100 + 10 * i}>{SecurityElement.Escape(values[i].ToString())}</x{100 + 10 * i}>\n");
                }

                return xml.Append("</data>\n").ToString();
            }
        }

        private static string EventBody(int eventNumber)
        {
            switch (eventNumber)
            {
                case 12: return "Door seal dirty or damaged.";
                case 35: return "Feed water tank empty.";
                case 51: return "Dosing hose kinked.";
                default: return $"Malfunction {eventNumber}.";
            }
        }

        private TimeSpan Elapsed() => TimeSpan.FromSeconds((DateTime.UtcNow - _startedAt).TotalSeconds * Speed);

        private Phase PhaseAt(TimeSpan elapsed)
        {
            var minutes = elapsed.TotalMinutes;
            foreach (var phase in Phases)
            {
                if (minutes < phase.Minutes)
                {
                    return phase;
                }

                minutes -= phase.Minutes;
            }

            return Phases[Phases.Length - 1];
        }

        /// <summary>A run whose time is up becomes finished (called under the lock).</summary>
        private void Update()
        {
            if (_state == Running && Elapsed() >= Duration)
            {
                _state = Finished;
                _stoppedAt = Duration;
                _batchesSuccessful++;
            }
        }

        /// <summary>Finishing and cancelling stop a running program only; a malfunction can come at any time.</summary>
        private void Stop(string state, int eventNumber)
        {
            lock (_lock)
            {
                Update();
                if (_state == Running)
                {
                    _stoppedAt = state == Finished ? Duration : Elapsed();
                    _batchesSuccessful += state == Finished ? 1 : 0;
                }
                else if (state != Malfunction)
                {
                    return;
                }

                _state = state;
                _eventNumber = eventNumber;
            }
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                var response = context.Response;
                var found = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/data.xml";
                var body = Encoding.UTF8.GetBytes(found ? StatusDocument() : "Not found.");
                response.StatusCode = found ? 200 : 404;
                response.ContentType = found ? "text/xml; charset=utf-8" : "text/plain";
                response.ContentLength64 = body.Length;
                await response.OutputStream.WriteAsync(body);
                response.Close();
            }
        }

        private record Phase(int Code, string Name, double Minutes, double TemperatureStart, double TemperatureEnd, double PressureStart, double PressureEnd);
    }
}
