/*
 * Serves the error log page and a JSON grid feed listing each error log entry, newest first, with
 * the name of the person linked to it. For each entry, the first linked sick-leave request
 * supplies a PersonalNoAlpha, which is looked up in the person table.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using eAU_Entity.EntityFramework;
using eAU_Manager.Filter;
using eAU_Manager.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Mvc;

namespace eAU_Manager.Controllers
{
    [BrabeniaAuthorize]
    public class ErrorController : EAUdbController
    {
        public ActionResult Index()
        {
            ViewBag.PageName = "eAU Fehler";
            return View();
        }

        [HttpGet]
        public ActionResult Get(DataSourceLoadOptions loadOptions)
        {

            List<ErrorView> errerViews = new List<ErrorView>();

            foreach (tblERRORLOG error in EAUdb.tblERRORLOGs.OrderByDescending(t => t.Id))
            {
                // Person stays "-" when the entry has no linked sick-leave request or no person
                // matches that request's PersonalNoAlpha. Otherwise it is the first name and
                // surname joined by a space.
                string person = "-";
                ltblSICKLEAVE_REQUEST slr = error.ltblSICKLEAVE_REQUEST.FirstOrDefault();
                if (slr != null)
                {
                    tblPERSON p = EAUdb.tblPERSONs.Where(t => t.PersonalNoAlpha == slr.PersonalNoAlpha).FirstOrDefault();
                    if (p != null)
                        person = p.Firstname + " " + p.Surname;
                }
                ErrorView errorView = new ErrorView()
                {
                    Id = error.Id,
                    Created = error.ErrorDate,
                    Person = person,
                    Description = error.Description
                };
                errerViews.Add(errorView);
            }

            return Content(JsonConvert.SerializeObject(DataSourceLoader.Load(errerViews, loadOptions)), "application/json");
        }
    }
}
