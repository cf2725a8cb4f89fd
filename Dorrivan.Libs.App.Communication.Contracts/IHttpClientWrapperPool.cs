/*
 * Hands out IHttpClientWrapper instances for callers to send requests through.
 */
using System.Net.Http;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    public interface IHttpClientWrapperPool
    {
        IHttpClientWrapper GetInstance();
    }
}
