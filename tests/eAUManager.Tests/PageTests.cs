using System.IO;
using eAU_Manager.Controllers;
using eAUManager.Tests.Harness;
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
        public void LocalizationLoadsTheGermanAndRussianCldrDataOnly()
        {
            string cldr = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Content", "cldr-data");
            try
            {
                Write(Path.Combine(cldr, "supplemental", "likeSubtags.json"), "{\"supplemental\":1}");
                Write(Path.Combine(cldr, "main", "de", "numbers.json"), "{\"de\":1}");
                Write(Path.Combine(cldr, "main", "ru", "numbers.json"), "{\"ru\":1}");
                Write(Path.Combine(cldr, "main", "fr", "numbers.json"), "{\"fr\":1}");

                Reply reply = Site.Run(new LocalizationController(), "CldrData");

                Assert.Equal("application/javascript", reply.ContentType);
                Assert.Equal("Globalize.load({\"supplemental\":1});\nGlobalize.load({\"de\":1});\nGlobalize.load({\"ru\":1});\n", reply.Body);
            }
            finally
            {
                Directory.Delete(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Content"), true);
            }
        }

        private static void Write(string file, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }
    }
}
