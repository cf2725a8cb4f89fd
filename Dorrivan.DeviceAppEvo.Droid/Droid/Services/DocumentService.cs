/*
 * Opens or shares Document objects with other apps through Android intents. Stream-backed
 * documents are first written to the app's private external files folder and exposed as
 * FileProvider content URIs, and receiving apps get read access through the grant flag. Open
 * starts a view intent directly. Both Share overloads wrap a send intent in a chooser and start it
 * for a result, registering the completion handler with MainActivity under an id packed into the
 * request code.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Dorrivan.DeviceAppEvo.Droid.Resources;
using Dorrivan.Libs.App.SystemServices.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Uri = Android.Net.Uri;

namespace Dorrivan.DeviceAppEvo.Droid.Services
{
    internal class DocumentService : IDocumentService
    {
        /// <summary>
        /// Needs document.Stream, because the data is always written to storage before viewing.
        /// </summary>
        public void Open(Document document)
            => StartActivity(CreateActionViewIntent(WriteDataToExternalStorage(document), document.MimeType));

        public void Share(Document document, string subject, Action completionHandler)
        {
            // Without a stream, the document's Text is shared as plain text and nothing is written
            // to disk.
            var intent = (document.Stream != null)
                ? CreateActionSendIntent(WriteDataToExternalStorage(document), subject)
                : CreateActionSendTextIntent(document.Text, subject);

            StartActivity(intent, completionHandler);
        }

        public void Share(IEnumerable<Document> shareFileObjects, string subject, Action completionHandler)
        {
            // Select is lazy, so the files are written when CreateActionSendIntent copies the URIs
            // into its list, before the chooser starts.
            var uris = shareFileObjects.Select(WriteDataToExternalStorage);

            StartActivity(CreateActionSendIntent(uris, subject), completionHandler);
        }

        /// <summary>
        /// The file takes document.FileName inside the external files folder, so two documents with
        /// the same name overwrite each other.
        /// </summary>
        private static Uri WriteDataToExternalStorage(Document document)
        {
            var extPath = Application.Context.GetExternalFilesDir(null).AbsolutePath;
            var filePath = Path.Combine(extPath, document.FileName);

            using (var file = File.OpenWrite(filePath))
            {
                // OpenWrite does not truncate, so without this, older and longer content would
                // leave trailing bytes after the new data.
                file.SetLength(0);
                document.Stream.CopyTo(file);
            }

            new Java.IO.File(filePath).SetReadable(true);

            // The authority must match the FileProvider declared for the app, or GetUriForFile
            // fails.
            return FileProvider.GetUriForFile(MainActivity.Instance, $"de.dorrivan.deviceapp.fileprovider", new Java.IO.File(filePath));
        }

        private static Intent CreateActionSendTextIntent(string text, string subject)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, text);
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.SetFlags(ActivityFlags.NewDocument | ActivityFlags.NewTask);
            return intent;
        }

        private static Intent CreateActionViewIntent(Uri uri, string mimeType)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, mimeType);
            // GrantReadUriPermission lets the viewing app read the content URI.
            intent.SetFlags(ActivityFlags.NewDocument | ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            return intent;
        }

        private static Intent CreateActionSendIntent(Uri uri, string subject)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraStream, uri);

            return SetCommonSendIntentProperties(intent, subject);
        }

        private static Intent CreateActionSendIntent(IEnumerable<Uri> uris, string subject)
        {
            var intent = new Intent(Intent.ActionSendMultiple);
            var parcelable = new List<IParcelable>(uris);

            intent.PutParcelableArrayListExtra(Intent.ExtraStream, parcelable);

            return SetCommonSendIntentProperties(intent, subject);
        }

        private static Intent SetCommonSendIntentProperties(Intent intent, string subject)
        {
            intent.PutExtra(Intent.ExtraSubject, subject);
            // The wildcard type leaves any receiving app free to accept the shared files.
            intent.SetType("*/*");
            intent.SetFlags(ActivityFlags.NewDocument | ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);

            return intent;
        }

        private static void StartActivity(Intent intent, Action completionHandler)
        {
            var callbackId = MainActivity.Instance.RegisterCallback(completionHandler);
            
            // The request code keeps the share identifier in the low eight bits and the callback
            // id from bit 8 upward; callback id 3 adds 768. The two parts stay apart only while
            // the identifier is below 256.
            MainActivity.Instance.StartActivityForResult(Intent.CreateChooser(intent, "Select App"), AndroidConstants.ActionShareIdentifier | (callbackId << 8));
        }

        /// <summary>
        /// Used by Open, which registers no completion callback.
        /// </summary>
        private static void StartActivity(Intent intent) => MainActivity.Instance.StartActivity(intent);
    }
}
