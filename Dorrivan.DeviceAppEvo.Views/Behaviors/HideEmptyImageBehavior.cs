/*
 * Hides an Image whenever it has no Source. The check runs once on attach and again after each
 * change of the Source property, and IsVisible is true exactly when Source is not null.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Behaviors
{
  internal class HideEmptyImageBehavior : Behavior<Image>
  {
    protected override void OnAttachedTo(Image bindable)
    {
      base.OnAttachedTo(bindable);
      bindable.PropertyChanged += Bindable_OnPropertyChanged;
      HideIfEmpty(bindable);
    }

    protected override void OnDetachingFrom(Image bindable)
    {
      base.OnDetachingFrom(bindable);
      bindable.PropertyChanged -= Bindable_OnPropertyChanged;
    }

    private void Bindable_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Acts only on Source changes and only when the sender is an Image; CastTo pattern-matches
      // the sender and skips the call otherwise.
      CheckPropertyChanged(e, "Source", () => CastTo<Image>(sender, HideIfEmpty));
    }

    private void CheckPropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs, string propertyName, Action onPropertyChanged)
    {
      if (propertyChangedEventArgs.PropertyName == propertyName)
        onPropertyChanged.Invoke();
    }

    private void CastTo<T>(object obj, Action<T> onSuccess)
    {
      if (obj is T value)
        onSuccess.Invoke(value);
    }

    private void HideIfEmpty(Image image)
    {
      image.IsVisible = image.Source != null;
    }
  }
}
