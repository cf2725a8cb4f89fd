/*
 * Bridges the delete-device view model to the device repository: when the view model raises
 * DeleteDevice, the repository removes the device. The view model, if one is still attached, is
 * told only after the repository call returns.
 */
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Manuals.Contracts;

namespace Dorrivan.DeviceAppEvo
{
    class DeleteDeviceIntegrations : Integration<IDeleteDeviceViewModel>
    {
        readonly IDeviceRepository _deviceRepository;

        public DeleteDeviceIntegrations(IDeviceRepository deviceRepository)
        {
            _deviceRepository = deviceRepository;
        }

        protected override void SubscribeEvents(IDeleteDeviceViewModel viewModel)
        {
            viewModel.DeleteDevice += OnDeleteDevice;
        }

        protected override void UnsubscribeEvents(IDeleteDeviceViewModel viewModel)
        {
            viewModel.DeleteDevice -= OnDeleteDevice;
        }

        private void OnDeleteDevice(Device device)
        {
            _deviceRepository.DeleteDevice(device);
            ViewModel?.OnDeletedDevice();
        }
    }
}
