/*
 * Contract a page implements so safe-area insets can be applied alongside its base padding.
 */
namespace Dorrivan.Libs.App.SafeAreaInsets.Contracts
{
    public interface IContentInsetsView
    {
        Xamarin.Forms.Thickness ContentInsets { get; set; }
        /// <summary>
        /// Set-only here, so callers can push safe-area insets in but cannot read them back through
        /// this interface.
        /// </summary>
        Xamarin.Forms.Thickness SafeAreaInsets { set; }
        bool HasNavigationBar { get; }
        Xamarin.Forms.Thickness BasePadding { get; }
    }
}
