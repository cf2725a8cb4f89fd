/*
 * Hosts caller-supplied content in a grid that shows one or two columns, depending on orientation.
 * On each layout change the handler asks the display service whether the device is in landscape.
 * On iOS it then switches the top base padding, and it recomputes both column widths from the
 * grid's horizontal content space. Content insets set through IContentInsetsView resize the bar
 * placeholder and the grid padding. The ContentInsets setter uses named XAML elements, so it only
 * works after InitializeComponent has run.
 */
using System;
using Dorrivan.DeviceAppEvo.Views.Support.Extensions;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Assistant
{
    [ContentProperty(nameof(InnerContent))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssistantPageBase : ContentPage, IContentInsetsView
    {
        public static readonly BindableProperty InnerContentProperty =
            BindableProperty.Create(nameof(InnerContent), typeof(View), typeof(AssistantPageBase),
                                    null, BindingMode.TwoWay);

        #region BindableProperties

        public static readonly BindableProperty IsLandscapeProperty =
            BindableProperty.Create(nameof(IsLandscape), typeof(bool), typeof(AssistantPageBase),
                                    false, BindingMode.TwoWay);

        public static readonly BindableProperty WidthFirstColumnProperty =
            BindableProperty.Create(nameof(WidthFirstColumn), typeof(GridLength), typeof(AssistantPageBase),
                                    default(GridLength), BindingMode.TwoWay);

        public static readonly BindableProperty WidthSecondColumnProperty =
            BindableProperty.Create(nameof(WidthSecondColumn), typeof(GridLength), typeof(AssistantPageBase),
                                    default(GridLength), BindingMode.TwoWay);

        public static readonly BindableProperty UseTwoColumnsInLandscapeModeProperty =
            BindableProperty.Create(nameof(UseTwoColumnsInLandscapeMode), typeof(bool), typeof(AssistantPageBase),
                                    false, BindingMode.TwoWay);

        public static readonly BindableProperty BasePaddingProperty =
            BindableProperty.Create(nameof(BasePadding), typeof(Thickness), typeof(AssistantPageBase),
                                    default(Thickness), BindingMode.TwoWay);

        public static readonly BindableProperty SafeAreaInsetsProperty =
            BindableProperty.Create(nameof(SafeAreaInsets), typeof(Thickness), typeof(AssistantPageBase),
                                    default(Thickness), BindingMode.TwoWay);

        #endregion

        /// <summary>
        /// Used only to read the current orientation each time the layout changes.
        /// </summary>
        private readonly IDisplayService _displayService;

        /// <summary>
        /// Plain backing field, not bindable: setting ContentInsets also resizes the placeholder
        /// and the grid padding as side effects.
        /// </summary>
        private Thickness _contentInsets;

        public AssistantPageBase(ISafeAreaInsetsService safeAreaInsetsService, IDisplayService displayService)
        {
            _displayService = displayService;

            InitializeComponent();

            safeAreaInsetsService.AttachSafeAreaInsetsToPage<AssistantPageBase>(this);
        }

        public Thickness BasePadding
        {
            get => (Thickness) GetValue(BasePaddingProperty);
            set => SetValue(BasePaddingProperty, value);
        }

        public Thickness SafeAreaInsets
        {
            get => (Thickness) GetValue(SafeAreaInsetsProperty);
            set => SetValue(SafeAreaInsetsProperty, value);
        }

        public Thickness ContentInsets
        {
            get { return _contentInsets; }
            set
            {
                _contentInsets = value;

                // The top inset is taken up by the placeholder's height, so it is passed as 0 in
                // the padding below.
                BarBackgroundPlaceholder.HeightRequest = _contentInsets.Top;

                // The left, right and bottom insets are combined with a uniform padding of 8
                // through Merge.
                Grid.Padding = new Thickness(8).Merge(new Thickness(_contentInsets.Left, 0, _contentInsets.Right, _contentInsets.Bottom));
            }
        }

        public bool DisableMasterDetailPageGestures
        {
            get { return true; }
        }

        public bool HasNavigationBar
        {
            get { return false; }
        }

        public View InnerContent
        {
            get => (View) GetValue(InnerContentProperty);
            set => SetValue(InnerContentProperty, value);
        }

        public bool IsLandscape
        {
            get => (bool) GetValue(IsLandscapeProperty);
            set => SetValue(IsLandscapeProperty, value);
        }

        public GridLength WidthFirstColumn
        {
            get => (GridLength) GetValue(WidthFirstColumnProperty);
            set => SetValue(WidthFirstColumnProperty, value);
        }

        public GridLength WidthSecondColumn
        {
            get => (GridLength) GetValue(WidthSecondColumnProperty);
            set => SetValue(WidthSecondColumnProperty, value);
        }

        public bool UseTwoColumnsInLandscapeMode
        {
            get => (bool) GetValue(UseTwoColumnsInLandscapeModeProperty);
            set => SetValue(UseTwoColumnsInLandscapeModeProperty, value);
        }

        /// <summary>
        /// BasePadding is rewritten on layout changes only when running on iOS. On other platforms
        /// it keeps its default or XAML value.
        /// </summary>
        private static bool ShouldUpdateBasePadding
        {
            get => Device.RuntimePlatform == "iOS";
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so the page cannot be left that way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private void AssistantPageBase_OnLayoutChanged(object sender, EventArgs e)
        {
            // Must run first, because both UpdateBasePadding and UpdateGridColumnWidths read
            // IsLandscape.
            IsLandscape = _displayService.IsLandscape();

            if(ShouldUpdateBasePadding)
            {
                UpdateBasePadding();
            }

            UpdateGridColumnWidths();
        }

        private void UpdateBasePadding()
        {
            // Portrait gets a 20-unit top padding and landscape gets none.
            BasePadding = IsLandscape ? new Thickness(0) : new Thickness(0, 20, 0, 0);
        }

        private void UpdateGridColumnWidths()
        {
            var horizontalSpace = Grid.GetHorizontalContentSpace();

            // Two columns need both landscape and the opt-in flag. For example, with 600 units of
            // horizontal space, two-column landscape gives 300 and 300.
            if(IsLandscape && UseTwoColumnsInLandscapeMode)
            {
                WidthFirstColumn = new GridLength(horizontalSpace / 2);
                WidthSecondColumn = new GridLength(horizontalSpace / 2);
            }
            else
            {
                // In all other cases the first column takes all of the space (600 in the example)
                // and the second collapses to 0.
                WidthFirstColumn = new GridLength(horizontalSpace);
                WidthSecondColumn = new GridLength(0);
            }
        }
    }
}
