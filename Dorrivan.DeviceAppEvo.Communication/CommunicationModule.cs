/*
 * Registers the communication services with the Prism/Unity container and picks real or demo
 * implementations from a stored application property. In demo mode, a fake discoverer, status
 * fakers and a fixed set of fake devices replace network access. Otherwise, HTTP-based device info
 * requests, a discoverer and the Evolution communication service are registered. The seal-check
 * archiver is registered as a singleton in both modes.
 */
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Communication.DemoFakes;
using Dorrivan.DeviceAppEvo.Communication.Discovery;
using Dorrivan.DeviceAppEvo.Communication.Evolution;
using Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing;
using Dorrivan.DeviceAppEvo.Communication.SealCheckArchiver;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.Libs.App.Communication.Contracts;
using Prism.Ioc;
using Prism.Unity;
using Unity;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Communication
{
    public class CommunicationModule : Prism.Modularity.IModule
    {
        /// <summary>
        /// Nothing runs after initialization; all registration happens in RegisterTypes.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {

        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Demo mode is chosen only when the property exists and holds a boxed bool true. A
            // missing key, a false value or a value of another type, such as the string "true",
            // all lead to the real services.
            if (Application.Current.Properties.TryGetValue(Core.Constants.EnableDemoModePropertyName, out var demoModeSetting)
                && demoModeSetting is bool enableDemoMode
                && enableDemoMode)
            {
                RegisterFakeDeviceCommunicationService(containerRegistry);
            }
            else
            {
                RegisterDeviceCommunicationService(containerRegistry);
            }

            containerRegistry.RegisterSingleton<ISealCheckArchiver, SealCheckArchiver.SealCheckArchiver>();
        }

        private void RegisterDeviceCommunicationService(IContainerRegistry containerRegistry)
        {

            // This is a transient registration, so each resolve gets a new factory with its own
            // per-host client cache. The singleton service below receives exactly one factory, so
            // all its requests share that cache.
            containerRegistry.Register<IDeviceInfoRequestFactory, DeviceInfoRequestFactory>();
            containerRegistry.RegisterSingleton<IDeviceDiscoverer, DeviceDiscoverer>();
            containerRegistry.RegisterSingleton<IDeviceCommunicationService, EvolutionCommunicationService>();
            // The non-generic overload registers the parser factory as transient, so each resolve
            // gets a new one.
            containerRegistry.Register(typeof(Evolution.Parsing.IDeviceInfoParserFactory), typeof(Evolution.Parsing.DeviceInfoParserFactory));
        }

        private void RegisterFakeDeviceCommunicationService(IContainerRegistry containerRegistry)
        {
            // The cast throws InvalidCastException unless the registry is Unity's extension. The
            // raw container is needed for the named RegisterInstance overload below.
            var unityContainer = ((UnityContainerExtension)containerRegistry).Instance;

            containerRegistry.Register<IStatusFakerFactory, StatusFakerFactory>();
            containerRegistry.Register<DemoFakes.IDeviceStatusFaker, DemoFakes.DeviceStatusFaker>();
            // A singleton, like the real discoverer: the fake communication service listens to
            // the same instance that the pages start and stop.
            containerRegistry.RegisterSingleton<IDeviceDiscoverer, DemoFakes.FakeDeviceDiscoverer>();
            foreach (var device in GetFakeDevices())
            {
                // Each instance is registered under its serial number, so a Device can be resolved
                // by name. The four serials differ, so no registration replaces another.
                unityContainer.RegisterInstance(device.SerialNumber, device);
            }

            containerRegistry.RegisterSingleton<IDeviceCommunicationService, DemoFakes.FakeDeviceCommunicationService>();
        }

        /// <summary>
        /// Builds a new array on each call; it is called once per registration pass.
        /// </summary>
        private Core.Device[] GetFakeDevices() => new Core.Device[]
        {
            new Core.Device
            {
                Designation = "Vacuklav 41 B+ Evolution",
                IpAddress = "192.168.3.12",
                SerialNumber = "201841-B0001",
                TypeShorthand = "41-B",
                DeviceFamily = "Premium",
            },
            new Core.Device
            {
                Designation = "Vacuklav 44 B+ Evolution",
                IpAddress = "192.168.3.13",
                SerialNumber = "201844-B0002",
                TypeShorthand = "44-B",
                DeviceFamily = "Premium"
            },
            new Core.Device
            {
                Designation = "MELAtherm 10 Evolution",
                IpAddress = "192.168.3.14",
                SerialNumber = "201810E-DTA0001",
                TypeShorthand = "10E-DTA",
                DeviceFamily = "MELAtherm"
            },
            new Core.Device
            {
                Designation = "MELAtherm 10 Evolution - 2",
                IpAddress = "192.168.3.15",
                SerialNumber = "201810E-DTB0002",
                TypeShorthand = "10E-DTA",
                DeviceFamily = "MELAtherm"
            }
        };
    }

}
