/*
 * Declares sign-in handling for a backup service, plus the result type returned by an
 * authentication request.
 */
using System;
using System.Threading.Tasks;

namespace Dorrivan.Libs.App.Backup.Contracts
{
    public interface IAuthentication
    {
        /// <summary>
        /// AuthenticationChanged lets consumers react when the signed-in state changes.
        /// </summary>
        event EventHandler AuthenticationChanged;

        Task<RequestAuthenticationResult> RequestAuthenticationAsync();

        Task<bool> IsAuthenticatedAsync();

        Task<string> GetTokenAsync();

        /// <summary>
        /// Takes the Uri produced by a web sign-in flow.
        /// </summary>
        void ProcessWebAuthenticationResult(Uri uri);

        void LogOut();
    }

    /// <summary>
    /// Only IsSuccessful is exposed to callers.
    /// </summary>
    public class RequestAuthenticationResult
    {
        private readonly string _token;

        public RequestAuthenticationResult(bool isSuccessful, string token)
        {
            IsSuccessful = isSuccessful;
            _token = token;
        }

        public bool IsSuccessful { get; }
    }
}
