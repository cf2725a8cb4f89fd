/*
 * Renders a MenuCell as a standard text cell, then follows its Enabled flag for enabled state and
 * opacity, copies AutomationId to the accessibility description, and paints the detail text with
 * the fontColorGray resource. UpdateCell runs once when the native view is produced and again on
 * each property change of the cell, through a handler attached in GetCellCore.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Resource = Dorrivan.DeviceAppEvo.Droid.Resource;
using Android.Content.Res;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(MenuCell), typeof(MenuCellRenderer))]
namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class MenuCellRenderer : Xamarin.Forms.Platform.Android.TextCellRenderer
    {
        private Context _context;

      
        protected override Android.Views.View GetCellCore(Cell cell, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            // Stored for GetColor, which reads color resources through it.
            _context = context;

            var cellView = base.GetCellCore(cell, convertView, parent, context);

            UpdateCell(cell as MenuCell, cellView);

            cell.PropertyChanged += (s, e) => { UpdateCell(s as MenuCell, cellView); };

            return cellView;
        }

        private void UpdateCell(MenuCell menuCell, Android.Views.View cellView)
        {
            if (menuCell == null)
            {
                return;
            }

            // Cell is the renderer's current cell, so the Forms cell's enabled state follows
            // Enabled; a disabled cell is drawn at half opacity.
            Cell.IsEnabled = menuCell.Enabled;
            cellView.Alpha = menuCell.Enabled ? 1 : 0.5f;
            cellView.ContentDescription = menuCell.AutomationId;

            (GetDetailView(cellView))?.SetTextColor(GetColor(Resource.Color.fontColorGray));
        }

        private TextView GetDetailView(Android.Views.View cellView)
        {
            return GetSubTextView(cellView, 1);
        }

        private TextView GetSubTextView(Android.Views.View cellView, int index)
        {
            // Expects a LinearLayout root whose second child is a LinearLayout of text views; the
            // root cast throws for any other root type, while a second child of another type gives
            // null and the color step is skipped.
            var subView = ((LinearLayout) cellView)?.GetChildAt(1) as LinearLayout;
            return (TextView) subView?.GetChildAt(index);
        }

        private Color GetColor(int colorId)
        {
            // Resolved without a theme.
            var color = ResourcesCompat.GetColor(_context.Resources, colorId, null);
            return new Color(color);
        }
    }
}
