using System;
using System.Collections.Generic;
using System.IO;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Dorrivan.DeviceAppEvo.Views.Menu;
using PhoneHost;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;

namespace DeviceAppEvo.Tests.Views
{
    /// <summary>Pages of Dorrivan.DeviceAppEvo.Views in the app as the phone host starts it.</summary>
    [Collection(PhoneState.Name)]
    public class PagesTests
    {
        [Fact]
        public void Bar_state_colours_the_bar_of_the_navigation_page_and_tells_the_pages()
        {
            using var phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, PhoneHost.Program.CreateApp);
            var app = (Dorrivan.DeviceAppEvo.App)phone.App;
            var reported = new List<Color>();
            var barState = app.Container.Resolve<IBarStateService>();
            barState.BarColorUpdated += reported.Add;

            phone.Ui.Invoke(() => barState.SetBarColor(BarState.Selected | BarState.Disabled));

            // A selected bar takes the theme's selection colour; while disabled, it and its white text are dimmed.
            var selection = (Color)app.Resources["ColorBackgroundSelection"];
            var bar = (NavigationPage)((MenuViewWrapper)app.MainPage).Detail;
            Assert.Equal(Color.FromHsla(selection.Hue, selection.Saturation, selection.Luminosity * 0.5), bar.BarBackgroundColor);
            Assert.Equal(Color.FromHsla(0, 0, 0.51), bar.BarTextColor);
            Assert.Equal(new[] { bar.BarBackgroundColor }, reported);
        }

        /// <summary>The number the screen gives the line that holds the text.</summary>
        internal static string Number(string screen, string text)
        {
            foreach (var line in screen.Split('\n'))
            {
                if (line.Contains(text) && line.TrimStart().StartsWith("["))
                {
                    return line.TrimStart().Substring(1, line.TrimStart().IndexOf(']') - 1);
                }
            }

            throw new InvalidOperationException(text + " is not on the screen:\n" + screen);
        }
    }
}
