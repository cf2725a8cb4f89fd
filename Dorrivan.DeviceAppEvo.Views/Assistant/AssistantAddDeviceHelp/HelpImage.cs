/*
 * Holds one help image path and its caption text for display.
 */
namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp
{
    public class HelpImage
    {
        public string Image { get; set; }
        public string Text { get; set; }
    }
}
