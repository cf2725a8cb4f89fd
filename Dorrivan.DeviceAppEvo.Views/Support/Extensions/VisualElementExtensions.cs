using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Support.Extensions
{
    public static class VisualElementExtensions
    {
        private const int FocusAttempts = 5;
        private const int FocusRetryDelayInMilliseconds = 50;

        /// <summary>
        /// A focus request can be refused while another element is still giving up its focus (e.g.
        /// a closing picker), so it is repeated a few times, briefly apart, until the element has it.
        /// </summary>
        public static async Task ForceFocusElementAsync(this VisualElement element)
        {
            for (var attempt = 0; attempt < FocusAttempts && !element.Focus(); attempt++)
            {
                await Task.Delay(FocusRetryDelayInMilliseconds);
            }
        }
    }
}
