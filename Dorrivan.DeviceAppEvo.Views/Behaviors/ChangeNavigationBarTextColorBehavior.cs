/*
 * Applies a page-specific bar text colour to the NavigationRootPage that hosts the page, and puts
 * back the root page's DefaultBarTextColor when the page is no longer the one shown. The behavior
 * follows the page's Parent. While that parent is a NavigationRootPage, it listens to the root's
 * push, pop and pop-to-root requests. IsActive marks the behavior whose colour is currently
 * applied, and NextPage records the page pushed on top of this one, so that popping that page
 * hands the colour back. Several pages with this behavior on the same root coordinate through
 * these flags.
 */
using System.ComponentModel;
using System.Linq;
using Dorrivan.DeviceAppEvo.Views.NavigationRoot;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dorrivan.DeviceAppEvo.Views.Behaviors
{
  internal class ChangeNavigationBarTextColorBehavior : Behavior<Page>
  {
    /// <summary>
    /// The attached page, kept so that OnDetachingFrom and the navigation handlers can compare
    /// against it.
    /// </summary>
    private Page _page;

    public Color BarTextColor
    {
      get { return (Color) GetValue(BarTextColorProperty); }
      set { SetValue(BarTextColorProperty, value); }
    }

    public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create("BarTextColor", typeof(Color), typeof(ChangeNavigationBarTextColorBehavior), default(Color));

    private NavigationRootPage NavigationPage { get; set; }

    private bool IsActive { get; set; }

    private Page NextPage { get; set; }

    protected override void OnAttachedTo(Page page)
    {
      base.OnAttachedTo(page);
      _page = page;
      _page.PropertyChanged += PageOnPropertyChanged;
      UpdateNavigationPage(page);
    }

    protected override void OnDetachingFrom(Page bindable)
    {
      base.OnDetachingFrom(bindable);
      // Drops the root page subscriptions as well as the page handler, so a detached behavior no
      // longer reacts to navigation.
      if (HasNavigationPage())
        UnsubscribeNavigationPageEvents();
      _page.PropertyChanged -= PageOnPropertyChanged;
    }

    private NavigationRootPage GetNavigationPage(Page page)
    {
      return page.Parent as NavigationRootPage;
    }

    private bool HasNavigationPage()
    {
      return NavigationPage != null;
    }

    private bool HasNavigationPage(Page page)
    {
      return page.Parent is NavigationRootPage;
    }

    private void NavigationPageOnPopRequested(object sender, NavigationRequestedEventArgs args)
    {
      // Popping this page while its colour is shown returns the bar to the default. Otherwise, if
      // the popped page is the one pushed on top of this page, this page becomes visible again:
      // the popped page's behavior is marked inactive and this page reapplies its colour.
      // Whichever of the two handlers runs first, the bar ends with this page's colour.
      if (IsPoppingThisPage(args))
      {
        RestoreOriginalColor();
        NextPage = null;
        IsActive = false;
      }
      else if (IsReturningToThisPage(args))
      {
        SetNextPageBehaviorToInactive();
        IsActive = true;
        SetBarTextColor();
      }
    }

    private bool IsPoppingThisPage(NavigationRequestedEventArgs args)
    {
      return IsActive && _page == args.Page;
    }

    private bool IsReturningToThisPage(NavigationRequestedEventArgs args)
    {
      return !IsActive && args.Page == NextPage;
    }

    private void SetNextPageBehaviorToInactive()
    {
      var behavior = NextPage.Behaviors.OfType<ChangeNavigationBarTextColorBehavior>().FirstOrDefault();
      if (behavior != null)
        behavior.IsActive = false;
    }

    private void NavigationPageOnPopToRootRequested(object sender, NavigationRequestedEventArgs e)
    {
      // Pop to root only resets the colour if this behavior currently owns it; NextPage is left
      // unchanged.
      if (IsActive)
      {
        RestoreOriginalColor();
        IsActive = false;
      }
    }

    private void NavigationPageOnPushRequested(object sender, NavigationRequestedEventArgs args)
    {
      // When another page is pushed over the active page, the default colour is restored and the
      // pushed page is remembered as NextPage, so that a later pop of it can be recognised in
      // NavigationPageOnPopRequested.
      if (IsActive)
      {
        RestoreOriginalColor();
        NextPage = args.Page;
        IsActive = false;
      }

      // When this page is the one being pushed, its colour is applied and it becomes the active
      // owner.
      if (args.Page == _page)
      {
        SetBarTextColor();
        IsActive = true;
      }
    }

    private void PageOnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      if (args.PropertyName == nameof(Element.Parent))
        UpdateNavigationPage(_page);
    }

    private void RestoreOriginalColor()
    {
      // The root page's DefaultBarTextColor is the colour restored whenever this page stops
      // showing its own.
      NavigationPage.BarTextColor = NavigationPage.DefaultBarTextColor;
    }

    private void SetBarTextColor()
    {
      NavigationPage.BarTextColor = BarTextColor;
    }

    private void SetNavigationPage(NavigationRootPage navigationPage)
    {
      NavigationPage = navigationPage;
    }

    private void SubscribeNavigationPageEvents()
    {
      NavigationPage.PopRequested += NavigationPageOnPopRequested;
      NavigationPage.PopToRootRequested += NavigationPageOnPopToRootRequested;
      NavigationPage.PushRequested += NavigationPageOnPushRequested;
    }

    private void UnsubscribeNavigationPageEvents()
    {
      NavigationPage.PushRequested -= NavigationPageOnPushRequested;
      NavigationPage.PopToRootRequested -= NavigationPageOnPopToRootRequested;
      NavigationPage.PopRequested -= NavigationPageOnPopRequested;
    }

    /// <summary>
    /// Called on attach and whenever Parent changes. It first detaches from any root it was
    /// tracking. If the new parent is a NavigationRootPage, it then subscribes to that root and
    /// applies the colour at once.
    /// </summary>
    private void UpdateNavigationPage(Page page)
    {
      if (HasNavigationPage())
        UnsubscribeNavigationPageEvents();

      if (HasNavigationPage(page))
      {
        var navigationPage = GetNavigationPage(page);
        SetNavigationPage(navigationPage);
        SubscribeNavigationPageEvents();
        SetBarTextColor();
        IsActive = true;
      }
    }
  }
}
