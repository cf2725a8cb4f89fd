/*
 * Replaces the renderer for every MasterDetailPage to size the master pane by device and
 * orientation, and to call CloseMaster when a tap ends on the renderer. The first view added keeps
 * its own layout; each later view gets half the screen width on a phone in landscape, a third on
 * other idioms, and its own width on a phone in portrait. Touch events are always passed on to the
 * base renderer.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Android.Support.V4.Widget;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms.Platform.Android.AppCompat;
using DrawerLayout = Android.Support.V4.Widget.DrawerLayout;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(MasterDetailPage), typeof(CustomMasterDetailPageRenderer))]
namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public partial class CustomMasterDetailPageRenderer : MasterDetailPageRenderer
    {
        /// <summary>
        /// Set once the first child is added, so only that child skips the width rules.
        /// </summary>
        bool _firstDone;
        /// <summary>
        /// True between a Down and the next Up, so an Up without a preceding Down does not close
        /// the master.
        /// </summary>
        bool _touchDown;

        public CustomMasterDetailPageRenderer(Context context) : base(context)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _touchDown = true;
                    break;
                case MotionEventActions.Up:
                    if (_touchDown)
                    {
                        CloseMaster();
                    }
                    _touchDown = false;
                    break;
            }
            return base.OnTouchEvent(e);
        }

        public override void AddView(Android.Views.View child)
        {
            if (!_firstDone)
            {
                _firstDone = true;
                base.AddView(child);
            }
            else
            {
                if (IsPhone())
                {
                    if (IsInLandscape())
                    {
                        AddViewWithCustomLayoutParameters(child, Resources.DisplayMetrics.WidthPixels/2);
                    }
                    else
                    {
                        base.AddView(child);
                    }
                }
                else
                {
                    // Example: a tablet screen 1080 pixels wide gives a master width of 360.
                    AddViewWithCustomLayoutParameters(child, Resources.DisplayMetrics.WidthPixels/3);
                }
            }

        }

        private void AddViewWithCustomLayoutParameters(Android.Views.View child, int masterWidth)
        {
            // The child must already carry DrawerLayout.LayoutParams; any other type makes this
            // cast throw.
            var layoutParams = (DrawerLayout.LayoutParams)child.LayoutParameters;
            layoutParams.Width = masterWidth;
            base.AddView(child, layoutParams);
        }

        private bool IsPhone()
        {
            return Device.Idiom == TargetIdiom.Phone;
        }

        private bool IsInLandscape()
        {
            var metrics = Resources.DisplayMetrics;
            // A square screen counts as portrait.
            return metrics.WidthPixels > metrics.HeightPixels;
        }
    }
}
