/*
 * Supplies the animation system with dots the view accepts and draws.
 */
namespace Dorrivan.Libs.AnimatedProgress.SkiaSharp {
  public class SkiaDotFactory : IDotFactory {
    public IDot CreateDot() => new SkiaDot();
  }
}
