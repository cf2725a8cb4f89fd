using System.Linq;
using Dorrivan.DeviceAppEvo.Views.Effects;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Support
{
    /// <summary>
    /// IsReorderable on a list view lets the user drag its rows; the platform's IsReorderableEffect,
    /// added on the first value, follows later changes of the property.
    /// </summary>
    public static class Sorting
    {
        public static readonly BindableProperty IsReorderableProperty =
            BindableProperty.CreateAttached("IsReorderable", typeof(bool), typeof(Sorting), false, propertyChanged: OnIsReorderableChanged);

        public static bool GetIsReorderable(BindableObject view)
        {
            return (bool)view.GetValue(IsReorderableProperty);
        }

        public static void SetIsReorderable(BindableObject view, bool value)
        {
            view.SetValue(IsReorderableProperty, value);
        }

        private static void OnIsReorderableChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ListView listView && !listView.Effects.OfType<IsReorderableEffect>().Any())
            {
                listView.Effects.Add(new IsReorderableEffect());
            }
        }
    }
}
