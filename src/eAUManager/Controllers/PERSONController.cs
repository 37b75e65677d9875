/*
 * Serves employee person records as JSON to a DevExtreme-based front end, and passes the statutory
 * insurer list to the Index view. GetPersons and GetDetails project tblPERSON rows into
 * PersonView. Update runs a fixed chain of checks and saves only when all of them pass. The three
 * history actions first resolve the person's PersonalNoAlpha from the numeric Id, then query the
 * matching history table by that key. All actions share the EAUdb context from the base
 * controller, which Dispose releases.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using eAU_Entity.EntityFramework;
using eAU_Manager.core;
using eAU_Manager.Filter;
using eAU_Manager.Models;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace eAU_Manager.Controllers
{
  [BrabeniaAuthorize]
  public class PERSONController : EAUdbController
  {
    //
    // GET: /PERSON/
    [HttpGet]
    public ActionResult Index()
    {
      // The insurers are ordered by short name and become the view's model, with BN exposed as
      // Betriebsnummer.
      var result = new List<HealthInsuranceView>();

      result.AddRange(EAUdb.tblHEALTH_INSURANCE.OrderBy(t => t.Kurzbezeichnung)
        .Select(t => new eAU_Manager.Models.HealthInsuranceView()
        {
          Kurzbezeichnung = t.Kurzbezeichnung,
          Betriebsnummer = t.BN
        }).ToList());

      return View(result);
    }

    [HttpGet]
    public ActionResult GetPersons(DataSourceLoadOptions loadOptions)
    {
      // ToList loads every person row into memory, so DataSourceLoader then filters, sorts and
      // pages that list in memory rather than in SQL. Gender is always sent as "X" and Nationality
      // as an empty string.
      var views = EAUdb.tblPERSONs.AsNoTracking()
                  .Select(p => new PersonView {
                      Id = p.Id,
                      Firstname = p.Firstname,
                      Surname = p.Surname,
                      NamePrefix = p.NamePrefix,
                      NameAffix = p.NameAffix,
                      NameTitel = p.NameTitel,
                      SocialSecurityNumber = p.SocialSecurityNumber,
                      Birthname = p.Birthname,
                      Birthplace = p.Birthplace,
                      Birthday = p.Birthday,
                      DateOfEntry = p.DateOfEntry,
                      DateOfTermination = p.DateOfTermination,
                      HealthInsuranceBN = p.HealthInsuranceBN,
                      PersonalNoAlpha = p.PersonalNoAlpha,
                      Gender = "X",             // tblPERSON.Gender Spalte gibt es nicht mehr
                      Nationality = string.Empty,
                      LastSyncEAP = p.LastSyncEAP,
                      CompanyNumber = p.CompanyNumber
                  }).ToList();

      // The serialized loader result goes out as raw JSON content instead of through MVC's
      // JsonResult.
      return Content(JsonConvert.SerializeObject(DataSourceLoader.Load(views, loadOptions)), "application/json");
    }

    [HttpGet]
    public ActionResult GetDetails(int Id)
    {
      // This placeholder is returned when no person matches Id, so the client always gets an
      // object: Id 0, empty strings and the current time in every date field.
      PersonView personView = new PersonView()
      {
        Id = 0,
        Firstname = "",
        Surname = "",
        NamePrefix = "",
        NameAffix = "",
        NameTitel = "",
        SocialSecurityNumber = "",
        Birthname = "",
        Birthplace = "",
        Birthday = DateTime.Now,
        DateOfEntry = DateTime.Now,
        DateOfTermination = DateTime.Now,
        HealthInsuranceBN = "",
        PersonalNoAlpha = string.Empty,
        Gender = "X",           // tblPERSON.Gender Spalte gibt es nicht mehr
        Nationality = string.Empty,
        LastSyncEAP = DateTime.Now,
        CompanyNumber = ""
      };

      tblPERSON person = EAUdb.tblPERSONs.Where(per => per.Id == Id).FirstOrDefault();

      if (person != null)
      {
        // Unlike GetPersons, this sends Nationality as "X" rather than an empty string.
        personView = new PersonView()
        {
          Id = person.Id,
          Firstname = person.Firstname,
          Surname = person.Surname,
          NamePrefix = person.NamePrefix,
          NameAffix = person.NameAffix,
          NameTitel = person.NameTitel,
          SocialSecurityNumber = person.SocialSecurityNumber,
          Birthname = person.Birthname,
          Birthplace = person.Birthplace,
          Birthday = person.Birthday,
          DateOfEntry = person.DateOfEntry,
          DateOfTermination = person.DateOfTermination,
          HealthInsuranceBN = person.HealthInsuranceBN,
          PersonalNoAlpha = person.PersonalNoAlpha,
          Gender = "X",           // tblPERSON.Gender Spalte gibt es nicht mehr
          Nationality = "X",      // tblPERSON.Nationality Spalte gibt es nicht mehr
          LastSyncEAP = person.LastSyncEAP,
          CompanyNumber = person.CompanyNumber
        };
      }

      return Content(JsonConvert.SerializeObject(personView), "application/json");
    }

    [HttpPost]
    public ActionResult Update(PersonView personDetails)
    {
      // The result starts as success (Code 0), and each failing step overwrites Code and Text and
      // returns early. The codes are 11 not found, 20 failed core check, 15 missing birthplace, 12
      // bad social security number, 14 company number belongs to an insurer, 16 unknown insurer
      // and 13 invalid company number.
      ErrorResultView result = new ErrorResultView()
      {
        Code = 0,
        Text = "Die Person wurde erfolgreich geändert."
      };

      // Find returns the tracked entity, so the field assignments below are written by the
      // SaveChanges at the end.
      tblPERSON tp = EAUdb.tblPERSONs.Find(personDetails.Id);

      if (tp == null)
      {
        result.Code = 11;
        result.Text = "Die Person wurde nicht gefunden.";

        return Content(JsonConvert.SerializeObject(result), "application/json");
      }

      // Null becomes empty so that Trim cannot throw, and the core checks see the trimmed value.
      // The same pattern follows for Surname, Birthname and Birthplace.
      if (String.IsNullOrEmpty(personDetails.Firstname))
      {
        personDetails.Firstname = string.Empty;
      }

      personDetails.Firstname = personDetails.Firstname.Trim();

      if (String.IsNullOrEmpty(personDetails.Surname))
      {
        personDetails.Surname = string.Empty;
      }

      personDetails.Surname = personDetails.Surname.Trim();

      if (String.IsNullOrEmpty(personDetails.Birthname))
      {
        personDetails.Birthname = string.Empty;
      }

      personDetails.Birthname = personDetails.Birthname.Trim();

      if (String.IsNullOrEmpty(personDetails.Birthplace))
      {
        personDetails.Birthplace = string.Empty;
      }

      personDetails.Birthplace = personDetails.Birthplace.Trim();

      // Each Kernpruefung call is treated as signalling failure by throwing, and the exception
      // message goes to the client. Because the calls run in sequence, only the first failing
      // check is reported, so reordering them changes which error the user sees.
      try
      {
        Kernpruefung.DXAU_200(personDetails.Firstname);
        Kernpruefung.DXAU_202(personDetails.Firstname);
        Kernpruefung.DXAU_204(personDetails.Firstname);
        Kernpruefung.DXAU_206(personDetails.Firstname);
        Kernpruefung.DXAU_208(personDetails.Firstname);
        Kernpruefung.DXAU_210(personDetails.Firstname);
        Kernpruefung.DXAU_212(personDetails.Firstname, personDetails.Surname);
        Kernpruefung.DXAU_214(personDetails.Firstname, personDetails.Surname);
        Kernpruefung.DXAU_216(personDetails.Firstname);

        Kernpruefung.DXAU_220(personDetails.Surname);
        Kernpruefung.DXAU_222(personDetails.Surname);
        Kernpruefung.DXAU_224(personDetails.Surname);
        Kernpruefung.DXAU_226(personDetails.Surname);
        Kernpruefung.DXAU_228(personDetails.Surname);
        Kernpruefung.DXAU_230(personDetails.Surname);
        Kernpruefung.DXAU_232(personDetails.Surname);
        Kernpruefung.DXAU_234(personDetails.Surname);
        Kernpruefung.DXAU_236(personDetails.Surname);

        Kernpruefung.DXAU_250(personDetails.Birthname);
        Kernpruefung.DXAU_252(personDetails.Birthname);
        Kernpruefung.DXAU_254(personDetails.Birthname);
        Kernpruefung.DXAU_256(personDetails.Birthname);
        Kernpruefung.DXAU_258(personDetails.Birthname);
        Kernpruefung.DXAU_260(personDetails.Birthname);
        Kernpruefung.DXAU_262(personDetails.Birthname);
        Kernpruefung.DXAU_264(personDetails.Birthname);
        Kernpruefung.DXAU_266(personDetails.Birthname);

        Kernpruefung.DXAU_268(personDetails.Firstname, personDetails.Birthname);
        Kernpruefung.DXAU_269(personDetails.SocialSecurityNumber, personDetails.Birthname);

        Kernpruefung.DXAU_280(personDetails.Birthplace);
        Kernpruefung.DXAU_282(personDetails.Birthplace);
        Kernpruefung.DXAU_284(personDetails.Birthplace);
        Kernpruefung.DXAU_286(personDetails.Birthplace);
        Kernpruefung.DXAU_288(personDetails.Birthplace);
        Kernpruefung.DXAU_290(personDetails.Birthplace);

        Kernpruefung.DXAU_292(personDetails.SocialSecurityNumber, personDetails.Birthplace);

        Kernpruefung.DXAU_410(personDetails.Birthday);
      }
      catch (Exception e)
      {
        result.Code = 20;
        result.Text = "Beim Überprüfen der Personendaten wurde folgender Fehler festgestellt: " + e.Message;

        return Content(JsonConvert.SerializeObject(result), "application/json");
      }

      // Fields are copied onto the tracked entity before the remaining checks run. On the early
      // returns below, SaveChanges is never reached in this action, so nothing is written.
      tp.Firstname = personDetails.Firstname;
      tp.Surname = personDetails.Surname;
      tp.Birthday = personDetails.Birthday;
      tp.Birthname = personDetails.Birthname;
      tp.Birthplace = personDetails.Birthplace;
      tp.DateOfEntry = personDetails.DateOfEntry;
      tp.DateOfTermination = personDetails.DateOfTermination;
      tp.Gender = "X";                          // tblPERSON.Gender Spalte gibt es nicht mehr
      tp.HealthInsuranceBN = personDetails.HealthInsuranceBN;
      tp.LastSyncEAP = personDetails.LastSyncEAP;
      tp.NameAffix = personDetails.NameAffix;
      tp.NamePrefix = personDetails.NamePrefix;
      tp.NameTitel = personDetails.NameTitel;
      tp.Nationality = string.Empty;            // tblPERSON.Nationality Spalte gibt es nicht mehr

      if (String.IsNullOrEmpty(personDetails.SocialSecurityNumber)) // SV-Nummer ist nicht erfasst
      {
        tp.SocialSecurityNumber = string.Empty;

        // This uses the new HealthInsuranceBN assigned above. A BN found in tblHEALTH_INSURANCE
        // marks a statutory insurer.
        if (EAUdb.tblHEALTH_INSURANCE.Where(t => t.BN == tp.HealthInsuranceBN).Any()) // gesetzliche Krankenkasse
        {
          // Birthplace was trimmed earlier, so a value of only spaces counts as missing here.
          if (String.IsNullOrEmpty(tp.Birthplace))
          {
            result.Id = tp.Id;
            result.Code = 15;
            result.Text = "Änderungen werden nicht übernommen, bei gesetzlich versicherten Personen ohne Sozialversicherungsnummer ist der Geburtsort notwendig.";

            return Content(JsonConvert.SerializeObject(result), "application/json");
          }
          else if (String.IsNullOrEmpty(personDetails.Birthname))
            tp.Birthname = personDetails.Surname;
        }
      }
      else  // SV-Nummer ist vorhanden
      {
        // The number is upper-cased before both validation and storage, so a lowercase letter
        // typed by the user is stored in upper case.
        personDetails.SocialSecurityNumber = personDetails.SocialSecurityNumber.ToUpperInvariant();

        // Only a number accepted by CheckSVNumber is stored; otherwise the update stops with code
        // 12.
        if (EAUHelper.CheckSVNumber(personDetails.SocialSecurityNumber))
        {
          tp.SocialSecurityNumber = personDetails.SocialSecurityNumber;
        }
        else
        {
          result.Id = tp.Id;
          result.Code = 12;
          result.Text = "Änderungen werden nicht übernommen, wegen falscher Sozialversicherungsnummer!";

          return Content(JsonConvert.SerializeObject(result), "application/json");
        }
      }

      // The workplace number is rejected if it equals any insurer's own BN or its DAVBN, checked
      // as two separate queries.
      if (EAUdb.tblHEALTH_INSURANCE.Where(t => t.BN == personDetails.CompanyNumber).Any() ||
          EAUdb.tblHEALTH_INSURANCE.Where(t => t.DAVBN == personDetails.CompanyNumber).Any()) // Krankenkasse oder Datenannahmestelle
      {
        result.Id = tp.Id;
        result.Code = 14;
        result.Text = "Änderungen werden nicht übernommen, Betriebsnummer der Betriebsstätte ist ungültig, diese ist die Betriebsnummer einer Krankenkasse oder einer Datenannahmestelle.";

        return Content(JsonConvert.SerializeObject(result), "application/json");
      }

      // "0" marks a privately insured person and skips the lookup. Any other value, for example
      // "123", must match a BN in tblHEALTH_INSURANCE or the update stops with code 16.
      if (personDetails.HealthInsuranceBN != "0")
      {
        if (!EAUdb.tblHEALTH_INSURANCE.Where(t => t.BN == personDetails.HealthInsuranceBN).Any())
        {
          result.Id = tp.Id;
          result.Code = 16;
          result.Text = "Änderungen werden nicht übernommen, die Betriebsnummer der Krankenkasse ist nicht gültig. Bei privat versicherten Personen muss als Betriebsnummer der Krankenkasse die 0 angegeben werden.";

          return Content(JsonConvert.SerializeObject(result), "application/json");
        }
      }

      // The workplace number is assigned only after it passes CheckCompanyNumber, which runs last
      // among the checks.
      if (EAUHelper.CheckCompanyNumber(personDetails.CompanyNumber)) // neue Betriebsnummer ist gültig
      {
        tp.CompanyNumber = personDetails.CompanyNumber;
      }
      else
      {
        result.Id = tp.Id;
        result.Code = 13;
        result.Text = "Änderungen werden nicht übernommen, Betriebsnummer der Betriebsstätte ist ungültig.";

        return Content(JsonConvert.SerializeObject(result), "application/json");
      }

      // This is the only write in Update, reached only after every check above has passed.
      EAUdb.SaveChanges();

      // The Id is returned on success as well, matching the error paths that follow the lookup.
      result.Id = tp.Id;

      return Content(JsonConvert.SerializeObject(result), "application/json");
    }

    /// <summary>
    /// Bound to the "Delete" action name and requiring an anti-forgery token. After removing the
    /// row it redirects to Index rather than returning JSON.
    /// </summary>
    [HttpPost, ActionName("Delete")]
    [ValidateAntiForgeryToken]
    public ActionResult DeleteConfirmed(int id)
    {
      tblPERSON tp = EAUdb.tblPERSONs.Find(id);
      EAUdb.tblPERSONs.Remove(tp);
      EAUdb.SaveChanges();
      return RedirectToAction("Index");
    }

    protected override void Dispose(bool disposing)
    {
      // The context is released only on managed disposal, before the base controller cleans up.
      if (disposing)
      {
        DisposeCtx();
      }
      base.Dispose(disposing);
    }

    [HttpGet]
    public ActionResult GetEntrydateHistory(int personId)
    {
      // History rows are linked by PersonalNoAlpha rather than by the person's Id. If no person
      // matches, this key stays an empty string and the query below filters on that value.
      string personNoAlpha = string.Empty;

      PersonView pv = EAUdb.tblPERSONs.AsNoTracking()
        .Select(p => new PersonView()
        {
          Id = p.Id,
          PersonalNoAlpha = p.PersonalNoAlpha
        }).Where(pe => pe.Id == personId)
        .FirstOrDefault();

      if (pv != null)
      {
        personNoAlpha = pv.PersonalNoAlpha;
      }

      // The Where follows the projection, so it compares the projected PersonNoAlpha, which maps
      // to the PersonalNoAlpha column.
      var history = EAUdb.tblPERSON_HISTORY_ENTRYDATE.AsNoTracking()
        .Select(e => new EntryDateHistoryView()
        {
          Id = e.Id,
          Entry = e.DateOfEntry,
          Leaving = e.DateOfTermination,
          PersonNoAlpha = e.PersonalNoAlpha
        }).Where(e => e.PersonNoAlpha == personNoAlpha).ToList();

      return Content(JsonConvert.SerializeObject(history), "application/json");
    }

    [HttpGet]
    public ActionResult GetHealthinsuranceHistory(int personId)
    {
      string PersonNoAlpha = string.Empty;

      PersonView pv = EAUdb.tblPERSONs.AsNoTracking()
        .Select(p => new PersonView()
        {
          Id = p.Id,
          PersonalNoAlpha = p.PersonalNoAlpha
        }).Where(pe => pe.Id == personId)
        .FirstOrDefault();

      if (pv != null)
      {
        PersonNoAlpha = pv.PersonalNoAlpha;
      }

      var views = new List<HealthinsuranceHistoryView>();

      // Each history row triggers its own insurer lookup, so one query runs per row.
      foreach (tblPERSON_HISTORY_HEALTHINSURANCE hi in EAUdb.tblPERSON_HISTORY_HEALTHINSURANCE.Where(t => t.PersonalNoAlpha == PersonNoAlpha))
      {
        // These defaults stay when the stored BN matches no insurer, for example "0" for private
        // insurance. The row then shows "Privat versichert" with an empty Betriebsnummer.
        var name = "Privat versichert";
        var bn = string.Empty;

        var krankenkasse = EAUdb.tblHEALTH_INSURANCE.Where(t => t.BN == hi.HealthInsuranceBN).FirstOrDefault();

        if (krankenkasse != null)
        {
          name = krankenkasse.Kurzbezeichnung;
          // The BN is shown only when it resolves to a known insurer.
          bn = hi.HealthInsuranceBN;
        }

        var view = new HealthinsuranceHistoryView()
        {
          Id = hi.Id,
          HealthInsuranceName = name,
          Betriebsnummer = bn,
          DateTo = hi.DateTo,
          PersonNoAlpha = hi.PersonalNoAlpha
        };

        views.Add(view);
      }

      return Content(JsonConvert.SerializeObject(views), "application/json");
    }

    [HttpGet]
    public ActionResult GetCompanynumberHistory(int personId)
    {
      var PersonNoAlpha = string.Empty;

      var pv = EAUdb.tblPERSONs.AsNoTracking()
         .Select(p => new PersonView()
         {
           Id = p.Id,
           PersonalNoAlpha = p.PersonalNoAlpha
         })
        .Where(pe => pe.Id == personId)
        .FirstOrDefault();

      if (pv != null)
      {
        PersonNoAlpha = pv.PersonalNoAlpha;
      }

      // This uses the same key resolution as the other history actions. The rows are projected to
      // CompanyNumberHistoryView and filtered on the projected PersonNoAlpha.
      var history = EAUdb.tblPERSON_HISTORY_COMPANYNUMBER.AsNoTracking()
        .Select(e => new CompanyNumberHistoryView()
        {
          Id = e.Id,
          CompanyNo = e.CompanyNumber,
          DateTo = e.DateTo,
          PersonNoAlpha = e.PersonalNoAlpha
        })
        .Where(e => e.PersonNoAlpha == PersonNoAlpha).ToList();

      return Content(JsonConvert.SerializeObject(history), "application/json");
    }
  }
}
