/*
 * Abstracts the device model lookup so it can be substituted.
 */
namespace Dorrivan.Libs.App.SafeAreaInsets
{
    internal interface IDeviceInfo
    {
        string Model { get; }
    }
}
