using System;
using System.Collections.Generic;
using System.IO;
using Acr.UserDialogs;
using DeviceAppEvo.Tests.Domain;
using DeviceAppEvo.Tests.Libs;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets;
using Dorrivan.Libs.App.SystemServices;
using Dorrivan.Libs.App.SystemServices.Contracts;
using PhoneHost;
using Prism;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Unity;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace DeviceAppEvo.Tests.Views
{
    /// <summary>Pages of 026 built from their XAML on the phone host, registered and autowired as the app does it.</summary>
    [Collection(PhoneState.Name)]
    public class PagesTests
    {
        /// <summary>Gives each bar state its own colour: the state's bits as red (bar) or green (text).</summary>
        private class StateColors : IColorProvider
        {
            public Color GetBarColor(BarState barState) => Color.FromRgb((int)barState, 0, 0);

            public Color GetBarTextColor(BarState barState) => Color.FromRgb(0, (int)barState, 0);
        }

        private class ViewsApp : PrismApplication
        {
            public ViewsApp(Phone phone, string start) : base(new HostInitializer(phone)) => NavigationService.NavigateAsync(start);

            public TestLocaleProvider Locale { get; } = new TestLocaleProvider("de");

            protected override void ConfigureViewModelLocator()
            {
                base.ConfigureViewModelLocator();
                ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver(viewType =>
                    Type.GetType($"{viewType.FullName}ViewModel, {viewType.Assembly.FullName}"));
            }

            protected override void RegisterTypes(IContainerRegistry containerRegistry)
            {
                containerRegistry.RegisterInstance<IStringLocalizer>(new KeyLocalizer());
                containerRegistry.RegisterInstance<IUpdateableLocaleProvider>(Locale);
                containerRegistry.RegisterInstance<IAvailableLocalesProvider>(new AvailableLocalesProvider(new XmlDocumentProvider(
                    "<Locales><Locale language='de' name='Deutsch' default='true'/><Locale language='en' name='English'/></Locales>")));
                containerRegistry.RegisterInstance(UserDialogs.Instance);
                containerRegistry.RegisterSingleton<IColorProvider, StateColors>();
                containerRegistry.RegisterInstance<IResourceXDocumentFactory>(new ResourceXDocumentFactory(typeof(SafeAreaInsetsModule).Assembly, ""));
                containerRegistry.RegisterInstance<IDisplayService>(new DisplayService());
                ((UnityContainerExtension)containerRegistry).Instance.RegisterInstance("CameraPermissionChecker", BasePermissionChecker.CreateCameraPermissionChecker());
            }

            protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
            {
                moduleCatalog.AddModule<SafeAreaInsetsModule>();
                moduleCatalog.AddModule<ViewsModule>();
            }

            protected override void OnInitialized()
            {
            }
        }

        private static Phone Start(string page, out ViewsApp app)
        {
            ViewsApp started = null;
            var phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, p => started = new ViewsApp(p, page));
            app = started;
            return phone;
        }

        [Fact]
        public void Bar_state_colours_the_bar_of_the_navigation_page_and_tells_the_pages()
        {
            using var phone = Start("NavigationRootPage/SelectLanguagePage", out var app);
            var reported = new List<Color>();
            var barState = app.Container.Resolve<IBarStateService>();
            barState.BarColorUpdated += reported.Add;

            phone.Ui.Invoke(() => barState.SetBarColor(BarState.NonDorrivanColored | BarState.Busy));

            // The selection and busy states are the colour provider's Selected (1) and Disabled (2) bits.
            var bar = (NavigationPage)app.MainPage;
            Assert.Equal(Color.FromRgb(3, 0, 0), bar.BarBackgroundColor);
            Assert.Equal(Color.FromRgb(0, 3, 0), bar.BarTextColor);
            Assert.Equal(new[] { Color.FromRgb(3, 0, 0) }, reported);
        }

        [Fact]
        public void Assistant_page_is_built_and_a_refused_camera_permission_is_explained()
        {
            using var phone = Start("AssistantRequestCameraPermissionPage", out _);
            phone.Execute("deny camera");

            var screen = phone.Execute("tap " + Number(phone.Screen(), "[AssistantRequestContactsPermissionPage_GrantPermission]"));

            Assert.Contains("[AssistantRequestCameraPermissionPage_Title]", screen);
            Assert.Contains("[DeniedCameraPermission]", screen);
        }

        /// <summary>The number the screen gives the line that holds the text.</summary>
        internal static string Number(string screen, string text)
        {
            foreach (var line in screen.Split('\n'))
            {
                if (line.Contains(text) && line.TrimStart().StartsWith("["))
                {
                    return line.TrimStart().Substring(1, line.TrimStart().IndexOf(']') - 1);
                }
            }

            throw new InvalidOperationException(text + " is not on the screen:\n" + screen);
        }
    }
}
