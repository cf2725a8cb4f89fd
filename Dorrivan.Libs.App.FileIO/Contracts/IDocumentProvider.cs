namespace Dorrivan.Libs.App.FileIO.Contracts
{
    public interface IDocumentProvider
    {
        /// <summary>
        /// Writes the document into the folder under its own file name; an existing file is kept
        /// unless overwrite is set.
        /// </summary>
        void CopyToFolder(string folder, bool overwrite);
    }
}
