/*
 * Paired events: one asks to keep the app awake, the other releases it.
 */
using System;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IKeepAwakeViewmodel
    {
        event Action RequestKeepAppAwake;
        event Action ReleaseKeepAppAwake;
    }
}
