/*
 * Treats two seal checks as equal only when both have a non-blank Location made of exactly the
 * same characters, case included.
 */
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    public class SealCheckLocationEqualityComparer : IEqualityComparer<SealCheck>
    {
        public bool Equals(SealCheck x, SealCheck y)
        {
            if (string.IsNullOrWhiteSpace(x?.Location) || string.IsNullOrWhiteSpace(y?.Location))
            {
                return false;
            }

            return x.Location.Equals(y.Location);
        }

        public int GetHashCode(SealCheck obj)
        {
            // A constant hash puts every check in one bucket, so Distinct decides purely through
            // Equals.
            return 0;
        }
    }
}
