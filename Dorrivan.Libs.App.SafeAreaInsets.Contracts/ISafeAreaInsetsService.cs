/*
 * Service contract for attaching safe-area insets to a page that also implements
 * IContentInsetsView.
 */
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;
using Xamarin.Forms;

namespace Dorrivan.Libs.App.SafeAreaInsets.Contracts
{
    public interface ISafeAreaInsetsService
    {
        void AttachSafeAreaInsetsToPage<T>(T page) where T : Page, IContentInsetsView;
    }
}
