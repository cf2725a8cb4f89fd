/*
 * Exercises the device domain: reading a status report over HTTP, mapping state codes, turning
 * failures and invalid input into errors, duplicate checks, naming new devices, the state filters
 * run over a device's history, and the demo device simulation. Reports are served by a one-shot
 * HttpListener on a free loopback port and read by the same request class the app uses. The other
 * tests resolve their services from the container that DomainData.Load builds.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Communication.DemoFakes;
using Dorrivan.DeviceAppEvo.Communication.Evolution;
using Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.Libs.App.Communication;
using Prism.Ioc;
using Xunit;

namespace DeviceAppEvo.Tests.Domain
{
    public class DevicesTests
    {
        /// <summary>
        /// The report includes an unknown element x999, a comma decimal "2,1" that is expected to
        /// read as 2.1, and a raw ampersand that the assertion expects back as "Door &amp;lock".
        /// </summary>
        private const string Report =
            "<data type='Premium' version='1.2'><x100>2018</x100><x110> 41-B </x110><x120>1</x120><x130>3</x130><x140>Universal-B</x140>" +
            "<x150>4</x150><x160>Sterilization</x160><x170>00:12:30</x170><x180>5</x180><x190>...</x190><x200>Door&lock</x200>" +
            "<x210>Close the door</x210><x220>45</x220><x230>100</x230><x240>98</x240><x250>3</x250><x260>2,1</x260><x270>134,5</x270>" +
            "<x280>4</x280><x290>15</x290><x300>7</x300><x310>05.03.2024</x310><x999>ignored</x999></data>";

        /// <summary>Serves one report on data.xml of a loopback port, as a device does, and reads it through the request.</summary>
        private static async Task<Device> FetchAsync(string report)
        {
            var port = DomainData.FreePort(SocketType.Stream);
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Serves exactly one request. Any path other than /data.xml gets status 404, but still
            // receives the report body.
            var device = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/data.xml" ? 200 : 404;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(report));
                context.Response.Close();
            });
            try
            {
                // The host includes the port, so the request goes to this listener.
                return await Request($"127.0.0.1:{port}").SendRequestAsync();
            }
            finally
            {
                // Awaiting the server task in finally keeps the listener alive until the response
                // is written, and surfaces any exception the server raised.
                await device;
            }
        }

        private static IDeviceInfoRequest Request(string host) =>
            new DeviceInfoRequestFactory(new KeyLocalizer(), new HttpClientWrapperPool()).CreateRequest(host);

        [Fact]
        public async Task A_device_report_is_read_with_every_element()
        {
            var device = await FetchAsync(Report);

            Assert.Equal(("201841-B0001", "41-B", "1.2", true), (device.SerialNumber, device.TypeShorthand, device.ProtocolVersion, Device.IsAutoclave(device)));
            Assert.Equal((3, "Universal-B", 4, "Sterilization", DeviceState.Running), (device.ProgramNumber, device.ProgramName, device.ProgramStepNumber, device.ProgramStepName, device.State));
            Assert.Equal((new TimeSpan(0, 12, 30), TimeSpan.FromMinutes(45), "15"), (device.ProgramProgress, device.ProgramDuration, device.GetRemainingTime()));
            Assert.Equal((5, (int?)null, "Door &lock", "Close the door"), (device.ProgramResultCode, device.EventNumber, device.EventText, device.EventBodyText));
            Assert.Equal((100, 98, 3, 2.1f, 134.5f), (device.BatchesTotal, device.BatchesSuccessful, device.BatchesDay, device.PressureInBar, device.TemperatureInDegreeCelsius));
            Assert.Equal((7, new DateTime(2024, 3, 5)), (device.MaintenanceCounter, device.MaintenanceDate));
        }

        [Theory]
        [InlineData(1, DeviceState.Running)]
        [InlineData(6, DeviceState.Finished)]
        [InlineData(13, DeviceState.Interrupted)]
        [InlineData(15, DeviceState.Error)]
        [InlineData(65535, DeviceState.NotAvailable)]
        [InlineData(30, DeviceState.Operational)]
        public async Task The_state_code_reaches_the_state_the_views_show(int code, DeviceState expected)
        {
            // A minimal report that carries only the state element is enough to set State.
            Assert.Equal(expected, (await FetchAsync($"<data type='MELAtherm' version='1'><x280>{code}</x280></data>")).State);
        }

        [Theory]
        [InlineData("")]
        [InlineData("<data version='1'/>")]
        [InlineData("<data type='Premium' version='1'><x260>high</x260></data>")]
        public async Task An_unreadable_report_fails_as_a_parse_error(string report)
        {
            var exception = await Assert.ThrowsAsync<DeviceInfoRequestException>(() => FetchAsync(report));
            Assert.IsType<ParseException>(exception.InnerException);
        }

        [Fact]
        public async Task A_device_that_does_not_answer_is_not_in_the_local_network()
        {
            var error = DeviceError.None;
            // Nothing listens on the free port, so the request fails to connect, and the handler
            // reports NotInLocalNetwork through its error callback.
            var request = Request($"127.0.0.1:{DomainData.FreePort(SocketType.Stream)}").SendRequestAsync();

            await new ConnectDeviceExceptionHandler().HandleConnectionExceptionAsync(request, _ => { }, e => error = e);

            Assert.Equal(DeviceError.NotInLocalNetwork, error);
        }

        [Theory]
        [InlineData("Autoclave", "192.168.178.20", DeviceValidationError.None)]
        [InlineData(" ", "10.0.0.1", DeviceValidationError.InvalidDesignation)]
        [InlineData("A", "0.0.0.0", DeviceValidationError.InvalidIpAddress)]
        [InlineData("A", "10.0.0.256", DeviceValidationError.InvalidIpAddress)]
        [InlineData("A", "10.0.0", DeviceValidationError.InvalidIpAddress)]
        [InlineData(null, "10.0.0.x", DeviceValidationError.InvalidDesignation | DeviceValidationError.InvalidIpAddress)]
        public void A_device_needs_a_designation_and_a_valid_address(string designation, string ipAddress, DeviceValidationError expected)
        {
            // -1 matches none of the expected values, including None, so the assert fails if
            // neither callback runs.
            var error = (DeviceValidationError)(-1);
            DomainData.Load().Resolve<IDeviceValidator>().HasPlausibleData(new Device { Designation = designation, IpAddress = ipAddress },
                () => error = DeviceValidationError.None, e => error = e);
            Assert.Equal(expected, error);
        }

        [Fact]
        public void Designations_and_addresses_of_other_devices_count_as_duplicates()
        {
            var validator = DomainData.Load().Resolve<IDeviceValidator>();
            // The stored designation has a trailing space, yet it still counts as a duplicate of
            // "Autoclave" for another serial. The same serial is not its own duplicate, and the
            // same serial with a new address counts as a changed address.
            var stored = new[] { new Device { SerialNumber = "1", Designation = "Autoclave ", IpAddress = "10.0.0.1" } };

            Assert.True(validator.HasDuplicateDesignator(new Device { SerialNumber = "2", Designation = "Autoclave" }, stored));
            Assert.False(validator.HasDuplicateDesignator(new Device { SerialNumber = "1", Designation = "Autoclave" }, stored));
            Assert.True(validator.HasDuplicateIpAddress(new Device { SerialNumber = "2", IpAddress = "10.0.0.1" }, stored));
            Assert.True(validator.HasChangedIpAddress(new Device { SerialNumber = "1", IpAddress = "10.0.0.2" }, stored));
        }

        [Fact]
        public async Task A_new_device_gets_its_type_name_with_the_first_free_number()
        {
            var container = DomainData.Load();
            var repository = container.Resolve<IDeviceRepository>();
            // The stored designations use the bare type name and the suffix "- 3", so the first
            // free number for a new device is 2. A serial that is already stored keeps its
            // designation.
            repository.SaveDevice(new Device { SerialNumber = "201841-B0001", Designation = "Vacuklav 41 B+ Evolution" });
            repository.SaveDevice(new Device { SerialNumber = "201841-B0003", Designation = "Vacuklav 41 B+ Evolution - 3" });
            var designator = container.Resolve<IDeviceDesignatorProvider>();

            Assert.Equal("Vacuklav 41 B+ Evolution - 2", await designator.GetDesignatorAsync("41-B", "201841-B0004"));
            Assert.Equal("Vacuklav 41 B+ Evolution - 3", await designator.GetDesignatorAsync("41-B", "201841-B0003"));
            // An unknown shorthand throws DeviceMappingException, and a serial without the
            // expected layout throws InvalidSerialNumberException.
            await Assert.ThrowsAsync<DeviceMappingException>(() => designator.GetDesignatorAsync("99-X", "201899-X0001"));

            var shorthands = container.Resolve<IDeviceTypeShorthandParser>();
            Assert.Equal("10E-DTA", shorthands.ParseDeviceTypeFromSerialNumber("201810E-DTA0002"));
            Assert.Throws<InvalidSerialNumberException>(() => shorthands.ParseDeviceTypeFromSerialNumber("18-41-B1"));
        }

        [Fact]
        public void Status_filters_hold_the_last_state_while_the_result_is_undefined_or_the_device_is_briefly_lost()
        {
            var container = DomainData.Load();
            var history = container.Resolve<IDeviceHistoryProvider>();
            // Seeds the history with a Heating state at DomainData.Now, and each filter call is
            // then judged against it.
            var running = new Device { SerialNumber = "S", State = DeviceState.Heating, Timestamp = DomainData.Now };
            history.AddState(running);

            // Builds a later status of the same serial, offset by the given seconds, and runs the
            // named filter over the stored history.
            Device Filter(string name, DeviceState state, int seconds, int resultCode = 0, string shorthand = "41-B")
            {
                var device = new Device { SerialNumber = "S", State = state, Timestamp = DomainData.Now.AddSeconds(seconds), ProgramResultCode = resultCode, TypeShorthand = shorthand, ProgramNumber = 7 };
                return container.Resolve<IDeviceStateFilter>(name).FilterDeviceState(device, history.GetDeviceHistory(device));
            }

            // A finished program with result code 0 five seconds after heating is still reported
            // as Running.
            Assert.Equal(DeviceState.Running, Filter("UndefProgramResultFilter", DeviceState.ProgramFinished, 5).State);
            // A lost connection after 10 seconds keeps the last state, and after 31 seconds it
            // becomes NotConnected.
            Assert.Equal(DeviceState.Running, Filter("NotConnectedFilter", DeviceState.ConnectionLost, 10).State);
            Assert.Equal(DeviceState.NotConnected, Filter("NotConnectedFilter", DeviceState.ConnectionLost, 31).State);
            var results = container.Resolve<IProgramResultProvider>();
            // Result code 1 counts as success. Code 0 counts as success only for the 10E-DTA
            // shorthand under the conductivity filter, not for 41-B.
            Assert.True(results.WasProgramSuccessful(Filter("UndefProgramResultFilter", DeviceState.ProgramFinished, 5, 1)));
            Assert.True(results.WasProgramSuccessful(Filter("ConductivityStatusBugFilter", DeviceState.ProgramFinished, 5, 0, "10E-DTA")));
            Assert.False(results.WasProgramSuccessful(Filter("ConductivityStatusBugFilter", DeviceState.ProgramFinished, 5, 0)));
        }

        [Fact]
        public void A_demo_device_runs_a_program_heats_up_ends_and_returns_to_standby()
        {
            var faker = new DeviceStatusFaker(new StatusFakerFactory());
            var device = new Device { IpAddress = "demo", SerialNumber = "201841-B0001", Designation = "Demo" };
            faker.RegisterDevice(device);

            var status = faker.UpdateDevice(device);
            // Each round backdates the state change by 21 seconds, so the demo device can leave
            // standby. The loop gives up after 64 rounds.
            for (var i = 0; status.State == DeviceState.StandBy && i < 64; i++)
            {
                status.ChangedToDeviceStateAt = DateTime.Now.AddSeconds(-21);
                status = faker.UpdateDevice(device);
            }
            Assert.Equal(DeviceState.Running, status.State);

            // Ten times faster than real time: 60 s are ten program minutes, the end of heating.
            status.ChangedToDeviceStateAt = DateTime.Now.AddSeconds(-60);
            status = faker.UpdateDevice(device);
            Assert.Equal((TimeSpan.FromMinutes(10), 134, 2), (status.ProgramProgress, (int)Math.Round(status.TemperatureInDegreeCelsius), (int)Math.Round(status.PressureInBar)));

            // After the state change is moved two hours back, two updates run before the state is
            // checked, and the device is expected to have ended in Error.
            status.ChangedToDeviceStateAt = DateTime.Now.AddHours(-2);
            faker.UpdateDevice(device);
            status = faker.UpdateDevice(device);
            Assert.Equal(DeviceState.Error, status.State);

            // Twenty-one seconds after the error, the demo device is back in standby.
            status.ChangedToDeviceStateAt = DateTime.Now.AddSeconds(-21);
            Assert.Equal(DeviceState.StandBy, faker.UpdateDevice(device).State);
        }
    }
}
