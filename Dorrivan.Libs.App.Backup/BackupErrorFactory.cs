/*
 * Maps a failure to a BackupError. Connection problems get their own value, and every other
 * exception becomes NotAuthentificated.
 */
using System;
using System.Net;
using Dorrivan.Libs.App.Backup.Contracts;

namespace Dorrivan.Libs.App.Backup {
    internal class BackupErrorFactory : IBackupErrorFactory {
        public BackupError CreateFromException(Exception e) {
            // The qualified name picks the framework HttpRequestException, not this namespace's
            // class of the same name, which falls to the last branch.
            if (e is WebException || e is System.Net.Http.HttpRequestException) {
                return BackupError.ConnectionFailed;
            }

            return BackupError.NotAuthentificated;
        }
    }
}
