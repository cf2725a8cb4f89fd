/*
 * Produces Settings with the service contact removed, leaving all other values to CopyTo.
 */
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Settings.Contracts;
using Dorrivan.Libs.App.Extensions;
using System;
using System.Collections.Generic;

namespace Dorrivan.DeviceAppEvo.Settings
{
    internal class SettingsOperations : ISettingsOperations
    {
        #region Constructors

        public SettingsOperations()
        {
        }

        #endregion Constructors

        #region Methods

        public Core.Settings ResetServiceContact(Core.Settings settings)
        {
            // ServiceContact is cleared on the object CopyTo returns, and that object is what the
            // caller receives.
            var result = settings.CopyTo<Core.Settings>();
            result.ServiceContact = null;
            return result;
        }

        #endregion Methods
    }
}
