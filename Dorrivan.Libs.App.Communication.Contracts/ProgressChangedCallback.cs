/*
 * Reports download progress as bytes received, total bytes and a progress value.
 */
namespace Dorrivan.Libs.App.Communication.Contracts
{
    public delegate void ProgressChangedCallback(long bytesReceived, long totalBytesToReceive, double progress);
}
