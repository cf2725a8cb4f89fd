/*
 * Copies each view cell's AutomationId into the ContentDescription of its native view. The copy
 * happens when the view is created and again when AutomationId later changes. NativeView holds
 * only the most recent view returned by GetCellCore, and change notifications update that view.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class FixAutomationIdViewCellRenderer : ViewCellRenderer
    {
        private View NativeView { get; set; }

        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
        {
            var cell = base.GetCellCore(item, convertView, parent, context);

            cell.ContentDescription = item.AutomationId;

            // Stored so that OnCellPropertyChanged can reach the native view later; each call
            // replaces the previous reference.
            NativeView = cell;

            return cell;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnCellPropertyChanged(sender, e);

            if (e.PropertyName == Element.AutomationIdProperty.PropertyName)
            {
                var viewCell = sender as ViewCell;

                if (viewCell != null && NativeView != null)
                {
                    try
                    {
                        // A disposed native view throws here, and the exception is swallowed so
                        // the property change still completes.
                        NativeView.ContentDescription = viewCell.AutomationId;
                    }
                    catch (System.ObjectDisposedException)
                    {
                        // NativeView was disposed
                    }
                }
            }
        }
    }
}
