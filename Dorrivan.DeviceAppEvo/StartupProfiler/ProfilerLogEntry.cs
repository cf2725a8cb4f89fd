/*
 * Times one named section, starting from construction, and formats it as a tab-indented line. For
 * example, section "Init" at level 2 after 150 ms gives two tabs followed by "Init: 150 ms". Text
 * reads the elapsed time when it is called, so it keeps growing until Stop. Stopping an entry
 * twice throws.
 */
using System.Diagnostics;

namespace Dorrivan.DeviceAppEvo.StartupProfiler
{
    public class ProfilerLogEntry
    {
        private readonly int _indendationLevel;

        private readonly string _section;
        private readonly Stopwatch _stopwatch;

        public ProfilerLogEntry(string section, int indendationLevel = 0)
        {
            _section = section;
            _indendationLevel = indendationLevel;
            _stopwatch = Stopwatch.StartNew();
        }

        public string Text => $"{Indendation}{_section}: {_stopwatch.ElapsedMilliseconds} ms";

        private string Indendation => new string('\t', _indendationLevel);

        public void Stop()
        {
            if (!_stopwatch.IsRunning)
            {
                throw new System.InvalidOperationException("Is already stopped.");
            }

            _stopwatch.Stop();
        }
    }
}
