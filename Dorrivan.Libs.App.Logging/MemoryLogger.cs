/*
 * Samples memory figures on each timer tick, printing them to debug output and, once external
 * storage permission is granted, adding them as rows to a CSV file. Start runs Init the first
 * time, which picks the file path, deletes any earlier file and records the start time, and then
 * hooks the timer. Each tick reads the memory service once and hands the same sample to both
 * outputs. The CSV header is written only when the file did not exist before a write, and each row
 * carries the time elapsed since Init.
 */
using System;
using System.Diagnostics;
using Dorrivan.Libs.App.Logging.Contracts;
using Dorrivan.Libs.App.PlatformValues.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Dorrivan.Libs.Csv.Writer;
using Dorrivan.Libs.App.FileIO.Contracts;
using Unity;

namespace Dorrivan.Libs.App.Logging
{
    public class MemoryLogger : IMemoryLogger
    {
        #region Fields

        private readonly ITimer _timer;
        private readonly IMemoryService _memoryService;
        private readonly IPlatformValues _platformValues;
        private readonly IFileAccess _fileAccess;
        private readonly IPermissionChecker _externalStoragePermissionChecker;

        /// <summary>
        /// Set while a CSV write is in progress, so a tick that arrives meanwhile drops its sample
        /// instead of writing at the same time.
        /// </summary>
        private bool _writingToFile;
        private string _filePath;
        /// <summary>
        /// Stays at default(DateTime) until Init has finished, which is what IsInitialized tests.
        /// </summary>
        private DateTime _dateTimeStart;

        #endregion

        #region Constructors

        /// <summary>
        /// The permission checker is resolved under the named registration
        /// "ExternalStoragePermissionChecker".
        /// </summary>
        public MemoryLogger(ITimer timer, IMemoryService memoryService, IPlatformValues platformValues,
            IFileAccess fileAccess, [Dependency("ExternalStoragePermissionChecker")] IPermissionChecker externalStoragePermissionChecker)
        {
            _timer = timer;
            _memoryService = memoryService;
            _platformValues = platformValues;
            _fileAccess = fileAccess;
            _externalStoragePermissionChecker = externalStoragePermissionChecker;
        }

        #endregion

        #region Properties

        public bool LogToCsvFile { get; set; } = true;

        public bool LogToDebugOutput { get; } = true;

        /// <summary>
        /// Free text copied into the Info column of every CSV row written after it is set.
        /// </summary>
        public string Info { get; set; }

        private bool IsInitialized => _dateTimeStart !=default(DateTime);

        #endregion

        #region Members

        public void Start()
        {
            // Init is not awaited, so the timer is hooked and started as soon as Init reaches its
            // first await.
            if (!IsInitialized)
            {
                Init();
            }

            _timer.Elapsed += OnTimerOnElapsed;
            _timer.Start();
        }

        private async void Init()
        {
            if (LogToCsvFile)
            {
                _filePath = _platformValues.GetPrivateExternalFileName("Memory.csv");

                // The old file is deleted only when permission is granted, and the error callback
                // ignores any exception from the request.
                if (await _externalStoragePermissionChecker.CheckAndRequestPermissionAsync(exception => { }))
                {
                    if (_fileAccess.FileExists(_filePath))
                        _fileAccess.DeleteFile(_filePath);
                }
            }

            // Set after the permission await, so rows measure elapsed time from this moment.
            _dateTimeStart = DateTime.Now;
        }

        private void OnTimerOnElapsed(object sender, EventArgs e)
        {
            var info = _memoryService.GetInfo();

            if (LogToDebugOutput)
                WriteToOutput(info);
            // Debug output needs no permission; CSV rows are written only while permission is
            // held.
            if (_externalStoragePermissionChecker.HasPermission && LogToCsvFile)
                WriteToCsv(info);
        }

        private void WriteToOutput(MemoryInfo memoryInfo)
        {
            Debug.WriteLine(memoryInfo);
        }

        private void WriteToCsv(MemoryInfo memoryInfo)
        {
            if (_writingToFile)
                return;

            _writingToFile = true;

            try
            {
                // Checked before the writer opens the file, so the header goes only into a file
                // that did not exist yet.
                var fileExists = _fileAccess.FileExists(_filePath);

                using (var csvWriter = new CsvWriter(_filePath, true))
                {
                    if (!fileExists)
                        WriteHeaderToCsv(csvWriter);
                    WriteValuesToCsv(csvWriter, memoryInfo);
                }
            }
            catch
            {
            }
            finally
            {
                _writingToFile = false;
            }
        }

        private void WriteHeaderToCsv(CsvWriter csvWriter)
        {
            csvWriter.WriteValue("Start:");
            csvWriter.WriteValue(DateTime.Today.ToShortDateString());
            csvWriter.WriteValue(DateTime.Now.ToShortTimeString());
            csvWriter.EndLine();
            csvWriter.EndLine();
            csvWriter.WriteValue("Time");
            csvWriter.WriteValue("Info");
            csvWriter.WriteValue("Used in MB");
            csvWriter.WriteValue("Usage in %");
            csvWriter.WriteValue("Free in MB");
            csvWriter.WriteValue("Total in MB");
            csvWriter.WriteValue("Max in MB");
            csvWriter.WriteValue("Usage (Max) in %");
            csvWriter.EndLine();
        }

        private void WriteValuesToCsv(CsvWriter csvWriter, MemoryInfo memoryInfo)
        {
            // Elapsed time since Init; a start at 10:00:00 and a tick at 10:01:30 give 00:01:30.
            csvWriter.WriteValue(DateTime.Now - _dateTimeStart);
            csvWriter.WriteValue(Info);
            csvWriter.WriteValue(memoryInfo.UsedMemory.ToString("mb"));
            // The "P" format multiplies by 100, so a ratio of 0.25 is written as 25.00 % under the
            // current culture.
            csvWriter.WriteValue($"{memoryInfo.UsageTotal:P}");
            csvWriter.WriteValue(memoryInfo.FreeMemory.ToString("mb"));
            csvWriter.WriteValue(memoryInfo.TotalMemory.ToString("mb"));
            csvWriter.WriteValue(memoryInfo.MaxMemory.ToString("mb"));
            csvWriter.WriteValue($"{memoryInfo.UsageMax:P}");
            csvWriter.EndLine();
        }

        #endregion
    }
}
