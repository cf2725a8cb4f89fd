/*
 * Builds a new IDeviceErrorFilter on each call, capturing the given language pair, error-code
 * fragment or device type, so callers can chain their Filter calls over a sequence of device
 * errors.
 */
using Dorrivan.Libs.App.DeviceErrors.Contracts;

namespace Dorrivan.Libs.App.DeviceErrors{
    class DeviceErrorFilterFactory: IDeviceErrorFilterFactory
    {
        public IDeviceErrorFilter CreateLanguageFilter(string language, string fallbackLanguage)
        {
            return new LanguageDeviceErrorFilter(language, fallbackLanguage);
        }

        public IDeviceErrorFilter CreateErrorCodeFilter(string errorCode)
        {
            return new ErrorCodeDeviceErrorFilter(errorCode);

        }

        public IDeviceErrorFilter CreateDeviceTypeFilter(string deviceType)
        {
            return new DeviceTypeDeviceErrorFilter(deviceType);
        }
    }
}
