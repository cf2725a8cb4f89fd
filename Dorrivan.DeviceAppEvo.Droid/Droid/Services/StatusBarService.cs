/*
 * Sets the status bar color of the main activity's window from a Xamarin.Forms color, and does
 * nothing on Android versions before Lollipop. The activity is captured once in the constructor,
 * so the service keeps targeting that instance.
 */
using Android.OS;
using Dorrivan.DeviceAppEvo.SystemServices.Contracts;
using Xamarin.Forms;
using static Android.OS.Build.VERSION;

namespace Dorrivan.DeviceAppEvo.Droid.Services
{
    public class StatusBarService : IStatusBarService
    {
        private readonly MainActivity _context;

        public StatusBarService()
        {
            _context = MainActivity.Instance;
        }

        public void ChangeColor(Color color)
        {
            if (!IsCompatibleAndroidVersion())
            {
                return;
            }

            var androidColor = ToAndroidGraphicsColor(color);

            _context.Window.SetStatusBarColor(androidColor);
        }

        private bool IsCompatibleAndroidVersion()
        {
            return (int)SdkInt >= (int)BuildVersionCodes.Lollipop;
        }

        /// <summary>
        /// Forms channels are doubles from 0 to 1; each is scaled to 0 to 255 and truncated, so 0.5
        /// gives 127, not 128.
        /// </summary>
        private Android.Graphics.Color ToAndroidGraphicsColor(Color color)
        {
            return Android.Graphics.Color.Argb(
                (int)(255 * color.A),
                (int)(255 * color.R),
                (int)(255 * color.G),
                (int)(255 * color.B)
            );
        }
    }
}
