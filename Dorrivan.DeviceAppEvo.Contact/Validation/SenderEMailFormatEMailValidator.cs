/*
 * Checks the sender e-mail's format against a regular expression. A missing address passes,
 * because presence is left to the contact-info check.
 */
using System.Text.RegularExpressions;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Contact.Validation
{
    internal class SenderEMailFormatEMailValidator : ISubEMailValidator
    {
        /// <summary>
        /// The hyphen is escaped so that the regex character class reads it as a literal character,
        /// not as a range.
        /// </summary>
        private static readonly string ValidLocalPartCharsWithoutDot =
            @"A-Za-z0-9!#$%&'*+\-/=?^_`{|}~";

        private static readonly string EMailRegex =
            @"^([" + ValidLocalPartCharsWithoutDot + @"][" + ValidLocalPartCharsWithoutDot + @".]*[" + ValidLocalPartCharsWithoutDot +
            @"]|[" + ValidLocalPartCharsWithoutDot + @"])" +
            @"@([a-zA-Z0-9\-]+\.)+[a-zA-Z]{2,}$";

        public (bool IsValid, EMailValidationResult ValidationResult) IsValid(EMail eMail)
        {
            var validationResult = new EMailValidationResult();

            // A null, empty or whitespace address returns valid with no flags set.
            if (string.IsNullOrWhiteSpace(eMail.SenderEMail) || Regex.IsMatch(eMail.SenderEMail, EMailRegex))
                return (true, validationResult);

            validationResult.EMailFormatIncorrect = true;
            return (false, validationResult);
        }
    }
}
