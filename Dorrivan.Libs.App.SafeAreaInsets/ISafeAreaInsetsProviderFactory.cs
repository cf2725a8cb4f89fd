/*
 * Supplies a safe area insets provider for the current device.
 */
namespace Dorrivan.Libs.App.SafeAreaInsets
{
    internal interface ISafeAreaInsetsProviderFactory
    {
        SafeAreaInsetsProvider CreateSafeAreaInsetsProvider();
    }
}
