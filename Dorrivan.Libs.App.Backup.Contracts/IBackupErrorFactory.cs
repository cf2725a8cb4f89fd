/*
 * Maps a caught exception onto a BackupError value for reporting.
 */
using System;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IBackupErrorFactory
    {
        BackupError CreateFromException(Exception e);
    }
}
