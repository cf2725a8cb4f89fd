/*
 * Maps a device's current state to a newly built Xamarin.Forms view, with its view model set as
 * the binding context, for showing device or program status. A single switch on the device state
 * picks the view. A finished program takes a second step that asks the result provider whether the
 * run succeeded. The three injected dependencies are kept for the factory's lifetime and passed
 * only to the view models that take them. Every non-null result is a new pair of view and view
 * model.
 */
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Views.Devices;
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.DeviceStatusNotConnected;
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.DeviceStatusStandby;
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramResultError;
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramResultSuccess;
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusError;
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusRunning;
using Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusWarning;
using Dorrivan.Libs.App.Configuration.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using System.Diagnostics.CodeAnalysis;
using Unity;
using Xamarin.Forms;
using Device = Dorrivan.DeviceAppEvo.Core.Device;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus
{
    public class ProgramStatusViewFactory : IProgramStatusViewFactory
    {
        private readonly IStatusUiRepresentation _statusUiRepresentation;
        /// <summary>
        /// Unity resolves this under the named registration "DeviceImages_LargeDictionary". It is
        /// passed to the not-connected and standby view models.
        /// </summary>
        private readonly IConfigDictionary<string> _deviceImagesDictionary;
        private readonly IProgramResultProvider _programResultProvider;

        public ProgramStatusViewFactory(
            IStatusUiRepresentation statusUiRepresentation,
            [Unity.Dependency("DeviceImages_LargeDictionary")]
            IConfigDictionary<string> deviceImagesDictionary,
            IProgramResultProvider programResultProvider)
        {
            _statusUiRepresentation = statusUiRepresentation;
            _deviceImagesDictionary = deviceImagesDictionary;
            _programResultProvider = programResultProvider;
        }

        /// <summary>
        /// Some states that lead to the standby view are listed even though default already covers
        /// them, and that is what the suppressed redundant-label warning refers to.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantCaseLabel")]
        public View CreateViewForProgramStatus( Device deviceStatus )
        {
            // A null device gives a null view instead of an exception, so callers must handle
            // null.
            if (deviceStatus == null)
            {
                return null;
            }

            switch (deviceStatus.State)
            {
                case DeviceState.NotConnected:
                    return new DeviceStatusNotConnectedView()
                    {
                        BindingContext = new DeviceStatusNotConnectedViewViewModel( _deviceImagesDictionary )
                    };
                case DeviceState.Standby:
                case DeviceState.Ready:
                case DeviceState.PurificationRunning:
                case DeviceState.PurificationWarnings:
                    return new DeviceStatusStandbyView
                    {
                        BindingContext =
                            new DeviceStatusStandbyViewViewmodel( _deviceImagesDictionary, _statusUiRepresentation )
                    };
                case DeviceState.Running:
                    return new ProgramStatusRunningView()
                    {
                        BindingContext = new ProgramStatusRunningViewViewModel()
                    };
                // Finished is the only state whose view depends on more than the state: the
                // outcome is looked up separately.
                case DeviceState.Finished:
                    return GetProgramFinishedView( deviceStatus );
                // The Error state shows the same error view and view model type as a finished
                // program that did not succeed.
                case DeviceState.Error:
                    return new ProgramResultErrorView()
                    {
                        BindingContext = new ProgramResultViewModel()
                    };
                // Warning and Interrupted both bind an ErrorWarningViewModel but use different
                // views to present it.
                case DeviceState.Warning:
                    return new ProgramStatusWarningView
                    {
                        BindingContext = new ErrorWarningViewModel()
                    };
                case DeviceState.Interrupted:
                    return new ProgramStatusErrorView
                    {
                        BindingContext = new ErrorWarningViewModel()
                    };
                case DeviceState.StartReadyRunning:
                case DeviceState.StartReadyError:
                case DeviceState.StartReadyBusy:
                    return new DeviceStatusStandbyView
                    {
                        BindingContext =
                            new DeviceStatusStandbyViewViewmodel( _deviceImagesDictionary, _statusUiRepresentation )
                    };
                // Any state not listed above falls back to the standby view, the same result as
                // the standby, ready, purification and start-ready states.
                default:
                    return new DeviceStatusStandbyView
                    {
                        BindingContext =
                            new DeviceStatusStandbyViewViewmodel( _deviceImagesDictionary, _statusUiRepresentation )
                    };
            }
        }

        private View GetProgramFinishedView( Device deviceStatus )
        {
            // The provider's verdict for this device decides between the success view and the
            // error view. Both outcomes bind a new ProgramResultViewModel.
            if (_programResultProvider.WasProgramSuccessful( deviceStatus ))
            {
                return new ProgramResultSuccessView()
                {
                    BindingContext = new ProgramResultViewModel()
                };
            }

            return new ProgramResultErrorView()
            {
                BindingContext = new ProgramResultViewModel()
            };
        }
    }
}
