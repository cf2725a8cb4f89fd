// Stand-in for Prism.Unity.Forms (Prism.Unity.PrismApplication): the application base that sets up the Unity
// container, Prism's services, the view model locator and the modules, then hands over to OnInitialized.
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        private readonly UnityContainerExtension _containerExtension = new UnityContainerExtension();

        /// <summary>
        /// Order: view model locator, Prism's registrations, the platform's, the application's, the module catalog,
        /// each module's RegisterTypes then OnInitialized in catalog order, and last OnInitialized.
        /// </summary>
        protected PrismApplication(IPlatformInitializer platformInitializer)
        {
            ConfigureViewModelLocator();
            RegisterRequiredTypes(_containerExtension);
            platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);

            var moduleCatalog = Container.Resolve<IModuleCatalog>();
            ConfigureModuleCatalog(moduleCatalog);
            NavigationService = CreateNavigationService(null);
            foreach (var moduleType in moduleCatalog.Modules)
            {
                var module = (IModule)Container.Resolve(moduleType);
                module.RegisterTypes(_containerExtension);
                module.OnInitialized(_containerExtension);
            }

            OnInitialized();
        }

        public IContainerProvider Container => _containerExtension;

        /// <summary>
        /// Works on MainPage; view models get a service bound to their own page.
        /// </summary>
        protected INavigationService NavigationService { get; set; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        /// <summary>
        /// View models are resolved from the container, with an INavigationService bound to their view's page.
        /// </summary>
        protected virtual void ConfigureViewModelLocator()
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, viewModelType) =>
                _containerExtension.Instance.Resolve(viewModelType, new DependencyOverride(typeof(INavigationService), CreateNavigationService(view as Page))));
        }

        private void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerExtension>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerRegistry>(_containerExtension);
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();
            containerRegistry.RegisterSingleton<IModuleCatalog, ModuleCatalog>();
            containerRegistry.Register<INavigationService, PageNavigationService>();
        }

        private INavigationService CreateNavigationService(Page page) => new PageNavigationService(Container) { Page = page };
    }
}
