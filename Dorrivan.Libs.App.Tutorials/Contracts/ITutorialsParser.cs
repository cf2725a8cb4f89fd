/*
 * Contract for parsing a tutorials XDocument into an array of Group<Tutorial>.
 */
using System.Xml.Linq;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.Libs.App.Tutorials.Contracts
{
    public interface ITutorialsParser
    {
        Group<Tutorial>[] ParseTutorials(XDocument document);
    }
}
