/*
 * Runs the grid and form controllers through Site.Run and checks the view each one picks, the
 * ViewBag titles and flags, the bad-request statuses of id-less forms, and the CLDR script that
 * LocalizationController serves. The CLDR test reassembles the script's separate load calls into
 * one JSON tree before querying it.
 */
using System;
using System.Linq;
using eAU_Manager.Controllers;
using eAUManager.Tests.Harness;
using Newtonsoft.Json.Linq;
using Xunit;

namespace eAUManager.Tests
{
    /// <summary>The pages whose grids load their rows later, and the forms that need no row.</summary>
    public class PageTests
    {
        [Fact]
        public void GridPagesComeWithTheirTitle()
        {
            Assert.Equal("eAU Fehler", (string)Site.Run(new ErrorController(), "Index").ViewBag.PageName);
            Assert.Equal("eAU Anfragen", (string)Site.Run(new EAURequestController(), "Index").ViewBag.PageName);
            Assert.Equal("eAU Antworten", (string)Site.Run(new EAUResponseController(), "Index").ViewBag.PageName);
            Assert.Equal("SickleaveRequest/Index", Site.Run(new SickleaveRequestController(), "Index").View);

            Reply fileSequence = Site.Run(new FileSequenceController(), "Index");
            Assert.Equal("FileSequence/Index", fileSequence.View);
            Assert.Equal("Dateifolgenummer", (string)fileSequence.ViewBag.PageName);
            Assert.True((bool)fileSequence.ViewBag.IsUpdateAllowed);
        }

        [Fact]
        public void SickLeaveRequestFormsWithoutIdAreBadRequests()
        {
            Assert.Equal("SickleaveRequest/Create", Site.Run(new SickleaveRequestController(), "Create").View);
            // Details, Edit and Delete get no id route value, so each answers 400.
            Assert.Equal(400, Site.Run(new SickleaveRequestController(), "Details").Status);
            Assert.Equal(400, Site.Run(new SickleaveRequestController(), "Edit").Status);
            Assert.Equal(400, Site.Run(new SickleaveRequestController(), "Delete").Status);
        }

        [Fact]
        public void TheTestConsoleOpens()
        {
            Assert.Equal("Testkonsole/Index", Site.Run(new TestkonsoleController(), "Index").View);
        }

        [Fact]
        public void LocalizationLoadsTheSitesGermanAndRussianCldrData()
        {
            Reply reply = Site.Run(new LocalizationController(), "CldrData");

            Assert.Equal("application/javascript", reply.ContentType);
            // One Globalize.load per file of the site's Content/cldr-data (the build copies it beside the tests).
            var data = new JObject();
            // Splitting at each ");\n" leaves one Globalize.load call per piece, minus its
            // closing; RemoveEmptyEntries drops the empty piece after the final separator.
            foreach (string load in reply.Body.Split(new[] { ");\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                Assert.StartsWith("Globalize.load({", load);
                // Stripping "Globalize.load(" leaves the bare JSON object. Every file is merged
                // into one tree, so paths from different files can be queried together.
                data.Merge(JObject.Parse(load.Substring("Globalize.load(".Length)));
            }
            // Joining both likely-subtag values with '|' lets a single assert report the German
            // and the Russian value at once.
            Assert.Equal("de-Latn-DE|ru-Cyrl-RU", data.SelectToken("supplemental.likelySubtags.de") + "|" + data.SelectToken("supplemental.likelySubtags.ru"));
            // main must hold exactly de and ru, in that order, so no other locale was served.
            Assert.Equal(new[] { "de", "ru" }, ((JObject)data["main"]).Properties().Select(p => p.Name));
            // One value from each locale's main data: the German decimal separator here, and the
            // Russian genitive name of the first month below.
            Assert.Equal(",", (string)data.SelectToken("main.de.numbers['symbols-numberSystem-latn'].decimal"));
            Assert.Equal("января", (string)data.SelectToken("main.ru.dates.calendars.gregorian.months.format.wide['1']"));
        }
    }
}
