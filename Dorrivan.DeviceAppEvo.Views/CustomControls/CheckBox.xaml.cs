using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// Partial class of checkbox
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBox : ContentView
    {
        /// <summary>
        /// Identifies the BorderImageSource bindable property
        /// </summary>
        public static readonly BindableProperty BorderImageSourceProperty =
            BindableProperty.Create(nameof(BorderImageSource), typeof(ImageSource), typeof(CheckBox));

        /// <summary>
        /// Identifies the CheckedBackgroundImageSource bindable property
        /// </summary>
        public static readonly BindableProperty CheckedBackgroundImageSourceProperty =
            BindableProperty.Create(nameof(CheckedBackgroundImageSource), typeof(ImageSource), typeof(CheckBox));

        /// <summary>
        /// Identifies the CheckmarkImageSource bindable property
        /// </summary>
        public static readonly BindableProperty CheckmarkImageSourceProperty =
            BindableProperty.Create(nameof(CheckmarkImageSource), typeof(ImageSource), typeof(CheckBox));

        /// <summary>
        /// Identifies the IsChecked bindable property
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked),
            typeof(bool),
            typeof(CheckBox),
            false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: CheckedPropertyChanged);

        /// <summary>
        /// Identifies the Text bindable property
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(CheckBox),
            string.Empty,
            propertyChanged: OnTextChanged);

        /// <summary>
        /// Identifies the CheckedCommand bindable property.
        /// </summary>
        public static readonly BindableProperty CheckedChangedCommandProperty =
            BindableProperty.Create(nameof(CheckedChangedCommand), typeof(Command), typeof(CheckBox));

        /// <summary>
        /// Identifies the LabelStyle bindable property
        /// </summary>
        public static readonly BindableProperty LabelStyleProperty =
            BindableProperty.Create(nameof(LabelStyle), typeof(Style), typeof(CheckBox));

        /// <summary>
        /// Initializes a new instance of the CheckBox class
        /// </summary>
        public CheckBox()
        {
            // The images and label bind to this control through x:Reference, so their sources
            // follow these bindable properties without a BindingContext being set.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the border image
        /// </summary>
        public ImageSource BorderImageSource
        {
            get => (ImageSource)GetValue(BorderImageSourceProperty);
            set => SetValue(BorderImageSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the checked background image
        /// </summary>
        public ImageSource CheckedBackgroundImageSource
        {
            get => (ImageSource)GetValue(CheckedBackgroundImageSourceProperty);
            set => SetValue(CheckedBackgroundImageSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the checkmark image
        /// </summary>
        public ImageSource CheckmarkImageSource
        {
            get => (ImageSource)GetValue(CheckmarkImageSourceProperty);
            set => SetValue(CheckmarkImageSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the check-state of checkbox
        /// </summary>
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// Gets or sets the text
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Gets or sets the checked changed command
        /// </summary>
        public Command CheckedChangedCommand
        {
            get => (Command)GetValue(CheckedChangedCommandProperty);
            set => SetValue(CheckedChangedCommandProperty, value);
        }

        /// <summary>
        /// Gets the built-in label (can be used if you need more properties of the label than you can pass with text)
        /// </summary>
        public Label Label => ControlLabel;

        /// <summary>
        /// Gets or sets the label style
        /// </summary>
        public Style LabelStyle
        {
            get => (Style)GetValue(LabelStyleProperty);
            set => SetValue(LabelStyleProperty, value);
        }

        /// <summary>
        /// Triggered when the checked property is changed.
        /// </summary>
        /// <param name="bindable">Binded Object</param>
        /// <param name="oldValue">Value before change</param>
        /// <param name="newValue">New value</param>
        private static void CheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CheckBox)bindable).ApplyCheckedState();
        }

        /// <summary>
        /// Triggered when text property is changed.
        /// </summary>
        /// <param name="bindable">Binded Object</param>
        /// <param name="oldvalue">Value before change</param>
        /// <param name="newvalue">New value</param>
        private static void OnTextChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is CheckBox checkbox)
            {
                // A null value gives a null text here, which the visibility check treats as empty.
                var text = newvalue?.ToString();
                // Null, empty and whitespace-only text all hide the label. The default empty Text
                // does not raise this callback, so the XAML IsVisible="False" is what hides the
                // label at start.
                checkbox.ControlLabel.IsVisible = !string.IsNullOrWhiteSpace(text);
            }
        }

        /// <summary>
        /// Sets the check state of the checkbox
        /// </summary>
        private void ApplyCheckedState()
        {
            // The animation is built before it runs because the parameters also reset the
            // checkmark scale.
            Animation transitionAnimation = CreateCheckedStateTransitionAnimation();
            RunAnimation(transitionAnimation);
            // The command runs as soon as the animation is started, not when it finishes. It runs
            // for every IsChecked change, whether from a binding or from code.
            ExecuteCheckChangedCommand();
        }

        /// <summary>
        /// Creates the check state transition animation (from checked to unchecked or from unchecked to checked state).
        /// </summary>
        private Animation CreateCheckedStateTransitionAnimation()
        {
            (double fadeStartValue, double fadeEndValue, double scaleStartValue, double scaleEndValue, Easing checkEasing)
                = GetAnimationParameters();

            Animation fadeAnimation = CreateFadeAnimation(fadeStartValue, fadeEndValue);
            Animation checkFadeAnimation = CreateCheckFadeAnimation(fadeStartValue, fadeEndValue, checkEasing);
            Animation checkBounceAnimation = CreateCheckBounceAnimation(scaleStartValue, scaleEndValue, checkEasing);

            // The three animations are combined so that one Commit starts, and a later Commit
            // aborts, all of them together.
            return AggregateAnimations(fadeAnimation, checkFadeAnimation, checkBounceAnimation);
        }

        /// <summary>
        /// Runs the animation.
        /// </summary>
        private void RunAnimation(Animation animation)
        {
            // Rate is 16 ms per frame over 400 ms in total. Committing again under the same name
            // on this control aborts any running "checkAnimation", so rapid toggles restart from
            // the new state's start values rather than stacking.
            animation.Commit(this, "checkAnimation", 16, 400);
        }

        /// <summary>
        /// Gets the animation parameters.
        /// </summary>
        private (double fadeStartValue, double fadeEndValue, double scaleStartValue, double scaleEndValue, Easing easing) GetAnimationParameters()
        {
            // This is called from the property-changed callback, so IsChecked already holds the
            // new value and the parameters describe the transition into it.
            if (IsChecked)
            {
                // The checkmark must be shrunk before the bounce starts at 160 ms. Otherwise it
                // would show at its old full scale while fading in and then snap to 0 when the
                // bounce begins.
                CheckedImage.Scale = 0;
                return (
                    fadeStartValue: 0.0,
                    fadeEndValue: 1.0,
                    scaleStartValue: 0.0,
                    scaleEndValue: 1.0,
                    easing: Easing.CubicIn
                );
            }

            // Unchecking reverses the values: fade 1 to 0 and scale 1 to 0. Scale is not reset
            // here because the checkmark is expected to be at 1 from the previous check.
            return (
                fadeStartValue: 1.0,
                fadeEndValue: 0.0,
                scaleStartValue: 1.0,
                scaleEndValue: 0.0,
                easing: Easing.CubicOut
            );
        }

        /// <summary>
        /// Creates the fade animation.
        /// </summary>
        private Animation CreateFadeAnimation(
            double fadeStartValue,
            double fadeEndValue)
        {
            return new Animation(
                            callback: d =>
                            {
                                // The background always uses CubicOut, while the checkmark uses
                                // the direction-dependent easing passed in.
                                CheckedBackground.Opacity = d;
                            },
                            start: fadeStartValue,
                            end: fadeEndValue,
                            easing: Easing.CubicOut);
        }

        /// <summary>
        /// Creates the check fade animation.
        /// </summary>
        private Animation CreateCheckFadeAnimation(
            double fadeStartValue,
            double fadeEndValue,
            Easing checkEasing)
        {
            return new Animation(
                            callback: d =>
                            {
                                CheckedImage.Opacity = d;
                            },
                            start: fadeStartValue,
                            end: fadeEndValue,
                            easing: checkEasing);
        }

        /// <summary>
        /// Creates the check bounce animation.
        /// </summary>
        private Animation CreateCheckBounceAnimation(
            double scaleStartValue,
            double scaleEndValue,
            Easing checkEasing)
        {
            return new Animation(
                            callback: d =>
                            {
                                CheckedImage.Scale = d;
                            },
                            start: scaleStartValue,
                            end: scaleEndValue,
                            easing: checkEasing);
        }

        /// <summary>
        /// Aggregates the animations.
        /// </summary>
        /// <param name="fadeAnimation">Fade animation.</param>
        /// <param name="checkFadeAnimation">Check fade animation.</param>
        /// <param name="checkBounceAnimation">Check bounce animation.</param>
        /// <returns>All animations in one.</returns>
        private Animation AggregateAnimations(
            Animation fadeAnimation,
            Animation checkFadeAnimation,
            Animation checkBounceAnimation)
        {
            var aggregateAnimation = new Animation();

            // On the 400 ms timeline the background and checkmark fades run from 0 to 240 ms.
            aggregateAnimation.Add(beginAt: 0, finishAt: 0.6, animation: fadeAnimation);
            aggregateAnimation.Add(beginAt: 0, finishAt: 0.6, animation: checkFadeAnimation);
            // The bounce runs from 160 to 400 ms, overlapping the fades between 160 and 240 ms.
            aggregateAnimation.Add(beginAt: 0.4, finishAt: 1, animation: checkBounceAnimation);

            return aggregateAnimation;
        }

        /// <summary>
        /// Executes the check changed command.
        /// </summary>
        private void ExecuteCheckChangedCommand()
        {
            // With no command bound, or when CanExecute returns false, the change is applied and
            // animated but nothing is notified.
            if (CheckedChangedCommand != null && CheckedChangedCommand.CanExecute(this))
            {
                // The parameter is the control itself, so a handler reads IsChecked from it to
                // learn the new state.
                CheckedChangedCommand.Execute(this);
            }
        }
    }
}
