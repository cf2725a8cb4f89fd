using System.Windows.Input;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// One entry of a FloatingActionMenuView's menu.
    /// </summary>
    public class FloatingActionMenuItem
    {
        public string Label { get; set; }

        public Color Color { get; set; }

        public ICommand Command { get; set; }
    }
}
