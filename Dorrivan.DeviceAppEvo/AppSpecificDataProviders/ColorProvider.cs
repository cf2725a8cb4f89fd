/*
 * Maps a BarState flag combination to a bar's fill color and text color. GetBarColor picks a base
 * color and halves its luminosity when Disabled is set. The base color is the selection resource
 * color when Selected is set, white when only Readonly is set, and the bar resource color
 * otherwise. GetBarTextColor returns black for read-only bars that aren't selected, and otherwise
 * white, dimmed when Disabled is set. Resource colors are read from the running application's
 * resource dictionary.
 */
using Dorrivan.DeviceAppEvo.Views.BarColor;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.AppSpecificDataProviders
{
    public class ColorProvider : IColorProvider
    {
        public Color GetBarColor(BarState barState)
        {
            Color barColor = default;
            
            ShouldDimColor(barState, () =>
            {
                Color baseColor = GetBaseColor(barState);
                barColor = DimColor(baseColor, 0.5);
                
            }, () =>
            {
                Color baseColor = GetBaseColor(barState);
                barColor = baseColor;
            });

            return barColor;
        }

        public Color GetBarTextColor(BarState barState)
        {
            Color barTextColor = default;

            // The mask keeps only Readonly and Selected, so black applies whenever Readonly is set
            // without Selected. For example, Readonly|Disabled gives black, while
            // Readonly|Selected falls through to the white or dimmed text.
            if ((barState & (BarState.Readonly | BarState.Selected)) == BarState.Readonly)
            {
                return Color.Black;
            }
            
            ShouldDimColor(barState, () =>
            {
                barTextColor = DimColor(Color.White, 0.51);
            }, () =>
            {
                barTextColor = Color.White;
            });

            return barTextColor;
        }

        private void ShouldDimColor(BarState barState, System.Action onDimColor, System.Action onDontDimColor)
        {
            // Disabled is the only flag that decides dimming; all other flags only affect which
            // base color is chosen.
            bool shouldDimColor = (barState & BarState.Disabled) == BarState.Disabled;

            if (shouldDimColor)
            {
                onDimColor();
                return;
            }

            onDontDimColor();
        }

        private Color DimColor(Color baseColor, double fraction)
        {
            // Only luminosity is scaled and alpha is forced to 1.0, so any transparency in the
            // base color is lost. For example, luminosity 0.8 with fraction 0.5 becomes 0.4.
            return Color.FromHsla(baseColor.Hue, baseColor.Saturation, baseColor.Luminosity * fraction, 1.0);
        }

        private Color GetBaseColor(BarState state)
        {
            // Selected is tested before Readonly, so a bar that is both selected and read-only
            // gets the selection color.
            if ((state & BarState.Selected) == BarState.Selected)
            {
                return GetActiveSelectionColor();
            }

            if ((state & BarState.Readonly) == BarState.Readonly)
            {
                return Color.White;
            }

            return GetInactiveSelectionColor();
        }

        private Color GetInactiveSelectionColor()
        {
            return GetResourceColor("BarColor");
        }
        
        private Color GetActiveSelectionColor()
        {
            return GetResourceColor("ColorBackgroundSelection");
        }

        private Color GetResourceColor(string resourceKey)
        {
            ResourceDictionary resources = Xamarin.Forms.Application.Current.Resources;
                
            if (resources.ContainsKey(resourceKey))
            {
                return (Color) resources[resourceKey];
            }
                
            // A missing resource key yields red rather than an exception.
            return Color.Red;
        }
    }
}
