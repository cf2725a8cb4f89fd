/*
 * Shows an HTML document from the provider registered as LicensesDocumentProvider as a web view
 * source. The source is built once at construction and again whenever the provider raises a
 * property change, if the provider supports change notification. The page defines no commands.
 */
using System.ComponentModel;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.DeviceAppEvo.Views.MarkupExtensions;
using Prism.Navigation;
using Prism.Mvvm;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Logging.Contracts;
using Unity;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.Settings.Licenses
{
    public class LicensesPageViewModel : ViewModelBase
    {
        private readonly IStringDocumentProvider _licensesStringDocumentProvider;
        private WebViewSource _source;

        public LicensesPageViewModel(INavigationService navigationService,
                                     IStringLocalizer stringLocalizer,
                                     [Unity.Dependency("LicensesDocumentProvider")] IStringDocumentProvider licensesStringDocumentProvider
                                     )
            : base(navigationService, stringLocalizer)
        {
            _licensesStringDocumentProvider = licensesStringDocumentProvider;

            // A provider that doesn't implement INotifyPropertyChanged gets no subscription, so
            // its document is read only once, at construction.
            if (_licensesStringDocumentProvider is INotifyPropertyChanged inpc)
                inpc.PropertyChanged += DocumentProviderOnPropertyChanged;

            UpdateSource();
        }

        public WebViewSource Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        protected override void InitializeCommands()
        {
        }

        private void DocumentProviderOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateSource();
        }

        /// <summary>
        /// Every call, whichever property changed, replaces Source with a new HtmlWebViewSource
        /// object holding the provider's current string, so the bound web view is told to reload
        /// it.
        /// </summary>
        private void UpdateSource()
        {
            Source = new HtmlWebViewSource
            {
                Html = _licensesStringDocumentProvider.GetStringDocument()
            };
        }
    }
}
