// Stand-in for Prism.Forms (Prism.Commands): the files name this namespace in "using" lines only (they use
// Xamarin.Forms Command), so it holds nothing the app calls; a type must exist for the namespace to exist.
namespace Prism.Commands
{
    internal static class NamespaceAnchor
    {
    }
}
