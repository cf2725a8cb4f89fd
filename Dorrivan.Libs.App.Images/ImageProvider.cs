/*
 * Saves, reads, names and deletes image files in the folder given by the injected platform values,
 * joining each bare file name onto that folder path. Callers can get a fresh name from
 * CreateUniqueImageFileName and then pass it to SaveImage.
 */
using System;
using System.IO;
using Dorrivan.Libs.App.Images.Contracts;
using Dorrivan.Libs.App.PlatformValues.Contracts;

namespace Dorrivan.Libs.App.Images
{
    class ImageProvider : IImageProvider
    {
        private readonly IPlatformValues _platformValues;

        public ImageProvider (IPlatformValues platformValues)
        {
            _platformValues = platformValues;
        }

        public string CreateUniqueImageFileName (string extension)
        {
            string fileName;

            // Draws new GUID names until none is taken in the image folder; the extension goes in
            // without its dot, so "png" gives "<guid>.png".
            do
            {
                fileName = $"{Guid.NewGuid().ToString()}.{extension}";
            } while (File.Exists(Path.Combine(_platformValues.ImageFolderPath, fileName)));

            return fileName;
        }

        public byte[] ReadImage (string fileName)
        {
            string filePath = Path.Combine(_platformValues.ImageFolderPath, fileName);
            return File.ReadAllBytes(filePath);
        }

        public void SaveImage (string fileName, byte[] data)
        {
            // A null payload is ignored silently and leaves any existing file untouched.
            if (data == null)
                return;

            // Makes the folder on first save; does nothing if it already exists.
            Directory.CreateDirectory(_platformValues.ImageFolderPath);

            string filePath = Path.Combine(_platformValues.ImageFolderPath, fileName);
            File.WriteAllBytes(filePath, data);
        }

        public void DeleteImage (string fileName)
        {
            // Blank names are skipped, so a Path.Combine result equal to the folder itself is
            // never passed to File.Delete.
            if (string.IsNullOrWhiteSpace(fileName))
                return;

            string filePath = Path.Combine(_platformValues.ImageFolderPath, fileName);
            File.Delete(filePath);
        }
    }
}
