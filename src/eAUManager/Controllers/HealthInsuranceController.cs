/*
 * Serves the health insurance directory page, a JSON grid feed of all insurers, and an action that
 * refreshes the directory through HealthInsuranceV2.Update. Index shows when the last refresh
 * happened, read from the configuration entry keyed HealthInsuranceUpdate.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using eAU_Entity.EntityFramework;
using eAU_Manager.Filter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Mvc;

namespace eAU_Manager.Controllers
{
    [BrabeniaAuthorize]
    public class HealthInsuranceController : EAUdbController
    {
        [HttpGet]
        public ActionResult Index()
        {
            ViewBag.PageName = "Krankenkassen";
            ViewBag.LastUpdate = "";

            // LastUpdate stays empty when this entry is missing or has no timestamp. Otherwise it
            // shows day.month.year with 24-hour time and seconds.
            tblCONFIGURATION configuration = EAUdb.tblCONFIGURATIONs.Where(t => t.Key == "HealthInsuranceUpdate").FirstOrDefault();
            if (configuration != null)
            {
                if (configuration.TimestampValue.HasValue)
                    ViewBag.LastUpdate = configuration.TimestampValue.Value.ToString("dd.MM.yyyy HH:mm:ss");
            }
            return View();
        }

        [HttpGet]
        public ActionResult Get(DataSourceLoadOptions loadOptions)
        {

            List<tblHEALTH_INSURANCE> healthInsurances = EAUdb.tblHEALTH_INSURANCE.ToList();

            foreach (tblHEALTH_INSURANCE healthInsurance in healthInsurances)
            {
                // A successor number is kept only when it has exactly 8 characters, so a null or
                // 7-character value becomes an empty string. The change is made on the loaded
                // entities before serialization, and Get itself saves nothing.
                if (string.IsNullOrEmpty(healthInsurance.NachfolgeBN) || healthInsurance.NachfolgeBN.Length != 8)
                {
                    healthInsurance.NachfolgeBN = string.Empty;
                }
            }
            
            return Content(JsonConvert.SerializeObject(DataSourceLoader.Load(healthInsurances, loadOptions)), "application/json");
        }

        public ActionResult AutoUpdate()
        {
            string result = "Das Verzeichnis der Krankenkassen wurde erfolgreich aktualisiert";
            // Null or empty from Update means success. Any other text replaces the success message
            // in the JSON string sent back.
            string error = HealthInsuranceV2.Update(EAUdb);

            if (!string.IsNullOrEmpty(error))
            {
                result = error;
            }

            return Content(JsonConvert.SerializeObject(result, Formatting.None), "application/json");
        }
    }
}
