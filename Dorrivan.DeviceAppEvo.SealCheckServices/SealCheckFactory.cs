/*
 * Creates a new, unsaved seal check filled in with timestamps and a default device designation.
 * The designation is that of the highest-Id check, or an empty string when no checks exist.
 */
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class SealCheckFactory : ISealCheckFactory
    {
        private readonly IGetSealCheckService _getSealCheckService;
        private readonly ITimestampProvider _timestampProvider;

        public SealCheckFactory(
            IGetSealCheckService getSealCheckService,
            ITimestampProvider timestampProvider)
        {
            _getSealCheckService = getSealCheckService;
            _timestampProvider = timestampProvider;
        }

        public Core.SealCheck CreateSealCheck()
        {
            return new Core.SealCheck
            {
                DateCreated = _timestampProvider.GetTimestamp(),
                DateRecorded = _timestampProvider.GetTimestamp(),
                DeviceDesignation = _getSealCheckService.GetDefaultDeviceDesignation()
            };
        }
    }
}
