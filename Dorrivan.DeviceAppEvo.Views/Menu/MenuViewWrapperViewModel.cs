using System.Collections.Generic;
using System.Linq;
using Dorrivan.DeviceAppEvo.AppSupport.Contracts;
using Dorrivan.Libs.App.Core;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Menu
{
    /// <summary>
    /// The side menu: its entries grouped under their headers, and a hint while the demo mode is
    /// on. Opening an entry starts a new navigation stack with that page.
    /// </summary>
    public class MenuViewWrapperViewModel
    {
        public MenuViewWrapperViewModel(INavigationService navigationService, IMenuLoader menuLoader, IDemoMode demoMode)
        {
            MenuItems = menuLoader.MenuItems.GroupBy(item => item.Group).Select(group => new Group<MenuItem>(group, group.Key)).ToList();
            DemoModeIsEnabled = demoMode.WasEnabledAtStart;
            OpenPageCommand = new Command<string>(page => navigationService.NavigateAsync($"/MenuViewWrapper/NavigationRootPage/{page}"));
        }

        public IReadOnlyList<Group<MenuItem>> MenuItems { get; }

        public bool DemoModeIsEnabled { get; }

        public Command OpenPageCommand { get; }
    }
}
