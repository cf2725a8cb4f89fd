// Stand-in for modernhttpclient: the phone's native HTTP stack, on which a connection that cannot be made fails with a WebException.
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    /// <summary>
    /// Sends requests through HttpClientHandler and rethrows connection and name-resolution
    /// failures as WebException with ConnectFailure or NameResolutionFailure; other errors pass
    /// unchanged.
    /// </summary>
    public class NativeMessageHandler : HttpClientHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                return await base.SendAsync(request, cancellationToken);
            }
            catch (HttpRequestException exception) when (exception.HttpRequestError == HttpRequestError.ConnectionError ||
                                                          exception.HttpRequestError == HttpRequestError.NameResolutionError)
            {
                var status = exception.HttpRequestError == HttpRequestError.NameResolutionError
                    ? WebExceptionStatus.NameResolutionFailure
                    : WebExceptionStatus.ConnectFailure;
                throw new WebException(exception.Message, exception, status, null);
            }
        }
    }
}
