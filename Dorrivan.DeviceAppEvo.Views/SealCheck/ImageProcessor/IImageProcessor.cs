/*
 * Turns a captured MediaFile into bytes and rotates image bytes in either direction.
 */
using Plugin.Media.Abstractions;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck.ImageProcessor
{
    public interface IImageProcessor
    {
        byte[] ProcessImage(MediaFile mediaFile);
        byte[] Rotate(byte[] imageData, RotationDirection direction);
    }
}
