/*
 * Creates single-criterion filters for device errors: by language with a fallback language, by
 * error code, or by device type.
 */
namespace Dorrivan.Libs.App.DeviceErrors.Contracts
{
    public interface IDeviceErrorFilterFactory
    {
        IDeviceErrorFilter CreateLanguageFilter(string language, string fallbackLanguage);

        IDeviceErrorFilter CreateErrorCodeFilter(string errorCode);

        IDeviceErrorFilter CreateDeviceTypeFilter(string deviceType);
    }
}
