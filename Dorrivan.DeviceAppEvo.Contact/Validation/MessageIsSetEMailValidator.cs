/*
 * Fails with MessageIsNotSet when the message is null, empty or only whitespace; otherwise it
 * passes with an empty result.
 */
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Contact.Validation
{
    internal class MessageIsSetEMailValidator : ISubEMailValidator
    {
        public (bool IsValid, EMailValidationResult ValidationResult) IsValid(EMail eMail)
        {
            var validationResult = new EMailValidationResult();

            if (string.IsNullOrWhiteSpace(eMail.Message))
            {
                validationResult.MessageIsNotSet = true;
                return (false, validationResult);
            }

            return (true, validationResult);
        }
    }
}
