/*
 * Registers the device services with the Prism container. Singletons (validator, history provider,
 * update suspender) share state across all resolvers, while the other types are created anew per
 * resolution. The state filters are named registrations of IDeviceStateFilter, and the shorthand
 * parser is built by a factory.
 */
using Prism.Ioc;
using Prism.Modularity;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Unity;
using Unity.Lifetime;
using System;

namespace Dorrivan.DeviceAppEvo.Devices
{
    public class DevicesModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The cast requires Prism's Unity container; any other container throws
            // InvalidCastException here.
            var unityContainer = ((Prism.Unity.UnityContainerExtension)containerRegistry).Instance;

            containerRegistry.RegisterSingleton<IDeviceValidator, DeviceValidator>();
            containerRegistry.RegisterSingleton<IDeviceHistoryProvider, DeviceHistoryProvider>();
            containerRegistry.Register<IConnectDeviceExceptionHandler, ConnectDeviceExceptionHandler>();
            containerRegistry.Register<IDeviceUpdateChecker, DeviceUpdateChecker>();
            containerRegistry.Register<IDeviceValidationErrorFactory, DeviceValidationErrorFactory>();
            containerRegistry.Register<IUniqueDeviceDesignationProvider, UniqueDeviceDesignationProvider>();
            containerRegistry.Register<IDeviceTypeMapper, DeviceTypeMapper>();
            containerRegistry.Register<IProgramResultProvider, ProgramResultProvider>();
            containerRegistry.RegisterSingleton<IDeviceUpdateSuspender, DeviceUpdateSuspender>();
            containerRegistry.Register<IDeviceDesignatorProvider, DeviceDesignatorProvider>();
            containerRegistry.Register<IDeviceSortingDomain, DeviceSortingDomain>();
            containerRegistry.Register<IDeviceComparer, SerialNumberDeviceComparer>("SerialNumberDeviceComparer");

            // Registered as a ready instance, so every resolve returns this one filter with a
            // 30-second timeout.
            unityContainer.RegisterInstance<IDeviceStateFilter>("NotConnectedFilter", new NotConnectedFilter(TimeSpan.FromSeconds(30)));
            containerRegistry.Register<IDeviceStateFilter, UndefProgramResultFilter>("UndefProgramResultFilter");
            containerRegistry.Register<IDeviceStateFilter, ConductivityStatusBugFilter>("ConductivityStatusBugFilter");
            // ContainerControlledLifetimeManager makes the factory run once, on first resolve; the
            // valid shorthands are read then and kept for the container's lifetime.
            unityContainer.RegisterFactory<IDeviceTypeShorthandParser>((container) =>
            {
                var validDeviceTypeShorthandsProvider = unityContainer.Resolve<ValidDeviceTypeShorthandsProvider>();
                return new DeviceTypeShorthandParser(validDeviceTypeShorthandsProvider.GetValidDeviceTypeShorthands());
            }, new ContainerControlledLifetimeManager());

        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
