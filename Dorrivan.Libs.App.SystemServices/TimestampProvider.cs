/*
 * Returns the device's current local time, so values follow time zone and clock changes.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using System;

namespace Dorrivan.Libs.App.SystemServices
{
    public class TimestampProvider : ITimestampProvider
    {
        public TimestampProvider()
        {
        }

        public DateTime GetTimestamp()
        {
            return DateTime.Now;
        }
    }
}
