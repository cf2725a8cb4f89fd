/*
 * Ring gauge drawn as a full background circle with a foreground arc on top whose length follows
 * ProgressValue.
 */
using SkiaSharp;

namespace Dorrivan.Libs.AnimatedProgress.SkiaSharp {
  internal class SkiaGauge : IGauge, ISkiaObject {
    private readonly Point _center;
    private readonly SKColor _foregroundColor;
    private readonly SKColor _backgroundColor;
    private readonly double _radius;
    private readonly double _thickness;

    public SkiaGauge(Point center,
      double radius,
      double thickness,
      SKColor foregroundColor,
      SKColor backgroundColor) {
      _center = center;
      _radius = radius;
      _thickness = thickness;
      _foregroundColor = foregroundColor;
      _backgroundColor = backgroundColor;
    }

    public double ProgressValue { get; set; }

    public void Render(SKCanvas canvas) {
      DrawArc(canvas, 360, _backgroundColor);
      // The arc starts at -90 degrees, the top, and sweeps clockwise ProgressValue times 360: 0.25
      // gives 90 degrees, a quarter ring ending at the right.
      DrawArc(canvas, (float) (ProgressValue * 360), _foregroundColor);
    }

    private void DrawArc(SKCanvas canvas,
      float sweepAngle,
      SKColor paintColor) {
      using (var paint = new SKPaint())
      using (var path = new SKPath()) {
        // The stroke is centered on the path, so shrinking by half the thickness keeps its outer
        // edge at _radius: radius 1 and thickness 0.2 give a path radius of 0.9 and a band from
        // 0.8 to 1.0.
        var gaugeRadius = _radius - _thickness / 2;
        var gaugeRect = CreateRectFromCenterAndRadius(_center, gaugeRadius);
        path.AddArc(gaugeRect, -90, sweepAngle);
        paint.Color = paintColor;
        paint.StrokeWidth = (float) _thickness;
        paint.IsStroke = true;
        canvas.DrawPath(path, paint);
      }
    }

    private SKRect CreateRectFromCenterAndRadius(Point center,
      double radius) {
      var topleft = new SKPoint((float) (center.X - radius),
        (float) (center.Y - radius));
      var size = new SKSize((float) (2 * radius), (float) (2 * radius));
      return SKRect.Create(topleft, size);
    }
  }
}
