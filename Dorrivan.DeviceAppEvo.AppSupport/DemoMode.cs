/*
 * Toggles a saved demo-mode flag in the application's property store and then saves the store. It
 * keeps the value read when the service was created, so a reset runs only when a mode that was on
 * at startup is turned off.
 */
using System;
using Dorrivan.DeviceAppEvo.AppSupport.Contracts;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.MVVM;

namespace Dorrivan.DeviceAppEvo.AppSupport;

internal class DemoMode : IDemoMode
{
    private readonly IApplication _application;

    public DemoMode(IApplication application)
    {
        _application = application;
        // A missing entry, or one that is not a bool, reads as false.
        WasEnabledAtStart = _application.Properties.GetValue<bool>(Constants.EnableDemoModePropertyName);
    }

    public bool WasEnabledAtStart { get; }

    public async void SwitchDemoMode(Action onReset)
    {
        var isEnabled = _application.Properties.GetValue<bool>(Constants.EnableDemoModePropertyName);

        DemoModeSwitcher.SwitchDemoMode(
            isEnabled,
            WasEnabledAtStart,
            updatedIsEnabled => _application.Properties.SetValue(Constants.EnableDemoModePropertyName, updatedIsEnabled),
            onReset
        );

        await _application.SavePropertiesAsync();
    }
}
