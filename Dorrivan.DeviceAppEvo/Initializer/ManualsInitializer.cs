/*
 * Downloads the manuals list file for the settings locale. It uses the file name from the name
 * provider and the downloader registered as ManualsDownloader. Locale and file name are resolved
 * synchronously on the calling thread. The retried download then runs on its own, and Initialize
 * doesn't wait for it. Any exception triggers a retry, up to five retries after the first attempt.
 */
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Dorrivan.Libs.App.Manuals.Contracts;
using Polly;
using System;
using Unity;

namespace Dorrivan.DeviceAppEvo.Initializer
{
    class ManualsInitializer : IInitializer
    {
        private readonly IDocumentDownloader _documentDownloader;
        private readonly ILocaleProvider _localeProvider;
        private readonly IManualsListFileNameProvider _manualsListFileNameProvider;

        public ManualsInitializer([Dependency("ManualsDownloader")] IDocumentDownloader documentDownloader,
            [Dependency("SettingsLocaleProvider")] ILocaleProvider localeProvider,
            IManualsListFileNameProvider manualsListFileNameProvider)
        {
            _documentDownloader = documentDownloader;
            _localeProvider = localeProvider;
            _manualsListFileNameProvider = manualsListFileNameProvider;
        }

        public void Initialize()
        {
            Locale locale = _localeProvider.GetLocale();
            string manualsListFileName = _manualsListFileNameProvider.GetFileName(locale);

            Policy.Handle<Exception>()
                .WaitAndRetryAsync(5, i => TimeSpan.FromSeconds(Math.Pow(2, i)))
                .ExecuteAsync(() => _documentDownloader.DownloadFileAsync(manualsListFileName, null))
                .ContinueWith(task =>
                {
                    _ = task.IsFaulted;
                });
        }
    }
}
