using Dorrivan.Libs.App.SystemServices.Contracts;
using Prism.Ioc;
using Prism.Unity;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Behaviors
{
  /// <summary>
  /// Adds the keyboard's height to the page's bottom padding while the keyboard is shown, so the
  /// content above it stays reachable, and restores the padding when it hides. Behaviors get no
  /// constructor injection, so the keyboard service comes from the app's container.
  /// </summary>
  public class ResizeOnKeyboardShownBehavior : Behavior<Page>
  {
    private IKeyboardService _keyboardService;
    private Page _page;
    private Thickness _paddingWithoutKeyboard;

    protected override void OnAttachedTo(Page page)
    {
      base.OnAttachedTo(page);
      _page = page;
      _paddingWithoutKeyboard = page.Padding;
      _keyboardService = ((PrismApplication)Application.Current).Container.Resolve<IKeyboardService>();
      _keyboardService.KeyboardShown += OnKeyboardShown;
      _keyboardService.KeyboardHidden += OnKeyboardHidden;
    }

    protected override void OnDetachingFrom(Page page)
    {
      base.OnDetachingFrom(page);
      _keyboardService.KeyboardShown -= OnKeyboardShown;
      _keyboardService.KeyboardHidden -= OnKeyboardHidden;
      _page = null;
    }

    /// <summary>
    /// The padding is built from the one the page had when the behavior was attached, so a second
    /// KeyboardShown (e.g. a new height) does not add up.
    /// </summary>
    private void OnKeyboardShown()
    {
      _page.Padding = new Thickness(_paddingWithoutKeyboard.Left, _paddingWithoutKeyboard.Top, _paddingWithoutKeyboard.Right,
        _paddingWithoutKeyboard.Bottom + _keyboardService.KeyboardHeight);
    }

    private void OnKeyboardHidden()
    {
      _page.Padding = _paddingWithoutKeyboard;
    }
  }
}
