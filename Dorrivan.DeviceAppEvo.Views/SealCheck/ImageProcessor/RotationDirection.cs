/*
 * Direction argument for IImageProcessor.Rotate: clockwise or counterclockwise.
 */
namespace Dorrivan.DeviceAppEvo.Views.SealCheck.ImageProcessor
{
    public enum RotationDirection
    {
        Clockwise,
        CounterClockwise
    }
}
