/*
 * Serves the eAU response page and the JSON feed for its DevExtreme grid. Get walks the response
 * table in descending Id order and copies each row field by field into a fresh tblEAU_RESPONSE
 * instance. The copied fields are grouped as header, body, contact person, employee and incapacity
 * data. The list of copies goes to DataSourceLoader, which applies the grid's filtering, sorting
 * and paging in memory before the result is serialized as JSON.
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
    public class EAUResponseController : EAUdbController
    {

        public ActionResult Index()
        {
            ViewBag.PageName = "eAU Antworten";
            return View();
        }

        [HttpGet]
        public ActionResult Get(DataSourceLoadOptions loadOptions)
        {

            // Holds copies rather than the queried entities, so what is serialized is exactly the
            // set of properties assigned below.
            List<tblEAU_RESPONSE> EAUResponses = new List<tblEAU_RESPONSE>();

            // The descending sort is part of the query, so rows arrive with the highest Id first
            // and keep that order in the list unless the grid sorts otherwise.
            foreach (tblEAU_RESPONSE EAUResponse in EAUdb.tblEAU_RESPONSE.OrderByDescending(t => t.Id))
            {
                // A property of tblEAU_RESPONSE that is not assigned in this initializer keeps
                // whatever the constructor gives it and is never read from the stored row. A new
                // column must therefore also be added here before it can reach the grid.
                tblEAU_RESPONSE response = new tblEAU_RESPONSE()
                {
                    // Header
                    Id = EAUResponse.Id,
                    Created = EAUResponse.Created,
                    Verfahrensmerkmal = EAUResponse.Verfahrensmerkmal,
                    Versionsnummer = EAUResponse.Versionsnummer,
                    AbsendernummerHeader = EAUResponse.AbsendernummerHeader,
                    EmpfaengernummerHeader = EAUResponse.EmpfaengernummerHeader,
                    Datum_Erstellung = EAUResponse.Datum_Erstellung,
                    Dateifolgenummer = EAUResponse.Dateifolgenummer,
                    // Body
                    Produkt_Identifier = EAUResponse.Produkt_Identifier,
                    Modifikations_Identifier = EAUResponse.Modifikations_Identifier,
                    Datensatz_ID = EAUResponse.Datensatz_ID,
                    Aktenzeichen_Verursacher = EAUResponse.Aktenzeichen_Verursacher,
                    AbsendernummerBody = EAUResponse.AbsendernummerBody,
                    EmpfaengernummerBody = EAUResponse.EmpfaengernummerBody,
                    Stornokennzeichen = EAUResponse.Stornokennzeichen,
                    Dateifolgenummer_Original = EAUResponse.Dateifolgenummer_Original,
                    Datensatz_ID_Ursprungsm = EAUResponse.Datensatz_ID_Ursprungsm,
                    Betriebsnummer_Verursacher = EAUResponse.Betriebsnummer_Verursacher,
                    Referenz_ID = EAUResponse.Referenz_ID,
                    // Ansprechpartner
                    Ansp_Geschlecht = EAUResponse.Ansp_Geschlecht,
                    Ansp_Name = EAUResponse.Ansp_Name,
                    Ansp_Name1 = EAUResponse.Ansp_Name1,
                    Ansp_Name2 = EAUResponse.Ansp_Name2,
                    Ansp_Name3 = EAUResponse.Ansp_Name3,
                    Ansp_Telefon = EAUResponse.Ansp_Telefon,
                    Ansp_FAX = EAUResponse.Ansp_FAX,
                    Ansp_Email = EAUResponse.Ansp_Email,
                    Ansp_PLZ = EAUResponse.Ansp_PLZ,
                    Ansp_Ort = EAUResponse.Ansp_Ort,
                    Ansp_Strasse = EAUResponse.Ansp_Strasse,
                    Ansp_Haus_Nr = EAUResponse.Ansp_Haus_Nr,
                    // Mitarbeiter
                    MA_Geschlecht = EAUResponse.MA_Geschlecht,
                    MA_Vorname = EAUResponse.MA_Vorname,
                    MA_Familienname = EAUResponse.MA_Familienname,
                    MA_VSNR = EAUResponse.MA_VSNR,
                    // Arbeitsunfähigkeit
                    AU_ab_AG = EAUResponse.AU_ab_AG,
                    AU_seit = EAUResponse.AU_seit,
                    AU_voraussichtlich_bis = EAUResponse.AU_voraussichtlich_bis,
                    AU_festgestellt_am = EAUResponse.AU_festgestellt_am,
                    AU_Kennzeichen = EAUResponse.AU_Kennzeichen,
                    AU_Arbeitsunfall = EAUResponse.AU_Arbeitsunfall,
                    AU_D_Arzt_zugewiesen = EAUResponse.AU_D_Arzt_zugewiesen,
                    AU_Sonstiger_Unfall = EAUResponse.AU_Sonstiger_Unfall,
                    AU_Aufnahmetag = EAUResponse.AU_Aufnahmetag,
                    AU_Dauer_der_KH = EAUResponse.AU_Dauer_der_KH,
                    AU_Erstbescheinigung = EAUResponse.AU_Erstbescheinigung,
                    AU_Folgebescheinigung = EAUResponse.AU_Folgebescheinigung,
                };
                EAUResponses.Add(response);
            }

            // Paging and filtering run only after every response row has been copied, so each call
            // reads the whole table whatever page is requested.
            return Content(JsonConvert.SerializeObject(DataSourceLoader.Load(EAUResponses, loadOptions)), "application/json");
        }
    }
}
