/*
 * Names the two themes the app can use, Dark and Light.
 */
namespace Dorrivan.DeviceAppEvo
{
    public enum AppTheme
    {
        Dark,
        Light
    }
}
