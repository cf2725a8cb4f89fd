/*
 * Renders a ColoredTableView with the native list dividers hidden, and styles group header rows
 * through its own model renderer. A row counts as a header when its cell belongs to none of the
 * Root sections. Header rows get a 1-pixel divider and bold text, both in GroupHeaderColor. Other
 * text rows are switched back to a normal typeface, because a recycled convertView may have been
 * styled as a header. Row views are found by fixed child positions in the native layout, and any
 * exception while styling is caught so the row view is still returned.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using ListView = Android.Widget.ListView;
using View = Android.Views.View;

namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class ColoredTableViewRenderer : TableViewRenderer
    {
        public ColoredTableViewRenderer(Context context) : base(context)
        {
        }

        protected override TableViewModelRenderer GetModelRenderer(ListView listView, TableView view)
        {
            // Every TableView gets this model renderer; the ColoredTableView type check in
            // SetDividerStyle governs only the list dividers.
            return new CustomHeaderTableViewModelRenderer(Context, listView, view);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);

            SetDividerStyle(e.NewElement);
        }

        private void SetDividerStyle(TableView view)
        {
            if (!(view is ColoredTableView))
            {
                return;
            }

            if (Control == null)
            {
                return;
            }

            var nativeTableView = Control;
            // A transparent drawable with height 0 removes the list's own separators, leaving only
            // the per-header dividers drawn by the model renderer.
            nativeTableView.Divider = new ColorDrawable(Color.Transparent);
            nativeTableView.DividerHeight = 0;
        }

        private class CustomHeaderTableViewModelRenderer : TableViewModelRenderer
        {
            private readonly ColoredTableView _coloredTableView;

            public CustomHeaderTableViewModelRenderer(Context context, ListView listView, TableView view) : base(context, listView, view)
            {
                // Null when the TableView is not a ColoredTableView.
                _coloredTableView = view as ColoredTableView;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // The base view may be a recycled convertView, so styling from an earlier row can
                // still be on it; both branches below overwrite the typeface.
                var cell = base.GetView(position, convertView, parent);
                var cellForPosition = GetCellForPosition(position);

                try
                {
                    if(IsHeader(cellForPosition))
                    {
                        SetDividerStyle(cell);
                        HasTextView(cellForPosition, cell, SetHeaderTextAttributes);
                    }
                    else
                    {
                        HasTextView(cellForPosition, cell, ResetHeaderTextAttributes);
                    }
                }
                catch (Exception ex)
                {

                }
                return cell;
            }

            private bool IsHeader(Cell cell)
            {
                // Section header cells are not members of any section's cell list. For example,
                // with Root holding section A containing c1 and c2, the header cell at position 0
                // is in no section and counts as a header, while c1 at position 1 is found in A
                // and does not.
                return _coloredTableView.Root.All(section => !section.Contains(cell));
            }

            private void HasTextView(Cell element, View view, Action<TextView> onHasTextView)
            {
                // Only TextCell rows are styled; other cell types have no known text view
                // position.
                if(!(element is TextCell))
                {
                    return;
                }

                var textView = GetTextView(view);
                if(textView == null)
                {
                    return;
                }

                onHasTextView(textView);
            } 

            private void SetHeaderTextAttributes(TextView textView)
            {
                textView.SetTextColor(_coloredTableView.GroupHeaderColor.ToAndroid());
                textView.SetTypeface(null, TypefaceStyle.Bold);
            }

            private void ResetHeaderTextAttributes(TextView textView)
            {
                // Only the typeface is set back here; the text colour is not changed.
                textView.SetTypeface(null, TypefaceStyle.Normal);
            }

            private void SetDividerStyle(View view)
            {
                var dividerView = GetDivider(view);
                dividerView.SetBackgroundColor(_coloredTableView.GroupHeaderColor.ToAndroid());
                // The layout height is in pixels, so the divider is one pixel tall at every
                // density.
                dividerView.LayoutParameters.Height = 1;
            }

            private TextView GetTextView(View view)
            {
                var headerView = view as LinearLayout;

                // Walks the expected layout: outer LinearLayout, its child 0, that child's child
                // 1, and then child 0, which must be a TextView. Any missing or mismatched level
                // yields null through the as and ?. chain.
                return (((headerView?.GetChildAt(0) as LinearLayout)?.GetChildAt(1) as LinearLayout)?.GetChildAt(0) as TextView);
            }

            private View GetDivider(View view)
            {
                var headerView = view as LinearLayout;

                // Child 1 of the outer layout is treated as the divider; the result is null when
                // the view is not a LinearLayout.
                return headerView?.GetChildAt(1);
            }
        }
    }
}
