/*
 * Compiled XAML page whose constructor passes the safe-area insets service to ContentPageBase and
 * then builds the page's XAML-declared controls.
 */
using System.Diagnostics.CodeAnalysis;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dorrivan.Libs.App.Threading;

using Dorrivan.DeviceAppEvo.MVVM;

namespace Dorrivan.DeviceAppEvo.Views.SealCheck
{
    /// <summary>
    /// Detailansicht Dichtheitsnachweis.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [SuppressMessage("ReSharper", "AccessToStaticMemberViaDerivedType")]

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SealCheckDetailPage : ContentPageBase
    {
        /// <summary>
        /// The service goes straight to the base constructor, and this class keeps no field for it.
        /// </summary>
        public SealCheckDetailPage(Libs.App.SafeAreaInsets.Contracts.ISafeAreaInsetsService safeAreaInsetsService)
            : base(safeAreaInsetsService)
        {
            // Runs after the base constructor has finished, so the XAML tree is built on an
            // already initialised base page.
            InitializeComponent();
        }
    }
}
