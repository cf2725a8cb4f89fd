using System.ComponentModel;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Behaviors
{
  /// <summary>
  /// Workaround: a layout whose Padding is bound to the page's content insets does not always lay
  /// its children out again when the insets change, so every Padding change forces a new layout.
  /// </summary>
  public class SetPaddingFromInsetsWorkaroundBehavior : Behavior<Layout>
  {
    protected override void OnAttachedTo(Layout layout)
    {
      base.OnAttachedTo(layout);
      layout.PropertyChanged += Layout_OnPropertyChanged;
    }

    protected override void OnDetachingFrom(Layout layout)
    {
      base.OnDetachingFrom(layout);
      layout.PropertyChanged -= Layout_OnPropertyChanged;
    }

    private void Layout_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(Layout.Padding) && sender is Layout layout)
        layout.ForceLayout();
    }
  }
}
