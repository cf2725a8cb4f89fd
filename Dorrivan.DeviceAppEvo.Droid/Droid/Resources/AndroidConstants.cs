/*
 * Holds one static Android constant, the share action identifier, set to 1.
 */
namespace Dorrivan.DeviceAppEvo.Droid.Resources
{
    internal static class AndroidConstants
    {
        public static readonly int ActionShareIdentifier = 1;
    }
}
