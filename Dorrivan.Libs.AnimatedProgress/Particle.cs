/*
 * Models one dot whose position is a point on a small circle, and the center of that small circle
 * travels around a larger circle about the offset point. Opacity falls linearly over the
 * particle's lifetime. Update advances the clock, moves the dot, then works out death and opacity,
 * and once the particle has died it does nothing more. KillNow starts a two-second fade that ends
 * in death.
 */
using System;

namespace Dorrivan.Libs.AnimatedProgress
{
    internal class Particle
    {
        #region Private Fields

        private float _elapsedLifeTime;
        private bool _isKilled;
        private float _killTime;

        #endregion Private Fields

        #region Public Constructors

        public Particle(IDot dot, ParticleParameters parameters)
        {
            Dot = dot;

            OuterRadius = parameters.OuterRadius;
            InnerRadius = parameters.InnerRadius;
            InitAngle = parameters.InitAngle;
            Speed = parameters.Speed;
            VariationSpeed = parameters.VariationSpeed;
            TotalLifeTime = parameters.TotalLifeTimeInSeconds;
            OffsetX = parameters.OffsetX;
            OffsetY = parameters.OffsetY;

            // Particles start partway through their life so they do not all fade together. For
            // example, a 60 s lifetime with fraction 0.25 starts at 15 s elapsed.
            _elapsedLifeTime = (float) (TotalLifeTime * parameters.FractionOfLifetimeElapsed);

            // The parameter named Scale is used here as the dot's diameter.
            dot.Diameter = (float) parameters.Scale;
        }

        #endregion Public Constructors

        #region Public Properties

        public bool HasDeceased { get; private set; }
        public double InitAngle { get; }
        public double InnerRadius { get; }
        public int OffsetX { get; }
        public int OffsetY { get; }
        public double OuterRadius { get; }
        public double Speed { get; }
        public IDot Dot { get; }
        public double TotalLifeTime { get; }
        public double VariationSpeed { get; }

        #endregion Public Properties

        #region Public Methods

        public void Update(float frameTimeInSeconds)
        {
            if (HasDeceased)
            {
                return;
            }

            UpdateLifeTime(frameTimeInSeconds);

            SetDotPosition(CalculateNewPosition());

            // Death is decided before opacity, so a particle that dies this frame gets opacity 0
            // instead of a modifier that has gone negative.
            UpdateHasDeceased();
            UpdateOpacity();
        }

        public void KillNow()
        {
            _isKilled = true;
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateOpacity()
        {
            SetOpacity(CalculateOpacity());
        }

        private void SetOpacity(byte opacity)
        {
            Dot.Opacity = opacity;
        }

        private byte CalculateOpacity()
        {
            var opacityModifier = (TotalLifeTime - _elapsedLifeTime) / TotalLifeTime;
            // Kill time runs from 0 to 2 s. For example, 0.5 s after a kill the modifier is 0.75.
            // With a 60 s lifetime and 30 s elapsed, opacity is 0.5 × 0.75 × 255 = 95.6, stored as
            // 95.
            var killDimmingModifier = (2 - _killTime) / 2;
            return (byte) (HasDeceased
                ? 0
                : opacityModifier * killDimmingModifier * 255);
        }

        private void UpdateHasDeceased()
        {
            HasDeceased = _elapsedLifeTime >= TotalLifeTime || _killTime >= 2.0f;
        }

        private void SetDotPosition(Point position)
        {
            Dot.Position = position;
        }

        private void UpdateLifeTime(float deltaTimeInSeconds)
        {
            _elapsedLifeTime += deltaTimeInSeconds;

            if (_isKilled)
            {
                // Kill time only starts counting after KillNow, so unkilled particles keep a
                // dimming factor of 1.
                _killTime += deltaTimeInSeconds;
            }
        }

        private Point CalculateNewPosition()
        {
            // Angles are in radians, and Speed and VariationSpeed are in radians per second.
            var angleTraversedAroundParentOrbit = Speed * _elapsedLifeTime;

            var totalAngle = (float) (InitAngle + angleTraversedAroundParentOrbit);

            var angleTraversedWithinOuterOrbit = (float) (VariationSpeed * _elapsedLifeTime);

            var parentX = (float) (Math.Cos(totalAngle) * OuterRadius);
            var parentY = (float) (Math.Sin(totalAngle) * OuterRadius);

            var x = (float) (Math.Cos(angleTraversedWithinOuterOrbit) * InnerRadius + parentX + OffsetX);
            var y = (float) (Math.Sin(angleTraversedWithinOuterOrbit) * InnerRadius + parentY + OffsetY);

            return new Point(x, y);
        }

        #endregion Private Methods
    }
}
