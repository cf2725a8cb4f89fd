/*
 * Builds backup file names from the fixed stem "backup" and the current timestamp, optionally
 * followed by an extension.
 */
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.SystemServices.Contracts;
using System;

namespace Dorrivan.Libs.App.Backup {
  internal class BackupFileNameProvider : IBackupFileNameProvider {
    private readonly ITimestampProvider _timestampProvider;

    public BackupFileNameProvider(ITimestampProvider timestampProvider) {
      _timestampProvider = timestampProvider;
    }

    public string CreateBackupFileName(string extension = null) {
      const string baseName = "backup";
      string timestamp = CreateTimestampString();

      if (extension == null) {
        return $"{baseName}_{timestamp}";
      }

      // Leading dots and spaces and trailing whitespace are stripped. So " .zip" and "zip" both
      // give backup_yyyyMMdd_HHmmss.zip, while a null extension leaves no dot at all.
      extension = extension.TrimStart('.', ' ').TrimEnd();
      return $"{baseName}_{timestamp}.{extension}";
    }

    private string CreateTimestampString() =>
      $"{_timestampProvider.GetTimestamp():yyyyMMdd_HHmmss}";
  }
}
