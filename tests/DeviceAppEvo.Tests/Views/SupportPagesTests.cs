using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DeviceAppEvo.Tests.Domain;
using DeviceAppEvo.Tests.Libs;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices;
using Dorrivan.DeviceAppEvo.Export;
using Dorrivan.DeviceAppEvo.SealCheckServices;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.DeviceAppEvo.SystemServices.Contracts;
using Dorrivan.DeviceAppEvo.Settings;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Dorrivan.DeviceAppEvo.Views.ContactUs;
using Dorrivan.DeviceAppEvo.Views.SealCheck;
using Dorrivan.DeviceAppEvo.Views.SealCheck.ImageProcessor;
using Dorrivan.DeviceAppEvo.Views.SealCheck.TakeImageService;
using Dorrivan.DeviceAppEvo.Views.Settings;
using Dorrivan.DeviceAppEvo.Views.Troubleshooting.ScanIssueCode;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Images;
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
using Contact = Dorrivan.Libs.App.Core.Contact;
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

        /// <summary>The phone book: one contact, whose details come when it is picked.</summary>
        private class PhoneBook : IContactsService
        {
            public static readonly Contact[] Basic = { new Contact { Id = "7", DisplayName = "Eva Berg" } };

            public static readonly Contact Full = new Contact
            {
                Id = "7", GivenName = "Eva", FamilyName = "Berg", PhoneNumbers = new[] { "0301234" }, EMailAddresses = new[] { "eva@service.test" }
            };

            public Contact[] GetBasicContacts() => Basic;

            public Contact FillContact(Contact contact) => Full;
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
                unity.RegisterInstance<IContactsService>(new PhoneBook());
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
        private static byte[] Picture(int width, int height)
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
        public async Task A_seal_check_is_added_with_a_photo_the_user_turns_and_saves()
        {
            using var phone = Start("NavigationRootPage/SealCheckListPage", out var app);
            var list = Shown<SealCheckListPageViewModel>(phone, app);
            var camera = app.Container.Resolve<ITakeImageService>();
            list.TakePhoto += () => camera.TakeImage().HandleTask(list.OnTakenPhoto, list.TakePhotoCanceled, list.TakePhotoException);
            var file = Path.Combine(phone.DataFolder, "photo.jpg");
            File.WriteAllBytes(file, Picture(40, 20));

            phone.Execute("picture " + file);
            phone.Ui.Invoke(() => list.AddCommand.Execute(null));
            var add = Shown<SealCheckAddPageViewModel>(phone, app);
            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "ic_rotate_right.png"));

            using (var turned = SKBitmap.Decode(add.SealCheck.ImageSource))
            {
                Assert.Equal((20, 40), (turned.Width, turned.Height));
            }

            Assert.True(((SealCheckAddPage)ShownPage(phone, app)).RotationWasExecuted);
            Assert.Contains("[SealCheckAddTitle]", phone.Screen());
            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "[Save]"));
            var stored = Assert.Single(await app.Container.Resolve<ISealCheckRepository>().GetAllSealChecksAsync());
            Assert.NotNull(stored.ImageFileName);
            Assert.Same(list, Shown<SealCheckListPageViewModel>(phone, app));
        }

        [Fact]
        public void Seal_checks_are_searched_sorted_selected_and_deleted()
        {
            using var phone = Start("NavigationRootPage/SealCheckListPage", out var app);
            var list = Shown<SealCheckListPageViewModel>(phone, app);
            var raised = new List<object>();
            list.SearchSealCheck += raised.Add;
            list.ChangeSortColumn += column => raised.Add(column);
            list.DeleteSealChecks += deleted => raised.Add(deleted.Single().Location);
            var domain = app.Container.Resolve<ISealCheckDomain>();
            var sealChecks = new[] { new SealCheck { Id = 1, Location = "Lab", DeviceDesignation = "MELAseal 100+" }, new SealCheck { Id = 2, Location = "Office" } };
            phone.Ui.Invoke(() =>
            {
                list.OnInitialized(domain.GetSortColumns(), domain.GetSortDirections(), new FilterSettings());
                list.OnLoadedSealChecks(sealChecks);
                list.OnLoadedFilteredSealChecks(sealChecks);
            });

            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "ToolbarSearch"));
            phone.Execute("type " + PagesTests.Number(phone.Screen(), "search:") + " lab");
            phone.Execute("pick " + PagesTests.Number(phone.Screen(), "[TitleSortBy]") + " [Location]");
            phone.Ui.Invoke(() => list.LongPressCommand.Execute(list.SelectableSealChecks[1]));
            Assert.True(list.ShowSealCheckActions);
            phone.Ui.Invoke(() => list.DeleteCommand.Execute(null));
            var screen = phone.Execute("answer ok");

            Assert.Contains("MELAseal 100+", screen);
            Assert.Equal(new object[] { "lab", SealCheckSortColumn.Location, "Office" }, raised);
        }

        [Fact]
        public void A_scanned_error_code_shows_why_it_failed_or_opens_the_solution_in_place_of_the_scanner()
        {
            using var phone = Start("NavigationRootPage/TroubleshootingPage?scan=true", out var app);
            var scan = Shown<ScanIssuePageViewModel>(phone, app);
            var scanned = new List<string>();
            scan.ScanIssueCode += scanned.Add;

            phone.Execute("scan 201841-B0001;41");
            phone.Ui.Invoke(() => scan.OnFindIssueFailed(FindIssueError.ErrorNotUnique));
            Assert.Contains("[FindIssueError_ErrorNotUnique]", phone.Screen());
            phone.Ui.Invoke(() => scan.OnFoundIssue(Error("41", "41-B"), "201841-B0001"));
            Assert.Contains("[IssueSolutionPage_Title]", phone.Screen());
            var back = phone.Execute("back");

            Assert.Equal(new[] { "201841-B0001;41" }, scanned);
            Assert.Contains("[Troubleshooting_Title]", back);
        }

        [Fact]
        public void A_service_contact_is_picked_from_the_phone_book_shown_in_the_settings_and_reset()
        {
            using var phone = Start("NavigationRootPage/ListContactsPage", out var app);
            var contacts = Shown<IListContactsViewModel>(phone, app);
            var repository = app.Container.Resolve<ISettingsRepository>();

            phone.Ui.Invoke(() => contacts.OnLoadedContacts(new[] { new Group<Contact>(PhoneBook.Basic, "B") }));
            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "row: Eva Berg"));
            Assert.Contains("0301234", phone.Screen());
            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "[Save]"));
            var settings = Shown<SettingsPageViewModel>(phone, app);
            phone.Ui.Invoke(() => settings.OnLoadedSettings(repository.LoadSettings()));
            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "[Settings_ContactService] | Eva Berg"));
            var display = Shown<IResetServiceContactViewModel>(phone, app);
            var resets = 0;
            display.ResetServiceContact += () => resets++;
            Assert.Contains("eva@service.test", phone.Screen());
            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "ResetToolbarItem"));
            phone.Execute("answer ok");
            phone.Ui.Invoke(display.OnServiceContactWasReset);

            Assert.Equal(1, resets);
            Assert.Contains("[Settings_Title]", phone.Screen());
            Assert.Equal("0301234", repository.LoadSettings().ServiceContact.PhoneNumbers.Single());
        }

        [Fact]
        public void The_contact_page_calls_or_writes_to_the_service_contact_on_the_channel_picked()
        {
            using var phone = Start("NavigationRootPage/ContactPage", out var app);
            var contact = Shown<ContactPageViewModel>(phone, app);
            var picked = new List<string>();
            contact.ContactService += () => picked.Add("asked");
            contact.CallPhoneNumber += picked.Add;
            contact.ComposeEMail += picked.Add;

            phone.Ui.Invoke(() => contact.OnInitializeWithContact(PhoneBook.Full));
            phone.Execute("tap " + PagesTests.Number(phone.Screen(), "[ContactServiceWithName]"));
            phone.Ui.Invoke(() => contact.PromptContactChannel(new[]
            {
                new ContactChannel { Type = ContactChannel.ContactType.Phone, Value = "0301234" },
                new ContactChannel { Type = ContactChannel.ContactType.EMail, Value = "eva@service.test" }
            }));
            Assert.Contains("(1) 0301234  (2) eva@service.test", phone.Screen());
            phone.Execute("answer eva@service.test");

            Assert.Equal(new[] { "asked", "eva@service.test" }, picked);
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
