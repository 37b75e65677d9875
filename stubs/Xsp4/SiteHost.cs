// Stand-in for xsp4 (see Program.cs): the object in the site's application domain that runs each request
// through System.Web (HttpRuntime.ProcessRequest) with a worker request over the data read from the
// connection, and gives back what the site answered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Xsp4StandIn
{
    public class SiteHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            // Lives as long as the domain.
            return null;
        }

        /// <summary>
        /// Runs the request on a thread of its own in the site's domain, as xsp4 runs it on a thread
        /// of the site: what the site leaves in the thread's call context (objects of its own types)
        /// ends with that thread and does not travel back with the answer to the server's domain,
        /// which can't load the site's assemblies.
        /// </summary>
        public ResponseData Process(RequestData request)
        {
            var worker = new WorkerRequest(request);
            new Thread(() => HttpRuntime.ProcessRequest(worker)) { IsBackground = true }.Start();
            worker.Done.WaitOne();
            return worker.Response;
        }
    }

    /// <summary>
    /// What System.Web asks of the web server for one request: the request's line, headers and body, the
    /// site's paths, and where the status, headers and body of the answer go.
    /// </summary>
    class WorkerRequest : HttpWorkerRequest
    {
        private readonly RequestData request;
        private readonly MemoryStream body = new MemoryStream();
        private readonly string path;

        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public readonly ResponseData Response = new ResponseData();

        public WorkerRequest(RequestData request)
        {
            this.request = request;
            path = Uri.UnescapeDataString(request.RawPath);
        }

        public override string GetUriPath() => path;
        public override string GetQueryString() => request.Query;
        public override byte[] GetQueryStringRawBytes() => Encoding.ASCII.GetBytes(request.Query);
        public override string GetRawUrl() => request.RawUrl;
        public override string GetHttpVerbName() => request.Verb;
        public override string GetHttpVersion() => request.Protocol;
        public override string GetRemoteAddress() => request.RemoteAddress;
        public override int GetRemotePort() => request.RemotePort;
        public override string GetLocalAddress() => request.LocalAddress;
        public override int GetLocalPort() => request.LocalPort;
        public override string GetServerName() => request.LocalAddress;

        public override string GetAppPath() => HttpRuntime.AppDomainAppVirtualPath;
        public override string GetAppPathTranslated() => HttpRuntime.AppDomainAppPath;
        public override string GetFilePath() => path;
        public override string GetFilePathTranslated() => MapPath(path);
        public override string GetPathInfo() => "";

        /// <summary>A path of the site ("/Content/site.css") as a file below the site's folder.</summary>
        public override string MapPath(string virtualPath)
        {
            string appPath = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
            string relative = virtualPath.StartsWith(appPath, StringComparison.OrdinalIgnoreCase) ? virtualPath.Substring(appPath.Length) : virtualPath;
            relative = relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(HttpRuntime.AppDomainAppPath, relative);
        }

        public override string GetKnownRequestHeader(int index) => request.Header(GetKnownRequestHeaderName(index));

        public override string GetUnknownRequestHeader(string name) => request.Header(name);

        public override string[][] GetUnknownRequestHeaders()
        {
            var unknown = new List<string[]>();
            foreach (string[] header in request.Headers)
            {
                if (GetKnownRequestHeaderIndex(header[0]) < 0)
                    unknown.Add(header);
            }
            return unknown.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() => request.Body;
        public override int GetPreloadedEntityBodyLength() => request.Body.Length;
        public override int GetTotalEntityBodyLength() => request.Body.Length;
        public override bool IsEntireEntityBodyIsPreloaded() => true;
        public override int ReadEntityBody(byte[] buffer, int size) => 0;

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Response.Status = statusCode;
            Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            Response.Headers.Add(new[] { GetKnownResponseHeaderName(index), value });
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Response.Headers.Add(new[] { name, value });
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            body.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                Copy(file, offset, length);
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            using (var file = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read))
                Copy(file, offset, length);
        }

        private void Copy(FileStream file, long offset, long length)
        {
            file.Seek(offset, SeekOrigin.Begin);
            byte[] buffer = new byte[81920];
            long left = length < 0 ? file.Length - offset : length;
            int n;
            while (left > 0 && (n = file.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
            {
                body.Write(buffer, 0, n);
                left -= n;
            }
        }

        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            Finish();
        }

        /// <summary>
        /// System.Web answers a request that failed before its application ran (an error in the
        /// configuration or at the application's start) by flushing the error page and closing the
        /// connection, without EndOfRequest: the answer is complete then too.
        /// </summary>
        public override void CloseConnection()
        {
            Finish();
        }

        private void Finish()
        {
            lock (body)
            {
                if (Done.WaitOne(0))
                    return;
                Response.Body = body.ToArray();
                Done.Set();
            }
        }
    }
}
