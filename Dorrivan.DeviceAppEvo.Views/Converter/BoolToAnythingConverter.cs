using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Converter
{
    /// <summary>
    /// Maps true to TrueValue and anything else to FalseValue; ConvertBack gives true only for
    /// TrueValue.
    /// </summary>
    public class BoolToAnythingConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueValue);
        }
    }
}
