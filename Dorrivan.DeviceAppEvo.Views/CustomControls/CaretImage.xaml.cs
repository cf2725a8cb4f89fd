/*
 * Code-behind for a caret image with a bindable Expanded flag. Its SetRotation delegate sets
 * Rotation by default and is assigned before InitializeComponent, so it is already in place while
 * the XAML content is built.
 */
using System;
using Dorrivan.DeviceAppEvo.Views.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaretImage
    {
        public static readonly BindableProperty ExpandedProperty =
            BindableProperty.Create(nameof(Expanded), typeof(bool), typeof(CaretImage));

        public CaretImage()
        {
            SetRotation = OnSetRotation;
            InitializeComponent();
        }

        public bool Expanded
        {
            get => (bool) GetValue(ExpandedProperty);
            set => SetValue(ExpandedProperty, value);
        }

        /// <summary>
        /// Public and settable, so other code can replace how a rotation value is applied.
        /// </summary>
        public Action<double> SetRotation { get; set; }

        private void OnSetRotation(double value)
        {
            Rotation = value;
        }
    }
}
