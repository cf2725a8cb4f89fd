/*
 * Fetches a device's information document by HTTP GET, buffers the body in memory and parses it
 * into a Core.Device, turning every failure into a DeviceInfoRequestException. Both
 * SendRequestAsync overloads take the same path: SendGetRequest under a 20-second Polly timeout,
 * then CheckResponse on the status code, then CopyResponseStream, then a parser from the factory.
 * The overloads differ only in whether a cancellation token reaches the HTTP client.
 */
using Dorrivan.DeviceAppEvo.Communication.Contracts;
using Dorrivan.DeviceAppEvo.Communication.Evolution.Parsing;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Communication;
using Dorrivan.Libs.App.Communication.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Polly;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Dorrivan.DeviceAppEvo.Communication.Evolution
{
    internal class DeviceInfoRequest : IDeviceInfoRequest
    {
        private readonly string _uri;
        private readonly IDeviceInfoParserFactory _deviceInfoParserFactory;
        private readonly IStringLocalizer _stringLocalizer;
        private readonly IHttpClientWrapper _httpClient;

        public DeviceInfoRequest(string uri, IHttpClientWrapper httpClient, IDeviceInfoParserFactory deviceInfoParserFactory, IStringLocalizer stringLocalizer)
        {
            _uri = uri;
            _httpClient = httpClient;
            _deviceInfoParserFactory = deviceInfoParserFactory;
            _stringLocalizer = stringLocalizer;
        }

        /// <summary>
        /// Catch order matters. HTTP and parse failures get localized messages. Anything else is
        /// wrapped again with its type and message, including the DeviceInfoRequestException from
        /// CheckResponse, a timeout or a cancellation. So a 404 reply ends up as "An exception
        /// occurred (…DeviceInfoRequestException): " followed by the localized status text.
        /// </summary>
        public async Task<Core.Device> SendRequestAsync()
        {
            try
            {
                using (var stream = await GetResponseStream())
                {
                    return ParseFromStream(stream);
                }
            }
            catch (HttpRequestException ex)
            {
                var message = _stringLocalizer.GetString("DeviceInfoRequest_ExceptionGettingDeviceInformation");
                throw new DeviceInfoRequestException(message, ex);
            }
            catch (ParseException ex)
            {
                var message = _stringLocalizer.GetString("DeviceInfoRequest_ExceptionParsingDeviceInformation");
                throw new DeviceInfoRequestException(message, ex);
            }
            catch (Exception ex)
            {
                var message = $"An exception occurred ({ex.GetType()}): {ex.Message}";
                throw new DeviceInfoRequestException(message, ex);
            }
        }

        /// <summary>
        /// Works like the overload above, but the token travels through Polly to GetAsync, so a
        /// cancellation is wrapped by the general catch.
        /// </summary>
        public async Task<Core.Device> SendRequestAsync(CancellationToken cancellationToken)
        {
            try
            {
                using (var stream = await GetResponseStream(cancellationToken))
                {
                    return ParseFromStream(stream);
                }
            }
            catch (HttpRequestException ex)
            {
                var message = _stringLocalizer.GetString("DeviceInfoRequest_ExceptionGettingDeviceInformation");
                throw new DeviceInfoRequestException(message, ex);
            }
            catch (ParseException ex)
            {
                var message = _stringLocalizer.GetString("DeviceInfoRequest_ExceptionParsingDeviceInformation");
                throw new DeviceInfoRequestException(message, ex);
            }
            catch (Exception ex)
            {
                var message = $"An exception occurred ({ex.GetType()}): {ex.Message}";
                throw new DeviceInfoRequestException(message, ex);
            }
        }

        private Core.Device ParseFromStream(Stream stream)
        {
            var infoParser = _deviceInfoParserFactory.Create();
            return infoParser.ParseFromStream(stream);
        }

        private async Task<Stream> GetResponseStream()
        {
            // The response is disposed when this block ends, which is why the body is copied into
            // a MemoryStream that outlives it.
            using (var response = await SendGetRequest())
            {
                // The status is checked before the body is read, so an error reply never reaches
                // the parser.
                CheckResponse(response);
                return await CopyResponseStream(response);
            }
        }

        private async Task<Stream> GetResponseStream(CancellationToken cancellationToken)
        {
            using (var response = await SendGetRequest(cancellationToken))
            {
                CheckResponse(response);
                return await CopyResponseStream(response);
            }
        }

        private async Task<Stream> CopyResponseStream(HttpResponseMessage response)
        {
            var copyStream = new MemoryStream();
            await response.Content.CopyToAsync(copyStream);
            // After CopyToAsync the position is at the end, so without this rewind the parser
            // would read nothing.
            copyStream.Seek(0, SeekOrigin.Begin);

            return copyStream;
        }

        private void CheckResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // The localized template receives the StatusCode enum as argument 0, so a 404 is
                // formatted as NotFound.
                var errorReason = string.Format(_stringLocalizer.GetString("DeviceInfoRequest_HostErrorStatusCode"), response.StatusCode);
                throw new DeviceInfoRequestException(errorReason);
            }
        }

        private Task<HttpResponseMessage> SendGetRequest()
        {
            // Pessimistic strategy: after 20 seconds the policy stops waiting even if the client
            // ignores cancellation, and the original GET task keeps running. A new policy is built
            // for each call.
            var policy = Policy.TimeoutAsync(TimeSpan.FromSeconds(20), Polly.Timeout.TimeoutStrategy.Pessimistic, OnSendGetRequestTimeout);
            return policy.ExecuteAsync(() =>
            {
                Debug.WriteLine($"{nameof(DeviceInfoRequest)} calls {nameof(_httpClient.GetAsync)} ({_uri})...");
                return _httpClient.GetAsync(_uri);
            });
        }

        private Task<HttpResponseMessage> SendGetRequest(CancellationToken cancellationToken)
        {
            var policy = Policy.TimeoutAsync(TimeSpan.FromSeconds(20), Polly.Timeout.TimeoutStrategy.Pessimistic, OnSendGetRequestTimeout);
            // Polly passes ct, which combines the caller's token with the timeout, so either one
            // can cancel the GET.
            return policy.ExecuteAsync(ct =>
            {
                Debug.WriteLine($"{nameof(DeviceInfoRequest)} calls {nameof(_httpClient.GetAsync)} ({_uri})...");
                return _httpClient.GetAsync(_uri, ct);
            }, cancellationToken);
        }

        /// <summary>
        /// Because this throws synchronously instead of returning a task, its TimeoutException
        /// leaves ExecuteAsync and is wrapped by the general catch in SendRequestAsync.
        /// </summary>
        private Task OnSendGetRequestTimeout(Context context, TimeSpan timeSpan, Task task)
        {
            // The abandoned GET may still fault later; this continuation observes that fault and
            // logs it. The null-conditional covers a null task.
            task?.ContinueWith(LogResultExceptions);
            Debug.WriteLine($"Timeout triggered: {nameof(SendGetRequest)}");
            throw new TimeoutException($"Timeout in {nameof(SendGetRequest)} after {timeSpan.TotalMilliseconds} ms");
        }

        private void LogResultExceptions(Task resultTask)
        {
            if (resultTask.Exception == null)
            {
                return;
            }

            // The aggregate itself is logged first, then each inner exception on its own line.
            LogException(resultTask.Exception);
            LogInnerExceptions(resultTask.Exception);
        }

        private void LogInnerExceptions(AggregateException aggregateException)
        {
            if (aggregateException?.InnerExceptions == null)
            {
                return;
            }

            foreach (Exception ex in aggregateException.InnerExceptions)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// CallerMemberName fills in the direct caller, so lines name LogResultExceptions or
        /// LogInnerExceptions.
        /// </summary>
        private void LogException(Exception exception, [CallerMemberName]string callerMemberName = null)
        {
            Debug.WriteLine($"{nameof(DeviceInfoRequest)} {callerMemberName} exception: {exception.GetType()} - {exception.Message}");
        }
    }
}
