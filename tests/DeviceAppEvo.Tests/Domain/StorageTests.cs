/*
 * Tests saving and loading of devices, settings and the chosen language on fresh databases from
 * DomainData.Load. Devices are matched by serial number, so a second save with the same number
 * updates the row. Settings are written and then read through a newly resolved repository, and the
 * language test shows a stored choice overriding the system locale.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Extensions;
using Dorrivan.DeviceAppEvo.Globalization;
using Dorrivan.DeviceAppEvo.Settings.Contracts;
using Dorrivan.Libs.App.Globalization;
using Dorrivan.Libs.App.Globalization.Contracts;
using DeviceAppEvo.Tests.Libs;
using Prism.Ioc;
using Xunit;
using Contact = Dorrivan.Libs.App.Core.Contact;

namespace DeviceAppEvo.Tests.Domain
{
    public class StorageTests
    {
        [Fact]
        public async Task Devices_are_saved_updated_by_serial_number_and_deleted()
        {
            var repository = DomainData.Load().Resolve<IDeviceRepository>();
            Assert.Empty(await repository.GetAllDevicesAsync());

            repository.SaveDevice(new Device { SerialNumber = "201841-B0001", TypeShorthand = "41-B", IpAddress = "10.1.1.1" });
            repository.SaveDevice(new Device { SerialNumber = "201810E-DTA0002", Designation = "Thermo", IpAddress = "10.1.1.2" });
            // A device saved without a designation reads back with its type shorthand as
            // designation.
            Assert.Equal("41-B", (await repository.GetAllDevicesAsync())[0].Designation);

            // Same serial number as the first device, so this updates it rather than adding a row.
            repository.SaveDevice(new Device { SerialNumber = "201841-B0001", Designation = "Autoclave", IpAddress = "10.1.1.3", Ordinal = 1 });
            // Only the serial number is set, which is enough to delete the second device.
            repository.DeleteDevice(new Device { SerialNumber = "201810E-DTA0002" });

            var device = Assert.Single(await repository.GetAllDevicesAsync());
            // The timestamp comes from the fixed Clock registered by DomainData.Load.
            Assert.Equal(("Autoclave", "10.1.1.3", 1, DomainData.Now), (device.Designation, device.IpAddress, device.Ordinal, device.Timestamp));
        }

        [Fact]
        public void Settings_keep_the_notifications_flag_the_service_contact_and_the_melaview_address()
        {
            var container = DomainData.Load();
            var repository = container.Resolve<ISettingsRepository>();
            // False comes from the default settings document.
            Assert.False(repository.LoadSettings().NotificationsEnabled);

            var settings = repository.LoadSettings();
            settings.NotificationsEnabled = true;
            // The comma inside 0123, ext. 4 must survive the round trip without splitting the
            // number into two entries.
            settings.ServiceContact = new Contact { FamilyName = "Service", PhoneNumbers = new[] { "0123, ext. 4", "0567" } };
            repository.SaveSettings(settings);
            // The address is saved through the provider and read back as a property of the
            // settings.
            container.Resolve<IMelaviewIpAddressProvider>().SaveMelaviewIpAddress(IPAddress.Parse("10.1.1.9"));

            var loaded = container.Resolve<ISettingsRepository>().LoadSettings();
            Assert.True(loaded.NotificationsEnabled);
            Assert.Equal(new[] { "0123, ext. 4", "0567" }, loaded.ServiceContact.PhoneNumbers);
            Assert.Equal("10.1.1.9", loaded.MelaviewIpAddress);
            // The returned settings have no contact while loaded still has one, so the reset
            // leaves the passed object unchanged.
            Assert.Null(container.Resolve<ISettingsOperations>().ResetServiceContact(loaded).ServiceContact);
            Assert.NotNull(loaded.ServiceContact);
        }

        [Fact]
        public void The_chosen_language_is_stored_and_wins_over_the_system_language()
        {
            var repository = DomainData.Load().Resolve<ISettingsRepository>();
            var locales = new AvailableLocalesProvider(new XmlDocumentProvider(
                "<Locales><Locale name='de-DE' language='de' default='true'/><Locale name='en-GB' language='en'/></Locales>"));
            // The system locale fr is not among the available locales, so the default de is used.
            var provider = new SettingsUpdateableLocaleProvider(new TestLocaleProvider("fr"), repository, locales);
            Assert.Equal("de", provider.GetLocale().Language);

            // SetLocale stores en under the Language key, and GetLocale then returns it instead of
            // the default.
            provider.SetLocale(Locale.Create("en"));

            Assert.Equal("en", repository.GetValue<string>(nameof(Settings.Language)));
            Assert.Equal("en", provider.GetLocale().Language);
        }
    }
}
