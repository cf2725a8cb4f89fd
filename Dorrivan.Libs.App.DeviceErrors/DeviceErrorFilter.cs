/*
 * Narrows device errors by language, device type and exact, case-sensitive error code; each method
 * returns a deferred subset, and the language step falls back to a configured language.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.DeviceErrors
{
    class DeviceErrorFilter
    {
        private readonly string _fallbackLanguage;

        public DeviceErrorFilter(): this(string.Empty){}

        public DeviceErrorFilter(string fallbackLanguage)
        {
            _fallbackLanguage = fallbackLanguage;
        }

        public IEnumerable<DeviceError> FilterByDeviceType(IEnumerable<DeviceError> deviceErrors, string deviceType)
        {
            return deviceErrors.Where(error => HasMatchingDeviceType(error, deviceType));
        }

        public IEnumerable<DeviceError> FilterByExactErrorCode(IEnumerable<DeviceError> deviceErrors, string errorCode)
        {
            return deviceErrors.Where(error => error.ErrorCode == errorCode);
        }

        public IEnumerable<DeviceError> FilterByLanguage(IEnumerable<DeviceError> deviceErrors, string language)
        {
            // The input is buffered once so the Any check and the chosen Where read the same
            // items; with no match for the requested language, only fallback-language errors
            // survive.
            var data = deviceErrors.ToArray();
            var hasLanguage = data.Any(error => error.Language == language);

            if (hasLanguage == false)
            {
                return data.Where(error => error.Language == _fallbackLanguage);
            }
            else
            {
                return data.Where(error => error.Language == language);
            }
        }

        private static bool HasMatchingDeviceType(DeviceError error, string deviceType)
        {
            // A null or empty type keeps every error; otherwise only line breaks are trimmed, so
            // "Pump\r\n" matches "Pump" but " Pump" does not.
            return string.IsNullOrEmpty(deviceType) ||
                   (error.Device != null && error.Device.Trim(new char[] {'\r', '\n'}) == deviceType);
        }
    }
}
