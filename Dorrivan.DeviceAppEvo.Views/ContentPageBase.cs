/*
 * Base page that hands itself to the safe-area insets service on construction and exposes inset
 * thickness values as one-way bindable properties. Its appearance overrides forward page lifecycle
 * to the bound view model. When the page appears, the view model is reported to an IApplication
 * host and refreshed if it supports resume updates. When it disappears, a navigation-aware binding
 * context is told it was navigated away from.
 */
using System.Diagnostics;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views
{
    public class ContentPageBase : ContentPage, IContentInsetsView
    {
        #region BindableProperty Definition

        public static readonly BindableProperty ContentInsetsProperty = BindableProperty.Create(
            nameof(ContentInsets), typeof(Thickness), typeof(ContentPageBase), new Thickness(),
            BindingMode.OneWay);

        public static readonly BindableProperty BasePaddingProperty = BindableProperty.Create(
            nameof(BasePadding), typeof(Thickness), typeof(ContentPageBase), new Thickness(),
            BindingMode.OneWay);

        public static readonly BindableProperty SafeAreaInsetsProperty = BindableProperty.Create(
            nameof(SafeAreaInsets), typeof(Thickness), typeof(ContentPageBase), new Thickness(),
            BindingMode.OneWay);

        public static readonly BindableProperty DisableMasterDetailPageGesturesProperty =
            BindableProperty.Create(nameof(DisableMasterDetailPageGestures), typeof(bool),
                typeof(ContentPageBase), false, BindingMode.OneWay);

        #endregion

        #region Constructors

        public ContentPageBase(ISafeAreaInsetsService safeAreaInsetsService)
        {
            // The service is dereferenced without a null check, so passing null throws here.
            // Attaching happens before any derived constructor runs.
            safeAreaInsetsService.AttachSafeAreaInsetsToPage(this);
        }

        #endregion

        #region Properties

        public bool DisableMasterDetailPageGestures
        {
            get => (bool)GetValue(DisableMasterDetailPageGesturesProperty);
            set => SetValue(DisableMasterDetailPageGesturesProperty, value);
        }

        /// <summary>
        /// Legacy: Represent the return value of the old safe area insets control.
        /// </summary>
        public Thickness BasePadding
        {
            get => (Thickness)GetValue(BasePaddingProperty);
            set => SetValue(BasePaddingProperty, value);
        }

        /// <summary>
        /// Represents the "safe area" content space of the content page surface
        /// </summary>
        public Thickness ContentInsets
        {
            get => (Thickness)GetValue(ContentInsetsProperty);
            set => SetValue(ContentInsetsProperty, value);
        }

        /// <summary>
        /// The device "safe area" insets
        /// </summary>
        public Thickness SafeAreaInsets
        {
            get => (Thickness)GetValue(SafeAreaInsetsProperty);
            set => SetValue(SafeAreaInsetsProperty, value);
        }

        /// <summary>
        /// Reads the NavigationPage attached property set on this page.
        /// </summary>
        public bool HasNavigationBar => NavigationPage.GetHasNavigationBar(this);

        /// <summary>
        /// Null when the BindingContext is not an IViewModelBase, which makes both lifecycle
        /// overrides return early.
        /// </summary>
        public IViewModelBase ViewModel => BindingContext as IViewModelBase;
        #endregion

        #region Methods

        public void MessageHandler(object sender, string arg)
        {
        }

        /// <summary>
        /// The Conditional attribute removes calls to this method, and to Unsubscribe, from code
        /// compiled without the DEBUG symbol. The subscribed handler does nothing.
        /// </summary>
        [Conditional("DEBUG")]
        public void Subscribe()
        {
            MessagingCenter.Subscribe<object, string>(this, "Hello", MessageHandler);
        }

        [Conditional("DEBUG")]
        public void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<object, string>(this, "Hello");
        }

        #endregion

        #region Overrides

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel == null)
            {
                return;
            }

            // Raises the loaded event only when the running application implements IApplication
            // and the view model is the concrete ViewModelBase, not merely the interface.
            if (Application.Current is IApplication app)
            {
                if (ViewModel is ViewModelBase viewModel)
                {
                    app.RaiseLoadedViewModel(viewModel);
                }
            }


            // Runs on every appearance, including a return to a page that was already shown.
            if (ViewModel is IUpdateOnResume viewModelUpdatesOnResume)
            {
                viewModelUpdatesOnResume.Update();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The null check uses the IViewModelBase cast. A binding context that is
            // INavigatedAware but not an IViewModelBase is therefore not notified.
            if (ViewModel == null)
            {
                return;
            }

            if (BindingContext is INavigatedAware navAwareVm)
            {
                // Implementations receive null navigation parameters here and must handle that.
                navAwareVm.OnNavigatedFrom(null);
            }
        }

        #endregion
    }
}
