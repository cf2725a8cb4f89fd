/*
 * Replaces the renderer for every SearchBar so its native SearchView keeps the keyboard from
 * opening a fullscreen editor in landscape.
 */
using Android.Content;
using Android.Views.InputMethods;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SearchView = Android.Widget.SearchView;

[assembly: ExportRenderer(typeof(SearchBar), typeof(SearchBarRenderer))]
namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class SearchBarRenderer : Xamarin.Forms.Platform.Android.SearchBarRenderer
    {
        public SearchBarRenderer(Context context) : base(context)
        {
        }

        protected override SearchView CreateNativeControl()
        {
            var searchView = base.CreateNativeControl();

            // Set once per native view at creation; the call sets the IME options to this flag
            // alone.
            searchView.SetImeOptions(ImeAction.ImeFlagNoExtractUi);
            return searchView;
        }
    }
}
