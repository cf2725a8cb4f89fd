/*
 * The parameter is read as one number for all four sides, and the bound insets are combined with
 * it.
 */
using System;
using System.Globalization;
using Dorrivan.DeviceAppEvo.Views.Support.Extensions;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Converter
{
    /// <summary>
    /// Merges the bound insets with a padding of ConverterParameter units on every side, e.g. "8".
    /// </summary>
    public class BasePaddingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsed with the invariant culture, so "8.5" works whatever the phone's language. A
            // missing or non-numeric parameter gives a zero padding.
            var basePadding = double.TryParse(parameter?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var uniformSize)
                ? new Thickness(uniformSize)
                : new Thickness();

            // A value that is not a Thickness gives the base padding alone.
            return value is Thickness insets ? insets.Merge(basePadding) : basePadding;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
}
