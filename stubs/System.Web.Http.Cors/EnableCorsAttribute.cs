// Stand-in for System.Web.Http.Cors.EnableCorsAttribute (Microsoft.AspNet.WebApi.Cors, which NuGet
// does not serve): the cross-origin policy of a controller or action, given as comma-separated
// lists of origins, request headers and methods, "*" for any.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace System.Web.Http.Cors
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class EnableCorsAttribute : Attribute
    {
        private readonly ISet<string> origins;
        private readonly ISet<string> headers;
        private readonly ISet<string> methods;

        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            if (string.IsNullOrWhiteSpace(origins))
                throw new ArgumentException("At least one origin (or \"*\") is needed.", nameof(origins));
            this.origins = Parse(origins);
            this.headers = Parse(headers);
            this.methods = Parse(methods);
        }

        /// <summary>null for "*" (any), else the listed values, compared without case.</summary>
        private static ISet<string> Parse(string list)
        {
            if (list == null || list.Trim() == "*")
                return null;
            return new HashSet<string>(list.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0), StringComparer.OrdinalIgnoreCase);
        }

        internal bool AllowsOrigin(string origin) => origins == null || origins.Contains(origin);

        /// <summary>Why a preflight request is refused, or null when it is allowed.</summary>
        internal string CheckPreflight(string origin, string method, IEnumerable<string> requestHeaders)
        {
            if (!AllowsOrigin(origin))
                return $"The origin '{origin}' is not allowed.";
            if (methods != null && !methods.Contains(method))
                return $"The method '{method}' is not allowed.";
            string refused = headers == null ? null : requestHeaders.FirstOrDefault(h => !headers.Contains(h));
            return refused == null ? null : $"The request header '{refused}' is not allowed.";
        }

        /// <summary>The origin header of an allowed answer: "*" when any origin may call, else the caller's.</summary>
        internal void AddOriginHeader(HttpResponseMessage response, string origin)
        {
            if (origins == null)
            {
                response.Headers.Add("Access-Control-Allow-Origin", "*");
            }
            else
            {
                response.Headers.Add("Access-Control-Allow-Origin", origin);
                response.Headers.Vary.Add("Origin");
            }
        }
    }
}
