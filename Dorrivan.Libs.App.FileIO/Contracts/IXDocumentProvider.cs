/*
 * A document that can be copied into a folder and read as XML.
 */
using System.Xml.Linq;

namespace Dorrivan.Libs.App.FileIO.Contracts
{
    public interface IXDocumentProvider : IDocumentProvider
    {
        XDocument GetXDocument();
    }
}
