using System;
using Dorrivan.DeviceAppEvo.MVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.MarkupExtensions
{
    /// <summary>
    /// Gives DarkModeValue while the app shows its dark theme and LightModeValue otherwise, e.g. an
    /// image file name. The value is chosen once, when the page is built.
    /// </summary>
    public class DisplayModeExtension : IMarkupExtension
    {
        public object DarkModeValue { get; set; }

        public object LightModeValue { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var isInDarkMode = (Application.Current as IApplication)?.IsInDarkMode ?? false;

            return isInDarkMode ? DarkModeValue : LightModeValue;
        }
    }
}
