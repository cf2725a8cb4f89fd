using System;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.ContactForm
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactFormPage : CheckNetworkConnectionPageBase
    {
        public ContactFormPage(ISafeAreaInsetsService safeAreaInsetsService)
            : base(safeAreaInsetsService)
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The message Editor is the last field, so finishing it only drops focus (and with it the
        /// keyboard) instead of moving on.
        /// </summary>
        void OnTextCompleted(object sender, EventArgs e)
        {
            this.Text.Unfocus();
        }

        /// <summary>
        /// The picker and the typed serial entry can each be hidden, so focus goes to whichever is
        /// visible rather than the XAML Successor alone.
        /// </summary>
        void OnPhoneNumberCompleted(CustomEntry phoneNumberEntry)
        {
            if (this.PickerSerialNumber.IsVisible)
            {
                this.PickerSerialNumber.Focus();
            }
            else
            {
                this.SerialNumber.Focus();
            }
        }

        /// <summary>
        /// Leaving the picker moves to the serial entry when visible, otherwise straight to the
        /// message.
        /// </summary>
        void OnPickerSerialNumberUnfocused(View picker)
        {
            if (this.SerialNumber.IsVisible)
            {
                this.SerialNumber.Focus();
            }
            else
            {
                this.Text.Focus();
            }
        }
    }
}
