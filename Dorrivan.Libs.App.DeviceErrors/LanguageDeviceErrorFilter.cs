/*
 * Keeps only errors in the requested language or, when none exist, those in the fallback language;
 * the result is empty when neither appears.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.DeviceErrors.Contracts;

namespace Dorrivan.Libs.App.DeviceErrors{
    class LanguageDeviceErrorFilter: IDeviceErrorFilter
    {
        private readonly string _language;
        private readonly string _fallbackLanguage;

        public LanguageDeviceErrorFilter(string language, string fallbackLanguage)
        {
            _language = language;
            _fallbackLanguage = fallbackLanguage;
        }

        public IEnumerable<DeviceError> Filter(IEnumerable<DeviceError> deviceErrors)
        {
            // An array input is reused rather than copied, so the two passes below enumerate the
            // source only once.
            var array = deviceErrors as DeviceError[] ?? deviceErrors.ToArray();

            var data = array.Where(error => error.Language == _language).ToArray();
            if (!data.Any())
            {
                return array.Where(error => error.Language == _fallbackLanguage).ToArray();
            }

            return data;
        }
    }
}
