/*
 * Wraps a HelpImage for display, exposing its image and text read-only along with a position index
 * supplied by the caller.
 */
namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp
{
    internal class HelpImageViewModel
    {
        private readonly HelpImage _helpImage;

        public HelpImageViewModel(HelpImage helpImage, int index)
        {
            Index = index;
            _helpImage = helpImage;
        }

        public string Image => _helpImage.Image;

        public int Index { get; }

        public string Text => _helpImage.Text;
    }
}
