/*
 * Stores an all-digit value as the numeric program result code and any other text as the program
 * result string, setting one of the two per element.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing.ElementParsers
{
    internal class ProgramResultElementParser : IDeviceInfoElementParser
    {
        public Device ParseDeviceInfoElement(XElement element, Device originalDevice)
        {
            try
            {
                // "123" sets ProgramResultCode, while "OK" or empty text sets ProgramResult. A
                // digit string too large for int matches the pattern but makes int.Parse throw,
                // and that error is wrapped below.
                if (Regex.IsMatch(element.Value, @"^\d+$"))
                    originalDevice.ProgramResultCode = int.Parse(element.Value);
                else
                    originalDevice.ProgramResult = element.Value;

                return originalDevice;
            }
            catch (Exception e)
            {
                throw new ParseException(message: "Parsing the device info element failed", innerException: e);
            }
        }
    }
}
