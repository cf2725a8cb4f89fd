/*
 * Dot drawn as a white filled circle whose alpha is Opacity; its properties can be set from
 * outside but only Render reads them.
 */
using SkiaSharp;

namespace Dorrivan.Libs.AnimatedProgress.SkiaSharp {
  internal class SkiaDot : IDot, ISkiaObject {
    public byte Opacity { private get; set; }
    public Point Position { private get; set; }
    public float Diameter { private get; set; }

    public void Render(SKCanvas canvas) {
      using (var paint = new SKPaint()) {
        paint.Color = new SKColor(255, 255, 255, Opacity);
        canvas.DrawCircle(new SKPoint(Position.X, Position.Y),
          Diameter / 2,
          paint);
      }
    }
  }
}
