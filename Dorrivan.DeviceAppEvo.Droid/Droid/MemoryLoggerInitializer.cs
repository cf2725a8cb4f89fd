/*
 * On Android only, this configures the memory logger with CSV output off, starts it, and publishes
 * it through the static ViewModelBase.MemoryLogger so view models share it.
 */
using Dorrivan.DeviceAppEvo.Initializer;
using Dorrivan.DeviceAppEvo.MVVM;
using Dorrivan.Libs.App.Logging.Contracts;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Droid
{
    internal class MemoryLoggerInitializer : IInitializer
    {
        private readonly IMemoryLogger _memoryLogger;

        public MemoryLoggerInitializer(IMemoryLogger memoryLogger)
        {
            _memoryLogger = memoryLogger;
        }

        public void Initialize()
        {
            // On any other platform nothing is started, and ViewModelBase.MemoryLogger keeps
            // whatever value it had.
            if (Device.RuntimePlatform == Device.Android)
            {
                _memoryLogger.Info = "Initial Page";
                _memoryLogger.LogToCsvFile = false;
                _memoryLogger.Start();
                ViewModelBase.MemoryLogger = _memoryLogger;
            }
        }
    }
}
