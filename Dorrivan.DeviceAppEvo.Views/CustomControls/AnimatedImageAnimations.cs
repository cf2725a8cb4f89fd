/*
 * Names two animation kinds for animated images, scale and rotate.
 */
namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    public enum AnimatedImageAnimations
    {
        Scale,
        Rotate
    }
}
