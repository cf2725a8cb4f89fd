/*
 * Turns a device's current state into a status image file name and a localized status text. Both
 * public members run the same private switch, so image and text follow the same rules. Only a
 * finished state looks past the state itself and asks the program result provider.
 */
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.Devices
{
    /// <summary>
    /// Status icon and text of a device, chosen by its state. DeviceState gives several names to
    /// one value, so the switch goes by the values; a finished program is told apart by its result.
    /// </summary>
    public class StatusUiRepresentation : IStatusUiRepresentation
    {
        private readonly IStringLocalizer _stringLocalizer;
        private readonly IProgramResultProvider _programResultProvider;

        public StatusUiRepresentation(IStringLocalizer stringLocalizer, IProgramResultProvider programResultProvider)
        {
            _stringLocalizer = stringLocalizer;
            _programResultProvider = programResultProvider;
        }

        /// <summary>
        /// Each call runs the switch again, so a finished device's result is asked for once for the
        /// image and once more for the text.
        /// </summary>
        public string StatusImageSource(Device device) => Representation(device).image;

        /// <summary>
        /// The second tuple item is a resource key, not display text; for example, Error gives the
        /// key "Malfunction", which the localizer resolves here.
        /// </summary>
        public string StatusText(Device device) => _stringLocalizer.GetString(Representation(device).textKey);

        private (string image, string textKey) Representation(Device device)
        {
            switch (device.State)
            {
                case DeviceState.NotConnected:
                case DeviceState.OfflineReconnecting:
                    // A device that is reconnecting after going offline is shown the same as one
                    // that is not connected.
                    return ("State_NotConnected.png", "State_NotConnected");
                case DeviceState.Running:
                    return ("State_Running.png", "State_Running");
                case DeviceState.Finished:
                    // A successful program gives the OK image; any other result gives the NOK
                    // image with its own text.
                    return _programResultProvider.WasProgramSuccessful(device)
                        ? ("State_Program_OK.png", "ProgramFinished")
                        : ("State_Program_NOK.png", "ProgramNotFinishedSuccessfully");
                case DeviceState.Interrupted:
                    // Uses the same NOK image as an unsuccessful program, but the text
                    // "Cancelled".
                    return ("State_Program_NOK.png", "Cancelled");
                case DeviceState.Warning:
                    return ("State_Warning.png", "State_Warning");
                case DeviceState.Error:
                    return ("State_Error.png", "Malfunction");
                // Any state not listed above falls back to standby.
                default:
                    return ("State_Standby.png", "State_Standby");
            }
        }
    }
}
