/*
 * Shows a program's running status and keeps the header label placed to suit the orientation. Most
 * of the state is held in one-way bindable properties such as the insets, padding, remaining time
 * and animation flag. On each size allocation that differs from the last stored size, the new
 * width and height are saved first. The label's AbsoluteLayout bounds are then chosen from them:
 * top-left when wider than tall, top-center otherwise.
 */
using Dorrivan.DeviceAppEvo.Views.CustomControls.EvolutionProgressAnimation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.ProgramStatusRunning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramStatusRunningView : ContentView, Libs.App.SafeAreaInsets.Contracts.IContentInsetsView
    {
        public static readonly BindableProperty ContentInsetsProperty = BindableProperty.Create("ContentInsets", typeof(Thickness), typeof(ProgramStatusRunningView), default(Thickness), BindingMode.OneWay, null, null, null, null, null);
        public static readonly BindableProperty RemainingTimeProperty = BindableProperty.Create("RemainingTime", typeof(string), typeof(ProgramStatusRunningView), null, BindingMode.OneWay, null, null, null, null, null);
        /// <summary>
        /// Defaults to true, so the animation is on unless a binding sets it false.
        /// </summary>
        public static readonly BindableProperty RunAnimationProperty = BindableProperty.Create("RunAnimation", typeof(bool), typeof(ProgramStatusRunningView), true, BindingMode.OneWay, null, null, null, null, null);
        public static readonly BindableProperty BasePaddingProperty = BindableProperty.Create("BasePadding", typeof(Thickness), typeof(ProgramStatusRunningView), default(Thickness), BindingMode.OneWay, null, null, null, null, null);
        public static readonly BindableProperty SafeAreaInsetsProperty = BindableProperty.Create("SafeAreaInsets", typeof(Thickness), typeof(ProgramStatusRunningView), default(Thickness), BindingMode.OneWay, null, null, null, null, null);
        /// <summary>
        /// Both start at zero, so the first non-zero allocation always counts as a size change.
        /// </summary>
        private double _height;
        private double _width;
        /// <summary>
        /// Width and height of -1 equal AbsoluteLayout.AutoSize, so the label keeps its measured
        /// size; an X of 0.5 centers it when X is proportional.
        /// </summary>
        private Rectangle TopCenterLayoutBounds { get; } = new Rectangle(0.5, 0, -1, -1);
        private Rectangle TopLeftLayoutBounds { get; } = new Rectangle(0, 0, -1, -1);

        public ProgramStatusRunningView()
        {
            InitializeComponent();
        }

        public bool RunAnimation
        {
            get { return (bool)GetValue(RunAnimationProperty); }
            set { SetValue(RunAnimationProperty, value); }
        }

        public Thickness BasePadding
        {
            get { return (Thickness)GetValue(BasePaddingProperty); }
            set { SetValue(BasePaddingProperty, value); }
        }

        public Thickness ContentInsets
        {
            get { return (Thickness)GetValue(ContentInsetsProperty); }
            set { SetValue(ContentInsetsProperty, value); }
        }

        public bool HasNavigationBar
        {
            // Always false, whatever the layout or bindings.
            get { return false; }
        }
        public Thickness SafeAreaInsets
        {
            get { return (Thickness)GetValue(SafeAreaInsetsProperty); }
            set { SetValue(SafeAreaInsetsProperty, value); }
        }

        private bool IsInLandscapeOrientation
        {
            // Width equal to height, such as 0 by 0 before layout, counts as portrait, so the
            // header goes top-center.
            get { return _width > _height; }
        }

        /// <summary>
        /// The accessor is private but the bindable property is public, so bindings can still set
        /// this value.
        /// </summary>
        private string RemainingTime
        {
            get { return (string)GetValue(RemainingTimeProperty); }
            set { SetValue(RemainingTimeProperty, value); }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Repeated allocations of the same size, for example 400 by 800 twice, skip the update
            // and leave the header bounds untouched.
            if (SizeHasChanged(width, height))
            {
                // Must run before SetHeaderPosition, because the orientation check reads the
                // stored fields.
                UpdateSize(width, height);
                SetHeaderPosition();
            }
        }

        private Rectangle GetHeaderLayoutBounds()
        {
            return IsInLandscapeOrientation ? TopLeftLayoutBounds : TopCenterLayoutBounds;
        }

        private void SetHeaderPosition()
        {
            AbsoluteLayout.SetLayoutBounds(HeaderLabel, GetHeaderLayoutBounds());
        }

        private bool SizeHasChanged(double width, double height)
        {
            // Differences of 0.000001 or less count as equal, which absorbs floating-point noise
            // between layout passes.
            return Math.Abs(width - _width) > 0.000001 || Math.Abs(height - _height) > 0.000001;
        }

        private void UpdateSize(double width, double height)
        {
            _width = width;
            _height = height;
        }
    }
}
