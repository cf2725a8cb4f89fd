using System;

namespace Dorrivan.DeviceAppEvo.AppSupport.Contracts;

/// <summary>
/// Demo mode: fake devices instead of the network, switched on or off for the next start.
/// </summary>
public interface IDemoMode
{
    /// <summary>
    /// Whether demo mode was on when the app started, and so is in effect now.
    /// </summary>
    bool WasEnabledAtStart { get; }

    /// <summary>
    /// Flips the stored flag; onReset runs when demo mode is switched off after a demo start.
    /// </summary>
    void SwitchDemoMode(Action onReset);
}
