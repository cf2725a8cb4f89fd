/*
 * Reports the Java runtime heap in bytes: the maximum it may grow to, the amount currently
 * allocated, and the free part of that allocation.
 */
using Java.Lang;
using Dorrivan.Libs.App.Logging.Contracts;

namespace Dorrivan.DeviceAppEvo.Droid.Services
{
    public class MemoryService : IMemoryService
    {
        public MemoryInfo GetInfo()
        {
            return new MemoryInfo()
            {
                MaxMemory = Runtime.GetRuntime().MaxMemory(),
                FreeMemory = Runtime.GetRuntime().FreeMemory(),
                TotalMemory = Runtime.GetRuntime().TotalMemory()
            };
        }
    }
}
