/*
 * Checks the device error filters and lookups from the device errors module against five fixed
 * errors. The test class itself serves as the data service that returns those errors, and a test
 * locale provider fixes the current language. Filters are chained: language first, then error
 * code, then device type, each taking the previous result. xUnit creates a new instance per test,
 * so each test gets its own container.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Azure.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.DeviceErrors;
using Dorrivan.Libs.App.DeviceErrors.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Ioc;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class DeviceErrorsTests : IAzureDataService<DeviceError>
    {
        private readonly IContainerExtension _container = Modules.Load(new DeviceErrorsModule());

        private static DeviceError Error(string code, string device, string language) =>
            new DeviceError { ErrorCode = code, Device = device, Language = language };

        /// <summary>
        /// The first error's device text ends in a line break, yet it is still expected to match
        /// "MT10" in the device filter and in the exact lookup.
        /// </summary>
        private static readonly DeviceError[] Errors =
        {
            Error("E12", "MT10\r\n", "de"), Error("E1", "MT10", "de"), Error("XE1", "MP20", "de"),
            Error("E12", "MT10", "en"), Error("E3", "MP20", "en"),
        };

        public Task<IEnumerable<DeviceError>> GetData() => Task.FromResult<IEnumerable<DeviceError>>(Errors);

        public Task Sync() => Task.CompletedTask;

        private string Filtered(string language, string errorCode, string deviceType)
        {
            var factory = _container.Resolve<IDeviceErrorFilterFactory>();
            IEnumerable<DeviceError> errors = Errors;
            // "en" is the fallback language: for "fr", which has no entries, the English entries
            // are expected.
            errors = factory.CreateLanguageFilter(language, "en").Filter(errors);
            errors = factory.CreateErrorCodeFilter(errorCode).Filter(errors);
            errors = factory.CreateDeviceTypeFilter(deviceType).Filter(errors);
            return string.Join(",", errors.Select(e => e.ErrorCode + "/" + e.Language));
        }

        /// <summary>
        /// In these cases an empty or blank code and a null or empty device type filter nothing.
        /// "e1" matches E12 and E1 as a part of the code, ignoring case, while XE1 is dropped by
        /// device MP20. No E12 exists for MP20, so the last case gives an empty result.
        /// </summary>
        [Theory]
        [InlineData("de", "", null, "E12/de,E1/de,XE1/de")]
        [InlineData("fr", " ", "", "E12/en,E3/en")]
        [InlineData("de", "e1", "MT10", "E12/de,E1/de")]
        [InlineData("de", "E12", "MP20", "")]
        public void Troubleshooting_list_filters_by_language_with_fallback_code_part_and_device_type(
            string language, string errorCode, string deviceType, string expected)
        {
            Assert.Equal(expected, Filtered(language, errorCode, deviceType));
        }

        [Fact]
        public async Task Exact_lookup_matches_code_and_device_in_the_current_language()
        {
            _container.RegisterInstance<IAzureDataService<DeviceError>>(this);
            _container.RegisterInstance<IUpdateableLocaleProvider>(new TestLocaleProvider("de"));

            // Only the German E12 for MT10 is expected, though an English one exists. Code "E"
            // finds nothing, so this lookup does not match parts of a code.
            var found = await _container.Resolve<IDeviceErrorProvider>().FindExactDeviceErrors("E12", "MT10");

            Assert.Equal("de", found.Single().Language);
            Assert.Empty(await _container.Resolve<IDeviceErrorProvider>().FindExactDeviceErrors("E", "MT10"));
        }

        [Fact]
        public void The_filter_choices_are_shared_by_every_user()
        {
            // A value set through one resolved store is read back through a second resolve, so
            // both resolves are expected to give the same store.
            _container.Resolve<IDeviceErrorFilterStore>().ErrorCode = "E12";

            Assert.Equal("E12", _container.Resolve<IDeviceErrorFilterStore>().ErrorCode);
        }
    }
}
