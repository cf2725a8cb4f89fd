using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Converter
{
    /// <summary>
    /// Turns encoded image bytes into an image source; null or empty bytes give no image.
    /// </summary>
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is byte[] bytes) || bytes.Length == 0)
            {
                return null;
            }

            // Each read gets a fresh stream, so the image can be loaded more than once.
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
