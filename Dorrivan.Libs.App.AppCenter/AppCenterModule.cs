/*
 * Prism module that registers the App Center service with the container and does nothing once
 * initialized.
 */
using Dorrivan.Libs.App.AppCenter.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.Libs.App.AppCenter
{
    public class AppCenterModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register is transient, so each resolve gets a new instance.
            containerRegistry.Register<IAppCenterService, AppCenterService>();
        }
    }
}
