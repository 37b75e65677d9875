using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNet.SignalR.Client.Http;

namespace Brabenia.TimeCard.TcDbMgr.Utils
{
    /// <summary>
    /// The SignalR client transport of the change notifications to the local web terminal's hub.
    /// The web terminal runs with a certificate of its own IIS binding, which no authority vouches
    /// for: a server certificate is taken when it is valid, or when it is one of the binding's
    /// certificates (by hash) and the request goes to the binding's port.
    /// </summary>
    public class tcCustomDefaultHttpClient : DefaultHttpClient
    {
        private readonly string port;
        private readonly List<string> validCerts;

        public tcCustomDefaultHttpClient(string port, IEnumerable<string> validCerts)
        {
            this.port = port;
            this.validCerts = (validCerts ?? Enumerable.Empty<string>()).Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()).ToList();
        }

        protected override HttpMessageHandler CreateHandler()
        {
            HttpMessageHandler handler = base.CreateHandler();
            if (handler is WebRequestHandler webRequestHandler)
                webRequestHandler.ServerCertificateValidationCallback = ValidateServerCertificate;
            // Mono's WebRequestHandler does not call its own callback, only the process-wide one;
            // the check lets nothing through that the default check refuses, but the binding's
            // certificates on the binding's port.
            if (Type.GetType("Mono.Runtime") != null)
                ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
            return handler;
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
                return true;
            if (certificate == null)
                return false;

            HttpWebRequest request = sender as HttpWebRequest;
            if (request == null || request.RequestUri.Port.ToString() != port)
                return false;

            string hash = certificate.GetCertHashString();
            return validCerts.Any(c => string.Equals(c, hash, StringComparison.OrdinalIgnoreCase));
        }
    }
}
