using DevExtreme.AspNet.Mvc;
using System.Web.Mvc;

namespace eAU_Manager.Controllers
{
    /// <summary>
    /// Provides CLDR data for the application.
    /// </summary>
    public class LocalizationController : Controller
    {
        /// <summary>
        /// Provides CLDR data stored in the ~/Content/cldr-data folder of the application.
        /// </summary>
        public ActionResult CldrData()
        {
            // Only the "de" and "ru" locales are loaded. Another locale needs its data under
            // ~/Content/cldr-data and must be listed here.
            return new CldrDataScriptBuilder()
                .SetCldrPath("~/Content/cldr-data")
                .UseLocales("de", "ru")
                .Build();
        }
    }
}
