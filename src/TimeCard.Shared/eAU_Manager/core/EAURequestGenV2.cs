/*
 * Builds eAU request XML files from pending sick-leave requests and records every file and record
 * it sends in the database. CreateXMLRequestFile first rewrites files already waiting in the
 * dakota send folder through PatchDatumErstellung. It then takes candidates from
 * GetSickleaveRequests, checks person, insurance and employment, and groups the remaining requests
 * by the insurance's DAVBN. Each group becomes one header entity, one AGTOSV document and two
 * identical files, one in the send folder and one archive copy. All database work runs in one
 * transaction that is committed after the last group, and files written so far are deleted when
 * the run fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using eAU_Entity.EntityFramework;
using eAU_Manager.core;
using System.Xml.Serialization;
using System.IO;
using TcCore;
using System.IO.Compression;
using NLog;
using eAU_DbMgr;
using System.Diagnostics;
using System.Globalization;
using System.Data.Entity;
using eAU_2_0;

namespace eAU_Manager.core
{
    /// <summary>
    /// Version 2.0.0
    /// </summary>
    public class EAURequestGenV2
    {
        /// <summary>
        /// Shared by both static methods. Debug entries mark each file and database step, and Fatal
        /// entries mark failures and each patched file.
        /// </summary>
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

        #region Helper Methods
        /// <summary>
        /// Returns the sick-leave requests that still need an eAU request: not yet linked to a
        /// request record (refEAURequest null), created inside the lookback window, and with no
        /// error logged today. A request that failed earlier today is only retried on a later day,
        /// and only while it is still inside the window.
        /// </summary>
        private static List<ltblSICKLEAVE_REQUEST> GetSickleaveRequests(eAU_TIMECARDEntities db)
        {
            // get settings
            int maxDays = 14;
            // Only the first settings row is read. With no row, the default of 14 stays, and the
            // floor below raises it anyway.
            var seting = db.tblSETTINGS.FirstOrDefault();
            if (seting != null)
            {
                // Example: a stored value of 30 is raised to 60 below, while 90 is kept, so the
                // window is never shorter than 60 days.
                maxDays = seting.MaxDaysBeforeToday;
            }

            // minimum 60 days
            if (maxDays < 60)
            {
                maxDays = 60;
            }

            // calculate date from
            DateTime dfrom = DateTime.Now.AddDays(-maxDays);

            // get all sickleavesw to check
            var allSickleaves = db.ltblSICKLEAVE_REQUEST.Where(i => i.refEAURequest == null && i.Created >= dfrom).ToList();

            // remove all already failed entries
            List<ltblSICKLEAVE_REQUEST> returns = new List<ltblSICKLEAVE_REQUEST>();
            // The error filter runs in memory over the loaded list and reads each request's error
            // collection in turn.
            foreach (ltblSICKLEAVE_REQUEST request in allSickleaves)
            {
                // Only the date part is compared. An error logged at any time today excludes the
                // request, while one from yesterday does not.
                var allErrorsForToday = request.tblERRORLOGs.Where(delegate (tblERRORLOG t) { return t.ErrorDate.Date == DateTime.Today; });
                if (!allErrorsForToday.Any())
                {
                    returns.Add(request);
                }
            }

            return returns;
        }

        /// <summary>
        /// Rewrites every pending request file in the dakota send folder so that each employee
        /// identification keeps only its VSNR items; Geburtsort and Geburtsname items are dropped.
        /// Files ending in .QIT.XML are skipped. Each file is handled on its own: a read, cast or
        /// write failure is logged, and the loop moves on to the next file.
        /// </summary>
        private static void PatchDatumErstellung()
        {
            // Only the top folder is searched. The .QIT.XML test below compares upper-cased names,
            // so it matches any casing of that ending.
            string[] files = Directory.GetFiles(Dakota.SendPath, "EEAA*.xml");
            foreach (string file in files)
            {
                if (!file.ToUpperInvariant().EndsWith(".QIT.XML"))
                {
                    try
                    {
                        EAURequestGenV2.log.Fatal("Patch eAU Abfrage " + file);

                        XmlSerializer s1 = new XmlSerializer(typeof(eAU_2_0.AGTOSV));
                        eAU_2_0.AGTOSV inXML = (eAU_2_0.AGTOSV)null;

                        // Read with ISO-8859-1, the same encoding used below and in
                        // CreateXMLRequestFile when request files are written.
                        using (StreamReader r = new StreamReader(file, Encoding.GetEncoding("iso-8859-1")))
                        {
                            inXML = (eAU_2_0.AGTOSV)s1.Deserialize(r);
                        }

                        EAURequestGenV2.log.Debug("XML Datei gelesen in dakota Datenverzeichnis");

                        // Every body entry is cast to an Anforderung. An entry holding another
                        // message kind, such as a cancellation, makes the cast throw, and the
                        // whole file is then left as it was, because the write comes later.
                        foreach (eAU_2_0.Anforderung_eAU_AG c in inXML.Sendungs_Body)
                        {
                            List<string> items = new List<string>();
                            List<eAU_2_0.ItemsChoiceType> names = new List<eAU_2_0.ItemsChoiceType>();
                            eAU_2_0.Anforderung_eAU_AGArt_der_MeldungAnforderung req = (eAU_2_0.Anforderung_eAU_AGArt_der_MeldungAnforderung)c.Art_der_Meldung.Item;
                            // Items and ItemsElementName are parallel arrays: entry n of one names
                            // the value at entry n of the other, so both lists are filled
                            // together. Example: Geburtsort plus Geburtsname become two empty
                            // arrays, while a single VSNR item survives unchanged.
                            for (int i = 0; i < req.Angaben_zum_Arbeitnehmer.Angaben_Identifikation.Items.Length; i++)
                            {
                                if (req.Angaben_zum_Arbeitnehmer.Angaben_Identifikation.ItemsElementName[i] == eAU_2_0.ItemsChoiceType.VSNR)
                                {
                                    names.Add(eAU_2_0.ItemsChoiceType.VSNR);
                                    items.Add(req.Angaben_zum_Arbeitnehmer.Angaben_Identifikation.Items[i]);
                                }
                            }

                            // Both arrays are replaced together so they keep the same length.
                            req.Angaben_zum_Arbeitnehmer.Angaben_Identifikation.Items = items.ToArray();
                            req.Angaben_zum_Arbeitnehmer.Angaben_Identifikation.ItemsElementName = names.ToArray();
                        }

                        // With append false the file is truncated, so the serialized document
                        // replaces the old content in place.
                        bool append = false;
                        Encoding enc = Encoding.GetEncoding("ISO-8859-1");
                        using (StreamWriter fs = new StreamWriter(file, append, enc))
                        {
                            s1.Serialize(fs, inXML);
                        }

                        EAURequestGenV2.log.Debug("XML Datei geschrieben in dakota Datenverzeichnis");
                    }
                    catch (Exception x)
                    {
                        // The failure is logged, not rethrown, so CreateXMLRequestFile goes on to
                        // generate new files after a file that could not be patched.
                        EAURequestGenV2.log.Fatal("Beim Patch der Datei " + file + " ist folgender Fehler auifgetreten: " + x.ToString());
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds and writes eAU request files for all pending sick-leave requests. It returns
        /// false only when the sender number is the excluded value outside test mode, when it is
        /// null or empty, or when there is no settings row. Every other outcome returns true,
        /// including per-request failures and rolled-back runs. With test set, the excluded-value
        /// check is skipped, and a receiving office with no valid request still keeps its header
        /// and gets a file.
        /// </summary>
        public static bool CreateXMLRequestFile(eAU_TIMECARDEntities db, Boolean test)
        {
            // The patch runs first on every call, even when the method then returns false below.
            PatchDatumErstellung();
            string requestSenderNumber = Dakota.Absendernummer;

            if (!test)
            {
                // Outside test mode this sender number stops the run before the empty check, the
                // transaction or any file work, and nothing is logged.
                if (requestSenderNumber == "00000000")
                {
                    return false;
                }
            }

            // Declared outside the try so the catch can roll back and clean up. transaction stays
            // null until BeginTransaction returns, and inDakotaFile and fileName hold the last
            // file names built.
            DbContextTransaction transaction = null;
            tblEAU_REQUEST_HEADER header = null;
            tblEAU_REQUEST_BODY body = null;
            string fileName = string.Empty;
            string inDakotaFile = string.Empty;
            // Collects every file from every group of this run, so a failure in a later group also
            // deletes the files of groups already finished.
            List<string> writtenFiles = new List<string>();
            // Maps each receiving office number (the insurance's DAVBN) to its requests. One XML
            // document and one file pair are written per key.
            Dictionary<string, List<ltblSICKLEAVE_REQUEST>> dic = new Dictionary<string, List<ltblSICKLEAVE_REQUEST>>();

            // This check also runs in test mode. The error is saved before any transaction starts,
            // so it stays even though the run ends here.
            if (string.IsNullOrEmpty(requestSenderNumber))
            {
                tblERRORLOG error = new tblERRORLOG()
                {
                    Description = "Die Datenübertragungssoftware dakota für eAU Abfragen ist installiert, es wurde aber (noch) kein gültiges dakota Zertifikat für die Datenübertragung gefunden.",
                    ErrorDate = DateTime.Now,
                    ErrorProcessed = false,
                    ErrorType = 0
                };
                db.tblERRORLOGs.Add(error);
                db.SaveChanges();
                return false;
            }

            try
            {
                // One transaction covers every SaveChanges below, including those for skipped
                // requests, so the error and response rows written during grouping are kept only
                // when the run reaches Commit.
                using (transaction = db.Database.BeginTransaction())
                {
                    // Settings
                    tblSETTING setting = db.tblSETTINGS.FirstOrDefault();
                    // Without a settings row there is no sender data or contact data to fill in,
                    // so the run stops with false.
                    if (setting == null)
                    {
                        tblERRORLOG error = new tblERRORLOG()
                        {
                            Description = "Es gibt keine Einstellungen in der Datenbank (eAU_TIMECARD.tblSETTINGS ist leer)",
                            ErrorDate = DateTime.Now,
                            ErrorProcessed = false,
                            ErrorType = 0
                        };
                        db.tblERRORLOGs.Add(error);
                        db.SaveChanges();
                        return false;
                    }

                    // Each candidate is checked and grouped first. A failed check attaches an
                    // error to the request, stores a response with eState 1 and the error text,
                    // and leaves the request unlinked.
                    var srequests = GetSickleaveRequests(db);
                    foreach (ltblSICKLEAVE_REQUEST slr in srequests)
                    {
                        // Matched by PersonalNoAlpha. With several matches, the first row the
                        // query returns is used.
                        tblPERSON person = db.tblPERSONs.Where(p => p.PersonalNoAlpha == slr.PersonalNoAlpha).FirstOrDefault();
                        if (person != null)
                        {
                            // The insurance is looked up for today, not for the sick-leave begin.
                            var insurance = person.GetHealthInsuranceByDate(db, DateTime.Today);
                            if (insurance == null)
                            {
                                tblERRORLOG error = new tblERRORLOG()
                                {
                                    Description = "Die Person " + person.Firstname + " " + person.Surname + " ist zum Zeitpunkt der Krankheit nicht gesetzlich versichert. Für privat versicherte Mitarbeiter ist keine eAU Abfrage möglich.",
                                    ErrorDate = DateTime.Now,
                                    ErrorProcessed = false,
                                    ErrorType = 0
                                };
                                // Attaching the error to the request makes GetSickleaveRequests
                                // skip it for the rest of today.
                                slr.tblERRORLOGs.Add(error);

                                ltblSICKLEAVE_RESPONSE response = new ltblSICKLEAVE_RESPONSE()
                                {
                                    refSickLeave = slr.refSickleave,
                                    refStorno = null,
                                    Created = DateTime.Now,
                                    eState = 1,
                                    From = null,
                                    To = null,
                                    Description = error.Description,
                                    DiagnoseDate = null
                                };
                                db.ltblSICKLEAVE_RESPONSE.Add(response);
                                db.SaveChanges();
                            }
                            else
                            {
                                // Only a begin before the current entry date needs the history
                                // check. Any later begin is grouped directly.
                                if (slr.Begin < person.DateOfEntry)
                                {
                                    // Looks for an earlier employment period that contains the
                                    // begin: entry before it and termination after it, both
                                    // strict. With several matches the one terminating first is
                                    // taken, but only whether one exists matters here.
                                    var entryHistory = db.tblPERSON_HISTORY_ENTRYDATE.OrderBy(h => h.DateOfTermination).Where(h => h.PersonalNoAlpha == person.PersonalNoAlpha && h.DateOfTermination > slr.Begin && h.DateOfEntry < slr.Begin).FirstOrDefault();
                                    if (entryHistory == null)
                                    {
                                        tblERRORLOG error = new tblERRORLOG()
                                        {
                                            Description = "Die Person " + person.Firstname + " " + person.Surname + " ist zu dem Zeitpunkt der Krankheit nicht angestellt.",
                                            ErrorDate = DateTime.Now,
                                            ErrorProcessed = false,
                                            ErrorType = 0
                                        };
                                        slr.tblERRORLOGs.Add(error);

                                        ltblSICKLEAVE_RESPONSE response = new ltblSICKLEAVE_RESPONSE()
                                        {
                                            refSickLeave = slr.refSickleave,
                                            refStorno = null,
                                            Created = DateTime.Now,
                                            eState = 1,
                                            From = null,
                                            To = null,
                                            Description = error.Description,
                                            DiagnoseDate = null
                                        };
                                        db.ltblSICKLEAVE_RESPONSE.Add(response);
                                        db.SaveChanges();
                                        // continue skips the grouping below. The request keeps no
                                        // request link and is offered again on a later day while
                                        // it is inside the window.
                                        continue;
                                    }
                                }

                                // The DAVBN grouping key becomes the header's receiver number. The
                                // records inside the file use the insurance's BN instead.
                                if (dic.ContainsKey(insurance.DAVBN))
                                {
                                    List<ltblSICKLEAVE_REQUEST> l = dic[insurance.DAVBN];
                                    l.Add(slr);
                                }
                                else
                                {
                                    List<ltblSICKLEAVE_REQUEST> l = new List<ltblSICKLEAVE_REQUEST>();
                                    l.Add(slr);
                                    dic.Add(insurance.DAVBN, l);
                                }
                            }
                        }
                        else
                        {
                            tblERRORLOG error = new tblERRORLOG()
                            {
                                Description = "Die Person mit der Personalnummer " + slr.PersonalNoAlpha + " ist im timeCard eAU System nicht vorhanden.",
                                ErrorDate = DateTime.Now,
                                ErrorProcessed = false,
                                ErrorType = 0
                            };
                            slr.tblERRORLOGs.Add(error);

                            ltblSICKLEAVE_RESPONSE response = new ltblSICKLEAVE_RESPONSE()
                            {
                                refSickLeave = slr.refSickleave,
                                refStorno = null,
                                Created = DateTime.Now,
                                eState = 1,
                                From = null,
                                To = null,
                                Description = error.Description,
                                DiagnoseDate = null
                            };
                            db.ltblSICKLEAVE_RESPONSE.Add(response);
                            db.SaveChanges();
                        }
                    }

                    // Each group gets its own header, file sequence number and file pair.
                    // Exceptions outside the per-request try below reach the outer catch and end
                    // the whole run.
                    foreach (KeyValuePair<string, List<ltblSICKLEAVE_REQUEST>> entry in dic)
                    {
                        #region 1.) Kopfsatz

                        // These initial values are placeholders. Every one except Created is
                        // overwritten below before the header is first saved.
                        header = new tblEAU_REQUEST_HEADER()
                        {
                            Created = DateTime.Now,
                            Verfahrensmerkmal = "---",
                            Versionsnummer = "0.0.0",
                            Absendernummer = "0",
                            Empfaengernummer = "0",
                            Datum_Erstellung = DateTime.Today,
                            Dateifolgenummer = "0"
                        };

                        // The stored header version is 002, while the XML header below carries
                        // 2.0.0.
                        header.Versionsnummer = "002";

                        eAU_2_0.AGTOSV x = new eAU_2_0.AGTOSV();
                        eAU_2_0.AGTOSVSendungHeaderAGTOSVKommunikationsdaten kd = new eAU_2_0.AGTOSVSendungHeaderAGTOSVKommunikationsdaten();
                        // Only M, W, X and D are mapped. Any other value leaves the XML salutation
                        // at its enum default and Anrede_Ansp unset.
                        switch (setting.TechnGeschlecht)
                        {
                            case "M":
                                kd.Anrede_Ansprechpartner = Geschlecht_Stp.m;
                                header.Anrede_Ansp = "M";
                                break;
                            case "W":
                                kd.Anrede_Ansprechpartner = Geschlecht_Stp.w;
                                header.Anrede_Ansp = "W";
                                break;
                            case "X":
                                kd.Anrede_Ansprechpartner = Geschlecht_Stp.x;
                                header.Anrede_Ansp = "X";
                                break;
                            case "D":
                                kd.Anrede_Ansprechpartner = Geschlecht_Stp.d;
                                header.Anrede_Ansp = "D";
                                break;
                        }

                        kd.Name_Dateiersteller = setting.BetriebName1;
                        header.Name_Dateiersteller = setting.BetriebName1;

                        if (!string.IsNullOrEmpty(setting.BetriebName2))
                        {
                            kd.Name_Dateiersteller_2 = setting.BetriebName2;
                        }

                        if (!string.IsNullOrEmpty(setting.BetriebName3))
                        {
                            kd.Name_Dateiersteller_3 = setting.BetriebName3;
                        }

                        kd.Ort_Betrieb = setting.BetriebOrt;
                        header.Ort_Betrieb = setting.BetriebOrt;
                        kd.PLZ_Betrieb = setting.BetriebPLZ;
                        header.PLZ_Betrieb = setting.BetriebPLZ;
                        kd.Prod_ID = Versioning.PROD_ID;
                        header.Produkt_Identifier = Versioning.PROD_ID;
                        kd.Mod_ID = Versioning.MOD_ID;
                        header.Modifikations_Identifier = Versioning.MOD_ID;
                        kd.Strasse_Betrieb = setting.BetriebStrasse;
                        header.Strasse_Betrieb = setting.BetriebStrasse;
                        kd.Hausnummer_Betrieb = setting.BetriebHausNr;
                        header.Haus_Nr_Betrieb = setting.BetriebHausNr;
                        // The single TechnName setting fills the XML contact name and both the
                        // first-name and last-name columns of the header.
                        kd.Name_Ansprechpartner = setting.TechnName;
                        header.Vorname_Ansp = setting.TechnName;
                        header.Nachname_Ansp = setting.TechnName;
                        kd.Telefonnummer_Ansprechpartner = setting.TechnTelefon;
                        header.Telefon_Ansp = setting.TechnTelefon;

                        if (!string.IsNullOrEmpty(setting.TechnFax))
                        {
                            kd.Faxnummer_Ansprechpartner = setting.TechnFax;
                        }

                        // This e-mail check runs outside the per-request try, so any exception it
                        // raises goes to the outer catch and ends the whole run.
                        Kernpruefung.DXAU_100(setting.TechnEMail);
                        kd.EMail_Ansprechpartner = setting.TechnEMail;
                        header.Email_Ansp = setting.TechnEMail;

                        eAU_2_0.AGTOSVSendungHeaderAGTOSVVorlaufsatz vl = new eAU_2_0.AGTOSVSendungHeaderAGTOSVVorlaufsatz();
                        eAU_2_0.AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal verf = eAU_2_0.AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal.EAA;
                        vl.Verfahrensmerkmal = verf;
                        header.Verfahrensmerkmal = verf.ToString();
                        vl.Absendernummer = requestSenderNumber;
                        header.Absendernummer = requestSenderNumber;
                        vl.Empfaengernummer = entry.Key;
                        header.Empfaengernummer = entry.Key;
                        // G formats with the current culture, so the text depends on the machine's
                        // regional settings. The header column stores the DateTime value itself.
                        vl.Datum_Erstellung = DateTime.Now.ToString("G");
                        header.Datum_Erstellung = DateTime.Now;

                        // A new sequence number is taken per receiving office and written to both
                        // the XML and the header. Outside test mode it is handed back below when
                        // the group ends up with no request.
                        string fileSequenz = EAUHelper.GetNextFileSequenceNo(entry.Key, db);
                        vl.Dateifolgenummer = fileSequenz; // muss fortlaufend sein bei unterschiedlichen Dateien
                        header.Dateifolgenummer = fileSequenz;

                        // The header is added before the requests so each body can be attached to
                        // it. The first successful SaveChanges in the request loop stores it.
                        db.tblEAU_REQUEST_HEADER.Add(header);

                        // The header wrapper bundles the Vorlaufsatz and the communication data,
                        // and carries the same 2.0.0 version as the document.
                        eAU_2_0.AGTOSVSendungHeaderAGTOSV header1 = new eAU_2_0.AGTOSVSendungHeaderAGTOSV();
                        header1.Versionsnummer = "2.0.0";
                        header1.Vorlaufsatz = vl;
                        header1.Kommunikationsdaten = kd;

                        x.SendungHeaderAGTOSV = header1;
                        x.Versionsnummer = "2.0.0";

                        #endregion

                        #region 2.) Element Anforderung

                        // Holds only the requests that pass every step. A skipped or failed
                        // request leaves no entry here, and only these entries are serialized.
                        List<Anforderung_eAU_AG> requests = new List<Anforderung_eAU_AG>();

                        // Each request is built in its own try. A continue skips it after logging,
                        // and an exception becomes an error on the request, so the other requests
                        // of the group still go out.
                        foreach (ltblSICKLEAVE_REQUEST slr in entry.Value)
                        {
                            try
                            {
                                Anforderung_eAU_AG req = new Anforderung_eAU_AG();
                                req.Versionsnummer = "2.0.0";
                                // The body starts with placeholder values that the steps below
                                // replace. Stornokennzeichen and the contact fields keep their
                                // empty strings when nothing sets them.
                                body = new tblEAU_REQUEST_BODY()
                                {
                                    Created = DateTime.Now,
                                    Versionsnummer = "0.0.0",
                                    Absendernummer = requestSenderNumber,
                                    Empfaengernummer = "0",
                                    Datum_Erstellung = DateTime.Today,
                                    Datensatz_ID = "0",
                                    Aktenzeichen_Verursacher = "0",
                                    Stornokennzeichen = string.Empty, // empty equals no
                                    Ansp_Name = string.Empty,
                                    Ansp_Telefon = string.Empty,
                                    Ansp_FAX = string.Empty,
                                    Ansp_Email = string.Empty
                                };

                                // The person is read again here, because the grouping loop did not
                                // keep it.
                                tblPERSON p = db.tblPERSONs.Where(pers => pers.PersonalNoAlpha == slr.PersonalNoAlpha).FirstOrDefault();
                                if (p == null)
                                {
                                    tblERRORLOG error = new tblERRORLOG()
                                    {
                                        Description = "Die Person ist im eAU System nicht vorhanden: " + slr.PersonalNoAlpha,
                                        ErrorDate = DateTime.Now,
                                        ErrorProcessed = false,
                                        ErrorType = 0
                                    };
                                    // This error goes to the error table only, not to the request,
                                    // so it does not keep GetSickleaveRequests from offering the
                                    // request again today.
                                    db.tblERRORLOGs.Add(error);
                                    continue;
                                }

                                DateTime dt = DateTime.Now.AddDays(-30);
                                // Stale master data only adds a warning row. The request is still
                                // built and sent.
                                if (p.LastSyncEAP < dt)
                                {
                                    tblERRORLOG error = new tblERRORLOG()
                                    {
                                        Description = "Für die Person " + p.Firstname + " " + p.Surname + " erfolgt die eAU Abfrage auf veralteten Stammdaten. Bitte Synchronisation der Stammdaten aus EAP Programm alle 30 Tage durchführen. (eAU Verwaltungskonsole -> Stammdaten importieren aus EAP Programm)",
                                        ErrorDate = DateTime.Now,
                                        ErrorProcessed = false,
                                        ErrorType = 0
                                    };
                                    db.tblERRORLOGs.Add(error);
                                }

                                body.Versionsnummer = "001";

                                // Angaben_zum_Arbeitnehmer
                                eAU_2_0.Anforderung_eAU_AGArt_der_MeldungAnforderungAngaben_zum_Arbeitnehmer arbeitnehmer = new eAU_2_0.Anforderung_eAU_AGArt_der_MeldungAnforderungAngaben_zum_Arbeitnehmer();
                                eAU_2_0.Angaben_Name_Ctp grAngaben = new eAU_2_0.Angaben_Name_Ctp();
                                eAU_2_0.Angaben_IdentifikationType identAngbaben = new eAU_2_0.Angaben_IdentifikationType();
                                List<string> i = new List<string>();
                                List<eAU_2_0.ItemsChoiceType> tp = new List<eAU_2_0.ItemsChoiceType>();

                                // default ist "unbekannt"
                                body.MA_Geschlecht = "X";

                                // Vorname
                                if (string.IsNullOrEmpty(p.Firstname))
                                {
                                    // A null name becomes empty so Trim and the checks below
                                    // always get a string.
                                    p.Firstname = string.Empty;
                                }

                                // Trimming changes the tracked person entity, so the trimmed name
                                // is stored with the next SaveChanges.
                                p.Firstname = p.Firstname.Trim();

                                // Each check gets the trimmed first name. DXAU_212 and DXAU_214
                                // also get the surname, which is not yet trimmed or defaulted at
                                // this point.
                                Kernpruefung.DXAU_200(p.Firstname);
                                Kernpruefung.DXAU_202(p.Firstname);
                                Kernpruefung.DXAU_204(p.Firstname);
                                Kernpruefung.DXAU_206(p.Firstname);
                                Kernpruefung.DXAU_208(p.Firstname);
                                Kernpruefung.DXAU_210(p.Firstname);
                                Kernpruefung.DXAU_212(p.Firstname, p.Surname);
                                Kernpruefung.DXAU_214(p.Firstname, p.Surname);
                                Kernpruefung.DXAU_216(p.Firstname);

                                grAngaben.Vorname = p.Firstname;
                                body.MA_Vorname = p.Firstname;

                                // Familienname
                                if (string.IsNullOrEmpty(p.Surname))
                                {
                                    p.Surname = string.Empty;
                                }

                                p.Surname = p.Surname.Trim();

                                Kernpruefung.DXAU_220(p.Surname);
                                Kernpruefung.DXAU_222(p.Surname);
                                Kernpruefung.DXAU_224(p.Surname);
                                Kernpruefung.DXAU_226(p.Surname);
                                Kernpruefung.DXAU_228(p.Surname);
                                Kernpruefung.DXAU_230(p.Surname);
                                Kernpruefung.DXAU_232(p.Surname);
                                Kernpruefung.DXAU_234(p.Surname);
                                Kernpruefung.DXAU_236(p.Surname);

                                grAngaben.Familienname = p.Surname;
                                body.MA_Familienname = p.Surname;

                                bool bFirsteItem = false;
                                bool bSecondItem = false;
                                bool bThirdItem = false;

                                // Angaben zur Identifikation
                                if (string.IsNullOrEmpty(p.SocialSecurityNumber) || p.SocialSecurityNumber.Length != 12)
                                {
                                    // Without a 12-character VSNR, the employee is identified by
                                    // Geburtsort and Geburtsname, and the body column gets a
                                    // single space. Example: an 11-character number takes this
                                    // branch just like a missing one.
                                    body.MA_VSNR = " ";

                                    // Geburtsort is added before Geburtsname, so the element order
                                    // in the XML follows this order.
                                    if (!string.IsNullOrEmpty(p.Birthplace))
                                    {
                                        p.Birthplace = p.Birthplace.Trim();

                                        Kernpruefung.DXAU_280(p.Birthplace);
                                        Kernpruefung.DXAU_282(p.Birthplace);
                                        Kernpruefung.DXAU_284(p.Birthplace);
                                        Kernpruefung.DXAU_286(p.Birthplace);
                                        Kernpruefung.DXAU_288(p.Birthplace);
                                        Kernpruefung.DXAU_290(p.Birthplace);
                                        // Reaching this branch does not mean SocialSecurityNumber
                                        // is set. It can be null, which is checked as an empty number.
                                        Kernpruefung.DXAU_292((p.SocialSecurityNumber ?? string.Empty).ToUpperInvariant(), p.Birthplace);

                                        // tp and i are filled in step, so entry n of the names
                                        // matches entry n of the values.
                                        tp.Add(ItemsChoiceType.Geburtsort);
                                        i.Add(p.Birthplace);
                                        body.MA_Geburtsort = p.Birthplace;
                                        bSecondItem = true;
                                    }

                                    if (!string.IsNullOrEmpty(p.Birthname))
                                    {
                                        p.Birthname = p.Birthname.Trim();

                                        Kernpruefung.DXAU_250(p.Birthname);
                                        Kernpruefung.DXAU_252(p.Birthname);
                                        Kernpruefung.DXAU_254(p.Birthname);
                                        Kernpruefung.DXAU_256(p.Birthname);
                                        Kernpruefung.DXAU_258(p.Birthname);
                                        Kernpruefung.DXAU_260(p.Birthname);
                                        Kernpruefung.DXAU_262(p.Birthname);
                                        Kernpruefung.DXAU_264(p.Birthname);
                                        Kernpruefung.DXAU_266(p.Birthname);
                                        Kernpruefung.DXAU_268(p.Firstname, p.Birthname);
                                        Kernpruefung.DXAU_269(p.Surname, p.Birthname);

                                        tp.Add(ItemsChoiceType.Geburtsname);
                                        i.Add(p.Birthname);
                                        body.MA_Geburtsname = p.Birthname;
                                        bThirdItem = true;
                                    }
                                }
                                else
                                {
                                    // In this branch the VSNR is the only identification item,
                                    // sent and stored in upper case. DXAU_242 gets the number as
                                    // stored, before upper-casing.
                                    bFirsteItem = true;
                                    tp.Add(ItemsChoiceType.VSNR);

                                    Kernpruefung.DXAU_242(p.SocialSecurityNumber);
                                    i.Add(p.SocialSecurityNumber.ToUpperInvariant());
                                    body.MA_VSNR = p.SocialSecurityNumber.ToUpperInvariant();
                                }

                                // Without a VSNR, both Geburtsort and Geburtsname are required.
                                // Example: Geburtsort present and Geburtsname empty gives
                                // bSecondItem true and bThirdItem false, so an error is logged and
                                // the request is skipped.
                                if (!bFirsteItem)
                                {
                                    if (!bThirdItem || !bSecondItem)
                                    {
                                        tblERRORLOG error = new tblERRORLOG()
                                        {
                                            Description = "Für die Person " + p.Firstname + " " + p.Surname + " ist keine Sozialversicherungsnummer hinterlegt. In diesem Fall muss der Geburtsname und der Geburtsort vorhanden sein, mindestens ein Wert fehlt jedoch.",
                                            ErrorDate = DateTime.Now,
                                            ErrorProcessed = false,
                                            ErrorType = 0
                                        };
                                        db.tblERRORLOGs.Add(error);
                                        continue;
                                    }
                                }

                                identAngbaben.Items = i.ToArray();
                                identAngbaben.ItemsElementName = tp.ToArray();
                                // The birth date is formatted yyyy-MM-dd with the invariant
                                // culture, independent of regional settings. Without a birth date
                                // the request is skipped after logging.
                                if (p.Birthday != null)
                                {
                                    Kernpruefung.DXAU_410(p.Birthday);
                                    arbeitnehmer.Geburtsdatum = p.Birthday.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                    body.MA_Geburtsdatum = p.Birthday.Value;
                                }
                                else
                                {
                                    tblERRORLOG error = new tblERRORLOG()
                                    {
                                        Description = "Für die Person " + p.Firstname + " " + p.Surname + " ist kein Geburtsdatum hinterlegt in den eAU Stammdaten zu dieser Person.",
                                        ErrorDate = DateTime.Now,
                                        ErrorProcessed = false,
                                        ErrorType = 0
                                    };
                                    db.tblERRORLOGs.Add(error);
                                    continue;
                                }

                                arbeitnehmer.Angaben_Identifikation = identAngbaben;
                                arbeitnehmer.eAU_Grundangabe_Name = grAngaben;

                                // Steuerungsdaten
                                // Absendernummer
                                eAU_2_0.SteuerungsdatenType steuerungsdaten = new eAU_2_0.SteuerungsdatenType();
                                steuerungsdaten.Absendernummer = requestSenderNumber;
                                body.Absendernummer = requestSenderNumber;

                                // The record-level receiver is the BN of today's insurance, while
                                // the header receiver is the DAVBN used for grouping.
                                var ins = p.GetHealthInsuranceByDate(db, DateTime.Today);
                                if (ins == null)
                                {
                                    log.Fatal("Für die Person " + p.Firstname + " " + p.Surname + " ist keine Krankenkasse hinterlegt.");
                                }

                                string empf = ins.BN;
                                steuerungsdaten.Empfaengernummer = empf;
                                body.Empfaengernummer = empf;

                                steuerungsdaten.Datum_Erstellung = DateTime.Now.ToString("G");
                                body.Datum_Erstellung = DateTime.Now;

                                steuerungsdaten.Prod_ID = Versioning.PROD_ID;
                                body.Produkt_Identifier = Versioning.PROD_ID;

                                steuerungsdaten.Mod_ID = Versioning.MOD_ID;
                                body.Modifikations_Identifier = Versioning.MOD_ID;

                                // A fresh GUID per record. The lower-case D format gives 36
                                // characters: 32 hex digits and four hyphens. A later cancellation
                                // refers to this record through this value.
                                string datensatzId = Guid.NewGuid().ToString("D").ToLowerInvariant();
                                steuerungsdaten.Datensatz_ID = datensatzId; // Format 8-4-4-4-12
                                body.Datensatz_ID = datensatzId;

                                // Example: request Id 42 gives the sender number followed by
                                // -000042. D6 only pads, so ids above 999999 keep all their
                                // digits.
                                string aktenzeichen = requestSenderNumber + "-" + slr.Id.ToString("D6");
                                steuerungsdaten.Aktenzeichen_Verursacher = aktenzeichen;
                                body.Aktenzeichen_Verursacher = aktenzeichen;

                                // Anzeige der Krankheit - alt oder neu
                                eAU_2_0.Anforderung_eAU_AGArt_der_Meldung art = new eAU_2_0.Anforderung_eAU_AGArt_der_Meldung();

                                // Neu oder Storno?
                                if (slr.refStorno != null)
                                {
                                    // A cancellation needs the earlier request, its stored body
                                    // and that body's Datensatz_ID. If any link is missing,
                                    // art.Item stays null, and the exception below is caught per
                                    // request and logged on this request.
                                    var slrStorno = db.ltblSICKLEAVE_REQUEST.Where(t => t.Id == slr.refStorno.Value).FirstOrDefault();
                                    if (slrStorno != null)
                                    {
                                        var reqStorno = db.tblEAU_REQUEST_BODY.Where(t => t.Id == slrStorno.refEAURequest).FirstOrDefault();
                                        if (reqStorno != null)
                                        {
                                            // Storno senden
                                            eAU_2_0.StornierungType storno = new eAU_2_0.StornierungType();
                                            storno.Datensatz_ID_Ursprungsmeldung = reqStorno.Datensatz_ID;

                                            // In diesem Zusammenhang sind alle eindeutigen Angaben zur Identifikation 
                                            // des Arbeitnehmers, Familienname und Vorname und Geburtsdatum 
                                            // von Gleichheit Ursprungsdatensatz mit diesem Datensatz anzugeben.
                                            storno.Angaben_zur_Identifikation = identAngbaben;
                                            storno.Familienname = grAngaben.Familienname;
                                            storno.Geburtsdatum = arbeitnehmer.Geburtsdatum;
                                            storno.Vorname = grAngaben.Vorname;

                                            art.Item = storno;
                                            body.Datensatz_ID_Ursprungsm = reqStorno.Datensatz_ID;
                                        }
                                    }
                                    if (art.Item == null)
                                        throw new Exception("Die Ursprungsmeldung zur Stornierung wurde nicht gefunden.");
                                }
                                else
                                {
                                    // Neue Abfrage senden
                                    eAU_2_0.Anforderung_eAU_AGArt_der_MeldungAnforderung anf = new eAU_2_0.Anforderung_eAU_AGArt_der_MeldungAnforderung();
                                    // The employee block is sent only with a new request. A
                                    // cancellation carries identification, names and birth date
                                    // directly.
                                    anf.Angaben_zum_Arbeitnehmer = arbeitnehmer;

                                    // Ansprechpartner
                                    if (!string.IsNullOrEmpty(setting.FachName))
                                    {
                                        AnsprechpartnerType ansp = new AnsprechpartnerType();
                                        if (!string.IsNullOrEmpty(setting.FachName))
                                        {
                                            string fn = setting.FachName;
                                            // The contact name is cut to 30 characters for both
                                            // the XML and the body. Example: a 35-character name
                                            // keeps its first 30.
                                            if (fn.Length > 30)
                                            {
                                                fn = fn.Substring(0, 30);
                                            }

                                            ansp.Name_Ansprechpartner = fn;
                                            body.Ansp_Name = fn;
                                        }
                                        if (!string.IsNullOrEmpty(setting.FachTelefon))
                                        {
                                            ansp.Telefon_Ansprechpartner = setting.FachTelefon;
                                            body.Ansp_Telefon = setting.FachTelefon;
                                        }
                                        if (!string.IsNullOrEmpty(setting.FachFax))
                                        {
                                            ansp.FAX_Ansprechpartner = setting.FachFax;
                                            body.Ansp_FAX = setting.FachFax;
                                        }
                                        if (!string.IsNullOrEmpty(setting.FachEMail))
                                        {
                                            Kernpruefung.DXAU_100(setting.FachEMail);

                                            ansp.E_Mail_Ansprechpartner = setting.FachEMail;
                                            body.Ansp_Email = setting.FachEMail;
                                        }
                                        // FachName1 fills the XML Name. FachName2 and FachName3
                                        // are stored in the body only and are not sent.
                                        if (!string.IsNullOrEmpty(setting.FachName1))
                                        {
                                            ansp.Name = setting.FachName1;
                                            body.Ansp_Name1 = setting.FachName1;
                                        }
                                        if (!string.IsNullOrEmpty(setting.FachName2))
                                        {
                                            body.Ansp_Name2 = setting.FachName2;
                                        }
                                        if (!string.IsNullOrEmpty(setting.FachName3))
                                        {
                                            body.Ansp_Name3 = setting.FachName3;
                                        }
                                        if (!string.IsNullOrEmpty(setting.FachOrt))
                                        {
                                            ansp.Ort = setting.FachOrt;
                                            body.Ansp_Ort = setting.FachOrt;
                                        }
                                        if (!string.IsNullOrEmpty(setting.FachPLZ))
                                        {
                                            ansp.PLZ = setting.FachPLZ;
                                            body.Ansp_PLZ = setting.FachPLZ;
                                        }
                                        if (!string.IsNullOrEmpty(setting.FachStrasse))
                                        {
                                            ansp.Strasse = setting.FachStrasse;
                                            body.Ansp_Strasse = setting.FachStrasse;
                                        }

                                        if (!string.IsNullOrEmpty(setting.FachHausNr))
                                        {
                                            ansp.Haus_Nr = setting.FachHausNr;
                                            body.Ansp_Haus_Nr = setting.FachHausNr;
                                        }

                                        // The contact block is sent only when name, telephone,
                                        // FachName1, PLZ and Ort are all set. Otherwise it is left
                                        // out of the XML, while the body still records whichever
                                        // values were present.
                                        if (!string.IsNullOrEmpty(ansp.Name_Ansprechpartner) && !string.IsNullOrEmpty(ansp.Telefon_Ansprechpartner) && !string.IsNullOrEmpty(ansp.Name) && !string.IsNullOrEmpty(ansp.PLZ) && !string.IsNullOrEmpty(ansp.Ort))
                                        {
                                            anf.Ansprechpartner = ansp;
                                        }
                                    }

                                    // The begin is checked before it becomes the start of absence
                                    // in the XML and the body.
                                    Kernpruefung.DXAU_300(slr.Begin);

                                    anf.Abwesenheit_ab_AG = slr.Begin;
                                    body.AUAG = slr.Begin;

                                    // Takes the company-number history row that ends after the
                                    // begin and ends soonest. Rows ending on or before the begin
                                    // are ignored. With no such row, the person's current company
                                    // number is used.
                                    var perhistory = db.tblPERSON_HISTORY_COMPANYNUMBER.OrderBy(b => b.DateTo).Where(b => b.PersonalNoAlpha == p.PersonalNoAlpha && b.DateTo > slr.Begin).FirstOrDefault();
                                    if (perhistory != null)
                                    {
                                        anf.Betriebsnummer_Verursacher = perhistory.CompanyNumber;
                                        body.Betriebsnummer_Verursacher = perhistory.CompanyNumber;
                                    }
                                    else
                                    {
                                        anf.Betriebsnummer_Verursacher = p.CompanyNumber;
                                        body.Betriebsnummer_Verursacher = p.CompanyNumber;
                                    }

                                    // Test
                                    if (string.IsNullOrEmpty(setting.BetriebsnrAbrechnung) || !EAUHelper.CheckCompanyNumber(setting.BetriebsnrAbrechnung))
                                    {
                                        // The billing office number is validated again for every
                                        // new request. An invalid number fails each of them
                                        // through the per-request catch, while cancellations do
                                        // not reach this check.
                                        throw new Exception("Die Betriebsnummer der Abrechnungsstelle ist nicht gültig (Länge ungleich 8 Ziffer, fehlerhafte Prüfziffer).");
                                    }

                                    anf.BBNR_Abrechnungsstelle = setting.BetriebsnrAbrechnung;
                                    body.BBNR_Abrechnungsstelle = setting.BetriebsnrAbrechnung;

                                    art.Item = anf;
                                }

                                // end "neue Anforderung senden"
                                req.Art_der_Meldung = art;
                                req.Steuerungsdaten = steuerungsdaten;

                                // Adding the body to the header's collection lets the next
                                // SaveChanges insert both together.
                                header.tblEAU_REQUEST_BODY.Add(body);

                                // Stores the body, the header on its first save, the trimmed
                                // person data and any warning rows added so far, all inside the
                                // transaction.
                                db.SaveChanges();
                                // The link between the request and its body is stored by a later
                                // SaveChanges: the next request's save or the one after the files
                                // are written.
                                slr.tblEAU_REQUEST_BODY = body;

                                requests.Add(req);
                            }
                            catch (Exception v)
                            {
                                // The error is attached to the request, so GetSickleaveRequests
                                // skips it for the rest of today. The body is taken off the header
                                // and detached so later saves neither insert nor retry it. Remove
                                // does nothing when the failure came before the body was added.
                                string s = EAUException.GetExceptionDetails(v);
                                tblERRORLOG error = new tblERRORLOG()
                                {
                                    Description = "Fehler bei der Erstellung der eAU Abfrage zu dieser Person: " + s,
                                    ErrorDate = DateTime.Now,
                                    ErrorProcessed = false,
                                    ErrorType = 0
                                };
                                header.tblEAU_REQUEST_BODY.Remove(body);
                                db.Entry(body).State = EntityState.Detached;
                                slr.tblERRORLOGs.Add(error);
                                log.Debug("Fehler bei der Erstellung der eAU Abfrage zu dieser Person: " + s);
                            }
                        }

                        #endregion

                        if (!test)
                        {
                            // Outside test mode, a receiving office whose requests were all
                            // rejected gets no header, no file and no file sequence number. The
                            // remaining offices are still processed in this run.
                            if (requests.Count == 0)
                            {
                                // write data only, when at least one or more requests are available.
                                log.Fatal("Es gibt keine eAU Abfrage innerhalb einer XML Datei für eine Annahmestelle.");
                                EAUHelper.TakeBackFileSequenceNo(entry.Key, db);
                                db.tblEAU_REQUEST_HEADER.Remove(header);
                                db.SaveChanges();
                                continue;
                            }
                        }

                        // In test mode an empty request list also reaches this point and produces
                        // a file with an empty body section.
                        x.Sendungs_Body = requests.ToArray();

                        XmlSerializer s1 = new XmlSerializer(x.GetType());

                        log.Debug("Schreibe XML Datei");
                        int counter = 1;

                        // The archive folder is created if missing. CreateDirectory does nothing
                        // when it already exists.
                        string savePath = EAUHelper.ProgramData + @"\REINER SCT\timeCard 10\eAU_Request";
                        Directory.CreateDirectory(savePath);

                        // Finds the first free name EEAA0001, EEAA0002 and so on in the send
                        // folder, and the archive copy gets the same base name plus receiver and
                        // sequence number. Example: with EEAA0001 and EEAA0002 present, the third
                        // pass picks EEAA0003. The counter is raised before the limit check, so
                        // building EEAA0998 already throws and EEAA0997 is the last name used.
                        do
                        {
                            // Only the send-folder name is tested for existence. An archive file
                            // of the same name is overwritten below.
                            inDakotaFile = Path.Combine(Dakota.SendPath, "EEAA0" + counter.ToString("D3"));
                            fileName = Path.Combine(savePath, "EEAA0" + counter.ToString("D3") + "_" + entry.Key + "_" + fileSequenz + ".xml");
                            counter++;
                            if (counter >= 999)
                            {
                                throw new Exception("Über 999 Requestdateien im Dakota Datenordner vorhanden.");
                            }
                        }
                        while (File.Exists(inDakotaFile));

                        bool append = false;
                        Encoding enc = Encoding.GetEncoding("ISO-8859-1");
                        // Both files are serialized from the same object with ISO-8859-1 and
                        // overwrite any file of that name.
                        using (StreamWriter fs = new StreamWriter(inDakotaFile, append, enc))
                        {
                            s1.Serialize(fs, x);
                        }
                        // Each file is recorded right after it is written. A file whose write
                        // failed is never recorded, so the outer catch removes it through
                        // inDakotaFile or fileName.
                        writtenFiles.Add(inDakotaFile);

                        // write additional to sentfiles folder!
                        using (StreamWriter fs = new StreamWriter(fileName, append, enc))
                        {
                            s1.Serialize(fs, x);
                        }
                        writtenFiles.Add(fileName);

                        log.Debug("XML Datei wurde geschrieben: " + inDakotaFile);

                        try
                        {
                            // This save comes after both files have been written. If it fails, the
                            // files written in this run are removed and the database is rolled
                            // back.
                            db.SaveChanges();
                        }
                        catch (Exception x1)
                        {
                            log.Fatal("Datenbankfehler bei Erstellung eAU Abfrage: " + EAUException.GetExceptionDetails(x1));
                            EAUHelper.DeleteFiles(writtenFiles);
                            transaction.Rollback();
                            // Files of earlier groups are deleted too, because writtenFiles spans
                            // the whole run. The method still returns true, and only the log shows
                            // the failure.
                            return true;
                        }

                        log.Debug("Datenbank wurde aktualisiert.");
                    }

                    // Commit comes after all files of all groups are on disk. If it throws, the
                    // outer catch deletes them.
                    transaction.Commit();
                }
            }
            catch (Exception x)
            {
                // delete files
                EAUHelper.DeleteFiles(writtenFiles);
                // The two current names are deleted separately because a file that failed during
                // writing was never added to writtenFiles. File.Exists also covers names already
                // deleted above or never created.
                if (!string.IsNullOrEmpty(inDakotaFile))
                {
                    if (File.Exists(inDakotaFile))
                    {
                        File.Delete(inDakotaFile);
                    }
                }

                if (!string.IsNullOrEmpty(fileName))
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }

                log.Fatal("Globaler Fehler in EUARequestGen " + EAUException.GetExceptionDetails(x));

                log.Fatal("Rollback ==>");
                // transaction is null only when BeginTransaction itself threw, since it is the
                // first statement in the try.
                if (transaction != null)
                {
                    // The using block has already disposed the transaction, which rolls it back.
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception xRollback)
                    {
                        log.Fatal("Rollback nicht möglich: " + xRollback.Message);
                    }
                    log.Fatal("Fehler bei der Erstellung der eAU Abfrage: " + x.Message);
                }
                else
                {
                    log.Fatal("Fehler bei der Erstellung der eAU Abfrage. Achtung, es wurde kein Rollback durchgeführt. " + x.Message);
                }
            }

            // Reached both after a commit and after the outer catch has logged and cleaned up.
            return true;
        }
    }
}
