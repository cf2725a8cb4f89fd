using Prism.Navigation;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views
{
    /// <summary>
    /// Shows one image over the whole page: the "ImageSource" parameter, or the image file named
    /// by "ImagePath", under the "Title" parameter.
    /// </summary>
    public class ImageView : ContentPage, IInitialize
    {
        private readonly Image _image = new Image { Aspect = Aspect.AspectFit };

        public ImageView()
        {
            SetDynamicResource(StyleProperty, "PageStyle");
            Content = _image;
        }

        public void Initialize(INavigationParameters parameters)
        {
            Title = parameters.GetValue<string>("Title");
            _image.Source = parameters.TryGetValue("ImageSource", out ImageSource imageSource) ? imageSource : parameters.GetValue<string>("ImagePath");
        }
    }
}
