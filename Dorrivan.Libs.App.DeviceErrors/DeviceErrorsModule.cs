using Dorrivan.Libs.App.DeviceErrors.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.Libs.App.DeviceErrors
{
    /// <summary>
    /// Prism module for device errors
    /// </summary>
    public class DeviceErrorsModule : IModule
    {
        #region Implementation of IModule

        /// <summary>
        /// Registers all types required for the device error module
        /// </summary>
        /// <param name="containerRegistry">used IoC container registry</param>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered without a singleton lifetime, so each resolve builds a new provider
            // sharing the filter instance above.
            containerRegistry.Register<IDeviceErrorProvider, DeviceErrorProvider>();
            // A single shared instance whose fallback language is "en"; when the user's language
            // has no entries, English entries are returned.
            containerRegistry.RegisterInstance(new DeviceErrorFilter("en"));
            containerRegistry.Register<IDeviceErrorFilterFactory, DeviceErrorFilterFactory>();
            // A singleton, so the filter choices outlive the page and its integrations.
            containerRegistry.RegisterSingleton<IDeviceErrorFilterStore, DeviceErrorFilterStore>();
        }

        /// <summary>
        /// Notifies the module that has completed initialization.
        /// </summary>
        /// <param name="containerProvider"></param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        #endregion
    }
}
