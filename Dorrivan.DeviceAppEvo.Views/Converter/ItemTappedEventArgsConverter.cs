using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Converter
{
    /// <summary>
    /// Hands a command the tapped item instead of the event arguments.
    /// </summary>
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
