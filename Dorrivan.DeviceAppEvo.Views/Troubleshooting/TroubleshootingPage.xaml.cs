/*
 * Code-behind for a page whose list, each time it gets a new non-null items source, scrolls to the
 * first IssueViewModel item if the source holds one.
 */
using System.Linq;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Troubleshooting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TroubleshootingPage : ContentPageBase
    {
        public TroubleshootingPage(ISafeAreaInsetsService safeAreaInsetsService)
            : base(safeAreaInsetsService)
        {
            InitializeComponent();
        }

        private void ListView_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ItemsSource" && ListView.ItemsSource != null)
            {
                // Items of other types are skipped, so a source without IssueViewModel items
                // leaves the scroll position as it was.
                if (ListView.ItemsSource.OfType<IssueViewModel>().Any())
                {
                    // The jump is not animated.
                    ListView.ScrollTo(ListView.ItemsSource.OfType<IssueViewModel>().First(), ScrollToPosition.Start, false);
                }
            }
        }
    }
}
