/*
 * Builds the fixed list of side menu entries once, in the constructor. Group headers and entry
 * names are looked up in the string localizer at that moment and are not looked up again later.
 */
using System.Collections.Generic;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Menu
{
    /// <summary>
    /// The app's top pages in the side menu: the devices and what is done with them, then help
    /// and service.
    /// </summary>
    public class MenuLoader : IMenuLoader
    {
        public MenuLoader(IStringLocalizer stringLocalizer)
        {
            var devices = stringLocalizer.GetString("MenuGroup_Devices");
            var service = stringLocalizer.GetString("MenuGroup_Service");

            // Each entry's automation id is its page name plus "MenuItem"; for example,
            // "ContactPage" gives "ContactPageMenuItem".
            MenuItem Item(string nameKey, string page, string group) =>
                new MenuItem { Name = stringLocalizer.GetString(nameKey), Page = page, Group = group, AutomationId = page + "MenuItem" };

            // The order matters: the menu view model groups entries by header text and keeps the
            // order of first appearance, so the devices group comes before the service group.
            MenuItems = new[]
            {
                Item("DevicesMenuItem", "DevicesPage", devices),
                Item("SealChecksTitle", "SealCheckListPage", devices),
                Item("Troubleshooting_Title", "TroubleshootingPage", devices),
                Item("Manuals", "ManualsPage", service),
                Item("Tutorials", "TutorialsPage", service),
                Item("ContactMenuItem", "ContactPage", service),
                Item("Settings_Title", "SettingsPage", service),
                Item("ImprintMenuItem", "ImprintPage", service),
                Item("PrivacyStatement", "PrivacyStatementPage", service)
            };
        }

        public IReadOnlyList<MenuItem> MenuItems { get; }
    }
}
