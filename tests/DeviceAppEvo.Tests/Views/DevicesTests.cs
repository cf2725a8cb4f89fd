using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DeviceAppEvo.Tests.Domain;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.DeviceAppEvo.AppSupport;
using Dorrivan.DeviceAppEvo.Communication;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Settings;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Views.Assistant;
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Dorrivan.DeviceAppEvo.Views.Devices;
using Dorrivan.DeviceAppEvo.Views.Menu;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Configuration;
using Dorrivan.Libs.App.Configuration.Contracts;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets;
using Dorrivan.Libs.App.SystemServices;
using Dorrivan.Libs.App.SystemServices.Contracts;
using PhoneHost;
using Prism;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Unity;
using Unity;
using Xamarin.Forms;
using Xunit;
using Device = Dorrivan.DeviceAppEvo.Core.Device;
using FileInfo = Dorrivan.Libs.App.Backup.Contracts.FileInfo;

namespace DeviceAppEvo.Tests.Views
{
    /// <summary>
    /// The shell, the device list, the program status and the setup assistant of 026 on the phone host, with the
    /// domain modules on files and the demo devices; the test stands in for the App's integrations.
    /// </summary>
    [Collection(PhoneState.Name)]
    public class DevicesTests
    {
        private static readonly ResourceXDocumentFactory AppResources = new ResourceXDocumentFactory(Assembly.Load("Dorrivan.DeviceAppEvo"), "Dorrivan.DeviceAppEvo.Resources");

        private class PhoneParts : IColorProvider, IKeyboardService, IUbiquityContainerProvider, IFilesLister, IBackupClientFactory
        {
            public event Action KeyboardShown;
            public event Action KeyboardHidden;
            public int KeyboardHeight => 0;
            public Color GetBarColor(BarState barState) => Color.Default;
            public Color GetBarTextColor(BarState barState) => Color.Default;
            public bool HasDefaultContainerUri() => false;
            public void GetUriForFile(string fileName, Action<Uri> onGotUri, Action onHasNoDefaultContainerUri) => onHasNoDefaultContainerUri();
            public Task<IEnumerable<FileInfo>> ListAvailableBackupFiles(CancellationToken? cancellationToken = null) => Task.FromResult(Enumerable.Empty<FileInfo>());
            public IBackupClient CreateLocalBackupClient() => throw new NotSupportedException();
            public IBackupClient CreateRemoteBackupClient() => throw new NotSupportedException();
        }

        private class ViewsApp : PrismApplication, IApplication
        {
            public ViewsApp(Phone phone, bool firstLaunch) : base(new HostInitializer(phone))
            {
                var settings = Container.Resolve<ISettingsRepository>();
                var values = settings.LoadSettings();
                (values.IsFirstLaunch, values.DisablePremiumConnectivityHelp) = (firstLaunch, true);
                settings.SaveSettings(values);
                NavigationService.NavigateAsync("/MenuViewWrapper/NavigationRootPage/DevicesPage");
            }

            public event Action<ViewModelBase> LoadedViewModel;
            public event Action<ViewModelBase> UnloadedViewModel;

            public bool IsInDarkMode => false;

            public List<ViewModelBase> Loaded { get; } = new List<ViewModelBase>();

            public List<string> IssuesLookedUp { get; } = new List<string>();

            public void RaiseLoadedViewModel(ViewModelBase viewModel)
            {
                if (!Loaded.Contains(viewModel))
                {
                    Loaded.Add(viewModel);
                    Integrate(viewModel);
                }

                LoadedViewModel?.Invoke(viewModel);
            }

            public void RaiseUnloadedViewModel(ViewModelBase viewModel) => UnloadedViewModel?.Invoke(viewModel);

            /// <summary>What the App's integrations do for these pages: load, delete, order and save devices, report Wi-Fi (demo mode), look up issues.</summary>
            private void Integrate(ViewModelBase viewModel)
            {
                var devices = Container.Resolve<IDeviceRepository>();
                var sorting = Container.Resolve<IDeviceSortingDomain>();
                if (viewModel is ILoadDevicesViewModel list)
                    list.LoadDevices += async () => list.OnLoadedDevices(sorting.OrderDevices(await devices.GetAllDevicesAsync()));
                if (viewModel is IDeleteDeviceViewModel delete)
                    delete.DeleteDevice += device => { devices.DeleteDevice(device); delete.OnDeletedDevice(); };
                if (viewModel is DevicesPageViewModel order)
                    order.PersistDeviceOrder += ordered => sorting.UpdateOrdinalsFromDeviceOrder(ordered).ToList().ForEach(devices.SaveDevice);
                if (viewModel is IWifiViewModel wifi)
                    wifi.WifiAvailable = true;
                if (viewModel is IIssuesViewModel issues)
                    issues.FindIssue += (code, type) => IssuesLookedUp.Add(code + " " + type);
                if (viewModel is ISaveDeviceViewModel save)
                    save.SaveDevice += device => { devices.SaveDevice(device); save.SavedDeviceSuccessfully(device); };
            }

            protected override void ConfigureViewModelLocator()
            {
                base.ConfigureViewModelLocator();
                ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver(viewType =>
                    Type.GetType($"{viewType.FullName}ViewModel, {viewType.Assembly.FullName}"));
            }

            protected override void RegisterTypes(IContainerRegistry containerRegistry)
            {
                Properties[Constants.EnableDemoModePropertyName] = true;
                var unity = ((UnityContainerExtension)containerRegistry).Instance;
                var folder = Directory.CreateTempSubdirectory().FullName;
                unity.RegisterInstance<IApplication>(this);
                unity.RegisterInstance<IStringLocalizer>(new KeyLocalizer());
                unity.RegisterInstance(UserDialogs.Instance);
                unity.RegisterInstance<IResourceXDocumentFactory>(new ResourceXDocumentFactory(typeof(SafeAreaInsetsModule).Assembly, ""));
                unity.RegisterInstance<IDisplayService>(new DisplayService());
                unity.RegisterInstance("TechnicianPattern", "Techniker");
                unity.RegisterInstance("DataDatabaseFile", Path.Combine(folder, "data.db3"));
                unity.RegisterInstance("SettingsDatabaseFile", Path.Combine(folder, "settings.db3"));
                unity.RegisterInstance<IFileManager>(new FileManager());
                unity.RegisterInstance<ITimestampProvider>(new Clock());
                unity.RegisterInstance("SettingsResourceDocument", AppResources.CreateDocument("Settings.xml"));
                unity.RegisterInstance("DeviceMappings", AppResources.CreateDocument("DeviceMappings.xml"));
                foreach (var images in new[] { "DeviceImages", "DeviceImages_Large" })
                    unity.RegisterInstance<IConfigDictionary<string>>(images + "Dictionary", new ConfigDictionary<string>(new KeyValueParser(AppResources.CreateDocument(images + ".xml"))));
                unity.RegisterInstance("CameraPermissionChecker", BasePermissionChecker.CreateCameraPermissionChecker());
                unity.RegisterInstance("ContactsPermissionChecker", BasePermissionChecker.CreateContactsPermissionChecker());
                unity.RegisterInstance("ExternalStoragePermissionChecker", BasePermissionChecker.CreateExternalStoragePermissionChecker());
                var parts = new PhoneParts();
                unity.RegisterInstance<IColorProvider>(parts);
                unity.RegisterInstance<IKeyboardService>(parts);
                unity.RegisterInstance<IUbiquityContainerProvider>(parts);
                unity.RegisterInstance<IFilesLister>("iCloudFilesLister", parts);
                unity.RegisterInstance<IBackupClientFactory>(parts);
            }

            protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
            {
                moduleCatalog.AddModule<SafeAreaInsetsModule>();
                moduleCatalog.AddModule<ViewsModule>();
                moduleCatalog.AddModule<DatabaseModule>();
                moduleCatalog.AddModule<SettingsModule>();
                moduleCatalog.AddModule<DevicesModule>();
                moduleCatalog.AddModule<CommunicationModule>();
                moduleCatalog.AddModule<AppSupportModule>();
            }

            protected override void OnInitialized()
            {
            }
        }

        private static Phone Start(out ViewsApp app, bool firstLaunch = false, params Device[] devices)
        {
            ViewsApp started = null;
            var phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, p =>
            {
                started = new ViewsApp(p, firstLaunch);
                devices.ToList().ForEach(started.Container.Resolve<IDeviceRepository>().SaveDevice);
                return started;
            });
            app = started;
            return phone;
        }

        private static Device Device(string type, string designation, DeviceState state) =>
            new Device { SerialNumber = "2018" + type + designation, Designation = designation, TypeShorthand = type, IpAddress = "127.0.0." + designation.Length, State = state };

        private static T ViewModel<T>(ViewsApp app) => app.Loaded.OfType<T>().Last();

        [Fact]
        public void Device_opens_its_program_status_and_history_down_to_the_solution_of_a_malfunction()
        {
            using var phone = Start(out var app);
            var failed = Device("41-B", "Lab", DeviceState.Malfunction);
            (failed.EventNumber, failed.EventText) = (10, "Door open");
            app.Container.Resolve<IDeviceHistoryProvider>().AddState(failed);
            phone.Ui.Invoke(() => ViewModel<DevicesPageViewModel>(app).OnLoadedDevices(new[] { failed }));

            Assert.Contains("State_Program_NOK.png", phone.Execute("tap " + PagesTests.Number(phone.WaitFor("Lab"), "Lab")));
            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "[DeviceHistory_Title]"));
            var detail = phone.Execute("tap " + PagesTests.Number(phone.Screen(), "[Malfunction]"));
            Assert.Contains("Door open", detail);

            phone.Execute("tap " + PagesTests.Number(detail, "[IssueSolutionPage_Title]"));
            Assert.Equal(new[] { "10 41-B" }, app.IssuesLookedUp);
        }

        [Fact]
        public void Devices_are_renamed_deleted_and_reordered_from_the_list()
        {
            using var phone = Start(out var app, false, Device("41-B", "Lab", DeviceState.Standby), Device("10E-DTA", "Hall", DeviceState.Standby));
            phone.WaitFor("Hall");
            var list = ViewModel<DevicesPageViewModel>(app);
            var wrapper = (MenuViewWrapper)app.MainPage;

            phone.Ui.Invoke(() => list.StartListEditCommand.Execute(null));
            Assert.False(wrapper.IsGestureEnabled);
            phone.Ui.Invoke(() => list.Devices.ChangeOrdinal(1, 0));
            phone.Ui.Invoke(() => list.EndListEditCommand.Execute(null));
            Assert.True(wrapper.IsGestureEnabled);
            Assert.Equal(new[] { "Hall", "Lab" }, app.Container.Resolve<IDeviceSortingDomain>()
                .OrderDevices(app.Container.Resolve<IDeviceRepository>().GetAllDevicesAsync().Result).Select(d => d.Designation));

            phone.Ui.Invoke(() => list.EditDeviceCommand.Execute(list.Devices[0]));
            var edit = phone.WaitFor("[SaveDevicePage_DeviceDesignation]");
            phone.Execute($"type {PagesTests.Number(edit, "\"Hall\"")} Hall 2");
            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "[Save]"));
            Assert.Contains("Hall 2", phone.WaitFor("[DevicesMenuItem]"));

            phone.Ui.Invoke(() => list.DeleteDeviceCommand.Execute(list.Devices[1]));
            phone.Execute("answer ok");
            var left = phone.WaitFor("Hall 2");
            Assert.DoesNotContain("Lab", left);
            Assert.Single(app.Container.Resolve<IDeviceRepository>().GetAllDevicesAsync().Result);
        }

        [Fact]
        public void Menu_lists_the_top_pages_in_groups_and_opens_one_on_a_new_stack()
        {
            using var phone = Start(out var app, false, Device("41-B", "Lab", DeviceState.Standby));
            phone.Execute("tap " + PagesTests.Number(phone.WaitFor("Lab"), "Lab"));

            var menu = phone.Execute("menu");
            Assert.Contains("[DemoMode]", menu);
            Assert.Equal(new[] { "[MenuGroup_Devices]", "[DevicesMenuItem]", "[SealChecksTitle]", "[Troubleshooting_Title]", "[MenuGroup_Service]",
                "[Manuals]", "[Tutorials]", "[ContactMenuItem]", "[Settings_Title]", "[ImprintMenuItem]", "[PrivacyStatement]" },
                menu.Split('\n').SkipWhile(line => !line.Contains("-- menu --")).Where(line => line.Contains("[Menu") || line.Contains("row:")).Select(line => line.Substring(line.IndexOf(": ") + 2).Replace(" (disabled)", "").Trim()));

            phone.Execute("tap " + PagesTests.Number(menu, "[DevicesMenuItem]"));
            var navigation = (NavigationPage)((MenuViewWrapper)app.MainPage).Detail;
            Assert.IsType<DevicesPage>(Assert.Single(navigation.Navigation.NavigationStack));
        }

        [Fact]
        public void First_launch_opens_the_assistant_once_and_leaving_it_returns_to_the_devices()
        {
            using var phone = Start(out var app, true);
            var restore = phone.WaitFor("[Assistant_SelectRestoreSource_Description]");
            var welcome = phone.Execute("tap " + PagesTests.Number(restore, "[Assistant_Skip]"));
            Assert.Contains("[AssistantWelcomePage_Title]", welcome);
            Assert.DoesNotContain("[Assistant_Previous]", welcome);

            phone.Ui.Invoke(() => app.Container.Resolve<IAssistantHelper>().LeaveAssistant());
            phone.WaitFor("[NoDevicesAdded]");
            var settings = app.Container.Resolve<ISettingsRepository>().LoadSettings();
            Assert.Equal((false, true), (settings.IsFirstLaunch, settings.HasFinishedQuickStart));
        }

        [Theory]
        [InlineData(DeviceState.Standby, "State_Standby.png", "[State_Standby]")]
        [InlineData(DeviceState.NotPresent, "State_Standby.png", "[State_Standby]")]
        [InlineData(DeviceState.ConnectionLost, "State_NotConnected.png", "[State_NotConnected]")]
        [InlineData(DeviceState.OfflineReconnecting, "State_NotConnected.png", "[State_NotConnected]")]
        [InlineData(DeviceState.Drying, "State_Running.png", "[State_Running]")]
        [InlineData(DeviceState.SterilizationCancelled, "State_Program_NOK.png", "[Cancelled]")]
        [InlineData(DeviceState.DeviceWarning, "State_Warning.png", "[State_Warning]")]
        [InlineData(DeviceState.EventBlocked, "State_Error.png", "[Malfunction]")]
        [InlineData(DeviceState.CycleEnd, "State_Program_OK.png", "[ProgramFinished]")]
        public void Status_image_and_text_follow_the_state(DeviceState state, string image, string text)
        {
            var status = new StatusUiRepresentation(new KeyLocalizer(), DomainData.Load().Resolve<IProgramResultProvider>());
            var device = new Device { State = state, ProgramResultCode = 1 };

            Assert.Equal((image, text), (status.StatusImageSource(device), status.StatusText(device)));
        }

        [Theory]
        [InlineData(AssistantMode.Full, "../../AssistantSearchDevicePage", false)]
        [InlineData(AssistantMode.AddDevices, "../../AssistantSearchDevicePage", false)]
        [InlineData(AssistantMode.ConnectMelaviewToArchiveSealChecks, null, true)]
        public void After_the_MELAview_connects_the_assistant_searches_devices_or_returns_to_archive(AssistantMode mode, string page, bool archive)
        {
            using var phone = Start(out var app);
            app.Container.Resolve<AssistantModeProvider>().AssistantMode = mode;
            (string page, INavigationParameters parameters) next = (null, null);

            app.Container.Resolve<IAssistantPageProvider>().CheckNavigationAfterMelaviewConnection((p, parameters) => next = (p, parameters), parameters => next = (null, parameters));

            Assert.Equal((page, archive), (next.page, next.parameters?.GetValue<bool>("archive") ?? false));
        }
    }
}
