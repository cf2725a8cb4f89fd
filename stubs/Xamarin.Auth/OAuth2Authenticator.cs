// Stand-in for Xamarin.Auth: OAuth2 authorization-code grant against the configured authorize and token endpoints.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace Xamarin.Auth
{
    public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

    public class OAuth2Authenticator
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _scope;
        private readonly Uri _authorizeUrl;
        private readonly Uri _redirectUrl;
        private readonly Uri _accessTokenUrl;
        private readonly GetUsernameAsyncFunc _getUsernameAsync;
        private readonly string _state = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        /// <summary>
        /// isUsingNativeUI is ignored here, whereas Xamarin.Auth uses it to choose between an
        /// embedded web view and the platform's native browser.
        /// </summary>
        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl,
            Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
        {
            _clientId = clientId;
            _clientSecret = clientSecret;
            _scope = scope;
            _authorizeUrl = authorizeUrl;
            _redirectUrl = redirectUrl;
            _accessTokenUrl = accessTokenUrl;
            _getUsernameAsync = getUsernameAsync;
        }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        /// <summary>The authorize URL the presenter opens: client_id, redirect_uri, response_type=code, scope and state.</summary>
        internal Uri GetInitialUrl() =>
            new Uri(_authorizeUrl + (string.IsNullOrEmpty(_authorizeUrl.Query) ? "?" : "&") + string.Join("&",
                new Dictionary<string, string>
                {
                    { "client_id", _clientId }, { "redirect_uri", _redirectUrl.AbsoluteUri }, { "response_type", "code" },
                    { "scope", _scope }, { "state", _state }
                }.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value ?? string.Empty))));

        /// <summary>
        /// Reads code and state from the redirect, trades the code for tokens and raises Completed; any other
        /// page, an error reply or a wrong state completes without an account.
        /// </summary>
        public async void OnPageLoading(Uri url)
        {
            try
            {
                // In Xamarin.Auth a page other than the redirect just goes on loading without a
                // result; here it ends the sign-in without an account.
                if (!url.AbsoluteUri.StartsWith(_redirectUrl.AbsoluteUri, StringComparison.OrdinalIgnoreCase))
                    throw new AuthException($"The sign-in did not come back to {_redirectUrl}.");
                var query = HttpUtility.ParseQueryString(url.Query);
                if (query["error"] != null) throw new AuthException(query["error"]);
                if (query["state"] != _state) throw new AuthException("The sign-in answered with another state.");
                var tokens = await RequestAccessTokenAsync(new Dictionary<string, string>
                {
                    { "grant_type", "authorization_code" }, { "code", query["code"] },
                    { "redirect_uri", _redirectUrl.AbsoluteUri }, { "client_id", _clientId }
                });
                var username = _getUsernameAsync == null ? null : await _getUsernameAsync(tokens);
                Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(new Account(username, tokens)));
            }
            catch (Exception)
            {
                OnError();
            }
        }

        /// <summary>Posts the form to the token URL; the JSON reply becomes the dictionary, a reply with "error" an AuthException.</summary>
        public async Task<IDictionary<string, string>> RequestAccessTokenAsync(IDictionary<string, string> queryValues)
        {
            var form = new Dictionary<string, string>(queryValues);
            if (_clientSecret != null && !form.ContainsKey("client_secret")) form.Add("client_secret", _clientSecret);
            using (var response = await Client.PostAsync(_accessTokenUrl, new FormUrlEncodedContent(form)))
            {
                var text = await response.Content.ReadAsStringAsync();
                Dictionary<string, string> values;
                try
                {
                    using (var json = JsonDocument.Parse(text))
                    {
                        values = json.RootElement.EnumerateObject().ToDictionary(p => p.Name,
                            p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
                    }
                }
                catch (Exception exception) when (exception is JsonException || exception is InvalidOperationException)
                {
                    throw new AuthException($"The token endpoint answered {(int)response.StatusCode} without a JSON object.");
                }

                if (values.TryGetValue("error", out var error))
                    throw new AuthException(values.TryGetValue("error_description", out var description) ? $"{error}: {description}" : error);
                return values;
            }
        }

        /// <summary>Ends the sign-in without an account, so that a waiting caller always hears of it.</summary>
        internal void OnError()
        {
            // Xamarin.Auth raises its Error event with a message when a sign-in fails; this stub
            // has no Error event, so every failure reaches callers only as Completed with
            // IsAuthenticated false.
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));
        }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated => Account != null;

        public Account Account { get; }
    }

    public class Account
    {
        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = new Dictionary<string, string>(properties);
        }

        public string Username { get; }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthException : Exception
    {
        public AuthException(string message) : base(message)
        {
        }
    }
}
