/*
 * Starts the phone host with the app's own startup code in a fresh temporary folder, then checks
 * what the App's integrations answer through one recording view model. Every call into the view
 * model or the Unity container runs on the phone's UI thread through _phone.Ui.Invoke. Answers
 * reach the test through a blocking queue, so a test can wait for answers raised later on another
 * thread. The PhoneState collection keeps these tests from running in parallel with other phone
 * tests, and Dispose stops the phone after each test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Core;
using PhoneHost;
using Prism.Navigation;
using Prism.Unity;
using Unity;
using Xunit;
using FileInfo = Dorrivan.Libs.App.Backup.Contracts.FileInfo;

namespace DeviceAppEvo.Tests.App
{
    /// <summary>The app as the phone host starts it (Program.CreateApp), and the App's integrations driving the view models.</summary>
    [Collection(PhoneState.Name)]
    public sealed class AppTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temporary folder
        /// and phone, and no state carries over between tests.
        /// </summary>
        private readonly Phone _phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, PhoneHost.Program.CreateApp);
        private readonly RecordingViewModel _viewModel = new RecordingViewModel();

        /// <summary>
        /// Initialization runs on the UI thread, like the view model's own calls, before any test
        /// raises an event.
        /// </summary>
        public AppTests() => _phone.Ui.Invoke(() => _viewModel.Initialize(new NavigationParameters()));

        /// <summary>
        /// Unwraps the Prism container extension to the raw Unity container, because only that
        /// exposes Registrations for enumeration.
        /// </summary>
        private IUnityContainer Unity => ((UnityContainerExtension)((Dorrivan.DeviceAppEvo.App)_phone.App).Container).Instance;

        public void Dispose() => _phone.Dispose();

        [Fact]
        public void Every_registration_of_the_app_and_the_phone_resolves_and_the_theme_follows_the_phone()
        {
            var failures = new List<string>();
            _phone.Ui.Invoke(() =>
            {
                // Open generic definitions are skipped because Unity cannot resolve a type whose
                // parameters are unbound. Each closed registration is resolved under its own name,
                // so named registrations are checked too.
                foreach (var registration in Unity.Registrations.Where(r => !r.RegisteredType.IsGenericTypeDefinition))
                {
                    try
                    {
                        Unity.Resolve(registration.RegisteredType, registration.Name);
                    }
                    catch (ResolutionFailedException e)
                    {
                        // Failures are collected instead of thrown, so one run lists every
                        // registration that fails; GetBaseException reports the innermost cause.
                        failures.Add($"{registration.RegisteredType.Name} {registration.Name}: {e.GetBaseException().Message}");
                    }
                }
            });
            Assert.Empty(failures);

            // The App's AppTheme is read right after Execute returns, so it must already follow
            // the phone's light theme by then.
            _phone.Execute("theme light");
            Assert.Equal(Dorrivan.DeviceAppEvo.AppTheme.Light, ((Dorrivan.DeviceAppEvo.App)_phone.App).AppTheme);
        }

        [Fact]
        public async Task ICloud_is_not_offered_on_this_phone()
        {
            // CheckiCloudAvailability is an Action, so Raise returns the completed task, and Next
            // waits up to 15 seconds for the answer.
            Raise(nameof(IiCloudBackupViewModel.CheckiCloudAvailability));
            Assert.Equal("icloud False", _viewModel.Next());

            Raise(nameof(IiCloudBackupViewModel.iCloudBackup));
            Assert.Equal("backup error " + BackupError.CannotFetchFileMetadata, _viewModel.Next());

            // GetiCloudFiles is a Func<Task>, so its handler's task is awaited before Files is
            // read. Assert.Empty needs Files to be set to an empty collection, not left null.
            await Raise(nameof(IRestoreBackupViewModel.GetiCloudFiles));
            Assert.Empty(_viewModel.Files);
        }

        /// <summary>Raises the view model's event on the UI thread, as the view model does; the handler's task, if any.</summary>
        private Task Raise(string name, params object[] arguments)
        {
            // Invoke returns nothing here, so the handler's result is captured in this local. A
            // handler declared as Action returns null, which 'as Task' keeps null.
            Task task = null;
            _phone.Ui.Invoke(() => task = _viewModel.Raise(name, arguments) as Task);
            return task ?? Task.CompletedTask;
        }

        /// <summary>A view model of each kind the App's integrations serve, telling what they answered.</summary>
        private sealed class RecordingViewModel : ViewModelBase, IRestoreBackupViewModel, IiCloudBackupViewModel
        {
            /// <summary>
            /// The UI-thread callbacks add answers here while the test thread blocks in TryTake.
            /// </summary>
            private readonly BlockingCollection<string> _answers = new BlockingCollection<string>();

            public RecordingViewModel() : base(null, null)
            {
            }

            /// <summary>
            /// Field-like events are backed by private fields of the same names, and Raise reads
            /// these fields by reflection.
            /// </summary>
            public event Action CheckiCloudAvailability, iCloudBackup;
            public event Func<Task> GetGoogleDriveFiles, GetiCloudFiles, GetLocalFiles;
            public event Func<FileInfo, Task> RestoreGoogleDriveBackup, RestoreiCloudBackup, RestoreLocalBackup;

            public FileInfo[] Files { get; set; }

            /// <summary>Raises the event as the view model does; returns what its handler returned.</summary>
            public object Raise(string name, params object[] arguments) =>
                ((Delegate)GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this)).DynamicInvoke(arguments);

            /// <summary>The next answer (that matches), waiting for it a while.</summary>
            public string Next(Func<string, bool> matches = null)
            {
                // The 15-second wait restarts for each answer taken. Answers that do not match are
                // dropped, and "(no answer)" is returned once the queue stays empty for that long,
                // so a test fails on that text instead of hanging.
                while (_answers.TryTake(out var answer, TimeSpan.FromSeconds(15)))
                {
                    // With no predicate the result is null, which is not false, so any answer is
                    // accepted.
                    if (matches?.Invoke(answer) != false) return answer;
                }

                return "(no answer)";
            }

            public void RestoredBackupSuccessfully() => _answers.Add("restored");
            public void OnError(RestoreError error) => _answers.Add("restore error " + error);
            public void OnProgressUpdated(double progress) => _answers.Add("progress");
            public void ShowLoading() => _answers.Add("loading");
            public void HideLoading() => _answers.Add("loaded");
            public void OnCreateBackupFinished() => _answers.Add("backed up");
            public void OnBackupError(BackupError error) => _answers.Add("backup error " + error);
            public void OnUpdateiCloudAvailability(bool isAvailable) => _answers.Add("icloud " + isAvailable);

            protected override void InitializeCommands()
            {
            }
        }
    }
}
