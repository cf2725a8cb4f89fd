/*
 * Code-behind of a reusable status view whose layout comes from its compiled XAML. It declares
 * bindable properties with typed wrappers, which the page or view model fills in. It also exposes
 * the insets and the navigation bar flag it offers as an IContentInsetsView.
 */
using System.Windows.Input;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.ProgramStatus.GenericProgramStatus
{
    /// <summary>
    /// A device's warning or malfunction: a title and icon, the event's code, title and text, and a
    /// button to the solution when a SolveIssueCommand is bound.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericProgramStatusView : ContentView, IContentInsetsView
    {
        /// <summary>
        /// Text and image properties default to null until something sets them.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(GenericProgramStatusView));
        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(GenericProgramStatusView));
        public static readonly BindableProperty NotificationIdentifierProperty = BindableProperty.Create(nameof(NotificationIdentifier), typeof(string), typeof(GenericProgramStatusView));
        public static readonly BindableProperty NotificationTitleProperty = BindableProperty.Create(nameof(NotificationTitle), typeof(string), typeof(GenericProgramStatusView));
        public static readonly BindableProperty NotificationTextProperty = BindableProperty.Create(nameof(NotificationText), typeof(string), typeof(GenericProgramStatusView));
        /// <summary>
        /// ShowPlaceholder defaults to false.
        /// </summary>
        public static readonly BindableProperty ShowPlaceholderProperty = BindableProperty.Create(nameof(ShowPlaceholder), typeof(bool), typeof(GenericProgramStatusView));
        public static readonly BindableProperty SolveIssueCommandProperty = BindableProperty.Create(nameof(SolveIssueCommand), typeof(ICommand), typeof(GenericProgramStatusView));
        /// <summary>
        /// The three Thickness properties default to zero on every side; nothing in this class
        /// combines them.
        /// </summary>
        public static readonly BindableProperty ContentInsetsProperty = BindableProperty.Create(nameof(ContentInsets), typeof(Thickness), typeof(GenericProgramStatusView), new Thickness());
        public static readonly BindableProperty BasePaddingProperty = BindableProperty.Create(nameof(BasePadding), typeof(Thickness), typeof(GenericProgramStatusView), new Thickness());
        public static readonly BindableProperty SafeAreaInsetsProperty = BindableProperty.Create(nameof(SafeAreaInsets), typeof(Thickness), typeof(GenericProgramStatusView), new Thickness());

        public GenericProgramStatusView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each wrapper only reads and writes its BindableProperty, so values from a binding, a
        /// style or code all pass through GetValue and SetValue.
        /// </summary>
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconSource { get => (ImageSource)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }
        public string NotificationIdentifier { get => (string)GetValue(NotificationIdentifierProperty); set => SetValue(NotificationIdentifierProperty, value); }
        public string NotificationTitle { get => (string)GetValue(NotificationTitleProperty); set => SetValue(NotificationTitleProperty, value); }
        public string NotificationText { get => (string)GetValue(NotificationTextProperty); set => SetValue(NotificationTextProperty, value); }
        public bool ShowPlaceholder { get => (bool)GetValue(ShowPlaceholderProperty); set => SetValue(ShowPlaceholderProperty, value); }
        public ICommand SolveIssueCommand { get => (ICommand)GetValue(SolveIssueCommandProperty); set => SetValue(SolveIssueCommandProperty, value); }
        public Thickness ContentInsets { get => (Thickness)GetValue(ContentInsetsProperty); set => SetValue(ContentInsetsProperty, value); }
        public Thickness BasePadding { get => (Thickness)GetValue(BasePaddingProperty); set => SetValue(BasePaddingProperty, value); }
        public Thickness SafeAreaInsets { get => (Thickness)GetValue(SafeAreaInsetsProperty); set => SetValue(SafeAreaInsetsProperty, value); }
        /// <summary>
        /// Not bindable and not cached: each access reads the HasNavigationBar attached property
        /// from this view, which is true when it was never set.
        /// </summary>
        public bool HasNavigationBar => NavigationPage.GetHasNavigationBar(this);
    }
}
