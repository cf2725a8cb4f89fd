using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Behaviors
{
  /// <summary>
  /// Clears the list's selection right after an item is selected, so rows act as buttons and the
  /// same row can be chosen again.
  /// </summary>
  public class UnselectListViewItemBehavior : Behavior<ListView>
  {
    protected override void OnAttachedTo(ListView listView)
    {
      base.OnAttachedTo(listView);
      listView.ItemSelected += ListView_OnItemSelected;
    }

    protected override void OnDetachingFrom(ListView listView)
    {
      base.OnDetachingFrom(listView);
      listView.ItemSelected -= ListView_OnItemSelected;
    }

    private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
      // Clearing raises ItemSelected again with null, which ends here.
      if (e.SelectedItem != null && sender is ListView listView)
        listView.SelectedItem = null;
    }
  }
}
