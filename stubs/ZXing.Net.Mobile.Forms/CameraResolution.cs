// Stand-in for ZXing.Net.Mobile (ZXing.Mobile): camera resolutions and the scanning options that choose one.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        /// <summary>Asked when the camera starts which of its resolutions to use.</summary>
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }
}
