using Dorrivan.Libs.App.Manuals.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.Libs.App.Manuals
{
    /// <summary>
    /// Manages manuals.
    /// A module that registers its types within the IOC framework
    /// </summary>
    public class ManualsModule : IModule
    {
        /// <summary>
        /// Registers the data access objects, repositories, and services for the Manuals module into the IOC framework
        /// </summary>
        /// <param name="containerRegistry">The container registry.</param>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Each service is registered as transient, so every resolve creates a new instance;
            // none of these classes holds state.
            containerRegistry.Register<IManualDownloadErrorFactory, ManualDownloadErrorFactory>();
            containerRegistry.Register<IManualsListParser, ManualsListParser>();
            containerRegistry.Register<IManualsListFileNameProvider, ManualsListFileNameProvider>();
        }

        /// <summary>
        /// Handles any tasks that need to run once the module has been initialized
        /// </summary>
        /// <param name="containerProvider">The container provider.</param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
