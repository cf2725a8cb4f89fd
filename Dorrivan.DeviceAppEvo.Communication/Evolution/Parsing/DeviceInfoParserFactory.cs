/*
 * Builds a DeviceInfoParser with one element parser for each known element name, each bound to the
 * Device property it fills. The value kinds are whole numbers, trimmed text, durations, a nullable
 * number, decimal values and a date. The program result and the device state have their own
 * parsers. All parsers that wrap errors share one ParseExceptionHelper, and names missing from the
 * table fall through to a NullObjectElementParser. Each Create call returns a new parser with its
 * own table, so separate callers get separate parse state.
 */
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing
{
    internal class DeviceInfoParserFactory : IDeviceInfoParserFactory
    {
        public IDeviceInfoParser Create()
        {
            var exceptionHelper = new ParseExceptionHelper();

            // Keys in this initializer must be unique; a duplicate would make Dictionary.Add throw
            // ArgumentException when Create runs.
            return new DeviceInfoParser(new Dictionary<string, IDeviceInfoElementParser>
            {
                { "x100", new IntElementParser("ManufacturingYear", exceptionHelper) },
                { "x110", new StringElementParser("TypeShorthand") },
                { "x120", new IntElementParser("ManufacturingNumber", exceptionHelper) },
                { "x130", new IntElementParser("ProgramNumber", exceptionHelper) },
                { "x140", new StringElementParser("ProgramName") },
                { "x150", new IntElementParser("ProgramStepNumber", exceptionHelper) },
                { "x160", new StringElementParser("ProgramStepName") },
                { "x170", new TimeSpanParser("ProgramProgress", exceptionHelper) },
                { "x180", new ProgramResultElementParser() },
                { "x190", new NullableIntElementParser("EventNumber", exceptionHelper) },
                { "x200", new StringElementParser("EventText") },
                { "x210", new StringElementParser("EventBodyText") },
                { "x220", new TimeSpanParser("ProgramDuration", exceptionHelper) },
                { "x230", new IntElementParser("BatchesTotal", exceptionHelper) },
                { "x240", new IntElementParser("BatchesSuccessful", exceptionHelper) },
                { "x250", new IntElementParser("BatchesDay", exceptionHelper) },
                { "x260", new FloatElementParser("PressureInBar", exceptionHelper) },
                { "x270", new FloatElementParser("TemperatureInDegreeCelsius", exceptionHelper) },
                { "x280", new DeviceStateElementParser() },
                { "x290", new StringElementParser("ProgramRemaining") },
                { "x300", new IntElementParser("MaintenanceCounter", exceptionHelper) },
                { "x310", new DateElementParser("MaintenanceDate", exceptionHelper) }
            }, new NullObjectElementParser());
        }
    }
}
