/*
 * A warning view that slides up from below its resting position when ShowWarning turns true, and
 * slides back down and hides itself when it turns false. Text and ContentInsets are plain one-way
 * bindable values with no change handling here. A ShowWarning change reaches the static callback,
 * which passes it to the instance method. That method runs the animations named "In" and "Out",
 * which both drive TranslationY.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionWarningView
    {
        public static readonly BindableProperty ContentInsetsProperty = BindableProperty.Create(nameof(ContentInsets), typeof(Thickness), typeof(ConnectionWarningView), new Thickness(), BindingMode.OneWay);
        /// <summary>
        /// The callback fires only when the stored value actually changes, so setting false again
        /// on a hidden view starts no animation.
        /// </summary>
        public static readonly BindableProperty ShowWarningProperty = BindableProperty.Create(nameof(ShowWarning), typeof(bool), typeof(ConnectionWarningView), false, BindingMode.OneWay, null, OnShowWarningChanged);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ConnectionWarningView), null, BindingMode.OneWay);

        public ConnectionWarningView()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public Thickness ContentInsets
        {
            get { return (Thickness)GetValue(ContentInsetsProperty); }
            set { SetValue(ContentInsetsProperty, value); }
        }

        public bool ShowWarning
        {
            get { return (bool)GetValue(ShowWarningProperty); }
            set { SetValue(ShowWarningProperty, value); }
        }
        /// <summary>
        /// Ignores non-bool values and other bindable types. The catch rethrows, so exceptions
        /// propagate unchanged.
        /// </summary>
        private static void OnShowWarningChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                if (newValue is bool)
                {
                    bool boolNewValue = (bool)newValue;
                    if (bindable is ConnectionWarningView view)
                    {
                        view.OnShowWarningChanged(boolNewValue);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void OnShowWarningChanged(bool showWarning)
        {
            if (showWarning)
            {
                // Stops a running "Out" slide so it no longer drives TranslationY while "In" runs.
                this.AbortAnimation("Out");
                // Starts one full height below rest. For example, with Height 40, "In" moves
                // TranslationY from 40 to 0 over 250 ms.
                TranslationY = Height;
                IsVisible = true;

                this.Animate("In", ((double d) => {
                    TranslationY = d;
                }), Height, 0, length: 250, easing: Easing.CubicOut);
            }
            else
            {
                this.AbortAnimation("In");
                // Starts "Out" from rest even if "In" was stopped partway.
                TranslationY = 0;
                this.Animate("Out", ((double d) => {
                    TranslationY = d;
                }), 0, Height, length: 250, easing: Easing.CubicIn, finished: (_, __) => {
                    // Hides the view only once the slide ends, so it stays visible while moving.
                    IsVisible = false;
                });
            }
        }
    }
}
