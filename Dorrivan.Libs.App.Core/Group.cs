/*
 * A List that starts with a copy of the given items and tags them with a header fixed at
 * construction.
 */
using System.Collections.Generic;

namespace Dorrivan.Libs.App.Core
{
    public class Group<T> : List<T>
    {
        public Group(IEnumerable<T> collection, string groupHeader) : base(collection)
        {
            GroupHeader = groupHeader;
        }

        #region Properties

        public string GroupHeader { get; }

        #endregion
    }
}
