using System.Reflection;

namespace Dorrivan.Libs.App.FileIO.Contracts
{
    /// <summary>
    /// Documents embedded in an assembly; the forms without an assembly use the factory's own
    /// assembly and namespace.
    /// </summary>
    public interface IResourceXDocumentFactory
    {
        bool TryCreateDocument(string fileName, out IXDocumentProvider xDocumentProvider);

        IXDocumentProvider CreateDocument(string fileName);

        bool TryCreateDocument(Assembly assembly, string @namespace, string fileName, out IXDocumentProvider xDocumentProvider);

        IXDocumentProvider CreateDocument(Assembly assembly, string @namespace, string fileName);
    }
}
