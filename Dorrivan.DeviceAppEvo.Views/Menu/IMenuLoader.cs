/*
 * Exposes the menu entries as a read-only, indexable list.
 */
using System.Collections.Generic;

namespace Dorrivan.DeviceAppEvo.Views.Menu
{
    public interface IMenuLoader
    {
        IReadOnlyList<MenuItem> MenuItems { get; }
    }
}
