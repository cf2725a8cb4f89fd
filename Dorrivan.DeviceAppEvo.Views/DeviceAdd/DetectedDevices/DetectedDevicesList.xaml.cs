/*
 * Turns each row selection into a call of a bindable Command with the chosen DeviceToAddViewModel,
 * then clears the selection.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.DeviceAdd.DetectedDevices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetectedDevicesList : ListView
    {
        /// <summary>
        /// Defaults to null, so selections do nothing until a command is bound.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(Command), typeof(DetectedDevicesList));

        public DetectedDevicesList()
        {
            InitializeComponent();
        }

        public Command Command
        {
            get => (Command)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing re-raises this event with a null item, which the type check skips, and lets
            // the same row be picked again.
            SelectedItem = null;
            if (e.SelectedItem is DeviceToAddViewModel viewModel)
            {
                Command?.Execute(viewModel);
            }
        }
    }
}
