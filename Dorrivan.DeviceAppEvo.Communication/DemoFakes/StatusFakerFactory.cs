/*
 * Builds a status faker for each device that draws new statuses from a stand-by factory and a
 * program-running factory. All fakers from one factory instance share its single Random.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.Communication.DemoFakes
{
    public class StatusFakerFactory : IStatusFakerFactory
    {
        private readonly Random _randomNumberGenerator = new Random();

        public IStatusFaker CreateStatusFaker(Device device)
        {
            var statusFactories = new IStatusFactory[]
            {
                new StandByStatusFactory(),
                new ProgramRunningStatusFactory(_randomNumberGenerator),
            };

            return new StatusFaker(statusFactories, _randomNumberGenerator, device);
        }
    }
}
