// A stand-in for the remote management backend (segubox/v1) that the Remote Management Agent's jobs
// call; not the real backend. Routes, written from the agent's calls:
//   POST /segubox/v1/nonce          {cnonce}                               -> {nonce, cnonce}
//   POST /segubox/v1/login          {nonce, cnonce, username, password, systemId}, header x-login-nonce
//                                                                          -> {client: {token, expires, refreshToken}}
//   POST /segubox/v1/oauth/token    {refreshToken, type: "refresh_token", systemId}
//                                                                          -> {access_token, expires_in, refresh_token}
//   POST /segubox/v1/api/data<target>?__collection=<c>   JSON              -> appended to data<target>/<c>.jsonl
//   PUT  /segubox/v1/api/drive?job=&name=&size=[&token=][&last=true]  one chunk (x-chunk-number, x-chunk-hash sha1:)
//   POST /segubox/v1/api/drive<folder>/?cmd=commit|archive  {jobId, jobFinished, folder, items}
//                                                                          -> files under drive<folder><folder of body>
//   GET  /segubox/v1/api/drive<path>                                      -> {name, children: [{id, name, size, created, digest}]}
//   GET  /segubox/v1/api/drive<path>:<id>:?download=true                  -> 302 to a one-time download address
// Everything under /api needs "authorization: bearer <token>" from login or refresh.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RmaBackend
{
    public sealed class RmaBackendServer : IDisposable
    {
        private static readonly TimeSpan AccessTokenLifetime = TimeSpan.FromHours(1);
        private static readonly TimeSpan RefreshTokenLifetime = TimeSpan.FromDays(30);

        private readonly HttpListener listener = new HttpListener();
        private readonly IDictionary<string, string> users;
        private readonly string apiKey;
        private readonly ConcurrentDictionary<string, string> nonces = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, DateTime> accessTokens = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentDictionary<string, DateTime> refreshTokens = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentDictionary<string, string> uploadTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> downloads = new ConcurrentDictionary<string, string>();
        private readonly object storeLock = new object();
        private Thread thread;

        public string BaseUrl { get; }
        public string DataDir { get; }
        public int Port { get; }

        /// <param name="port">0 takes a free port.</param>
        /// <param name="apiKey">When set, every request must carry it as x-segubox-api-key.</param>
        public RmaBackendServer(int port, string dataDir, IDictionary<string, string> users, string apiKey = null)
        {
            Port = port == 0 ? FreePort() : port;
            DataDir = Path.GetFullPath(dataDir);
            this.users = new Dictionary<string, string>(users);
            this.apiKey = apiKey;
            BaseUrl = "http://127.0.0.1:" + Port;
            listener.Prefixes.Add(BaseUrl + "/");
        }

        private static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Start()
        {
            Directory.CreateDirectory(DataDir);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "RmaBackend" };
            thread.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var res = ctx.Response;
            try
            {
                Log(req.HttpMethod + " " + req.RawUrl);
                res.Headers["x-server-ts"] = DateTime.Now.ToString("o");
                if (apiKey != null && req.Headers["x-segubox-api-key"] != apiKey)
                {
                    Reply(res, 403, new { error = "invalid api key" });
                    return;
                }

                // The path as sent (still escaped), without the query.
                string raw = req.RawUrl;
                int q = raw.IndexOf('?');
                string path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
                const string prefix = "/segubox/v1";
                if (!path.StartsWith(prefix + "/"))
                {
                    Reply(res, 404, new { error = "not found" });
                    return;
                }
                path = path.Substring(prefix.Length);

                if (req.HttpMethod == "POST" && path == "/nonce")
                    Nonce(req, res);
                else if (req.HttpMethod == "POST" && path == "/login")
                    Login(req, res);
                else if (req.HttpMethod == "POST" && path == "/oauth/token")
                    Refresh(req, res);
                else if (req.HttpMethod == "GET" && path.StartsWith("/download/"))
                    Download(path.Substring("/download/".Length), res);
                else if (path.StartsWith("/api/"))
                {
                    if (!Authorized(req))
                    {
                        Reply(res, 401, new { error = "unauthorized" });
                        return;
                    }
                    if (req.HttpMethod == "POST" && path.StartsWith("/api/data/"))
                        StoreData(path.Substring("/api/data".Length), req, res);
                    else if (req.HttpMethod == "PUT" && path == "/api/drive")
                        UploadChunk(req, res);
                    else if (req.HttpMethod == "POST" && path.StartsWith("/api/drive/") && (req.QueryString["cmd"] == "commit" || req.QueryString["cmd"] == "archive"))
                        Commit(path.Substring("/api/drive".Length), req, res);
                    else if (req.HttpMethod == "GET" && path.StartsWith("/api/drive/"))
                        Drive(path.Substring("/api/drive".Length), req, res);
                    else
                        Reply(res, 404, new { error = "not found" });
                }
                else
                    Reply(res, 404, new { error = "not found" });
            }
            catch (BadRequest e)
            {
                Reply(res, 400, new { error = e.Message });
            }
            catch (Exception e)
            {
                Log("error: " + e);
                try { Reply(res, 500, new { error = e.Message }); } catch (Exception) { }
            }
        }

        private sealed class BadRequest : Exception
        {
            public BadRequest(string msg) : base(msg) { }
        }

        #region authentication

        private void Nonce(HttpListenerRequest req, HttpListenerResponse res)
        {
            var body = ReadJson(req);
            string cnonce = (string)body["cnonce"];
            if (string.IsNullOrEmpty(cnonce))
                throw new BadRequest("cnonce missing");
            string nonce = RandomHex(32);
            nonces[nonce] = cnonce;
            Reply(res, 200, new { nonce, cnonce });
        }

        private void Login(HttpListenerRequest req, HttpListenerResponse res)
        {
            var body = ReadJson(req);
            string nonce = (string)body["nonce"];
            // A nonce counts once, must be the one in the header and come with its own cnonce.
            if (string.IsNullOrEmpty(nonce) || req.Headers["x-login-nonce"] != nonce
                || !nonces.TryRemove(nonce, out string cnonce) || cnonce != (string)body["cnonce"])
            {
                Reply(res, 401, new { error = "invalid nonce" });
                return;
            }
            string username = (string)body["username"];
            string password = (string)body["password"];
            if (username == null || !users.TryGetValue(username, out string expected) || expected != password)
            {
                Reply(res, 401, new { error = "invalid credentials" });
                return;
            }
            var (token, expires, refresh) = IssueTokens();
            Store("logins.jsonl", new JObject { ["username"] = username, ["systemId"] = body["systemId"], ["ts"] = DateTime.UtcNow.ToString("o") });
            Reply(res, 200, new { client = new { token, expires = expires.ToString("o"), refreshToken = refresh } });
        }

        private void Refresh(HttpListenerRequest req, HttpListenerResponse res)
        {
            var body = ReadJson(req);
            string refresh = (string)body["refreshToken"];
            if ((string)body["type"] != "refresh_token" || string.IsNullOrEmpty(refresh)
                || !refreshTokens.TryRemove(refresh, out DateTime until) || until < DateTime.UtcNow)
            {
                Reply(res, 401, new { error = "invalid refresh token" });
                return;
            }
            var (token, _, newRefresh) = IssueTokens();
            Reply(res, 200, new { access_token = token, expires_in = (int)AccessTokenLifetime.TotalSeconds, refresh_token = newRefresh });
        }

        private (string token, DateTime expires, string refresh) IssueTokens()
        {
            string token = RandomHex(32);
            string refresh = RandomHex(32);
            DateTime expires = DateTime.UtcNow + AccessTokenLifetime;
            accessTokens[token] = expires;
            refreshTokens[refresh] = DateTime.UtcNow + RefreshTokenLifetime;
            return (token, expires, refresh);
        }

        private bool Authorized(HttpListenerRequest req)
        {
            string auth = req.Headers["authorization"];
            if (auth == null || !auth.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase))
                return false;
            return accessTokens.TryGetValue(auth.Substring("bearer ".Length).Trim(), out DateTime until) && until > DateTime.UtcNow;
        }

        /// <summary>
        /// Makes every access token invalid, so that the next call must renew it.
        /// </summary>
        public void ExpireAccessTokens()
        {
            accessTokens.Clear();
        }

        #endregion

        #region data and drive

        private void StoreData(string target, HttpListenerRequest req, HttpListenerResponse res)
        {
            string collection = req.QueryString["__collection"];
            if (string.IsNullOrEmpty(collection) || collection.IndexOfAny(new[] { '/', '\\', '.' }) >= 0)
                throw new BadRequest("invalid __collection");
            var body = ReadJson(req);
            string dir = Local("data", target);
            Store(Path.Combine(dir, collection + ".jsonl"), body);
            Reply(res, 200, new { success = true, count = body is JArray a ? a.Count : 1 });
        }

        private void UploadChunk(HttpListenerRequest req, HttpListenerResponse res)
        {
            string name = req.QueryString["name"];
            if (string.IsNullOrEmpty(name) || !Guid.TryParse(name, out _))
                throw new BadRequest("invalid name");
            if (!long.TryParse(req.QueryString["size"], out long size) || size < 0)
                throw new BadRequest("invalid size");
            if (!int.TryParse(req.Headers["x-chunk-number"], out int chunk) || chunk < 0)
                throw new BadRequest("invalid x-chunk-number");
            bool last = req.QueryString["last"] == "true";

            byte[] data;
            using (var ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                data = ms.ToArray();
            }
            using (var sha1 = SHA1.Create())
            {
                string hash = "sha1:" + BitConverter.ToString(sha1.ComputeHash(data)).Replace("-", "").ToLower();
                if (req.Headers["x-chunk-hash"] != hash)
                    throw new BadRequest("chunk hash mismatch");
            }

            // The first chunk opens the upload; every later one must bring the token it was given.
            string part = Local("uploads", "/" + name + ".part");
            Directory.CreateDirectory(Path.GetDirectoryName(part));
            if (chunk == 0)
            {
                uploadTokens[name] = Guid.NewGuid().ToString();
                File.WriteAllBytes(part, data);
            }
            else
            {
                if (!uploadTokens.TryGetValue(name, out string token) || req.QueryString["token"] != token)
                    throw new BadRequest("unknown upload token");
                using (var fs = new FileStream(part, FileMode.Append))
                    fs.Write(data, 0, data.Length);
            }

            if (last)
            {
                long length = new FileInfo(part).Length;
                if (length != size)
                    throw new BadRequest(string.Format("size mismatch: {0} != {1}", length, size));
                File.WriteAllText(part + ".done", req.QueryString["job"] ?? string.Empty);
                Reply(res, 200, new { success = true });
            }
            else
                Reply(res, 200, new { success = true, token = uploadTokens[name] });
        }

        private void Commit(string folder, HttpListenerRequest req, HttpListenerResponse res)
        {
            var body = ReadJson(req) as JObject ?? throw new BadRequest("object expected");
            string subfolder = (string)body["folder"] ?? "/";
            var items = body["items"] as JArray ?? throw new BadRequest("items missing");
            var result = new JArray();
            foreach (JObject item in items.Cast<JObject>())
            {
                string token = (string)item["token"];
                string name = (string)item["name"];
                if (string.IsNullOrEmpty(token) || !Guid.TryParse(token, out _) || string.IsNullOrEmpty(name))
                    throw new BadRequest("invalid item");
                string part = Local("uploads", "/" + token + ".part");
                if (!File.Exists(part + ".done"))
                    throw new BadRequest("upload not finished: " + token);

                string relPath = (string)item["path"] ?? "/";
                string target = Local("drive", folder.TrimEnd('/') + "/" + subfolder.Trim('/') + "/" + relPath.Trim('/') + "/" + name);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (File.Exists(target))
                    File.Delete(target);
                File.Move(part, target);
                File.Delete(part + ".done");
                uploadTokens.TryRemove(token, out _);
                if (item["modified"] != null)
                    File.SetLastWriteTimeUtc(target, new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)item["modified"]));
                result.Add(Describe(target));
            }
            Store(Local("data", folder) + "/commits.jsonl", new JObject { ["cmd"] = req.QueryString["cmd"], ["request"] = body, ["result"] = result });
            Reply(res, 200, result);
        }

        private void Drive(string path, HttpListenerRequest req, HttpListenerResponse res)
        {
            // "<folder>:<id>:" addresses one file of the folder.
            string[] parts = path.Split(':');
            if (parts.Length == 3 && parts[2] == string.Empty)
            {
                string file = Directory.Exists(Local("drive", parts[0]))
                    ? Directory.GetFiles(Local("drive", parts[0])).FirstOrDefault(x => Id(x) == parts[1]) : null;
                if (file == null)
                {
                    Reply(res, 404, new { error = "not found" });
                    return;
                }
                if (req.QueryString["download"] != "true")
                {
                    Reply(res, 200, Describe(file));
                    return;
                }
                string ticket = RandomHex(16);
                downloads[ticket] = file;
                res.RedirectLocation = BaseUrl + "/segubox/v1/download/" + ticket;
                res.StatusCode = 302;
                res.Close();
                return;
            }

            string dir = Local("drive", path);
            if (!Directory.Exists(dir))
            {
                Reply(res, 404, new { error = "not found" });
                return;
            }
            var children = new JArray(Directory.GetFiles(dir).Select(Describe));
            Reply(res, 200, new JObject { ["name"] = Path.GetFileName(dir.TrimEnd('/')), ["children"] = children });
        }

        private void Download(string ticket, HttpListenerResponse res)
        {
            if (!downloads.TryRemove(ticket, out string file) || !File.Exists(file))
            {
                Reply(res, 404, new { error = "not found" });
                return;
            }
            byte[] data = File.ReadAllBytes(file);
            res.StatusCode = 200;
            res.ContentType = "application/octet-stream";
            res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
            res.Close();
        }

        private JObject Describe(string file)
        {
            var fi = new FileInfo(file);
            using (var sha256 = SHA256.Create())
            using (var fs = File.OpenRead(file))
            {
                return new JObject
                {
                    ["id"] = Id(file),
                    ["name"] = fi.Name,
                    ["size"] = fi.Length,
                    ["path"] = "/" + GetRelative(Path.Combine(DataDir, "drive"), fi.DirectoryName),
                    ["created"] = fi.CreationTimeUtc.ToString("o"),
                    ["modified"] = fi.LastWriteTimeUtc.ToString("o"),
                    ["digest"] = "sha256:" + BitConverter.ToString(sha256.ComputeHash(fs)).Replace("-", "").ToLower(),
                };
            }
        }

        private string Id(string file)
        {
            using (var sha1 = SHA1.Create())
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(GetRelative(DataDir, file)))).Replace("-", "").Substring(0, 16).ToLower();
        }

        #endregion

        #region helpers

        /// <summary>
        /// The local path of a backend path under one of the data folders; nothing outside it.
        /// </summary>
        private string Local(string area, string backendPath)
        {
            string root = Path.Combine(DataDir, area);
            string full = Path.GetFullPath(Path.Combine(root, backendPath.Replace('\\', '/').TrimStart('/')));
            if (full != root && !full.StartsWith(root + "/"))
                throw new BadRequest("invalid path");
            return full;
        }

        private static string GetRelative(string root, string path)
        {
            path = Path.GetFullPath(path);
            return path.Length > root.Length ? path.Substring(root.Length).Trim('/') : string.Empty;
        }

        private void Store(string file, JToken value)
        {
            if (!Path.IsPathRooted(file))
                file = Path.Combine(DataDir, file);
            lock (storeLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, value.ToString(Formatting.None) + "\n");
            }
        }

        private static JToken ReadJson(HttpListenerRequest req)
        {
            string text;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                text = reader.ReadToEnd();
            try
            {
                return JToken.Parse(text);
            }
            catch (JsonException e)
            {
                throw new BadRequest("invalid JSON: " + e.Message);
            }
        }

        private static void Reply(HttpListenerResponse res, int status, object body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body is JToken t ? t.ToString(Formatting.None) : JsonConvert.SerializeObject(body));
            res.StatusCode = status;
            res.ContentType = "application/json";
            res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
            res.Close();
        }

        private static string RandomHex(int bytes)
        {
            var data = new byte[bytes];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(data);
            return BitConverter.ToString(data).Replace("-", "").ToLower();
        }

        private static void Log(string msg)
        {
            Console.WriteLine("{0:o} {1}", DateTime.Now, msg);
        }

        #endregion
    }
}
