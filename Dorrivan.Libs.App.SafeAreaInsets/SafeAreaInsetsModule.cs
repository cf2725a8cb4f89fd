/*
 * Prism module that registers the safe area insets services with the container and does no
 * start-up work. Each registration uses Register, so every resolution gets a new instance and a
 * new factory re-reads its XML.
 */
using Prism.Ioc;
using Prism.Modularity;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.Libs.App.SafeAreaInsets
{
    public class SafeAreaInsetsModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ISafeAreaInsetsProviderFactory, SafeAreaInsetsProviderFactory>();
            containerRegistry.Register<ISafeAreaInsetsService, SafeAreaInsetsService>();
            containerRegistry.Register<ISafeAreaInsetsParser, SafeAreaInsetsParser>();
            containerRegistry.Register<IDeviceInfo, DeviceInfo>();
        }
    }
}
