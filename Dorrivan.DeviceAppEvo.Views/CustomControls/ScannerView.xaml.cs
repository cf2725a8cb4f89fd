/*
 * Hosts a ZXing scanner view and keeps its requested width and height matched to the camera
 * resolution picked by CameraResolutionManager and to the current size and orientation. A resize
 * is triggered from three places: the scanner's camera resolution selector callback,
 * OnSizeAllocated, and an Rx subscription to the SizeChanged event of the ContentView element.
 * Scan results are passed on as text to the bound ScannedCommand on the main thread. Dispose ends
 * the size subscription and stops scanning.
 */
using System;
using System.Reactive.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dorrivan.DeviceAppEvo.Views.Assistant.AssistantScanQrCode;

using ZXing.Net.Mobile.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerView : ContentView, IDisposable
    {
        /// <summary>
        /// Picks the camera resolution and works out the scanner dimensions, shared by the
        /// resolution selector and every resize path.
        /// </summary>
        private readonly CameraResolutionManager _cameraResolutionManager = new CameraResolutionManager();
        private IDisposable _disposableScannerViewSizeChangeSubscription;

        public ScannerView()
        {
            InitializeComponent();

            // The resolution list goes to the manager along with UpdateScannerViewSize as a
            // callback, so resolution choice and sizing use the same manager state.
            ZXingScannerView.Options.CameraResolutionSelector += resolutions => _cameraResolutionManager.CameraResolutionSelector(resolutions, UpdateScannerViewSize);
            CreateSizeChangedObservable();
        }

        public static readonly BindableProperty IsLandscapeProperty =
          BindableProperty.Create(nameof(IsLandscape), typeof(bool), typeof(ScannerView), defaultBindingMode: BindingMode.OneWay);
        public bool IsLandscape
        {
            get => (bool)GetValue(IsLandscapeProperty);
            set => SetValue(IsLandscapeProperty, value);
        }

        public static readonly BindableProperty ScannedCommandProperty =
          BindableProperty.Create(nameof(ScannedCommand), typeof(Command), typeof(ScannerView), defaultBindingMode: BindingMode.OneWay);
        public Command ScannedCommand
        {
            get => (Command)GetValue(ScannedCommandProperty);
            set => SetValue(ScannedCommandProperty, value);
        }

        /// <summary>
        /// Defaults to true, so scanning is on as soon as the view exists unless a binding turns it
        /// off.
        /// </summary>
        public static readonly BindableProperty IsScanningProperty =
          BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ScannerView), defaultValue: true, defaultBindingMode: BindingMode.OneWay);

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        /// <summary>
        /// The subscription is always created in the constructor, so it is non-null here; disposing
        /// it detaches the SizeChanged handler.
        /// </summary>
        public void Dispose()
        {
            _disposableScannerViewSizeChangeSubscription.Dispose();
            IsScanning = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateScannerViewSize();
        }

        private void CreateSizeChangedObservable()
        {
            var scannerViewSizeChangedObservable =
              Observable
                .FromEventPattern(ev => ContentView.SizeChanged += ev, ev => ContentView.SizeChanged -= ev);
            _disposableScannerViewSizeChangeSubscription = scannerViewSizeChangedObservable.Subscribe(OnScannerViewSizeChanged);
        }

        private void OnScannerViewSizeChanged(object sender)
        {
            UpdateScannerViewSize();
        }

        private void UpdateScannerViewSize()
        {
            // Size is computed from the ContentView element's current size and IsLandscape; any
            // exception is swallowed, so the previous width and height requests stay in effect.
            try
            {
                (var width, var height) = _cameraResolutionManager.GetOptimalCameraSize(ContentView.Width, ContentView.Height, IsLandscape);
                ZXingScannerView.WidthRequest = width;
                ZXingScannerView.HeightRequest = height;
            }
            catch (Exception)
            {
                // Ignore issues here to prevent the app from crashing.
            }
        }

        private void ScannerView_OnScanResult(ZXing.Result result)
        {
            // Marshals to the UI thread before running the command, and nothing runs when no
            // command is bound.
            Device.BeginInvokeOnMainThread(() =>
            {
                ScannedCommand?.Execute(result.Text);
            });
        }
    }
}
