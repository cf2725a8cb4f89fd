/*
 * Looks up device type mappings by shorthand or by troubleshooting shorthand. The XML comes from
 * the IXDocumentProvider registered under the name "DeviceMappings" and is parsed once per
 * instance, on the first lookup, through a Lazy. Both lookups trim the argument, return the first
 * match and throw DeviceMappingException when nothing matches.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.Libs.App.FileIO.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo.Devices
{
    class DeviceTypeMapper: IDeviceTypeMapper
    {
        private readonly IXDocumentProvider _xDocumentProvider;
        private readonly DeviceMappingParser _deviceMappingParser;
        /// <summary>
        /// Lazy&lt;T&gt; with a factory is thread-safe by default and caches an exception thrown by
        /// the factory, so a failed parse is rethrown on every later lookup.
        /// </summary>
        private readonly Lazy<DeviceTypeMapping[]> _deviceMappings;
        private readonly DeviceMappingExceptionHelper _exceptionHelper;

        public DeviceTypeMapper([Dependency("DeviceMappings")]IXDocumentProvider xDocumentProvider, DeviceMappingParser deviceMappingParser, DeviceMappingExceptionHelper exceptionHelper)
        {
            _xDocumentProvider = xDocumentProvider;
            _deviceMappingParser = deviceMappingParser;
            _exceptionHelper = exceptionHelper;
            _deviceMappings = new Lazy<DeviceTypeMapping[]>(ParseDeviceMappings);
        }

        public DeviceTypeMapping GetMappingByShorthand(string typeShorthand)
        {
            // Only the argument is trimmed; stored shorthands are compared as parsed and
            // case-sensitively.
            DeviceTypeMapping mapping = _deviceMappings.Value.FirstOrDefault(candidate => candidate.Shorthand == typeShorthand.Trim());
            if( mapping == null )
            {
                _exceptionHelper.ThrowForShorthandNotAvailable(typeShorthand);
            }

            return mapping;
        }

        public DeviceTypeMapping GetMappingByTroubleshootingShorthand(string typeShorthand)
        {
            DeviceTypeMapping mapping = _deviceMappings.Value.FirstOrDefault(candidate => candidate.TroubleshootingShorthand == typeShorthand.Trim());
            if( mapping == null )
            {
                _exceptionHelper.ThrowForShorthandNotAvailable(typeShorthand);
            }
            return mapping;
        }

        private DeviceTypeMapping[] ParseDeviceMappings()
        {
            XDocument document = _xDocumentProvider.GetXDocument();
            return _deviceMappingParser.ParseFromXDocument(document);
        }
    }
}
