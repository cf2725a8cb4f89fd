/*
 * Profiler output that discards every entry; WriteLogEntry does nothing.
 */
namespace Dorrivan.DeviceAppEvo.StartupProfiler
{
    public class DebugProfilerOutput : IProfilerOutput
    {
        public void WriteLogEntry(ProfilerLogEntry profilerLogEntry)
        {
        }

        public DebugProfilerOutput()
        {
        }
    }
}
