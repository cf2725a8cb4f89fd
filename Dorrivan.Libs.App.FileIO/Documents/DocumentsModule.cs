/*
 * Registers XDocumentLoader as the IDocumentLoader<XDocument> in the Prism container, so a
 * resolved loader parses streams into XML documents; initialization does nothing.
 */
using System.Xml.Linq;
using Dorrivan.Libs.App.Documents.Contracts;
using Prism.Ioc;
using Prism.Modularity;

namespace Dorrivan.Libs.App.Documents
{
    public class DocumentsModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IDocumentLoader<XDocument>, XDocumentLoader>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
