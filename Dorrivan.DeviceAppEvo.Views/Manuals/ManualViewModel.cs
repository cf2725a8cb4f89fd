using Dorrivan.Libs.App.Manuals.Contracts;
using Prism.Mvvm;

namespace Dorrivan.DeviceAppEvo.Views.Manuals
{
    /// <summary>
    /// A row of the manuals list: the manual, whether it is on the phone, and the progress of its
    /// download.
    /// </summary>
    public class ManualViewModel : BindableBase
    {
        private readonly string _downloadedText;
        private bool _isDownloaded;
        private bool _isDownloading;
        private double _progress;

        public ManualViewModel(Manual manual, string downloadedText)
        {
            Manual = manual;
            _downloadedText = downloadedText;
            _isDownloaded = manual.FileExists;
        }

        public Manual Manual { get; }

        public string FileName => Manual.FileName;

        /// <summary>
        /// The file size in MB, followed by the downloaded mark once the file is on the phone.
        /// </summary>
        public string Details => $"{Manual.FileSize / 1048576.0:0.0} MB" + (IsDownloaded ? $" · {_downloadedText}" : string.Empty);

        public bool IsDownloaded
        {
            get => _isDownloaded;
            set
            {
                SetProperty(ref _isDownloaded, value);
                RaisePropertyChanged(nameof(Details));
            }
        }

        public bool IsDownloading
        {
            get => _isDownloading;
            set => SetProperty(ref _isDownloading, value);
        }

        /// <summary>
        /// The fraction downloaded, from 0 to 1.
        /// </summary>
        public double Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }
    }
}
