/*
 * Holds the manuals page's state and leaves the actual work to the subscribers of its events.
 * Navigating to the page raises LoadManuals. RefreshCommand sets IsUpdating and raises
 * UpdateManuals, and SetManuals delivers the list and clears IsUpdating again. Row commands raise
 * the download, open and delete events with the row's manual. Progress, completion, deletion and
 * errors come back through the public methods, which find rows by file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Manuals.Contracts;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Manuals
{
    /// <summary>
    /// The manuals list, grouped by device type. Loading, updating the list, downloading, opening
    /// and deleting a manual are raised as events; the results come back through the public
    /// methods.
    /// </summary>
    public class ManualsPageViewModel : ViewModelBase, ICheckInternetViewmodel
    {
        /// <summary>
        /// Starts as an empty array so Update and the error handler can enumerate it before any
        /// list has arrived.
        /// </summary>
        private Group<ManualViewModel>[] _manuals = new Group<ManualViewModel>[0];
        private DateTime _fileDate;
        private bool _isUpdating;
        private bool _isConnected = true;

        public ManualsPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer, IUserDialogs userDialogs)
            : base(navigationService, stringLocalizer, userDialogs)
        {
            // Every navigation to this page asks for the list again; with no subscriber, nothing
            // is loaded.
            NavigatingTo += parameters => LoadManuals?.Invoke();
        }

        public event Action LoadManuals;
        public event Action UpdateManuals;
        public event Action<Manual> DownloadManual;
        public event Action<Manual> OpenManual;
        public event Action<Manual> DeleteManual;

        public Group<ManualViewModel>[] Manuals
        {
            get => _manuals;
            private set => SetProperty(ref _manuals, value);
        }

        public DateTime FileDate
        {
            get => _fileDate;
            set
            {
                SetProperty(ref _fileDate, value);
                // FileDateText is computed from FileDate, so it has to be announced whenever
                // FileDate changes.
                RaisePropertyChanged(nameof(FileDateText));
            }
        }

        /// <summary>
        /// The date of the downloaded list; "Never" while only the shipped list exists.
        /// </summary>
        public string FileDateText => this["Updated"] + ": " + (FileDate == default(DateTime) ? this["Never"] : $"{FileDate:dd.MM.yyyy HH:mm}");

        public bool IsUpdating
        {
            get => _isUpdating;
            set => SetProperty(ref _isUpdating, value);
        }

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        public Command RefreshCommand { get; private set; }

        public Command OpenCommand { get; private set; }

        public Command DownloadCommand { get; private set; }

        public Command DeleteCommand { get; private set; }

        /// <summary>
        /// The manuals may be a lazy sequence that checks each file while it is enumerated, so it
        /// is read once.
        /// </summary>
        public void SetManuals(IEnumerable<Manual> manuals)
        {
            // One row model is built per manual, each with the localized "Downloaded" text. Rows
            // are grouped by device type name, in the order the types first appear: manuals of
            // types A, B, A give two groups, with A holding two rows.
            Manuals = manuals.Select(manual => new ManualViewModel(manual, this["Downloaded"]))
                .GroupBy(row => row.Manual.DeviceTypeName)
                .Select(group => new Group<ManualViewModel>(group, group.Key))
                .ToArray();
            // Ends the refresh state set by RefreshCommand, whatever started this load.
            IsUpdating = false;
        }

        public void UpdateProgress(Manual manual, double fraction)
        {
            Update(manual, row =>
            {
                // Each progress report also marks the row as downloading, so the first report
                // already switches the row to that state.
                row.IsDownloading = true;
                row.Progress = fraction;
            });
        }

        public void OnDownloadedManual(Manual manual)
        {
            Update(manual, row =>
            {
                row.IsDownloading = false;
                row.IsDownloaded = true;
            });
        }

        public void OnDeletedManual(Manual manual)
        {
            // Only the downloaded mark is cleared; Progress keeps its last value.
            Update(manual, row => row.IsDownloaded = false);
        }

        /// <summary>
        /// The error names no manual, so every download shown as running ends.
        /// </summary>
        public void OnManualDownloadError(ManualDownloadError error)
        {
            // A pending refresh also ends here, along with every running download.
            IsUpdating = false;
            foreach (var row in Manuals.SelectMany(group => group))
            {
                row.IsDownloading = false;
            }

            // The message key is the enum type name, an underscore and the error value; for
            // example, a value X gives "ManualDownloadError_X".
            UserDialogs.Alert(this[$"{nameof(ManualDownloadError)}_{error}"]);
        }

        public Task<bool> RequestDownloadOnMobileNetworkMessage(Manual manual)
        {
            // Resolves to true when the user picks Yes and false on No; acting on the answer is
            // left to the caller.
            return UserDialogs.ConfirmAsync(new ConfirmConfig
            {
                Title = this["MobileDownload"],
                Message = this["DisclaimerManualViaMobileNetwork"],
                OkText = this["Yes"],
                CancelText = this["No"]
            });
        }

        public void ShowNoInternetConnectionMessage()
        {
            UserDialogs.Alert(this["NoInternetConnection"]);
        }

        public void ShowLoading()
        {
            UserDialogs.ShowLoading(this["Loading"]);
        }

        public void HideLoading()
        {
            UserDialogs.HideLoading();
        }

        protected override void InitializeCommands()
        {
            // IsUpdating is set before the event is raised; SetManuals or a download error clears
            // it again.
            RefreshCommand = new Command(() =>
            {
                IsUpdating = true;
                UpdateManuals?.Invoke();
            });
            // The command parameter must be a ManualViewModel row; the event receives that row's
            // Manual.
            OpenCommand = new Command<ManualViewModel>(row => OpenManual?.Invoke(row.Manual));
            DownloadCommand = new Command<ManualViewModel>(row => DownloadManual?.Invoke(row.Manual));
            DeleteCommand = new Command<ManualViewModel>(row => DeleteManual?.Invoke(row.Manual));
        }

        private void Update(Manual manual, Action<ManualViewModel> update)
        {
            // Rows are matched by file name, not by reference, so a Manual object from the service
            // still finds its row after the list is rebuilt. Every row with that file name is
            // updated.
            foreach (var row in Manuals.SelectMany(group => group).Where(row => row.FileName == manual.FileName))
            {
                update(row);
            }
        }
    }
}
