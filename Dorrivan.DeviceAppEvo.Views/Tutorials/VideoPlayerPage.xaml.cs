/*
 * Code-behind for the video page that limits in-page WebView navigation to local files,
 * about:blank and YouTube embed URLs. Any other navigation is cancelled and the URL is handed to
 * the system through Device.OpenUri, leaving the page in place.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Tutorials
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class VideoPlayerPage
    {
        private readonly string[] _allowedUrlPatterns =
            {"^file://", "^about:blank$", @"^https://www.youtube.com/embed/[a-zA-Z0-9\-_]+"};

        public VideoPlayerPage( ISafeAreaInsetsService safeAreaInsetsService ) : base( safeAreaInsetsService )
        {
            InitializeComponent();
        }

        private void WebView_OnNavigating( object sender, WebNavigatingEventArgs e )
        {
            if( !IsAllowed( e.Url ) )
            {
                Device.OpenUri( new Uri( e.Url ) );
                e.Cancel = true;
            }
        }

        private bool IsAllowed( string url )
        {
            // A URL is allowed when at least one pattern matches; matching is case-sensitive.
            return _allowedUrlPatterns.Any( pattern => Regex.IsMatch( url, pattern ) );
        }
    }
}
