using System.Linq;

namespace Dorrivan.DeviceAppEvo
{
    /// <summary>
    /// The rule for an IPv4 address typed by the user: four dot-separated numbers from 0 to 255,
    /// not all of them 0.
    /// </summary>
    public class IpAddressValidator
    {
        public bool IsValidIpAddress(string s)
        {
            if (s == null)
            {
                return false;
            }

            string[] parts = s.Split('.');
            return
                parts.Length == 4 &&
                parts.All(part => int.TryParse(part, out int _)) &&
                parts.All(part =>
                {
                    int i = int.Parse(part);
                    return 0 <= i && i <= 255;
                }) &&
                parts.Any(part => int.Parse(part) != 0)
            ;
        }
    }
}
