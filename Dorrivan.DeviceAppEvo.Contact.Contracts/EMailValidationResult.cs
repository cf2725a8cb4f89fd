/*
 * Collects the failure flags from validating an e-mail, and Merge combines two results so that a
 * flag set in either one stays set.
 */
namespace Dorrivan.DeviceAppEvo.Contact.Contracts
{
    public class EMailValidationResult
    {
        public bool EMailFormatIncorrect { get; set; }
        public bool NoContactInformationGiven { get; set; }
        public bool MessageIsNotSet { get; set; }

        /// <summary>
        /// Combines the flags with logical OR; for example, a first result with the format flag and
        /// a second with the message flag yields both set. A null argument throws.
        /// </summary>
        public static EMailValidationResult Merge(EMailValidationResult first, EMailValidationResult second)
        {
            return new EMailValidationResult()
            {
                EMailFormatIncorrect = first.EMailFormatIncorrect || second.EMailFormatIncorrect,
                MessageIsNotSet = first.MessageIsNotSet || second.MessageIsNotSet,
                NoContactInformationGiven = first.NoContactInformationGiven || second.NoContactInformationGiven,
            };
        }
    }
}
