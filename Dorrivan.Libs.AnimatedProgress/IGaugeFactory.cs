/*
 * Builds the ring gauge centered at the offsets, inside the particles' paths.
 */
namespace Dorrivan.Libs.AnimatedProgress
{
    public interface IGaugeFactory
    {
        #region Public Methods

        IGauge CreateGauge(Point center, double radius, double thickness);

        #endregion Public Methods
    }
}
