/*
 * Sink to which StartupProfiler.WriteToLog passes each recorded entry.
 */
namespace Dorrivan.DeviceAppEvo.StartupProfiler
{
    public interface IProfilerOutput
    {
        void WriteLogEntry(ProfilerLogEntry profilerLogEntry);
    }
}
