/*
 * Prism module that registers the settings services with the container; OnInitialized does
 * nothing.
 */
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Settings.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.FileIO.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.DeviceAppEvo.Settings
{
    public class SettingsModule : IModule
    {
        #region Methods

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register is transient, so each resolve creates a new provider with its own Lazy, and
            // each instance reads the document again.
            containerRegistry.Register<IDefaultSettingsProvider, DefaultSettingsProvider>();
            containerRegistry.Register<ISettingsOperations, SettingsOperations>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        #endregion Methods
    }
}
