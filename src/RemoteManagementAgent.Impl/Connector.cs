/*
 * Uploads a local file to the backend drive as a series of chunked PUT requests, then commits the
 * uploaded items into a target folder with one POST. Each request reads the credentials stored
 * under "backend" and lets HttpClientFactory.Authenticate reuse, refresh or renew the bearer
 * token. It saves the credentials again when the token changed, and on a 401 it clears the token
 * and tries once more. Chunk uploads are also retried with exponential backoff for errors other
 * than 401 and 404. The HttpClient is created in the constructor and owned by the instance, so
 * after Dispose every further chunk attempt fails.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Welrodex.Tc10RemoteManagementAgent
{
    public class Connector : IDisposable
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(Connector));
        private HttpClient client;
        private string backend;
        private string folder;
        private string subFolder;
        /// <summary>
        /// The chunk size also sizes the single buffer that is reused for every chunk.
        /// </summary>
        private readonly int chunkSize = (1024 * 1024) * 1; // 1 MB
        private int maxRetries = 6;

        public Connector(string backend, string folder, string subfolder)
        {
            client = HttpClientFactory.CreateClient();
            this.backend = backend;
            this.folder = folder;
            this.subFolder = subfolder;
        }

        public string GetApi(string endpoint)
        {
            return backend.TrimEnd('/') + "/segubox/v1/" + endpoint.Trim('/');
        }

        public async Task<UploadItem> UploadAsync(string job, string file, string relDir = "/")
        {
            UploadItem? item = null;
            // relDir is normalized to a path rooted at "/", so "docs" becomes "/docs" and an empty
            // value becomes "/".
            if (string.IsNullOrWhiteSpace(relDir))
                relDir = "/";
            if (relDir[0] != '/')
                relDir = "/" + relDir;
            Logger.InfoFormat("Uploading '{0}' to Segubox folder '{1}'...", file, folder);
            var url = GetApi("api/drive");
            // A fresh GUID names the upload on the server and is later stored as the item's token.
            // The job, name and the file size read at open time stay fixed in the query for every
            // chunk.
            var name = Guid.NewGuid().ToString();
            url += "?job=" + job + "&name=" + name;

            try
            {
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    long read = 0;
                    int nread = 0;
                    int chunk = 0;
                    long len = stream.Length;
                    url += "&size=" + len;
                    byte[] buf = new byte[chunkSize];
                    string token = null;
                    // The last chunk is detected by the running total reaching the length read at
                    // open time, not by a short read. An empty file is sent as one empty last chunk.
                    while ((nread = await stream.ReadAsync(buf, 0, buf.Length)) > 0 || (len == 0 && item == null))
                    {
                        read += nread;
                        string msg = await UploadChunkedAsync(buf, nread, url, token, chunk, read >= len);
                        JObject res = JObject.Parse(msg);
                        // The final chunk must report success, and it turns the upload into an
                        // item. For example, a 2.5 MB file sends chunks 0 and 1 of 1 MB each, then
                        // a last 0.5 MB chunk numbered 2.
                        if (read >= len)
                        {
                            if ((bool)res["success"] != true)
                                throw new ApplicationException("Upload of chunk failed");

                            item = new UploadItem
                            {
                                name = Path.GetFileName(file),
                                path = relDir,
                                token = name,
                                modified = (long)File.GetLastWriteTime(file).ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds
                            };
                        }
                        else if ((bool)res["success"] == true)
                        {
                            // Every intermediate chunk must return a non-blank token equal to the
                            // one from the first chunk. That token is then appended to the URLs of
                            // later chunks.
                            string _token = (string)res["token"];
                            if (string.IsNullOrWhiteSpace(_token) || (token != null && token != _token))
                                throw new ApplicationException("Unexpected result");
                            token = _token;
                            chunk++;
                        }
                        else
                            throw new ApplicationException("Failed");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with the file name and rethrown unchanged.
                Logger.ErrorFormat("Upload of '{0}' failed: {1}", file, ex.Message);
                throw;
            }

            // If the reads end before the running total reaches the length seen at open time, item
            // stays null and Value throws InvalidOperationException.
            return item.Value;
        }

        private async Task<string> UploadChunkedAsync(byte[] buf, int size, string url, string token, int chunk, bool last)
        {
            // Failures other than 401 and 404 are retried after a wait that doubles on each of the
            // first five failures and then stays. Up to seven attempts are made, with pauses of 2,
            // 4, 8, 16, 32 and 32 seconds, and the seventh failure is rethrown.
            int retries = 0;
            int sleep = 1000;
            while (true)
            {
                // This is checked before each attempt, so a Dispose during a pause stops further
                // tries.
                if (client == null)
                    throw new ApplicationException("HttpClient is disposed");
                try
                {
                    return await _UploadChunkedAsync(buf, size, url, token, chunk, last);
                }
                catch (NotFoundException)
                {
                    throw;
                }
                catch (UnauthorizedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    if (retries < 5)
                        sleep *= 2;
                    if (retries++ >= maxRetries)
                        throw ex;
                    Logger.WarnFormat("Upload of chunk failed: {0}. Retrying in {1} msec", ex.Message, sleep);
                    try
                    {
                        Thread.Sleep(sleep);
                    }
                    catch (ThreadAbortException)
                    {
                    }
                }
            }
        }

        private async Task<string> _UploadChunkedAsync(byte[] buf, int size, string url, string token, int chunk, bool last)
        {
            // The token and last flag are appended per call, leaving the base URL passed in by
            // UploadAsync unchanged between chunks.
            if (!string.IsNullOrWhiteSpace(token))
                url += "&token=" + token.Trim();
            if (last)
                url += "&last=true";

            try
            {
                bool retry = true;

                StoredCredentials creds = Persistence.ReadCredentials("backend");
                // The stored credentials must contain at least one of username, password or
                // refresh token.
                if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken))
                {
                    Logger.Warn("No authentication information configured");
                    throw new ApplicationException("No authentication information configured");
                }

                while (true)
                {
                    string _token = creds.BearerToken;
                    // Credentials are written back only when Authenticate produced a different
                    // bearer token.
                    creds = await HttpClientFactory.Authenticate(client, backend, creds);
                    if (creds.BearerToken != _token)
                        Persistence.StoreCredentials("backend", creds);

                    // The content and request are rebuilt on each pass, and the body is exactly
                    // size bytes of the shared buffer.
                    var chunkContent = new ByteArrayContent(buf, 0, size);
                    chunkContent.Headers.ContentType = new MediaTypeHeaderValue("application/binary");
                    var req = new HttpRequestMessage
                    {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Put,
                        Content = chunkContent
                    };
                    req.Headers.Add("authorization", "bearer " + creds.BearerToken);
                    req.Headers.Add("x-chunk-number", chunk.ToString());
                    using (SHA1Managed hasher = new SHA1Managed())
                    {
                        // x-chunk-hash covers the same size bytes as the body, written as "sha1:"
                        // followed by lowercase hex.
                        byte[] hash = hasher.ComputeHash(buf, 0, size);
                        string _hash = "sha1:" + BitConverter.ToString(hash).Replace("-", "").ToLower();
                        req.Headers.Add("x-chunk-hash", _hash);
                    }
                    var response = await client.SendAsync(req);
                    if (response.IsSuccessStatusCode)
                        return await response.Content.ReadAsStringAsync();
                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // On the first 401, the bearer token and its expiry are cleared, so the
                        // next Authenticate must refresh or log in. A second 401 ends in
                        // UnauthorizedException.
                        if (!retry)
                            throw new UnauthorizedException();
                        creds.BearerToken = null;
                        creds.BearerTokenExpires = null;
                        retry = false;
                        continue;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        throw new NotFoundException();
                    else
                    {
                        string msg = await response.Content.ReadAsStringAsync();
                        throw new ApplicationException(msg);
                    }
                }
            }
            finally
            {
            }
        }

        public async Task<JArray> CommitAsync(string job, bool last, IEnumerable<UploadItem> items)
        {
            // The command depends on the second folder segment. For example, "/drive/archive2"
            // splits into "drive" and "archive2" and uses archive, while "/drive" or
            // "/drive/inbox" uses commit.
            var parts = folder.Trim('/').Split('/');
            var cmd = parts.Length > 1 && parts[1].Contains("archive") ? "archive" : "commit";

            var url = GetApi("api/drive" + folder);
            if (!url.EndsWith("/"))
                url += "/";
            url += "?cmd=" + cmd;

            Logger.InfoFormat("Committing upload of {0} items...", items.Count());

            var subfolder = subFolder;
            // A {job} placeholder in the configured subfolder is replaced with the job id, and an
            // empty subfolder means the root "/".
            if (!string.IsNullOrEmpty(subfolder))
                subfolder = subfolder.Replace("{job}", job);
            else
                subfolder = "/";

            try
            {
                var msg = new
                {
                    jobId = job,
                    jobFinished = last,
                    folder = subfolder,
                    items = items.ToArray()
                };

                // Null fields in the items are left out of the JSON body.
                string _msg = JsonConvert.SerializeObject(msg, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                using (var content = new StringContent(_msg, Encoding.UTF8, "application/json"))
                {
                    bool retry = true;

                    // Commit uses the same credential check and single 401 retry as the chunk
                    // upload, but without backoff retries.
                    StoredCredentials creds = Persistence.ReadCredentials("backend");
                    if (string.IsNullOrEmpty(creds.Username) && string.IsNullOrEmpty(creds.Password) && string.IsNullOrEmpty(creds.RefreshToken))
                    {
                        Logger.Warn("No authentication information configured");
                        throw new ApplicationException("No authentication information configured");
                    }

                    while (true)
                    {
                        string _token = creds.BearerToken;
                        creds = await HttpClientFactory.Authenticate(client, backend, creds);
                        if (creds.BearerToken != _token)
                            Persistence.StoreCredentials("backend", creds);

                        var req = new HttpRequestMessage
                        {
                            RequestUri = new Uri(url),
                            Method = HttpMethod.Post,
                            Content = content
                        };
                        req.Headers.Add("authorization", "bearer " + creds.BearerToken);

                        var response = await client.SendAsync(req);

                        if (response.IsSuccessStatusCode)
                        {
                            string res = await response.Content.ReadAsStringAsync();
                            // The response is parsed as a JSON array, with dates kept as strings.
                            JArray commit = JsonConvert.DeserializeObject<JArray>(res, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                            return commit;
                        }
                        else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            if (!retry)
                                throw new UnauthorizedException();
                            creds.BearerToken = null;
                            creds.BearerTokenExpires = null;
                            retry = false;
                            continue;
                        }
                        else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                            throw new NotFoundException();
                        else
                        {
                            string res = await response.Content.ReadAsStringAsync();
                            throw new ApplicationException(res);
                        }
                    }
                }
            }
            finally
            {
            }
        }

        public void Dispose()
        {
            // Cancels in-flight requests and sets the client to null, which the chunk retry loop
            // checks before each attempt. A second Dispose does nothing.
            if (client != null)
            {
                client.CancelPendingRequests();
                client.Dispose();
                client = null;
            }
        }
    }
}
