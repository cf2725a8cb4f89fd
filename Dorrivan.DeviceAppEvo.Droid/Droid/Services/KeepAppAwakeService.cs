/*
 * Keeps the screen on while the main activity's window carries the keep-screen-on flag, which
 * KeepAppAwake sets and StopKeepingAppAwake clears.
 */
using Android.App;
using Android.Views;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo.Droid.Services
{
    internal class KeepAppAwakeService : IKeepAppAwakeService
    {
        public void KeepAppAwake() => MainActivity.Instance.Window.AddFlags(WindowManagerFlags.KeepScreenOn);

        public void StopKeepingAppAwake() => MainActivity.Instance.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
    }
}
