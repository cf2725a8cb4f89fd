/*
 * Hosts the app's navigation stack and takes over the hardware back button, so the platform never
 * handles a back press itself. A press goes first to the current page's view model. If it is not
 * handled there, the page checks whether going back would leave the app, and otherwise performs a
 * one-page back navigation. When leaving would close the app, the devices page asks the user to
 * confirm, while any other single or locked page is replaced by a fresh navigation to the devices
 * page.
 */
using System;
using System.Linq;
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Dorrivan.DeviceAppEvo.Views.Devices;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.UserInterface.Contracts;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IApplicationCloser = Dorrivan.Libs.App.SystemServices.Contracts.IApplicationCloser;

namespace Dorrivan.DeviceAppEvo.Views.NavigationRoot
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationRootPage : NavigationPage
    {
        /// <summary>
        /// Backing store for DefaultBarTextColor, so the value can be set from XAML or bound; when
        /// unset it is default(Color).
        /// </summary>
        public static readonly BindableProperty DefaultBarTextColorProperty = BindableProperty.Create(
            nameof(DefaultBarTextColor),
            typeof(Color),
            typeof(NavigationRootPage),
            default(Color));

        private readonly IApplicationCloser _applicationCloser;
        private readonly INavigationService _navigationService;
        private readonly IStringLocalizer _stringLocalizer;

        public NavigationRootPage(
            IApplicationCloser applicationCloser,
            IStringLocalizer stringLocalizer,
            INavigationService navigationService,
            IBarStateService barStateService)
        {
            _applicationCloser = applicationCloser;
            _stringLocalizer = stringLocalizer;
            _navigationService = navigationService;

            // The XAML is loaded before the page is handed to the bar state service, so the
            // service receives a fully built page.
            InitializeComponent();

            barStateService.SetNavigationPage(this);
        }

        public Color DefaultBarTextColor
        {
            get => (Color) GetValue(DefaultBarTextColorProperty);
            set => SetValue(DefaultBarTextColorProperty, value);
        }

        protected override bool OnBackButtonPressed()
        {
            // The view model gets the first chance, and the press is consumed here only when it
            // reports that it can handle it.
            if (CurrentPage?.BindingContext is IBackButtonHandler backButtonHandler)
                if (backButtonHandler.CanHandleBackButton)
                {
                    //the current page is capable of handling back button by itself, we do not need to do anything else.
                    backButtonHandler.HandleBackButton();
                    return true;
                }

            if (CheckWhetherBackButtonWouldCloseApp())
            {
                OnBackButtonWouldCloseApp();
                return true;
            }

            OnBackButtonPerformsNavigation();

            // Every path returns true, so the platform's own back handling, such as popping or
            // closing the activity, never runs.
            return true;
        }

        private bool CheckWhetherBackButtonWouldCloseApp()
        {
            var isCurrentPageNotCapableOfNavigatingBack = CurrentPage?.BindingContext is IBackButtonNavigationControl backButtonNavigationControl &&
                                                          backButtonNavigationControl.CanNavigateBack == false;

            // Popping would leave the app when only one page is on the stack or when the view
            // model refuses back navigation.
            return Navigation.NavigationStack.Count == 1 || isCurrentPageNotCapableOfNavigatingBack;
        }

        private void OnBackButtonWouldCloseApp()
        {
            // For example, a stack holding one page that is not DevicesPage, with a view model
            // that allows going back, is not the root, so back resets to DevicesPage instead of
            // prompting.
            if (CheckWhetherOnRootPage())
                PromptUserToCloseApp(() => CloseApp());
            else
                NavigateToMainPage();
        }

        private bool CheckWhetherOnRootPage()
        {
            var isOnDevicesPage = Navigation.NavigationStack.Last() is DevicesPage;
            var isCurrentPageNotCapableOfNavigatingBack = CurrentPage?.BindingContext is IBackButtonNavigationControl backButtonNavigationControl &&
                                                          backButtonNavigationControl.CanNavigateBack == false;

            return isOnDevicesPage || isCurrentPageNotCapableOfNavigatingBack;
        }

        private void OnBackButtonPerformsNavigation()
        {
            // A view model that itself implements INavigationService navigates back through it;
            // otherwise the page is popped directly.
            if (CurrentPage?.BindingContext is INavigationService navigationService)
                GoBackViaNavigationService(navigationService);
            else
                GoBackViaNavigationPage();
        }

        private void GoBackViaNavigationService(INavigationService navigationService)
        {
            //the current view model is using the navigation service, therefore we invoke GoBackAsync() on it.
            navigationService.GoBackAsync();
        }

        private void GoBackViaNavigationPage()
        {
            // Popping directly bypasses Prism's navigation, so the leaving view model is notified
            // by hand, with null parameters.
            if (CurrentPage?.BindingContext is INavigationAware navigationAwareViewModel)
                navigationAwareViewModel.OnNavigatedFrom(null);

            Navigation.PopAsync();
        }

        private void CloseApp()
        {
            _applicationCloser.Close();
        }

        private void NavigateToMainPage()
        {
            // The absolute URI, starting with a slash, rebuilds the whole stack rather than
            // pushing onto it.
            _navigationService.NavigateAsync("/MenuViewWrapper/NavigationRootPage/DevicesPage");
        }

        private void PromptUserToCloseApp(Action onClose)
        {
            // The alert is shown on the UI thread, and the close action runs only if the user
            // picks the localized Yes button.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var confirmCloseApp = await DisplayAlert(string.Empty, _stringLocalizer.GetString("ConfirmCloseApp"),
                    _stringLocalizer.GetString("Yes"), _stringLocalizer.GetString("No"));

                if (confirmCloseApp) onClose.Invoke();
            });
        }
    }
}
