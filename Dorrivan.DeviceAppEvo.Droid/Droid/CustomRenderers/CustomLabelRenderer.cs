/*
 * Renders a CustomLabel with extra line spacing scaled for the device and an accessibility
 * description from BindableAutomationId, falling back to AutomationId.
 */
using Android.Content;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomLabel), typeof(CustomLabelRenderer))]
namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class CustomLabelRenderer : LabelRenderer
    {
        public CustomLabelRenderer(Context context) : base(context)
        {
        }

        protected CustomLabel CustomLabel { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // The typed element is captured only when the first element arrives; later element
            // changes keep this reference.
            if (e.OldElement == null) CustomLabel = (CustomLabel) Element;

            UpdateLineSpacing();
            UpdateContentDescription();
            UpdateLayout();
        }

        private void UpdateLineSpacing()
        {
            var multiplier = CustomLabel.LineSpacing;
            var scale = Context.Resources.DisplayMetrics.ScaledDensity;
            // The element value is scaled by ScaledDensity into pixels added per line: LineSpacing
            // 2 at a density of 3 gives 6 pixels, with the line height multiplier left at 1.
            var spacing = multiplier * scale;
            Control.SetLineSpacing((float) spacing, 1.0f);
        }

        private void UpdateContentDescription()
        {
            if (Control != null && CustomLabel != null)
            {
                Control.ContentDescription = CustomLabel.BindableAutomationId ?? CustomLabel.AutomationId;
            }
        }
    }
}
