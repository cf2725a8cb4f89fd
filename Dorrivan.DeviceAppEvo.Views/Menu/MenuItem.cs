/*
 * Holds one menu entry as a value type: its label, icon and page names, color, group, automation
 * id, debug-only flag, and a nested list of child entries.
 */
using System.Collections.Generic;

using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Menu
{
    public struct MenuItem
    {
        public string Name { get; set; }
        public IReadOnlyList<MenuItem> SubItems { get; set; }
        public string IconName { get; set; }
        public string Page { get; set; }
        public Color Color { get; set; }
        public string Group { get; set; }
        public bool DebugOnly { get; set; }
        public string AutomationId { get; set; }
    }
}
