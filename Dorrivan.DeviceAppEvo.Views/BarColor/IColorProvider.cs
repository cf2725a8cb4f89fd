/*
 * Supplies the bar background and text colours that BarStateService applies for a BarState.
 */
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.BarColor
{
    public interface IColorProvider
    {
        Color GetBarColor(BarState barState);
        Color GetBarTextColor(BarState barState);
    }
}
