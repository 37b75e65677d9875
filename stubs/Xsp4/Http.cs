// Stand-in for xsp4 (see Program.cs): the request and response as they cross into the site's application
// domain, and the reading of an HTTP/1.1 request from a connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Xsp4StandIn
{
    [Serializable]
    public class RequestData
    {
        public string Verb;
        public string RawUrl;
        public string Protocol;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body = new byte[0];
        public string LocalAddress;
        public int LocalPort;
        public string RemoteAddress;
        public int RemotePort;

        /// <summary>The path of the raw URL, without the query.</summary>
        public string RawPath => RawUrl.IndexOf('?') >= 0 ? RawUrl.Substring(0, RawUrl.IndexOf('?')) : RawUrl;

        /// <summary>The query of the raw URL, without '?'.</summary>
        public string Query => RawUrl.IndexOf('?') >= 0 ? RawUrl.Substring(RawUrl.IndexOf('?') + 1) : "";

        public string Header(string name)
        {
            foreach (string[] header in Headers)
            {
                if (header[0].Equals(name, StringComparison.OrdinalIgnoreCase))
                    return header[1];
            }
            return null;
        }
    }

    [Serializable]
    public class ResponseData
    {
        public int Status = 200;
        public string StatusDescription = "OK";
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body = new byte[0];
    }

    static class HttpReader
    {
        /// <summary>The request line, the headers and a body of Content-Length bytes; null when the connection closes first.</summary>
        public static RequestData Read(Stream stream)
        {
            string requestLine = ReadLine(stream);
            if (string.IsNullOrEmpty(requestLine))
                return null;
            string[] parts = requestLine.Split(' ');
            if (parts.Length != 3)
                throw new InvalidDataException("Bad request line: " + requestLine);
            var request = new RequestData { Verb = parts[0], RawUrl = parts[1], Protocol = parts[2] };

            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers.Add(new[] { line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim() });
            }

            // Only a Content-Length body is read here, so a request that sends its body with
            // Transfer-Encoding: chunked reaches the site with an empty Body and the chunks stay
            // unread on the connection, whereas HTTP/1.1 requires a server to decode chunked
            // bodies.
            if (int.TryParse(request.Header("Content-Length"), out int length) && length > 0)
            {
                request.Body = new byte[length];
                int read = 0;
                while (read < length)
                {
                    int n = stream.Read(request.Body, read, length - read);
                    if (n <= 0)
                        throw new EndOfStreamException();
                    read += n;
                }
            }
            return request;
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n')
                    break;
                if (b != '\r')
                    bytes.Add((byte)b);
            }
            if (b < 0 && bytes.Count == 0)
                return null;
            return Encoding.ASCII.GetString(bytes.ToArray());
        }
    }
}
