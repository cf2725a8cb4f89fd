/*
 * Looks up a contact's channels through callbacks: results arrive in a success delegate, or a
 * no-channel delegate is invoked instead of a value being returned.
 */
using System;

using Dorrivan.Libs.App.Core;

namespace Dorrivan.DeviceAppEvo.Contact.Contracts
{
	public interface IContactChannelSelector
	{
		void GetContactChannels(Dorrivan.Libs.App.Core.Contact contact,Action<ContactChannel[]> onHasContactChannels,Action onHasNoChannels);
		/// <summary>
		/// On success, the single channel is handed over as a string.
		/// </summary>
		void HasSingleContactChannel(Dorrivan.Libs.App.Core.Contact contact, ContactChannel.ContactType contactType,
			Action<string> onHasSingleChannel, Action onNoSingleContactChannel);
	}
}
