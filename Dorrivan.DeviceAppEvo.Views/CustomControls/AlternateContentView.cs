/*
 * Swaps the child a ContentView shows between two views based on a boolean. Changing
 * OriginalContent or DisplayAlternateContent runs UpdateContent, which writes Content from the
 * chosen view. Content set directly is copied into OriginalContent the first time.
 * AlternateContent has no change callback, so a new value shows only on the next toggle or
 * OriginalContent change.
 */
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// Puts a child view declared in XAML into OriginalContent rather than straight into Content.
    /// </summary>
    [ContentProperty("OriginalContent")]
    public class AlternateContentView : ContentView
    {
        public static readonly BindableProperty AlternateContentProperty =
            BindableProperty.Create("AlternateContent", typeof(View), typeof(AlternateContentView));

        public static readonly BindableProperty DisplayAlternateContentProperty = BindableProperty.Create(
            "DisplayAlternateContent", typeof(bool), typeof(AlternateContentView), false,
            BindingMode.OneWay, null, OnDisplayAlternateContentChanged);

        public static readonly BindableProperty OriginalContentProperty = BindableProperty.Create(
            "OriginalContent", typeof(View), typeof(AlternateContentView), null,
            BindingMode.OneWay, null, OnOriginalContentChanged);

        public bool DisplayAlternateContent
        {
            get => (bool) GetValue(DisplayAlternateContentProperty);
            set => SetValue(DisplayAlternateContentProperty, value);
        }

        public View AlternateContent
        {
            get => (View) GetValue(AlternateContentProperty);
            set => SetValue(AlternateContentProperty, value);
        }

        public View OriginalContent
        {
            get => (View) GetValue(OriginalContentProperty);
            set => SetValue(OriginalContentProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Captures only while OriginalContent is still null, so later writes to Content by
            // UpdateContent do not replace the stored original; setting it here runs UpdateContent
            // again through the change callback.
            if (propertyName == "Content")
                if (Content != null && OriginalContent == null)
                    OriginalContent = Content;
        }

        private static void OnOriginalContentChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is AlternateContentView view)
                view.UpdateContent();
        }

        private static void OnDisplayAlternateContentChanged(BindableObject bindable, object oldvalue,
            object newvalue)
        {
            if (bindable is AlternateContentView view)
                view.UpdateContent();
        }

        private void UpdateContent()
        {
            // When true, Content becomes AlternateContent even if it is null, which leaves the
            // view empty.
            if (DisplayAlternateContent)
                Content = AlternateContent;
            else
                Content = OriginalContent;
        }
    }
}
