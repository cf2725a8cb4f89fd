/*
 * Drawing surface for the gauge and dots. Dots are added and removed in step with the system's
 * particle list.
 */
namespace Dorrivan.Libs.AnimatedProgress
{
    public interface ILayer
    {
        #region Public Methods

        void AddDot(IDot dot);

        void RemoveDot(IDot dot);

        void SetGauge(IGauge gauge);

        #endregion Public Methods
    }
}
