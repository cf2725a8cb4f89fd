/*
 * Keeps the side menu's swipe gesture in step with the page actually shown. When Detail changes,
 * it moves its handler to the new NavigationPage so it sees CurrentPage changes. Each time the
 * shown page changes, it moves a second handler to that page and reads its
 * DisableMasterDetailPageGestures flag again.
 */
using System.ComponentModel;
using Dorrivan.DeviceAppEvo.Views.Assistant;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Menu
{
    /// <summary>
    /// The app's shell: the side menu beside the page that navigation puts into Detail. The menu
    /// cannot be swiped open while the shown page disables the gestures.
    /// </summary>
    public class MenuViewWrapper : MasterDetailPage
    {
        /// <summary>
        /// The handlers are removed from the previous Detail and the previous page before new ones
        /// are attached, so a page that is no longer shown stops affecting the gesture.
        /// </summary>
        private NavigationPage _detail;
        private Page _shownPage;

        public MenuViewWrapper()
        {
            Master = new MenuView();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Detail))
            {
                if (_detail != null)
                {
                    _detail.PropertyChanged -= OnDetailPropertyChanged;
                }

                _detail = Detail as NavigationPage;
                if (_detail != null)
                {
                    _detail.PropertyChanged += OnDetailPropertyChanged;
                }

                FollowShownPage();
            }
        }

        private void OnDetailPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NavigationPage.CurrentPage))
            {
                FollowShownPage();
            }
        }

        private void FollowShownPage()
        {
            if (_shownPage != null)
            {
                _shownPage.PropertyChanged -= OnShownPagePropertyChanged;
            }

            // A Detail that is not a NavigationPage is itself treated as the shown page.
            _shownPage = _detail?.CurrentPage ?? Detail;
            if (_shownPage != null)
            {
                _shownPage.PropertyChanged += OnShownPagePropertyChanged;
            }

            UpdateGestures();
        }

        private void OnShownPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ContentPageBase.DisableMasterDetailPageGestures))
            {
                UpdateGestures();
            }
        }

        private void UpdateGestures()
        {
            // Only ContentPageBase and AssistantPageBase carry the flag; any other page, or no
            // page, leaves the gesture enabled.
            IsGestureEnabled = !(_shownPage is ContentPageBase contentPage ? contentPage.DisableMasterDetailPageGestures : _shownPage is AssistantPageBase assistantPage && assistantPage.DisableMasterDetailPageGestures);
        }
    }
}
