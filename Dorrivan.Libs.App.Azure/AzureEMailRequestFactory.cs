/*
 * Builds the HTTP request that sends an email through a remote function. The EMail is serialized
 * to JSON and posted to the address injected under the "AzureSendMailFunctionAddress" name.
 */
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Core;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using Unity;

namespace Dorrivan.Libs.App.Azure
{
    public class AzureEMailRequestFactory : IEMailRequestFactory
    {
        private readonly string _azureFunctionAddress;

        /// <summary>
        /// The string is resolved from the container by name, so it must be registered under that
        /// name before this factory is resolved.
        /// </summary>
        public AzureEMailRequestFactory([Dependency("AzureSendMailFunctionAddress")] string azureFunctionAddress)
        {
            _azureFunctionAddress = azureFunctionAddress;
        }

        public HttpRequestMessage Create(EMail eMail)
        {
            return new HttpRequestMessage(HttpMethod.Post, _azureFunctionAddress)
            {
                Content = new StringContent(JsonConvert.SerializeObject(eMail), Encoding.Default, "application/json"),
            };
        }
    }
}
