/*
 * Registers for every TextCell, sets each native cell's accessibility description from
 * AutomationId, and updates it when AutomationId changes later.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TextCell), typeof(Dorrivan.DeviceAppEvo.Droid.CustomRenderers.TextCellRenderer))]
namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    class TextCellRenderer : Xamarin.Forms.Platform.Android.TextCellRenderer
    {
        /// <summary>
        /// Holds only the view most recently returned by GetCellCore; the property-change update
        /// writes to that view.
        /// </summary>
        private Android.Views.View NativeCell { get; set; }

        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var cell = base.GetCellCore(item, convertView, parent, context);
            cell.ContentDescription = item.AutomationId;
            NativeCell = cell;

            return cell;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnCellPropertyChanged(sender, args);
            // Other property changes are left to the base renderer.
            if (args.PropertyName == nameof(TextCell.AutomationId))
            {
                NativeCell.ContentDescription = (sender as Element)?.AutomationId;
            }
        }
    }
}
