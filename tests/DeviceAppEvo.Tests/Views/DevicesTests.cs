/*
 * Checks two view rules. The first is the status image and text that StatusUiRepresentation picks
 * for each device state. Its KeyLocalizer shows each text as its bracketed key, and its result
 * provider comes from the domain test data. The second starts the phone host with the real app and
 * resolves its container. It checks where the assistant goes after a connection, which depends on
 * the mode set in AssistantModeProvider.
 */
using System.IO;
using DeviceAppEvo.Tests.Domain;
using DeviceAppEvo.Tests.Platform;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Views.Assistant;
using Dorrivan.DeviceAppEvo.Views.Devices;
using PhoneHost;
using Prism.Ioc;
using Prism.Navigation;
using Xunit;

namespace DeviceAppEvo.Tests.Views
{
    /// <summary>The rules of Dorrivan.DeviceAppEvo.Views that the device and assistant pages rest on.</summary>
    [Collection(PhoneState.Name)]
    public class DevicesTests
    {
        /// <summary>
        /// Several states share one image. Drying shows the running image, and EventBlocked shows
        /// the error image with the Malfunction text.
        /// </summary>
        [Theory]
        [InlineData(DeviceState.Standby, "State_Standby.png", "[State_Standby]")]
        [InlineData(DeviceState.ConnectionLost, "State_NotConnected.png", "[State_NotConnected]")]
        [InlineData(DeviceState.Drying, "State_Running.png", "[State_Running]")]
        [InlineData(DeviceState.SterilizationCancelled, "State_Program_NOK.png", "[Cancelled]")]
        [InlineData(DeviceState.DeviceWarning, "State_Warning.png", "[State_Warning]")]
        [InlineData(DeviceState.EventBlocked, "State_Error.png", "[Malfunction]")]
        [InlineData(DeviceState.CycleEnd, "State_Program_OK.png", "[ProgramFinished]")]
        public void Status_image_and_text_follow_the_state(DeviceState state, string image, string text)
        {
            var status = new StatusUiRepresentation(new KeyLocalizer(), DomainData.Load().Resolve<IProgramResultProvider>());
            // Every row uses the same result code, so only the state varies between rows.
            var device = new Device { State = state, ProgramResultCode = 1 };

            Assert.Equal((image, text), (status.StatusImageSource(device), status.StatusText(device)));
        }

        [Theory]
        [InlineData(AssistantMode.Full, "../../AssistantSearchDevicePage", false)]
        [InlineData(AssistantMode.ConnectMelaviewToArchiveSealChecks, null, true)]
        public void After_the_MELAview_connects_the_assistant_searches_devices_or_returns_to_archive(AssistantMode mode, string page, bool archive)
        {
            using var phone = Phone.Start(Directory.CreateTempSubdirectory().FullName, PhoneHost.Program.CreateApp);
            var app = ((Dorrivan.DeviceAppEvo.App)phone.App).Container;
            app.Resolve<AssistantModeProvider>().AssistantMode = mode;
            (string page, INavigationParameters parameters) next = (null, null);

            // The first callback receives a page and parameters to navigate on. The second
            // receives only parameters to return with, so the test records its page as null.
            app.Resolve<IAssistantPageProvider>().CheckNavigationAfterMelaviewConnection((p, parameters) => next = (p, parameters), parameters => next = (null, parameters));

            // Missing parameters count as archive false. Full mode goes two levels up to the
            // device search page.
            Assert.Equal((page, archive), (next.page, next.parameters?.GetValue<bool>("archive") ?? false));
        }
    }
}
