/*
 * Syncs the device error data service in the background and then loads its data. Initialize
 * returns at once: the Task.Run task is neither awaited nor stored, so callers can't tell when the
 * sync finishes. The GetData call is passed to HandleTask as its first handler, and the other two
 * handlers passed to HandleTask are empty.
 */
using Dorrivan.Libs.App.Azure.Contracts;
using Dorrivan.Libs.App.Extensions;
using System.Threading.Tasks;
using DeviceError = Dorrivan.Libs.App.Core.DeviceError;

namespace Dorrivan.DeviceAppEvo.Initializer
{
    class AzureInitializer : IInitializer
    {
        private readonly IAzureDataService<DeviceError> _deviceErrorDataService;

        public AzureInitializer(IAzureDataService<DeviceError> deviceErrorDataService)
        {
            _deviceErrorDataService = deviceErrorDataService;
        }

        public void Initialize()
        {
            // Running on the thread pool keeps the sync and load off the thread that calls
            // Initialize.
            Task.Run(async () =>
            {
                await InitializeAzure();
            });
        }

        private async Task InitializeAzure()

        {
            
            await _deviceErrorDataService.Sync()
                .HandleTask(async () =>
                    {
                        await _deviceErrorDataService.GetData();
                    },
                    () => { },
                    (e) => { });
        }
    }
}
