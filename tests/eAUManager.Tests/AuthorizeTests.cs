using eAU_Manager.Controllers;
using eAUManager.Tests.Harness;
using Xunit;

namespace eAUManager.Tests
{
    /// <summary>BrabeniaAuthorize: a signed-out request never reaches the action.</summary>
    public class AuthorizeTests
    {
        [Fact]
        public void SignedOutPagesGoToTheLoginAndAjaxCallsGetABare401()
        {
            // The action would fail on the missing session; the filter stops the request before it.
            Reply page = Site.Run(new PERSONController(), "Index", signedIn: false);
            Assert.Equal(401, page.Status);
            Assert.False(page.Context.FakeResponse.SuppressFormsAuthenticationRedirect);
            Assert.Null(page.Redirect);

            Reply ajax = Site.Run(new PERSONController(), "GetPersons", signedIn: false, ajax: true);
            Assert.Equal(401, ajax.Status);
            Assert.Equal("Request is not authenticated.", ajax.Context.FakeResponse.StatusDescription);
            Assert.True(ajax.Context.FakeResponse.SuppressFormsAuthenticationRedirect);
        }
    }
}
