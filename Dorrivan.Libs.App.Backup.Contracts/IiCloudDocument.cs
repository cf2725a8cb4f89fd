/*
 * Declares a disposable document wrapper with load, save, close, stream access and
 * progress-reporting download, plus a factory creating one per file Uri.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IiCloudDocument : IDisposable
    {
        Task<bool> CloseAsync();
        Task<bool> SaveAsync();

        Task LoadAsync();

        Stream GetStream();

        void SetStream(Stream data);

        Task DownloadAsync(Action<double> onProgressUpdated);
    }

    public interface IiCloudDocumentFactory
    {
        IiCloudDocument Create(Uri fileUri);
    }
}
