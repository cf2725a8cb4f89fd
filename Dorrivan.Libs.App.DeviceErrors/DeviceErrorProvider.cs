/*
 * Answers a lookup by loading every device error from the Azure data service. It keeps the current
 * locale's language, the device type and the exact error code, then sorts what is left. The
 * chained steps are deferred until ToList runs them.
 */
using Dorrivan.Libs.App.Azure.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.DeviceErrors.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.DeviceErrors
{
    class DeviceErrorProvider : IDeviceErrorProvider
    {
        private readonly IAzureDataService<DeviceError> _deviceErrorDataService;
        private readonly ILocaleProvider _localeProvider;
        private readonly DeviceErrorFilter _deviceErrorFilter;
        private readonly DeviceErrorSorter _deviceErrorSorter = new DeviceErrorSorter();

        public DeviceErrorProvider(IAzureDataService<DeviceError> deviceErrorDataService, IUpdateableLocaleProvider localeProvider, DeviceErrorFilter deviceErrorFilter)
        {
            _deviceErrorDataService = deviceErrorDataService;
            _localeProvider = localeProvider;
            _deviceErrorFilter = deviceErrorFilter;
        }

        public async Task<List<DeviceError>> FindExactDeviceErrors(string errorCode, string deviceType)
        {
            var data = await _deviceErrorDataService.GetData();
            var allDeviceErrors = data.ToArray();

            // The locale is read on each call, not cached.
            var locale = _localeProvider.GetLocale();
            // Language filtering sees the full set, so the fallback applies only when no error at
            // all has the locale's language, not when that language lacks the requested code.
            var deviceErrors = _deviceErrorFilter.FilterByLanguage(allDeviceErrors, locale.Language);
            deviceErrors = _deviceErrorFilter.FilterByDeviceType(deviceErrors, deviceType);
            deviceErrors = _deviceErrorFilter.FilterByExactErrorCode(deviceErrors, errorCode);
            deviceErrors = _deviceErrorSorter.SortDeviceErrors(deviceErrors);

            return deviceErrors.ToList();
        }
    }
}
