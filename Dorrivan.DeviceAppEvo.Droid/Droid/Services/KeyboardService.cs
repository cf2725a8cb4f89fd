/*
 * Declares the contract's keyboard events and height; nothing here raises the events, and the
 * height is always 0.
 */
using Dorrivan.Libs.App.SystemServices.Contracts;
using System;

namespace Dorrivan.DeviceAppEvo.Droid.Services
{
    internal class KeyboardService : IKeyboardService
    {
        public event Action KeyboardShown;
        public event Action KeyboardHidden;

        public int KeyboardHeight { get; }
    }
}
