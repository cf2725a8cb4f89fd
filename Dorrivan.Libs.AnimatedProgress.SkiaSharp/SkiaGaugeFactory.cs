/*
 * Creates gauges that all share the two colors given here; the foreground color comes first, in
 * the same order the SkiaGauge constructor takes.
 */
using SkiaSharp;

namespace Dorrivan.Libs.AnimatedProgress.SkiaSharp {
  public class SkiaGaugeFactory : IGaugeFactory {
    private readonly SKColor _backgroundColor;
    private readonly SKColor _foregroundColor;

    public SkiaGaugeFactory(SKColor foregroundColor, SKColor backgroundColor) {
      _foregroundColor = foregroundColor;
      _backgroundColor = backgroundColor;
    }

    public IGauge CreateGauge(Point center, double radius, double thickness) =>
      new SkiaGauge(center, radius, thickness, _foregroundColor,
        _backgroundColor);
  }
}
