/*
 * Uploads a local file to the backend drive API in 1 MiB chunks, then commits the uploaded items
 * to a folder in batches. UploadAsync reads the file and passes each chunk to UploadChunkedAsync.
 * That method retries failed attempts with a growing wait around _UploadChunkedAsync, which
 * authenticates and sends one PUT. The first accepted chunk returns an upload token that each
 * later chunk carries and that must not change; the final chunk yields an UploadItem describing
 * the file. CommitAsync then POSTs those items in groups of 100 and collects the JSON results. All
 * requests share one HttpClient, and after Dispose further uploads fail.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Welrodex.Tc10RemoteManagementAgent
{
    public class Connector : IDisposable
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger
            (typeof(Connector));

        /// <summary>
        /// Set to null by Dispose; UploadChunkedAsync checks for that before every attempt.
        /// </summary>
        private HttpClient client;
        private string backend;
        private string folder;
        private string subFolder;
        /// <summary>
        /// Upper bound of each PUT body: 1,048,576 bytes, so a 2.5 MiB file is sent as three
        /// chunks.
        /// </summary>
        private readonly int chunkSize = 1024 * 1024;
        private int maxRetries = 6;

        /// <summary>
        /// The timeout is in seconds for the shared HttpClient. The folder is appended to the drive
        /// URL in CommitAsync, and the subfolder may contain a {job} placeholder that CommitAsync
        /// fills in.
        /// </summary>
        public Connector(string backend, string folder, string subfolder, int timeout = 60)
        {
            this.client = HttpClientFactory.CreateClient(timeout);
            this.backend = backend;
            this.folder = folder;
            this.subFolder = subfolder;
        }

        public string GetApi(string endpoint)
        {
            // Strips the trailing slash from the backend and the outer slashes from the endpoint
            // so exactly one slash joins each part. For example, a backend ending in "/" and the
            // endpoint "/api/drive/" give the backend, the fixed version prefix, then
            // "/api/drive".
            return $"{backend.TrimEnd('/')}/segubox/v1/{endpoint.Trim('/')}";
        }

        /// <summary>
        /// Returns null instead of throwing when any step fails; the failure is only logged.
        /// </summary>
        public async Task<UploadItem?> UploadAsync(string job, string file, string relDir = "/")
        {
            UploadItem? item = null;

            // Normalises the target path to start with a slash: empty or blank becomes "/", and
            // "docs" becomes "/docs".
            if (string.IsNullOrWhiteSpace(relDir))
                relDir = "/";
            if (relDir[0] != '/')
                relDir = "/" + relDir;

            Logger.InfoFormat("Uploading '{0}' to Segubox folder '{1}'...", file, folder);

            var url = GetApi("api/drive");
            // A random GUID is sent as the upload name and also stored as the returned item's
            // token, so the later commit request carries the same value.
            var token = Guid.NewGuid().ToString();

            // need to set name and size for verification even in chunked uploads
            url += $"?job={job}&name={token}";
            try
            {
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    long read = 0;
                    int nread = 0;
                    int chunk = 0;
                    var len = stream.Length;

                    // The size is added only here because it needs the open stream's length.
                    url += $"&size={len}";

                    byte[] buf = new byte[chunkSize];
                    string guid = null;

                    // For an empty file the first read returns 0, the body never runs, and null is
                    // returned without a log entry.
                    while ((nread = await stream.ReadAsync(buf, 0, buf.Length)) > 0)
                    {
                        read += nread;

                        // The last flag turns true once the bytes read reach the file length. For
                        // a 2.5 MiB file, chunks 0 and 1 are full and chunk 2 carries the
                        // remaining 0.5 MiB with last set.
                        var msg = await UploadChunkedAsync(buf, nread, url, guid, chunk, read >= len);
                        var res = JObject.Parse(msg);

                        // Only the success flag of the final response is checked; its token is not
                        // compared.
                        if (read >= len)
                        {
                            if (!((bool)res["success"]))
                                throw new ApplicationException("Upload of chunk failed");

                            // The modified value is milliseconds since the Unix epoch, taken from
                            // the file's last write time converted to UTC.
                            item = new UploadItem
                            {
                                name = Path.GetFileName(file),
                                path = relDir,
                                token = token,
                                modified = (long)(File.GetLastWriteTime(file).ToUniversalTime() -
                                    new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds
                            };
                        }
                        else
                        {
                            if ((bool)res["success"])
                            {
                                // The first intermediate response fixes the upload token. Any
                                // later response with a blank or different token aborts the whole
                                // upload.
                                var guid2 = (string)res["token"];
                                if (string.IsNullOrWhiteSpace(guid2) || (guid != null && guid != guid2))
                                    throw new ApplicationException("Unexpected result");

                                guid = guid2;
                                // The chunk number advances only after an accepted intermediate
                                // chunk, so numbers run 0, 1, 2 without gaps.
                                chunk += 1;
                            }
                            else
                                throw new ApplicationException("Failed");
                        }
                    }
                }
                return item;
            }
            catch (Exception e)
            {
                // Every exception ends here, including unauthorised and not-found errors passed up
                // from the retry loop.
                Logger.ErrorFormat("Upload of '{0}' failed: {1}", file, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Wraps one chunk upload in a retry loop. Tracing the code: waits are 2, 4, 8, 16, 32 and
        /// 32 seconds, and the seventh consecutive failure is rethrown, so there are at most seven
        /// attempts per chunk.
        /// </summary>
        private async Task<string> UploadChunkedAsync(byte[] buf, int size, string url,
            string token, int chunk, bool last)
        {
            int retries = 0;
            int sleep = 1000;
            while (true)
            {
                // Checked before each attempt so an upload running across Dispose stops instead of
                // using a released client.
                if (client == null)
                    throw new ApplicationException("HttpClient is disposed");
                try
                {
                    return await _UploadChunkedAsync(buf, size, url, token, chunk, last);
                }
                catch (NotFoundException)
                {
                    // Not-found and unauthorised results are rethrown at once with no wait; only
                    // other exceptions go through the backoff below.
                    throw;
                }
                catch (UnauthorizedException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);

                    // increase backoff time on retries
                    if (retries < 5) sleep *= 2;

                    if (retries++ < maxRetries)
                    {
                        Logger.WarnFormat("Upload of chunk failed: {0}. Retrying in {1} msec", e.Message, sleep);
                        try
                        {
                            Thread.Sleep(sleep);
                        }
                        catch (ThreadAbortException)
                        {
                            // ignore
                        }
                    }
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Sends one PUT for a chunk. It allows one re-authentication on a 401, returns the
        /// response body on success, and throws on other errors.
        /// </summary>
        private async Task<string> _UploadChunkedAsync(byte[] buf, int size,
            string url, string token, int chunk, bool last)
        {
            // The server token is absent on the first chunk and appended for every later one.
            if (!string.IsNullOrWhiteSpace(token))
                url = url + "&token=" + token.Trim();
            if (last)
                url += "&last=true";

            try
            {
                using (var content = new ByteArrayContent(buf, 0, size))
                {
                    bool retry = true;
                    // Credentials are read from persistence on every call. With no username,
                    // password or refresh token, it fails before any network request.
                    var creds = Persistence.ReadCredentials("backend");
                    if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password)
                        && string.IsNullOrEmpty(creds.RefreshToken))
                    {
                        Logger.Warn("No authentication information configured");
                        throw new ApplicationException("No authentication information configured");
                    }
                    while (true)
                    {
                        // The old token is captured first because Authenticate updates and returns
                        // the same object, so comparing afterwards detects a newly issued token
                        // that must be saved.
                        var _token = creds.BearerToken;
                        creds = await HttpClientFactory.Authenticate(client, backend, creds);
                        if (creds.BearerToken != _token)
                            Persistence.StoreCredentials("backend", creds);

                        // The same content object is reused when the loop repeats after a 401.
                        content.Headers.ContentType = new MediaTypeHeaderValue("application/binary");

                        var req = new HttpRequestMessage()
                        {
                            RequestUri = new Uri(url),
                            Method = HttpMethod.Put,
                            Content = content
                        };
                        req.Headers.Add("authorization", "bearer " + creds.BearerToken);
                        req.Headers.Add("x-chunk-number", chunk.ToString());
                        using (var hasher = new SHA1Managed())
                        {
                            // The hash covers only the first size bytes, because the buffer may
                            // hold stale data past a short final read. The header value is "sha1:"
                            // followed by 40 lowercase hex digits.
                            var hash = hasher.ComputeHash(buf, 0, size);
                            var _hash = "sha1:" + BitConverter.ToString(hash).Replace("-", "").ToLower();
                            req.Headers.Add("x-chunk-hash", _hash);
                        }

                        var response = await client.SendAsync(req);
                        if (response.IsSuccessStatusCode)
                        {
                            var msg2 = await response.Content.ReadAsStringAsync();
                            return msg2;
                        }

                        // Clearing the bearer token and its expiry makes the next Authenticate
                        // call refresh or log in. The retry flag allows this once; a second 401
                        // throws UnauthorizedException.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            creds.BearerToken = null;
                            creds.BearerTokenExpires = null;
                            if (retry)
                            {
                                retry = false;
                                continue;
                            }
                            throw new UnauthorizedException();
                        }
                        if (response.StatusCode == HttpStatusCode.NotFound)
                            throw new NotFoundException();

                        // Any other status throws with the response body as its message, and the
                        // outer loop retries it.
                        var msg = await response.Content.ReadAsStringAsync();
                        throw new ApplicationException(msg);
                    }
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Commits uploaded items in batches of 100 and returns all the JSON result elements in
        /// batch order. An empty item list sends no request and returns an empty array.
        /// </summary>
        public async Task<JArray> CommitAsync(string job, bool last, IEnumerable<UploadItem> items)
        {
            // The second folder segment selects the command. For example, "/drive/archive-2"
            // splits into "drive" and "archive-2" and uses "archive", while "/drive" alone uses
            // "commit".
            var parts = folder.Trim('/').Split('/');
            var cmd = (parts.Length > 1 && parts[1].Contains("archive")) ? "archive" : "commit";
            var url = GetApi("api/drive" + folder);
            if (!url.EndsWith("/"))
                url += "/";
            url += "?cmd=" + cmd;

            var count = 0;
            // This is a local batch size of 100 items, separate from the 1 MiB chunk size field.
            var chunkSize = 100;
            var allres = new JArray();

            // For 250 items, batches of 100, 100 and 50 are posted, and count reaches 250 after
            // the third.
            while (count < items.Count())
            {
                var chunk = items.Skip(count).Take(chunkSize);
                count += chunk.Count();
                Logger.InfoFormat("Committing upload of {0} items...", chunk.Count());

                // The {job} placeholder is replaced with the job id; with no subfolder configured,
                // "/" is sent.
                var subfolder = subFolder;
                if (!string.IsNullOrEmpty(subfolder))
                    subfolder = subfolder.Replace("{job}", job);
                else
                    subfolder = "/";

                try
                {
                    var msg = new
                    {
                        job = job,
                        last = last,
                        subfolder = subfolder,
                        items = chunk.ToArray()
                    };
                    // Null properties of the items are omitted from the JSON body.
                    var _msg = JsonConvert.SerializeObject(msg, Formatting.None, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                    using (var content = new StringContent(_msg, Encoding.UTF8, "application/json"))
                    {
                        bool retry = true;
                        var creds = Persistence.ReadCredentials("backend");
                        if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password)
                            && string.IsNullOrEmpty(creds.RefreshToken))
                        {
                            Logger.Warn("No authentication information configured");
                            throw new ApplicationException("No authentication information configured");
                        }
                        while (true)
                        {
                            var _token = creds.BearerToken;
                            creds = await HttpClientFactory.Authenticate(client, backend, creds);
                            if (creds.BearerToken != _token)
                                Persistence.StoreCredentials("backend", creds);

                            var req = new HttpRequestMessage()
                            {
                                RequestUri = new Uri(url),
                                Method = HttpMethod.Post,
                                Content = content
                            };
                            req.Headers.Add("authorization", "bearer " + creds.BearerToken);

                            var response = await client.SendAsync(req);
                            if (response.IsSuccessStatusCode)
                            {
                                var res = await response.Content.ReadAsStringAsync();
                                // With date parsing turned off, date strings in the results stay
                                // as text instead of becoming DateTime values.
                                foreach (var elem in JsonConvert.DeserializeObject<JArray>(res,
                                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }))
                                    allres.Add(elem);

                                // Leaves the authentication loop and moves on to the next batch.
                                break;
                            }

                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                creds.BearerToken = null;
                                creds.BearerTokenExpires = null;
                                if (retry)
                                {
                                    retry = false;
                                    continue;
                                }
                                throw new UnauthorizedException();
                            }
                            if (response.StatusCode == HttpStatusCode.NotFound)
                                throw new NotFoundException();
                            else
                            {
                                var res = await response.Content.ReadAsStringAsync();
                                throw new ApplicationException(res);
                            }
                        }
                    }
                }
                finally
                {
                }
            }
            return allres;
        }

        /// <summary>
        /// Can be called more than once; later calls find the client already null and do nothing.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
            {
                client.CancelPendingRequests();
                client.Dispose();
                client = null;
            }
        }
    }

    /// <summary>
    /// Thrown when a request still gets a 401 after re-authentication, or when token refresh or
    /// login is refused. The chunk retry loop passes it on without retrying.
    /// </summary>
    public class UnauthorizedException : ApplicationException
    {
        public UnauthorizedException()
            : base("Unauthorized")
        {
        }
        public UnauthorizedException(string msg)
            : base(msg)
        {
        }
    }

    /// <summary>
    /// Thrown on HTTP 404 responses. The chunk retry loop passes it on without retrying.
    /// </summary>
    public class NotFoundException : ApplicationException
    {
        public NotFoundException()
            : base("Not found")
        {
        }
        public NotFoundException(string msg)
            : base(msg)
        {
        }
    }
}
