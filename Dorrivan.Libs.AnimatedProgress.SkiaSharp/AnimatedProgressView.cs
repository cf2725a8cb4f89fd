/*
 * Shows an animated progress display on a SkiaSharp canvas, driven by an AnimatedProgressSystem
 * that gets this view as its layer plus dot and gauge factories. A background task advances the
 * system by the seconds since its last step, copies the collected drawables into a snapshot under
 * a lock, and asks the main thread to redraw. Painting renders that snapshot under the same lock.
 * Progress is forwarded to the system.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Dorrivan.Libs.AnimatedProgress.SkiaSharp {
  public class AnimatedProgressView : SKCanvasView, ILayer {

    #region bindable properties

    public static readonly BindableProperty ProgressProperty =
      BindableProperty.Create(nameof(Progress),
        typeof(double),
        typeof(AnimatedProgressView),
        0.0,
        BindingMode.TwoWay,
        propertyChanged: OnProgressChanged);

    public static readonly BindableProperty RunAnimationProperty =
      BindableProperty.Create(nameof(RunAnimation),
        typeof(bool),
        typeof(AnimatedProgressView),
        true,
        BindingMode.TwoWay,
        propertyChanged: OnRunAnimationChanged);

    #endregion bindable properties

    private readonly AnimatedProgressSystem _animationSystem;
    private readonly object _lockObject = new object();
    /// <summary>
    /// Live list changed by the ILayer methods; drawing reads only the copy in
    /// _skiaObjectsToRender.
    /// </summary>
    private readonly List<ISkiaObject> _skiaObjects = new List<ISkiaObject>();
    private readonly Stopwatch _stopwatch = new Stopwatch();
    /// <summary>
    /// 1 while a loop runs, 0 otherwise; set only through Interlocked, so at most one loop runs at
    /// a time.
    /// </summary>
    private int _loopActive;
    private ISkiaObject[] _skiaObjectsToRender = new ISkiaObject[0];

    public AnimatedProgressView() {
      _animationSystem = new AnimatedProgressSystem(this,
        new SkiaDotFactory(),
        new SkiaGaugeFactory(Color.White.ToSKColor(),
          new SKColor(24, 75, 140)));
      _animationSystem.OffsetX = 0;
      _animationSystem.OffsetY = 0;
      _animationSystem.Init();
      // RunAnimation defaults to true, so the loop starts here. Later loops are started by
      // OnRunAnimationChanged, or by a loop that ends while RunAnimation is true again.
      StartAnimationLoop();
    }

    private void StartAnimationLoop() {
      if (Interlocked.CompareExchange(ref _loopActive, 1, 0) == 0) {
        Task.Factory.StartNew(AnimationLoop);
      }
    }

    public double Progress {
      get => (double) GetValue(ProgressProperty);
      set => SetValue(ProgressProperty, value);
    }

    public bool RunAnimation {
      get => (bool) GetValue(RunAnimationProperty);
      set => SetValue(RunAnimationProperty, value);
    }

    #region ILayer

    public void AddDot(IDot dot) {
      // Dots that are not ISkiaObject are ignored, since the view could not draw them.
      if (dot is ISkiaObject skiaObject) {
        _skiaObjects.Add(skiaObject);
      }
    }

    public void RemoveDot(IDot dot) {
      if (dot is ISkiaObject skiaObject && _skiaObjects.Contains(skiaObject)) {
        _skiaObjects.Remove(skiaObject);
      }
    }

    public void SetGauge(IGauge gauge) {
      // Every earlier SkiaGauge is dropped first, so a null or non-Skia gauge leaves no gauge at
      // all.
      _skiaObjects.RemoveAll(o => o is SkiaGauge);
      if (gauge is SkiaGauge skiaGauge) {
        _skiaObjects.Add(skiaGauge);
      }
    }

    #endregion ILayer

    protected override void OnPaintSurface(SKPaintSurfaceEventArgs e) {
      base.OnPaintSurface(e);
      // Origin moves to the center and the scale makes 1.1 units reach the nearer edge: on a 440
      // by 300 canvas the scale is 300 / 2.2, about 136.
      e.Surface.Canvas.Translate(CanvasSize.Width / 2f,
        CanvasSize.Height / 2f);
      e.Surface.Canvas.Scale(
        Math.Min(CanvasSize.Width, CanvasSize.Height) / 2.2f);
      e.Surface.Canvas.Clear(BackgroundColor.ToSKColor());
      RenderObjects(e.Surface.Canvas);
    }

    private static void OnProgressChanged(BindableObject bindable,
      object oldvalue,
      object newvalue) {
      if (bindable is AnimatedProgressView view && newvalue is double d) {
        view._animationSystem.Progress = d;
      }
    }

    private static void OnRunAnimationChanged(BindableObject bindable,
      object oldvalue,
      object newvalue) {
      // Only a change to true starts a loop, and only when none is running. A running loop ends
      // by itself when it next reads false.
      if (bindable is AnimatedProgressView view && newvalue is bool b &&
          b) {
        view.StartAnimationLoop();
      }
    }

    private void RenderObjects(SKCanvas surfaceCanvas) {
      lock (_lockObject) {
        foreach (var o in _skiaObjectsToRender) {
          o.Render(surfaceCanvas);
        }
      }
    }

    private async Task AnimationLoop() {
      try {
        _stopwatch.Start();
        while (RunAnimation) {
          var elapsed = (float) _stopwatch.Elapsed.TotalSeconds;
          // Restarting each step makes the next value one iteration's time, about the 10 ms delay
          // plus the work. Stop keeps the count and Start resumes it, so idle time between loops
          // never reaches Update.
          _stopwatch.Restart();
          _animationSystem.Update(elapsed);
          PersistObjectsForRendering();
          Device.BeginInvokeOnMainThread(InvalidateSurface);
          await Task.Delay(TimeSpan.FromSeconds(0.01));
        }
        _stopwatch.Stop();
        Interlocked.Exchange(ref _loopActive, 0);
        // The flag is cleared before this check so a switch back to true that found the flag still
        // set is not lost.
        if (RunAnimation) {
          StartAnimationLoop();
        }
      }
      catch (Exception e) {
        // Clearing the flag lets a later change of RunAnimation to true start a new loop; this one
        // ends even if RunAnimation is still true.
        Interlocked.Exchange(ref _loopActive, 0);
        Console.WriteLine(e);
      }
    }

    private void PersistObjectsForRendering() {
      lock (_lockObject) {
        _skiaObjectsToRender = _skiaObjects.ToArray();
      }
    }
  }
}
