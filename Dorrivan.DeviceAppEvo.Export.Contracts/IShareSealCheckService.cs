/*
 * Shares several SealChecks asynchronously under one subject; the onCompleted callback is optional
 * and defaults to null.
 */
using System;
using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.Export.Contracts
{
    public interface IShareSealCheckService
    {
        Task ShareSealCheck(IEnumerable<SealCheck> sealChecks, string subject, Action onCompleted = null);
    }
}
