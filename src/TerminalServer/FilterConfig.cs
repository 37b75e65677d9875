/*
 * Adds MVC's HandleErrorAttribute to the global filter collection that is passed in at startup.
 */
using System.Web;
using System.Web.Mvc;

namespace Brabenia.TimeCard.TerminalServer
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
