/*
 * Makes the module's screens reachable through Prism navigation and binds the services those
 * screens depend on in the container. Each page is registered under its class name, which is the
 * key a navigation string has to use. Services are registered either as singletons, so all
 * consumers share one instance for the container's lifetime, or as plain registrations, where each
 * resolve builds a new instance. Nothing is resolved while Initialize runs, so the order of the
 * calls does not matter.
 */
namespace Dorrivan.DeviceAppEvo.Views
{
    using Assistant;
    using Assistant.AssistantAddDeviceHelp;
    using Assistant.AssistantAddDeviceManually;
    using Assistant.AssistantConfirmServiceContact;
    using Assistant.AssistantAddedDevicesOverview;
    using Assistant.AssistantConnectMelaviewEnterIpAddress;
    using Assistant.AssistantConnectMelaviewMode;
    using Assistant.AssistantConnectMelaviewScanQrCode;
    using Assistant.AssistantEditDeviceDesignation;
    using Assistant.AssistantEnterIpAddress;
    using Assistant.AssistantRequestCameraPermission;
    using Assistant.AssistantRequestContactsPermission;
    using Assistant.AssistantRestore;
    using Assistant.AssistantSaveDevice;
    using Assistant.AssistantScanQrCode;
    using Assistant.AssistantSearchDevice;
    using Assistant.AssistantSelectAddDeviceMode;
    using Assistant.AssistantSelectServiceContact;
    using Assistant.AssistantWelcome;
    using BarColor;
    using ContactForm;
    using ContactUs;
    using CustomControls.EvolutionProgressAnimation;
    using DeviceHistory;
    using Devices;
    using DeviceStatus;
    using Dialogs;
    using EditDevice;
    using IssueSolution;
    using IssueSolution.ShareIssue;
    using Manuals;
    using Menu;
    using NavigationRoot;
    using PrivacyStatement;
    using Prism.Ioc;
    using ProgramStatus;
    using SealCheck;
    using SealCheck.ImageProcessor;
    using SealCheck.TakeImageService;
    using Settings;
    using Settings.DisplayServiceContact;
    using Settings.Imprint;
    using Settings.Licenses;
    using Settings.ListContacts;
    using Settings.RestoreBackup;
    using Settings.SelectLanguage;
    using Settings.SetServiceContact;
    using Troubleshooting;
    using Troubleshooting.ScanIssueCode;
    using Tutorials;

    public partial class ViewsModule
    {
        /// <summary>
        /// Registers the module's pages for navigation under their class names, and its services.
        /// </summary>
        private void Initialize(IContainerRegistry containerRegistry)
        {
            // Each navigation key is the page's class name, so renaming a page class also changes
            // the string that callers navigate with.
            containerRegistry.RegisterForNavigation<MenuViewWrapper>();
            containerRegistry.RegisterForNavigation<NavigationRootPage>();
            containerRegistry.RegisterForNavigation<DevicesPage>();
            containerRegistry.RegisterForNavigation<ProgramStatusPage>();
            containerRegistry.RegisterForNavigation<DeviceStatusPage>();
            containerRegistry.RegisterForNavigation<DeviceHistoryPage>();
            containerRegistry.RegisterForNavigation<DeviceHistoryDetailPage>();
            containerRegistry.RegisterForNavigation<ImageView>();
            containerRegistry.RegisterForNavigation<EditDevicePage>();

            // The assistant pages are registered the same way as the others. If one of them is
            // missing here, nothing fails until navigation to its name is tried at runtime.
            containerRegistry.RegisterForNavigation<AssistantSelectRestoreSourcePage>();
            containerRegistry.RegisterForNavigation<AssistantRequestRestorePage>();
            containerRegistry.RegisterForNavigation<AssistantRestorePage>();
            containerRegistry.RegisterForNavigation<AssistantNoRestoreAvailablePage>();
            containerRegistry.RegisterForNavigation<AssistantWelcomePage>();
            containerRegistry.RegisterForNavigation<AssistantSearchDevicePage>();
            containerRegistry.RegisterForNavigation<AssistantAddedDevicesOverviewPage>();
            containerRegistry.RegisterForNavigation<AssistantAddDeviceManuallyPage>();
            containerRegistry.RegisterForNavigation<AssistantAddDeviceHelpPage>();
            containerRegistry.RegisterForNavigation<AssistantSelectAddDeviceModePage>();
            containerRegistry.RegisterForNavigation<AssistantRequestCameraPermissionPage>();
            containerRegistry.RegisterForNavigation<AssistantScanQrCodePage>();
            containerRegistry.RegisterForNavigation<AssistantEnterIpAddressPage>();
            containerRegistry.RegisterForNavigation<AssistantSaveDevicePage>();
            containerRegistry.RegisterForNavigation<AssistantEditDeviceDesignationPage>();
            containerRegistry.RegisterForNavigation<AssistantRequestContactsPermissionPage>();
            containerRegistry.RegisterForNavigation<AssistantSelectServiceContactPage>();
            containerRegistry.RegisterForNavigation<AssistantConfirmServiceContactPage>();
            containerRegistry.RegisterForNavigation<AssistantConnectMelaviewModePage>();
            containerRegistry.RegisterForNavigation<AssistantConnectMelaviewEnterIpAddressPage>();
            containerRegistry.RegisterForNavigation<AssistantConnectMelaviewScanQrCodePage>();

            // Seal check, troubleshooting, tutorial, contact, privacy and settings pages, each one
            // again keyed by its class name.
            containerRegistry.RegisterForNavigation<SealCheckAddPage>();
            containerRegistry.RegisterForNavigation<SealCheckDetailPage>();
            containerRegistry.RegisterForNavigation<TroubleshootingPage>();
            containerRegistry.RegisterForNavigation<ScanIssuePage>();
            containerRegistry.RegisterForNavigation<ShareIssueFormPage>();
            containerRegistry.RegisterForNavigation<TutorialsPage>();
            containerRegistry.RegisterForNavigation<VideoPlayerPage>();
            containerRegistry.RegisterForNavigation<ContactPage>();
            containerRegistry.RegisterForNavigation<ContactFormPage>();
            containerRegistry.RegisterForNavigation<PrivacyStatementPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<SelectLanguagePage>();
            containerRegistry.RegisterForNavigation<ListContactsPage>();
            containerRegistry.RegisterForNavigation<RestoreBackupPage>();
            containerRegistry.RegisterForNavigation<ImprintPage>();
            containerRegistry.RegisterForNavigation<LicensesPage>();

            // These two pages come from the progress animation controls namespace and are
            // registered like any other page.
            containerRegistry.RegisterForNavigation<AnimationDemoPage>();
            containerRegistry.RegisterForNavigation<AnimationTestPage>();

            // As a singleton, the bar state is one shared instance, so a change made while one
            // page is showing is still there for the next page.
            containerRegistry.RegisterSingleton<IBarStateService, BarStateService>();
            // This provider is registered under its concrete type and not an interface, so only
            // consumers that ask for the class itself receive the shared instance.
            containerRegistry.RegisterSingleton<AssistantModeProvider, AssistantModeProvider>();
            // A plain Register is transient: every resolve creates a new object, so no state is
            // shared between consumers.
            containerRegistry.Register<IAssistantPageProvider, AssistantPageProvider>();
            // The type has to be written as Dialogs.Dialogs, because inside this namespace a bare
            // Dialogs refers to the imported Dialogs namespace.
            containerRegistry.Register<IDialogs, Dialogs.Dialogs>();

            // These registrations come after the services, which is fine because the container
            // only resolves them later, during navigation.
            containerRegistry.RegisterForNavigation<SealCheckListPage>();
            containerRegistry.RegisterForNavigation<IssueSolutionPage>();
            containerRegistry.RegisterForNavigation<ManualsPage>();
            containerRegistry.RegisterForNavigation<DisplayServiceContactPage>();
            containerRegistry.RegisterForNavigation<SetServiceContactPage>();
            containerRegistry.Register<IImageProcessor, ImageProcessor>();
            // The image-taking service is a singleton, unlike the image processor, so all pages
            // share one instance.
            containerRegistry.RegisterSingleton<ITakeImageService, TakeImageService>();
            containerRegistry.Register<IAssistantHelper, AssistantHelper>();
            containerRegistry.Register<IStatusUiRepresentation, StatusUiRepresentation>();
            containerRegistry.Register<IProgramStatusViewFactory, ProgramStatusViewFactory>();
            containerRegistry.Register<IMenuLoader, MenuLoader>();
        }
    }
}
