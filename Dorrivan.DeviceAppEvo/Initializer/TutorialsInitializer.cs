/*
 * Downloads the tutorials file for the settings locale through the downloader registered as
 * TutorialsDownloader. Downloads are retried with the same five-retry exponential policy as the
 * manuals. Unlike the manuals initializer, the whole update, including the locale and file-name
 * lookup, runs on the thread pool. Initialize therefore returns before any of it happens.
 */
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Tutorials.Contracts;
using Polly;
using System;
using System.Threading.Tasks;
using Unity;

namespace Dorrivan.DeviceAppEvo.Initializer
{
    class TutorialsInitializer : IInitializer
    {
        private readonly ILocaleProvider _localeProvider;
        private readonly IDocumentDownloader _documentDownloader;
        private readonly ITutorialsFileNameProvider _tutorialsFileNameProvider;

        public TutorialsInitializer([Dependency("SettingsLocaleProvider")] ILocaleProvider localeProvider, [Dependency("TutorialsDownloader")] IDocumentDownloader documentDownloader,
            ITutorialsFileNameProvider tutorialsFileNameProvider)
        {
            _localeProvider = localeProvider;
            _documentDownloader = documentDownloader;
            _tutorialsFileNameProvider = tutorialsFileNameProvider;
        }

        public void Initialize()
        {
            // The task is discarded, so an exception from the locale or file-name providers isn't
            // seen by the caller.
            Task.Run(UpdateTutorialList);
        }

        private void UpdateTutorialList()
        {
            Locale locale = _localeProvider.GetLocale();
            string tutorialFileName = _tutorialsFileNameProvider.GetFileName(locale);

            // Retry waits are 2, 4, 8, 16 and 32 seconds, since Polly passes retry numbers
            // starting at 1.
            Policy.Handle<Exception>()
                .WaitAndRetryAsync(5, i => TimeSpan.FromSeconds(Math.Pow(2, i)))
                .ExecuteAsync(() => _documentDownloader.DownloadFileAsync(tutorialFileName, null))
                .ContinueWith(t =>
                {
                    _ = t.IsFaulted;
                });
        }
    }
}
