/*
 * Looks up device error solutions for the issues view model, from either a typed error code and
 * device type or a scanned QR code. Both routes end in FindDeviceError, which maps the device type
 * shorthand to its troubleshooting shorthand and queries the error provider. It then expects a
 * single match. Failures reach the view model as FindIssueError values instead of being thrown to
 * the caller.
 */
using System;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.DeviceErrors.Contracts;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.QrScan.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo
{
    class FindIssueSolutionIntegrations : Integration<IIssuesViewModel>
    {
        private readonly IDeviceErrorProvider _deviceErrorProvider;
        private readonly IScannedErrorCodeParser _errorCodeParser;
        private readonly IDeviceTypeMapper _deviceTypeMapper;
        private readonly IDeviceTypeShorthandParser _deviceTypeShorthandParser;

        public FindIssueSolutionIntegrations(IDeviceErrorProvider deviceErrorProvider,
                                             IScannedErrorCodeParser errorCodeParser,
                                             IDeviceTypeMapper deviceTypeMapper,
                                             IDeviceTypeShorthandParser deviceTypeShorthandParser)
        {
            _deviceErrorProvider = deviceErrorProvider;
            _errorCodeParser = errorCodeParser;
            _deviceTypeMapper = deviceTypeMapper;
            _deviceTypeShorthandParser = deviceTypeShorthandParser;
        }

        protected override void SubscribeEvents(IIssuesViewModel viewModel)
        {
            viewModel.FindIssue += OnFindIssue;
            viewModel.ScanIssueCode += OnScanIssueCode;
        }

        protected override void UnsubscribeEvents(IIssuesViewModel viewModel)
        {
            viewModel.FindIssue -= OnFindIssue;
            viewModel.ScanIssueCode -= OnScanIssueCode;
        }

        private async Task FindDeviceError(string deviceType, string errorCode, Action<DeviceError> onFound,
                                           Action<FindIssueError> onError)
        {
            // The shorthand is translated first because errors are queried under the mapping's
            // TroubleshootingShorthand, not the shorthand itself.
            DeviceTypeMapping deviceTypeMapping = _deviceTypeMapper.GetMappingByShorthand(deviceType);
            var deviceErrors = await _deviceErrorProvider.FindExactDeviceErrors(errorCode, deviceTypeMapping.TroubleshootingShorthand);
            // GetSingleElement's two fallbacks are reported as ErrorCodeNotFound and
            // ErrorNotUnique respectively.
            deviceErrors.GetSingleElement(onFound, () => onError(FindIssueError.ErrorCodeNotFound), () => onError(FindIssueError.ErrorNotUnique));
        }

        private void FindDeviceErrorByQrCode(string scannedCode, Action<DeviceError, string> onFound,
                                             Action<FindIssueError> onError)
        {
            // The success callback is an async lambda used as an Action, so its own try/catch is
            // what turns failures in serial-number parsing or the lookup into InvalidQrCode. The
            // caller cannot observe those exceptions.
            ParseQrCode(scannedCode, onParsedSuccessfully: async parsedCode =>
            {
                try
                {
                    string deviceType = _deviceTypeShorthandParser.ParseDeviceTypeFromSerialNumber(parsedCode.DeviceSerialNumber);
                    // The device type comes from the serial number inside the QR code, and that
                    // serial number is passed on with the found error.
                    await FindDeviceError(deviceType, parsedCode.ErrorCode, error => onFound(error, parsedCode.DeviceSerialNumber), onError);
                }
                catch (Exception)
                {
                    onError(FindIssueError.InvalidQrCode);
                }
            }, onError: () => onError(FindIssueError.InvalidQrCode));
        }

        private async void OnFindIssue(string errorCode, string deviceType)
        {
            try
            {
                // Manual lookups have no serial number, so string.Empty is passed in its place.
                await FindDeviceError(deviceType, errorCode, foundIssue => ViewModel?.OnFoundIssue(foundIssue, string.Empty), error => ViewModel?.OnFindIssueFailed(error));
            }
            catch (Exception)
            {
                // Any exception thrown by the mapping or the query is reported as
                // ErrorCodeNotFound.
                ViewModel?.OnFindIssueFailed(FindIssueError.ErrorCodeNotFound);
            }
        }

        private void OnScanIssueCode(string code)
        {
            FindDeviceErrorByQrCode(code, (error, serialNumber) => ViewModel.OnFoundIssue(error, serialNumber),
                                    ViewModel.OnFindIssueFailed);
        }

        private void ParseQrCode(string scannedCode, Action<ScannedErrorCode> onParsedSuccessfully, Action onError)
        {
            // Input that fails TryParse takes the onError branch, which the caller reports as
            // InvalidQrCode.
            if (_errorCodeParser.TryParse(scannedCode, out ScannedErrorCode scannedErrorCode))
            {
                onParsedSuccessfully(scannedErrorCode);
            }
            else
            {
                onError();
            }
        }
    }
}
