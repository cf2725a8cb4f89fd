/*
 * Resets the stored service contact on request. The current settings are loaded, passed through
 * the settings operations to get a reset copy, and saved back; only then is the view model told
 * through OnServiceContactWasReset.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Settings;
using Dorrivan.DeviceAppEvo.Settings.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using SettingsConfiguration = Dorrivan.DeviceAppEvo.Core.Settings;

namespace Dorrivan.DeviceAppEvo {
	internal partial class ResetServiceContactIntegration : Integration<IResetServiceContactViewModel> {
		private readonly SettingsRepository _settingsRepository;
		private readonly ISettingsOperations _settingsOperations;

		public ResetServiceContactIntegration(
			SettingsRepository settingsRepository,
			ISettingsOperations settingsOperations
		) {
			_settingsRepository = settingsRepository;
			_settingsOperations = settingsOperations;
		}

		protected override void SubscribeEvents(IResetServiceContactViewModel viewModel) {
			viewModel.ResetServiceContact += OnResetServiceContact;
		}

		protected override void UnsubscribeEvents(IResetServiceContactViewModel viewModel) {
			viewModel.ResetServiceContact -= OnResetServiceContact;
		}

		private void OnResetServiceContact() {
			ResetServiceContact(() => ViewModel?.OnServiceContactWasReset());
		}

		/// <summary>
		/// The callback runs only after SaveSettings returns, so the view model is notified after
		/// the change is stored. An exception from loading, resetting or saving skips the
		/// notification.
		/// </summary>
		private void ResetServiceContact(Action onWasReset) {
			var currentSettings = _settingsRepository.LoadSettings();
			SettingsConfiguration resetedSettings = _settingsOperations.ResetServiceContact(currentSettings);
			_settingsRepository.SaveSettings(resetedSettings);
			onWasReset();
		}
	}
}
