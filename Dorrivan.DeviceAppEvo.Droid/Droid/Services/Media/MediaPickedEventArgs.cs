/*
 * Carries the outcome of a media pick request under its request id: an error, a cancellation, or
 * one or more picked MediaFile objects. ToTask turns that outcome into an already-completed
 * Task<MediaFile>, so awaiting code gets null on cancel, the stored exception on error, or the
 * first picked file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Dorrivan.DeviceAppEvo.Droid.Services.Media
{
    internal class MediaPickedEventArgs : EventArgs
    {
        public MediaPickedEventArgs(int id, Exception error)
        {
            RequestId = id;
            // An error outcome needs a non-null exception; IsCanceled stays false and Media stays
            // null.
            Error = error ?? throw new ArgumentNullException(nameof(error));
        }

        public MediaPickedEventArgs(int id, bool isCanceled, MediaFile media = null)
        {
            RequestId = id;
            IsCanceled = isCanceled;

            if (!IsCanceled && media == null)
            {
                throw new ArgumentNullException(nameof(media));
            }

            // Even a cancel with no media yields a one-item list, e.g. new(5, true) gives
            // Media.Count 1 holding null.
            Media = new List<MediaFile> { media };
        }

        public MediaPickedEventArgs(int id, bool isCanceled, List<MediaFile> medias)
        {
            RequestId = id;
            IsCanceled = isCanceled;

            if (!IsCanceled && medias == null)
            {
                throw new ArgumentNullException(nameof(medias));
            }

            Media = medias;
        }

        public int RequestId { get; private set; }

        public bool IsCanceled { get; private set; }

        public Exception Error { get; private set; }

        public List<MediaFile> Media { get; private set; }

        public Task<MediaFile> ToTask()
        {
            var completionSource = new TaskCompletionSource<MediaFile>();

            if (IsCanceled)
            {
                completionSource.SetResult(null);
            }
            else if (Error != null)
            {
                completionSource.SetException(Error);
            }
            else
            {
                // Only the first file of a multi-file pick is returned, or null if the list is
                // empty.
                completionSource.SetResult(Media.FirstOrDefault());
            }

            return completionSource.Task;
        }
    }
}
