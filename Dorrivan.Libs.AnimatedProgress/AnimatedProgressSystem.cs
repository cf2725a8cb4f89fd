/*
 * Runs an animated progress indicator made of orbiting particles around a ring gauge. Init creates
 * the gauge and an initial batch of particles, and Update is meant to run every frame to move
 * particles, clear out dead ones and spawn new ones. The number of living particles is pulled
 * toward NumberOfParticles × (1 − Progress), so the swarm thins as progress rises. Once progress
 * reaches 1, every particle is told to fade out. AddParticle and RemoveParticle change _particles
 * and the layer's dots together, so both hold the same dots.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrivan.Libs.AnimatedProgress
{
    public class AnimatedProgressSystem
    {
        #region Private Fields

        private readonly IGaugeFactory _gaugeFactory;
        private readonly IDotFactory _dotFactory;
        private readonly ILayer _layer;
        private readonly List<Particle> _particles = new List<Particle>();
        private readonly Random _random = new Random();
        /// <summary>
        /// Adds up frame time between purges. Deceased particles stay in the list, at opacity 0,
        /// until this exceeds 15 seconds.
        /// </summary>
        private float _timeInSecondsSinceLastCleanup;

        private int _numberOfParticles = 500;
        private double _progress;
        private IGauge _gauge;
        private double _scale = 1.0;

        #endregion Private Fields

        #region Public Constructors

        public AnimatedProgressSystem(ILayer layer, IDotFactory dotFactory, IGaugeFactory gaugeFactory)
        {
            _layer = layer;
            _dotFactory = dotFactory;
            _gaugeFactory = gaugeFactory;
            ParticleParameterGenerator = new ParticleParameterGenerator();
        }

        #endregion Public Constructors

        #region Public Properties

        public int OffsetX { get; set; } = 150;

        public int OffsetY { get; set; } = 150;

        public int NumberOfParticles => _numberOfParticles;

        public ParticleParameterGenerator ParticleParameterGenerator { get; set; }

        /// <summary>
        /// Clamped to [0, 1], so 1.3 is stored as 1 and −0.2 as 0. Before Init there is no gauge,
        /// so the value is only stored; InitializeGauge copies it across later.
        /// </summary>
        public double Progress
        {
            get => _progress;
            set
            {
                if (value < 0.0)
                {
                    _progress = 0;
                }
                else if (value > 1.0)
                {
                    _progress = 1;
                }
                else
                {
                    _progress = value;
                }

                UpdateGauge();
            }
        }

        public double Scale => _scale;

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Must run before Update. Scale and the offsets are copied into ParticleParameterGenerator
        /// only here, so changing OffsetX or OffsetY afterwards does not move the gauge or any
        /// later particles.
        /// </summary>
        public void Init()
        {
            try
            {
                InitializeGauge();
                InitializeParticles();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Particles are advanced first, then cleanup runs, then at most one particle is spawned
        /// per call. Refilling the swarm therefore takes one frame per missing particle.
        /// </summary>
        public void Update(float secondsSinceLastUpdate)
        {
            try
            {
                UpdateParticles(secondsSinceLastUpdate);
                CleanUp(secondsSinceLastUpdate);
                RespawnParticles();
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void UpdateGauge()
        {
            if (_gauge != null)
            {
                _gauge.ProgressValue = Progress;
            }
        }

        private void InitializeGauge()
        {
            // Places the ring just inside the innermost path a particle can take. With the
            // defaults, that path is 0.75 − 0.083 = 0.667, and the gauge radius is 0.617 × Scale.
            var radius = (ParticleParameterGenerator.MinOrbitRadius
                          - ParticleParameterGenerator.MaxInnerOrbitRadius
                          - 0.05) * Scale;
            var thickness = 0.05 * Scale;
            // If there is no gauge factory, _gauge stays null and Progress changes reach no gauge.
            _gauge = _gaugeFactory?.CreateGauge(new Point(OffsetX, OffsetY), radius, thickness);
            if (_gauge != null)
            {
                _gauge.ProgressValue = Progress;
                _layer.SetGauge(_gauge);
            }
        }

        private void AddParticle(Particle particle)
        {
            _particles.Add(particle);
            _layer.AddDot(particle.Dot);
        }

        private Particle CreateParticle()
        {
            var parameters = ParticleParameterGenerator.CreateParameters();

            var particle = new Particle(_dotFactory.CreateDot(), parameters);

            // A zero-time update sets the dot's position and opacity before the dot is added to
            // the layer. This matters because particles start partway through their lifetime.
            particle.Update(0.0f);

            return particle;
        }

        private IEnumerable<Particle> CreateParticles(int numberOfParticles)
        {
            // Lazy, so particles are created one at a time as InitializeParticles enumerates them.
            return Enumerable.Range(0, numberOfParticles).Select(i => CreateParticle());
        }

        private double GetParticleSpawnProbability()
        {
            // For example, 500 particles at progress 0.4 gives a target of 300. Because NextDouble
            // is in [0, 1), a probability of 1.0 always spawns, and 0.0 spawns only on an exact 0.
            var targetNumberOfParticles = NumberOfParticles * (1 - Progress);
            if (IsCurrentNumberOfLivingParticlesIsLessThan(targetNumberOfParticles))
            {
                return 1.0;
            }

            return 0.0;
        }

        /// <summary>
        /// Counts only particles that are still alive. Dead ones remain in _particles until the
        /// next purge.
        /// </summary>
        private bool IsCurrentNumberOfLivingParticlesIsLessThan(double targetNumberOfParticles)
        {
            return _particles.Count(p => !p.HasDeceased) < targetNumberOfParticles;
        }

        private void InitializeParticles()
        {
            UpdateParticleParameterGeneratorParameters();

            // The count is truncated, so 500 × (1 − 0.333) = 333.5 gives 333 particles.
            var particles = CreateParticles((int) (NumberOfParticles * (1 - Progress)));
            foreach (var particle in particles)
            {
                AddParticle(particle);
            }
        }

        private void CleanUp(float frameTimeInSeconds)
        {
            UpdateTimeSinceLastCleanup(frameTimeInSeconds);

            if (ShouldRemoveDeceasedParticles())
            {
                RemoveDeceasedParticles();
                ResetTimeSinceLastCleanup();
            }
        }

        private void UpdateTimeSinceLastCleanup(float frameTimeInSeconds)
        {
            _timeInSecondsSinceLastCleanup += frameTimeInSeconds;
        }

        private void ResetTimeSinceLastCleanup()
        {
            _timeInSecondsSinceLastCleanup = 0.0f;
        }

        private void RemoveDeceasedParticles()
        {
            // ToArray takes a snapshot because RemoveParticle changes _particles during the loop.
            foreach (var particle in _particles.Where(p => p.HasDeceased).ToArray())
            {
                RemoveParticle(particle);
            }
        }

        private bool ShouldRemoveDeceasedParticles()
        {
            return _timeInSecondsSinceLastCleanup > 15.0f;
        }

        private void RemoveParticle(Particle particle)
        {
            _layer.RemoveDot(particle.Dot);
            _particles.Remove(particle);
        }

        private void RespawnParticles()
        {
            var frameParticleSpawnProbability = GetParticleSpawnProbability();
            if (ShouldSpawnParticle(frameParticleSpawnProbability))
            {
                AddParticle(CreateParticle());
            }
        }

        private bool ShouldSpawnParticle(double frameParticleSpawnProbability)
        {
            return _random.NextDouble() <= frameParticleSpawnProbability;
        }

        private void UpdateParticleParameterGeneratorParameters()
        {
            ParticleParameterGenerator.GlobalScale = Scale;
            ParticleParameterGenerator.OffsetX = OffsetX;
            ParticleParameterGenerator.OffsetY = OffsetY;
        }

        private void UpdateParticles(float frameTimeInSeconds)
        {
            // While progress is 1, KillNow is called every frame. It only sets a flag, so
            // repeating it is harmless. The spawn target is 0, so no particles replace the fading
            // ones.
            if (Progress >= 1.0)
            {
                KillAll();
            }

            UpdateAllParticles(frameTimeInSeconds);
        }

        private void KillAll()
        {
            foreach (var particle in _particles)
            {
                particle.KillNow();
            }
        }

        private void UpdateAllParticles(float frameTimeInSeconds)
        {
            foreach (var particle in _particles)
            {
                particle.Update(frameTimeInSeconds);
            }
        }

        #endregion Private Methods
    }
}
