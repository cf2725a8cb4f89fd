/*
 * Turns an XML document into safe area inset records, one record per listed phone type.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

namespace Dorrivan.Libs.App.SafeAreaInsets
{
    internal interface ISafeAreaInsetsParser
    {
        IEnumerable<Contracts.SafeAreaInsets> ParseSafeAreaInsets(XDocument document);
    }
}
