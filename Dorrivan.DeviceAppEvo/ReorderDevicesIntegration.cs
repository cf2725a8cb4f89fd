/*
 * Persists a user-chosen device order. When the devices page raises PersistDeviceOrder with the
 * list in its new order, the sorting domain recomputes ordinals from that order, and each device
 * it returns is saved to the repository.
 */
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.DeviceAppEvo.Views.Devices;

namespace Dorrivan.DeviceAppEvo {
	internal class ReorderDevicesIntegration : Integration<DevicesPageViewModel> {
		private IDeviceSortingDomain _deviceSortingDomain;
		private IDeviceRepository _deviceRepository;

		public ReorderDevicesIntegration(
			IDeviceSortingDomain deviceSortingDomain,
			IDeviceRepository deviceRepository
		) {
			_deviceSortingDomain = deviceSortingDomain;
			_deviceRepository = deviceRepository;
		}

		protected override void SubscribeEvents(DevicesPageViewModel viewModel) {
			viewModel.PersistDeviceOrder += OnPersistDeviceOrder;
		}

		protected override void UnsubscribeEvents(DevicesPageViewModel viewModel) {
			viewModel.PersistDeviceOrder -= OnPersistDeviceOrder;
		}

		/// <summary>
		/// Only the devices returned by UpdateOrdinalsFromDeviceOrder are saved, with one
		/// SaveDevice call per device, so an empty result saves nothing.
		/// </summary>
		private void OnPersistDeviceOrder(List<Device> devices) {
			var updatedDevices = _deviceSortingDomain.UpdateOrdinalsFromDeviceOrder(devices);
			foreach (var updatedDevice in updatedDevices) {
				_deviceRepository.SaveDevice(updatedDevice);
			}
		}
	}
}
