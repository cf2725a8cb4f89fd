/*
 * Shows a Label only while its Text has visible characters, checking once on attach and again
 * after each Text change.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Behaviors
{
  public class HideEmptyLabelBehavior : Behavior<Label>
  {
    protected override void OnAttachedTo(Label label)
    {
      base.OnAttachedTo(label);
      label.PropertyChanged += Label_OnPropertyChanged;
      UpdateVisibility(label);
    }

    protected override void OnDetachingFrom(Label label)
    {
      base.OnDetachingFrom(label);
      label.PropertyChanged -= Label_OnPropertyChanged;
    }

    private void Label_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(Label.Text))
        UpdateVisibility(sender as Label);
    }

    private void UpdateVisibility(Label label)
    {
      // Null, empty or whitespace-only text such as "  " hides the label. The null check covers a
      // sender that is not a Label.
      if(label!=null)
        label.IsVisible = !string.IsNullOrWhiteSpace(label.Text);
    }
  }
}
