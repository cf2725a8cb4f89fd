/*
 * Standby-status content view, compiled from XAML, that exposes three bindable Thickness
 * properties (content insets, base padding, safe-area insets) and reports through
 * IContentInsetsView that it has no navigation bar.
 */
using Xamarin.Forms.Xaml;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.DeviceStatusStandby
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceStatusStandbyView : ContentView, IContentInsetsView
    {
        /// <summary>
        /// Only loads the XAML; each property starts at a zero Thickness because no default value
        /// is passed to BindableProperty.Create.
        /// </summary>
        public DeviceStatusStandbyView()
        {InitializeComponent();
        }

        /// <summary>
        /// The registered name must match the ContentInsets property so XAML bindings and
        /// GetValue/SetValue share one entry.
        /// </summary>
        public static readonly BindableProperty ContentInsetsProperty =
            BindableProperty.Create("ContentInsets", typeof(Thickness), typeof(DeviceStatusStandbyView));

        public Thickness BasePadding
        {
            get { return (Thickness)GetValue(BasePaddingProperty); }
            set { SetValue(BasePaddingProperty, value); }
        }

        public static readonly BindableProperty BasePaddingProperty =
            BindableProperty.Create("BasePadding", typeof(Thickness), typeof(DeviceStatusStandbyView));

        public Thickness ContentInsets
        {
            get { return (Thickness)GetValue(ContentInsetsProperty); }
            set { SetValue(ContentInsetsProperty, value); }
        }
        
        public Thickness SafeAreaInsets
        {
            get => (Thickness)GetValue(SafeAreaInsetsProperty);
            set => SetValue(SafeAreaInsetsProperty, value);
        }

        public static readonly BindableProperty SafeAreaInsetsProperty = BindableProperty.Create("SafeAreaInsets", typeof(Thickness), typeof(DeviceStatusStandbyView));

        #region IContentInsetsView

        /// <summary>
        /// Always false, whatever the view's state.
        /// </summary>
        public bool HasNavigationBar => false;

        #endregion
    }
}
