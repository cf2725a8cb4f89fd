/*
 * Connects a contact-form view model's validate and send requests to an e-mail validator and an
 * HTTP client. Sending first checks for an internet connection; without one, the view model is
 * only shown a no-connection message. Otherwise a request built from the e-mail is sent, and the
 * outcome is reported through the view model's success or failure method.
 */
using System;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Views.ContactForm;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.Core;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo
{
    class SendEMailIntegrations : Integration<ContactFormPageViewModel>
    {
        private readonly IEMailRequestFactory _eMailRequestFactory;
        private readonly IHttpClientWrapper _httpClientWrapper;
        private readonly IEMailValidator _eMailValidator;
        private readonly IInternetConnectionChecker _internetConnectionChecker;

        public SendEMailIntegrations(IEMailRequestFactory eMailRequestFactory, IHttpClientWrapper httpClientWrapper,
            IEMailValidator eMailValidator, IInternetConnectionChecker internetConnectionChecker)
        {
            _eMailRequestFactory = eMailRequestFactory;
            _httpClientWrapper = httpClientWrapper;
            _eMailValidator = eMailValidator;
            _internetConnectionChecker = internetConnectionChecker;
        }

        protected override void SubscribeEvents(ContactFormPageViewModel viewModel)
        {
            viewModel.SendEMail += OnSendEMail;
            viewModel.ValidateEMail += OnValidate;
        }

        protected override void UnsubscribeEvents(ContactFormPageViewModel viewModel)
        {
            viewModel.SendEMail -= OnSendEMail;
            viewModel.ValidateEMail -= OnValidate;
        }

        /// <summary>
        /// The failure callback is a method group bound to the view model that is current when this
        /// method runs; it is not read again when the validator reports.
        /// </summary>
        private void OnValidate(EMail email)
        {
            _eMailValidator.ValidateEMail(
                email,
                () => ViewModel.OnValidatedEmailSuccessfully(email),
                ViewModel.OnEMailValidationFailed);
        }

        private async void OnSendEMail(EMail eMail)
        {
            await SendEMail(eMail, ViewModel.OnSentEMailSuccessfully, ViewModel.OnSendEMailFailed);
        }

        private async Task SendEMail(EMail eMail, Action onSuccess, Action onFailure)
        {
            // A missing connection is reported through ShowNoInternetConnectionMessage, and the
            // method returns without calling onFailure, so OnSendEMailFailed is not raised in that
            // case.
            if (!await IsInternetConnectionAvailable())
            {
                ViewModel.ShowNoInternetConnectionMessage();
                return;
            }

            var request = _eMailRequestFactory.Create(eMail);
            // The middle callback, the slot TakePhotoWithoutPermissionCheck fills with its cancel
            // handler, is left empty here, so only success or error reach the view model; the
            // error argument is discarded.
            await _httpClientWrapper.SendAsync(request).HandleTask(onSuccess, () => { }, _ => onFailure());
        }

        private async Task<bool> IsInternetConnectionAvailable()
        {
            return await _internetConnectionChecker.IsConnectedAsync();
        }
    }
}
