/*
 * Records nested, named timing sections. Start creates an entry indented by the current depth and
 * then increments the depth; Stop stops that entry and decrements the depth. Entries are never
 * removed, so a section name can be used only once per profiler. Starting a name twice, or
 * stopping a name never started, throws. WriteToLog hands every entry to the output, including
 * sections still running.
 */
using System;
using System.Collections.Generic;

namespace Dorrivan.DeviceAppEvo.StartupProfiler
{
    public class StartupProfiler
    {
        private readonly IProfilerOutput _profilerOutput;
        private int _indendation;
        private readonly Dictionary<string, ProfilerLogEntry> _logEntries = new Dictionary<string, ProfilerLogEntry>();

        public StartupProfiler(IProfilerOutput profilerOutput)
        {
            _profilerOutput = profilerOutput;
        }

        public void Start(string section)
        {
            if (ContainsSection(section))
            {
                throw new InvalidOperationException("A section " + section + " has already been added.");
            }

            AddEntry(section);
        }

        public void Stop(string section)
        {
            if (!ContainsSection(section))
            {
                throw new InvalidOperationException("No section " + section + ". Please start the section first.");
            }

            _logEntries[section].Stop();
            // The depth drops whichever section is stopped, so nesting assumes stops mirror
            // starts. For example, Start A (level 0), Start B (level 1), Stop A, then Start C puts
            // C at level 1.
            _indendation--;
        }

        public void WriteToLog()
        {
            // Entries are written in Dictionary enumeration order, which isn't guaranteed to be
            // insertion order.
            foreach (var logEntry in _logEntries)
            {
                _profilerOutput.WriteLogEntry(logEntry.Value);
            }
        }
        
        private void AddEntry(string section)
        {
            _logEntries.Add(section, new ProfilerLogEntry(section, _indendation));
            _indendation++;
        }

        private bool ContainsSection(string section)
        {
            return _logEntries.ContainsKey(section);
        }
    }
}
