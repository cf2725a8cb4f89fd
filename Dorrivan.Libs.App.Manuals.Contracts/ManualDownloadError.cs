/*
 * Failure categories for downloading a manual or the manuals list file.
 */
namespace Dorrivan.Libs.App.Manuals.Contracts
{
	public enum ManualDownloadError
	{
		/// <summary>
		/// Value zero, so an unassigned field of this type reads as Unknown.
		/// </summary>
		Unknown,
		OperationCanceled,
		DownloadFailed,
		DownloadOfListFileFailed
	}
}
