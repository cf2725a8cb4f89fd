/*
 * Stands in for an empty list with a centered title and an optional link below it. Title,
 * ActionDescription and Command are bindable properties. The inner controls bind to them with this
 * view as their source, so they follow whatever the page sets or binds, independent of the
 * BindingContext. The link starts hidden and shows only while ActionDescription holds non-blank
 * text.
 */
using System.Windows.Input;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.ListEmpty
{
    /// <summary>
    /// Stands in for an empty list: Title says that there is nothing, and ActionDescription, shown
    /// only when set, is a link that runs Command, e.g. "Add device".
    /// </summary>
    public class ListEmptyView : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ListEmptyView), null);
        /// <summary>
        /// Visibility is set in the change callback, not by a binding. Null, empty or
        /// whitespace-only text hides the link: " " hides it, while "Add device" shows it.
        /// </summary>
        public static readonly BindableProperty ActionDescriptionProperty = BindableProperty.Create(nameof(ActionDescription), typeof(string), typeof(ListEmptyView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ListEmptyView)bindable)._action.IsVisible = !string.IsNullOrWhiteSpace((string)newValue));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ListEmptyView), null);

        /// <summary>
        /// Starts hidden because the callback above runs only when ActionDescription changes from
        /// its null default.
        /// </summary>
        private readonly LinkLabel _action = new LinkLabel { IsVisible = false, HorizontalTextAlignment = TextAlignment.Center, AutomationId = "ListEmptyAction" };

        public ListEmptyView()
        {
            var title = new Label { HorizontalTextAlignment = TextAlignment.Center, AutomationId = "ListEmptyTitle" };
            title.SetDynamicResource(StyleProperty, "DorrivanMainLabelStyle");
            // With source: this, the title shows this view's Title even while the BindingContext
            // is a view model.
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));

            _action.SetBinding(Label.TextProperty, new Binding(nameof(ActionDescription), source: this));
            // A tap on the link goes through LinkLabel's ClickCommand to whatever Command is set
            // on this view.
            _action.SetBinding(LinkLabel.ClickCommandProperty, new Binding(nameof(Command), source: this));

            // Title and link are stacked and centered vertically in the space the list leaves.
            Content = new StackLayout { VerticalOptions = LayoutOptions.Center, Spacing = 16, Children = { title, _action } };
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string ActionDescription
        {
            get { return (string)GetValue(ActionDescriptionProperty); }
            set { SetValue(ActionDescriptionProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
