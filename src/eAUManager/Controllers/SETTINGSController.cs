/*
 * Reads and writes the application's settings, treating the first row of tblSETTINGS as the one
 * settings record. Index renders all rows. Get returns the first row as JSON, seeding and saving a
 * default row when the table is empty. Set validates the posted values in a fixed order and copies
 * each accepted value onto the first row. It stops at the first failing check and returns an
 * ErrorResultView whose Code names that check. SaveChanges runs only after every check passes, so
 * a rejected request changes nothing in the database.
 */
using eAU_Entity.EntityFramework;
using eAU_Manager.core;
using eAU_Manager.Filter;
using eAU_Manager.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web.Mvc;

namespace eAU_Manager.Controllers
{
    /// <summary>
    /// Every action here is gated by the BrabeniaAuthorize filter, so unauthorized callers never
    /// reach the settings reads or writes.
    /// </summary>
    [BrabeniaAuthorize()]
    public class SETTINGSController : EAUdbController
    {
        /// <summary>
        /// Passes every row to the view, unlike Get and Set, which use only the first.
        /// </summary>
        public ActionResult Index()
        {
            ViewBag.PageName = "eAU Einstellungen";

            return View(EAUdb.tblSETTINGS.ToList());
        }

        [HttpGet]
        public ActionResult Get()
        {
            tblSETTING setting = EAUdb.tblSETTINGS.FirstOrDefault();

            // The empty-table case inserts and saves defaults, so later reads find a row. Text
            // fields become empty strings, both Geschlecht fields become "X" and
            // MaxDaysBeforeToday becomes 30.
            if (setting == null)
            {
                setting = new tblSETTING
                {
                    Betriebsnummer = string.Empty,
                    BetriebName1 = string.Empty,
                    BetriebName2 = string.Empty,
                    BetriebName3 = string.Empty,
                    BetriebPLZ = string.Empty,
                    BetriebOrt = string.Empty,
                    BetriebStrasse = string.Empty,
                    BetriebHausNr = string.Empty,

                    TechnGeschlecht = "X",
                    TechnName = string.Empty,
                    TechnTelefon = string.Empty,
                    TechnFax = string.Empty,
                    TechnEMail = string.Empty,

                    BetriebsnrAbrechnung = string.Empty,

                    FachGeschlecht = "X",
                    FachName = string.Empty,
                    FachTelefon = string.Empty,
                    FachFax = string.Empty,
                    FachEMail = string.Empty,

                    FachName1 = string.Empty,
                    FachName2 = string.Empty,
                    FachName3 = string.Empty,
                    FachPLZ = string.Empty,
                    FachOrt = string.Empty,
                    FachStrasse = string.Empty,
                    FachHausNr = string.Empty
                    ,
                    MaxDaysBeforeToday = 30,
                    eAU_2_0 = new DateTime(2025, 1, 1)
                };
                EAUdb.tblSETTINGS.Add(setting);
                EAUdb.SaveChanges();
            }
            // Both company-number fields are reported as the billing number, matching how Set
            // stores them. No SaveChanges follows, so this assignment is only in the JSON sent
            // back.
            setting.Betriebsnummer = setting.BetriebsnrAbrechnung;

            return Content(JsonConvert.SerializeObject(setting, Formatting.None), "application/json");
        }

        [HttpPost]
        public ActionResult Set(tblSETTING setting)
        {
            // Starts as the success result, Code 0. Each failing check overwrites Code and Text
            // and returns at once. With several bad fields, the earliest check in this method
            // decides the code. For example, an empty BetriebName1 together with an empty
            // BetriebPLZ yields 10, not 11.
            ErrorResultView result = new ErrorResultView
            {
                Code = 0,
                Text = "Die eAU Einstellungen wurden geändert."
            };

            // MaxDaysBeforeToday is never taken from the posted data. It keeps its stored value,
            // or 30 on this fallback object.
            tblSETTING dbSetting = EAUdb.tblSETTINGS.FirstOrDefault();
            if (dbSetting == null)
            {
                dbSetting = new tblSETTING
                {
                    MaxDaysBeforeToday = 30
                };
            }

            // Rejects, with code 16, a billing number equal to the BN or DAVBN of any health
            // insurance row. This runs before the emptiness check below, so a null number is
            // compared here too.
            if (EAUdb.tblHEALTH_INSURANCE.Where(t => t.BN == setting.BetriebsnrAbrechnung).Any() ||
                EAUdb.tblHEALTH_INSURANCE.Where(t => t.DAVBN == setting.BetriebsnrAbrechnung).Any())
            {
                result.Code = 16;
                result.Text = "Die Betriebsnummer ist nicht gültig, diese ist die Betriebsnummer einer Krankenkasse oder einer Datenannahmestelle.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }

            // An empty number fails with 21 without calling CheckCompanyNumber. A number
            // CheckCompanyNumber rejects also fails with 21. An accepted number is written to both
            // Betriebsnummer and BetriebsnrAbrechnung, keeping them equal.
            if (!string.IsNullOrEmpty(setting.BetriebsnrAbrechnung) &&
                EAUHelper.CheckCompanyNumber(setting.BetriebsnrAbrechnung))
            {
                dbSetting.Betriebsnummer = setting.BetriebsnrAbrechnung;
                dbSetting.BetriebsnrAbrechnung = setting.BetriebsnrAbrechnung;
            }
            else
            {
                result.Code = 21;
                result.Text = "Die Betriebsnummer der Abrechnungsstelle ist nicht gültig (Länge ungleich 8 Ziffer, fehlerhafte Prüfziffer).";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }

            // Required text fields follow one pattern: empty or null returns a code. Here that is
            // Name1 10, PLZ 11, Ort 12, Straße 13 and HausNr 14.
            if (string.IsNullOrEmpty(setting.BetriebName1))
            {
                result.Code = 10;
                result.Text = "Das Feld Betriebsdaten - Name 1 darf nicht leer sein.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                dbSetting.BetriebName1 = setting.BetriebName1;
            }

            // Optional fields are stored as empty strings instead of null, so the row never holds
            // null for them after a save.
            if (string.IsNullOrEmpty(setting.BetriebName2))
            {
                dbSetting.BetriebName2 = string.Empty;
            }
            else
            {
                dbSetting.BetriebName2 = setting.BetriebName2;
            }

            if (string.IsNullOrEmpty(setting.BetriebName3))
            {
                dbSetting.BetriebName3 = string.Empty;
            }
            else
            {
                dbSetting.BetriebName3 = setting.BetriebName3;
            }

            if (string.IsNullOrEmpty(setting.BetriebPLZ))
            {
                result.Code = 11;
                result.Text = "Das Feld Betriebsdaten - PLZ darf nicht leer sein.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                dbSetting.BetriebPLZ = setting.BetriebPLZ;
            }

            if (string.IsNullOrEmpty(setting.BetriebOrt))
            {
                result.Code = 12;
                result.Text = "Das Feld Betriebsdaten - Ort darf nicht leer sein.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                dbSetting.BetriebOrt = setting.BetriebOrt;
            }

            if (string.IsNullOrEmpty(setting.BetriebStrasse))
            {
                result.Code = 13;
                result.Text = "Das Feld Betriebsdaten - Straße darf nicht leer sein.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                dbSetting.BetriebStrasse = setting.BetriebStrasse;
            }

            if (string.IsNullOrEmpty(setting.BetriebHausNr))
            {
                result.Code = 14;
                result.Text = "Das Feld Betriebsdaten - Hausnummer darf nicht leer sein.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                dbSetting.BetriebHausNr = setting.BetriebHausNr;
            }

            // The comparison is exact and case-sensitive, so only "M", "W", "X" or "D" pass. "m"
            // or "" is rejected with code 30.
            if (string.IsNullOrEmpty(setting.TechnGeschlecht) ||
                (setting.TechnGeschlecht != "M" && setting.TechnGeschlecht != "W" && setting.TechnGeschlecht != "X" && setting.TechnGeschlecht != "D"))
            {
                result.Code = 30;
                result.Text = "Das Feld Technischer Ansprechpartner - Geschlecht hat einen ungültigen Wert.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                dbSetting.TechnGeschlecht = setting.TechnGeschlecht;
            }

            // The technical contact's name (40) and telephone (41) are required. Fax is optional.
            if (string.IsNullOrEmpty(setting.TechnName))
            {
                result.Code = 40;
                result.Text = "Das Feld Technischer Ansprechpartner - Name darf nicht leer sein.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                dbSetting.TechnName = setting.TechnName;
            }

            if (string.IsNullOrEmpty(setting.TechnTelefon))
            {
                result.Code = 41;
                result.Text = "Das Feld Technischer Ansprechpartner - Telefon darf nicht leer sein.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                dbSetting.TechnTelefon = setting.TechnTelefon;
            }

            if (string.IsNullOrEmpty(setting.TechnFax))
            {
                dbSetting.TechnFax = string.Empty;
            }
            else
            {
                dbSetting.TechnFax = setting.TechnFax;
            }

            // The technical e-mail is required (42). Any exception from Kernpruefung.DXAU_100
            // counts as rejection, and its message is appended to the code 43 text.
            if (string.IsNullOrEmpty(setting.TechnEMail))
            {
                result.Code = 42;
                result.Text = "Das Feld Technischer Ansprechpartner - EMail darf nicht leer sein.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                try
                {
                    Kernpruefung.DXAU_100(setting.TechnEMail);
                }
                catch (Exception ex)
                {
                    result.Code = 43;
                    result.Text = "E-Mail-Adresse technischer Ansprechpartner: " + ex.Message;
                    return Content(JsonConvert.SerializeObject(result), "application/json");
                }
                dbSetting.TechnEMail = setting.TechnEMail;
            }

            // The professional contact's Geschlecht is checked even when no such contact is
            // configured. The seeded "X" passes.
            if (string.IsNullOrEmpty(setting.FachGeschlecht) ||
                (setting.FachGeschlecht != "M" && setting.FachGeschlecht != "W" && setting.FachGeschlecht != "X" && setting.FachGeschlecht != "D"))
            {
                result.Code = 31;
                result.Text = "Das Feld Fachlicher Ansprechpartner - Geschlecht hat einen ungültigen Wert.";
                return Content(JsonConvert.SerializeObject(result), "application/json");
            }
            else
            {
                dbSetting.FachGeschlecht = setting.FachGeschlecht;
            }

            // Set when FachName is non-empty. It makes FachTelefon (51), FachName1 (52), FachPLZ
            // (53) and FachOrt (54) required. For example, FachName "A" with an empty FachTelefon
            // returns 51.
            bool chgFachlicherAnsprPartner = false;
            if (string.IsNullOrEmpty(setting.FachName))
            {
                dbSetting.FachName = string.Empty;
            }
            else
            {
                chgFachlicherAnsprPartner = true;
                dbSetting.FachName = setting.FachName;
            }

            // Without a contact name, an empty telephone is simply stored as an empty string.
            if (string.IsNullOrEmpty(setting.FachTelefon))
            {
                if (chgFachlicherAnsprPartner)
                {
                    result.Code = 51;
                    result.Text = "Wenn ein Ansprechpartner konfiguriert wird (Feld Name Ansprechpartner ist ausgefüllt) so muss auch das Feld Telefon ausgefüllt werden.";
                    return Content(JsonConvert.SerializeObject(result), "application/json");
                }
                else
                {
                    dbSetting.FachTelefon = string.Empty;
                }
            }
            else
            {
                dbSetting.FachTelefon = setting.FachTelefon;
            }

            if (string.IsNullOrEmpty(setting.FachFax))
            {
                dbSetting.FachFax = string.Empty;
            }
            else
            {
                dbSetting.FachFax = setting.FachFax;
            }

            // Optional even with a contact name. A non-empty value still goes through the same
            // e-mail check, and a failure returns code 44.
            if (string.IsNullOrEmpty(setting.FachEMail))
            {
                dbSetting.FachEMail = string.Empty;
            }
            else
            {
                try
                {
                    Kernpruefung.DXAU_100(setting.FachEMail);
                }
                catch (Exception ex)
                {
                    result.Code = 44;
                    result.Text = "E-Mail-Adresse fachlicher Ansprechpartner: " + ex.Message;
                    return Content(JsonConvert.SerializeObject(result), "application/json");
                }
                Kernpruefung.DXAU_100(setting.FachEMail);
                dbSetting.FachEMail = setting.FachEMail;
            }

            // Company name 1 of the professional contact is required only when a contact name was
            // given. Names 2 and 3 below stay optional.
            if (string.IsNullOrEmpty(setting.FachName1))
            {
                if (chgFachlicherAnsprPartner)
                {
                    result.Code = 52;
                    result.Text = "Wenn ein Ansprechpartner konfiguriert wird (Feld Name Ansprechpartner ist ausgefüllt) so muss auch das Feld Firma Name 1 ausgefüllt werden.";
                    return Content(JsonConvert.SerializeObject(result), "application/json");
                }
                else
                {
                    dbSetting.FachName1 = string.Empty;
                }
            }
            else
            {
                dbSetting.FachName1 = setting.FachName1;
            }

            if (string.IsNullOrEmpty(setting.FachName2))
            {
                dbSetting.FachName2 = string.Empty;
            }
            else
            {
                dbSetting.FachName2 = setting.FachName2;
            }

            if (string.IsNullOrEmpty(setting.FachName3))
            {
                dbSetting.FachName3 = string.Empty;
            }
            else
            {
                dbSetting.FachName3 = setting.FachName3;
            }

            // Postcode and city follow the same rule: required only with a contact name.
            if (string.IsNullOrEmpty(setting.FachPLZ))
            {
                if (chgFachlicherAnsprPartner)
                {
                    result.Code = 53;
                    result.Text = "Wenn ein Ansprechpartner konfiguriert wird (Feld Name Ansprechpartner ist ausgefüllt) so muss auch das Feld Postleitzahl ausgefüllt werden.";
                    return Content(JsonConvert.SerializeObject(result), "application/json");
                }
                else
                {
                    dbSetting.FachPLZ = string.Empty;
                }
            }
            else
            {
                dbSetting.FachPLZ = setting.FachPLZ;
            }

            if (string.IsNullOrEmpty(setting.FachOrt))
            {
                if (chgFachlicherAnsprPartner)
                {
                    result.Code = 54;
                    result.Text = "Wenn ein Ansprechpartner konfiguriert wird (Feld Name Ansprechpartner ist ausgefüllt) so muss auch das Feld Ort ausgefüllt werden.";
                    return Content(JsonConvert.SerializeObject(result), "application/json");
                }
                else
                {
                    dbSetting.FachOrt = string.Empty;
                }
            }
            else
            {
                dbSetting.FachOrt = setting.FachOrt;
            }

            // Street and house number stay optional even when a contact name is set.
            if (string.IsNullOrEmpty(setting.FachStrasse))
            {
                dbSetting.FachStrasse = string.Empty;
            }
            else
            {
                dbSetting.FachStrasse = setting.FachStrasse;
            }

            if (string.IsNullOrEmpty(setting.FachHausNr))
            {
                dbSetting.FachHausNr = string.Empty;
            }
            else
            {
                dbSetting.FachHausNr = setting.FachHausNr;
            }

            // The single save for all accepted fields. It is reached only when every check above
            // has passed.
            EAUdb.SaveChanges();

            return Content(JsonConvert.SerializeObject(result), "application/json");
        }
    }
}
