/*
 * The contract for a single e-mail check, returning the pass flag together with the result flags
 * it set.
 */
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Contact.Validation
{
    internal interface ISubEMailValidator
    {
        (bool IsValid, EMailValidationResult ValidationResult) IsValid(EMail eMail);
    }
}
