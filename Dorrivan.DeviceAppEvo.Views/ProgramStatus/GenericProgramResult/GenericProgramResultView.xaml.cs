/*
 * A reusable Xamarin.Forms content view that shows the result of a program, with its name, images,
 * status, message, batch counts and remaining temperature, all held in bindable properties. Each
 * property is a plain wrapper over GetValue and SetValue, so a bound or set value is stored by the
 * bindable property system and read back from it. The view keeps no other state and has no logic
 * beyond loading its XAML in the constructor.
 */
using System.Reactive.Subjects;

using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.GenericProgramResult
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericProgramResultView : ContentView, IContentInsetsView
    {
        /// <summary>
        /// Every field here uses OneWay as the default binding mode, so values flow from the
        /// binding source into the view and never back. Thickness defaults are new Thickness(),
        /// which is zero on all four sides.
        /// </summary>
        public static readonly BindableProperty ContentInsetsProperty = BindableProperty.Create(nameof(ContentInsets), typeof(Thickness), typeof(GenericProgramResultView), new Thickness(), BindingMode.OneWay);
        public static readonly BindableProperty BasePaddingProperty = BindableProperty.Create(nameof(BasePadding), typeof(Thickness), typeof(GenericProgramResultView), new Thickness(), BindingMode.OneWay);
        /// <summary>
        /// The batch counts are typed as string, not numbers, so any formatting must be done before
        /// the value reaches the view; the default is null.
        /// </summary>
        public static readonly BindableProperty BatchesDayProperty = BindableProperty.Create(nameof(BatchesDay), typeof(string), typeof(GenericProgramResultView), null, BindingMode.OneWay);
        public static readonly BindableProperty BatchesTotalProperty = BindableProperty.Create(nameof(BatchesTotal), typeof(string), typeof(GenericProgramResultView), null, BindingMode.OneWay);
        public static readonly BindableProperty MessageColorProperty = BindableProperty.Create(nameof(MessageColor), typeof(Color), typeof(GenericProgramResultView), new Color(), BindingMode.OneWay);
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(GenericProgramResultView), null, BindingMode.OneWay);
        public static readonly BindableProperty ProgramImageProperty = BindableProperty.Create(nameof(ProgramImage), typeof(string), typeof(GenericProgramResultView), null, BindingMode.OneWay);
        public static readonly BindableProperty ProgramNameProperty = BindableProperty.Create(nameof(ProgramName), typeof(string), typeof(GenericProgramResultView), null, BindingMode.OneWay);
        /// <summary>
        /// This field's name differs from the property it registers: it is registered as
        /// nameof(ProgramStatusImage), so bindings and style setters must use the name
        /// ProgramStatusImage.
        /// </summary>
        public static readonly BindableProperty ProgramStatusImageSourceProperty = BindableProperty.Create(nameof(ProgramStatusImage), typeof(string), typeof(GenericProgramResultView), null, BindingMode.OneWay);
        public static readonly BindableProperty ProgramStatusProperty = BindableProperty.Create(nameof(ProgramStatus), typeof(string), typeof(GenericProgramResultView), null, BindingMode.OneWay);
        /// <summary>
        /// The only numeric property; it is an int with a default of 0, so an unset value can't be
        /// told apart from an explicit zero.
        /// </summary>
        public static readonly BindableProperty RemainingTemperatureProperty = BindableProperty.Create(nameof(RemainingTemperature), typeof(int), typeof(GenericProgramResultView), 0, BindingMode.OneWay);
        public static readonly BindableProperty SafeAreaInsetsProperty = BindableProperty.Create(nameof(SafeAreaInsets), typeof(Thickness), typeof(GenericProgramResultView), new Thickness(), BindingMode.OneWay);

        public GenericProgramResultView()
        {
            // Loads the XAML compiled at build time because of the XamlCompilation attribute;
            // named elements from the markup exist only after this call.
            InitializeComponent();
        }

        public Thickness ContentInsets { get => (Thickness)GetValue(ContentInsetsProperty); set => SetValue(ContentInsetsProperty, value); }
        public Thickness BasePadding { get => (Thickness)GetValue(BasePaddingProperty); set => SetValue(BasePaddingProperty, value); }
        public string BatchesDay { get => (string)GetValue(BatchesDayProperty); set => SetValue(BatchesDayProperty, value); }
        public string BatchesTotal { get => (string)GetValue(BatchesTotalProperty); set => SetValue(BatchesTotalProperty, value); }
        /// <summary>
        /// Not bindable and not cached: it reads the NavigationPage.HasNavigationBar attached
        /// property on this view each time, so changing that value raises no change notification
        /// through this property.
        /// </summary>
        public bool HasNavigationBar => NavigationPage.GetHasNavigationBar(this);
        public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }
        public Color MessageColor { get => (Color)GetValue(MessageColorProperty); set => SetValue(MessageColorProperty, value); }
        public string ProgramImage { get => (string)GetValue(ProgramImageProperty); set => SetValue(ProgramImageProperty, value); }
        public string ProgramName { get => (string)GetValue(ProgramNameProperty); set => SetValue(ProgramNameProperty, value); }
        public string ProgramStatus { get => (string)GetValue(ProgramStatusProperty); set => SetValue(ProgramStatusProperty, value); }
        public string ProgramStatusImage { get => (string)GetValue(ProgramStatusImageSourceProperty); set => SetValue(ProgramStatusImageSourceProperty, value); }
        /// <summary>
        /// The cast to int is safe only because the property was registered with typeof(int).
        /// </summary>
        public int RemainingTemperature { get => (int)GetValue(RemainingTemperatureProperty); set => SetValue(RemainingTemperatureProperty, value); }
        public Thickness SafeAreaInsets { get => (Thickness)GetValue(SafeAreaInsetsProperty); set => SetValue(SafeAreaInsetsProperty, value); }
    }
}
