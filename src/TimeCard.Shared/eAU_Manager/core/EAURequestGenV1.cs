/*
 * Turns pending sick-leave requests into eAU request files in the AGTOSV XML format, and stores a
 * database header and body row next to each XML element. GetSickleaveRequests selects recent
 * requests that are not yet sent and have no error logged today. CreateXMLRequestFile checks each
 * one against the person, insurance and employment data: a rejected request gets error and
 * response rows, and the rest are grouped by the insurance's DAVBN. For each group it builds one
 * header, checks and fills one body per request, writes the file to the send folder and a copy
 * under ProgramData, then saves. All of this runs in one transaction that is committed at the end.
 * The method returns false only from its three early exits; every other path, including
 * rolled-back failures, returns true.
 */
using eAU_1_0;
using eAU_Entity.EntityFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.Entity;

namespace eAU_Manager.core
{
    /// <summary>
    /// Holds no instance state: both methods are static and share only the logger, so each call
    /// works only on the context passed in.
    /// </summary>
    public class EAURequestGenV1
    {
        /// <summary>
        /// Class-wide NLog logger used for debug messages only; problems meant for users are
        /// written as tblERRORLOG rows instead.
        /// </summary>
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Selects the sick-leave requests that still need an eAU request: no request body yet
        /// (refEAURequest is null), created within the look-back window, and no error attached
        /// today. Example: with a 14-day window, a request created 20 days ago is not returned at
        /// all, while one created 3 days ago that got an error this morning is held back until the
        /// first run tomorrow.
        /// </summary>
        private static List<ltblSICKLEAVE_REQUEST> GetSickleaveRequests(eAU_TIMECARDEntities db)
        {
            // Fallback window, used only when the settings table has no row.
            int maxDaysBeforeToday = 14;
            // Only the first settings row is read; any further rows have no effect.
            tblSETTING setting = db.tblSETTINGS.FirstOrDefault();

            if (setting != null)
            {
                maxDaysBeforeToday = setting.MaxDaysBeforeToday;
            }

            // Based on the current time rather than midnight, so the boundary moves with the time
            // of the run: a 14-day window started at 10:00 excludes requests created before 10:00
            // fourteen days earlier.
            DateTime minDate = DateTime.Now.AddDays(-maxDaysBeforeToday);

            // ToList loads the candidates, so the error filter below runs in memory over each
            // loaded request's attached error rows.
            List<ltblSICKLEAVE_REQUEST> allSickLeaveRequests = db.ltblSICKLEAVE_REQUEST.Where(i => i.refEAURequest == null && i.Created >= minDate).ToList();

            List<ltblSICKLEAVE_REQUEST> allRetryNecc = new List<ltblSICKLEAVE_REQUEST>();

            foreach (ltblSICKLEAVE_REQUEST req in allSickLeaveRequests)
            {
                // Only the calendar date is compared, so any error attached to the request today,
                // including those added by CreateXMLRequestFile, holds it back until the next day.
                if (!req.tblERRORLOGs.Where(t => t.ErrorDate.Date == DateTime.Today).Any())
                {
                    allRetryNecc.Add(req);
                }
            }

            return allRetryNecc;
        }

        /// <summary>
        /// Runs one generation pass: filters the pending requests, groups them by receiving key,
        /// and for each key writes one XML file plus an archive copy and stores matching header and
        /// body rows. The test flag only lifts the block on the fixed sender number below; it
        /// changes nothing else in the run.
        /// </summary>
        public static bool CreateXMLRequestFile(eAU_TIMECARDEntities db, bool test)
        {
            // Read once and reused as the sender in every header and body, and as the prefix of
            // each Aktenzeichen_Verursacher.
            string fromBN = Dakota.Absendernummer;

            // Bei fehlendem Zertifikat im Dakota können hier keine 
            // Anfragen erstellt werden, außer im Testmodus
            if (test == false && fromBN == "00000000")
            {
                // Returns without writing any error row, unlike the empty-number case below.
                return false;
            }

            // Checked after the test-mode block, so an empty number stops the run even in test
            // mode; its error row is saved at once, before any transaction exists.
            if (string.IsNullOrEmpty(fromBN))
            {
                tblERRORLOG erCert = new tblERRORLOG()
                {
                    Description = "Die Datenübertragungssoftware dakota für eAU Abfragen ist installiert, es wurde aber (noch) kein gültiges dakota Zertifikat für die Datenübertragung gefunden.",
                    ErrorDate = DateTime.Now,
                    ErrorProcessed = false,
                    ErrorType = 0
                };

                db.tblERRORLOGs.Add(erCert);
                db.SaveChanges();
                return false;
            }

            // Declared outside the try so the outer catch can reach it; it stays null there only
            // when BeginTransaction itself throws.
            DbContextTransaction trans = null;

            // Reassigned for each key and each record; kept at method scope so the per-record
            // catch can take the current body out of the current header.
            tblEAU_REQUEST_HEADER requestHeader = null;
            tblEAU_REQUEST_BODY requestBody = null;

            // Holds the XML records of the current key only; a new list is made per key, and its
            // count decides whether a file is written.
            List<eAU_1_0.Anforderung_eAU_AG> allAuAGRequests = null;

            // Hold the last paths built; the outer catch deletes them as well, in case a write
            // failed before the path reached writtenFiles.
            string outputFile = string.Empty;
            string outputFile2 = string.Empty;
            // Collects every file written in this call across all keys, so a later failure can
            // delete all of them.
            List<string> writtenFiles = new List<string>();

            // Accepted requests grouped by the insurance's DAVBN; each key gets its own header,
            // file name and Empfaengernummer. Example: three requests whose insurances share one
            // DAVBN and one with a different DAVBN give two keys and two files.
            Dictionary<string, List<ltblSICKLEAVE_REQUEST>> dicHealthCompany = new Dictionary<string, List<ltblSICKLEAVE_REQUEST>>();

            try
            {
                // Every save from here on, including the error and response rows of rejected
                // requests, belongs to this transaction and becomes permanent only when Commit is
                // reached.
                using (trans = db.Database.BeginTransaction())
                {
                    // Read again inside the transaction; GetSickleaveRequests reads its own copy
                    // only for the window.
                    tblSETTING setting = db.tblSETTINGS.FirstOrDefault();

                    // Without a settings row no header or contact data can be filled, so the run
                    // stops before any request is examined.
                    if (setting == null)
                    {
                        tblERRORLOG er = new tblERRORLOG()
                        {
                            Description = "Es gibt keine Einstellungen in der Datenbank (eAU_TIMECARD.tblSETTINGS ist leer)",
                            ErrorDate = DateTime.Now,
                            ErrorProcessed = false,
                            ErrorType = 0
                        };

                        db.tblERRORLOGs.Add(er);
                        db.SaveChanges();
                        return false;
                    }

                    // Runs in the same context, so the selected requests are tracked entities that
                    // the loops below update directly.
                    List<ltblSICKLEAVE_REQUEST> allSickLeaveRequests = GetSickleaveRequests(db);

                    //Wenn Stammdaten der Versicherung in der DB nicht stimmen,
                    //muss die Anfrage angepasst werden an Krankenkasse
                    //und neu abgesendet werden.
                    //Alle krankenkasseninternen Verstöße gegen Formatierung könnten hier getestet
                    //werden. Manche Fehler werden sich erst in der Rückmeldung der Kassen herausstellen.
                    foreach (ltblSICKLEAVE_REQUEST slr in allSickLeaveRequests)
                    {
                        // Matched by PersonalNoAlpha; if several persons share that number, the
                        // first one returned is used.
                        tblPERSON person = db.tblPERSONs.Where(p => p.PersonalNoAlpha == slr.PersonalNoAlpha).FirstOrDefault();

                        // Every rejection in this loop follows one pattern: an error row attached
                        // to the request, which makes GetSickleaveRequests skip it for the rest of
                        // the day, plus a response row with eState 1, no dates and the same text,
                        // saved at once inside the transaction.
                        if (person != null)
                        {
                            // Krankenkassendaten aus Personalstammdatenverwaltung holen
                            tblHEALTH_INSURANCE hi = person.GetHealthInsuranceByDate(db, slr.Begin);

                            // Daten der Krankenkasse fehlen
                            if (hi == null)
                            {
                                tblERRORLOG el = new tblERRORLOG()
                                {
                                    Description = "Die Person " + person.Firstname + " " + person.Surname + " ist zum Zeitpunkt der Krankheit nicht gesetzlich versichert. Für privat versicherte Mitarbeiter ist keine eAU Abfrage möglich.",
                                    ErrorDate = DateTime.Now,
                                    ErrorProcessed = false,
                                    ErrorType = 0
                                };

                                slr.tblERRORLOGs.Add(el);

                                ltblSICKLEAVE_RESPONSE rr = new ltblSICKLEAVE_RESPONSE()
                                {
                                    refSickLeave = slr.refSickleave,
                                    refStorno = null,
                                    Created = DateTime.Now,
                                    eState = 1,
                                    From = null,
                                    To = null,
                                    Description = el.Description,
                                    DiagnoseDate = null
                                };

                                db.ltblSICKLEAVE_RESPONSE.Add(rr);
                                db.SaveChanges();
                                // The request goes into no group and gets no body in this run.
                                continue;
                            }

                            // Wenn der AU-Beginn vor dem _ersten_ Eintrittsdatum liegt,
                            // Dann gibt es bei der eAU keinen Datensatz
                            // => auf jeden Fall abbrechen
                            if (slr.Begin < person.DateOfEntry)
                            {
                                // Looks for an earlier employment period that covers the begin
                                // date, with strict bounds on both sides. Example: current entry
                                // on day 100 and an earlier period from day 10 to day 60; a begin
                                // on day 30 finds that period and is accepted, while a begin on
                                // day 80 or exactly on day 10 finds none and is rejected.
                                tblPERSON_HISTORY_ENTRYDATE history = db.tblPERSON_HISTORY_ENTRYDATE.OrderBy(h => h.DateOfTermination)
                                    .Where(h => h.PersonalNoAlpha == person.PersonalNoAlpha && h.DateOfTermination > slr.Begin
                                        && h.DateOfEntry < slr.Begin).FirstOrDefault();

                                // Person zum Zeitpunkt der Krank-Meldung nicht angestellt.
                                if (history == null)
                                {
                                    tblERRORLOG er = new tblERRORLOG()
                                    {
                                        Description = "Die Person " + person.Firstname + " " + person.Surname + " ist zu dem Zeitpunkt der Krankheit nicht angestellt.",
                                        ErrorDate = DateTime.Now,
                                        ErrorProcessed = false,
                                        ErrorType = 0
                                    };

                                    slr.tblERRORLOGs.Add(er);

                                    ltblSICKLEAVE_RESPONSE rr = new ltblSICKLEAVE_RESPONSE()
                                    {
                                        refSickLeave = slr.refSickleave,
                                        refStorno = null,
                                        Created = DateTime.Now,
                                        eState = 1,
                                        From = null,
                                        To = null,
                                        Description = er.Description,
                                        DiagnoseDate = null
                                    };

                                    db.ltblSICKLEAVE_RESPONSE.Add(rr);
                                    db.SaveChanges();
                                    continue;
                                } // Ende if history == null
                            } // Ende if slr.Begin < person.DateOfEntry

                            // Reached for each person who has insurance and was employed on the
                            // begin date.
                            if (dicHealthCompany.ContainsKey(hi.DAVBN))
                            {
                                List<ltblSICKLEAVE_REQUEST> lsRequest = dicHealthCompany[hi.DAVBN];
                                lsRequest.Add(slr);
                            }
                            else
                            {
                                List<ltblSICKLEAVE_REQUEST> lsRequest = new List<ltblSICKLEAVE_REQUEST>();
                                lsRequest.Add(slr);
                                dicHealthCompany.Add(hi.DAVBN, lsRequest);
                            }
                        } // Ende person != null
                        else
                        {
                            // A request whose personnel number matches no person is rejected the
                            // same way; no continue is needed because this is the last branch.
                            tblERRORLOG el = new tblERRORLOG()
                            {
                                Description = "Die Person mit der Personalnummer " + slr.PersonalNoAlpha + " ist im timeCard eAU System nicht vorhanden.",
                                ErrorDate = DateTime.Now,
                                ErrorProcessed = false,
                                ErrorType = 0
                            };

                            slr.tblERRORLOGs.Add(el);

                            ltblSICKLEAVE_RESPONSE rr = new ltblSICKLEAVE_RESPONSE()
                            {
                                refSickLeave = slr.refSickleave,
                                refStorno = null,
                                Created = DateTime.Now,
                                eState = 1,
                                From = null,
                                To = null,
                                Description = el.Description,
                                DiagnoseDate = null
                            };

                            db.ltblSICKLEAVE_RESPONSE.Add(rr);
                            db.SaveChanges();
                        }
                    } // Ende foreach

                    // Je nach Empfängernummer/BB-Nr-Krankenkasse muss eine eigene 
                    // XML-Datei Anfrage-eAU-Abfrage erstellt werden
                    foreach (KeyValuePair<string, List<ltblSICKLEAVE_REQUEST>> kvPair in dicHealthCompany)
                    {
                        // Default values
                        requestHeader = new tblEAU_REQUEST_HEADER()
                        {
                            Created = DateTime.Now,
                            Verfahrensmerkmal = "---",
                            Versionsnummer = "0.0.0",
                            Absendernummer = "0",
                            Empfaengernummer = "0",
                            Datum_Erstellung = DateTime.Today,
                            Dateifolgenummer = "0"
                        };

                        // The header created just above holds placeholder values; the steps below
                        // overwrite them before the header is first saved.
                        allAuAGRequests = new List<eAU_1_0.Anforderung_eAU_AG>();

                        // The header row stores 001, while the XML shipment and its header below
                        // declare 1.0.0.
                        requestHeader.Versionsnummer = "001";

                        // Serversystem Ansprechpartner, wer hat EAA erstellt?
                        eAU_1_0.AGTOSVSendungHeaderAGTOSVKommunikationsdaten headerCommData = new eAU_1_0.AGTOSVSendungHeaderAGTOSVKommunikationsdaten();

                        // A TechnGeschlecht other than M, W, X or D leaves both
                        // Anrede_Ansprechpartner and Anrede_Ansp unset.
                        switch (setting.TechnGeschlecht)
                        {
                            case "M":
                                {
                                    headerCommData.Anrede_Ansprechpartner = eAU_1_0.Kennzeichen_MWX_Typ.M;
                                    requestHeader.Anrede_Ansp = "M";
                                    break;
                                }
                            case "W":
                                {
                                    headerCommData.Anrede_Ansprechpartner = eAU_1_0.Kennzeichen_MWX_Typ.W;
                                    requestHeader.Anrede_Ansp = "W";
                                    break;
                                }
                            case "X":
                                {
                                    headerCommData.Anrede_Ansprechpartner = eAU_1_0.Kennzeichen_MWX_Typ.X;
                                    requestHeader.Anrede_Ansp = "X";
                                    break;
                                }
                            case "D":
                                {
                                    headerCommData.Anrede_Ansprechpartner = eAU_1_0.Kennzeichen_MWX_Typ.D;
                                    requestHeader.Anrede_Ansp = "D";
                                    break;
                                }
                        }

                        // The first company name is always copied; the second and third are copied
                        // only when filled, and only into the XML.
                        headerCommData.Name_Dateiersteller = setting.BetriebName1;
                        requestHeader.Name_Dateiersteller = setting.BetriebName1;

                        if (!string.IsNullOrEmpty(setting.BetriebName2))
                        {
                            headerCommData.Name_Dateiersteller_2 = setting.BetriebName2;
                        }

                        if (!string.IsNullOrEmpty(setting.BetriebName3))
                        {
                            headerCommData.Name_Dateiersteller_3 = setting.BetriebName3;
                        }

                        headerCommData.Ort_Betrieb = setting.BetriebOrt;
                        requestHeader.Ort_Betrieb = setting.BetriebOrt;

                        headerCommData.PLZ_Betrieb = setting.BetriebPLZ;
                        requestHeader.PLZ_Betrieb = setting.BetriebPLZ;

                        // The product and modification identifiers come from Versioning and are
                        // repeated in every body row.
                        headerCommData.Prod_ID = Versioning.PROD_ID;
                        requestHeader.Produkt_Identifier = Versioning.PROD_ID;

                        headerCommData.Mod_ID = Versioning.MOD_ID;
                        requestHeader.Modifikations_Identifier = Versioning.MOD_ID;

                        headerCommData.Strasse_Betrieb = setting.BetriebStrasse;
                        requestHeader.Strasse_Betrieb = setting.BetriebStrasse;

                        headerCommData.Hausnummer_Betrieb = setting.BetriebHausNr;
                        requestHeader.Haus_Nr_Betrieb = setting.BetriebHausNr;

                        headerCommData.Name_Ansprechpartner = setting.TechnName;
                        requestHeader.Vorname_Ansp = setting.TechnName;
                        requestHeader.Nachname_Ansp = setting.TechnName;

                        headerCommData.Telefonnummer_Ansprechpartner = setting.TechnTelefon;
                        requestHeader.Telefon_Ansp = setting.TechnTelefon;

                        // The fax is optional and, like the extra company names, goes only into
                        // the XML.
                        if (!string.IsNullOrEmpty(setting.TechnFax))
                        {
                            headerCommData.Faxnummer_Ansprechpartner = setting.TechnFax;
                        }

                        // This call sits outside the per-record try, so an exception here reaches
                        // the outer catch and abandons the whole run, not just this key.
                        Kernpruefung.DXAU_100(setting.TechnEMail);

                        headerCommData.EMail_Ansprechpartner = setting.TechnEMail;
                        requestHeader.Email_Ansp = setting.TechnEMail;

                        eAU_1_0.AGTOSVSendungHeaderAGTOSVVorlaufsatz vorlaufsatz = new eAU_1_0.AGTOSVSendungHeaderAGTOSVVorlaufsatz();

                        // The procedure marker is fixed to EAA; the header row stores its enum
                        // name as text.
                        eAU_1_0.AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal verfahrensmerkmal = eAU_1_0.AGTOSVSendungHeaderAGTOSVVorlaufsatzVerfahrensmerkmal.EAA;

                        vorlaufsatz.Verfahrensmerkmal = verfahrensmerkmal;
                        requestHeader.Verfahrensmerkmal = verfahrensmerkmal.ToString();

                        vorlaufsatz.Absendernummer = fromBN;
                        requestHeader.Absendernummer = fromBN;

                        // 2020  EAU 5.1 kasse ist immer Empfänger
                        vorlaufsatz.Empfaengernummer = kvPair.Key;
                        requestHeader.Empfaengernummer = kvPair.Key;

                        // These are two separate reads of DateTime.Now, so the XML value and the
                        // row value can differ by a few ticks.
                        vorlaufsatz.Datum_Erstellung = DateTime.Now;
                        requestHeader.Datum_Erstellung = DateTime.Now;

                        // Takes the next file sequence number for this key. It becomes part of the
                        // file name and is handed back below if the key ends up with no valid
                        // records.
                        string nextSeqNo = EAUHelper.GetNextFileSequenceNo(kvPair.Key, db);

                        vorlaufsatz.Dateifolgenummer = nextSeqNo;
                        requestHeader.Dateifolgenummer = nextSeqNo;

                        // Added before the bodies so each body can be attached through the
                        // header's collection; nothing is written until the SaveChanges after the
                        // first valid record.
                        db.tblEAU_REQUEST_HEADER.Add(requestHeader);

                        // Rumpfsatz anlegen
                        eAU_1_0.AGTOSVSendungHeaderAGTOSV headerAGTOS = new eAU_1_0.AGTOSVSendungHeaderAGTOSV();

                        headerAGTOS.Versionsnummer = "1.0.0";
                        headerAGTOS.Vorlaufsatz = vorlaufsatz;
                        headerAGTOS.Kommunikationsdaten = headerCommData;

                        // XML-Sendung
                        eAU_1_0.AGTOSV agtos = new AGTOSV();

                        // The records themselves are assigned only after the loop, once it is
                        // known that at least one passed.
                        agtos.SendungHeaderAGTOSV = headerAGTOS;
                        agtos.Versionsnummer = "1.0.0";

                        // Alle Krankmeldungen für eine KK hinzufügen.
                        foreach (ltblSICKLEAVE_REQUEST slr in kvPair.Value)
                        {
                            // Each record has its own try: an exception rejects only this record,
                            // while the continue branches below reject it without throwing.
                            try
                            {
                                // Starts the body with placeholder values so required columns have
                                // content; a body is kept only when the record completes.
                                requestBody = new tblEAU_REQUEST_BODY()
                                {
                                    Created = DateTime.Now,
                                    Versionsnummer = "0.0.0",
                                    Absendernummer = fromBN,
                                    Empfaengernummer = "0",
                                    Datum_Erstellung = DateTime.Today,
                                    Datensatz_ID = "0",
                                    Aktenzeichen_Verursacher = "0",
                                    Stornokennzeichen = string.Empty,
                                    Ansp_Name = string.Empty,
                                    Ansp_Telefon = string.Empty,
                                    Ansp_FAX = string.Empty,
                                    Ansp_Email = string.Empty,
                                };

                                // Looked up again because the grouping loop did not keep the
                                // person. A missing person here adds an error row that is not
                                // attached to the request, so the today filter in
                                // GetSickleaveRequests does not see it.
                                tblPERSON person = db.tblPERSONs.Where(pers => pers.PersonalNoAlpha == slr.PersonalNoAlpha).FirstOrDefault();

                                if (person == null)
                                {
                                    tblERRORLOG er = new tblERRORLOG()
                                    {
                                        Description = "Die Person ist im eAU System nicht vorhanden: " + slr.PersonalNoAlpha,
                                        ErrorDate = DateTime.Now,
                                        ErrorProcessed = false,
                                        ErrorType = 0
                                    };

                                    db.tblERRORLOGs.Add(er);
                                    continue;
                                }

                                // Example: a person last synchronized 31 days ago gets the
                                // warning, one synchronized 29 days ago does not.
                                DateTime prev30Days = DateTime.Now.AddDays(-30);

                                if (person.LastSyncEAP < prev30Days)
                                {
                                    tblERRORLOG er = new tblERRORLOG()
                                    {
                                        Description = "Für die Person " + person.Firstname + " " + person.Surname + " erfolgt die eAU Abfrage auf veralteten Stammdaten. Bitte Synchronisation der Stammdaten aus EAP Programm alle 30 Tage durchführen. (eAU Verwaltungskonsole -> Stammdaten importieren aus EAP Programm)",
                                        ErrorDate = DateTime.Now,
                                        ErrorProcessed = false,
                                        ErrorType = 0
                                    };

                                    // Only a warning: there is no continue, so the request is
                                    // still sent.
                                    db.tblERRORLOGs.Add(er);
                                }

                                requestBody.Versionsnummer = "001";

                                // Name des Arbeitnehmers
                                eAU_1_0.Angaben_Name_Ctp nameType = new eAU_1_0.Angaben_Name_Ctp();

                                // Unlike the contact switches, any value other than M, W or D,
                                // including an empty one, is sent as X.
                                switch (person.Gender)
                                {
                                    case "M":
                                        {
                                            nameType.Geschlecht = Kennzeichen_MWX_Typ.M;
                                            requestBody.MA_Geschlecht = "M";
                                            break;
                                        }
                                    case "W":
                                        {
                                            nameType.Geschlecht = Kennzeichen_MWX_Typ.W;
                                            requestBody.MA_Geschlecht = "W";
                                            break;
                                        }
                                    case "D":
                                        {
                                            nameType.Geschlecht = Kennzeichen_MWX_Typ.D;
                                            requestBody.MA_Geschlecht = "D";
                                            break;
                                        }
                                    default:
                                        {
                                            nameType.Geschlecht = Kennzeichen_MWX_Typ.X;
                                            requestBody.MA_Geschlecht = "X";
                                            break;
                                        }
                                }

                                // Null becomes empty so Trim cannot fail. The trimmed value is
                                // written back to the tracked person and saved with the next
                                // SaveChanges.
                                if (string.IsNullOrEmpty(person.Firstname))
                                {
                                    person.Firstname = string.Empty;
                                }

                                person.Firstname = person.Firstname.Trim();

                                // These checks get the trimmed first name; if any of them throws,
                                // the per-record catch rejects this request. DXAU_212 and DXAU_214
                                // also get the surname, which is not yet trimmed at this point.
                                Kernpruefung.DXAU_200(person.Firstname);
                                Kernpruefung.DXAU_202(person.Firstname);
                                Kernpruefung.DXAU_204(person.Firstname);
                                Kernpruefung.DXAU_206(person.Firstname);
                                Kernpruefung.DXAU_208(person.Firstname);
                                Kernpruefung.DXAU_210(person.Firstname);
                                Kernpruefung.DXAU_212(person.Firstname, person.Surname);
                                Kernpruefung.DXAU_214(person.Firstname, person.Surname);
                                Kernpruefung.DXAU_216(person.Firstname);

                                nameType.Vorname = person.Firstname;
                                requestBody.MA_Vorname = person.Firstname;

                                // Same handling as the first name: null becomes empty, then the
                                // trimmed value is written back to the person.
                                if (string.IsNullOrEmpty(person.Surname))
                                {
                                    person.Surname = string.Empty;
                                }

                                person.Surname = person.Surname.Trim();

                                // If any surname check throws, the per-record catch rejects the
                                // request, as with the first-name checks.
                                Kernpruefung.DXAU_220(person.Surname);
                                Kernpruefung.DXAU_222(person.Surname);
                                Kernpruefung.DXAU_224(person.Surname);
                                Kernpruefung.DXAU_226(person.Surname);
                                Kernpruefung.DXAU_228(person.Surname);
                                Kernpruefung.DXAU_230(person.Surname);
                                Kernpruefung.DXAU_232(person.Surname);
                                Kernpruefung.DXAU_234(person.Surname);
                                Kernpruefung.DXAU_236(person.Surname);

                                nameType.Familienname = person.Surname;
                                requestBody.MA_Familienname = person.Surname;

                                // These flags decide below whether the record may go out without a
                                // social security number.
                                bool hasSVNR = false;
                                bool hasBirthplace = false;
                                bool hasBirthName = false;

                                // Any value that is not exactly 12 characters counts as missing.
                                // Example: an 11-character entry is not sent, and the record then
                                // needs both a birth name and a birthplace.
                                if (string.IsNullOrEmpty(person.SocialSecurityNumber) || person.SocialSecurityNumber.Length != 12)
                                {
                                    // KEIN FEHLER. NORMALER FALL!
                                    //                                     
                                    // Leere SV Nummer
                                    // (Alle XML Elemente MÜSSEN vorhanden sein, deswegen MUSS ein leerer Wert vorhanden sein)
                                    requestBody.MA_VSNR = " ";
                                }
                                else
                                {
                                    hasSVNR = true;

                                    // Upper-cased the same way for the XML and the row.
                                    nameType.VSNR = person.SocialSecurityNumber.ToUpperInvariant();
                                    requestBody.MA_VSNR = person.SocialSecurityNumber.ToUpperInvariant();
                                }


                                bool hasNamensergaenzung = false;

                                // Optionale Namensergänzung.
                                // Muss angegeben werden, falls die SVNR nicht angegeben wird.
                                // Es kann aber auch zusätzlich angegeben werden.
                                eAU_1_0.Anforderung_eAU_AGAngaben_zum_ArbeitnehmerEAU_Namensergaenzungen naec = new Anforderung_eAU_AGAngaben_zum_ArbeitnehmerEAU_Namensergaenzungen();

                                // The birthplace is used only when filled; it is trimmed and
                                // written back to the person like the names.
                                if (!string.IsNullOrEmpty(person.Birthplace))
                                {
                                    person.Birthplace = person.Birthplace.Trim();

                                    Kernpruefung.DXAU_280(person.Birthplace);
                                    Kernpruefung.DXAU_282(person.Birthplace);
                                    Kernpruefung.DXAU_284(person.Birthplace);
                                    Kernpruefung.DXAU_286(person.Birthplace);
                                    Kernpruefung.DXAU_288(person.Birthplace);
                                    Kernpruefung.DXAU_290(person.Birthplace);
                                    // This check also gets the social security number, upper-cased
                                    // and empty when null.
                                    Kernpruefung.DXAU_292((person.SocialSecurityNumber ?? string.Empty).ToUpperInvariant(), person.Birthplace);

                                    // Geburtsort
                                    naec.Geburtsort = person.Birthplace;
                                    requestBody.MA_Geburtsort = person.Birthplace;
                                    hasBirthplace = true;
                                    hasNamensergaenzung = true;
                                }

                                // A birth date is needed in every case. Without one the record is
                                // skipped with an error row that is not attached to the request,
                                // even when a social security number is present.
                                if (person.Birthday != null)
                                {
                                    // The XML gets the date as yyyy-MM-dd text in the invariant
                                    // culture, so the output does not depend on the machine's
                                    // culture; the row keeps the DateTime value.
                                    Kernpruefung.DXAU_410(person.Birthday);

                                    // Geburtsdatum
                                    naec.Geburtsdatum = person.Birthday.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                                    requestBody.MA_Geburtsdatum = person.Birthday.Value;
                                    hasNamensergaenzung = true;
                                }
                                else
                                {
                                    tblERRORLOG er = new tblERRORLOG()
                                    {
                                        Description = "Für die Person " + person.Firstname + " " + person.Surname + " ist kein Geburtsdatum hinterlegt in den eAU Stammdaten zu dieser Person.",
                                        ErrorDate = DateTime.Now,
                                        ErrorProcessed = false,
                                        ErrorType = 0
                                    };

                                    db.tblERRORLOGs.Add(er);
                                    continue;
                                }

                                // The birth name is optional; its last two checks compare it with
                                // the first name and the surname.
                                if (!string.IsNullOrEmpty(person.Birthname))
                                {
                                    person.Birthname = person.Birthname.Trim();

                                    Kernpruefung.DXAU_250(person.Birthname);
                                    Kernpruefung.DXAU_252(person.Birthname);
                                    Kernpruefung.DXAU_254(person.Birthname);
                                    Kernpruefung.DXAU_256(person.Birthname);
                                    Kernpruefung.DXAU_258(person.Birthname);
                                    Kernpruefung.DXAU_260(person.Birthname);
                                    Kernpruefung.DXAU_262(person.Birthname);
                                    Kernpruefung.DXAU_264(person.Birthname);
                                    Kernpruefung.DXAU_266(person.Birthname);
                                    Kernpruefung.DXAU_268(person.Firstname, person.Birthname);
                                    Kernpruefung.DXAU_269(person.Surname, person.Birthname);

                                    // Geburtsname
                                    naec.Geburtsname = person.Birthname;
                                    requestBody.MA_Geburtsname = person.Birthname;
                                    hasBirthName = true;
                                    hasNamensergaenzung = true;
                                }

                                //Laut Grafik muss ein Geburtsname + Geburtsort angegeben werden
                                //falls die VNR nicht angegeben wird.
                                if (!hasSVNR)
                                {
                                    // Without a usable social security number, both birth name and
                                    // birthplace must be present. Example: number missing,
                                    // birthplace given, birth name empty gives a skipped record
                                    // with an error row. When the number is present, both may be
                                    // missing.
                                    if (hasBirthName == false || hasBirthplace == false)
                                    {
                                        tblERRORLOG er = new tblERRORLOG()
                                        {
                                            Description = "Für die Person " + person.Firstname + " " + person.Surname + " ist keine Sozialversicherungsnummer hinterlegt. In diesem Fall muss der Geburtsname und der Geburtsort vorhanden sein, mindestens ein Wert fehlt jedoch.",
                                            ErrorDate = DateTime.Now,
                                            ErrorProcessed = false,
                                            ErrorType = 0
                                        };

                                        db.tblERRORLOGs.Add(er);
                                        continue;
                                    }                            
                                }

                                // Angaben zum Arbeitnehmer
                                eAU_1_0.Anforderung_eAU_AGAngaben_zum_Arbeitnehmer angAn = new Anforderung_eAU_AGAngaben_zum_Arbeitnehmer();

                                // Grundangaben
                                angAn.eAU_Grundangabe_Name = nameType;

                                // Namensergänzungen
                                if (hasNamensergaenzung)
                                {
                                    // Because the birth date is required above, this flag is set
                                    // for every record that gets this far.
                                    angAn.eAU_Namensergaenzungen = naec;
                                }

                                // Steuerungdaten - Strukturdatenelement 6.1.1
                                eAU_1_0.SteuerungsdatenType steu = new SteuerungsdatenType();

                                // Absendernummer
                                steu.Absendernummer = fromBN;
                                requestBody.Absendernummer = fromBN;

                                // Empfängernummer
                                steu.Empfaengernummer = person.GetHealthInsuranceByDate(db, slr.Begin).BN;
                                // The receiver is the BN of the insurance valid on the begin date,
                                // while the grouping used its DAVBN. The lookup runs twice, and a
                                // null result here throws into the per-record catch.
                                requestBody.Empfaengernummer = person.GetHealthInsuranceByDate(db, slr.Begin).BN;

                                // Datum der Erstellung (heute)
                                steu.Datum_Erstellung = DateTime.Now;
                                requestBody.Datum_Erstellung = DateTime.Now;

                                // Produkt ID mit der die XML erstellt wurde
                                steu.Prod_ID = Versioning.PROD_ID;
                                requestBody.Produkt_Identifier = Versioning.PROD_ID;

                                // Modifikation ID mit der die XML erstellt wurde
                                steu.Mod_ID = Versioning.MOD_ID;
                                requestBody.Modifikations_Identifier = Versioning.MOD_ID;

                                // GUID erzeugen nach Richtlinien [Datensatz_ID]
                                string guidText = Guid.NewGuid().ToString("N").ToLowerInvariant();

                                // Format N gives 32 hex digits without hyphens. The stored copy
                                // lets a later cancellation quote this ID as
                                // Datensatz_ID_Ursprungsmeldung.
                                steu.Datensatz_ID = guidText;
                                requestBody.Datensatz_ID = guidText;

                                // Aktenzeichen
                                string azVerursacher = fromBN + "-" + slr.Id.ToString("D6");
                                // The request Id is padded to six digits. Example: sender 12345678
                                // and Id 42 give 12345678-000042; an Id above 999999 keeps all its
                                // digits.
                                steu.Aktenzeichen_Verursacher = azVerursacher;
                                requestBody.Aktenzeichen_Verursacher = azVerursacher;

                                // A cancellation points through refStorno to the request it
                                // cancels, and the original body is found through that request's
                                // refEAURequest. If either lookup finds nothing, the record is
                                // sent as a normal request without a cancellation block.
                                if (slr.refStorno != null)
                                {
                                    ltblSICKLEAVE_REQUEST slrStorno = db.ltblSICKLEAVE_REQUEST.Where(t => t.Id == slr.refStorno.Value).FirstOrDefault();

                                    if (slrStorno != null)
                                    {
                                        tblEAU_REQUEST_BODY bodyOrig = db.tblEAU_REQUEST_BODY.Where(t => t.Id == slrStorno.refEAURequest).FirstOrDefault();

                                        if (bodyOrig != null)
                                        {
                                            steu.Stornierung = new SteuerungsdatenTypeStornierung();
                                            steu.Stornierung.Stornokennzeichen = SteuerungsdatenTypeStornierungStornokennzeichen.J;
                                            steu.Stornierung.Datensatz_ID_Ursprungsmeldung = bodyOrig.Datensatz_ID;
                                            requestBody.Stornokennzeichen = SteuerungsdatenTypeStornierungStornokennzeichen.J.ToString();
                                            requestBody.Datensatz_ID_Ursprungsm = bodyOrig.Datensatz_ID;
                                        }
                                    }
                                }

                                eAU_1_0.Anforderung_eAU_AG auAG = new eAU_1_0.Anforderung_eAU_AG();

                                auAG.Angaben_zum_Arbeitnehmer = angAn;

                                // The contact block is built only when FachName is filled;
                                // otherwise the body keeps its empty contact placeholders.
                                if (!string.IsNullOrEmpty(setting.FachName))
                                {
                                    eAU_1_0.AnsprechpartnerType ank = new eAU_1_0.AnsprechpartnerType();
                                    // Set even when FachGeschlecht matches no case; Geschlecht
                                    // then keeps its default value and Ansp_Geschlecht stays
                                    // unset.
                                    ank.GeschlechtSpecified = true;

                                    switch (setting.FachGeschlecht)
                                    {
                                        case "M":
                                            {
                                                ank.Geschlecht = AnsprechpartnerTypeGeschlecht.M;
                                                requestBody.Ansp_Geschlecht = "M";
                                                break;
                                            }
                                        case "W":
                                            {
                                                ank.Geschlecht = AnsprechpartnerTypeGeschlecht.W;
                                                requestBody.Ansp_Geschlecht = "W";
                                                break;
                                            }
                                        case "X":
                                            {
                                                ank.Geschlecht = AnsprechpartnerTypeGeschlecht.X;
                                                requestBody.Ansp_Geschlecht = "X";
                                                break;
                                            }
                                        case "D":
                                            {
                                                ank.Geschlecht = AnsprechpartnerTypeGeschlecht.D;
                                                requestBody.Ansp_Geschlecht = "D";
                                                break;
                                            }
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachName))
                                    {
                                        string fName = setting.FachName;

                                        // Cut to 30 characters for both the XML and the row.
                                        // Example: a 35-character name keeps its first 30.
                                        if (fName.Length > 30)
                                        {
                                            fName = fName.Substring(0, 30);
                                        }

                                        ank.Name_Ansprechpartner = fName;
                                        requestBody.Ansp_Name = fName;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachTelefon))
                                    {
                                        ank.Telefon_Ansprechpartner = setting.FachTelefon;
                                        requestBody.Ansp_Telefon = setting.FachTelefon;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachFax))
                                    {
                                        ank.FAX_Ansprechpartner = setting.FachFax;
                                        requestBody.Ansp_FAX = setting.FachFax;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachEMail))
                                    {
                                        // Unlike the check on the technical e-mail, this one sits
                                        // inside the per-record try, so a failure rejects records
                                        // one by one instead of the whole run.
                                        Kernpruefung.DXAU_100(setting.FachEMail);
                                        ank.E_Mail_Ansprechpartner = setting.FachEMail;
                                        requestBody.Ansp_Email = setting.FachEMail;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachName1))
                                    {
                                        ank.Name_1 = setting.FachName1;
                                        requestBody.Ansp_Name1 = setting.FachName1;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachName2))
                                    {
                                        ank.Name_2 = setting.FachName2;
                                        requestBody.Ansp_Name2 = setting.FachName2;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachName3))
                                    {
                                        ank.Name_3 = setting.FachName3;
                                        requestBody.Ansp_Name3 = setting.FachName3;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachOrt))
                                    {
                                        ank.Ort = setting.FachOrt;
                                        requestBody.Ansp_Ort = setting.FachOrt;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachPLZ))
                                    {
                                        ank.PLZ = setting.FachPLZ;
                                        requestBody.Ansp_PLZ = setting.FachPLZ;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachStrasse))
                                    {
                                        ank.Strasse = setting.FachStrasse;
                                        requestBody.Ansp_Strasse = setting.FachStrasse;
                                    }

                                    if (!string.IsNullOrEmpty(setting.FachHausNr))
                                    {
                                        ank.Haus_Nr = setting.FachHausNr;
                                        requestBody.Ansp_Haus_Nr = setting.FachHausNr;
                                    }

                                    // The block goes into the XML only when name, phone, Name_1,
                                    // postcode and place are all present; the body row stores the
                                    // values either way.
                                    if (!string.IsNullOrEmpty(ank.Name_Ansprechpartner) && !string.IsNullOrEmpty(ank.Telefon_Ansprechpartner) && !string.IsNullOrEmpty(ank.Name_1) && !string.IsNullOrEmpty(ank.PLZ) && !string.IsNullOrEmpty(ank.Ort))
                                    {
                                        // Ansprechpartner
                                        auAG.Ansprechpartner = ank;
                                    }
                                }

                                // Beginndatum der Arbeitsunfähigkeit
                                Kernpruefung.DXAU_300(slr.Begin);
                                // The begin date goes unchanged into the XML and the row after
                                // DXAU_300 has received it.
                                auAG.AU_ab_AG = slr.Begin;
                                requestBody.AUAG = slr.Begin;

                                // Betriebsnummer des Verursachers
                                //BB.NR.beim AG
                                //8-stellige Betriebsnummer (gemäß Betriebsstättenverzeichnis der BA).Endet diese mit zwei Nullen nach der Prüfziffer, 
                                //ist ein“-01”hinzuzufügen. Z.B. BB.Nr. 10001234001 

                                // BB-Nr beim (letzten) AG der in dem Zeitraum für den Arbeitnehmer zuständig war der von der XML-AU-Anfrage betroffen ist:
                                tblPERSON_HISTORY_COMPANYNUMBER person_hist_cn = db.tblPERSON_HISTORY_COMPANYNUMBER.OrderBy(b => b.DateTo)
                                    .Where(b => b.PersonalNoAlpha == person.PersonalNoAlpha && b.DateTo > slr.Begin).FirstOrDefault();

                                // The query picks the history entry with the earliest DateTo after
                                // the begin date. Example: entries ending on day 50 and day 200
                                // with a begin on day 60 select the day-200 entry. With no entry
                                // ending after the begin, the person's current CompanyNumber is
                                // used.
                                if (person_hist_cn != null)
                                {
                                    auAG.Betriebsnummer_Verursacher = person_hist_cn.CompanyNumber;
                                    requestBody.Betriebsnummer_Verursacher = person_hist_cn.CompanyNumber;
                                }
                                else
                                {
                                    auAG.Betriebsnummer_Verursacher = person.CompanyNumber;
                                    requestBody.Betriebsnummer_Verursacher = person.CompanyNumber;
                                }

                                // Binnen BB.NR.der Abrechnungsstelle
                                //8-stellige Betriebsnummer (gemäß Betriebsstättenverzeichnis der BA).Endet diese mit zwei Nullen nach der Prüfziffer, 
                                //ist ein“-01”hinzuzufügen. Z.B. BB.Nr. 10001234001
                                if (string.IsNullOrEmpty(setting.BetriebsnrAbrechnung) || !EAUHelper.CheckCompanyNumber(setting.BetriebsnrAbrechnung))
                                {
                                    // Thrown inside the per-record try, so an invalid number
                                    // rejects each record of the run in turn. Every key then ends
                                    // with no records, hands back its sequence number and writes
                                    // no file.
                                    throw new Exception("Die Betriebsnummer der Abrechnungsstelle ist nicht gültig (Länge ungleich 8 Ziffer, fehlerhafte Prüfziffer).");
                                }

                                auAG.BBNR_Abrechnungsstelle = setting.BetriebsnrAbrechnung;
                                requestBody.BBNR_Abrechnungsstelle = setting.BetriebsnrAbrechnung;

                                auAG.Steuerungsdaten = steu;

                                // Attaching through the header makes this SaveChanges insert the
                                // header with the first valid record and the body each time, all
                                // inside the transaction.
                                requestHeader.tblEAU_REQUEST_BODY.Add(requestBody);
                                db.SaveChanges();

                                // Links the request to the body just saved; a later cancellation
                                // reaches that body's Datensatz_ID through this link.
                                slr.tblEAU_REQUEST_BODY = requestBody;

                                // The record is added to the file list only after all checks have
                                // passed and its body has been saved.
                                allAuAGRequests.Add(auAG);
                            }
                            catch (Exception ex)
                            {
                                string errDetails = EAUException.GetExceptionDetails(ex);

                                tblERRORLOG er = new tblERRORLOG()
                                {
                                    Description = "Fehler bei der Erstellung der eAU Abfrage zu dieser Person: " + errDetails,
                                    ErrorDate = DateTime.Now,
                                    ErrorProcessed = false,
                                    ErrorType = 0
                                };

                                // The body is taken out of the header and detached so a partly
                                // filled body is not inserted by a later SaveChanges. The error
                                // goes on the request, which holds it back for the rest of today.
                                requestHeader.tblEAU_REQUEST_BODY.Remove(requestBody);
                                db.Entry(requestBody).State = EntityState.Detached;

                                slr.tblERRORLOGs.Add(er);
                                log.Debug("Fehler bei der Erstellung der eAU Abfrage zu dieser Person: " + errDetails);
                            }
                        }

                        // An office with no valid records gets no header and no file. The
                        // remaining offices are still processed in this run.
                        if (allAuAGRequests.Count == 0)
                        {
                            log.Debug("Es gibt keine eAU Abfrage innerhalb einer XML Datei für eine Annahmestelle.");
                            // The header was never saved, because that happens only with a valid
                            // record, so removing it leaves nothing for this key. This SaveChanges
                            // still writes the error rows gathered for its records.
                            EAUHelper.TakeBackFileSequenceNo(kvPair.Key, db);
                            db.tblEAU_REQUEST_HEADER.Remove(requestHeader);
                            db.SaveChanges();
                            continue;
                        }

                        // Only records that passed every check reach the file.
                        agtos.Sendungs_Body = allAuAGRequests.ToArray();

                        // Both copies below use this serializer and the same object, so their
                        // content is identical.
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(agtos.GetType());

                        log.Debug("Schreibe XML Datei");

                        int counter = 1;

                        // Local archive folder under ProgramData; CreateDirectory does nothing
                        // when it already exists.
                        string strAppData = EAUHelper.ProgramData + @"\REINER SCT\timeCard 10\eAU_Request";

                        System.IO.Directory.CreateDirectory(strAppData);

                        do
                        {
                            // Looks for the first free counter, checking only the send folder.
                            // Example: key K, sequence S and an existing EEAA0001_K_S.xml lead to
                            // EEAA0002_K_S.xml. The archive copy takes the same name and is
                            // overwritten if it exists.
                            outputFile = System.IO.Path.Combine(Dakota.SendPath, "EEAA0" + counter.ToString("D3") + "_" + kvPair.Key + "_" + nextSeqNo + ".xml");
                            outputFile2 = System.IO.Path.Combine(strAppData, "EEAA0" + counter.ToString("D3") + "_" + kvPair.Key + "_" + nextSeqNo + ".xml");
                            counter++;
                        }
                        while (System.IO.File.Exists(outputFile));

                        // false makes an existing file be overwritten rather than extended.
                        bool fileAppend = false;

                        // Both files are written in ISO-8859-1.
                        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("ISO-8859-1");

                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(outputFile, fileAppend, enc))
                        {
                            serializer.Serialize(sw, agtos);
                        }
                        // Each path is recorded right after its write, so a failure on the second
                        // file still deletes the first.
                        writtenFiles.Add(outputFile);

                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(outputFile2, fileAppend, enc))
                        {
                            serializer.Serialize(sw, agtos);
                        }
                        writtenFiles.Add(outputFile2);

                        log.Debug("XML Datei wurde geschrieben: " + outputFile);

                        try
                        {
                            // A failure here rolls back and returns true. The files written in
                            // this run are removed.
                            db.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            log.Debug("Datenbankfehler bei Erstellung eAU Abfrage: " + EAUException.GetExceptionDetails(ex));
                            EAUHelper.DeleteFiles(writtenFiles);
                            // Because the method returns from inside the using block, the keys not
                            // yet reached are not processed in this run.
                            trans.Rollback();
                            return true;
                        }

                        // Reached once per key; everything saved so far is still uncommitted until
                        // the loop ends.
                        log.Debug("Datenbank wurde aktualisiert.");
                    }

                    // The only Commit: headers, bodies, error rows and responses of all keys
                    // become permanent together.
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                // All files written in this run are removed, since the transaction is not
                // committed.
                EAUHelper.DeleteFiles(writtenFiles);

                // Covers a file that StreamWriter created but whose serialization failed before
                // its path reached writtenFiles.
                if (!string.IsNullOrEmpty(outputFile) && System.IO.File.Exists(outputFile))
                {
                    System.IO.File.Delete(outputFile);
                }

                if (!string.IsNullOrEmpty(outputFile2) && System.IO.File.Exists(outputFile2))
                {
                    System.IO.File.Delete(outputFile2);
                }

                log.Debug("Globaler Fehler in EUARequestGen " + EAUException.GetExceptionDetails(ex));

                log.Debug("Rollback ==>");

                if (trans != null)
                {
                    // The using block has already disposed the transaction, which rolls it back.
                    try
                    {
                        trans.Rollback();
                    }
                    catch (Exception exRollback)
                    {
                        log.Debug("Rollback nicht möglich: " + exRollback.Message);
                    }
                    log.Debug("Fehler bei der Erstellung der eAU Abfrage: " + ex.Message);
                }
                else
                {
                    // Reached only when BeginTransaction itself threw, before any transaction
                    // existed.
                    log.Debug("Fehler bei der Erstellung der eAU Abfrage. Achtung, es wurde kein Rollback durchgeführt. " + ex.Message);
                }
            }

            // Reached both after Commit and after the outer catch; false comes only from the three
            // early exits.
            return true;
        }
    }
}
