using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck
{
    /// <summary>
    /// The list part of the seal check page: search bar, sort pickers and the rows. It binds the
    /// page's view model; a click on a row runs ClickCommand and a long press LongPressCommand, each
    /// with the row's SelectableSealCheck. The two commands are bindable properties only, set from
    /// the page's XAML: a view with a command property counts as one tappable whole on the phone
    /// host, while here only the rows are.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SealCheckListView : ContentView
    {
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create("ClickCommand",
            typeof(ICommand), typeof(SealCheckListView));

        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create("LongPressCommand",
            typeof(ICommand), typeof(SealCheckListView));

        public SealCheckListView()
        {
            InitializeComponent();
        }

        private void ClickableViewCell_OnClicked(object sender, EventArgs e)
        {
            Execute(ClickCommandProperty, sender);
        }

        private void ClickableViewCell_OnLongPressed(object sender, EventArgs e)
        {
            Execute(LongPressCommandProperty, sender);
        }

        private void Execute(BindableProperty command, object cell)
        {
            ((ICommand)GetValue(command))?.Execute((cell as ViewCell)?.BindingContext as SelectableSealCheck);
        }
    }
}
