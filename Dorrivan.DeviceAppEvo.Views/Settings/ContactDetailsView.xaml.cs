/*
 * Xamarin.Forms view with a compiled XAML layout that exposes a bindable Contact property, so a
 * parent can bind a contact view model into it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Settings
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ContactDetailsView :  ContentView
  {
    /// <summary>
    /// Defaults to null and binds one-way, with no validation or change callback.
    /// </summary>
    public static readonly BindableProperty ContactProperty = BindableProperty.Create("Contact", typeof(Dorrivan.DeviceAppEvo.Views.Support.Contacts.ContactViewModel), typeof(ContactDetailsView), null, BindingMode.OneWay, null, null, null, null, null);

    public Dorrivan.DeviceAppEvo.Views.Support.Contacts.ContactViewModel Contact
    {
      get => (Dorrivan.DeviceAppEvo.Views.Support.Contacts.ContactViewModel) GetValue(ContactProperty);
      set => SetValue(ContactProperty, value);
    }

    public ContactDetailsView()
    {
      // Builds the compiled XAML children, which do not exist before this call.
      this.InitializeComponent();
    }
  }
}
