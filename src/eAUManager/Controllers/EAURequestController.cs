/*
 * Serves the eAU request page and the JSON feed for its DevExtreme grid. Get loads every request
 * header and turns each body row under a header into one flat EAURequestView. That row also
 * carries the header's sender number, receiver number and file sequence number. The rows are
 * ordered by body Id, newest first, and DataSourceLoader then applies the grid's filtering,
 * sorting and paging to that in-memory list.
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
    public class EAURequestController : EAUdbController
    {

        public ActionResult Index()
        {
            ViewBag.PageName = "eAU Anfragen";
            return View();
        }

        [HttpGet]
        public ActionResult Get(DataSourceLoadOptions loadOptions)
        {

            // All headers are loaded up front, so the grid's load options take effect only after
            // every view row has been built in memory.
            List<tblEAU_REQUEST_HEADER> EAURequests = EAUdb.tblEAU_REQUEST_HEADER.ToList();

            List<EAURequestView> EAURequestsView = new List<EAURequestView>();

            // A header with three body rows yields three view rows sharing the header's
            // Dateifolgenummer, and a header with no body rows yields none.
            foreach (tblEAU_REQUEST_HEADER EAURequest in EAURequests)
            {
                List<tblEAU_REQUEST_BODY> requests = EAURequest.tblEAU_REQUEST_BODY.ToList();
                foreach (tblEAU_REQUEST_BODY request in requests)
                {
                    // The sender and receiver numbers come from two levels. BNAbsender,
                    // BNAnnahmestelle and Dateifolgenummer come from the header, while
                    // Absendernummer, BNKK and Empfaengernummer come from the body row, so BNKK
                    // and Empfaengernummer carry the same body value.
                    EAURequestView eauRequest = new EAURequestView()
                    {
                        Id = request.Id,
                        Created = request.Created,
                        Versionsnummer = request.Versionsnummer,
                        Prod_ID = request.Produkt_Identifier,
                        Mod_ID = request.Modifikations_Identifier,
                        StornoKennzeichen = request.Stornokennzeichen,
                        DatensatzUrsprungsmeldung = request.Datensatz_ID_Ursprungsm,
                        AnspGeschlecht = request.Ansp_Geschlecht,
                        AnspName = request.Ansp_Name,
                        AnspTelefon = request.Ansp_Telefon,
                        AnspFax = request.Ansp_FAX,
                        AnspEMail = request.Ansp_Email,
                        AnspName1 = request.Ansp_Name1,
                        AnspName2 = request.Ansp_Name2,
                        AnspName3 = request.Ansp_Name3,
                        AnspPLZ = request.Ansp_PLZ,
                        AnspOrt = request.Ansp_Ort,
                        AnspStrasse = request.Ansp_Strasse,
                        AnspHausNr = request.Ansp_Haus_Nr,
                        BeginnAUAG = request.AUAG,
                        BNAbsender = EAURequest.Absendernummer,
                        Absendernummer = request.Absendernummer,
                        AktenzeichenVerursacher = request.Aktenzeichen_Verursacher,
                        BNAnnahmestelle = EAURequest.Empfaengernummer,
                        BNKK = request.Empfaengernummer,
                        BNAbrechnungsstelle = request.BBNR_Abrechnungsstelle,
                        BNVerursacher = request.Betriebsnummer_Verursacher,
                        Dateifolgenummer = EAURequest.Dateifolgenummer,
                        Erstelldatum = request.Datum_Erstellung,
                        MANachname = request.MA_Familienname,
                        MAVorname = request.MA_Vorname,
                        MAGeburtsname = request.MA_Geburtsname,
                        MAGeburtsort = request.MA_Geburtsort,
                        MAGeburtsdatum = request.MA_Geburtsdatum,
                        Empfaengernummer = request.Empfaengernummer,
                        MA_VSNR = request.MA_VSNR
                    };
                    EAURequestsView.Add(eauRequest);
                }
            }
            // The highest body Id comes first when the grid sends no sort of its own, and any sort
            // in loadOptions is applied afterwards by DataSourceLoader.
            EAURequestsView = EAURequestsView.OrderByDescending(t => t.Id).ToList();

            return Content(JsonConvert.SerializeObject(DataSourceLoader.Load(EAURequestsView, loadOptions)), "application/json");
        }
    }
}
