/*
 * Reports whether the main display is in landscape; every other orientation value, including
 * unknown, counts as not landscape.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Essentials;

namespace Dorrivan.Libs.App.SystemServices
{
    public class DisplayService : IDisplayService
    {
        public DisplayService()
        {
        }

        public bool IsLandscape()
        {
            return DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape;
        }
    }
}
