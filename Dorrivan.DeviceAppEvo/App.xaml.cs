/*
 * The application object wires the Unity container, lists the Prism modules, maps views to view
 * models and switches themes. Prism calls RegisterTypes first, then the modules, then
 * OnInitialized. OnInitialized loads integrations, builds the XAML resources, pushes the theme's
 * CSS colours into the singleton HTML decorators, runs the initializer and opens the devices page.
 * AppTheme and Resources are the shared theme state: SetTheme changes both together, and
 * App_OnPropertyChanged copies the new Resources colours into the same decorators that
 * RegisterHtmlDocument registered. RaiseLoadedViewModel and RaiseUnloadedViewModel connect
 * view-model lifetimes to the integrations and to any event subscribers.
 */
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.AppSpecificDataProviders;
using Dorrivan.DeviceAppEvo.AppSupport;
using Dorrivan.DeviceAppEvo.Communication;
using Dorrivan.DeviceAppEvo.Contact;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database;
using Dorrivan.DeviceAppEvo.Devices;
using Dorrivan.DeviceAppEvo.DownloadOperations.Contracts;
using Dorrivan.DeviceAppEvo.Export;
using Dorrivan.DeviceAppEvo.Initializer;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.QrScan;
using Dorrivan.DeviceAppEvo.SealCheckServices;
using Dorrivan.DeviceAppEvo.Settings;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Dorrivan.Libs.App.Azure;
using Dorrivan.Libs.App.Backup;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Communication;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Compression;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Documents;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization;
using Dorrivan.Libs.App.Images;
using Dorrivan.Libs.App.Manuals;
using Dorrivan.Libs.App.PlatformValues.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets;
using Dorrivan.Libs.App.SystemServices;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.Threading;
using Dorrivan.Libs.App.Threading.Contracts;
using Dorrivan.Libs.App.UserInterface.LandingPage;
using Dorrivan.Libs.App.Tutorials;
using Prism;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Resolution;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo
{
    public partial class App : Prism.Unity.PrismApplication, IApplication
    {
        public const string THEME_NAME_DARK = "dark";
        public const string THEME_NAME_LIGHT = "light";
        /// <summary>
        /// Shared by OnInitialized, which loads the integrations, and RaiseLoadedViewModel, which
        /// resolves them against Container for each view-model type. Loading therefore has to
        /// happen before any view model is raised as loaded.
        /// </summary>
        private readonly IntegrationResolver _integrationResolver = new IntegrationResolver();

        /// <summary>
        /// Raised only through RaiseLoadedViewModel and RaiseUnloadedViewModel. With no
        /// subscribers, the null-conditional invoke does nothing.
        /// </summary>
        public event Action<ViewModelBase> LoadedViewModel;
        public event Action<ViewModelBase> UnloadedViewModel;

        /// <summary>
        /// Setting this directly does not swap Resources. ShouldApplyTheme compares against it, so
        /// assigning a theme here first makes a later SetTheme with the same theme a no-op.
        /// </summary>
        public AppTheme AppTheme { get; set; }

        public bool IsInDarkMode => AppTheme == AppTheme.Dark;

        public App(IPlatformInitializer platformInitializer)
            : base(platformInitializer)
        {
        }

        /// <summary>
        /// A theme equal to the current AppTheme changes nothing. Otherwise the whole Resources
        /// dictionary is replaced with a new DarkTheme or LightTheme. For example, from Light,
        /// SetTheme(Dark) assigns a fresh DarkTheme, and a second SetTheme(Dark) returns without
        /// doing anything.
        /// </summary>
        public void SetTheme(AppTheme theme)
        {
            Xamarin.Forms.ResourceDictionary themeResourceDictionary;
            if (ShouldApplyTheme(theme, out themeResourceDictionary))
            {
                AppTheme = theme;
                Resources = themeResourceDictionary;
            }
        }

        public void RaiseLoadedViewModel(ViewModelBase viewModel)
        {
            // Integrations for the view model's runtime type are resolved before the event fires,
            // so subscribers run after that resolution. A null viewModel throws
            // NullReferenceException here, before any subscriber sees it.
            _integrationResolver.ResolveIntegrations(Container, viewModel.GetType());

            LoadedViewModel?.Invoke(viewModel);
        }

        public void RaiseUnloadedViewModel(ViewModelBase viewModel)
        {
            // Unlike loading, unloading involves no integration step and only notifies
            // subscribers.
            UnloadedViewModel?.Invoke(viewModel);
        }

        public void AddSealCheck()
        {
            // The leading slash makes this an absolute Prism navigation, so the stack is rebuilt
            // from MenuViewWrapper down. add, update and animated reach the page as navigation
            // parameters. The returned task is not awaited, so the method returns before
            // navigation completes.
            NavigationService.NavigateAsync("/MenuViewWrapper/NavigationRootPage/SealCheckListPage?add=true&update=true&animated=false");
        }

        public void ScanErrorCode()
        {
            // Same absolute navigation pattern as AddSealCheck. It lands on the troubleshooting
            // page with scan=true.
            NavigationService.NavigateAsync("/MenuViewWrapper/NavigationRootPage/TroubleshootingPage?scan=true&animated=false");
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Order matters here. Integrations must exist before the first view model loads during
        /// navigation. InitializeComponent must build the App.xaml resources before UpdateCssColors
        /// reads the Css* keys from them.
        /// </summary>
        protected override void OnInitialized()
        {
            _integrationResolver.LoadIntegrations();

            InitializeComponent();

            // Gives the HTML decorators their colours before any document is shown. A missing Css*
            // key would throw here during startup.
            UpdateCssColors();

            // The unnamed IInitializer registration is InitializerWrapper, so that is what runs.
            // The five named initializers are not resolved by this call.
            var initializer = Container.Resolve<IInitializer>();
            initializer.Initialize();

            // Start page, reached by absolute navigation like the other entry points.
            const string uri = "/MenuViewWrapper/NavigationRootPage/DevicesPage";

            NavigationService.NavigateAsync(uri);
        }

        /// <summary>
        /// Registers what the app's parts resolve and no module registers. Runs after the platform's registrations, so
        /// the head's configuration (PlatformConfiguration.xml) sets the server addresses, and before the modules, which
        /// resolve the timestamp provider and the timers while they register.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Assumes Prism's Unity registry. Any other IContainerRegistry throws
            // InvalidCastException. The raw IUnityContainer is needed for the named registrations
            // and InjectionConstructor arguments below.
            var unityContainer = ((UnityContainerExtension)containerRegistry).Instance;
            // Supplies AppBaseFolder and ImageFolderPath, which the database paths, download
            // folders and backup content below are built from.
            var platformValues = unityContainer.Resolve<IPlatformValues>();

            // The document named PlatformConfigurationResourceDocument is not registered in this
            // method. It has to come from the platform registrations, or resolving the dictionary
            // two lines down fails.
            unityContainer.RegisterType<Dorrivan.Libs.App.Configuration.Contracts.IKeyValueParser, Dorrivan.Libs.App.Configuration.KeyValueParser>("PlatformConfigurationParser",
                new InjectionConstructor(new ResolvedParameter<IXDocumentProvider>("PlatformConfigurationResourceDocument")));
            unityContainer.RegisterType<Dorrivan.Libs.App.Configuration.Contracts.IConfigDictionary<string>, Dorrivan.Libs.App.Configuration.ConfigDictionary<string>>("PlatformConfigurationDictionary",
                new ContainerControlledLifetimeManager(), new InjectionConstructor(new ResolvedParameter<Dorrivan.Libs.App.Configuration.Contracts.IKeyValueParser>("PlatformConfigurationParser")));
            // Resolved eagerly because its server URIs, ids and probe settings are passed as plain
            // values into the registrations that follow.
            var platformConfiguration = unityContainer.Resolve<Dorrivan.Libs.App.Configuration.Contracts.IConfigDictionary<string>>("PlatformConfigurationDictionary");

            // Resolving IApplication returns this running instance, including its events and
            // navigation entry points.
            unityContainer.RegisterInstance<IApplication>(this);
            // Each concrete type in this assembly whose direct base is a closed Integration<>
            // becomes a container singleton. Every resolve of one integration type therefore
            // shares a single instance.
            foreach (Type integrationType in GetType().GetTypeInfo().Assembly.GetTypes().Where(IsIntegration))
            {
                unityContainer.RegisterSingleton(integrationType);
            }

            // Named registrations sit beside the unnamed InitializerWrapper default. Unity array
            // and ResolveAll lookups return only named registrations.
            unityContainer.RegisterType<IInitializer, AppCenterInitializer>(nameof(AppCenterInitializer));
            unityContainer.RegisterType<IInitializer, AzureInitializer>(nameof(AzureInitializer));
            unityContainer.RegisterType<IInitializer, DeviceDiscovererInitializer>(nameof(DeviceDiscovererInitializer));
            unityContainer.RegisterType<IInitializer, ManualsInitializer>(nameof(ManualsInitializer));
            unityContainer.RegisterType<IInitializer, TutorialsInitializer>(nameof(TutorialsInitializer));
            unityContainer.RegisterType<IInitializer, InitializerWrapper>();

            // Singleton, so the locale held by IUpdateableLocaleProvider is shared by every
            // consumer.
            unityContainer.RegisterSingleton<Dorrivan.Libs.App.Globalization.Contracts.IUpdateableLocaleProvider, Dorrivan.DeviceAppEvo.Globalization.SettingsUpdateableLocaleProvider>();
            // Returns that same singleton under the ILocaleProvider name SettingsLocaleProvider,
            // so both interfaces see one locale.
            unityContainer.RegisterFactory<Dorrivan.Libs.App.Globalization.Contracts.ILocaleProvider>("SettingsLocaleProvider",
                c => c.Resolve<Dorrivan.Libs.App.Globalization.Contracts.IUpdateableLocaleProvider>());
            RegisterResourceDocument(unityContainer, "Locales.xml", "LocalesResourceDocument");
            unityContainer.RegisterType<Dorrivan.Libs.App.Globalization.Contracts.IAvailableLocalesProvider, AvailableLocalesProvider>(
                new InjectionConstructor(new ResolvedParameter<IXDocumentProvider>("LocalesResourceDocument")));
            // First throws InvalidOperationException when no available locale has IsDefault set.
            // As a factory with no lifetime manager, it re-reads the available locales on every
            // resolve.
            unityContainer.RegisterFactory<Dorrivan.Libs.App.Globalization.Contracts.Locale>("DefaultLocale",
                c => c.Resolve<Dorrivan.Libs.App.Globalization.Contracts.IAvailableLocalesProvider>().GetAvailableLocales().First(locale => locale.IsDefault));
            RegisterLocalizer(unityContainer);

            // Unnamed resource factory rooted at the Resources namespace. The localizer uses a
            // separate named factory rooted at Resources.Texts.
            unityContainer.RegisterType<IResourceXDocumentFactory, ResourceXDocumentFactory>(
                new InjectionConstructor(GetType().GetTypeInfo().Assembly, "Dorrivan.DeviceAppEvo.Resources"));
            RegisterResourceDocument(unityContainer, "DeviceMappings.xml", "DeviceMappings");
            RegisterResourceDocument(unityContainer, "Settings.xml", "SettingsResourceDocument");
            // Expands to DeviceImagesResourceDocument, DeviceImagesParser and a singleton
            // DeviceImagesDictionary, all reading DeviceImages.xml. The _Large line does the same
            // for DeviceImages_Large.xml.
            RegisterConfigDictionary<string>(unityContainer, "DeviceImages");
            RegisterConfigDictionary<string>(unityContainer, "DeviceImages_Large");
            // These three are the only CSS-decorated providers, so they are the ones
            // UpdateCssColors recolours.
            RegisterHtmlDocument(unityContainer, "Imprint.html", "ImprintDocumentProvider");
            RegisterHtmlDocument(unityContainer, "PrivacyStatement.html", "PrivacyStatementDocumentProvider");
            RegisterHtmlDocument(unityContainer, "Licenses.html", "LicensesDocumentProvider");
            // Registered as types without a lifetime manager, so every resolve builds a new
            // provider. They are not CSS decorators, so UpdateCssColors skips them.
            unityContainer.RegisterType<IStringDocumentProvider, ResourceDocumentProvider>("SealCheckTemplate",
                new InjectionConstructor(GetType().GetTypeInfo().Assembly, "Dorrivan.DeviceAppEvo.Resources", "SealCheckTemplate.html"));
            unityContainer.RegisterType<IStringDocumentProvider, ResourceDocumentProvider>("VideoPlayerProvider",
                new InjectionConstructor(GetType().GetTypeInfo().Assembly, "Dorrivan.DeviceAppEvo.Resources", "VideoPlayer.html"));
            // The bundled SQLite file is exposed as a plain IDocumentProvider, not a string
            // document.
            unityContainer.RegisterType<IDocumentProvider, ResourceDocumentProvider>("AzureLocalStoreDocument",
                new InjectionConstructor(GetType().GetTypeInfo().Assembly, "Dorrivan.DeviceAppEvo.Resources", "azure_local.sqlite"));

            // Each downloader gets its own folder under AppBaseFolder, and that folder is created
            // during this registration call.
            RegisterDocumentDownloader(unityContainer, "ManualsDownloader", Path.Combine(platformValues.AppBaseFolder, "manuals"), platformConfiguration["ManualsServerUri"]);
            RegisterDocumentDownloader(unityContainer, "TutorialsDownloader", Path.Combine(platformValues.AppBaseFolder, "tutorials"), platformConfiguration["TutorialsServerUri"]);

            // Each configuration value becomes a named string instance under the same name as its
            // configuration key.
            foreach (string name in new[] { "AppCenterAndroidId", "AppCenteriOSId", "AzureAppUri", "AzureSendMailFunctionAddress", "VideoProbeAddress" })
            {
                RegisterString(unityContainer, name, platformConfiguration[name]);
            }

            // int.Parse runs at registration, so a non-numeric port fails startup with a
            // FormatException.
            unityContainer.RegisterInstance("VideoProbePort", int.Parse(platformConfiguration["VideoProbePort"]));

            // These same two paths are also listed below as backup content, so the databases and
            // the backup stay in step.
            string dataDatabaseFile = Path.Combine(platformValues.AppBaseFolder, "data.db3");
            string settingsDatabaseFile = Path.Combine(platformValues.AppBaseFolder, "settings.db3");
            RegisterString(unityContainer, "AppBaseFolder", platformValues.AppBaseFolder);
            RegisterString(unityContainer, "DataDatabaseFile", dataDatabaseFile);
            RegisterString(unityContainer, "SettingsDatabaseFile", settingsDatabaseFile);
            // A '|'-separated list of alternatives, registered as a plain string.
            RegisterString(unityContainer, "TechnicianPattern", "Techniker|Kundendienst|technician|customer service");
            unityContainer.RegisterInstance("UseReducedColumnSetForSealChecks", false);

            // Factories without a lifetime manager: every resolve calls the Create method again.
            unityContainer.RegisterFactory<IPermissionChecker>("CameraPermissionChecker", c => BasePermissionChecker.CreateCameraPermissionChecker());
            unityContainer.RegisterFactory<IPermissionChecker>("ContactsPermissionChecker", c => BasePermissionChecker.CreateContactsPermissionChecker());
            unityContainer.RegisterFactory<IPermissionChecker>("ExternalStoragePermissionChecker", c => BasePermissionChecker.CreateExternalStoragePermissionChecker());

            // Each resolve gets its own timer, so starting or stopping one leaves the others running.
            unityContainer.RegisterFactory<ITimer>(c => Libs.App.Threading.Timer.CreateTimerWithPeriod(TimeSpan.FromSeconds(5)));
            // Named periods: DeviceUpdateTimer ticks every 2 s, RefreshDevicesTimer every 10 s,
            // and the unnamed default every 5 s.
            unityContainer.RegisterFactory<ITimer>("DeviceUpdateTimer", c => Libs.App.Threading.Timer.CreateTimerWithPeriod(TimeSpan.FromSeconds(2)));
            unityContainer.RegisterFactory<ITimer>("RefreshDevicesTimer", c => Libs.App.Threading.Timer.CreateTimerWithPeriod(TimeSpan.FromSeconds(10)));
            // A new 300 ms throttle on each resolve, so separate consumers do not share throttling
            // state.
            unityContainer.RegisterFactory<IThrottledExecution>("InputThrottledExecution", c => new ThrottledExecution(TimeSpan.FromMilliseconds(300)));
            unityContainer.RegisterType<ICancellationTokenProvider, CancellationTokenProvider>();

            unityContainer.RegisterType<Libs.App.SystemServices.Contracts.IDispatcher, Libs.App.SystemServices.Dispatcher>();
            // Both values are read from the platform configuration. The port is parsed at
            // registration, so a bad value fails startup here.
            unityContainer.RegisterType<IInternetConnectionChecker, InternetConnectionChecker>(
                new InjectionConstructor(platformConfiguration["InternetProbeAddress"], int.Parse(platformConfiguration["InternetProbePort"])));
            unityContainer.RegisterType<IWiFiConnectionChecker, WiFiConnectionChecker>();
            unityContainer.RegisterType<IDisplayService, DisplayService>();
            unityContainer.RegisterType<ITimestampProvider, TimestampProvider>();
            // One shared factory, wrapped so that the MIME-type mapping from GetMimeTypeMappings
            // is applied.
            unityContainer.RegisterInstance<IDocumentFactory>(new MimeTypeDocumentFactoryDecorator(new DocumentFactory(), GetMimeTypeMappings()));

            unityContainer.RegisterType<IBackupDirectoryProvider, BackupDirectoryProvider>();
            // The backup covers both database files and the image folder, relative to
            // AppBaseFolder.
            unityContainer.RegisterInstance<IBackupableContentProvider>(new BackupableContentProvider(platformValues.AppBaseFolder,
                new[] { dataDatabaseFile, settingsDatabaseFile, platformValues.ImageFolderPath }));

            unityContainer.RegisterType<IColorProvider, ColorProvider>();
            unityContainer.RegisterType<ILandingPageElementsProvider, LandingPageElementsProvider>();
            unityContainer.RegisterSingleton<IContactFilterSettingsStore, Dorrivan.Libs.App.Contacts.ContactFilterSettingsStore>();
            unityContainer.RegisterType<IOrderedContactGrouperFactory, Dorrivan.Libs.App.Contacts.OrderedContactGrouperFactory>();
            unityContainer.RegisterType<IDownloadOperations, Dorrivan.DeviceAppEvo.DownloadOperations.DownloadOperations>();
            // Registered under the static type of UserDialogs.Instance, as one shared object.
            unityContainer.RegisterInstance(UserDialogs.Instance);
        }

        /// <summary>
        /// Adds each module to Prism's catalog. The modules register their own types after
        /// RegisterTypes.
        /// </summary>
        protected override void ConfigureModuleCatalog(Prism.Modularity.IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<ViewsModule>();
            moduleCatalog.AddModule<DatabaseModule>();
            moduleCatalog.AddModule<SettingsModule>();
            moduleCatalog.AddModule<AzureModule>();
            moduleCatalog.AddModule<Dorrivan.Libs.App.DeviceErrors.DeviceErrorsModule>();
            moduleCatalog.AddModule<Dorrivan.DeviceAppEvo.Communication.CommunicationModule>();
            moduleCatalog.AddModule<Dorrivan.Libs.App.FileIO.FileIOModule>();

            moduleCatalog.AddModule<Dorrivan.Libs.App.AppCenter.AppCenterModule>();
            // Named explicitly because its type name equals the app's own CommunicationModule.
            // Prism otherwise names modules by type name, so the two would clash.
            moduleCatalog.AddModule<Libs.App.Communication.CommunicationModule>("SharedCommunicationModule");
            moduleCatalog.AddModule<BackupModule>();
            moduleCatalog.AddModule<CompressionModule>();
            moduleCatalog.AddModule<ExportModule>();
            moduleCatalog.AddModule<SealCheckServicesModule>();
            moduleCatalog.AddModule<Dorrivan.Libs.App.Images.ImagesModule>();
            moduleCatalog.AddModule<Dorrivan.Libs.App.SafeAreaInsets.SafeAreaInsetsModule>();
            moduleCatalog.AddModule<DevicesModule>();
            moduleCatalog.AddModule<QrScanModule>();
            moduleCatalog.AddModule<ContactModule>();

            moduleCatalog.AddModule<TutorialsModule>();

            moduleCatalog.AddModule<Dorrivan.Libs.App.Documents.DocumentsModule>();
            moduleCatalog.AddModule<Dorrivan.Libs.App.Manuals.ManualsModule>();

            moduleCatalog.AddModule<Dorrivan.Libs.App.Globalization.GlobalizationModule>();
            moduleCatalog.AddModule<AppSupportModule>();
        }

        protected override void ConfigureViewModelLocator()
        {
            base.ConfigureViewModelLocator();

            // Convention: the view model is the view's full type name plus "ViewModel", in the
            // view's assembly. For example, Dorrivan.DeviceAppEvo.Views.DevicesPage maps to
            // Dorrivan.DeviceAppEvo.Views.DevicesPageViewModel. Type.GetType returns null when no
            // such type exists.
            Prism.Mvvm.ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver(viewType =>
            {
                var viewModelTypeName = $"{viewType.FullName}ViewModel, {viewType.GetTypeInfo().Assembly.FullName}";
                return Type.GetType(viewModelTypeName);
            });
        }

        /// <summary>
        /// Builds a new dictionary on every call. Its keys carry the leading dot and are compared
        /// case-sensitively by the dictionary itself, so ".PDF" is not a key.
        /// </summary>
        private static Dictionary<string, string> GetMimeTypeMappings()
        {
			return new Dictionary<string, string> ( )
			{
				{ ".pdf", "application/pdf" },
				{ ".html", "text/html" },
				{ ".jpg", "image/jpeg" },
				{ ".jpeg", "image/jpeg" },
				{ ".png", "image/png" }
			};
		}

		private void RegisterLocalizer(IUnityContainer unityContainer)
        {
            // Singleton factory over the Resources.Texts namespace. The default and per-file
            // language documents below are all built from it.
            unityContainer.RegisterType<IResourceXDocumentFactory, ResourceXDocumentFactory>("TextsResourceXDocumentFactory", new ContainerControlledLifetimeManager(),
                new InjectionConstructor(base.GetType().GetTypeInfo().Assembly, "Dorrivan.DeviceAppEvo.Resources.Texts"));

            RegisterDefaultStringLocalizer(unityContainer);

            RegisterStringLocalizerForFile(unityContainer, "Errors");
            RegisterStringLocalizerForFile(unityContainer, "Imprint");
            RegisterStringLocalizerForFile(unityContainer, "PrivacyStatement");

            RegisterPrivacyStatementLocalizer(unityContainer);
            RegisterImprintLocalizer(unityContainer);
        }

        private void RegisterDefaultStringLocalizer(IUnityContainer unityContainer)
        {
            // The unnamed IXDocumentProvider is the localized "Strings" document, bound to the
            // shared updateable locale provider.
            unityContainer.RegisterType<IXDocumentProvider, LocalizedResourceDocumentProvider>(
                    new InjectionConstructor(new ResolvedParameter<IResourceXDocumentFactory>("TextsResourceXDocumentFactory"), "Strings", new ResolvedParameter<Dorrivan.Libs.App.Globalization.Contracts.IUpdateableLocaleProvider>()));
            // The unnamed default IStringLocalizer is a singleton whose constructor arguments are
            // left to Unity.
            unityContainer.RegisterType<Dorrivan.Libs.App.Globalization.Contracts.IStringLocalizer, Dorrivan.Libs.App.Globalization.StringLocalizer>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// For a fileName of "Errors", this registers the singletons ErrorsLanguageDocument and
        /// ErrorsStringLocalizer, with the localizer reading that document. The PrivacyStatement
        /// and Imprint localizer chains depend on these names.
        /// </summary>
        private void RegisterStringLocalizerForFile(IUnityContainer unityContainer, string fileName)
        {
            unityContainer.RegisterType<IXDocumentProvider, LocalizedResourceDocumentProvider>(fileName + "LanguageDocument", new ContainerControlledLifetimeManager(),
                        new InjectionConstructor(new ResolvedParameter<IResourceXDocumentFactory>("TextsResourceXDocumentFactory"), fileName, new ResolvedParameter<Dorrivan.Libs.App.Globalization.Contracts.IUpdateableLocaleProvider>()));
            unityContainer.RegisterType<Dorrivan.Libs.App.Globalization.Contracts.IStringLocalizer, Dorrivan.Libs.App.Globalization.StringLocalizer>(fileName + "StringLocalizer", new ContainerControlledLifetimeManager(),
                new InjectionConstructor(new ResolvedParameter<IXDocumentProvider>(fileName + "LanguageDocument"), new ResolvedParameter<Dorrivan.Libs.App.Globalization.Contracts.IUpdateableLocaleProvider>()));
        }

        /// <summary>
        /// Chains document, then parser, then singleton dictionary under names derived from the
        /// file. For example, "X" gives XResourceDocument, XParser and XDictionary.
        /// </summary>
        private void RegisterConfigDictionary<T>(IUnityContainer unityContainer, string fileNameWithoutExtension)
        {
            RegisterResourceDocument(unityContainer, fileNameWithoutExtension + ".xml", fileNameWithoutExtension + "ResourceDocument");
            unityContainer.RegisterType<Dorrivan.Libs.App.Configuration.Contracts.IKeyValueParser, Dorrivan.Libs.App.Configuration.KeyValueParser>(fileNameWithoutExtension + "Parser", new InjectionConstructor(new ResolvedParameter<IXDocumentProvider>(fileNameWithoutExtension + "ResourceDocument")));
            unityContainer.RegisterType<Dorrivan.Libs.App.Configuration.Contracts.IConfigDictionary<T>, Dorrivan.Libs.App.Configuration.ConfigDictionary<T>>(fileNameWithoutExtension + "Dictionary", new ContainerControlledLifetimeManager(), new InjectionConstructor(new ResolvedParameter<Dorrivan.Libs.App.Configuration.Contracts.IKeyValueParser>(fileNameWithoutExtension + "Parser")));
        }

        private static bool IsIntegration(Type type)
        {
            // Only the immediate base type is checked. A class deriving from Integration<T>
            // qualifies, a subclass of that class does not, and abstract classes are excluded. The
            // null-conditional covers types with no base type.
            return !type.IsAbstract && type.BaseType?.IsGenericType == true && type.BaseType.GetGenericTypeDefinition() == typeof(Integration<>);
        }

        /// <summary>
        /// Files are downloaded into the folder, one at a time, from the server address.
        /// </summary>
        private void RegisterDocumentDownloader(IUnityContainer unityContainer, string name, string directory, string serverUri)
        {
            // Does nothing when the folder already exists. Any I/O failure surfaces at startup,
            // during registration.
            Directory.CreateDirectory(directory);
            unityContainer.RegisterInstance<IDocumentDownloader>(name, new QueuedDocumentDownloader(new DocumentDownloader(directory, serverUri)));
        }

        /// <summary>
        /// One decorator per document, kept as a singleton, so the colours UpdateCssColors sets are the ones it injects.
        /// </summary>
        private void RegisterHtmlDocument(IUnityContainer unityContainer, string fileName, string instanceName)
        {
            unityContainer.RegisterInstance<IStringDocumentProvider>(instanceName, new InjectCssResourceDocumentProviderDecorator(
                new ResourceDocumentProvider(GetType().GetTypeInfo().Assembly, "Dorrivan.DeviceAppEvo.Resources", fileName)));
        }

        private void RegisterString(IUnityContainer unityContainer, string name, string stringToRegister)
        {
            unityContainer.RegisterInstance<string>(name, stringToRegister);
        }

        private void RegisterResourceDocument(IUnityContainer unityContainer, string fileName, string instanceName)
        {
            // Type registration without a lifetime manager, so every resolve creates a new
            // provider for the file.
            unityContainer.RegisterType<IXDocumentProvider, ResourceDocumentProvider>(instanceName, new InjectionConstructor(base.GetType().GetTypeInfo().Assembly, "Dorrivan.DeviceAppEvo.Resources", fileName));
        }

        private void RegisterPrivacyStatementLocalizer(IUnityContainer unityContainer)
        {
            // Chain: PrivacyStatementStringLocalizer feeds the named field factory, which feeds
            // PrivacyStatementTextLocalizer. RegisterImprintLocalizer builds the same chain for
            // Imprint.
            unityContainer.RegisterType<Dorrivan.Libs.App.Globalization.Contracts.ILocalizableFieldFactory, Dorrivan.Libs.App.Globalization.LocalizableFieldFactory>("PrivacyStatementLocalizableFieldFactory", new InjectionConstructor(new ResolvedParameter<Dorrivan.Libs.App.Globalization.Contracts.IStringLocalizer>("PrivacyStatementStringLocalizer")));
            unityContainer.RegisterType<Dorrivan.Libs.App.Globalization.Contracts.ITextLocalizer, Dorrivan.Libs.App.Globalization.TextLocalizer>("PrivacyStatementTextLocalizer", new InjectionConstructor(new ResolvedParameter<Dorrivan.Libs.App.Globalization.Contracts.ILocalizableFieldFactory>("PrivacyStatementLocalizableFieldFactory")));
        }

        private void RegisterImprintLocalizer(IUnityContainer unityContainer)
        {
            unityContainer.RegisterType<Dorrivan.Libs.App.Globalization.Contracts.ILocalizableFieldFactory, Dorrivan.Libs.App.Globalization.LocalizableFieldFactory>("ImprintLocalizableFieldFactory", new InjectionConstructor(new ResolvedParameter<Dorrivan.Libs.App.Globalization.Contracts.IStringLocalizer>("ImprintStringLocalizer")));
            unityContainer.RegisterType<Dorrivan.Libs.App.Globalization.Contracts.ITextLocalizer, Dorrivan.Libs.App.Globalization.TextLocalizer>("ImprintTextLocalizer", new InjectionConstructor(new ResolvedParameter<Dorrivan.Libs.App.Globalization.Contracts.ILocalizableFieldFactory>("ImprintLocalizableFieldFactory")));
        }

        private bool ShouldApplyTheme(AppTheme theme, out Xamarin.Forms.ResourceDictionary themeResourceDictionary)
        {
            // Equal themes skip the dictionary build, so SetTheme leaves Resources untouched.
            if (AppTheme == theme)
            {
                themeResourceDictionary = null;
                return false;
            }

            themeResourceDictionary = GetThemeResourceDictionary(theme);

            return true;
        }

        private Xamarin.Forms.ResourceDictionary GetThemeResourceDictionary(AppTheme theme)
        {
            // Every value other than Dark falls to LightTheme. Each call creates a new dictionary.
            switch (theme)
            {
                case AppTheme.Dark:
                    return new DarkTheme();
                    
                case AppTheme.Light:
                default:
                    return new LightTheme();
            }
        }


        private Type ResolveViewModelType(Type viewType)
        {
            return Type.GetType($"{viewType.FullName}ViewModel, {viewType.GetTypeInfo().Assembly.FullName}");
        }

        private void App_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a replacement of Resources triggers recolouring. Other property changes are
            // ignored.
            if (e.PropertyName == nameof(Resources))
            {
                UpdateCssColors();
            }
        }

        private void UpdateCssColors()
        {
            // Unity array resolution returns the named registrations. The three HTML decorators
            // are registered instances, so the same objects RegisterHtmlDocument stored receive
            // the colours. Transient non-decorator providers are built and then dropped by OfType.
            foreach (InjectCssResourceDocumentProviderDecorator docProviderDecorator in Container.Resolve<IStringDocumentProvider[]>()
                .OfType<InjectCssResourceDocumentProviderDecorator>())
            {
                // A missing key throws KeyNotFoundException, and a value that is not a Color
                // throws InvalidCastException. Every theme dictionary assigned to Resources must
                // therefore define all four Css* keys.
                docProviderDecorator.BackgroundColor = (Color) Resources["CssBodyColor"];
                docProviderDecorator.HeaderColor = (Color) Resources["CssHeaderColor"];
                docProviderDecorator.TextColor = (Color) Resources["CssTextColor"];
                docProviderDecorator.LinkColor = (Color) Resources["CssLinkColor"];
            }
        }
    }
}
