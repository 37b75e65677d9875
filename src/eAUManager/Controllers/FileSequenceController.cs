/*
 * Serves the file sequence number page and its data. GetDetails returns one row by Id,
 * GetFileSequence returns all rows, and Update overwrites a stored row's FilesequenceNumber. Reads
 * use AsNoTracking, while Update loads the row through Find so the change is tracked and written
 * by SaveChanges. Each response is Newtonsoft JSON returned as raw content.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using eAU_Entity.EntityFramework;
using eAU_Manager.Filter;
using eAU_Manager.Models;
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
    public class FileSequenceController : EAUdbController
    {
        public ActionResult Index()
        {
            ViewBag.PageName = "Dateifolgenummer";
            ViewBag.IsUpdateAllowed = true;
            return View();
        }

        [HttpGet]
        public ActionResult GetDetails(int Id)
        {
            tblFILESEQUENCENUMBER fileSequenceDetails = new tblFILESEQUENCENUMBER();

            // When no row has this Id, filesequence is null and the response body is the JSON
            // literal null.
            tblFILESEQUENCENUMBER filesequence = EAUdb.tblFILESEQUENCENUMBERs.AsNoTracking().Where(f => f.Id == Id).FirstOrDefault();

            return Content(JsonConvert.SerializeObject(filesequence), "application/json");
        }

        public ActionResult GetFileSequence()
        {
            // The whole table is returned without paging or DataSourceLoader options.
            List<tblFILESEQUENCENUMBER> Filesequences = EAUdb.tblFILESEQUENCENUMBERs.AsNoTracking().ToList();

            return Content(JsonConvert.SerializeObject(Filesequences), "application/json");
        }

        [HttpPost]
        public ActionResult Update(tblFILESEQUENCENUMBER fileSequenceDetails)
        {
            // The result starts as success and switches to ResourceNotFound only when the Id
            // lookup fails. Its Id is set only on success.
            ErrorResultView errorResultView = new ErrorResultView()
            {
                Code = CError.NoError,
                Text = "Die ausgewählte Dateifolgenummer wurde geändert."
            };

            tblFILESEQUENCENUMBER filesequence = EAUdb.tblFILESEQUENCENUMBERs.Find(fileSequenceDetails.Id);
            if (filesequence == null)
            {
                errorResultView.Code = CError.ResourceNotFound;
                errorResultView.Text = "Die Dateifolgenummer wurde nicht gefunden.";
                return Content(JsonConvert.SerializeObject(errorResultView), "application/json");
            }


            // Only the number is taken from the posted object, and any other posted field is
            // ignored.
            filesequence.FilesequenceNumber = fileSequenceDetails.FilesequenceNumber;
            EAUdb.SaveChanges();

            errorResultView.Id = filesequence.Id;
            return Content(JsonConvert.SerializeObject(errorResultView), "application/json");
        }
    }
}
