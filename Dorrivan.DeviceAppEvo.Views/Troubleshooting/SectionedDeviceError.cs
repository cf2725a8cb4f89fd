/*
 * Pairs the parsed cause text and solution text of one device error. Title and general cause come
 * from the cause text, and the general solution comes from the solution text. Explicit sections
 * are matched by position into SolutionViewModels.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.Libs.App.Core;


namespace Dorrivan.DeviceAppEvo.Views.Troubleshooting
{
    public class SectionedDeviceError
    {
        private DeviceErrorSection CauseSection { get; set; } = new DeviceErrorSection();

        private DeviceErrorSection SolutionSection { get; set; } = new DeviceErrorSection();

        public string GeneralCause
        {
            get => CauseSection.GeneralSection;
        }

        public string GeneralSolution
        {
            get => SolutionSection.GeneralSection;
        }

        public string Title
        {
            get => CauseSection.Title;
        }

        public static SectionedDeviceError FromDeviceError( DeviceError deviceError )
        {
            return new SectionedDeviceError
            {
                CauseSection    = DeviceErrorSection.FromString( deviceError.CauseDescription ),
                SolutionSection = DeviceErrorSection.FromString( deviceError.SolutionDescription )
            };
        }

        public IEnumerable<SolutionViewModel> GetSolutionViewModels()
        {
            // Zip stops at the shorter sequence. If the cause has sections a), b) and c) but the
            // solution only a) and b), two view models result and the third cause is dropped.
            // Cause sections and prefaces always have equal length. The result is lazy, so each
            // enumeration creates new view models.
            return CauseSection.ExplicitSections.Zip( CauseSection.SectionPrefaces, ( cause, preface ) => new { cause, preface } )
                .Zip( SolutionSection.ExplicitSections, ( causeWithPreface, solution ) => SolutionViewModel.CreateFromCauseAndSolution(
                          causeWithPreface.cause, solution,
                          causeWithPreface.preface ) );
        }
    }
}
