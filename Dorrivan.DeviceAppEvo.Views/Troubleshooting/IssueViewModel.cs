/*
 * Holds one device error for display. Its constructor parses the error into a
 * SectionedDeviceError, whose title, general cause and general solution it exposes. It also builds
 * the solution view models and copies the device fields. Image and ShowCallService are left for
 * the caller to set after creation.
 */
using System.Linq;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Views.Troubleshooting
{
    public class IssueViewModel
    {
        private readonly SectionedDeviceError _sectionedDeviceError;

        private IssueViewModel( DeviceError deviceError )
        {
            _sectionedDeviceError = SectionedDeviceError.FromDeviceError( deviceError );

            // ToArray runs the lazy Zip once, so the view keeps the same SolutionViewModel
            // instances and their toggle state.
            SolutionViewModels = _sectionedDeviceError.GetSolutionViewModels().ToArray();


            ErrorCode = deviceError.ErrorCode;
            // Only leading and trailing CR and LF characters are removed; spaces stay.
            Device = deviceError.Device.Trim( '\r', '\n' );
            DeviceLongName = deviceError.DeviceLongName;
        }

        private IssueViewModel()
        {
        }

        public string Device { get; }

        public string DeviceLongName { get; set; }

        public string ErrorCode { get; }

        public string GeneralCause
        {
            get => _sectionedDeviceError.GeneralCause;
        }

        public string GeneralSolution
        {
            get => _sectionedDeviceError.GeneralSolution;
        }

        public string Image { get; set; }

        public SolutionViewModel[] SolutionViewModels { get; }

        public string Title
        {
            get => _sectionedDeviceError.Title;
        }

        public bool ShowCallService { get; set; }

        public static IssueViewModel FromDeviceError( DeviceError deviceError )
        {
            return new IssueViewModel( deviceError );
        }
    }
}
