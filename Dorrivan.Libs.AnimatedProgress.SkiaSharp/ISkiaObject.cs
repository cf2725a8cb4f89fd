/*
 * Anything the view can draw onto its centered, scaled canvas.
 */
using SkiaSharp;

namespace Dorrivan.Libs.AnimatedProgress.SkiaSharp {
  internal interface ISkiaObject {
    void Render(SKCanvas canvas);
  }
}
