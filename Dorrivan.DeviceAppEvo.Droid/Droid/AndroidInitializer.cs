/*
 * Registers the Android implementations of shared service contracts with the Unity container
 * behind Prism. Prism calls the public RegisterTypes with its registry, which is cast to the Unity
 * extension to reach the raw container. The private overload then registers device, platform,
 * document, media, localization and UI services, plus types from the iCloudNullObjects namespace
 * for the iCloud contracts. The Azure local store is built by a factory on first resolve and then
 * kept as a single instance. Last, the container is handed to the main activity, which later
 * resolves every IDatabase from it to close connections.
 */
using System.Reflection;
using Xamarin.Forms;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Dorrivan.DeviceAppEvo.Droid.Services;
using XLabs.Platform.Device;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.DeviceAppEvo.Initializer;
using Dorrivan.DeviceAppEvo.SystemServices.Contracts;
using Dorrivan.Libs.App.Logging.Contracts;
using Dorrivan.Libs.App.Logging;
using Dorrivan.Libs.App.SystemServices.Contracts;
using XLabs.Platform.Services.Media;
using Dorrivan.Libs.App.Globalization;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.FileIO;

namespace Dorrivan.DeviceAppEvo.Droid
{
    public class AndroidInitializer : IPlatformInitializer
    {
        #region Private Fields

        /// <summary>
        /// Activity that receives the configured container once registration is done.
        /// </summary>
        private readonly MainActivity _mainActivity;

        #endregion

        #region Constructors

        public AndroidInitializer(MainActivity mainActivity)
        {
            _mainActivity = mainActivity;
        }

        #endregion
        #region Methods

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The explicit cast only works for Prism's Unity registry, and any other
            // IContainerRegistry implementation throws InvalidCastException here.
            RegisterTypes(((UnityContainerExtension)containerRegistry).Instance);
        }

        #endregion

        #region Private helpers

        private void RegisterTypes(IUnityContainer container)
        {
            // Device dependant initialization
            container.RegisterFactory<IDevice>(cont => AndroidDevice.CurrentDevice, null);

            // Memory Service
            container.RegisterType<IMemoryService, MemoryService>();

            // PlatformValues Service
            container.RegisterType<Dorrivan.Libs.App.PlatformValues.Contracts.IPlatformValues, Services.PlatformValues>();

            // Document Services
            container.RegisterType<IDocumentService, DocumentService>();

            // Localization Services
            container.RegisterType<ILocaleProvider, LocaleProvider>();

            // Media services
            container.RegisterType<IMediaPicker, MediaPicker>();

            // Azure SQLite local store
            container.RegisterFactory<IMobileServiceLocalStore>(cont =>
            {
                // Resolving inside the factory means the platform values come from the container
                // when the store is first requested, not when the registration is made.
                var platformValues = cont.Resolve<Dorrivan.Libs.App.PlatformValues.Contracts.IPlatformValues>();

                    // The document provider is looked up by the exact name
                    // "AzureLocalStoreDocument", so resolution needs a registration under that
                    // name. With the container-controlled lifetime, the file copy and table
                    // definitions run only on the first resolve, and later resolves get the same
                    // store.
                    return Azure.AzureLocalStoreProvider.GetLocalStore(
                        platformValues,cont.Resolve<IDocumentProvider>("AzureLocalStoreDocument"));
            }, new ContainerControlledLifetimeManager());

            // ContactsService
            container.RegisterFactory<IContactsService>(c =>
                    new ContactsService(MainActivity.Instance, c.Resolve<IStringLocalizer>()));

            // ApplicationCloser
            container.RegisterFactory<IApplicationCloser>(c => new ApplicationCloser(MainActivity.Instance));

            // iCloud
            container.RegisterType<IiCloudDocumentFactory, Services.iCloudNullObjects.iCloudDocumentFactoryNullObject>();
            container.RegisterType<IUbiquityContainerProvider, Services.iCloudNullObjects.UbiquityContainerProviderNullObject>();

            // iCloudFilesLister
            container.RegisterType<IFilesLister, Services.iCloudNullObjects.iCloudFilesListerNullObject>("iCloudFilesLister");

            // StatusBarService
            container.RegisterType<IStatusBarService, StatusBarService>();

            // KeepAppAwakeService
            container.RegisterType<IKeepAppAwakeService, KeepAppAwakeService>();

            // Media Implementation
            container.RegisterSingleton<Plugin.Media.Abstractions.IMedia, Services.Media.MediaImplementation>();

            // Memory Logger
            container.RegisterSingleton<IMemoryLogger, MemoryLogger>();

            // Keyboard Service
            container.RegisterSingleton<IKeyboardService, KeyboardService>();
            
            // A named registration that fixes the constructor arguments to this assembly, the
            // resource folder name and the file name. Consumers get it by resolving
            // IXDocumentProvider with the name "PlatformConfigurationResourceDocument".
            container.RegisterType<IXDocumentProvider, ResourceDocumentProvider>("PlatformConfigurationResourceDocument",
                new InjectionConstructor(GetType().GetTypeInfo().Assembly, "Dorrivan.DeviceAppEvo.Droid.Resources", "PlatformConfiguration.xml"));
            // Device Name
            container.RegisterInstance("DeviceName", AndroidDevice.CurrentDevice.Name);

            // Register the MainActivity's Container
            _mainActivity.Container = container;
        }

        #endregion
    }
}
