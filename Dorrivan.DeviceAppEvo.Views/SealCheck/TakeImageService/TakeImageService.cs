/*
 * TakeImage creates a completion source, starts Capture without awaiting it and returns that
 * source's task. Capture completes the task with the processed bytes, as cancelled for a null
 * photo, or with the exception thrown. Because every completion uses a Try method, whichever comes
 * first between Capture and CancelTakeImage decides the outcome, and the later one changes
 * nothing.
 */
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Views.SealCheck.ImageProcessor;
using Plugin.Media.Abstractions;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck.TakeImageService
{
    /// <summary>
    /// Takes a photo with the phone's camera and hands back its processed bytes. A capture the
    /// user cancels, or one that CancelTakeImage aborts, ends as a cancelled task.
    /// </summary>
    public class TakeImageService : ITakeImageService
    {
        private readonly IMedia _media;
        private readonly IImageProcessor _imageProcessor;
        /// <summary>
        /// Only the latest request is kept, so after a second TakeImage, CancelTakeImage reaches
        /// only the newer one.
        /// </summary>
        private TaskCompletionSource<byte[]> _pendingImage;

        public TakeImageService(IMedia media, IImageProcessor imageProcessor)
        {
            _media = media;
            _imageProcessor = imageProcessor;
        }

        public Task<byte[]> TakeImage()
        {
            // Passed to Capture as a local, so each capture completes its own request even if the
            // field has been replaced.
            var pendingImage = new TaskCompletionSource<byte[]>();
            _pendingImage = pendingImage;
            Capture(pendingImage);

            return pendingImage.Task;
        }

        public void CancelTakeImage()
        {
            // The null check makes this a no-op before the first TakeImage.
            _pendingImage?.TrySetCanceled();
        }

        /// <summary>
        /// Async void, so the catch below is what carries a failure onto the returned task.
        /// </summary>
        private async void Capture(TaskCompletionSource<byte[]> pendingImage)
        {
            try
            {
                using (var photo = await _media.TakePhotoAsync())
                {
                    if (photo == null)
                    {
                        pendingImage.TrySetCanceled();
                        return;
                    }

                    // Decoding and scaling run on the thread pool; the photo stays inside the
                    // using until they finish.
                    var image = await Task.Run(() => _imageProcessor.ProcessImage(photo));
                    pendingImage.TrySetResult(image);
                }
            }
            catch (System.Exception exception)
            {
                pendingImage.TrySetException(exception);
            }
        }
    }
}
