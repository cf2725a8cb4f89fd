/*
 * States of a floating action menu: Unknown, two in-between states and two settled ones.
 */
namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    public enum FloatingActionMenuState
    {
        Unknown,
        Opening,
        Closing,
        Opened,
        Closed
    }
}
