/*
 * Enables drag-to-reorder on a Forms ListView. On attach it swaps the native list's adapter for a
 * ReorderableListAdapter, which also serves as the drag listener and the item long-click listener.
 * Detaching clears both listeners. Changes to the Sorting.IsReorderable attached property switch
 * the adapter's DragDropEnabled flag.
 */
using System.ComponentModel;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AdapterView = Android.Widget.AdapterView;
using ListView = Xamarin.Forms.ListView;

namespace Dorrivan.DeviceAppEvo.Droid.Effects.ReorderableList
{
    public class IsReorderableEffect : PlatformEffect
    {
        private ReorderableListAdapter _reorderableListAdapter;

        private Xamarin.Forms.ListView ListView => Element as Xamarin.Forms.ListView;
        private Android.Widget.ListView NativeListView => Control as Android.Widget.ListView;

        protected override void OnAttached()
        {
            // Setup needs both the Forms and the native list; if either cast fails, no adapter is
            // created.
            if (ListView == null || NativeListView == null)
            {
                return;
            }

            _reorderableListAdapter = new ReorderableListAdapter(ListView, NativeListView);

            // The same adapter object fills the list, receives drag events and starts drags on
            // long click.
            NativeListView.Adapter = _reorderableListAdapter;
            NativeListView.SetOnDragListener(_reorderableListAdapter);
            NativeListView.OnItemLongClickListener = _reorderableListAdapter;
        }

        protected override void OnDetached()
        {
            if (NativeListView == null)
            {
                return;
            }

            // Only the listeners are cleared; the reorderable adapter stays set on the native
            // list.
            NativeListView.SetOnDragListener(null);
            NativeListView.OnItemLongClickListener = null;
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            if (args.PropertyName == Views.Support.Sorting.IsReorderableProperty.PropertyName)
            {
                // The value is read from the attached property on the Forms ListView each time it
                // changes.
                _reorderableListAdapter.DragDropEnabled = Views.Support.Sorting.GetIsReorderable(ListView);
            }
        }
    }
}
