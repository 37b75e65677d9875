/*
 * A Web API JSON formatter that indents its output and always labels responses as
 * application/json, whatever media type negotiation picked.
 */
using System;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web.Http;
using Newtonsoft.Json;
using System.Net.Http;

namespace Brabenia.TimeCard.TerminalServer
{
    public class BrowserJsonFormatter : JsonMediaTypeFormatter
    {
        public BrowserJsonFormatter()
        {
            this.SerializerSettings.Formatting = Formatting.Indented;
        }

        public override void SetDefaultContentHeaders(Type type, HttpContentHeaders headers, MediaTypeHeaderValue mediaType)
        {
            base.SetDefaultContentHeaders(type, headers, mediaType);
            // This runs after the base so it wins, and the new header carries no charset
            // parameter.
            headers.ContentType = new MediaTypeHeaderValue("application/json");
        }
    }
}
