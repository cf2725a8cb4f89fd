/*
 * Checks that the safe-area service sets a page's ContentInsets from an XML table of insets for
 * each phone model and orientation, combined with the page's base padding. The phone model and
 * main display are static, so the test saves them, restores them in finally, and runs in the
 * shared phone-state collection. The service is attached while the display is in portrait. The
 * test then turns the display and runs a layout pass, so the expected values follow the
 * orientation at layout time.
 */
using System.Collections.Generic;
using DeviceAppEvo.Tests.Libs;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.SafeAreaInsets;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DeviceAppEvo.Tests.Platform
{
    [Collection(PhoneState.Name)]
    public class SafeAreaInsetsTests
    {
        /// <summary>
        /// The service writes into ContentInsets. The other properties are the inputs the test
        /// sets.
        /// </summary>
        private class InsetsPage : ContentPage, IContentInsetsView
        {
            public Thickness ContentInsets { get; set; }
            public Thickness SafeAreaInsets { get; set; }
            public bool HasNavigationBar { get; set; }
            public Thickness BasePadding { get; set; }
        }

        private const string Table = @"<Insets>
  <InsetsForPhoneTypes phone-types=""iPhone10,3;iPhone10,6"" portrait-insets=""0,44,0,34"" landscape-insets=""44,0,44,21""/>
</Insets>";

        /// <summary>
        /// Each side takes the larger of the table inset and the base padding. In portrait,
        /// 0,44,0,34 against 16,8,16,8 gives 16,44,16,34. In landscape, 44,0,44,21 gives
        /// 44,8,44,21. With a navigation bar the top falls back to the padding's 8. A model missing
        /// from the table keeps only the padding.
        /// </summary>
        [Theory]
        [InlineData("iPhone10,6", DisplayOrientation.Portrait, false, "16,44,16,34")]
        [InlineData("iPhone10,6", DisplayOrientation.Landscape, false, "44,8,44,21")]
        [InlineData("iPhone10,3", DisplayOrientation.Portrait, true, "16,8,16,34")]
        [InlineData("Pixel 7", DisplayOrientation.Portrait, false, "16,8,16,8")]
        public void Pages_get_their_phone_s_insets_for_the_current_orientation_merged_with_their_padding(
            string model, DisplayOrientation turnedTo, bool hasNavigationBar, string expected)
        {
            var phoneModel = DeviceInfo.Model;
            DeviceInfo.Model = model;
            DeviceDisplay.MainDisplayInfo = new DisplayInfo(DisplayOrientation.Portrait);
            try
            {
                var container = Modules.Load(new SafeAreaInsetsModule());
                // The table is served under the resource name SafeAreaInsets.xml.
                container.RegisterInstance<IResourceXDocumentFactory>(new XmlDocumentFactory(new Dictionary<string, string> { ["SafeAreaInsets.xml"] = Table }));
                container.RegisterInstance<IDisplayService>(new DisplayService());
                var page = new InsetsPage { HasNavigationBar = hasNavigationBar, BasePadding = new Thickness(16, 8) };

                container.Resolve<ISafeAreaInsetsService>().AttachSafeAreaInsetsToPage(page);
                DeviceDisplay.MainDisplayInfo = new DisplayInfo(turnedTo);
                // The layout pass runs after the turn, so the landscape rows get the landscape
                // insets even though the service was attached in portrait.
                page.Layout(new Rectangle(0, 0, 400, 800));

                Assert.Equal(new ThicknessTypeConverter().ConvertFromInvariantString(expected), page.ContentInsets);
            }
            finally
            {
                DeviceInfo.Model = phoneModel;
                DeviceDisplay.MainDisplayInfo = new DisplayInfo(DisplayOrientation.Portrait);
            }
        }
    }
}
