/*
 * Tests memory value formatting, the CSV writer and the memory logger. The class stands in for the
 * timer, memory service and permission checker that the logger needs. Raising Elapsed by hand
 * plays a timer tick, and GetInfo returns fixed figures. The culture is set to invariant so the
 * expected decimal points and separators don't depend on the machine.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Dorrivan.Libs.App.FileIO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Logging;
using Dorrivan.Libs.App.Logging.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using Dorrivan.Libs.App.Threading.Contracts;
using Dorrivan.Libs.Csv.Writer;
using Prism.Ioc;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class LoggingTests : ITimer, IMemoryService, IPermissionChecker
    {
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// Invariant culture gives "." as the decimal separator and "," as the list separator that
        /// the expected strings use.
        /// </summary>
        public LoggingTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        [Theory]
        [InlineData(512, "G", "512 B")]
        [InlineData(1536, "KB", "1.5 KB")]
        [InlineData(3 * 1024 * 1024, "G", "3 MB")]
        [InlineData(3 * 1024 * 1024, "mb", "3")]
        public void Memory_values_are_shown_in_the_chosen_unit(long bytes, string format, string expected)
        {
            Assert.Equal(expected, new MemoryValue(bytes).ToString(format));
        }

        [Fact]
        public void The_csv_writer_ends_every_value_with_the_list_separator()
        {
            var path = Path.Combine(_folder, "w.csv");
            using (var writer = new CsvWriter(path))
            {
                writer.WriteValue("a");
                writer.WriteValue(null);
                writer.WriteValue(1.5);
                writer.EndLine();
            }

            // A null value writes an empty field, and every value, the last included, is followed
            // by a comma.
            Assert.Equal("a,,1.5," + Environment.NewLine, File.ReadAllText(path));
        }

        [Fact]
        public void Each_timer_tick_appends_a_memory_row_to_the_csv_file()
        {
            var logger = new MemoryLogger(this, this, new TestPlatformValues(_folder), Modules.Load(new FileIOModule()).Resolve<IFileAccess>(), this);
            logger.Info = "DevicesPage";

            logger.Start();
            Elapsed(this, EventArgs.Empty);
            Elapsed(this, EventArgs.Empty);

            var lines = File.ReadAllLines(Path.Combine(_folder, "Memory.csv"));
            Assert.StartsWith("Start:,", lines[0]);
            Assert.StartsWith("Time,Info,Used in MB,", lines[2]);
            // From GetInfo: total 4 MB minus free 3 MB gives 1 MB used, 1 of 4 is 25.00 %, then 3
            // free, 4 total and 8 max, and 1 of 8 is 12.50 %. The five lines are two before the
            // column names, the column names, and one row per tick.
            Assert.EndsWith(",DevicesPage,1,25.00 %,3,4,8,12.50 %,", lines[3]);
            Assert.Equal(5, lines.Length);
        }

        public event EventHandler Elapsed;

        public void Start() { }

        public void Stop() { }

        /// <summary>
        /// Shifting by 20 turns the counts into bytes, so 8L &lt;&lt; 20 is 8 MB.
        /// </summary>
        public MemoryInfo GetInfo() =>
            new MemoryInfo { MaxMemory = 8L << 20, TotalMemory = 4L << 20, FreeMemory = 3L << 20 };

        public bool HasPermission => true;

        public Task<bool> CheckAndRequestPermissionAsync(Action<Exception> onException) => Task.FromResult(true);

        public Task CheckAndRequestPermissionAsync(Action onGranted, Action onDenied, Action onDeniedPreviously, Action<Exception> onException) =>
            Task.CompletedTask;
    }
}
