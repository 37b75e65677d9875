/*
 * Authorization filter that, for AJAX requests failing authorization, returns a bare 401 with a
 * status text instead of the login page; all other requests get the standard AuthorizeAttribute
 * handling.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace eAU_Manager.Filter
{
    public class BrabeniaAuthorizeAttribute : AuthorizeAttribute
    {
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            // IsAjaxRequest looks for the X-Requested-With header, so client scripts must send it
            // to receive the 401 rather than login HTML.
            if (filterContext.HttpContext.Request.IsAjaxRequest())
            {
                filterContext.Result = new HttpStatusCodeResult(401, "Request is not authenticated.");
                // Otherwise forms authentication turns the 401 into the redirect to the login page.
                filterContext.HttpContext.Response.SuppressFormsAuthenticationRedirect = true;
            }
            else
            {
                base.HandleUnauthorizedRequest(filterContext);
            }
        }
    }
}
