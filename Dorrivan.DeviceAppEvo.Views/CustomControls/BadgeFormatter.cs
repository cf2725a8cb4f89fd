/*
 * Turns a count into badge text: 0 gives empty, 10 or more gives " 10+ ", and other values print
 * as they are.
 */
namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    public class BadgeFormatter
    {
        public string FormatNumber(int n)
        {
            if (n == 0)
                return string.Empty;

            return n >= 10 ? " 10+ " : n.ToString();
        }
    }
}
