/*
 * Builds the three onboarding landing-page entries. Each entry pairs an animation file with a
 * title and subtitle fetched from the string localizer by key. New elements and new localized
 * strings are created on every call.
 */
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.UserInterface.LandingPage;

namespace Dorrivan.DeviceAppEvo.AppSpecificDataProviders
{
    class LandingPageElementsProvider : ILandingPageElementsProvider
    {
        private readonly IStringLocalizer _stringLocalizer;

        public LandingPageElementsProvider(IStringLocalizer stringLocalizer)
        {
            _stringLocalizer = stringLocalizer;
        }

        public LandingPageElement[] GetElements()
        {
            // Only this first entry has Play set to true. The other two entries are created with
            // Play false.
            LandingPageElement element1 = new LandingPageElement()
            {
                Animation = "onboarding_devices_p.json",
                Play = true,
                Title = _stringLocalizer.GetString("LandingPage_DeviceStatus_Title"),
                Subtitle = _stringLocalizer.GetString("LandingPage_DeviceStatus_Subtitle")
            };

            LandingPageElement element2 = new LandingPageElement()
            {
                Animation = "onboarding_sealchecks_p.json",
                Play = false,
                Title = _stringLocalizer.GetString("LandingPage_Sealchecks_Title"),
                Subtitle = _stringLocalizer.GetString("LandingPage_Sealchecks_Subtitle")
            };

            LandingPageElement element3 = new LandingPageElement()
            {
                Animation = "onboarding_troubleshooting_p.json",
                Play = false,
                Title = _stringLocalizer.GetString("LandingPage_Troubleshooting_Title"),
                Subtitle = _stringLocalizer.GetString("LandingPage_Troubleshooting_Subtitle")
            };

            // The array always holds exactly these three entries in this order: device status,
            // seal checks, troubleshooting.
            return new[] { element1, element2, element3 };
        }
    }
}
