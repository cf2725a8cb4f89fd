using Dorrivan.Libs.App.Core;
using System;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.DownloadOperations.Contracts
{
  /// <summary>
  /// Represents the operations around a download.
  /// </summary>
  public interface IDownloadOperations
  {
    /// <summary>
    /// Gets the downloaded part of the object as a fraction between 0 and 1.
    /// </summary>
    double CalculateDownloadPercentage(DownloadableObject downloadableObject, long bytesDownloaded);

    /// <summary>
    /// Runs the download on Wi-Fi, or on the mobile network once the user agrees.
    /// </summary>
    Task ShallDownload(bool isWifiConnected, Func<Task<bool>> requestDownloadOnMobileNetwork, Func<Task> onDownload);
  }
}
