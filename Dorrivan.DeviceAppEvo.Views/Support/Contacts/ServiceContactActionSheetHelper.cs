using System;
using System.Linq;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.Contact.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.Support.Contacts
{
    /// <summary>
    /// Lets the user pick one of the service contact's channels from an action sheet and reports
    /// the pick as a phone number to call or an address to write to.
    /// </summary>
    public class ServiceContactActionSheetHelper
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IStringLocalizer _stringLocalizer;

        public ServiceContactActionSheetHelper(IUserDialogs userDialogs, IStringLocalizer stringLocalizer)
        {
            _userDialogs = userDialogs;
            _stringLocalizer = stringLocalizer;
        }

        public event Action<string> CallPhoneNumber;

        public event Action<string> ComposeEMail;

        /// <summary>
        /// One entry per channel, showing its number or address; cancelling raises nothing.
        /// </summary>
        public void ShowActionSheet(ContactChannel[] contactChannels)
        {
            var config = new ActionSheetConfig
            {
                Title = _stringLocalizer.GetString("ContactService"),
                Options = contactChannels.Select(channel => new ActionSheetOption(channel.Value, () => OnChannelSelected(channel))).ToList(),
                Cancel = new ActionSheetOption(_stringLocalizer.GetString("Cancel"))
            };

            _userDialogs.ActionSheet(config);
        }

        private void OnChannelSelected(ContactChannel channel)
        {
            if (channel.Type == ContactChannel.ContactType.EMail)
            {
                ComposeEMail?.Invoke(channel.Value);
            }
            else
            {
                CallPhoneNumber?.Invoke(channel.Value);
            }
        }
    }
}
