/*
 * Shows a list of tutorials. It keeps a content margin in step with the safe-area insets supplied
 * by the base page, and passes each tapped item's Tutorial to a bindable command.
 */
using Dorrivan.DeviceAppEvo.Views.Support.Extensions;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Dorrivan.Libs.App.Tutorials.Contracts;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Tutorials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialsPage : CheckNetworkConnectionPageBase
    {
        private Thickness _contentMargin;
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(
            nameof(ClickCommand),
            typeof(Command),
            typeof(TutorialsPage),
            null,
            BindingMode.OneWay);

        public TutorialsPage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting this property raises OnPropertyChanged with its own name, which the override
        /// below ignores, so the recalculation does not loop.
        /// </summary>
        public Thickness ContentMargin
        {
            get { return _contentMargin; }
            set
            {
                // Equal values return early, so bindings are notified only on a real change.
                if (value == _contentMargin)
                {
                    return;
                }

                _contentMargin = value;
                OnPropertyChanged();
            }
        }

        public Command ClickCommand
        {
            get {return (Command) GetValue(ClickCommandProperty);}
            set {SetValue(ClickCommandProperty, value);}
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName != nameof(ContentInsets))
            {
                return;
            }

            // Combines the current insets with 16 units of left and right padding by way of Merge.
            ContentMargin = ContentInsets.Merge(new Thickness(16, 0, 16, 0));
        }

        /// <summary>
        /// The item cell's Clicked event routes here.
        /// </summary>
        private void ClickableViewCell_OnClicked(object sender, EventArgs e)
        {
            var tutorial = ToTutorial(sender);
            // If no command is bound, the tap is ignored; a null tutorial is still passed when the
            // cell holds none.
            ClickCommand?.Execute(tutorial);
        }

        private Tutorial ToTutorial(object sender)
        {
            var cell = sender as ViewCell;
            // Gives null if the sender is not a ViewCell or its context is not a Tutorial.
            return cell?.BindingContext as Tutorial;
        }
    }
}
