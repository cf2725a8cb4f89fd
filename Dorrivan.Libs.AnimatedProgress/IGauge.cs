/*
 * Receives the clamped progress value, between 0 and 1, whenever Progress is set.
 */
namespace Dorrivan.Libs.AnimatedProgress
{
    public interface IGauge
    {
        #region Public Properties

        double ProgressValue { set; }

        #endregion Public Properties
    }
}
