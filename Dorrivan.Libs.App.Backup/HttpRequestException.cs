/*
 * Exception that carries an HTTP status code, plus a helper that throws it for any unsuccessful
 * response. The message shows the code by name and number; NotFound, for example, gives "status
 * NotFound (404)".
 */
using System;
using System.Net;
using System.Net.Http;

namespace Dorrivan.Libs.App.Backup {
  public class HttpRequestException : Exception
  {
    private readonly HttpStatusCode _statusCode;

    public HttpRequestException(HttpStatusCode statusCode) : base($"The request failed with status {statusCode} ({(int)statusCode})")
    {
      _statusCode = statusCode;
    }

    public static void ThrowOnErrorCode(HttpResponseMessage response) {
      if (!response.IsSuccessStatusCode) {
        throw new HttpRequestException(response.StatusCode);
      }
    }
  }
}
