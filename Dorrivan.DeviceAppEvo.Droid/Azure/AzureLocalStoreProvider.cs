/*
 * Prepares the Azure Mobile Services offline store on a local SQLite file. It first copies a
 * bundled document into the app base folder, then opens the store on "azure_local.sqlite" there,
 * and finally registers the two entity types it holds.
 */
using System.IO;
using Dorrivan.Libs.App.FileIO.Contracts;
using Dorrivan.Libs.App.Logging.Contracts;
using Dorrivan.Libs.App.PlatformValues.Contracts;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Dorrivan.Libs.App.Core;
#pragma warning disable CS1587 // XML comment is not placed on a valid language element
#pragma warning disable CS1573 // Parameter has no matching param tag in the XML comment (but other parameters do)

namespace Azure
{
    internal static class AzureLocalStoreProvider
    {
        /// <summary>
        /// Needs an SQLite Version on each Device, bundled with the App.
        /// </summary>
        public static IMobileServiceLocalStore GetLocalStore(IPlatformValues platformValues, IDocumentProvider azureLocalStoreDocument)
        {
            // The copy runs before the store is created, so any file the document supplies is
            // already in the base folder when the store path is opened.
            azureLocalStoreDocument.CopyToFolder(platformValues.AppBaseFolder, false);

            var store = new MobileServiceSQLiteStore(Path.Combine(platformValues.AppBaseFolder, "azure_local.sqlite"));

            // Tables have to be defined before the store is initialized, and each DefineTable call
            // builds its table layout from the properties of the given type.
            store.DefineTable<DeviceError>();
            store.DefineTable<LogEntry>();

            return store;
        }
    }
}
