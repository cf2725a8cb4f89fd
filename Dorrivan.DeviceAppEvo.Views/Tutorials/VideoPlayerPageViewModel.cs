/*
 * Supplies the WebView with the HTML for one video. The HTML template is read once from the
 * provider registered under "VideoPlayerProvider". On each navigation to the page, the "video"
 * parameter replaces the "%video_id%" placeholder, and the result is published as a new
 * HtmlWebViewSource through Html.
 */
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Tutorials
{
    public class VideoPlayerPageViewModel : ViewModelBase
    {
        private readonly string _baseHtml;
        private WebViewSource _html;

        public VideoPlayerPageViewModel( INavigationService navigationService, IStringLocalizer stringLocalizer,
                                         [Unity.Dependency( "VideoPlayerProvider" )] IStringDocumentProvider
                                             videoPlayerHtmlProvider ) : base( navigationService, stringLocalizer )
        {
            // Read once at construction; every later navigation reuses this template.
            _baseHtml = videoPlayerHtmlProvider.GetStringDocument();

            // Subscribing here means each navigation to the page reapplies the current parameters.
            NavigatingTo += OnNavigatingTo;
        }

        public WebViewSource Html
        {
            get => _html;
            set => SetProperty( ref _html, value );
        }

        protected override void InitializeCommands()
        {
        }

        private void OnNavigatingTo( INavigationParameters navigationParameters )
        {
            // Without a "video" parameter Html keeps its previous value, which is null on first
            // use; Replace substitutes every occurrence of the placeholder.
            if( navigationParameters.TryGetValue( "video", out string value ) )
                Html = new HtmlWebViewSource { Html = _baseHtml.Replace( "%video_id%", value ) };
        }
    }
}
