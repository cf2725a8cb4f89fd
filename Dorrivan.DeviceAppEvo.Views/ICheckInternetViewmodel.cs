/*
 * Settable connectivity flag, so other code can push the network state in.
 */
namespace Dorrivan.DeviceAppEvo.Views
{
    public interface ICheckInternetViewmodel
    {
        bool IsConnected
        {
            get; set;
        }
    }
}
