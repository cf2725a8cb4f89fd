/*
 * Renders a ClickableViewCell as a NativeClickableViewCell that wraps the content view built by
 * the standard ViewCellRenderer. GetCellCore checks the incoming types, reuses a recycled
 * NativeClickableViewCell when Android passes one, rebuilds its content, and gives that content
 * the theme's selectable-item background and click flags. The accessibility description comes from
 * BindableAutomationId, or from AutomationId when that is null.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Dorrivan.DeviceAppEvo.Droid.NativeViews;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using R = Android.Resource;

[assembly: ExportRenderer(typeof(ClickableViewCell), typeof(ClickableViewCellRenderer))]
namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class ClickableViewCellRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Activity context used only to resolve the theme attribute for the ripple background; it
        /// is taken from MainActivity.Instance at construction, not from the context passed to
        /// GetCellCore.
        /// </summary>
        private readonly Context _context;

        public ClickableViewCellRenderer()
        {
            _context = MainActivity.Instance;
        }

        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            // Null passes this check; a non-null view or cell of any other type throws
            // ArgumentException before any work is done.
            this.CheckIfIsOfType<Android.Views.View, NativeClickableViewCell>(convertView, "convertView");
            this.CheckIfIsOfType<Cell, ClickableViewCell>(item, "item");

            var nativeCell = GetNativeClickableViewCell(item, convertView, parent, context);
            SetClickableViewCell(nativeCell, item);

            nativeCell.ContentDescription = ((ClickableViewCell) item).BindableAutomationId ?? item.AutomationId;

            return nativeCell;
        }

        private static void SetClickableViewCell(NativeClickableViewCell nativeCell, Cell cell)
        {
            // The as cast stores null when the cell is not a ClickableViewCell.
            nativeCell.ViewCell = cell as ClickableViewCell;
        }

        private NativeClickableViewCell GetNativeClickableViewCell(Cell cell, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            // Only a recycled NativeClickableViewCell is reused; any other convertView is ignored
            // and a new wrapper is created.
            var cellView = convertView as NativeClickableViewCell;
            if (cellView == null)
            {
                var cellCore = base.GetCellCore(cell, null, parent, context);
                MakeClickable(cellCore);
                SetRippleTouch(cellCore);

                cellView = new NativeClickableViewCell(context);
            }

            // The content is built anew on every call with null as convertView, so a recycled
            // wrapper never keeps the previous cell's content.
            cellView.ContentView = base.GetCellCore(cell, null, parent, context);
            SetRippleTouch(cellView.ContentView);
            MakeClickable(cellView.ContentView);

            cellView.ContentDescription = (cell as ClickableViewCell)?.BindableAutomationId ?? cell.AutomationId;

            return cellView;
        }

        /// <summary>
        /// Generic guard in which TInstance must derive from TReference; only a non-null value of
        /// the wrong type fails.
        /// </summary>
        private void CheckIfIsOfType<TReference, TInstance>(TReference item, string name)
            where TReference : class
            where TInstance : TReference
        {
            if (item != null && !(item is TInstance))
            {
                throw new ArgumentException($"Parameter {name} is expected to be an {nameof(TInstance)}");
            }
        }

        private int GetRippleTouchResourceId()
        {
            var attributes = new[] { R.Attribute.SelectableItemBackground };
            var typedArray = _context.ObtainStyledAttributes(attributes);
            // GetResourceId returns the default 0 when the theme does not resolve the attribute,
            // and SetBackgroundResource(0) then clears the background.
            return typedArray.GetResourceId(0, 0);
        }

        private void MakeClickable(Android.Views.View cellCore)
        {
            cellCore.LongClickable = true;
            cellCore.Clickable = true;
        }

        private void SetRippleTouch(Android.Views.View cellCore)
        {
            var touchableResourceId = GetRippleTouchResourceId();
            cellCore.SetBackgroundResource(touchableResourceId);
        }
    }
}
