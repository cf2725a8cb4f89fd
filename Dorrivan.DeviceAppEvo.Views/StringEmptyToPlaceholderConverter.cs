using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views
{
    /// <summary>
    /// Shows a dash for a missing or blank text, so an empty field still reads as a value.
    /// </summary>
    public class StringEmptyToPlaceholderConverter : IValueConverter
    {
        private const string Placeholder = "-";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            return string.IsNullOrWhiteSpace(text) ? Placeholder : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
