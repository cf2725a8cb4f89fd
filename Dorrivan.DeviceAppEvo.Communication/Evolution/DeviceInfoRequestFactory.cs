/*
 * Creates device info requests that target the data.xml path on a given host and hands each one
 * the HTTP client wrapper cached for that host. The first request for a host takes a wrapper from
 * the pool, and later requests reuse it.
 */
using Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using System.Collections.Generic;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution
{
    public class DeviceInfoRequestFactory : IDeviceInfoRequestFactory
    {
        private readonly IStringLocalizer _localizer;
        private readonly IHttpClientWrapperPool _httpClientWrapperPool;
        private readonly object _lockObject = new object();
        private readonly Dictionary<string, IHttpClientWrapper> _cachedClientsForHosts = new Dictionary<string, IHttpClientWrapper>();

        public DeviceInfoRequestFactory(IStringLocalizer localizer, IHttpClientWrapperPool httpClientWrapperPool)
        {
            _localizer = localizer;
            _httpClientWrapperPool = httpClientWrapperPool;
        }

        public IDeviceInfoRequest CreateRequest(string host)
        {
            var httpClient = GetHttpClientForHostname(host);
            return new DeviceInfoRequest($"http://{host}/data.xml", httpClient, new DeviceInfoParserFactory(), _localizer);
        }

        private IHttpClientWrapper GetHttpClientForHostname(string host)
        {
            // The lock keeps the check-then-add atomic when requests are created from several
            // threads. Keys are compared as exact, case-sensitive strings, so "Host" and "host"
            // get separate clients.
            lock (_lockObject)
            {
                if (!_cachedClientsForHosts.ContainsKey(host))
                {
                    _cachedClientsForHosts.Add(host, _httpClientWrapperPool.GetInstance());
                }

                return _cachedClientsForHosts[host];
            }
        }
    }
}
