// Stand-in for DevExtreme.AspNet.Mvc's CldrDataScriptBuilder, which NuGet does not serve: a script
// that hands the CLDR data (JSON files of the cldr-data layout: supplemental/*.json and
// main/<locale>/*.json under one folder of the site) to Globalize.load, for the locales asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Hosting;
using System.Web.Mvc;

namespace DevExtreme.AspNet.Mvc
{
    public class CldrDataScriptBuilder
    {
        private string cldrPath = "~/Content/cldr-data";
        private readonly List<string> locales = new List<string>();

        /// <summary>The folder of the CLDR data, as a site path ("~/...") or a file system path.</summary>
        public CldrDataScriptBuilder SetCldrPath(string path)
        {
            cldrPath = path;
            return this;
        }

        public CldrDataScriptBuilder UseLocales(params string[] names)
        {
            locales.AddRange(names);
            return this;
        }

        public ActionResult Build()
        {
            string folder = MapPath(cldrPath);
            var files = new List<string>();
            files.AddRange(JsonFiles(Path.Combine(folder, "supplemental")));
            foreach (string locale in locales)
                files.AddRange(JsonFiles(Path.Combine(folder, "main", locale)));

            var script = new StringBuilder();
            foreach (string file in files)
                script.Append("Globalize.load(").Append(File.ReadAllText(file).Trim()).Append(");\n");
            return new ContentResult { Content = script.ToString(), ContentType = "application/javascript", ContentEncoding = Encoding.UTF8 };
        }

        private static IEnumerable<string> JsonFiles(string folder)
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
        }

        private static string MapPath(string path)
        {
            if (!path.StartsWith("~", StringComparison.Ordinal))
                return path;
            if (HostingEnvironment.IsHosted)
                return HostingEnvironment.MapPath(path);
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('~', '/'));
        }
    }
}
