/*
 * TakePhoto starts a capture; outcomes arrive as image bytes, a cancellation, an exception, or one
 * of two permission failures.
 */
using System;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface ITakePhotoViewModel
    {
        event Action TakePhoto;
        void TakePhotoException(Exception e);
        void OnTakenPhoto(byte[] imageData);
        void TakePhotoCanceled();
        void TakePhotoPermissionDenied();
        void TakePhotoPermissionCannotBeGranted();
    }
}
