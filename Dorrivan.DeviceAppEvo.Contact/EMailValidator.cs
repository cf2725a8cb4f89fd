/*
 * Runs every sub-validator against an e-mail, merges each partial EMailValidationResult into one,
 * and then calls onIsValid if all of them passed or onIsInvalid with the merged flags.
 */
using System;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.DeviceAppEvo.Contact.Validation;

namespace Dorrivan.DeviceAppEvo.Contact
{
    internal class EMailValidator : IEMailValidator
    {
        private readonly ISubEMailValidator[] _subEMailValidators;

        public EMailValidator(ISubEMailValidator[] subEMailValidators)
        {
            _subEMailValidators = subEMailValidators;
        }

        public void ValidateEMail(Libs.App.Core.EMail eMail, Action onIsValid, Action<EMailValidationResult> onIsInvalid)
        {
            var isValid = true;
            var validationResult = new EMailValidationResult();

            // The loop does not stop at the first failure, so the merged result reports every
            // problem at once. An empty validator array leaves isValid true.
            foreach (var validator in _subEMailValidators)
            {
                var (isSubValid, subValidationResult) = validator.IsValid(eMail);
                validationResult = EMailValidationResult.Merge(validationResult, subValidationResult);
                // The &= keeps isValid false once any validator has failed.
                isValid &= isSubValid;
            }

            if (isValid)
            {
                onIsValid.Invoke();
            }
            else
            {
                onIsInvalid.Invoke(validationResult);
            }
        }
    }
}
