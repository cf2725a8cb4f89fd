// Stand-in for Prism.Forms (Prism.Common): gives a navigation service the page it navigates from.
using Xamarin.Forms;

namespace Prism.Common
{
    public interface IPageAware
    {
        Page Page { get; set; }
    }
}
