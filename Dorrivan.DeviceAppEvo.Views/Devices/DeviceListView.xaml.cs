/*
 * Code-behind for a device list control whose behaviour comes from the hosting page through
 * bindable commands, a device collection and a reorder flag. A tap on a cell runs Command with
 * that cell's DeviceViewModel. A long press opens an action sheet whose Edit and Delete options
 * run EditCommand or DeleteCommand with the same device. Both handlers find the device through the
 * tapped cell's binding context. The long press also needs the control's own binding context to be
 * a ViewModelBase, which supplies the button captions.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.Converter;
using Dorrivan.DeviceAppEvo.Views.MarkupExtensions;
using Dorrivan.DeviceAppEvo.Views.Support;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceListView
    {
        /// <summary>
        /// Re-evaluated on every access, so the icons follow the current theme each time a sheet is
        /// built.
        /// </summary>
        private static string IconDelete => IsInDarkMode ? "ic_delete.png" : "ic_delete_black.png";
        private static string IconEdit => IsInDarkMode ? "ic_mode_edit.png" : "ic_mode_edit_black.png";

        /// <summary>
        /// Falls back to the light-mode (black) icons when the application does not implement
        /// IApplication.
        /// </summary>
        private static bool IsInDarkMode => (Application.Current as IApplication)?.IsInDarkMode ?? false;

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
            typeof(Command), typeof(DeviceListView));

        public static readonly BindableProperty DeleteCommandProperty = BindableProperty.Create(nameof(DeleteCommand),
            typeof(Command), typeof(DeviceListView));

        public static readonly BindableProperty DevicesProperty = BindableProperty.Create(nameof(Devices),
            typeof(IEnumerable<DeviceViewModel>), typeof(DeviceListView));

        public static readonly BindableProperty EditCommandProperty = BindableProperty.Create(nameof(EditCommand),
            typeof(Command), typeof(DeviceListView));

        /// <summary>
        /// Reordering is off unless the host binds or sets it to true.
        /// </summary>
        public static readonly BindableProperty IsReorderableProperty = BindableProperty.Create(nameof(IsReorderable),
            typeof(bool), typeof(DeviceListView), false);

        public DeviceListView()
        {
            InitializeComponent();
        }

        public Command Command
        {
            get => (Command) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public Command DeleteCommand
        {
            get => (Command) GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        public IEnumerable<DeviceViewModel> Devices
        {
            get => (IEnumerable<DeviceViewModel>) GetValue(DevicesProperty);
            set => SetValue(DevicesProperty, value);
        }

        public Command EditCommand
        {
            get => (Command) GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        public bool IsReorderable
        {
            get => (bool) GetValue(IsReorderableProperty);
            set => SetValue(IsReorderableProperty, value);
        }

        private void ClickableViewCell_OnLongPressed(object sender, EventArgs e)
        {
            // Captions are looked up by key through the view model's indexer, so without a
            // ViewModelBase context a long press shows nothing.
            if (!(BindingContext is ViewModelBase viewModel)) return;
            if (!TryConvertToDeviceViewModel(sender, out var deviceViewModel)) return;
            // The options capture the pressed cell's device. An unbound EditCommand or
            // DeleteCommand makes its option do nothing, and CanExecute is never consulted.
            UserDialogs.Instance.ActionSheet(new ActionSheetConfig
            {
                Cancel = new ActionSheetOption(viewModel["Cancel"]),
                Options = new []
                {
                    new ActionSheetOption(viewModel["Edit"], () => EditCommand?.Execute(deviceViewModel), IconEdit),
                    new ActionSheetOption(viewModel["Delete"], () => DeleteCommand?.Execute(deviceViewModel), IconDelete),
                }
            });
        }

        private void ClickableViewCell_OnClicked(object sender, EventArgs e)
        {
            if (TryConvertToDeviceViewModel(sender, out var deviceViewModel))
            {
                // As with the sheet options, a null Command silently ignores the tap.
                Command?.Execute(deviceViewModel);
            }
        }

        /// <summary>
        /// Succeeds only when sender is a ViewCell bound to a DeviceViewModel. Any other sender
        /// returns false with the out value null.
        /// </summary>
        private bool TryConvertToDeviceViewModel(object sender, out DeviceViewModel deviceViewModel)
        {
            deviceViewModel = null;
            if (sender is ViewCell viewCell && viewCell.BindingContext is DeviceViewModel cellViewModel)
            {
                deviceViewModel = cellViewModel;
                return true;
            }

            return false;
        }
    }
}
