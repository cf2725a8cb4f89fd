using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.BarColor
{
    /// <summary>
    /// Values are bit flags, so states combine, e.g. SelectionActive | Share = 5. The other names
    /// are the ones the pages and the colour provider use for the same bits.
    /// </summary>
    [Flags]
    public enum BarState
    {
        None = 0,
        SelectionActive = 1,
        Dimmed = 2,
        Share = 4,
        Readonly = 8,
        Default = None,
        Selected = SelectionActive,
        NonDorrivanColored = SelectionActive,
        Disabled = Dimmed,
        Busy = Dimmed,
        ActivityVisible = Dimmed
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

namespace Dorrivan.DeviceAppEvo.Views.BarColor
{
    /// <summary>
    /// Colours the bar of the navigation page it was given with the colour provider's colours.
    /// </summary>
    public class BarStateService : IBarStateService
    {
        private readonly IColorProvider _colorProvider;
        private NavigationPage _navigationPage;

        public BarStateService(IColorProvider colorProvider)
        {
            _colorProvider = colorProvider;
        }

        public event Action<Color> BarColorUpdated;

        public void SetBarColor(BarState barState)
        {
            var barColor = _colorProvider.GetBarColor(barState);

            if (_navigationPage != null)
            {
                _navigationPage.BarBackgroundColor = barColor;
                _navigationPage.BarTextColor = _colorProvider.GetBarTextColor(barState);
            }

            BarColorUpdated?.Invoke(barColor);
        }

        public void SetNavigationPage(NavigationPage navigationPage)
        {
            _navigationPage = navigationPage;
        }
    }
}
