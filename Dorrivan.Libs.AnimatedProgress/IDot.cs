/*
 * Write-only visual that a particle moves, sizes and fades each frame.
 */
namespace Dorrivan.Libs.AnimatedProgress
{
    public interface IDot
    {
        #region Public Properties

        float Diameter { set; }

        byte Opacity { set; }

        Point Position { set; }

        #endregion Public Properties
    }
}
