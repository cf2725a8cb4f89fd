/*
 * Creates ResourceDocumentProvider instances for embedded resources, using the assembly and
 * namespace given at construction unless a call supplies its own. The Try variants return a
 * provider only when the resource exists, and otherwise return false with a null provider, while
 * CreateDocument returns one without checking.
 */
using System.Reflection;
using Dorrivan.Libs.App.FileIO.Contracts;

namespace Dorrivan.Libs.App.FileIO
{
    public class ResourceXDocumentFactory : IResourceXDocumentFactory
    {
        private readonly Assembly _assembly;
        private readonly string _namespace;

        public ResourceXDocumentFactory(Assembly assembly, string @namespace)
        {
            _assembly = assembly;
            _namespace = @namespace;
        }

        public bool TryCreateDocument(string fileName, out IXDocumentProvider xDocumentProvider)
        {
            return TryCreateDocument(_assembly, _namespace, fileName, out xDocumentProvider);
        }

        public IXDocumentProvider CreateDocument(string fileName)
        {
            return CreateDocument(_assembly, _namespace, fileName);
        }

        public bool TryCreateDocument(Assembly assembly, string @namespace, string fileName, out IXDocumentProvider xDocumentProvider)
        {
            var provider = new ResourceDocumentProvider(assembly, @namespace, fileName);
            if (provider.Exists())
            {
                xDocumentProvider = provider;
                return true;
            }
            xDocumentProvider = null;
            return false;
        }

        public IXDocumentProvider CreateDocument(Assembly assembly, string @namespace, string fileName)
        {
            // No existence check is made here, so a missing resource shows up only later as a
            // FileNotFoundException from a read or copy.
            return new ResourceDocumentProvider(assembly, @namespace, fileName);
        }
    }
}
