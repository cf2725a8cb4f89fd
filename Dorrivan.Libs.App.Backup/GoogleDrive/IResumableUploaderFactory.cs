/*
 * Supplies IResumableUploader instances through a parameterless Create.
 */
namespace Dorrivan.Libs.App.Backup.GoogleDrive
{
    public interface IResumableUploaderFactory
    {
        IResumableUploader Create();
    }
}
