/*
 * Registers the seal-check services with the Prism container. Register creates a new instance per
 * resolve, so each of the three SealCheckService interfaces gets its own object. Only the filter
 * settings store is a singleton, so the filter and sort choices stored in it stay in place for
 * every later resolve.
 */
using Prism.Ioc;
using Prism.Modularity;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    public class SealCheckServicesModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ISealCheckFactory, SealCheckFactory>();
            containerRegistry.Register<IAddSealCheckService, SealCheckService>();
            containerRegistry.Register<IGetSealCheckService, SealCheckService>();
            containerRegistry.Register<IDeleteSealCheckService, SealCheckService>();
            containerRegistry.Register<ISealCheckSorter, SealCheckSorter>();
            containerRegistry.Register<ISealCheckDomain, SealCheckDomain>();
            containerRegistry.Register<ISealCheckFilter, SealCheckFilter>();
            containerRegistry.RegisterSingleton<ISealCheckFilterSettingsStore, SealCheckFilterSettingsStore>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
