/*
 * Contract that turns an XML document into a sequence of manuals.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dorrivan.Libs.App.Manuals.Contracts
{
	public interface IManualsListParser
	{
		IEnumerable<Manual> ParseManuals(XDocument document);
	}
}
