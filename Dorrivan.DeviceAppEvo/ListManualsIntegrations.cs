/*
 * Gives the manuals page view model a list of manuals, read from an XML list file whose name
 * depends on the current locale. Loading prefers the downloaded copy of that file and falls back
 * to the copy shipped as a resource, then parses it and marks each manual with whether its own
 * document file is present. Updating first downloads the list file again and, on success, runs the
 * same load; a failed download is reported to the view model, a canceled one is not. Both steps
 * derive the file name from the locale the same way, so the downloaded file is the one the reload
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Views.Manuals;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Core;
using Dorrivan.Libs.App.Documents.Contracts;
using Dorrivan.Libs.App.Extensions;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Manuals.Contracts;
using Unity;

namespace Dorrivan.DeviceAppEvo
{
    /// <summary>
    ///     Loads the manuals list from the filesystem or downloads a new file and loads it from the downloaded source.
    /// </summary>
    internal class
        ListManualsIntegrations : Integration<ManualsPageViewModel>
    {
        private readonly IDocumentDownloader _documentDownloader;
        private readonly IDocumentLoader<XDocument> _documentLoader;
        private readonly ILocaleProvider _localeProvider;
        private readonly IManualsListFileNameProvider _manualsListFileNameProvider;
        private readonly IManualsListParser _manualsListParser;
        private readonly IResourceXDocumentFactory _resourceXDocumentFactory;

        public ListManualsIntegrations([Dependency("ManualsDownloader")]
                                       IDocumentDownloader documentDownloader,
                                       IResourceXDocumentFactory resourceXDocumentFactory,
                                       IManualsListParser manualsListParser,
                                       [Dependency("SettingsLocaleProvider")]
                                       ILocaleProvider localeProvider,
                                       IManualsListFileNameProvider manualsListFileNameProvider,
                                       IDocumentLoader<XDocument> documentLoader)
        {
            _documentDownloader = documentDownloader;
            _resourceXDocumentFactory = resourceXDocumentFactory;
            _manualsListParser = manualsListParser;
            _localeProvider = localeProvider;
            _manualsListFileNameProvider = manualsListFileNameProvider;
            _documentLoader = documentLoader;
        }

        protected override void SubscribeEvents(ManualsPageViewModel viewModel)
        {
            viewModel.LoadManuals += OnLoadManuals;
            viewModel.UpdateManuals += OnUpdateManuals;
        }

        protected override void UnsubscribeEvents(ManualsPageViewModel viewModel)
        {
            viewModel.LoadManuals -= OnLoadManuals;
            viewModel.UpdateManuals -= OnUpdateManuals;
        }

        /// <summary>
        /// This is a lazy iterator, so FileExists is set on each Manual only as the sequence is
        /// enumerated, and again on every further enumeration; the flag reflects the filesystem at
        /// read time.
        /// </summary>
        private IEnumerable<Manual> CheckFilesExist(IEnumerable<Manual> manuals)
        {
            foreach (Manual manual in manuals)
            {
                manual.FileExists = _documentDownloader.FileExists(manual.FileName);

                yield return manual;
            }
        }

        private async Task DownloadManualsListFile(Action onSuccess, Action onError)
        {
            Locale locale = _localeProvider.GetLocale();
            // Computed the same way as in LoadManuals, so a successful download writes the file
            // that the following reload looks for.
            string fileName = _manualsListFileNameProvider.GetFileName(locale);

            // No progress callback is given. The exception handler drops the exception and only
            // signals onError, and the empty cancel handler means a canceled download neither
            // reloads nor reports an error.
            await _documentDownloader.DownloadFileAsync(fileName, onProgressChanged: null)
                                     .HandleTask(
                                                onSuccess: onSuccess,
                                                onCanceled: () =>
                                                            {
                                                            },
                                                onException: exception => onError());
        }

        /// <summary>
        /// LoadManuals passes this as the second callback to LoadDownloadedFile, so the resource is
        /// looked up under the same file name as the downloaded copy.
        /// </summary>
        private XDocument LoadShippedManualsListDocument(string fileName)
        {
            return _resourceXDocumentFactory.CreateDocument(fileName).GetXDocument();
        }

        private void OnLoadManuals()
        {
            // Loads from what is already present, with no download.
            LoadManuals((manuals, fileDate) =>
                        {
                            ViewModel.SetManuals(manuals);
                            ViewModel.FileDate = fileDate;
                        });
        }

        private async void OnUpdateManuals()
        {
            // Reloading happens only in the success callback, so after a failed or canceled
            // download the list shown stays as it was.
            await DownloadManualsListFile(() =>
                                          {
                                              LoadManuals((manuals, fileDate) =>
                                                          {
                                                              // This callback runs after the awaited download, so
                                                              // ViewModel is checked before use.
                                                              if (ViewModel != null)
                                                              {
                                                                  ViewModel.SetManuals(manuals);
                                                                  ViewModel.FileDate = fileDate;
                                                              }
                                                          });
                                          }, () =>
                                             {
                                                 // As on the success path, the view model is checked
                                                 // for null before the error is reported.
                                                 ViewModel?.OnManualDownloadError(
                                                     ManualDownloadError.DownloadOfListFileFailed);
                                             });
        }

        private void LoadManuals(
            Action<IEnumerable<Manual>, DateTime> onLoadedManuals)
        {
            Locale locale = _localeProvider.GetLocale();

            string fileName = _manualsListFileNameProvider.GetFileName(locale);
            // The date comes from the downloader before loading and is passed on even when the
            // shipped fallback supplies the content.
            DateTime fileDate = _documentDownloader.GetFileDate(fileName);

            // This stays null unless LoadDownloadedFile invokes one of its two callbacks before
            // returning; ParseManuals below reads it right after that call.
            XDocument manualsDocument = null;
            _documentDownloader.LoadDownloadedFile(fileName,
                                                   stream =>
                                                   {
                                                       manualsDocument = _documentLoader.LoadFromStream(stream);
                                                   }, () =>
                                                      {
                                                          manualsDocument = LoadShippedManualsListDocument(fileName);
                                                      });

            IEnumerable<Manual> manuals = _manualsListParser.ParseManuals(manualsDocument);

            // The file check is deferred through CheckFilesExist, so it runs when the view model
            // enumerates the manuals, not here.
            onLoadedManuals(CheckFilesExist(manuals), fileDate);
        }
    }
}
