using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorrivan.Libs.App.UserInterface.Converter
{
    /// <summary>
    /// Turns true into false and back, in both directions; a value that is not a bool counts as false.
    /// </summary>
    public class NegateBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
