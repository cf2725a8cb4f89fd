/*
 * Builds an HTTP request message from an EMail for sending over HttpClient.
 */
using Dorrivan.Libs.App.Core;
using System.Net.Http;

namespace Dorrivan.Libs.App.Communication.Contracts
{
    public interface IEMailRequestFactory
    {
        HttpRequestMessage Create(EMail eMail);
    }
}
