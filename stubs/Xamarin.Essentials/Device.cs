// Stand-in for Xamarin.Essentials: the phone's model and display, as the phone host sets them.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>Phone host hook: the phone's model; this machine's name until set.</summary>
        public static string Model { get; set; } = Environment.MachineName;
    }

    public static class DeviceDisplay
    {
        /// <summary>Phone host hook: the main display; portrait until set.</summary>
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(DisplayOrientation.Portrait);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(DisplayOrientation orientation)
        {
            Orientation = orientation;
        }

        public DisplayOrientation Orientation { get; }
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }
}
