/*
 * ShareSealChecks hands over the seal checks to share; OnShareSealChecksCompleted signals
 * completion.
 */
using System;
using System.Collections.Generic;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IShareSealChecksViewModel
    {
        event Action<IEnumerable<Dorrivan.DeviceAppEvo.Core.SealCheck>> ShareSealChecks;
        void OnShareSealChecksCompleted();
    }
}
