using System.IO;
using System.Xml.Linq;
using Dorrivan.Libs.App.Documents.Contracts;

namespace Dorrivan.Libs.App.Documents
{
    /// <summary>
    /// Throws XmlException if the stream holds no well-formed XML.
    /// </summary>
    public class XDocumentLoader : IDocumentLoader<XDocument>
    {
        public XDocument LoadFromStream(Stream stream)
        {
            return XDocument.Load(stream);
        }
    }
}
