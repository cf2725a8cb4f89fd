/*
 * Keeps a view model's IsConnected flag in line with internet reachability. A timer polls while a
 * view model is attached, and the platform's connectivity-changed event triggers an extra check at
 * any time. Each check goes through the connection checker, and its result is written only when a
 * view model is present.
 */
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Xamarin.Essentials;

namespace Dorrivan.DeviceAppEvo
{
    internal class CheckInternetIntegrations : Integration<ICheckInternetViewmodel>
    {
        private readonly ITimer _timer;
        private readonly IInternetConnectionChecker _connectionChecker;

        public CheckInternetIntegrations(ITimer timer, IInternetConnectionChecker connectionChecker)
        {
            _timer = timer;
            _connectionChecker = connectionChecker;
            // The handlers are added once, here. SubscribeEvents and UnsubscribeEvents only start
            // and stop the timer.
            timer.Elapsed += (_, __) => Update();
            Connectivity.ConnectivityChanged += OnConnectivityChanged;
        }

        protected override void SubscribeEvents(ICheckInternetViewmodel viewModel)
        {
            _timer.Start();
        }

        protected override void UnsubscribeEvents(ICheckInternetViewmodel viewModel)
        {
            _timer.Stop();
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            Update();
        }

        private void Update()
        {
            // The second callback is empty, so a check that reports failure leaves IsConnected
            // unchanged.
            _connectionChecker.CheckConnection(isConnected => UpdateViewModel(isConnected),() => { });
        }

        private void UpdateViewModel(bool isConnected)
        {
            if (ViewModel != null)
            {
                ViewModel.IsConnected = isConnected;
            }
        }
    }
}
