/*
 * Exception that carries only a caller-supplied message about an HTTP response.
 */
using System;

namespace Dorrivan.Libs.App.Backup {
    public class HttpResponseException : Exception {
        public HttpResponseException(string message) : base(message) {
        }
    }
}
