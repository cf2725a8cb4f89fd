/*
 * Wraps the Drive v3 file calls: finding and creating folders by name, listing a folder's children
 * across every result page, downloading a file's bytes, and handing uploads to a resumable
 * uploader. Every plain request goes through SendAsync, which attaches a freshly fetched bearer
 * token and throws on a failed status. JSON replies are read by ReadAsync, which the uploader also
 * uses. The static HttpClient is shared with the uploaders that ResumableUploaderFactory creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Backup.Contracts;
using Dorrivan.Libs.App.Configuration.Contracts;
using Newtonsoft.Json;
using Unity;

namespace Dorrivan.Libs.App.Backup.GoogleDrive {
    /// <summary>
    /// Drive v3 over HTTP with the signed-in user's bearer token; a missing token throws
    /// AuthenticationException, a failed status HttpRequestException and an unreadable reply
    /// HttpResponseException.
    /// </summary>
    internal class GoogleDriveApi : IGoogleDriveApi {
        /// <summary>
        /// A single client serves the whole process. Each request sets its own Authorization
        /// header, so sharing the client never carries one request's token over to another.
        /// </summary>
        internal static readonly HttpClient HttpClient = new HttpClient();

        private readonly IAuthentication _authentication;
        private readonly IResumableUploaderFactory _resumableUploaderFactory;
        private readonly JsonSerializer _jsonSerializer;
        private readonly Uri _filesUri;

        public GoogleDriveApi(IAuthentication authentication, IResumableUploaderFactory resumableUploaderFactory, JsonSerializer jsonSerializer,
            [Dependency("PlatformConfigurationDictionary")] IConfigDictionary<string> platformConfiguration) {
            _authentication = authentication;
            _resumableUploaderFactory = resumableUploaderFactory;
            _jsonSerializer = jsonSerializer;
            _filesUri = new Uri(new Uri(platformConfiguration[GoogleDriveConstants.ApiUrlKey]), GoogleDriveConstants.FilesPath);
        }

        /// <summary>
        /// Makes one list call and returns true if any non-trashed folder with that name exists.
        /// </summary>
        public async Task<bool> FolderExists(string folderName, CancellationToken cancellationToken) {
            return (await FindFolders(folderName, cancellationToken)).Items.Any();
        }

        public async Task<GoogleDriveItem> GetFolder(string folderName, CancellationToken cancellationToken) {
            // When several folders share the name, the first one in the reply is used; when there
            // is none, HttpResponseException is thrown.
            return (await FindFolders(folderName, cancellationToken)).Items.FirstOrDefault()
                   ?? throw new HttpResponseException($"The folder '{folderName}' does not exist.");
        }

        public async Task<GoogleDriveItem> CreateFolder(string folderName, CancellationToken cancellationToken) {
            // The request posts only metadata and no file body. The folder metadata built by
            // GoogleDriveItem.Folder is what makes the new item a folder.
            var request = new HttpRequestMessage(HttpMethod.Post, _filesUri) { Content = ToJsonContent(GoogleDriveItem.Folder(folderName)) };
            return await ReadAsync<GoogleDriveItem>(await SendAsync(request, cancellationToken), _jsonSerializer);
        }

        /// <summary>
        /// Follows nextPageToken, so the list holds the items of every page.
        /// </summary>
        public async Task<GoogleDriveItemList> ListFilesInFolder(string folderName, CancellationToken cancellationToken) {
            // Throws HttpResponseException before any listing if the folder does not exist.
            var folder = await GetFolder(folderName, cancellationToken);
            var result = new GoogleDriveItemList { Items = new List<GoogleDriveItem>() };
            string pageToken = null;
            do {
                // The query returns only direct, non-trashed children. nextPageToken has to be
                // among the requested fields, or it would never be returned and the loop would
                // stop after the first page.
                var page = await ListAsync($"'{folder.Id}' in parents and trashed=false",
                    "nextPageToken,files(id,name,mimeType,parents,createdTime,properties)", pageToken, cancellationToken);
                result.Items.AddRange(page.Items);
                // The loop ends on the first reply that carries no token.
                pageToken = page.NextPageToken;
            } while (pageToken != null);

            return result;
        }

        public async Task<Stream> DownloadFileAsync(string id, CancellationToken cancellationToken) {
            // alt=media makes Drive return the file's contents instead of its metadata. The id is
            // escaped before it goes into the path.
            var request = new HttpRequestMessage(HttpMethod.Get, $"{_filesUri}/{Uri.EscapeDataString(id)}?alt=media");
            var response = await SendAsync(request, cancellationToken);
            // The whole body is buffered in memory, and the returned stream starts at position 0.
            return new MemoryStream(await response.Content.ReadAsByteArrayAsync());
        }

        public async Task<GoogleDriveItem> UploadFileToFolder(GoogleDriveItem metadata, Stream fileContents, CancellationToken cancellationToken,
            BackupProgressCallback backupProgressCallback = null) {
            var resumableUploader = _resumableUploaderFactory.Create();
            // The token is fetched once for the whole upload and must be set before UploadAsync,
            // because every chunk request reads it.
            resumableUploader.Token = await GetTokenAsync();
            return await resumableUploader.UploadAsync(metadata, fileContents, cancellationToken, backupProgressCallback);
        }

        private Task<GoogleDriveItemList> FindFolders(string folderName, CancellationToken cancellationToken) {
            // The folder name goes into the query inside single quotes as written, and only id,
            // name and mimeType are requested.
            return ListAsync($"name='{folderName}' and mimeType='{GoogleDriveConstants.FolderMimeType}' and trashed=false",
                "files(id,name,mimeType)", null, cancellationToken);
        }

        private async Task<GoogleDriveItemList> ListAsync(string query, string fields, string pageToken, CancellationToken cancellationToken) {
            // The page token is appended only from the second page on, because the first call
            // passes null.
            var uri = $"{_filesUri}?q={Uri.EscapeDataString(query)}&fields={Uri.EscapeDataString(fields)}" +
                      (pageToken == null ? string.Empty : $"&pageToken={Uri.EscapeDataString(pageToken)}");
            var list = await ReadAsync<GoogleDriveItemList>(await SendAsync(new HttpRequestMessage(HttpMethod.Get, uri), cancellationToken), _jsonSerializer);
            // A reply without a files array counts as an error, so callers can rely on Items never
            // being null.
            return list.Items != null ? list : throw new HttpResponseException("The file list holds no files.");
        }

        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) {
            // A token is fetched again for every request instead of being cached here.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await GetTokenAsync());
            var response = await HttpClient.SendAsync(request, cancellationToken);
            // A failed status throws here, before any caller reads the body.
            HttpRequestException.ThrowOnErrorCode(response);
            return response;
        }

        private async Task<string> GetTokenAsync() {
            var token = await _authentication.GetTokenAsync();
            // A null or empty token throws before any request is sent.
            return string.IsNullOrEmpty(token) ? throw new AuthenticationException() : token;
        }

        internal static async Task<T> ReadAsync<T>(HttpResponseMessage response, JsonSerializer jsonSerializer) where T : class {
            try {
                // Disposing the reader also disposes the underlying stream readers.
                using (var reader = new JsonTextReader(new StreamReader(await response.Content.ReadAsStreamAsync()))) {
                    // A body that deserializes to null, such as the JSON literal null, is treated
                    // as an unreadable reply.
                    return jsonSerializer.Deserialize<T>(reader) ?? throw new HttpResponseException("The reply is empty.");
                }
            } catch (JsonException e) {
                // Only JSON parse errors are rewrapped, so callers handle one exception type for a
                // reply that cannot be read.
                throw new HttpResponseException(e.Message);
            }
        }

        /// <summary>
        /// Unset members are left out, so Drive assigns the id and the creation time.
        /// </summary>
        internal static StringContent ToJsonContent(GoogleDriveItem item) {
            var json = JsonConvert.SerializeObject(item, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return new StringContent(json, Encoding.UTF8, "application/json");
        }
    }
}
