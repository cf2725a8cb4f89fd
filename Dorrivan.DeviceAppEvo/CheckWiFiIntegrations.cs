/*
 * Sets a view model's WifiAvailable flag when the view model is attached and again on every
 * connectivity change. If demo mode was enabled at start, the flag is forced true. Otherwise it is
 * true only when the connection profiles include Wi-Fi.
 */
using System.Linq;
using Dorrivan.DeviceAppEvo.AppSupport.Contracts;
using Dorrivan.DeviceAppEvo.Views;
using Xamarin.Essentials;

namespace Dorrivan.DeviceAppEvo
{
    internal class CheckWiFiIntegrations : Integration<IWifiViewModel>
    {
        private readonly IDemoMode _demoModeProvider;

        public CheckWiFiIntegrations(IDemoMode demoModeProvider)
        {
            _demoModeProvider = demoModeProvider;
            Connectivity.ConnectivityChanged += OnConnectivityChanged;
        }

        protected override void SubscribeEvents(IWifiViewModel viewModel)
        {
            UpdateViewModel();
        }

        protected override void UnsubscribeEvents(IWifiViewModel viewModel)
        {
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            UpdateViewModel();
        }

        private void UpdateViewModel()
        {
            if (ViewModel != null)
            {
                ViewModel.WifiAvailable = _demoModeProvider.WasEnabledAtStart ||  Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
            }
        }
    }
}
