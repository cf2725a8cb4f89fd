/*
 * Flips the demo flag and passes back the new value, then calls reset only when it turns off a
 * mode that was on at start.
 */
using System;

namespace Dorrivan.DeviceAppEvo.AppSupport;

internal static class DemoModeSwitcher
{
    public static void SwitchDemoMode(bool isEnabled, bool wasEnabledAtStart, Action<bool> onSwitchedDemoMode, Action onReset)
    {
        var newValue = !isEnabled;
        onSwitchedDemoMode(newValue);

        if (!newValue && wasEnabledAtStart)
        {
            onReset();
        }
    }
}
