/*
 * Exception whose message always says the user is not authenticated, whatever created it.
 */
using System;

namespace Dorrivan.Libs.App.Backup {
    public class AuthenticationException : Exception {
        public override string Message => "The user is not authenticated.";
    }
}
