// Stand-in for Xamarin.Auth (Xamarin.Auth.Presenters): the login "browser" requests the authorize URL over HTTP and hands its redirect to the authenticator.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        /// <summary>Returns at once; the authenticator raises Completed when the redirect has been handled or the request failed.</summary>
        public void Login(OAuth2Authenticator authenticator)
        {
            Task.Run(async () =>
            {
                try
                {
                    var url = authenticator.GetInitialUrl();
                    using (var response = await Client.GetAsync(url))
                    {
                        var location = response.Headers.Location
                            ?? throw new AuthException($"The authorize endpoint answered {(int)response.StatusCode} without a redirect.");
                        authenticator.OnPageLoading(location.IsAbsoluteUri ? location : new Uri(url, location));
                    }
                }
                catch (Exception)
                {
                    authenticator.OnError();
                }
            });
        }
    }
}
