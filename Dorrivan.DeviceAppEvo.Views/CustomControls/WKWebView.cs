/*
 * View with a bindable Source and a Navigating event, holding no rendering logic itself; calling
 * OnNavigating raises Navigating, and Source has no change callback.
 */
using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    public class WKWebView : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(WebViewSource), typeof(WKWebView), default(WebViewSource), BindingMode.OneWay);

        public event EventHandler<WebNavigatingEventArgs> Navigating;

        public WebViewSource Source
        {
            get => (WebViewSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public virtual void OnNavigating(WebNavigatingEventArgs e)
        {
            Navigating?.Invoke(this, e);
        }
    }
}
