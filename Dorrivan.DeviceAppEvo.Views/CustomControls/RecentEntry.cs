using System;
using System.Linq;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// An entry that offers the recent values from Items that start with the typed text while it has
    /// focus; tapping one takes it. The offers stay until the text changes, so leaving the entry to
    /// tap one does not remove it. SelectedItem is the typed or taken text and binds two-way by
    /// default.
    /// </summary>
    public class RecentEntry : ContentView
    {
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items), typeof(string[]), typeof(RecentEntry), null, propertyChanged: OnSuggestionsChanged);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(string), typeof(RecentEntry), null, BindingMode.TwoWay, propertyChanged: OnSuggestionsChanged);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(RecentEntry), null);
        public static readonly BindableProperty EntryAutomationIdProperty = BindableProperty.Create(nameof(EntryAutomationId), typeof(string), typeof(RecentEntry), null);
        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(RecentEntry), ReturnType.Default);

        private readonly CustomEntry _entry = new CustomEntry();
        private readonly StackLayout _suggestions = new StackLayout { Spacing = 0, IsVisible = false };

        public RecentEntry()
        {
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(SelectedItem), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            _entry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(ReturnType), source: this));
            _entry.SetBinding(AutomationIdProperty, new Binding(nameof(EntryAutomationId), source: this));
            _entry.Focused += (sender, e) => UpdateSuggestions();
            _entry.Completed += entry => Completed?.Invoke(this);

            Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
        }

        public event Action<RecentEntry> Completed;

        public string[] Items
        {
            get { return (string[])GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public string SelectedItem
        {
            get { return (string)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public string EntryAutomationId
        {
            get { return (string)GetValue(EntryAutomationIdProperty); }
            set { SetValue(EntryAutomationIdProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        /// <summary>
        /// Returns nothing, unlike VisualElement.Focus, so it can be queued as an Action.
        /// </summary>
        public new void Focus()
        {
            _entry.Focus();
        }

        private static void OnSuggestionsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RecentEntry)bindable).UpdateSuggestions();
        }

        /// <summary>
        /// A value equal to the text is not offered, since taking it would change nothing.
        /// </summary>
        private void UpdateSuggestions()
        {
            var text = SelectedItem ?? string.Empty;
            var matches = _entry.IsFocused
                ? (Items ?? new string[0]).Where(item => item != text && item.StartsWith(text, StringComparison.CurrentCultureIgnoreCase)).ToArray()
                : new string[0];

            _suggestions.Children.Clear();
            foreach (var match in matches)
            {
                _suggestions.Children.Add(new Button { Text = match, Command = new Command(() => SelectedItem = match) });
            }

            _suggestions.IsVisible = matches.Length > 0;
        }
    }
}
