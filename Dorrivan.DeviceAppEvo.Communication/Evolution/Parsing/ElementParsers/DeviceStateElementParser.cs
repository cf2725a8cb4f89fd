/*
 * Reads a numeric state code from the element text and writes the matching DeviceState onto the
 * device it was given, which it then returns. Several codes share one state, and any code without
 * a case maps to Operational.
 */
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal class DeviceStateElementParser : IDeviceInfoElementParser
    {
        public Device ParseDeviceInfoElement(XElement element, Device originalDevice)
        {
            var stateCode = ParseRawValue(element);

            var deviceState = GetDeviceState(stateCode);

            originalDevice.State = deviceState;

            return originalDevice;
        }

        private int ParseRawValue(XElement element)
        {
            // Errors are not wrapped: for empty, non-numeric or out-of-range text, the
            // FormatException or OverflowException from int.Parse passes out of ParseFromStream as
            // it is.
            return int.Parse(element.Value);
        }

        private DeviceState GetDeviceState(int rawValue)
        {
            switch (rawValue)
            {
                case 1:
                    return DeviceState.Heating;
                case 2:
                case 40:
                    return DeviceState.PreVacuum;
                case 3:
                case 41:
                    return DeviceState.AfterVacuum;
                case 4:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    return DeviceState.Sterilizing;
                case 6:
                case 11:
                    return DeviceState.SterilizationFinished;
                case 9:
                case 13:
                    return DeviceState.SterilizationCancelled;
                case 20:
                    return DeviceState.Drying;
                case 21:
                    return DeviceState.ProgramFinished;
                case 14:
                case 15:
                    return DeviceState.Malfunction;
                case 65534:
                case 65535:
                    return DeviceState.NotAvailable;
                // Covers every code without a case; for example 0, 16 and -1 all yield
                // Operational.
                default:
                    return DeviceState.Operational;
            }
        }
    }
}
