namespace Dorrivan.Libs.App.Images.Contracts
{
    /// <summary>
    /// Image files by name, kept in the app's image folder.
    /// </summary>
    public interface IImageProvider
    {
        /// <summary>
        /// The extension comes without a leading dot.
        /// </summary>
        string CreateUniqueImageFileName (string extension);

        byte[] ReadImage (string fileName);

        void SaveImage (string fileName, byte[] data);

        void DeleteImage (string fileName);
    }
}
