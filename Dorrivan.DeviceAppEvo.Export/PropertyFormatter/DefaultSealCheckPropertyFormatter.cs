/*
 * Formats any seal check property by its ToString result, which follows the current culture for
 * numbers and dates, and gives an empty string when the value is null.
 */
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Export.PropertyFormatter
{

    class DefaultSealCheckPropertyFormatter : ISealCheckFormatter
    {
        private readonly string _propertyName;

        public DefaultSealCheckPropertyFormatter(string propertyName)
        {
            _propertyName = propertyName;
        }

        public string Format(SealCheck sealCheck)
        {
            return sealCheck.GetPropertyValue(_propertyName)?.ToString() ?? string.Empty;
        }
    }
}
