/*
 * Supplies the imprint page with HTML to show in a web view. The constructor stores a document
 * provider and a text localizer that Unity resolves by named registrations. If the provider raises
 * change notifications, it subscribes to them. It then builds the first source. Each rebuild reads
 * the document, localizes it and publishes a new HtmlWebViewSource through ImprintSource.
 */
using Prism.Navigation;

using System.ComponentModel;

using Prism.Commands;

using Xamarin.Forms;

using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo.Views.Settings.Imprint
{
    public class ImprintPageViewModel : ViewModelBase
    {
        private readonly IStringDocumentProvider _imprintDocumentProvider;
        private readonly ITextLocalizer _textLocalizer;

		private WebViewSource _imprintSource;

		public ImprintPageViewModel(INavigationService navigationService,
            IStringLocalizer stringLocalizer,
            [Unity.Dependency("ImprintDocumentProvider")] IStringDocumentProvider imprintDocumentProvider,
            [Unity.Dependency("ImprintTextLocalizer")] ITextLocalizer textLocalizer)
            : base(navigationService, stringLocalizer)
        {
            _imprintDocumentProvider = imprintDocumentProvider;
            _textLocalizer = textLocalizer;

            // The subscription is optional: a provider without INotifyPropertyChanged gets its
            // source built once, by the call below, and never refreshed.
            if (imprintDocumentProvider is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)imprintDocumentProvider).PropertyChanged += ImprintPropertyChanged;
            }

            UpdateSource();
        }

		public WebViewSource ImprintSource
		{
			get
			{
				return _imprintSource;
			}

			private set
			{
				// Skips notifying when the same instance is assigned; UpdateSource creates a new
				// object each time, so its updates always notify.
				if (_imprintSource == value)
				{
					return;
				}

				_imprintSource = value;
				RaisePropertyChanged(nameof(ImprintSource));
			}
		}

        protected override void InitializeCommands()
        {
        }

        /// <summary>
        /// Any property change on the provider, whatever its name, triggers a full rebuild.
        /// </summary>
        private void ImprintPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            UpdateSource();
		}

        private void UpdateSource()
        {
            var content = _imprintDocumentProvider.GetStringDocument();
            var localizedContent = _textLocalizer.LocalizeText(content);

            ImprintSource = new HtmlWebViewSource
            {
                Html = localizedContent
            };
        }
    }
}
