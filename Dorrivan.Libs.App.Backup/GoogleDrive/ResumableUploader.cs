/*
 * Uploads one stream to Drive in two phases. StartSessionAsync posts the metadata together with
 * the declared length and gets the session address from the Location header. UploadAsync then PUTs
 * consecutive chunks to that address, each carrying a Content-Range. Token must be set before
 * UploadAsync, because CreateRequest copies it into every request. A single buffer is reused for
 * every chunk.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Backup.Contracts;
using Newtonsoft.Json;

namespace Dorrivan.Libs.App.Backup.GoogleDrive {
    /// <summary>
    /// A Drive resumable upload: the metadata opens a session, then the contents follow in chunks,
    /// each answered with 308 until the last one returns the created item.
    /// </summary>
    internal class ResumableUploader : IResumableUploader {
        /// <summary>
        /// Drive takes every chunk but the last in multiples of 256 KiB.
        /// </summary>
        private const int ChunkSize = 256 * 1024;

        private readonly HttpClient _httpClient;
        private readonly Uri _uploadUri;
        private readonly JsonSerializer _jsonSerializer;
        /// <summary>
        /// This field is write-only from outside and stays null until Token is set.
        /// </summary>
        private string _token;

        public ResumableUploader(HttpClient httpClient, Uri uploadUri, JsonSerializer jsonSerializer) {
            _httpClient = httpClient;
            _uploadUri = uploadUri;
            _jsonSerializer = jsonSerializer;
        }

        public string Token {
            set => _token = value;
        }

        /// <summary>
        /// Reports the share of the contents sent after every chunk, ending with 1.
        /// </summary>
        public async Task<GoogleDriveItem> UploadAsync(GoogleDriveItem itemToUpload, Stream contents, CancellationToken cancellationToken,
            BackupProgressCallback backupProgressCallback = null) {
            // Only the bytes from the current position count, so the stream must support Length
            // and Position. A 614400-byte stream is sent as chunks of 262144, 262144 and 90112
            // bytes.
            var length = contents.Length - contents.Position;
            var sessionUri = await StartSessionAsync(itemToUpload, length, cancellationToken);
            var buffer = new byte[ChunkSize];
            long sent = 0;
            while (true) {
                // With throwOnEndOfStream set to false, the read fills the whole buffer unless the
                // stream ends first, so every chunk except the last is exactly 256 KiB.
                var count = await contents.ReadAtLeastAsync(buffer, ChunkSize, false, cancellationToken);
                var request = CreateRequest(HttpMethod.Put, sessionUri);
                request.Content = new ByteArrayContent(buffer, 0, count);
                // The first chunk of 614400 bytes is sent as bytes 0-262143/614400, and the third
                // as 524288-614399/614400.
                request.Content.Headers.ContentRange = new ContentRangeHeaderValue(sent, sent + count - 1, length);
                var response = await _httpClient.SendAsync(request, cancellationToken);
                // Any status other than 308 ends the upload: a failure throws, and a success is
                // read as the created item.
                if ((int)response.StatusCode != 308) {
                    HttpRequestException.ThrowOnErrorCode(response);
                    backupProgressCallback?.Invoke(1);
                    return await GoogleDriveApi.ReadAsync<GoogleDriveItem>(response, _jsonSerializer);
                }

                sent += count;
                // After the first chunk of 614400 bytes this reports 262144/614400, about 0.43.
                backupProgressCallback?.Invoke((double)sent / length);
            }
        }

        private async Task<Uri> StartSessionAsync(GoogleDriveItem itemToUpload, long length, CancellationToken cancellationToken) {
            var request = CreateRequest(HttpMethod.Post, _uploadUri);
            // These headers announce the type and total size of the contents before any of the
            // contents are sent.
            request.Headers.Add("X-Upload-Content-Type", itemToUpload.MimeType);
            request.Headers.Add("X-Upload-Content-Length", length.ToString());
            request.Content = GoogleDriveApi.ToJsonContent(itemToUpload);
            var response = await _httpClient.SendAsync(request, cancellationToken);
            HttpRequestException.ThrowOnErrorCode(response);
            var location = response.Headers.Location ?? throw new HttpResponseException("The upload session has no address.");
            // A relative Location is resolved against the upload address, while an absolute one
            // stays unchanged.
            return new Uri(_uploadUri, location);
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, Uri uri) {
            return new HttpRequestMessage(method, uri) { Headers = { Authorization = new AuthenticationHeaderValue("Bearer", _token) } };
        }
    }
}
