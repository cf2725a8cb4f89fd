/*
 * Exposes a privacy statement as an HTML web-view source that a view can bind to. The constructor
 * takes a document provider and a text localizer, both resolved by name from the Unity container,
 * and builds the first source straight away. If the provider raises property-change notifications,
 * each change rebuilds the source, and that in turn notifies the bound view.
 */
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;
using System.ComponentModel;

namespace Dorrivan.DeviceAppEvo.Views.PrivacyStatement
{
    public class PrivacyStatementPageViewModel : ViewModelBase
    {
        #region fields

        private readonly IStringDocumentProvider _privacyStatementDocumentProvider;
        private readonly ITextLocalizer _textLocalizer;
        /// <summary>
        /// Backing field for PrivacyStatementSource; each update replaces it with a new object
        /// rather than changing the existing one.
        /// </summary>
        private WebViewSource _privacyStatementSource;

        #endregion

        #region constructors

        public PrivacyStatementPageViewModel(
            INavigationService navigationService,
            IStringLocalizer stringLocalizer,
            [Unity.Dependency("PrivacyStatementDocumentProvider")]
            IStringDocumentProvider privacyStatementDocumentProvider,
            [Unity.Dependency("PrivacyStatementTextLocalizer")]
            ITextLocalizer textLocalizer)
            : base(navigationService, stringLocalizer)
        {
            this._privacyStatementDocumentProvider = privacyStatementDocumentProvider;
            this._textLocalizer = textLocalizer;
            // Only providers that implement INotifyPropertyChanged are watched; with any other
            // provider, the source is built once and never refreshed.
            if (this._privacyStatementDocumentProvider is INotifyPropertyChanged notifyingProvider)
            {
                notifyingProvider.PropertyChanged += DocumentProviderOnPropertyChanged;
            }

            this.UpdateSource();
        }

        #endregion

        #region properties

        public WebViewSource PrivacyStatementSource
        {
            get
            {
                return this._privacyStatementSource;
            }
            
            private set
            {
                if (value == this._privacyStatementSource) return;
                this._privacyStatementSource = value;
                this.RaisePropertyChanged(nameof(this.PrivacyStatementSource));
            }
        }

        #endregion

        #region methods

        protected override void InitializeCommands()
        {
        }

        #endregion

        #region eventhandlers

        /// <summary>
        /// A change to any property of the provider, whatever its name, causes a full reload and
        /// re-localization.
        /// </summary>
        private void DocumentProviderOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UpdateSource();
        }
        
        #endregion
        
        #region helpers

        /// <summary>
        /// Fetches the raw document, runs it through the localizer and wraps the result as inline
        /// HTML; assigning the property raises the change notification for bound views.
        /// </summary>
        private void UpdateSource()
        {
            var documentText = this._privacyStatementDocumentProvider.GetStringDocument();
            var localizedText = this._textLocalizer.LocalizeText(documentText);
            this.PrivacyStatementSource = new HtmlWebViewSource {Html = localizedText};
        }

        #endregion
    }
}
