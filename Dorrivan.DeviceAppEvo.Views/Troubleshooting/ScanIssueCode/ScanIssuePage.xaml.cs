/*
 * Lays out a scan-issue page whose grid switches between two side-by-side columns and one
 * full-width column as the device orientation changes. On each layout change the handler asks the
 * display service for the orientation, stores it in the bindable IsLandscape property, and then
 * resizes the grid's two column definitions from that value. The page also disposes its scanner
 * view whenever it disappears.
 */
using System;
using Dorrivan.DeviceAppEvo.Views.Support.Extensions;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Troubleshooting.ScanIssueCode
{
    /// <summary>
    /// Defines a view of scan issue and guidance
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanIssuePage : ContentPage
    {
        /// <summary>
        /// Queried on every layout change, so the orientation comes from the display service rather
        /// than from the page's own size.
        /// </summary>
        private readonly IDisplayService _displayService;

        public static readonly BindableProperty IsLandscapeProperty =
            BindableProperty.Create(nameof(IsLandscape), typeof(bool), typeof(ScanIssuePage), false);

        public static readonly BindableProperty WidthFirstColumnProperty =
            BindableProperty.Create(nameof(WidthFirstColumn), typeof(GridLength), typeof(ScanIssuePage), default(GridLength));

        public static readonly BindableProperty WidthSecondColumnProperty =
            BindableProperty.Create(nameof(WidthSecondColumn), typeof(GridLength), typeof(ScanIssuePage), default(GridLength));

        public ScanIssuePage(IDisplayService displayService)
        {
            _displayService = displayService;

            InitializeComponent();
        }

        public bool IsLandscape
        {
            get => (bool)GetValue(IsLandscapeProperty);
            set => SetValue(IsLandscapeProperty, value);
        }

        public GridLength WidthFirstColumn
        {
            get => (GridLength)GetValue(WidthFirstColumnProperty);
            set => SetValue(WidthFirstColumnProperty, value);
        }

        public GridLength WidthSecondColumn
        {
            get => (GridLength)GetValue(WidthSecondColumnProperty);
            set => SetValue(WidthSecondColumnProperty, value);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This runs on every disappearance, so the scanner view is released whenever the page
            // leaves the screen.
            ScannerView.Dispose();
        }

        private void ScanIssuePage_OnLayoutChanged(object sender, EventArgs e)
        {
            // IsLandscape must be set first, because UpdateGridColumnWidths reads it to choose
            // between the split and single-column layouts.
            IsLandscape = _displayService.IsLandscape();
            UpdateGridColumnWidths();
        }

        private void UpdateGridColumnWidths()
        {
            var gridWidth = Grid.GetHorizontalContentSpace();

            if (IsLandscape)
            {
                // In landscape the two columns get equal absolute widths; for example, 800 units
                // of content space gives 400 and 400.
                Grid.ColumnDefinitions[0].Width = new GridLength(gridWidth / 2);
                Grid.ColumnDefinitions[1].Width = new GridLength(gridWidth / 2);
            }
            else
            {
                // In portrait the first column takes all the space and the second collapses to
                // zero width.
                Grid.ColumnDefinitions[0].Width = new GridLength(gridWidth);
                Grid.ColumnDefinitions[1].Width = new GridLength(0);
            }
        }
    }
}
