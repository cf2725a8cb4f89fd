/*
 * Builds a Xamarin view for a device's status; the alias makes Device mean the core type, not
 * Xamarin.Forms.Device.
 */
using Xamarin.Forms;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus
{
    public interface IProgramStatusViewFactory
    {
        View CreateViewForProgramStatus(Device deviceStatus);
    }
}
