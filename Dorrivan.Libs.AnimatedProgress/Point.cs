namespace Dorrivan.Libs.AnimatedProgress
{
    /// <summary>
    /// A position in layer units; float, so drawing layers can pass it on unchanged.
    /// </summary>
    public struct Point
    {
        #region Public Constructors

        public Point(float x, float y)
        {
            X = x;
            Y = y;
        }

        #endregion Public Constructors

        #region Public Properties

        public float X { get; }

        public float Y { get; }

        #endregion Public Properties
    }
}
