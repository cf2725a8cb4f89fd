/*
 * Builds the list of valid device type shorthands in three steps: it reads the device-mappings XML
 * document, parses it into type mappings, and converts those mappings to shorthand strings. The
 * document is fetched and parsed again on every call, and no result is cached.
 */
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.Libs.App.FileIO.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo.Devices
{
    internal class ValidDeviceTypeShorthandsProvider
    {
        private readonly IXDocumentProvider _deviceMappings;
        private readonly DeviceMappingParser _mappingParser;
        private readonly DeviceMappingsToDeviceTypeShorthandsConverter _mappingsToTypeShorthandsConverter;

        /// <summary>
        /// The Dependency attribute makes Unity inject the XDocument provider registered under the
        /// name "DeviceMappings" rather than the unnamed default registration.
        /// </summary>
        public ValidDeviceTypeShorthandsProvider(
            [Dependency("DeviceMappings")]
            IXDocumentProvider deviceMappings,
            DeviceMappingParser mappingParser,
            DeviceMappingsToDeviceTypeShorthandsConverter mappingsToTypeShorthandsConverter)
        {
            _deviceMappings = deviceMappings;
            _mappingParser = mappingParser;
            _mappingsToTypeShorthandsConverter = mappingsToTypeShorthandsConverter;
        }
        
        public string[] GetValidDeviceTypeShorthands()
        {
            DeviceTypeMapping[] mappings = _mappingParser.ParseFromXDocument(_deviceMappings.GetXDocument());
            return _mappingsToTypeShorthandsConverter.ConvertToDeviceTypes(mappings);
        }
    }
}
