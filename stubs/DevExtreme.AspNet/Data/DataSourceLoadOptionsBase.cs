// Stand-in for DevExtreme.AspNet.Data's load options, which NuGet does not serve: what a DevExtreme
// grid asks of a remote data source (filter, sort, paging, total count), and their parsing from the
// request's values (query string or form).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DevExtreme.AspNet.Data
{
    public class SortingInfo
    {
        /// <summary>The member to sort by; a dotted path reaches nested members.</summary>
        public string Selector { get; set; }

        public bool Desc { get; set; }
    }

    public class DataSourceLoadOptionsBase
    {
        public bool RequireTotalCount { get; set; }

        public int Skip { get; set; }

        public int Take { get; set; }

        public SortingInfo[] Sort { get; set; }

        /// <summary>
        /// The filter in DevExtreme's array form: ["field", "op", value], ["field", value] (equals),
        /// ["!", filter], or filters joined by "and"/"or" ([f1, "and", f2, ...]; two filters side by
        /// side mean "and"). Nested arrays are IList, values are string, long, double, bool or null.
        /// </summary>
        public IList Filter { get; set; }
    }

    /// <summary>Fills load options from the request's values, as the grid sends them.</summary>
    internal static class DataSourceLoadOptionsParser
    {
        public static void Parse(DataSourceLoadOptionsBase options, Func<string, string> valueSource)
        {
            options.RequireTotalCount = ParseBool(valueSource("requireTotalCount"));
            options.Skip = ParseInt(valueSource("skip"));
            options.Take = ParseInt(valueSource("take"));

            string sort = valueSource("sort");
            if (!string.IsNullOrEmpty(sort))
            {
                options.Sort = ((JArray)ReadJson(sort))
                    .Select(item => item.Type == JTokenType.String
                        ? new SortingInfo { Selector = (string)item }
                        : new SortingInfo { Selector = (string)item["selector"], Desc = item["desc"] != null && (bool)item["desc"] })
                    .ToArray();
            }

            string filter = valueSource("filter");
            if (!string.IsNullOrEmpty(filter))
                options.Filter = (IList)ToPlain(ReadJson(filter));
        }

        private static bool ParseBool(string text) => text != null && bool.TryParse(text, out bool value) && value;

        private static int ParseInt(string text) => text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;

        /// <summary>Reads JSON with dates left as text: they are converted to the member's type later.</summary>
        private static JToken ReadJson(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        private static object ToPlain(JToken token)
        {
            if (token is JArray array)
                return array.Select(ToPlain).ToList();
            if (token is JValue value)
                return value.Value;
            throw new FormatException("A filter holds arrays and plain values only: " + token);
        }
    }
}
