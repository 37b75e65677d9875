/*
 * Lists, shows, creates, edits and deletes sick-leave request rows through the EAUdb context
 * inherited from EAUdbController, with every action behind the BrabeniaAuthorize filter.
 * GetSickleaveRequests feeds the DevExtreme grid: it maps every row of the table into
 * SickleaveRequestView objects in memory and lets DataSourceLoader apply the grid's paging,
 * sorting and filtering to that list. The GET actions for Details, Edit and Delete share one
 * guard: a missing id gives 400 and an unknown id gives 404. Dispose releases the context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using eAU_Entity.EntityFramework;
using DevExtreme.AspNet.Data;
using Newtonsoft.Json;
using eAU_Manager.Models;
using eAU_Manager.Filter;

namespace eAU_Manager.Controllers
{
    [BrabeniaAuthorize]
    public class SickleaveRequestController : EAUdbController
    {
        // GET: /SickleaveRequest/
        public ActionResult Index()
        {
            return View();
        }

        [HttpGet]
        public ActionResult GetSickleaveRequests(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions)
        {
            DbSet<eAU_Entity.EntityFramework.ltblSICKLEAVE_REQUEST> sickleaveRequests = EAUdb.ltblSICKLEAVE_REQUEST;
            List<SickleaveRequestView> sickleaveRequestsView = new List<SickleaveRequestView>();
            // The whole table is enumerated before loadOptions are applied. Filtering and paging
            // happen afterwards on the in-memory list.
            foreach (eAU_Entity.EntityFramework.ltblSICKLEAVE_REQUEST sickleaveRequest in sickleaveRequests)
            {
                SickleaveRequestView sickleaveRequestView = new SickleaveRequestView
                {
                    Id = sickleaveRequest.Id,
                    PersonNoAlpha = sickleaveRequest.PersonalNoAlpha
                };
                // Rows without a linked request body keep RequestNo null. Otherwise RequestNo
                // joins the header's Dateifolgenummer and Empfaengernummer; for example, 17 and 42
                // give "17 / 42".
                if (sickleaveRequest.tblEAU_REQUEST_BODY != null)
                {
                    sickleaveRequestView.RequestNo = sickleaveRequest.tblEAU_REQUEST_BODY.tblEAU_REQUEST_HEADER.Dateifolgenummer + " / " + sickleaveRequest.tblEAU_REQUEST_BODY.tblEAU_REQUEST_HEADER.Empfaengernummer;
                }
                // The count check guarantees that LastOrDefault returns an element. The last
                // element in the collection's enumeration order supplies LastResponseNo.
                if (sickleaveRequest.tblEAU_RESPONSE.Count > 0)
                {
                    tblEAU_RESPONSE response = sickleaveRequest.tblEAU_RESPONSE.LastOrDefault();
                    sickleaveRequestView.LastResponseNo = response.Dateifolgenummer;
                }
                sickleaveRequestView.Created = sickleaveRequest.Created;
                sickleaveRequestView.Begin = sickleaveRequest.Begin;
                sickleaveRequestsView.Add(sickleaveRequestView);
            }
            // The result is serialized with Json.NET and returned as raw JSON content.
            return Content(JsonConvert.SerializeObject(DataSourceLoader.Load(sickleaveRequestsView, loadOptions)), "application/json");
        }

        //
        // GET: /SickleaveRequest/Details/5
        public ActionResult Details(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            ltblSICKLEAVE_REQUEST slr = EAUdb.ltblSICKLEAVE_REQUEST.Find(id);
            if (slr == null)
            {
                return HttpNotFound();
            }
            return View(slr);
        }

        //
        // GET: /SickleaveRequest/Create
        public ActionResult Create()
        {
            return View();
        }

        //
        // POST: /SickleaveRequest/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "Id,PersonalNo,Begin,Created,refSickleave,refEAURequest,refStorno,PersonalNoAlpha")] eAU_Entity.EntityFramework.ltblSICKLEAVE_REQUEST slr)
        {
            // Bind limits model binding to the listed properties. An invalid model re-renders the
            // form with the posted values and their errors.
            if (ModelState.IsValid)
            {
                EAUdb.ltblSICKLEAVE_REQUEST.Add(slr);
                EAUdb.SaveChanges();
                // Redirecting after a successful save sends the browser to the list by GET, so a
                // reload does not post the form again.
                return RedirectToAction("Index");
            }

            return View(slr);
        }

        //
        // GET: /SickleaveRequest/Edit/5
        public ActionResult Edit(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            ltblSICKLEAVE_REQUEST slr = EAUdb.ltblSICKLEAVE_REQUEST.Find(id);
            if (slr == null)
            {
                return HttpNotFound();
            }
            return View(slr);
        }

        //
        // POST: /SickleaveRequest/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "Id,PersonalNo,Begin,Created,refSickleave,refEAURequest,refStorno,PersonalNoAlpha")] ltblSICKLEAVE_REQUEST slr)
        {
            if (ModelState.IsValid)
            {
                // Marks every mapped column modified, so each is written from the posted object.
                EAUdb.Entry(slr).State = EntityState.Modified;
                EAUdb.SaveChanges();
                return RedirectToAction("Index");
            }
            return View(slr);
        }

        //
        // GET: /SickleaveRequest/Delete/5
        public ActionResult Delete(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            ltblSICKLEAVE_REQUEST slr = EAUdb.ltblSICKLEAVE_REQUEST.Find(id);
            if (slr == null)
            {
                return HttpNotFound();
            }
            return View(slr);
        }

        //
        // POST: /SickleaveRequest/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            // ActionName("Delete") lets this POST answer the same URL as the GET confirmation
            // page. The method needs a different name because both take only an id.
            ltblSICKLEAVE_REQUEST slr = EAUdb.ltblSICKLEAVE_REQUEST.Find(id);
            EAUdb.ltblSICKLEAVE_REQUEST.Remove(slr);
            EAUdb.SaveChanges();
            return RedirectToAction("Index");
        }

        protected override void Dispose(bool disposing)
        {
            // The context is released through DisposeCtx only on explicit disposal, before the
            // base controller disposes.
            if (disposing)
            {
                DisposeCtx();
            }

            base.Dispose(disposing);
        }
    }
}
