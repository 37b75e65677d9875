// Part of the stand-ins stubs/T3Terminal and stubs/TimeCardHub (linked into the latter): a small
// HTTP/1.1 server over TLS on 127.0.0.1, one thread per connection, with a self-signed certificate
// (made with BouncyCastle, or loaded from a PKCS#12 file), as the T3's Device Portal and the web
// terminal's IIS site serve over HTTPS with their own certificates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace StandIns.Https
{
    public sealed class HttpsRequest
    {
        public string Method;
        public string Path;
        public Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Header(string name) => Headers.TryGetValue(name, out string v) ? v : null;
        public string Arg(string name) => Query.TryGetValue(name, out string v) ? v : null;
    }

    /// <summary>
    /// What a handler answers. Set Stream to keep the connection and write to it yourself (a
    /// server-sent event stream): the head is sent without a length, and the connection closes when
    /// Stream returns.
    /// </summary>
    public sealed class HttpsResponse
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public byte[] Body = new byte[0];
        public Action<Stream> Stream;

        public static HttpsResponse Text(int status, string text, string contentType = "application/json; charset=utf-8")
            => new HttpsResponse { Status = status, Body = Encoding.UTF8.GetBytes(text ?? ""), ContentType = contentType };
    }

    public sealed class HttpsServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly Func<HttpsRequest, HttpsResponse> handler;
        private volatile bool stopped;

        public HttpsServer(int port, X509Certificate2 certificate, Func<HttpsRequest, HttpsResponse> handler)
        {
            this.certificate = certificate;
            this.handler = handler;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public X509Certificate2 Certificate => certificate;

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "https-accept" }.Start();
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
        }

        private void Accept()
        {
            while (!stopped)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "https-connection" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    using (var ssl = new SslStream(client.GetStream(), false))
                    {
                        ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                        while (!stopped)
                        {
                            HttpsRequest request = Read(ssl);
                            if (request == null)
                                return;
                            HttpsResponse response;
                            try { response = handler(request) ?? HttpsResponse.Text(404, ""); }
                            catch (Exception e) { response = HttpsResponse.Text(500, "{\"Message\":" + Quote(e.Message) + "}"); }
                            Write(ssl, response);
                            if (response.Stream != null || string.Equals(request.Header("Connection"), "close", StringComparison.OrdinalIgnoreCase))
                                return;
                        }
                    }
                }
                catch (IOException) { }
                catch (AuthenticationException) { }
                catch (ObjectDisposedException) { }
                // Mono's TLS stream throws these wrapped.
                catch (AggregateException e) when (e.InnerException is IOException || e.InnerException is ObjectDisposedException) { }
            }
        }

        private static void Write(Stream stream, HttpsResponse response)
        {
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(Reason(response.Status)).Append("\r\n");
            head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
            foreach (var h in response.Headers)
                head.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
            if (response.Stream == null)
                head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
            else
                head.Append("Cache-Control: no-cache\r\nConnection: close\r\n");
            head.Append("\r\n");
            byte[] bytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(bytes, 0, bytes.Length);
            if (response.Stream == null)
                stream.Write(response.Body, 0, response.Body.Length);
            stream.Flush();
            response.Stream?.Invoke(stream);
        }

        private static HttpsRequest Read(Stream stream)
        {
            string line = ReadLine(stream);
            if (string.IsNullOrEmpty(line))
                return null;
            string[] parts = line.Split(' ');
            var request = new HttpsRequest { Method = parts[0] };
            string target = parts.Length > 1 ? parts[1] : "/";
            int q = target.IndexOf('?');
            request.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
            if (q >= 0)
                foreach (var pair in ParseForm(target.Substring(q + 1)))
                    request.Query[pair.Key] = pair.Value;
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }

            var body = new MemoryStream();
            if (string.Equals(request.Header("Transfer-Encoding"), "chunked", StringComparison.OrdinalIgnoreCase))
            {
                while (true)
                {
                    int size = int.Parse(ReadLine(stream).Split(';')[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (size == 0) { while (!string.IsNullOrEmpty(ReadLine(stream))) { } break; }
                    Copy(stream, body, size);
                    ReadLine(stream);
                }
            }
            else if (long.TryParse(request.Header("Content-Length"), out long length) && length > 0)
            {
                Copy(stream, body, length);
            }
            request.Body = body.ToArray();
            return request;
        }

        private static void Copy(Stream from, Stream to, long count)
        {
            var buffer = new byte[81920];
            while (count > 0)
            {
                int n = from.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (n <= 0) throw new IOException("connection closed in the body");
                to.Write(buffer, 0, n);
                count -= n;
            }
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0) return bytes.Count == 0 ? null : Encoding.ASCII.GetString(bytes.ToArray());
                if (b == '\n') break;
                if (b != '\r') bytes.Add((byte)b);
            }
            return Encoding.ASCII.GetString(bytes.ToArray());
        }

        /// <summary>The pairs of a query string or an application/x-www-form-urlencoded body.</summary>
        public static IEnumerable<KeyValuePair<string, string>> ParseForm(string text)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                yield return new KeyValuePair<string, string>(Uri.UnescapeDataString(key.Replace('+', ' ')), Uri.UnescapeDataString(value.Replace('+', ' ')));
            }
        }

        public static string Quote(string text)
        {
            return Newtonsoft.Json.JsonConvert.ToString(text ?? "");
        }

        private static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 204: return "No Content";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                case 409: return "Conflict";
                default: return status >= 500 ? "Internal Server Error" : "Status";
            }
        }

        /// <summary>
        /// The certificate of the given PKCS#12 file, or a new self-signed one for CN=localhost
        /// (saved to saveTo with the password when given).
        /// </summary>
        public static X509Certificate2 LoadOrCreateCertificate(string p12File, string password, string saveTo = null)
        {
            if (!string.IsNullOrEmpty(p12File))
                return new X509Certificate2(p12File, password, X509KeyStorageFlags.Exportable);

            var random = new SecureRandom();
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair keys = generator.GenerateKeyPair();
            var name = new X509Name("CN=localhost");
            var cg = new X509V3CertificateGenerator();
            cg.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            cg.SetIssuerDN(name);
            cg.SetSubjectDN(name);
            cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cg.SetNotAfter(DateTime.UtcNow.AddYears(1));
            cg.SetPublicKey(keys.Public);
            Org.BouncyCastle.X509.X509Certificate cert = cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random));

            var store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("server", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(cert) });
            using (var data = new MemoryStream())
            {
                store.Save(data, (password ?? "").ToCharArray(), random);
                if (!string.IsNullOrEmpty(saveTo))
                    File.WriteAllBytes(saveTo, data.ToArray());
                return new X509Certificate2(data.ToArray(), password ?? "", X509KeyStorageFlags.Exportable);
            }
        }
    }
}
