/*
 * Fails with NoContactInformationGiven when both the sender e-mail and the sender phone are null,
 * empty or whitespace. Either one alone is enough to pass, and neither one's format is checked
 * here.
 */
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Contact.Validation
{
    internal class AnyContactInfoIsGivenEMailValidator : ISubEMailValidator
    {
        public  (bool IsValid, EMailValidationResult ValidationResult) IsValid(EMail eMail)
        {
            var validationResult = new EMailValidationResult();

            if (string.IsNullOrWhiteSpace(eMail.SenderEMail) && string.IsNullOrWhiteSpace(eMail.SenderPhone))
            {
                validationResult.NoContactInformationGiven = true;
                return (false, validationResult);
            }

            return (true, validationResult);
        }
    }
}
