// Stand-in for ZXing.Net.Mobile.Forms: the scanner view; its "camera" is the phone host, which delivers the scanned texts.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false, propertyChanged: OnIsScanningChanged);

        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        /// <summary>Phone host hook: the resolutions the camera offers when scanning starts; none until set.</summary>
        public static List<CameraResolution> CameraResolutions { get; } = new List<CameraResolution>();

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        /// <summary>Phone host hook: the camera read a QR code with this text; false if the view is not scanning.</summary>
        public bool DeliverScan(string text)
        {
            if (!IsScanning) return false;
            OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
            return true;
        }

        /// <summary>The camera starts after the page that turned scanning on has been built, as on a phone.</summary>
        private static void OnIsScanningChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingScannerView)bindable;
            if (!(bool)newValue) return;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (view.IsScanning && CameraResolutions.Count > 0) view.Options.CameraResolutionSelector?.Invoke(CameraResolutions.ToList());
            });
        }
    }
}
