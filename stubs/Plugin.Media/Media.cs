// Stand-in for Xam.Plugin.Media: the phone camera, which takes the picture the phone host has laid ready.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        /// <summary>The photo taken, or null when the user cancelled.</summary>
        Task<MediaFile> TakePhotoAsync();
    }

    public class MediaFile : IDisposable
    {
        private readonly Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => _streamGetter();

        public void Dispose()
        {
        }
    }
}

namespace Plugin.Media
{
    public class MediaImplementation : IMedia
    {
        /// <summary>Phone host hook: the image file the camera takes next; null makes the user cancel.</summary>
        public static string PictureToReturn { get; set; }

        public Task<MediaFile> TakePhotoAsync()
        {
            var path = PictureToReturn;
            return Task.FromResult(path == null ? null : new MediaFile(path, () => File.OpenRead(path)));
        }
    }
}
