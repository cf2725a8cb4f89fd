/*
 * TakeImage yields image bytes asynchronously; CancelTakeImage stops a pending capture.
 */
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck.TakeImageService
{
    public interface ITakeImageService
    {
        Task<byte[]> TakeImage();
        void CancelTakeImage();
    }
}
