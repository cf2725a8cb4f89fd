/*
 * Runs an animation on the attached view whenever one of its properties changes to a chosen value.
 * OnAttachedTo subscribes to the view's PropertyChanged. Each notification for PropertyName reads
 * the new value and compares it with PropertyValue. On a match, AnimatedView calls
 * PreAnimationCallback, then feeds AnimationCallback values from MinValue to MaxValue over
 * Duration milliseconds, and OnFinished calls PostAnimationCallback. All settings are bindable
 * properties, so they can be set or bound from XAML.
 */
using System;
using System.ComponentModel;
using Dorrivan.Libs.App.Extensions;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Behaviors
{
  /// <summary>
  /// TProperty must implement IEquatable so that the value read from the view can be compared with
  /// PropertyValue through Equals.
  /// </summary>
  internal class AnimatedViewBehavior<TProperty> : Behavior<View> where TProperty : IEquatable<TProperty>
  {
    protected override void OnAttachedTo(View view)
    {
      base.OnAttachedTo(view);
      view.PropertyChanged += ViewOnPropertyChanged;
    }

    protected override void OnDetachingFrom(View view)
    {
      base.OnDetachingFrom(view);
      // Unsubscribing on detach stops the view's PropertyChanged event from calling into this
      // behavior after it has been removed.
      view.PropertyChanged -= ViewOnPropertyChanged;
    }

    private void ViewOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ShouldAnimate(sender, e.PropertyName))
        AnimatedView(sender as View);
    }

    private bool ShouldAnimate(object sender, string propertyName)
    {
      // Both checks must pass: the notification must be for PropertyName, and the value read back
      // from the sender must equal PropertyValue. A change of the same property to any other value
      // does not animate.
      return propertyName == PropertyName && sender.GetPropertyValue<TProperty>(PropertyName).Equals(PropertyValue);
    }

    private void AnimatedView(View view)
    {
      PreAnimationCallback?.Invoke();
      // The animation name includes this instance's hash code, so the animation is keyed to this
      // behavior rather than to a fixed name. Duration is converted to the uint length that
      // Animate takes.
      view.Animate($"Animation:{GetHashCode()}", TransformToTargetValue, AnimationCallback, length: (uint)Duration, finished: OnFinished);
    }

    private double TransformToTargetValue(double d)
    {
      // Maps animation progress d from 0..1 linearly onto MinValue..MaxValue. With MinValue 10 and
      // MaxValue 50, d = 0.25 gives 10 + 40 * 0.25 = 20. If MaxValue is below MinValue the values
      // run downward, and with both left at their default of 0 every step is 0.
      return MinValue + (MaxValue - MinValue) * d;
    }

    private void OnFinished(double c, bool __)
    {
      PostAnimationCallback?.Invoke();
    }

    public static readonly BindableProperty AnimationCallbackProperty = BindableProperty.Create("AnimationCallback", typeof(Action<double>), typeof(AnimatedViewBehavior<TProperty>));

    public Action<double> AnimationCallback
    {
      get { return (Action<double>) GetValue(AnimationCallbackProperty); }
      set { SetValue(AnimationCallbackProperty, value); }
    }

    /// <summary>
    /// Length of the animation in milliseconds, 250 unless set.
    /// </summary>
    public static readonly BindableProperty DurationProperty = BindableProperty.Create("Duration", typeof(int), typeof(AnimatedViewBehavior<TProperty>), 250);

    public int Duration
    {
      get { return (int) GetValue(DurationProperty); }
      set { SetValue(DurationProperty, value); }
    }

    public static readonly BindableProperty MaxValueProperty = BindableProperty.Create("MaxValue", typeof(double), typeof(AnimatedViewBehavior<TProperty>), 0d);

    public double MaxValue
    {
      get { return (double) GetValue(MaxValueProperty); }
      set { SetValue(MaxValueProperty, value); }
    }

    public static readonly BindableProperty MinValueProperty = BindableProperty.Create("MinValue", typeof(double), typeof(AnimatedViewBehavior<TProperty>), 0d);

    public double MinValue
    {
      get { return (double) GetValue(MinValueProperty); }
      set { SetValue(MinValueProperty, value); }
    }

    public static readonly BindableProperty PostAnimationCallbackProperty = BindableProperty.Create("PostAnimationCallback", typeof(Action), typeof(AnimatedViewBehavior<TProperty>));

    public Action PostAnimationCallback
    {
      get { return (Action) GetValue(PostAnimationCallbackProperty); }
      set { SetValue(PostAnimationCallbackProperty, value); }
    }

    public static readonly BindableProperty PreAnimationCallbackProperty = BindableProperty.Create("PreAnimationCallback", typeof(Action), typeof(AnimatedViewBehavior<TProperty>));

    public Action PreAnimationCallback
    {
      get { return (Action) GetValue(PreAnimationCallbackProperty); }
      set { SetValue(PreAnimationCallbackProperty, value); }
    }

    public static readonly BindableProperty PropertyNameProperty = BindableProperty.Create("PropertyName", typeof(string), typeof(AnimatedViewBehavior<TProperty>));

    public string PropertyName
    {
      get { return (string) GetValue(PropertyNameProperty); }
      set { SetValue(PropertyNameProperty, value); }
    }

    public static readonly BindableProperty PropertyValueProperty = BindableProperty.Create("PropertyValue", typeof(TProperty), typeof(AnimatedViewBehavior<TProperty>), default(TProperty));

    public TProperty PropertyValue
    {
      get { return (TProperty) GetValue(PropertyValueProperty); }
      set { SetValue(PropertyValueProperty, value); }
    }
  }
}
