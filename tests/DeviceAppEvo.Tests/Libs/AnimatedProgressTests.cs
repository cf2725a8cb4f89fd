/*
 * The test class stands in for the layer, dot factory, gauge factory and gauge that the progress
 * animation needs. Each dot the system adds lands in _dots, and each progress value it reports
 * lands in _progress. The test drives Init and Update, then checks the captured values: dot count
 * and position after Init, the reported progress after it is set above 1, and opacity after a
 * further update.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.Libs.AnimatedProgress;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class AnimatedProgressTests : ILayer, IDotFactory, IGaugeFactory, IGauge
    {
        private class Dot : IDot
        {
            public float Diameter { get; set; }
            public byte Opacity { get; set; }
            public Point Position { get; set; }
        }

        private readonly List<IDot> _dots = new List<IDot>();
        private double? _progress;

        [Fact]
        public void Dots_thin_out_with_progress_and_fade_away_at_completion()
        {
            var system = new AnimatedProgressSystem(this, this, this) { Progress = 0.25 };

            system.Init();

            Assert.Equal(375, _dots.Count);
            Assert.Equal(0.25, _progress);
            Assert.All(_dots.Cast<Dot>(), d => Assert.InRange(d.Position.X, 150 - 1, 150 + 1));

            // Progress 2 is expected to reach the gauge as 1, so values above the top of the range
            // are clamped before they are reported.
            system.Progress = 2;
            system.Update(1);
            Assert.Equal(1, _progress);
            system.Update(1.1f);
            Assert.All(_dots.Cast<Dot>(), d => Assert.Equal(0, d.Opacity));
        }

        public void AddDot(IDot dot) => _dots.Add(dot);

        public void RemoveDot(IDot dot) => _dots.Remove(dot);

        /// <summary>
        /// CreateGauge returns this instance, so the system must hand that same gauge back here.
        /// </summary>
        public void SetGauge(IGauge gauge) => Assert.Same(this, gauge);

        public IDot CreateDot() => new Dot();

        public IGauge CreateGauge(Point center, double radius, double thickness) => this;

        public double ProgressValue { set => _progress = value; }
    }
}
