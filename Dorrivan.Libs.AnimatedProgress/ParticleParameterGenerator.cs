/*
 * Produces random ParticleParameters. Each call draws uniform values for orbit radii, dot size,
 * starting angle, angular speeds, lifetime and starting age, scales the length values by
 * GlobalScale, and adds the current offsets. AnimatedProgressSystem sets GlobalScale and the
 * offsets before creating particles. An unset GlobalScale is 0, which would make every radius and
 * diameter 0.
 */
using System;

namespace Dorrivan.Libs.AnimatedProgress
{
    public class ParticleParameterGenerator
    {
        #region Private Fields

        private readonly Random _rand = new Random();

        /// <summary>
        /// Lengths are in units that are later multiplied by GlobalScale. At scale 1, a particle's
        /// distance from the center stays between 0.75 − 0.083 = 0.667 and 0.917 + 0.083 = 1.0.
        /// </summary>
        private double _maxOrbitRadius = 0.917;
        private double _minOrbitRadius = 0.75;

        /// <summary>
        /// Dividing 2π by these speeds gives between 10 and 20 seconds per trip around the outer
        /// circle.
        /// </summary>
        private double _maxAngularVelocityInRadiansPerSecond = 0.6283185307179586;
        private double _maxInnerOrbitRadius = 0.083;

        private double _maxDiameter = 0.025;
        private double _maxVariationAngularVelocityInRadiansPerSecond = Math.PI;

        private double _minAngularVelocityInRadiansPerSecond = 0.3141592653589793;

        private double _minInnerOrbitRadius = 0.0;

        private double _minDiameter = 0.01;
        /// <summary>
        /// Wobble speeds run from π/2 to π rad/s, so one turn of the small circle takes 2 to 4
        /// seconds.
        /// </summary>
        private double _minVariationAngularVelocityInRadiansPerSecond = 1.0 * Math.PI / 2.0;

        #endregion Private Fields

        #region Public Properties

        public double MaxOrbitRadius => _maxOrbitRadius;

        public double MinOrbitRadius => _minOrbitRadius;

        public double MaxAngularVelocityInRadiansPerSecond => _maxAngularVelocityInRadiansPerSecond;

        public double MaxInnerOrbitRadius => _maxInnerOrbitRadius;

        public double MaxDiameter => _maxDiameter;

        public double MaxVariationAngularVelocityInRadiansPerSecond => _maxVariationAngularVelocityInRadiansPerSecond;

        public double MinAngularVelocityInRadiansPerSecond => _minAngularVelocityInRadiansPerSecond;

        public double MinInnerOrbitRadius => _minInnerOrbitRadius;

        public double MinDiameter => _minDiameter;

        public double MinVariationAngularVelocityInRadiansPerSecond => _minVariationAngularVelocityInRadiansPerSecond;

        public int OffsetX { get; set; }

        public int OffsetY { get; set; }

        public double GlobalScale { get; set; }

        #endregion Public Properties

        #region Public Methods

        public ParticleParameters CreateParameters()
        {
            // Only the radii and diameter are scaled. Angles, speeds, the 30–120 s lifetime and
            // the 0–1 starting fraction are used as drawn.
            var parameters = new ParticleParameters()
            {
                OuterRadius = GetRandomValueInRange(MinOrbitRadius, MaxOrbitRadius) * GlobalScale,
                InnerRadius = GetRandomValueInRange(MinInnerOrbitRadius, MaxInnerOrbitRadius) * GlobalScale,
                Scale = GetRandomValueInRange(MinDiameter, MaxDiameter) * GlobalScale,
                InitAngle = GetRandomValueInRange(0, 2 * Math.PI),
                Speed = GetRandomValueInRange(MinAngularVelocityInRadiansPerSecond, MaxAngularVelocityInRadiansPerSecond),
                VariationSpeed =
                    GetRandomValueInRange(MinVariationAngularVelocityInRadiansPerSecond, MaxVariationAngularVelocityInRadiansPerSecond),
                TotalLifeTimeInSeconds = GetRandomValueInRange(30, 120),
                OffsetX = OffsetX,
                OffsetY = OffsetY,
                FractionOfLifetimeElapsed = GetRandomValueInRange(0, 1)
            };
            return parameters;
        }

        #endregion Public Methods

        #region Private Methods

        private double GetRandomValueInRange(double min, double max)
        {
            // Maps [0, 1) onto [min, max). For example, 0.5 in the 30–120 range gives 75, and max
            // itself is never returned.
            return _rand.NextDouble() * (max - min) + min;
        }

        #endregion Private Methods
    }

    /// <summary>
    /// Plain value carrier read once by Particle's constructor. Its Scale becomes the dot's
    /// diameter.
    /// </summary>
    public struct ParticleParameters
    {
        #region Public Properties

        public double InnerRadius { get; set; }
        public double OuterRadius { get; set; }
        public double Scale { get; set; }
        public double InitAngle { get; set; }
        public double VariationSpeed { get; set; }
        public double Speed { get; set; }
        public double TotalLifeTimeInSeconds { get; set; }
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
        public double FractionOfLifetimeElapsed { get; set; }

        #endregion Public Properties
    }
}
