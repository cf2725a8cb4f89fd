/*
 * Reports that there is no default container URI: HasDefaultContainerUri returns false, and
 * GetUriForFile never calls onGotUri but calls onHasNoDefaultContainerUri instead.
 */
using System;
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.DeviceAppEvo.Droid.Services.iCloudNullObjects
{
    internal class UbiquityContainerProviderNullObject : IUbiquityContainerProvider
    {
        public bool HasDefaultContainerUri()
        {
            return false;
        }

        public void GetUriForFile(string fileName, Action<Uri> onGotUri, Action onHasNoDefaultContainerUri)
        {
            onHasNoDefaultContainerUri();
        }
    }
}
