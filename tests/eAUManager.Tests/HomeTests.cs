/*
 * Drives HomeController and SETTINGSController through Site.Run without a database, checking the
 * views chosen, JSON bodies, status codes and the redirects that failures lead to.
 */
using eAU_Manager.Controllers;
using eAUManager.Tests.Harness;
using Xunit;

namespace eAUManager.Tests
{
    /// <summary>
    /// The start pages that need no database: the login page without a key, the static pages, the version,
    /// and the error pages that EAUdbController.OnException leads to.
    /// </summary>
    public class HomeTests
    {
        [Fact]
        public void WithoutKeyTheLoginShowsUnauthorizedAndSignsNobodyIn()
        {
            // Signed out and with no key in the query, Index renders Unauthorized and adds no
            // cookie, so no sign-in happened.
            Reply reply = Site.Run(new HomeController(), "Index", signedIn: false);

            Assert.Equal("Home/Unauthorized", reply.View);
            Assert.Empty(reply.Context.FakeResponse.Cookies);
        }

        [Fact]
        public void AboutUnauthorizedAndTheVersionAreOpenToAnyone()
        {
            Assert.Equal("Home/About", Site.Run(new HomeController(), "About", signedIn: false).View);
            Assert.Equal("Home/Unauthorized", Site.Run(new HomeController(), "Unauthorized", signedIn: false).View);

            Reply version = Site.Run(new HomeController(), "Version", signedIn: false);
            Assert.Equal("application/json", version.ContentType);
            Assert.Equal("{\"Version\":\"24.04.00.00\"}", version.Body);
        }

        [Fact]
        public void ErrorPagesCarryTheMessage()
        {
            // Site's Parse turns the '+' signs in the query into spaces, so the action receives
            // "Die Datenbank fehlt".
            Reply page = Site.Run(new HomeController(), "Error", "Error=Die+Datenbank+fehlt");
            Assert.Equal("Home/Error", page.View);
            Assert.Equal("Die Datenbank fehlt", (string)page.ViewBag.Error);

            Reply ajax = Site.Run(new HomeController(), "ErrorAjax", "Error=Die+Datenbank+fehlt", ajax: true);
            // The Ajax variant answers 500, with the message as a JSON string whose quotes are
            // part of the body.
            Assert.Equal(500, ajax.Status);
            Assert.Equal("\"Die Datenbank fehlt\"", ajax.Body);
        }

        [Fact]
        public void AFailingActionLeadsToTheErrorPageWithTheInnermostMessage()
        {
            // No eAUWebclient in the session: EAUdb throws, OnException redirects.
            Reply page = Site.Run(new SETTINGSController(), "Index");
            Assert.Equal(302, page.Status);
            // The innermost exception message travels URL-escaped in the Error query value, with
            // its spaces written as %20.
            Assert.Equal("/Home/Error?Error=eau%20is%20null", page.Redirect);
            // A redirect writes nothing, so the body stays empty.
            Assert.Equal("", page.Body);

            Reply ajax = Site.Run(new SETTINGSController(), "Get", ajax: true);
            // An Ajax request is sent to ErrorAjax instead of Error.
            Assert.Equal("/Home/ErrorAjax?Error=eau%20is%20null", ajax.Redirect);
        }
    }
}
