/*
 * Reports download progress as a fraction of file size, and runs a download on Wi-Fi or, off
 * Wi-Fi, only after an optional approval callback agrees.
 */
using Dorrivan.DeviceAppEvo.DownloadOperations.Contracts;
using Dorrivan.Libs.App.Core;
using System;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.DownloadOperations
{
  /// <summary>
  /// Represents a class for download operations.
  /// </summary>
  public class DownloadOperations : IDownloadOperations
  {
    /// <inheritdoc/>
    public double CalculateDownloadPercentage(DownloadableObject downloadableObject, long bytesDownloaded)
    {
      // Returns a fraction, not a percent: 512 of 2048 bytes gives 0.25.
      return (double)bytesDownloaded / downloadableObject.FileSize;
    }

    /// <inheritdoc/>
    public async Task ShallDownload(bool isWifiConnected, Func<Task<bool>> requestDownloadOnMobileNetwork, Func<Task> onDownload)
    {
      // The approval callback is asked only when Wi-Fi is off; a null callback or a false answer
      // skips the download.
      if (!isWifiConnected &&
          (requestDownloadOnMobileNetwork is null ||
            !await requestDownloadOnMobileNetwork.Invoke()))
      {
        return;
      }

      await onDownload.Invoke();
    }
  }
}
