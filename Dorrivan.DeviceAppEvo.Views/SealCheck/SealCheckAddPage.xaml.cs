using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Dorrivan.DeviceAppEvo.Views.Support.Extensions;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SealCheckAddPage 
        : ContentPageBase
    {
        private const double DEFAULT_INSET_THICKNESS = 16;
        /// <summary>
        /// Property to insert the <see cref="LayoutBase"/>-<see cref="Padding"/> from the
        /// <see cref="ContentPageBase.ContentInsets"/>-<see cref="Padding"/> and the defaults
        /// <see cref="DEFAULT_INSET_THICKNESS"/>.
        /// </summary>
        public static readonly BindableProperty GridInsetsProperty 
            = BindableProperty.Create(nameof(GridInsets), typeof(Thickness), typeof(SealCheckAddPage), new Thickness(DEFAULT_INSET_THICKNESS), BindingMode.OneWayToSource);

        /// <summary>
        /// OneWay: the view model sets the flag after a rotation; it is read here to decide whether
        /// size events are checked against the rotated size.
        /// </summary>
        public static readonly BindableProperty RotationWasExecutedProperty 
            = BindableProperty.Create(nameof(RotationWasExecuted), typeof(bool), typeof(SealCheckAddPage), false, BindingMode.OneWay);

        public Thickness GridInsets
        {
            get => (Thickness)GetValue(GridInsetsProperty);
            set => SetValue(GridInsetsProperty, value);
        }

        /// <summary>
        /// Indicates whether the user tried to rotate the displayed image.
        /// </summary>
        public bool RotationWasExecuted
        {
            get => (bool)GetValue(RotationWasExecutedProperty);
            set => SetValue(RotationWasExecutedProperty, value);
        }

        public SealCheckAddPage(ISafeAreaInsetsService safeAreaInsetsService)
            : base(safeAreaInsetsService)
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            /**
             * Check whether the content insets were updated.
             * Whenever the <see cref="ContentPageBase"/>-insets has been updated, this will effect the
             * padding of the content within the layouts here accordingly.
             */
            if (propertyName == nameof(ContentInsets))
            {
                /**
                 * There is no simple solution to apply the insets on the layout-panel.
                 * Unfortunately the hack in <see cref="Behaviors.SetPaddingFromInsetsWorkaroundBehavior"/>
                 * needs to be used. This workaround is necessary for <c>LayoutBase</c> elements, because they are
                 * simple not supporting the insets mechanism like the <c>Page</c>-class.
                 */
                GridInsets = ThicknessExtensions.Merge(ContentInsets, new Thickness(DEFAULT_INSET_THICKNESS));
            }
        }

        /// <summary>
        /// Image size trigger which is defined in the xaml of this page. This triggers whenever the image itself is applied
        /// or updated.
        /// </summary>
        private void OnImageSizeChanged(object sender, EventArgs e)
        {
            if (RotationWasExecuted)
            {
                // A size event that does not match the swapped box size is skipped, so the box
                // keeps its last size until a matching event arrives.
                if (!HasValidRotatedImageSize())
                {
                    return;
                }
                ScrollToEnd();
            }
            // The box always follows the current image size, which gives the next rotation check
            // its reference size.
            SetBoxViewSize();
        }

        /// <summary>
        /// This is a workaround because whenever a <see cref="Image"/> is rotated, the
        /// <see cref="VisualElement.Width"/> and the <see cref="VisualElement.Height"/> might not be updated.
        /// In this case this check is getting executed, because this is also the trigger 
        /// for whenever another image is applied.
        /// Resulting in errors whenever a rotation action was executed, and the displayed image is changed afterwards.
        /// </summary>
        private bool HasValidRotatedImageSize()
        {
            // The ratio is only checked after a rotation; the image ratio is width over height
            // while the box ratio is height over width, so a 400x300 image matches a 300x400 box
            // (4/3 each), the box still holding the size from before the turn.
            double imageRatio = Image.Width / Image.Height;
            double boxRatio = BoxView.Height / BoxView.Width;

            // Exact double equality: a ratio off by rounding counts as not yet updated and the
            // handler returns without resizing the box.
            return imageRatio.Equals(boxRatio);
        }

        private void ScrollToEnd()
        {
            // Not awaited: the scroll runs on its own and the handler goes on to resize the box at
            // once.
            ScrollView.ScrollToAsync(Grid, ScrollToPosition.End, false);
        }

        /// <summary>
        /// Update the <see cref="BoxView"/> width request and height request.
        /// </summary>
        private void SetBoxViewSize()
        {
            BoxView.WidthRequest = Image.Width;
            BoxView.HeightRequest = Image.Height;
        }

        private void CustomDatePickerOnClick(object sender, EventArgs e)
        {
            // The date picker itself is invisible; the frame only shows the date and passes a tap
            // on to the picker.
            DatePicker.Focus();
        }

        /// <summary>
        /// Whenever <see cref="RecentEntry"/> has finished the entry process, this triggers.
        /// It will set the focus to the approval <see cref="CustomEntry"/> element.
        /// </summary>
        private void OnLocationCompleted(RecentEntry sender)
        {
            EntryApproval.Focus();
        }

        /// <summary>
        /// This will set the focus to the remarks entry.
        /// </summary>
        /// <param name="sender"><see cref="DatePicker"/></param>
        /// <param name="e"><see cref="FocusEventArgs"/></param>
        private void OnDatePickerUnfocused(object sender, FocusEventArgs e)
        {
            // Any exit from the date picker, also a cancel, moves focus on to the remarks.
            Remarks.Focus();
        }


        /// <summary>
        /// If the device designation entry is visible, focus it.
        /// Otherwise focus the location entry.
        /// </summary>
        private async void OnDeviceTypePickerUnfocused(View view)
        {
            // The designation entry can be hidden by binding, so focus skips to the location entry
            // in that case.
            if (EntryDeviceDesignation.IsVisible)
            {
                await EntryDeviceDesignation.ForceFocusElementAsync();
            }
            else
            {
                // Queued on the main thread so the location entry takes focus after the picker has
                // finished losing it.
                Device.BeginInvokeOnMainThread(Location.Focus);
            }
        }

        private async void OnDatePickerFocused(object sender, FocusEventArgs e)
        {
            // Brings the frame showing the date into view, since the picker it stands for is not
            // visible.
            await ScrollView.ScrollToAsync(DatePickerFrame, ScrollToPosition.MakeVisible, false);
        }

        /// <summary>
        /// When the <see cref="CustomEntry"/> device designation completes, proceed with the location recent entry.
        /// </summary>
        private void OnDeviceDesignationCompleted(CustomEntry sender)
        {
            Location.Focus();
        }      
    }
}
