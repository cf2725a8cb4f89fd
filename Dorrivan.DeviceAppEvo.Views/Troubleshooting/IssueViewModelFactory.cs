/*
 * Builds an IssueViewModel from a DeviceError after enriching the error. A cause of "#Techniker#"
 * is replaced by localized contact-technician texts. The long device name is looked up through the
 * device type mapper. ShowCallService is set when that marker was found or the solution text
 * matches the technician regex injected under the Unity name "TechnicianPattern".
 */
using System.Text.RegularExpressions;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Globalization.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo.Views.Troubleshooting
{
    public class IssueViewModelFactory
    {
        private readonly IDeviceTypeMapper _deviceTypeMapper;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly string _technicianPattern;

        public IssueViewModelFactory( IStringLocalizer stringLocalizer, IDeviceTypeMapper deviceTypeMapper,
                                      [Dependency( "TechnicianPattern" )] string technicianPattern )
        {
            _stringLocalizer    = stringLocalizer;
            _deviceTypeMapper   = deviceTypeMapper;
            _technicianPattern  = technicianPattern;
        }

        public IssueViewModel FromDeviceError( DeviceError deviceError )
        {
            var contactTechnician = false;

            // The caller's DeviceError is modified in place; Trim lets the marker match even with
            // surrounding whitespace or line breaks.
            if( deviceError.CauseDescription.Trim() == "#Techniker#" )
            {
                deviceError.CauseDescription    = _stringLocalizer.GetString( "ContactTechnician" );
                deviceError.SolutionDescription = _stringLocalizer.GetString( "ContactTechnician_Detail" );
                contactTechnician               = true;
            }

            // This must run before IssueViewModel.FromDeviceError, because its constructor copies
            // DeviceLongName from the error.
            deviceError.DeviceLongName = _deviceTypeMapper.GetMappingByTroubleshootingShorthand( deviceError.Device ).FullTypeName;

            var viewModel = IssueViewModel.FromDeviceError( deviceError );

            // The regex is tested against the solution text after any replacement and can match
            // anywhere in it, ignoring case.
            viewModel.ShowCallService = contactTechnician || Regex.IsMatch( deviceError.SolutionDescription, _technicianPattern, RegexOptions.IgnoreCase );

            return viewModel;
        }
    }
}
