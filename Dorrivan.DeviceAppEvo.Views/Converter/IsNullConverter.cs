/*
 * Lets XAML choose between two values of any type depending on whether the binding is null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Converter
{
    /// <summary>
    /// Gives NullValue for null and NonNullValue for every other value.
    /// </summary>
    public class IsNullConverter<T> : IValueConverter
    {
        public T NullValue { get; set; }

        public T NonNullValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only null counts; an empty string or a zero is non-null and gives NonNullValue.
            return value == null ? NullValue : NonNullValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
