// Stand-in for the cloud services the app talks to, on one HTTP listener on 127.0.0.1: the Google sign-in (OAuth2
// authorize and token endpoints), the Google Drive v3 calls of the backup (folders, lists, downloads, resumable
// uploads), the Azure Mobile App table DeviceError, the Azure function that sends the contact mail, and the file
// server of the manuals and tutorials.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace CloudServer
{
    /// <summary>
    /// Serves the routes below BaseUrl. Read-only data (DeviceErrors.json, manuals/, tutorials/) comes from the data
    /// folder; the Drive files (drive/) and the sent mails (outbox.txt) are kept in the state folder.
    /// </summary>
    public class Server : IDisposable
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataFolder;
        private readonly string _stateFolder;
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
        private readonly Dictionary<string, DateTime> _accessTokens = new Dictionary<string, DateTime>();
        private readonly HashSet<string> _refreshTokens = new HashSet<string>();
        private readonly Dictionary<string, Upload> _uploads = new Dictionary<string, Upload>();

        /// <param name="port">0 takes a free port.</param>
        public Server(string dataFolder, string stateFolder, int port = 0)
        {
            _dataFolder = dataFolder;
            _stateFolder = stateFolder;
            Port = port != 0 ? port : FreePort();
            Directory.CreateDirectory(DriveFolder);
        }

        public int Port { get; }

        public string BaseUrl => $"http://127.0.0.1:{Port}/";

        /// <summary>Lifetime of the access tokens issued from now on.</summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);

        /// <summary>Most Drive items per list page; further items come with a nextPageToken.</summary>
        public int PageSize { get; set; } = 100;

        public string OutboxFile => Path.Combine(_stateFolder, "outbox.txt");

        /// <summary>How long each uploaded chunk takes to arrive, as over a slow line (none by default).</summary>
        public TimeSpan UploadDelay { get; set; }

        private string DriveFolder => Path.Combine(_stateFolder, "drive");

        public void Start()
        {
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(AcceptAsync);
        }

        public void Dispose() => _listener.Close();

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task AcceptAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var path = request.Url.AbsolutePath.TrimEnd('/');
                var query = request.QueryString;
                var method = request.HttpMethod;
                if (path == "/oauth2/auth" && method == "GET") Authorize(query, response);
                else if (path == "/oauth2/token" && method == "POST") Token(HttpUtility.ParseQueryString(ReadBody(request)), response);
                else if (path.StartsWith("/drive/") || path.StartsWith("/upload/drive/")) Drive(request, response, path, method);
                else if (path.StartsWith("/tables/") && method == "GET") Table(path.Substring("/tables/".Length), query, response);
                else if (path == "/api/SendMail" && method == "POST") SendMail(ReadBody(request), response);
                else if ((path.StartsWith("/manuals/") || path.StartsWith("/tutorials/")) && method == "GET") ServeFile(path, response);
                else Reply(response, 404, "text/plain", "No such route.");
            }
            catch (Exception exception)
            {
                Reply(response, 500, "text/plain", exception.Message);
            }
        }

        // Google sign-in: a plain stand-in that signs in whoever asks.

        private void Authorize(NameValueCollection query, HttpListenerResponse response)
        {
            // Any caller is signed in here: no client_id is checked and a code is issued at once,
            // unlike Google, which checks the client and asks the user for consent first.
            var redirectUri = query["redirect_uri"];
            if (string.IsNullOrEmpty(redirectUri) || query["response_type"] != "code")
            {
                Reply(response, 400, "text/plain", "redirect_uri and response_type=code are required.");
                return;
            }

            var code = NewId();
            lock (_lock) _codes[code] = redirectUri;
            response.RedirectLocation = redirectUri + (redirectUri.Contains('?') ? "&" : "?") +
                $"code={code}&state={Uri.EscapeDataString(query["state"] ?? string.Empty)}";
            Reply(response, 302, "text/plain", string.Empty);
        }

        private void Token(NameValueCollection form, HttpListenerResponse response)
        {
            var tokens = new JsonObject { ["token_type"] = "Bearer" };
            lock (_lock)
            {
                // The client_id and client_secret are not checked here, unlike Google's token
                // endpoint. A refresh grant returns only a new access token.
                if (form["grant_type"] == "authorization_code" && form["code"] != null &&
                    _codes.Remove(form["code"], out var redirectUri) && redirectUri == form["redirect_uri"])
                {
                    var refreshToken = NewId();
                    _refreshTokens.Add(refreshToken);
                    tokens["refresh_token"] = refreshToken;
                }
                else if (form["grant_type"] != "refresh_token" || form["refresh_token"] == null || !_refreshTokens.Contains(form["refresh_token"]))
                {
                    ReplyJson(response, 400, new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Unknown code or refresh token." });
                    return;
                }

                var accessToken = NewId();
                _accessTokens[accessToken] = DateTime.UtcNow + TokenLifetime;
                tokens["access_token"] = accessToken;
                tokens["expires_in"] = (int)TokenLifetime.TotalSeconds;
            }

            ReplyJson(response, 200, tokens);
        }

        // Google Drive v3: each item is <id>.json (metadata) and <id> (contents) in the drive folder.

        private void Drive(HttpListenerRequest request, HttpListenerResponse response, string path, string method)
        {
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            bool signedIn;
            lock (_lock)
            {
                // An unknown or expired access token gives 401 on every Drive route. No scopes are
                // checked, unlike Drive.
                signedIn = authorization.StartsWith("Bearer ") &&
                           _accessTokens.TryGetValue(authorization.Substring(7), out var expiry) && expiry > DateTime.UtcNow;
            }

            if (!signedIn)
            {
                ReplyJson(response, 401, new JsonObject { ["error"] = new JsonObject { ["code"] = 401, ["message"] = "Invalid Credentials" } });
                return;
            }

            var query = request.QueryString;
            if (path == "/drive/v3/files" && method == "GET") ListItems(query, response);
            else if (path == "/drive/v3/files" && method == "POST") ReplyJson(response, 200, Store(JsonNode.Parse(ReadBody(request)).AsObject(), new byte[0]));
            else if (path.StartsWith("/drive/v3/files/") && method == "GET" && query["alt"] == "media") Download(path.Substring("/drive/v3/files/".Length), response);
            else if (path == "/upload/drive/v3/files" && method == "POST" && query["uploadType"] == "resumable") StartUpload(request, response);
            else if (path == "/upload/drive/v3/files" && method == "PUT" && query["upload_id"] != null) ContinueUpload(request, response, query["upload_id"]);
            else Reply(response, 404, "text/plain", "No such Drive route.");
        }

        /// <summary>Understands the terms name='x', mimeType='x' and 'id' in parents, joined by "and".</summary>
        private void ListItems(NameValueCollection query, HttpListenerResponse response)
        {
            // Any other term in q, such as trashed, or a join with or or not, is ignored in this
            // stub, unlike Drive, which evaluates the whole query.
            var terms = query["q"] ?? string.Empty;
            var name = Regex.Match(terms, @"\bname\s*=\s*'([^']*)'");
            var mimeType = Regex.Match(terms, @"\bmimeType\s*=\s*'([^']*)'");
            var parent = Regex.Match(terms, @"'([^']*)'\s+in\s+parents");
            var items = Directory.GetFiles(DriveFolder, "*.json")
                .Select(file => JsonNode.Parse(File.ReadAllText(file)).AsObject())
                .Where(item => !name.Success || (string)item["name"] == name.Groups[1].Value)
                .Where(item => !mimeType.Success || (string)item["mimeType"] == mimeType.Groups[1].Value)
                .Where(item => !parent.Success || (item["parents"]?.AsArray().Any(p => (string)p == parent.Groups[1].Value) ?? false))
                .OrderBy(item => (string)item["createdTime"]).ThenBy(item => (string)item["id"])
                .ToList();
            // The pageToken is a plain item offset here. For example, PageSize 100 and 250 items
            // give the tokens "100" and "200"; Drive's tokens are opaque strings.
            var skip = int.TryParse(query["pageToken"], out var token) ? token : 0;
            // The fields and orderBy parameters are ignored. Every item comes with all its stored
            // metadata, ordered by creation time.
            var page = new JsonObject { ["files"] = new JsonArray(items.Skip(skip).Take(PageSize).ToArray<JsonNode>()) };
            if (skip + PageSize < items.Count) page["nextPageToken"] = (skip + PageSize).ToString();
            ReplyJson(response, 200, page);
        }

        private void Download(string id, HttpListenerResponse response)
        {
            var file = Path.Combine(DriveFolder, Path.GetFileName(id));
            if (File.Exists(file + ".json")) Reply(response, 200, "application/octet-stream", File.ReadAllBytes(file));
            else Reply(response, 404, "text/plain", "No such file.");
        }

        private void StartUpload(HttpListenerRequest request, HttpListenerResponse response)
        {
            var upload = new Upload
            {
                Metadata = JsonNode.Parse(ReadBody(request)).AsObject(),
                Length = long.Parse(request.Headers["X-Upload-Content-Length"] ?? "0")
            };
            var uploadId = NewId();
            lock (_lock) _uploads[uploadId] = upload;
            response.RedirectLocation = $"{BaseUrl}upload/drive/v3/files?uploadType=resumable&upload_id={uploadId}";
            Reply(response, 200, "text/plain", string.Empty);
        }

        /// <summary>Takes the chunk that starts where the received bytes end; 308 until every byte is there.</summary>
        private void ContinueUpload(HttpListenerRequest request, HttpListenerResponse response, string uploadId)
        {
            Upload upload;
            lock (_lock) _uploads.TryGetValue(uploadId, out upload);
            var range = Regex.Match(request.Headers["Content-Range"] ?? string.Empty, @"bytes (\d+)-\d+/\d+");
            if (upload == null || !range.Success)
            {
                Reply(response, upload == null ? 404 : 400, "text/plain", "No such upload or no Content-Range.");
                return;
            }

            System.Threading.Thread.Sleep(UploadDelay);
            if (long.Parse(range.Groups[1].Value) == upload.Contents.Length) request.InputStream.CopyTo(upload.Contents);
            if (upload.Contents.Length < upload.Length)
            {
                response.Headers["Range"] = $"bytes=0-{upload.Contents.Length - 1}";
                Reply(response, 308, "text/plain", string.Empty);
                return;
            }

            lock (_lock) _uploads.Remove(uploadId);
            ReplyJson(response, 200, Store(upload.Metadata, upload.Contents.ToArray()));
        }

        /// <summary>Gives the item its id and creation time, then keeps metadata and contents.</summary>
        private JsonObject Store(JsonObject metadata, byte[] contents)
        {
            var id = NewId();
            metadata["id"] = id;
            metadata["createdTime"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
            File.WriteAllBytes(Path.Combine(DriveFolder, id), contents);
            File.WriteAllText(Path.Combine(DriveFolder, id + ".json"), metadata.ToJsonString(Json));
            return metadata;
        }

        // Azure Mobile App: the rows of <Table>s.json, a page of $top rows after $skip.

        private void Table(string table, NameValueCollection query, HttpListenerResponse response)
        {
            var file = Path.Combine(_dataFolder, Path.GetFileName(table) + "s.json");
            if (!File.Exists(file))
            {
                Reply(response, 404, "text/plain", "No such table.");
                return;
            }

            var rows = JsonNode.Parse(File.ReadAllText(file)).AsArray().Select(row => row.DeepClone());
            // Only $skip and $top are read, with 50 rows when $top is missing. OData options such
            // as $filter and $orderby are ignored, unlike an Azure Mobile Apps table.
            var skip = int.TryParse(query["$skip"], out var s) ? s : 0;
            var top = int.TryParse(query["$top"], out var t) ? t : 50;
            ReplyJson(response, 200, new JsonArray(rows.Skip(skip).Take(top).ToArray()));
        }

        // Azure function "send mail": each mail becomes one JSON line of the outbox.

        private void SendMail(string body, HttpListenerResponse response)
        {
            var mail = JsonNode.Parse(body).AsObject();
            lock (_lock) File.AppendAllText(OutboxFile, mail.ToJsonString(Json) + Environment.NewLine);
            Reply(response, 200, "text/plain", string.Empty);
        }

        // Manuals and tutorials: the lists and files of data/manuals and data/tutorials.

        private void ServeFile(string path, HttpListenerResponse response)
        {
            var folder = path.Substring(1, path.IndexOf('/', 1) - 1);
            var file = Path.Combine(_dataFolder, folder, Path.GetFileName(Uri.UnescapeDataString(path)));
            if (File.Exists(file)) Reply(response, 200, "application/octet-stream", File.ReadAllBytes(file));
            else Reply(response, 404, "text/plain", "No such file.");
        }

        private static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();

        private static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static void ReplyJson(HttpListenerResponse response, int status, JsonNode json) =>
            Reply(response, status, "application/json; charset=utf-8", json.ToJsonString(Json));

        private static void Reply(HttpListenerResponse response, int status, string contentType, string text) =>
            Reply(response, status, contentType, Encoding.UTF8.GetBytes(text));

        private static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private class Upload
        {
            public JsonObject Metadata { get; set; }

            public long Length { get; set; }

            public MemoryStream Contents { get; } = new MemoryStream();
        }
    }
}
