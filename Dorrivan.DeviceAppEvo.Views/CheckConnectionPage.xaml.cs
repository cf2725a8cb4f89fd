/*
 * Page base that hosts whatever is assigned to InnerContent inside the AbsoluteLayout built by
 * InitializeComponent, stretched to fill it. Because InnerContent is the ContentProperty, a
 * derived page's XAML child element becomes InnerContent. Each change of that property goes
 * through OnInnerContentChanged, which swaps the old view out and the new one in.
 * ConnectionAvailable and ConnectionWarningText are plain bindable values for the XAML to bind to.
 */
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty(nameof(InnerContent))]
    public partial class CheckNetworkConnectionPageBase : ContentPageBase
    {
        /// <summary>
        /// Defaults to true, so the page reports a connection until a binding says otherwise.
        /// </summary>
        public static readonly BindableProperty ConnectionAvailableProperty =
            BindableProperty.Create(nameof(ConnectionAvailable), typeof(bool), typeof(CheckNetworkConnectionPageBase), true,
                BindingMode.OneWay);

        public static readonly BindableProperty InnerContentProperty =
            BindableProperty.Create(nameof(InnerContent), typeof(View), typeof(CheckNetworkConnectionPageBase), propertyChanged: OnInnerContentChanged);

        public static readonly BindableProperty ConnectionWarningTextProperty =
            BindableProperty.Create(nameof(ConnectionWarningText), typeof(string), typeof(CheckNetworkConnectionPageBase));
        
        public CheckNetworkConnectionPageBase(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
        {
            InitializeComponent();
        }

        public bool ConnectionAvailable
        {
            get => (bool) GetValue(ConnectionAvailableProperty);
            set => SetValue(ConnectionAvailableProperty, value);
        }

        public string ConnectionWarningText
        {
            get => (string) GetValue(ConnectionWarningTextProperty);
            set => SetValue(ConnectionWarningTextProperty, value);
        }

        public View InnerContent
        {
            get => (View) GetValue(InnerContentProperty);
            set => SetValue(InnerContentProperty, value);
        }

        #region Methods

        /// <summary>
        /// Acts only when the new value is a View, so a null new value leaves the layout unchanged.
        /// The old view is removed before the new one is added, so at most one inner view stays in
        /// the layout.
        /// </summary>
        private static void OnInnerContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is CheckNetworkConnectionPageBase page)
            {
                if (newValue is View newInnerContent)
                {
                    var oldView = oldValue as View;
                    page.RemoveInnerView(oldView);
                    page.AddInnerView(newInnerContent);
                }
            }
        }

        private void AddInnerView(View newView)
        {
            // Inserting at index 0 makes the inner view the first child, so children declared in
            // the XAML are drawn on top of it.
            AbsoluteLayout.Children.Insert(0, newView);
            AbsoluteLayout.SetLayoutFlags(newView, AbsoluteLayoutFlags.All);
            // With AbsoluteLayoutFlags.All the rectangle is proportional: (0, 0, 1, 1) places the
            // view at the top-left and sizes it to the full width and height of the layout.
            AbsoluteLayout.SetLayoutBounds(newView, new Rectangle(0, 0, 1, 1));
        }

        private void RemoveInnerView(View view)
        {
            if (view == null)
            {
                return;
            }
            AbsoluteLayout.Children.Remove(view);
        }

        #endregion
    }
}
