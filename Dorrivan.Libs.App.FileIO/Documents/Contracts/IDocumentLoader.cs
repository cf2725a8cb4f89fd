using System.IO;

namespace Dorrivan.Libs.App.Documents.Contracts
{
    /// <summary>
    /// Reads a document of type T from a stream, such as a downloaded file.
    /// </summary>
    public interface IDocumentLoader<T>
    {
        T LoadFromStream(Stream stream);
    }
}
