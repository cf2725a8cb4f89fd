/*
 * Connects an authentication service to a view model. The view model's check, authenticate and
 * log-out events call the service, and every outcome goes back through OnAuthenticationChanged as
 * a single bool. The constructor also subscribes to the service's AuthenticationChanged event for
 * the life of the object. Changes raised by the service therefore reach whichever view model is
 * attached at that moment, and are dropped when none is.
 */
using System;
using Dorrivan.DeviceAppEvo.Views;
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.DeviceAppEvo
{
    internal class AuthenticationIntegrations : Integration<IAuthenticationViewModel>
    {
        private readonly IAuthentication _authentication;

        public AuthenticationIntegrations(IAuthentication authentication)
        {
            _authentication = authentication;
            // Subscribed here rather than in SubscribeEvents, so it stays hooked whether or not a
            // view model is attached. The ?. in the handler covers the detached case.
            _authentication.AuthenticationChanged += AuthenticationOnAuthenticationChanged;
        }

        protected override void SubscribeEvents(IAuthenticationViewModel viewModel)
        {
            viewModel.CheckAuthenticationStatus += OnCheckAuthenticationStatus;
            viewModel.Authenticate += OnAuthenticate;
            viewModel.LogOut += OnLogOut;
        }

        protected override void UnsubscribeEvents(IAuthenticationViewModel viewModel)
        {
            viewModel.CheckAuthenticationStatus -= OnCheckAuthenticationStatus;
            viewModel.Authenticate -= OnAuthenticate;
            viewModel.LogOut -= OnLogOut;
        }

        private async void AuthenticationOnAuthenticationChanged(object sender, EventArgs e)
        {
            bool isAuthenticated = await _authentication.IsAuthenticatedAsync();
            ViewModel?.OnAuthenticationChanged(isAuthenticated);
        }

        private async void OnAuthenticate()
        {
            RequestAuthenticationResult requestAuthenticationResult =
                await _authentication.RequestAuthenticationAsync();

            // Only IsSuccessful is passed on, so a failed request is reported as not
            // authenticated.
            ViewModel?.OnAuthenticationChanged(requestAuthenticationResult.IsSuccessful);
        }

        private async void OnCheckAuthenticationStatus()
        {
            bool isAuthenticated = await _authentication.IsAuthenticatedAsync();
            ViewModel?.OnAuthenticationChanged(isAuthenticated);
        }

        private void OnLogOut()
        {
            // Log-out is reported as false directly, without asking the service again.
            _authentication.LogOut();
            ViewModel?.OnAuthenticationChanged(false);
        }
    }
}
