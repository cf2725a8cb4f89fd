/*
 * Wraps another downloader so downloads run one at a time, in request order, and each file name is
 * fetched only once while it is pending. A request adds an unstarted Task with its name to a
 * queue. A background loop dequeues each task, starts it and awaits it. A single lock guards the
 * queue, the current item and the loop flag. While a name is queued or running, LoadDownloadedFile
 * reports the file as missing. Existence checks, dates and deletion pass straight through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Communication.Contracts;

namespace Dorrivan.Libs.App.Communication
{
    public class QueuedDocumentDownloader : IDocumentDownloader
    {
        private readonly IDocumentDownloader _decoratedDocumentDownloader;
        private readonly object _lockObject = new object();
        private readonly Queue<DownloadQueueItem> _queue = new Queue<DownloadQueueItem>();

        private DownloadQueueItem _currentDownloadQueueItem;
        private bool _isProcessingQueue;

        public QueuedDocumentDownloader(IDocumentDownloader decoratedDocumentDownloader)
        {
            _decoratedDocumentDownloader = decoratedDocumentDownloader;
        }

        public DateTime GetFileDate(string fileName)
        {
            return _decoratedDocumentDownloader.GetFileDate(fileName);
        }

        public void DeleteFile(string fileName)
        {
            _decoratedDocumentDownloader.DeleteFile(fileName);
        }

        public Task DownloadFileAsync(string fileName, ProgressChangedCallback onProgressChanged = null)
        {
            // Reported at once, even when the request joins an existing download.
            onProgressChanged?.Invoke(0, -1, 0);

            lock (_lockObject)
            {
                // A repeated request gets the first request's task; its own progress callback is
                // never passed on, so only the first caller receives progress.
                if (IsDownloadQueued(fileName))
                {
                    return GetDownloadTaskByFileName(fileName);
                }

                if (IsDownloadRunning(fileName))
                {
                    return GetRunningDownloadTask();
                }

                // The task is created cold and starts only when the loop reaches it.
                var task = CreateDownloadTask(fileName, onProgressChanged);

                EnqueueDownload(fileName, task);
                StartProcessQueue();

                return task;
            }
        }

        public bool FileExists(string fileName)
        {
            return _decoratedDocumentDownloader.FileExists(fileName);
        }

        public void LoadDownloadedFile(string fileName, Action<Stream> onLoadedFile, Action onFileNotFound)
        {
            lock (_lockObject)
            {
                // A file still waiting or being fetched is reported as not found, even if an older
                // copy is on disk.
                if (IsDownloadRunning(fileName) || IsDownloadQueued(fileName))
                {
                    onFileNotFound();
                    return;
                }
            }

            // Runs outside the lock, so slow reading of the stream does not block new download
            // requests.
            _decoratedDocumentDownloader.LoadDownloadedFile(fileName, onLoadedFile, onFileNotFound);
        }

        private Task CreateDownloadTask(string fileName, ProgressChangedCallback onProgressChanged)
        {
            return new Task(() =>
            {
                // Wait blocks a pool thread for the whole download; a failure from the inner
                // downloader faults this task with an AggregateException.
                _decoratedDocumentDownloader.DownloadFileAsync(fileName, onProgressChanged).Wait();
            });
        }

        private void EnqueueDownload(string fileName, Task task)
        {
            _queue.Enqueue(new DownloadQueueItem { FileName = fileName, Task = task });
        }

        private Task GetDownloadTaskByFileName(string fileName)
        {
            // First cannot throw here, because callers check IsDownloadQueued under the same lock
            // first.
            return _queue.First(queueItem => queueItem.FileName == fileName).Task;
        }

        private Task GetRunningDownloadTask()
        {
            return _currentDownloadQueueItem.Task;
        }

        private bool IsDownloadQueued(string fileName)
        {
            return _queue.Any(queueItem => queueItem.FileName == fileName);
        }

        private bool IsDownloadRunning(string fileName)
        {
            return (_currentDownloadQueueItem != null) && (_currentDownloadQueueItem.FileName == fileName);
        }

        private void StartProcessQueue()
        {
            // Callers hold the lock, so at most one processing loop is started at a time.
            if (!_isProcessingQueue)
            {
                _isProcessingQueue = true;
                Task.Run(ProcessQueue);
            }
        }

        /// <summary>
        /// Failures of the awaited task are swallowed so one bad download does not stop the rest,
        /// while callers awaiting that task still see the fault. When the queue is empty, the out
        /// argument sets the current item back to null.
        /// </summary>
        private async void ProcessQueue()
        {
            while (TryDequeueDownloadQueueItemToProcess(out _currentDownloadQueueItem))
            {
                try
                {
                    _currentDownloadQueueItem.Task.Start();
                    await _currentDownloadQueueItem.Task;
                }
                catch (Exception)
                {
                }
            }

            _isProcessingQueue = false;
        }

        /// <summary>
        /// The empty check and the flag reset happen under the same lock as enqueueing, so a
        /// request that arrives afterwards always starts a new loop.
        /// </summary>
        private bool TryDequeueDownloadQueueItemToProcess(out DownloadQueueItem downloadQueueItem)
        {
            lock (_lockObject)
            {
                if (_queue.Count > 0)
                {
                    downloadQueueItem = _queue.Dequeue();
                    return true;
                }

                downloadQueueItem = null;
                _isProcessingQueue = false;
                return false;
            }
        }

        private class DownloadQueueItem
        {
            public string FileName { get; set; }
            public Task Task { get; set; }
        }
    }
}
