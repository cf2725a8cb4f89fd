/*
 * Returns landscape or portrait insets for one device record, checking the display orientation
 * anew on each call.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms;

namespace Dorrivan.Libs.App.SafeAreaInsets
{
    internal class SafeAreaInsetsProvider
    {
        private readonly Contracts.SafeAreaInsets _insets;
        private readonly IDisplayService _displayService;

        public SafeAreaInsetsProvider(Contracts.SafeAreaInsets insets, IDisplayService displayService)
        {
            _insets = insets;
            _displayService = displayService;
        }

        public Thickness GetSafeAreaInsets()
        {
            // Nothing is cached, so the same provider answers correctly after a rotation.
            if (_displayService.IsLandscape()) return _insets.LandscapeSafeAreaInsets;
            return _insets.PortraitSafeAreaInsets;
        }
    }
}
