/*
 * Handles the validate, save and force-save requests raised by a device-editing view model.
 * Validate and save share one chain of callbacks in ValidateData that checks, in order, plausible
 * data, a unique designator, a unique IP address and, only when the validator reports a changed IP
 * address, a live connection whose reported serial number must match. The first failing step ends
 * the chain with a data error or a connection failure. Save writes to the repository only at the
 * end of a passing chain, while force-save writes with no checks. Results reach the view model
 * through the shared notifier, which this object links to itself on construction.
 */
using System;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices;
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Helpers;

namespace Dorrivan.DeviceAppEvo
{
    class SaveDeviceIntegrations : Integration<ISaveDeviceViewModel>
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IDeviceValidator _deviceValidator;
        private readonly IDeviceValidationErrorFactory _deviceValidationErrorFactory;
        private readonly IDeviceCommunicationService _deviceCommunicationService;
        private readonly SafeViewModelNotification<ISaveDeviceViewModel> _safeViewModelNotification;

        public SaveDeviceIntegrations(
            IDeviceRepository deviceRepository,
            IDeviceValidator deviceValidator,
            IDeviceValidationErrorFactory deviceValidationErrorFactory,
            IDeviceCommunicationService deviceCommunicationService,
            SafeViewModelNotification<ISaveDeviceViewModel> safeViewModelNotification)
        {
            _deviceRepository = deviceRepository;
            _deviceValidator = deviceValidator;
            _deviceValidationErrorFactory = deviceValidationErrorFactory;
            _deviceCommunicationService = deviceCommunicationService;
            _safeViewModelNotification = safeViewModelNotification;

            // Linking the notifier here ties it to this integration before any subscribed handler
            // can call NotifyViewModel.
            _safeViewModelNotification.SetIntegration(this);
        }

        protected override void SubscribeEvents(ISaveDeviceViewModel viewModel)
        {
            // Each handler added here has to be removed in UnsubscribeEvents with the same method
            // group; otherwise the view model keeps a reference to this object and the handler
            // keeps running.
            viewModel.ValidateDevice += OnValidateDevice;
            viewModel.SaveDevice += OnSaveDevice;
            viewModel.ForceSaveDevice += OnForceSaveDevice;
        }

        protected override void UnsubscribeEvents(ISaveDeviceViewModel viewModel)
        {
            viewModel.ValidateDevice -= OnValidateDevice;
            viewModel.SaveDevice -= OnSaveDevice;
            viewModel.ForceSaveDevice -= OnForceSaveDevice;
        }

        private async void OnValidateDevice(Device device)
        {
            await ValidateData(
                device,
                deviceNew =>
                {
                    NotifyViewModel(() => ViewModel.ValidatedDeviceSuccessfully(deviceNew));
                },
                error =>
                {
                    NotifyViewModel(() => ViewModel.ValidateDeviceDataFailed(error));
                },
                deviceNew =>
                {
                    NotifyViewModel(() => ViewModel.ValidateDeviceConnectionFailed(deviceNew));
                });
        }

        /// <summary>
        /// Runs the same chain as OnValidateDevice, except that the valid path stores the device
        /// before it reports success, so a failing check never writes to the repository.
        /// </summary>
        private async void OnSaveDevice(Device device)
        {
            await ValidateData(
                device,
                deviceNew =>
                {
                    _deviceRepository.SaveDevice(deviceNew);
                    NotifyViewModel(() => ViewModel.SavedDeviceSuccessfully(deviceNew));
                },
                error =>
                {
                    NotifyViewModel(() => ViewModel.ValidateDeviceDataFailed(error));
                },
                deviceNew =>
                {
                    NotifyViewModel(() => ViewModel.ValidateDeviceConnectionFailed(deviceNew));
                });
        }

        private void NotifyViewModel(Action actionToInvoke)
        {
            _safeViewModelNotification.NotifyViewModel(actionToInvoke);
        }

        /// <summary>
        /// Skips every check of ValidateData and saves the device as given; the view model is
        /// called directly on the thread that raised the event, not through the notifier.
        /// </summary>
        private void OnForceSaveDevice(Device device)
        {
            _deviceRepository.SaveDevice(device);
            ViewModel.SavedDeviceSuccessfully(device);
        }

        /// <summary>
        /// Each check takes a pass callback and a fail callback instead of returning a value, so
        /// the nesting below is the order of checks. Example: a device with a unique designator but
        /// an IP address already stored stops at the duplicate-IP check with that error, and no
        /// connection is tried.
        /// </summary>
        private async Task ValidateData(Device device, Action<Device> onValid, Action<DeviceValidationError> onInvalidData, Action<Device> onDeviceConnectionFailed)
        {
            var allDevices = await _deviceRepository.GetAllDevicesAsync();

            _deviceValidator.HasPlausibleData(
                device,
                () =>{
                    HasDuplicateDesignator(device, allDevices,
                    () => onInvalidData.Invoke(_deviceValidationErrorFactory.CreateDuplicateDesignationError()),
                    () =>
                    {
                        // The pass branch is an async lambda passed as an Action, so the IP-change
                        // and connection steps go on after the task returned by ValidateData has
                        // completed; callers learn the outcome only through the callbacks.
                        HasDuplicateIpAddress(device, allDevices,
                            () => onInvalidData.Invoke(_deviceValidationErrorFactory.CreateDuplicateIpAddressError()),
                            async () =>
                            {
                                // An unchanged IP address counts as valid at once; only a changed
                                // one leads to a connection attempt.
                                await HasChangedIpAddress(device,
                                     async () =>
                                     {
                                         // A reachable device that reports a different serial
                                         // number is reported as the WrongSerialNumber data error,
                                         // not as a connection failure.
                                         await TryConnect(device, () => onValid.Invoke(device), () => onDeviceConnectionFailed.Invoke(device),
                                             () => onInvalidData.Invoke(DeviceValidationError.WrongSerialNumber));
                                     },
                                    () => onValid.Invoke(device));
                            });
                    });
                },
                onInvalidData);
        }

        private void HasDuplicateDesignator(Device device, Device[] storedDevices, Action onDuplicate, Action onNoDuplicate)
        {
            if (_deviceValidator.HasDuplicateDesignator(device, storedDevices))
            {
                onDuplicate.Invoke();
            }
            else
            {
                onNoDuplicate.Invoke();
            }
        }

        private void HasDuplicateIpAddress(Device device, Device[] storedDevices, Action onDuplicate, Action onNoDuplicate)
        {
            if (_deviceValidator.HasDuplicateIpAddress(device, storedDevices))
            {
                onDuplicate.Invoke();
            }
            else
            {
                onNoDuplicate.Invoke();
            }
        }

        private async Task HasChangedIpAddress(Device device, Action onChangedIpAddress, Action onNotChangedIpAddress)
        {
            // Reads the stored devices again instead of taking them from ValidateData, so this
            // check sees the repository as it is at this point.
            var storedDevices = await _deviceRepository.GetAllDevicesAsync();

            if (_deviceValidator.HasChangedIpAddress(device, storedDevices))
            {
                onChangedIpAddress.Invoke();
            }
            else
            {
                onNotChangedIpAddress.Invoke();
            }
        }

        private async Task TryConnect(Device device, Action onSuccess, Action onConnectionFailure, Action onSerialNumberMismatch)
        {
            // The connect call runs on the thread pool through Task.Run; a failure there reaches
            // TryExecuteTask as an exception and ends in onConnectionFailure.
            await TryExecuteTask(
                Task.Run(async () => await _deviceCommunicationService.ConnectDeviceAsync(device.IpAddress)),
                connectedDevice =>
                {
                    if (device.SerialNumber == connectedDevice.SerialNumber)
                    {
                        onSuccess.Invoke();
                    }
                    else
                    {
                        onSerialNumberMismatch.Invoke();
                    }
                },
                onConnectionFailure);
        }

        private async Task TryExecuteTask<T>(Task<T> taskToExecute, Action<T> onSuccess, Action onFailure)
        {
            try
            {
                var result = await taskToExecute;
                // onSuccess runs inside the try, so an exception it throws is also caught and
                // turned into onFailure; in the save path, once the connection step is reached, a
                // throwing SaveDevice is reported as a connection failure.
                onSuccess.Invoke(result);
            }
            catch (Exception)
            {
                // Any exception type is caught and the exception is dropped, so onFailure gets no
                // details.
                onFailure.Invoke();
            }
        }
    }
}
