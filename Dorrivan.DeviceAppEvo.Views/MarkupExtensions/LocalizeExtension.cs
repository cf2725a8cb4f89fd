using System;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.MarkupExtensions
{
    /// <summary>
    /// Gives the text stored under Key, e.g. {Localize DevicesMenuItem} or {Localize Key=Save}. Markup
    /// extensions get no constructor injection, so the app's string localizer comes from the app's
    /// container.
    /// </summary>
    [ContentProperty(nameof(Key))]
    public class LocalizeExtension : IMarkupExtension<string>
    {
        public string Key { get; set; }

        public bool ConvertToUppercase { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            var stringLocalizer = ((PrismApplication)Application.Current).Container.Resolve<IStringLocalizer>();
            var text = stringLocalizer.GetString(Key);

            return ConvertToUppercase ? text.ToUpper() : text;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
