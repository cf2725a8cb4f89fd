/*
 * Supplies a new dot for every particle the system creates.
 */
namespace Dorrivan.Libs.AnimatedProgress
{
    public interface IDotFactory
    {
        #region Public Methods

        IDot CreateDot();

        #endregion Public Methods
    }
}
