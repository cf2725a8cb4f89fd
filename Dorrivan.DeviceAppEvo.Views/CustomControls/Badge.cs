/*
 * Label that shows BadgeCounter as text through BadgeFormatter, with a themed or red background
 * and white text. It also keeps itself at least as wide as it is tall: a text change resets the
 * width request, and the next size change widens the label to its height.
 */
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    public class Badge : Label
    {
        public static readonly BindableProperty BadgeCounterProperty =
                BindableProperty.Create("BadgeCounter", typeof(int), typeof(Badge), 0, propertyChanged: OnCounterChanged);
        private readonly BadgeFormatter _formatter;

        public Badge()
        {
            _formatter = new BadgeFormatter();

            BackgroundColor = GetDefaultBackgroundColor();
            TextColor = GetDefaultTextColor();
            LineBreakMode = LineBreakMode.MiddleTruncation;
        }

        public int BadgeCounter
        {
            get => (int)GetValue(BadgeCounterProperty);
            set => SetValue(BadgeCounterProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Text))
            {
                // -1 restores automatic width so the label is measured again for the new text.
                WidthRequest = -1;
            }

            if (propertyName == nameof(Height) || propertyName == nameof(Width))
            {
                // Only while auto-sized: for example, with Width 12 and Height 20 the request
                // becomes 20. The next layout gives Width 20, which is not below Height, so this
                // does not repeat.
                if (WidthRequest < 0 && Width < Height)
                {
                    WidthRequest = Height;
                }
            }
        }

        private static void OnCounterChanged(BindableObject bindable, object oldvalue, object newValue)
        {
            // For example, 0 clears the text, 3 shows "3" and 12 shows " 10+ ".
            if (bindable is Badge badge && newValue is int n)
            {
                badge.Text = badge._formatter.FormatNumber(n);
            }
        }

        private Color GetDefaultBackgroundColor()
        {
            // Needs Application.Current when the badge is built; a missing resource or one that is
            // not a Color falls back to red.
            if (Application.Current.Resources.TryGetValue("ColorBackgroundErrorTitle", out var r))
                if (r is Color c)
                    return c;

            return Color.Red;
        }

        private Color GetDefaultTextColor()
        {
            return Color.White;
        }
    }
}
