/*
 * ResetServiceContact requests the reset; OnServiceContactWasReset confirms that it has happened.
 */
using System;

namespace Dorrivan.DeviceAppEvo.Views
{
    public interface IResetServiceContactViewModel
    {
        event Action ResetServiceContact;
        void OnServiceContactWasReset();
    }
}
