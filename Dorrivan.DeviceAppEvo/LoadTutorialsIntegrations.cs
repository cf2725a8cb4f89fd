/*
 * Feeds the tutorials page. On a load request it parses the locale's tutorials XML and passes the
 * groups and a file date to the view model. On an update request it first downloads the current
 * locale's file, then runs the same load. Loading prefers the downloaded copy from the downloader.
 * It falls back to the document shipped as a resource when the downloader takes the fallback
 * callback instead of delivering a stream, and when parsing throws.
 */
using System;
using Dorrivan.DeviceAppEvo.Views.Tutorials;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Documents.Contracts;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Tutorials.Contracts;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Dorrivan.DeviceAppEvo {
	internal class LoadTutorialsIntegrations : Integration<TutorialsPageViewModel> {
		private readonly IDocumentDownloader _documentDownloader;
		private readonly ILocaleProvider _localeProvider;
		private readonly IResourceXDocumentFactory _resourceXDocumentFactory;
		private readonly ITutorialsFileNameProvider _tutorialsFileNameProvider;
		private readonly ITutorialsParser _tutorialsParser;
		private readonly IDocumentLoader<XDocument> _xDocumentLoader;

		public LoadTutorialsIntegrations(
			[Unity.Dependency("SettingsLocaleProvider")] ILocaleProvider localeProvider,
			[Unity.Dependency("TutorialsDownloader")] IDocumentDownloader documentDownloader,
			ITutorialsFileNameProvider tutorialsFileNameProvider,
			ITutorialsParser tutorialsParser,
			IResourceXDocumentFactory resourceXDocumentFactory,
			IDocumentLoader<XDocument> xDocumentLoader
		) {
			_localeProvider = localeProvider;
			_documentDownloader = documentDownloader;
			_tutorialsFileNameProvider = tutorialsFileNameProvider;
			_tutorialsParser = tutorialsParser;
			_resourceXDocumentFactory = resourceXDocumentFactory;
			_xDocumentLoader = xDocumentLoader;
		}

		protected override void SubscribeEvents(TutorialsPageViewModel viewModel) {
			viewModel.LoadTutorials += ViewModelOnLoadTutorials;
			viewModel.UpdateTutorials += ViewModelOnUpdateTutorials;
		}

		protected override void UnsubscribeEvents(TutorialsPageViewModel viewModel) {
			viewModel.LoadTutorials -= ViewModelOnLoadTutorials;
			viewModel.UpdateTutorials -= ViewModelOnUpdateTutorials;
		}

		/// <summary>
		/// This only fetches the file; nothing is parsed here. The file name is rebuilt from the
		/// locale at call time, so it matches what LoadTutorials reads next unless the locale
		/// changes in between.
		/// </summary>
		private async Task DownloadTutorials() {
			var locale = _localeProvider.GetLocale();
			var fileName = _tutorialsFileNameProvider.GetFileName(locale);
			await _documentDownloader.DownloadFileAsync(fileName);
		}

		/// <summary>
		/// The result is captured through closures: the stream callback parses the downloaded copy,
		/// and the other callback uses the shipped resource. If the downloader calls neither, null
		/// is returned.
		/// </summary>
		private XDocument GetTutorialsDocument(string tutorialFileName) {
			XDocument tutorialsDocument = null;
			_documentDownloader.LoadDownloadedFile(tutorialFileName,
				stream => { tutorialsDocument = _xDocumentLoader.LoadFromStream(stream); },
				() => { tutorialsDocument = LoadShippedTutorialsFile(tutorialFileName); });
			return tutorialsDocument;
		}

		private XDocument LoadShippedTutorialsFile(string tutorialFileName) {
			var resource = _resourceXDocumentFactory.CreateDocument(tutorialFileName);
			var tutorialsDocument = resource.GetXDocument();
			return tutorialsDocument;
		}

		/// <summary>
		/// The document is fetched first, then the file date, and parsing happens last. The date
		/// always comes from the downloader for that file name, even when the shipped copy ends up
		/// being parsed.
		/// </summary>
		private void LoadTutorials(Action<Group<Tutorial>[], DateTime> onLoadedTutorials) {
			var locale = _localeProvider.GetLocale();
			var tutorialFileName = _tutorialsFileNameProvider.GetFileName(locale);
			var tutorialsDocument = GetTutorialsDocument(tutorialFileName);
			var fileDate = _documentDownloader.GetFileDate(tutorialFileName);
			Group<Tutorial>[] parsedTutorials = null;
			ActionExtensions.ExecuteSafely(() => { parsedTutorials = _tutorialsParser.ParseTutorials(tutorialsDocument); },
				e => {
					// On any parse failure, the downloaded document is discarded and the shipped
					// resource is parsed in its place.
					tutorialsDocument = LoadShippedTutorialsFile(tutorialFileName);
					parsedTutorials = _tutorialsParser.ParseTutorials(tutorialsDocument);
				});
			onLoadedTutorials(parsedTutorials, fileDate);
		}

		private void ViewModelOnLoadTutorials() {
			LoadTutorials((tutorials, fileDate) => {
				ViewModel.Tutorials = tutorials;
				ViewModel.FileDate = fileDate;
			});
		}

		/// <summary>
		/// This is async void because it is an event handler. HandleTask's success callback reloads
		/// from the newly fetched file, and both failure callbacks report OnUpdateTutorialsError.
		/// </summary>
		private async void ViewModelOnUpdateTutorials() {
			await DownloadTutorials()
				.HandleTask(
					() => {
						LoadTutorials((tutorials, fileDate) => {
							ViewModel.Tutorials = tutorials;
							ViewModel.FileDate = fileDate;
						});
					},
					() => {
						ViewModel?.OnUpdateTutorialsError();
					},
					e => {
						ViewModel?.OnUpdateTutorialsError();
					});
		}
	}
}
