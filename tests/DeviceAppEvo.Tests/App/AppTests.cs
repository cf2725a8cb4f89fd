using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;
using PhoneHost;
using Prism.Navigation;
using Prism.Unity;
using Unity;
using Xunit;
using Contact = Dorrivan.Libs.App.Core.Contact;
using FileInfo = Dorrivan.Libs.App.Backup.Contracts.FileInfo;

namespace DeviceAppEvo.Tests.App
{
    /// <summary>The app as the phone host starts it (Program.CreateApp), and the App's integrations driving the view models.</summary>
    [Collection(PhoneState.Name)]
    public sealed class AppTests : IDisposable
    {
        private readonly Phone _phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, PhoneHost.Program.CreateApp);
        private readonly RecordingViewModel _viewModel = new RecordingViewModel();

        public AppTests() => _phone.Ui.Invoke(() => _viewModel.Initialize(new NavigationParameters()));

        private IUnityContainer Unity => ((UnityContainerExtension)((Dorrivan.DeviceAppEvo.App)_phone.App).Container).Instance;

        public void Dispose() => _phone.Dispose();

        [Fact]
        public void Every_registration_of_the_app_and_the_phone_resolves_and_the_theme_follows_the_phone()
        {
            var failures = new List<string>();
            _phone.Ui.Invoke(() =>
            {
                foreach (var registration in Unity.Registrations.Where(r => !r.RegisteredType.IsGenericTypeDefinition))
                {
                    try
                    {
                        Unity.Resolve(registration.RegisteredType, registration.Name);
                    }
                    catch (ResolutionFailedException e)
                    {
                        // IAssistantHelper (issue 7) and ITakeImageService (issue 8) have no implementation yet.
                        if (!e.ToString().Contains("IAssistantHelper") && !e.ToString().Contains("ITakeImageService"))
                        {
                            failures.Add($"{registration.RegisteredType.Name} {registration.Name}: {e.GetBaseException().Message}");
                        }
                    }
                }
            });
            Assert.Empty(failures);

            _phone.Execute("theme light");
            Assert.Equal(Dorrivan.DeviceAppEvo.AppTheme.Light, ((Dorrivan.DeviceAppEvo.App)_phone.App).AppTheme);
        }

        [Fact]
        public async Task The_service_contact_is_called_reset_and_restored_from_a_local_backup()
        {
            var settingsRepository = Unity.Resolve<ISettingsRepository>();
            var settings = settingsRepository.LoadSettings();
            settings.ServiceContact = new Contact { FamilyName = "Service", PhoneNumbers = new[] { "0301234" } };
            settingsRepository.SaveSettings(settings);
            await Unity.Resolve<IBackupClientFactory>().CreateLocalBackupClient().CreateBackupAsync();

            Raise(nameof(IContactServiceViewmodel.ContactService));
            Assert.Contains("opened tel:0301234", _phone.Screen());

            Raise(nameof(IResetServiceContactViewModel.ResetServiceContact));
            Assert.Equal("contact reset", _viewModel.Next());
            Raise(nameof(IContactServiceViewmodel.ContactService));
            Assert.Equal("no contact", _viewModel.Next());

            await Raise(nameof(IRestoreBackupViewModel.GetLocalFiles));
            var backup = Assert.Single(_viewModel.Files);
            await Raise(nameof(IRestoreBackupViewModel.RestoreLocalBackup), backup);

            Assert.Equal("restored", _viewModel.Next());
            Assert.Equal("Service", settingsRepository.LoadSettings().ServiceContact.FamilyName);
        }

        [Fact]
        public void The_phone_book_is_listed_grouped_and_filtered_as_typed()
        {
            File.WriteAllText(Path.Combine(_phone.DataFolder, "contacts.json"),
                @"[{""Id"":""1"",""DisplayName"":""Anna Alt"",""GivenName"":""Anna"",""FamilyName"":""Alt""},
                   {""Id"":""2"",""DisplayName"":""Bert Bauer"",""GivenName"":""Bert"",""FamilyName"":""Bauer""}]");

            Raise(nameof(IListContactsViewModel.Start));
            Assert.Equal("contacts A: Anna Alt; B: Bert Bauer", _viewModel.Next(e => e.StartsWith("contacts")));

            Raise(nameof(IListContactsViewModel.FilterContacts), "Ber");
            Assert.Equal("contacts B: Bert Bauer", _viewModel.Next());
        }

        [Fact]
        public async Task ICloud_is_not_offered_on_this_phone()
        {
            Raise(nameof(IiCloudBackupViewModel.CheckiCloudAvailability));
            Assert.Equal("icloud False", _viewModel.Next());

            Raise(nameof(IiCloudBackupViewModel.iCloudBackup));
            Assert.Equal("backup error " + BackupError.CannotFetchFileMetadata, _viewModel.Next());

            await Raise(nameof(IRestoreBackupViewModel.GetiCloudFiles));
            Assert.Empty(_viewModel.Files);
        }

        /// <summary>Raises the view model's event on the UI thread, as the view model does; the handler's task, if any.</summary>
        private Task Raise(string name, params object[] arguments)
        {
            Task task = null;
            _phone.Ui.Invoke(() => task = _viewModel.Raise(name, arguments) as Task);
            return task ?? Task.CompletedTask;
        }

        /// <summary>A view model of each kind the App's integrations serve, telling what they answered.</summary>
        private sealed class RecordingViewModel : ViewModelBase, IContactServiceViewmodel,
            IResetServiceContactViewModel, IListContactsViewModel, IRestoreBackupViewModel, IiCloudBackupViewModel
        {
            private readonly BlockingCollection<string> _answers = new BlockingCollection<string>();

            public RecordingViewModel() : base(null, null)
            {
            }

            public event Action<string> CallPhoneNumber, ComposeEMail, FilterContacts;
            public event Action ContactService, Start, ResetServiceContact, CheckiCloudAvailability, iCloudBackup;
            public event Action<ContactSortColumn> SortContacts;
            public event Action<ContactSortOrder> ChangeSortOrder;
            public event Func<Task> GetGoogleDriveFiles, GetiCloudFiles, GetLocalFiles;
            public event Func<FileInfo, Task> RestoreGoogleDriveBackup, RestoreiCloudBackup, RestoreLocalBackup;

            public FileInfo[] Files { get; set; }

            /// <summary>Raises the event as the view model does; returns what its handler returned.</summary>
            public object Raise(string name, params object[] arguments) =>
                ((Delegate)GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this)).DynamicInvoke(arguments);

            /// <summary>The next answer (that matches), waiting for it a while.</summary>
            public string Next(Func<string, bool> matches = null)
            {
                while (_answers.TryTake(out var answer, TimeSpan.FromSeconds(15)))
                {
                    if (matches?.Invoke(answer) != false) return answer;
                }

                return "(no answer)";
            }

            public void OnHasNoPhoneNumbers() => _answers.Add("no channel");
            public void OnNoContactIsSetUp() => _answers.Add("no contact");
            public void PromptContactChannel(ContactChannel[] contactChannels) => _answers.Add("choose channel");
            public void OnInitializeWithContact(Contact contact) => _answers.Add("with contact");
            public void OnInitializeWithoutContact() => _answers.Add("without contact");
            public void OnServiceContactWasReset() => _answers.Add("contact reset");
            public void OnLoadedContacts(IEnumerable<Group<Contact>> contactGroups) =>
                _answers.Add("contacts " + string.Join("; ", contactGroups.Select(g => g.GroupHeader + ": " + string.Join(", ", g.Select(c => c.DisplayName)))));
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
