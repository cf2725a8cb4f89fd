using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.BarColor
{
    /// <summary>
    /// Values are bit flags, so states combine, e.g. SelectionActive | Share = 5.
    /// </summary>
    [Flags]
    public enum BarState
    {
        None = 0,
        SelectionActive = 1,
        Dimmed = 2,
        Share = 4
    }

    /// <summary>
    /// SetBarColor maps the state to a colour and raises BarColorUpdated.
    /// </summary>
    public interface IBarStateService
    {
        event Action<Color> BarColorUpdated;
        void SetBarColor(BarState barState);
        /// <summary>
        /// Sets the navigation page whose bar is coloured.
        /// </summary>
        void SetNavigationPage(NavigationPage navigationPage);
    }
}
