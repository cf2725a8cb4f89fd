/*
 * Formats a byte-array property of a seal check as a Base64 string, and gives an empty string when
 * the property value is null.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.Export.PropertyFormatter
{
    class Base64Formatter : ISealCheckFormatter
    {
        private readonly string _propertyName;

        public Base64Formatter(string propertyName)
        {
            _propertyName = propertyName;
        }

        public string Format(SealCheck sealCheck)
        {
            var bytes = sealCheck.GetPropertyValue<byte[]>(_propertyName);
            // For the bytes 1, 2, 3 the result is AQID.
            return bytes == null ? string.Empty : Convert.ToBase64String(bytes);
        }
    }
}
