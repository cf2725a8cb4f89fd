/*
 * Keeps a bindable list margin in step with the inherited safe-area content insets. Whenever
 * ContentInsets reports a change, its left, right and bottom values are copied into
 * ListViewMargin, whose own change notification lets bindings react.
 */
using Dorrivan.DeviceAppEvo.Views.MarkupExtensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.DeviceStatus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceStatusPage : CheckNetworkConnectionPageBase
    {
        private Thickness _listViewMargin;
        
        public DeviceStatusPage(ISafeAreaInsetsService safeAreaInsetsService)
            : base(safeAreaInsetsService)
        {
            this.InitializeComponent();
        }

        public Thickness ListViewMargin
        {
            get { return _listViewMargin; }
            set
            {
                // Equal values return early, so no redundant change notification is raised.
                if (_listViewMargin == value)
                {
                    return;
                }

                _listViewMargin = value;
                OnPropertyChanged();
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(this.ContentInsets))
            {
                // The top inset is dropped. For example, insets (10, 44, 10, 34) give the margin
                // (10, 0, 10, 34).
                this.ListViewMargin = new Thickness(
                    this.ContentInsets.Left,
                    0,
                    this.ContentInsets.Right,
                    this.ContentInsets.Bottom);
            }
        }
    }
}
