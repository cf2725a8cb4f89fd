/*
 * Declares a page, compiled from XAML, that hands its safe-area insets service to the base page
 * and then builds its markup.
 */
using Dorrivan.DeviceAppEvo.MVVM;

using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

using Xamarin.Forms;
using Unity;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Settings.ListContacts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListContactsPage : ContentPageBase
    {
        public ListContactsPage(ISafeAreaInsetsService safeAreaInsetsService) 
            : base(safeAreaInsetsService)
        {
            // Builds the page's markup after the base constructor has run.
            InitializeComponent();
        }
    }
}
