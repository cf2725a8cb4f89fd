/*
 * Keeps a page's content insets in step with the device's safe area. It reads the
 * orientation-dependent insets from the provider. It zeroes the top edge when the page shows a
 * navigation bar, and the bottom edge when the page's parent is a TabbedPage. It then writes both
 * the raw result and its merge with the page's base padding back to the page. The constructor
 * applies this once and subscribes to PropertyChanged, so later changes to size or to either inset
 * property rerun the same pipeline.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Dorrivan.Libs.App.SafeAreaInsets
{
    internal class SafeAreaInsetsManager<T>
        where T : Page, IContentInsetsView
    {
        private readonly T _page;
        private readonly SafeAreaInsetsProvider _safeAreaInsetsProvider;

        public SafeAreaInsetsManager(T page, SafeAreaInsetsProvider safeAreaInsetsProvider)
        {
            _page = page;
            _page.PropertyChanged += PageOnPropertyChanged;
            _safeAreaInsetsProvider = safeAreaInsetsProvider;

            UpdateContentInsets();
        }

        public void UpdateContentInsets()
        {
            var safeAreaInsets = GetSafeAreaInsets();
            safeAreaInsets = RemoveTopInsetForNavigationBar(safeAreaInsets);
            safeAreaInsets = RemoveBottomInsetForTabbedPageChildren(safeAreaInsets);
            SetContentInsetsInPage(safeAreaInsets);
        }

        private Thickness RemoveBottomInsetForTabbedPageChildren(Thickness insets)
        {
            if (_page.Parent is TabbedPage)
            {
                // Thickness is a struct, so this changes only the local copy that is returned.
                insets.Bottom = 0;
                return insets;
            }

            return insets;
        }

        private Thickness GetSafeAreaInsets()
        {
            return _safeAreaInsetsProvider.GetSafeAreaInsets();
        }

        private void PageOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ShouldUpdateContentInsets(e.PropertyName)) UpdateContentInsets();
        }

        private bool ShouldUpdateContentInsets(string propertyName)
        {
            // Width and Height are watched because a rotation changes the size, and the provider
            // picks landscape or portrait insets on every call.
            return propertyName == nameof(IContentInsetsView.SafeAreaInsets) ||
                   propertyName == nameof(IContentInsetsView.BasePadding) ||
                   propertyName == nameof(VisualElement.Width) ||
                   propertyName == nameof(VisualElement.Height);
        }

        private Thickness RemoveTopInsetForNavigationBar(Thickness safeInsets)
        {
            if (_page.HasNavigationBar)
                return new Thickness(safeInsets.Left, 0, safeInsets.Right, safeInsets.Bottom);
            return new Thickness(safeInsets.Left, safeInsets.Top, safeInsets.Right, safeInsets.Bottom);
        }

        private void SetContentInsetsInPage(Thickness insets)
        {
            // Per edge the larger value wins. For example, insets 0,44,0,34 with base padding 10
            // on all sides give content insets 10,44,10,34, while SafeAreaInsets keeps the
            // unmerged 0,44,0,34.
            _page.ContentInsets = MergeInsets(insets, _page.BasePadding);
            _page.SafeAreaInsets = insets;
        }

        private Thickness MergeInsets(Thickness first, Thickness second)
        {
            return new Thickness(
                Math.Max(first.Left, second.Left), 
                Math.Max(first.Top, second.Top), 
                Math.Max(first.Right, second.Right), 
                Math.Max(first.Bottom, second.Bottom));
        }
    }
}
