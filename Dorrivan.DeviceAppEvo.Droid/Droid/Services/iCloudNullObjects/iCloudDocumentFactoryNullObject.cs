/*
 * Create ignores the given URI and always returns null, so callers get no document object.
 */
using System;
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.DeviceAppEvo.Droid.Services.iCloudNullObjects
{
    internal class iCloudDocumentFactoryNullObject : IiCloudDocumentFactory
    {
        public IiCloudDocument Create(Uri fileUri)
        {
            return null;
        }
    }
}
