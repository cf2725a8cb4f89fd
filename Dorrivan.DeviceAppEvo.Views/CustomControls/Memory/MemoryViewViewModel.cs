/*
 * Keeps one MemoryInfo snapshot and exposes it as text and traffic-light colours. The constructor
 * takes one reading, then subscribes to the timer and starts it. Each tick queues a refresh on the
 * main thread, which replaces the snapshot and tells all bindings to read again.
 */
using System;
using Dorrivan.Libs.App.Logging.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls.Memory
{
    /// <summary>
    /// Shows the memory figures of IMemoryService, read again on every timer tick and on Refresh.
    /// Usage up to 60 % is green, up to 85 % orange, above that red.
    /// </summary>
    public class MemoryViewViewModel : BindableBase
    {
        private readonly IMemoryService _memoryService;
        /// <summary>
        /// While GetInfo returns null, every text property yields null and every colour yields
        /// Color.Default.
        /// </summary>
        private MemoryInfo _info;

        public MemoryViewViewModel(ITimer timer, IMemoryService memoryService)
        {
            _memoryService = memoryService;
            RefreshCommand = new Command(Refresh);
            Refresh();
            // Elapsed may be raised off the UI thread. BeginInvokeOnMainThread queues the refresh,
            // so PropertyChanged reaches the bindings on the main thread.
            timer.Elapsed += (sender, e) => Device.BeginInvokeOnMainThread(Refresh);
            timer.Start();
        }

        public Command RefreshCommand { get; }

        public string UsedMemoryText => _info?.UsedMemory.ToString();
        public string FreeMemoryText => _info?.FreeMemory.ToString();
        public string TotalMemoryText => _info?.TotalMemory.ToString();
        public string MaxMemoryText => _info?.MaxMemory.ToString();
        public string HeapUsageText => _info?.UsageTotal.ToString("P0");
        public string TotalUsageText => _info?.UsageMax.ToString("P0");

        public Color UsedMemoryColor => UsageColor(_info?.UsageTotal);
        public Color FreeMemoryColor => UsageColor(_info?.UsageTotal);
        public Color TotalMemoryColor => UsageColor(_info?.UsageMax);
        public Color MaxMemoryColor => UsageColor(_info?.UsageMax);
        public Color HeapUsageColor => UsageColor(_info?.UsageTotal);
        public Color TotalUsageColor => UsageColor(_info?.UsageMax);

        private static Color UsageColor(double? usage)
        {
            // For example, 0.6 gives green, 0.7 orange and 0.9 red. Both bounds are inclusive, so
            // exactly 0.85 is still orange.
            return usage == null ? Color.Default : usage <= 0.6 ? Color.Green : usage <= 0.85 ? Color.Orange : Color.Red;
        }

        private void Refresh()
        {
            _info = _memoryService.GetInfo();
            // An empty name tells the bindings that every property changed.
            RaisePropertyChanged(string.Empty);
        }
    }
}
