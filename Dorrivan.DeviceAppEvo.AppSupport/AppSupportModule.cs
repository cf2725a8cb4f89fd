/*
 * Prism module whose only work is registering the demo-mode service as a single shared instance;
 * initialization does nothing further.
 */
using Dorrivan.DeviceAppEvo.AppSupport.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.DeviceAppEvo.AppSupport;

public class AppSupportModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IDemoMode, DemoMode>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
