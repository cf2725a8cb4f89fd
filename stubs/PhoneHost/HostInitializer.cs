// Stand-in for the Android head's AndroidInitializer and Android services: registers the phone's services with the
// app's container; the Android ones are replaced by plain ones on the phone host's data folder and screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Droid;
using Dorrivan.DeviceAppEvo.Droid.Services;
using Dorrivan.DeviceAppEvo.Droid.Services.iCloudNullObjects;
using Dorrivan.DeviceAppEvo.Initializer;
using Dorrivan.DeviceAppEvo.SystemServices.Contracts;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Logging;
using Dorrivan.Libs.App.Logging.Contracts;
using Dorrivan.Libs.App.PlatformValues.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PhoneHost
{
    public class HostInitializer : IPlatformInitializer
    {
        private readonly Phone _phone;

        public HostInitializer(Phone phone)
        {
            _phone = phone;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var container = ((UnityContainerExtension)containerRegistry).Instance;
            var services = new PhoneServices(_phone);
            container.RegisterInstance<IPlatformValues>(new PlatformValues(_phone.DataFolder));
            container.RegisterInstance<IMemoryService>(services);
            container.RegisterInstance<IDocumentService>(services);
            container.RegisterInstance<IApplicationCloser>(services);
            container.RegisterInstance<IKeepAppAwakeService>(services);
            container.RegisterInstance<IContactsService>(services);
            container.RegisterInstance<IStatusBarService>(services);
            container.RegisterType<ILocaleProvider, LocaleProvider>();
            container.RegisterSingleton<IMedia, MediaImplementation>();
            container.RegisterSingleton<IMemoryLogger, MemoryLogger>();
            container.RegisterInstance("DeviceName", DeviceInfo.Model);

            // The head's own Android-free classes, registered as AndroidInitializer registers them.
            container.RegisterFactory<IMobileServiceLocalStore>(c => Azure.AzureLocalStoreProvider.GetLocalStore(
                c.Resolve<IPlatformValues>(), c.Resolve<IDocumentProvider>("AzureLocalStoreDocument")), new ContainerControlledLifetimeManager());
            container.RegisterType<IiCloudDocumentFactory, iCloudDocumentFactoryNullObject>();
            container.RegisterType<IUbiquityContainerProvider, UbiquityContainerProviderNullObject>();
            container.RegisterType<IFilesLister, iCloudFilesListerNullObject>("iCloudFilesLister");
            container.RegisterSingleton<IKeyboardService, KeyboardService>();
            container.RegisterType<IInitializer, MemoryLoggerInitializer>(nameof(MemoryLoggerInitializer));
            container.RegisterType<IXDocumentProvider, ResourceDocumentProvider>("PlatformConfigurationResourceDocument",
                new InjectionConstructor(typeof(MemoryLoggerInitializer).Assembly, "Dorrivan.DeviceAppEvo.Droid.Resources", "PlatformConfiguration.xml"));
            if (_phone.CloudPort != null)
            {
                container.RegisterInstance<IXDocumentProvider>("PlatformConfigurationResourceDocument", new CloudPortConfiguration(
                    container.Resolve<IXDocumentProvider>("PlatformConfigurationResourceDocument"), _phone.CloudPort.Value));
            }

            // The MELAview gateway and the devices answer on this machine.
            container.RegisterInstance("UdpBroadcastAddress", "127.0.0.1");
        }
    }

    /// <summary>The head's configuration with the cloud stand-in on another port than the 8765 it names.</summary>
    public class CloudPortConfiguration : IXDocumentProvider
    {
        private readonly IXDocumentProvider _configuration;
        private readonly int _port;

        public CloudPortConfiguration(IXDocumentProvider configuration, int port)
        {
            _configuration = configuration;
            _port = port;
        }

        public XDocument GetXDocument() => XDocument.Parse(_configuration.GetXDocument().ToString().Replace("8765", _port.ToString()));

        public void CopyToFolder(string folder, bool overwrite) => _configuration.CopyToFolder(folder, overwrite);
    }

    /// <summary>The phone's folders, under the data folder, and the app's version.</summary>
    public class PlatformValues : IPlatformValues
    {
        private readonly string _dataFolder;

        /// <summary>The app's own folder exists before the app starts, as on the phone.</summary>
        public PlatformValues(string dataFolder)
        {
            _dataFolder = dataFolder;
            Directory.CreateDirectory(AppBaseFolder);
        }

        /// <summary>The trailing separator lets callers append file names directly.</summary>
        public string AppBaseFolder => Path.Combine(_dataFolder, "files") + Path.DirectorySeparatorChar;

        public string PublicExternalFilesDir => Path.Combine(_dataFolder, "external");

        public string ImageFolderPath => Path.Combine(AppBaseFolder, "img");

        public string GetPrivateExternalFileName(string baseFileName)
        {
            Directory.CreateDirectory(PublicExternalFilesDir);
            return Path.Combine(PublicExternalFilesDir, baseFileName);
        }

        /// <summary>The version of the running app's assembly.</summary>
        public string GetVersion() => (Application.Current?.GetType() ?? GetType()).Assembly.GetName().Version?.ToString(3);
    }

    /// <summary>
    /// The phone's own services: memory figures of the runtime, documents written to the data folder and shown on
    /// the screen, closing the app, the screen kept on (shown when it changes), the phone book (contacts.json in the data folder: an
    /// array of contacts with Id, DisplayName, GivenName, FamilyName, CompanyName, PhoneNumbers, EMailAddresses,
    /// Addresses) and a status bar that a text screen does not have.
    /// </summary>
    public class PhoneServices : IMemoryService, IDocumentService, IApplicationCloser, IKeepAppAwakeService, IContactsService, IStatusBarService
    {
        private readonly Phone _phone;
        private bool _screenKeptOn;

        public PhoneServices(Phone phone)
        {
            _phone = phone;
        }

        /// <summary>The managed heap: its limit, its current size and the free part of it, in bytes.</summary>
        public MemoryInfo GetInfo()
        {
            var used = GC.GetTotalMemory(false);
            var heap = Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, used);
            return new MemoryInfo { MaxMemory = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes, TotalMemory = heap, FreeMemory = heap - used };
        }

        /// <summary>Another app would show the document; the screen shows where it was written.</summary>
        public void Open(Document document) => _phone.Show("opened " + Write(document));

        public void Share(Document document, string subject, Action completionHandler) => Share(new[] { document }, subject, completionHandler);

        /// <summary>The screen shows what was shared (a document without a stream shares its text); then the app goes on.</summary>
        public void Share(IEnumerable<Document> shareFileObjects, string subject, Action completionHandler)
        {
            _phone.Show($"shared \"{subject}\": " + string.Join(", ", shareFileObjects.Select(d => d.Stream == null ? d.Text : Write(d))));
            Device.BeginInvokeOnMainThread(() => completionHandler?.Invoke());
        }

        public void Close() => _phone.Close();

        public void KeepAppAwake() => KeepScreenOn(true);

        public void StopKeepingAppAwake() => KeepScreenOn(false);

        /// <summary>The names of every contact in the phone book.</summary>
        public Contact[] GetBasicContacts() => ReadContacts()
            .Select(c => new Contact { Id = c.Id, DisplayName = c.DisplayName, GivenName = c.GivenName, FamilyName = c.FamilyName }).ToArray();

        /// <summary>The phone book's whole entry for the contact.</summary>
        public Contact FillContact(Contact contact) => ReadContacts().FirstOrDefault(c => c.Id == contact.Id) ?? contact;

        public void ChangeColor(Color color)
        {
        }

        /// <summary>The screen tells when it starts or stops staying on.</summary>
        private void KeepScreenOn(bool on)
        {
            if (on != _screenKeptOn) _phone.Show(on ? "the screen stays on" : "the screen may turn off");
            _screenKeptOn = on;
        }

        private Contact[] ReadContacts()
        {
            var file = Path.Combine(_phone.DataFolder, "contacts.json");
            return File.Exists(file) ? JsonSerializer.Deserialize<Contact[]>(File.ReadAllText(file)) : new Contact[0];
        }

        /// <summary>A document with the same file name overwrites the earlier file.</summary>
        private string Write(Document document)
        {
            var folder = Directory.CreateDirectory(Path.Combine(_phone.DataFolder, "documents")).FullName;
            var path = Path.Combine(folder, document.FileName);
            using (var file = File.Create(path))
            {
                document.Stream.CopyTo(file);
            }

            return path;
        }
    }
}
