/*
 * Checks an e-mail and reports success, or a result of failure flags, by callback.
 */
using System;
using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Contact.Contracts
{
	public interface IEMailValidator
	{
		void ValidateEMail(EMail eMail, Action onIsValid, Action<EMailValidationResult> onIsInvalid);
	}
}
