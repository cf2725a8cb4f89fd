using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DeviceAppEvo.Tests.Domain;
using DeviceAppEvo.Tests.Libs;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices;
using Dorrivan.DeviceAppEvo.Export;
using Dorrivan.DeviceAppEvo.SealCheckServices;
using Dorrivan.DeviceAppEvo.SystemServices.Contracts;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.DeviceAppEvo.Settings;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Dorrivan.DeviceAppEvo.Views.Manuals;
using Dorrivan.DeviceAppEvo.Views.SealCheck.ImageProcessor;
using Dorrivan.DeviceAppEvo.Views.SealCheck.TakeImageService;
using Dorrivan.DeviceAppEvo.Views.Troubleshooting;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Images;
using Dorrivan.Libs.App.Manuals.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets;
using Dorrivan.Libs.App.SystemServices;
using Dorrivan.Libs.App.SystemServices.Contracts;
using PhoneHost;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Unity;
using SkiaSharp;
using Unity;
using Xamarin.Forms;
using Xunit;
using DeviceError = Dorrivan.Libs.App.Core.DeviceError;

namespace DeviceAppEvo.Tests.Views
{
    /// <summary>
    /// The seal check, troubleshooting, manuals and contact pages on the phone host; the test stands in for the App's
    /// integrations, raising and answering the view models as they do.
    /// </summary>
    [Collection(PhoneState.Name)]
    public class SupportPagesTests
    {
        private class AppColors : IColorProvider
        {
            public Color GetBarColor(BarState barState) => Color.Default;

            public Color GetBarTextColor(BarState barState) => Color.Default;
        }

        /// <summary>The app's menu page that absolute navigation starts from (issue 7 writes the real one).</summary>
        private class Menu : MasterDetailPage
        {
            public Menu() => Master = new ContentPage { Title = "menu" };
        }

        private class SupportApp : PrismApplication
        {
            public SupportApp(Phone phone, string start) : base(new HostInitializer(phone)) => NavigationService.NavigateAsync(start);

            protected override void ConfigureViewModelLocator()
            {
                base.ConfigureViewModelLocator();
                ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver(viewType =>
                    Type.GetType($"{viewType.FullName}ViewModel, {viewType.Assembly.FullName}"));
            }

            protected override void RegisterTypes(IContainerRegistry containerRegistry)
            {
                var unity = ((UnityContainerExtension)containerRegistry).Instance;
                var folder = Directory.CreateTempSubdirectory().FullName;
                unity.RegisterInstance<IStringLocalizer>(new KeyLocalizer());
                unity.RegisterInstance(UserDialogs.Instance);
                unity.RegisterSingleton<IColorProvider, AppColors>();
                unity.RegisterInstance<IResourceXDocumentFactory>(new ResourceXDocumentFactory(typeof(SafeAreaInsetsModule).Assembly, ""));
                unity.RegisterInstance<IDisplayService>(new DisplayService());
                unity.RegisterInstance("ContactsPermissionChecker", BasePermissionChecker.CreateContactsPermissionChecker());
                unity.RegisterInstance<IFileManager>(new FileManager());
                unity.RegisterInstance<ITimestampProvider>(new Clock());
                unity.RegisterInstance("DataDatabaseFile", Path.Combine(folder, "data.db3"));
                unity.RegisterInstance("SettingsDatabaseFile", Path.Combine(folder, "settings.db3"));
                unity.RegisterInstance("UseReducedColumnSetForSealChecks", false);
                unity.RegisterInstance("TechnicianPattern", "service");
                unity.RegisterInstance<IXDocumentProvider>("SettingsResourceDocument", new XmlDocumentProvider("<Settings><ServiceContact null='true'/></Settings>"));
                unity.RegisterInstance<IXDocumentProvider>("DeviceMappings", new XmlDocumentProvider(
                    "<Mappings><Device shorthand='41-B' type='Vacuklav 41 B+ Evolution'/><Device shorthand='10E-DTA' type='MELAtherm 10 Evolution'/></Mappings>"));
            }

            protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
            {
                moduleCatalog.AddModule<SafeAreaInsetsModule>();
                moduleCatalog.AddModule<DatabaseModule>();
                moduleCatalog.AddModule<SettingsModule>();
                moduleCatalog.AddModule<DevicesModule>();
                moduleCatalog.AddModule<ImagesModule>();
                moduleCatalog.AddModule<ExportModule>();
                moduleCatalog.AddModule<SealCheckServicesModule>();
                moduleCatalog.AddModule<ViewsModule>();
            }

            protected override void OnInitialized()
            {
                Container.Resolve<IContainerRegistry>().RegisterForNavigation<Menu>("MenuViewWrapper");
            }
        }

        private static Phone Start(string page, out PrismApplication app)
        {
            SupportApp started = null;
            var phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, p => started = new SupportApp(p, page));
            app = started;
            return phone;
        }

        /// <summary>The page shown.</summary>
        private static Page ShownPage(Phone phone, PrismApplication app)
        {
            phone.Screen();
            Page page = null;
            phone.Ui.Invoke(() =>
            {
                page = app.MainPage;
                while (page is MasterDetailPage || page is NavigationPage)
                {
                    page = (page as MasterDetailPage)?.Detail ?? ((NavigationPage)page).CurrentPage;
                }
            });
            return page;
        }

        /// <summary>The view model of the page shown.</summary>
        private static T Shown<T>(Phone phone, PrismApplication app) => Assert.IsAssignableFrom<T>(ShownPage(phone, app).BindingContext);

        /// <summary>A JPEG, red on its left half and blue on its right.</summary>
        internal static byte[] Picture(int width, int height)
        {
            using var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Blue);
                canvas.DrawRect(0, 0, width / 2f, height, new SKPaint { Color = SKColors.Red });
            }

            return SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 100).ToArray();
        }

        private static DeviceError Error(string code, string device, string cause = "Cause", string solution = "Solution") =>
            new DeviceError { ErrorCode = code, Device = device, CauseDescription = cause, SolutionDescription = solution, Language = "de" };

        [Fact]
        public void Troubleshooting_filters_by_error_code_and_device_type_and_opens_the_solution()
        {
            using var phone = Start("NavigationRootPage/TroubleshootingPage", out var app);
            var troubleshooting = Shown<TroubleshootingPageViewModel>(phone, app);
            var filters = new List<string>();
            troubleshooting.FilterByErrorCode += filters.Add;
            troubleshooting.FilterByDeviceType += filters.Add;
            var errors = new[] { Error("41", "41-B", "Door open\na)\nSeal worn\nb)\nNo power", "Close it\na)\nCheck the seal\nb)\nCall the service"), Error("7", "10E-DTA") };
            phone.Ui.Invoke(() =>
            {
                troubleshooting.OnHasLocalItems(true);
                troubleshooting.OnLoadedFilters(null, "41-B");
                troubleshooting.OnLoadedDeviceErrors(errors);
            });

            phone.Execute("type " + PagesTests.Number(phone.Screen(), "[ErrorCode]") + " 4");
            phone.Ui.Invoke(() => troubleshooting.SelectedDeviceType = "MELAtherm 10 Evolution");
            phone.Ui.Invoke(() => troubleshooting.SelectedDeviceType = "[MissingValue]");
            var issue = troubleshooting.MatchingIssues.First();
            phone.Ui.Invoke(() => troubleshooting.OnLoadedDeviceErrors(new DeviceError[0]));
            Assert.Contains("[Troubleshooting_NoMatchingIssues]", phone.Screen());
            phone.Ui.Invoke(() => troubleshooting.ClickCommand.Execute(issue));
            var solution = phone.Execute("tap " + PagesTests.Number(phone.Screen(), "tap: Seal worn"));

            Assert.Equal(new[] { "4", "10E-DTA", null }, filters);
            Assert.Equal(new[] { "[MissingValue]", "Vacuklav 41 B+ Evolution", "MELAtherm 10 Evolution" }, troubleshooting.DeviceTypes);
            Assert.Contains("Vacuklav 41 B+ Evolution", solution);
            Assert.Contains("tap: No power", solution);
            Assert.Single(solution.Split('\n'), line => line.Contains("Check the seal"));
        }

        [Fact]
        public void Manuals_are_listed_by_device_type_with_their_download_state()
        {
            using var phone = Start("NavigationRootPage/ManualsPage", out var app);
            var manuals = Shown<ManualsPageViewModel>(phone, app);
            var downloads = new List<string>();
            manuals.DownloadManual += manual => downloads.Add(manual.FileName);
            var listed = new[] { new Manual { DeviceTypeName = "Vacuklav", FileName = "vacuklav.pdf", FileSize = 2097152 }, new Manual { DeviceTypeName = "MELAtherm", FileName = "melatherm.pdf" } };
            IEnumerable<Manual> Checked() => listed.Select(manual => { manual.FileExists = manual.FileName == "melatherm.pdf"; return manual; });
            phone.Ui.Invoke(() =>
            {
                manuals.SetManuals(Checked());
                manuals.FileDate = new DateTime(2024, 3, 5, 14, 7, 0);
            });
            var before = phone.Screen();

            phone.Ui.Invoke(() => manuals.DownloadCommand.Execute(manuals.Manuals[0][0]));
            phone.Ui.Invoke(() => manuals.UpdateProgress(listed[0], 0.5));
            Assert.Contains("progress: 50", phone.Screen());
            phone.Ui.Invoke(() => manuals.OnDownloadedManual(listed[0]));
            phone.Ui.Invoke(() => manuals.OnDeletedManual(listed[1]));
            var after = phone.Screen();

            Assert.Contains("group: Vacuklav", before);
            Assert.Contains("2.0 MB · [Downloaded]", after.Replace(",", "."));
            Assert.Contains("[Updated]: 05.03.2024 14:07", before);
            Assert.Equal(new[] { "vacuklav.pdf" }, downloads);
            Assert.DoesNotContain("progress", after);
            Assert.Single(after.Split('\n'), line => line.Contains("[Downloaded]"));
        }

        [Fact]
        public async Task Image_processor_scales_photos_down_and_turns_them_a_quarter_either_way()
        {
            var processor = new ImageProcessor();
            var photo = new MediaFile("photo.jpg", () => new MemoryStream(Picture(3000, 1500)));

            using var scaled = SKBitmap.Decode(processor.ProcessImage(photo));
            using var clockwise = SKBitmap.Decode(processor.Rotate(Picture(40, 20), RotationDirection.Clockwise));
            using var counterClockwise = SKBitmap.Decode(processor.Rotate(Picture(40, 20), RotationDirection.CounterClockwise));
            MediaImplementation.PictureToReturn = null;
            var cancelled = new TakeImageService(new MediaImplementation(), processor).TakeImage();

            Assert.Equal((1024, 512), (scaled.Width, scaled.Height));
            // The red left half turns to the top clockwise, and to the bottom counterclockwise.
            Assert.True(clockwise.GetPixel(10, 5).Red > 200 && clockwise.GetPixel(10, 35).Blue > 200);
            Assert.True(counterClockwise.GetPixel(10, 35).Red > 200 && counterClockwise.GetPixel(10, 5).Blue > 200);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
        }
    }
}
