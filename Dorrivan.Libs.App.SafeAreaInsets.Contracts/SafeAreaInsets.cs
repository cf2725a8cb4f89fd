/*
 * Holds one phone type's safe-area insets for portrait and landscape, plus a shared all-zero Empty
 * value.
 */
using Xamarin.Forms;

namespace Dorrivan.Libs.App.SafeAreaInsets.Contracts
{
    public class SafeAreaInsets
    {
        public string PhoneType { get; set; }
        public Thickness LandscapeSafeAreaInsets { get; set; }
        public Thickness PortraitSafeAreaInsets { get; set; }

        /// <summary>
        /// Created once and shared; its properties stay settable, so any assignment to them is seen
        /// by every user of Empty.
        /// </summary>
        public static SafeAreaInsets Empty { get; } = new SafeAreaInsets()
        {
            PhoneType = string.Empty,
            LandscapeSafeAreaInsets = new Thickness(0),
            PortraitSafeAreaInsets = new Thickness(0)
        };
    }
}
