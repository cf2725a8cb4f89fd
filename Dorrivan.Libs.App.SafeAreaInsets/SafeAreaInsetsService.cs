/*
 * Attaches a safe area insets manager, with a fresh provider, to a page. The manager is not
 * stored; the page's PropertyChanged subscription keeps it alive, so attaching twice to one page
 * leaves two managers updating it.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms;

namespace Dorrivan.Libs.App.SafeAreaInsets
{
    internal class SafeAreaInsetsService : ISafeAreaInsetsService
    {
        private readonly ISafeAreaInsetsProviderFactory _safeAreaInsetsProviderFactory;

        public SafeAreaInsetsService(ISafeAreaInsetsProviderFactory safeAreaInsetsProviderFactory)
        {
            _safeAreaInsetsProviderFactory = safeAreaInsetsProviderFactory;
        }

        public void AttachSafeAreaInsetsToPage<T>(T page) where T : Page, IContentInsetsView
        {
            var safeAreaInsetsManager = new SafeAreaInsetsManager<T>(page, _safeAreaInsetsProviderFactory.CreateSafeAreaInsetsProvider());
            safeAreaInsetsManager.UpdateContentInsets();
        }
    }
}
