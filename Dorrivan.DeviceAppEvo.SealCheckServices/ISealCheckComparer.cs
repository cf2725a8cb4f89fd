using System.Collections.Generic;
using Dorrivan.DeviceAppEvo.Core;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    /// <summary>
    /// Orders seal checks for one sort column; decorators chain on it.
    /// </summary>
    internal interface ISealCheckComparer : IComparer<SealCheck>
    {
    }
}
