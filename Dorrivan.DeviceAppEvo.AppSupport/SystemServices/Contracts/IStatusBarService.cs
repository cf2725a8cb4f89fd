using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.SystemServices.Contracts;

/// <summary>
/// Colours the phone's status bar.
/// </summary>
public interface IStatusBarService
{
    void ChangeColor(Color color);
}
