using System.Web.Mvc;

namespace eAU_Manager
{
    /// <summary>
    /// The global filters: unhandled errors of controllers outside EAUdbController's own handling
    /// show Views/Shared/Error. Access is checked per controller (BrabeniaAuthorize), as the login
    /// page (Home) must stay open.
    /// </summary>
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
