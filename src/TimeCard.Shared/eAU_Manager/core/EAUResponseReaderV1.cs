/*
 * Reads one eAU response file from the health insurers and records its result in the timecard
 * database through the given Entity Framework context. The XML is deserialized into the
 * eAU_1_0.SVTOAG types and takes one of two paths. A forwarding confirmation or error report
 * (Verarbeitungsergebnis) becomes a tblEAU_TRANSFER row and is matched to the request header it
 * answers. An eAU answer (Verfahren) becomes one tblEAU_RESPONSE per Rueckmeldung, is checked for
 * plausibility and is linked to its ltblSICKLEAVE_REQUEST through one of three Assign helpers,
 * each of which writes a ltblSICKLEAVE_RESPONSE. Error log rows and headers are only staged in the
 * context and are written by whichever SaveChanges runs next on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using eAU_Entity.EntityFramework;
using NLog;

namespace eAU_Manager.core
{
    /// <summary>
    /// Stateless reader for version 1.0 of the eAU response format. All members are static and
    /// share only the logger, so calls can run one after another on different contexts.
    /// </summary>
    public class EAUResponseReaderV1
    {
        /// <summary>
        /// Debug messages trace which kind of file was read and which cancellation targets were
        /// found.
        /// </summary>
        static private readonly NLog.ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Parses responseFile and stages all resulting rows in db. SaveChanges is called only when
        /// a sickleave response is created, which also flushes everything staged before it, so rows
        /// staged after the last such call are left pending in db. A body item that is neither a
        /// Verarbeitungsergebnis nor a Verfahren adds nothing.
        /// </summary>
        public static void ReadResponse(eAU_TIMECARDEntities db, string responseFile)
        {
            // XmlSerializer maps the file onto the generated eAU_1_0 classes. A file that does not
            // match the schema throws here, before anything is staged.
            XmlSerializer serializer = new XmlSerializer(typeof(eAU_1_0.SVTOAG));
            // The StreamReader decodes the bytes as ISO-8859-1, so umlauts in names and error
            // texts come out as the encoding expects.
            StreamReader reader = new StreamReader(responseFile, Encoding.GetEncoding("iso-8859-1"));
            eAU_1_0.SVTOAG response = (eAU_1_0.SVTOAG)serializer.Deserialize(reader);
            reader.Close();

            log.Debug("XML Datei gelesen");

            // This header is never added to the context in the confirmation path. The answer path
            // replaces it with a fresh instance for each Rueckmeldung.
            tblEAU_RESPONSE responseHeader = new tblEAU_RESPONSE
            {
                AU_Kennzeichen = null,
                AU_Erstbescheinigung = null,
                AU_Folgebescheinigung = null,
                Created = DateTime.Now,
            };

            // The body holds either a processing result for an earlier request file or the actual
            // eAU answers; the two cases are handled by the two main branches.
            if (response.Sendungs_Body.Item is eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnis)
            {
                log.Debug("XML Datei ist Weiterleitungsbestätigung");
                // The Vorlaufsatz carries the sender, receiver and file sequence number of this
                // confirmation file. Its sender is used below to find the request that was sent to
                // that receiver.
                eAU_1_0.SVTOAGSendungsHeaderSVTOAGVorlaufsatz vorlaufSatz = response.SendungsHeaderSVTOAG.Vorlaufsatz;
                eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnis verarbeitungsErgebnis = (eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnis)response.Sendungs_Body.Item;
                string versionsNummer = verarbeitungsErgebnis.Versionsnummer;
                string response_ID = verarbeitungsErgebnis.Response_ID;
                // Both strings start empty. An empty fehlerText after the checks below means the
                // request was forwarded without error, and the branch at the request header match
                // depends on that.
                string dateiFolgeNummerOriginal = string.Empty;
                string fehlerText = string.Empty;
                // A Weiterleitungsbestaetigung only supplies the sequence number of the original
                // request file. fehlerText stays empty for it.
                if (verarbeitungsErgebnis.Item is eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisWeiterleitungsbestaetigung)
                {
                    eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisWeiterleitungsbestaetigung resultat = (eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisWeiterleitungsbestaetigung)verarbeitungsErgebnis.Item;
                    dateiFolgeNummerOriginal = resultat.Dateifolgenummer_Original;
                }

                // Fehlermeldungen holds exactly one of three error kinds. Each one overwrites
                // fehlerText with its own summary.
                if (verarbeitungsErgebnis.Item is eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen)
                {
                    eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen fehlermeldungen = (eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen)verarbeitungsErgebnis.Item;

                    if (fehlermeldungen.Item is eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehler)
                    {
                        eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehler dateiFehler = (eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehler)fehlermeldungen.Item;
                        dateiFolgeNummerOriginal = dateiFehler.Dateifolgenummer_Original;
                        eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehlerFehlercode CodeDateiFehler = dateiFehler.Fehlercode;
                        // Example: Fehlernummer E1 with Fehlertext X gives the text "Dateifehler
                        // E1: X".
                        fehlerText = "Dateifehler " + CodeDateiFehler.Fehlernummer + ": " + CodeDateiFehler.Fehlertext;
                    }

                    if (fehlermeldungen.Item is eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung)
                    {
                        eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung datensatzFehler = (eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung)fehlermeldungen.Item;
                        dateiFolgeNummerOriginal = datensatzFehler.Dateifolgenummer_Original;
                        eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefung[] kernprüfung = datensatzFehler.Kernpruefung;
                        fehlerText = "Datensatzabweisung ";
                        // Builds one summary line for all rejected records. For two entries A and
                        // B, with one code 1:x on A and two codes 2:y and 3:z on B, the result is
                        // "Datensatzabweisung Datensatz_ID A: Fehler 1: x ; Datensatz_ID B: Fehler
                        // 2: y Fehler 3: z ". An empty array leaves only "Datensatzabweisung ".
                        for (int i = 0; i < kernprüfung.Length; i++)
                        {
                            // A separator goes in front of every record except the first, so the
                            // text never starts with "; ".
                            if (i > 0)
                            {
                                fehlerText = fehlerText + "; ";
                            }
                            fehlerText = fehlerText + "Datensatz_ID " + kernprüfung[i].Datensatz_ID + ": ";
                            eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisungKernpruefungFehlercode[] fehlerCodeDateiFehler = kernprüfung[i].Fehlercode;
                            for (int j = 0; j < fehlerCodeDateiFehler.Length; j++)
                            {
                                fehlerText = fehlerText + "Fehler " + fehlerCodeDateiFehler[j].Fehlernummer + ": " + fehlerCodeDateiFehler[j].Fehlertext + " ";
                            }
                        }
                    }

                    // A parser error carries no original sequence number, so
                    // dateiFolgeNummerOriginal stays empty. The lookup below then usually finds no
                    // request, and the "unzulässige eAU Abfrage" message with this text is logged.
                    if (fehlermeldungen.Item is eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenParser_Fehler)
                    {
                        eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenParser_Fehler parserFehler = (eAU_1_0.SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenParser_Fehler)fehlermeldungen.Item;
                        fehlerText = "Parser Fehler " + parserFehler.Fehlertext_Parser;
                    }
                }

                // One transfer row is staged for every confirmation file, matched or not.
                // refEAU_RequestHeader is filled in only when the request header is found.
                tblEAU_TRANSFER transfer = new tblEAU_TRANSFER
                {
                    Created = DateTime.Now,
                    Verfahrensmerkmal = vorlaufSatz.Verfahrensmerkmal.ToString(),
                    Versionsnummer = versionsNummer,
                    Absendernummer = vorlaufSatz.Absendernummer,
                    Empfaengernummer = vorlaufSatz.Empfaengernummer,
                    Datum_Erstellung = vorlaufSatz.Datum_Erstellung,
                    Dateifolgenummer = vorlaufSatz.Dateifolgenummer,
                    Response_ID = response_ID,
                    Dateifolgenummer_Original = dateiFolgeNummerOriginal,
                    FehlerText = fehlerText,
                    refEAU_RequestHeader = null
                };
                // The transfer is only staged here. It reaches the database with the next
                // SaveChanges on db, which in this method happens only in the success loop below.
                db.tblEAU_TRANSFER.Add(transfer);

                // The confirmation comes from the party the request was sent to, so its
                // Absendernummer is compared with the request's Empfaengernummer, together with
                // the original file sequence number. If several headers match, FirstOrDefault
                // takes the first one returned.
                tblEAU_REQUEST_HEADER requestHeader = db.tblEAU_REQUEST_HEADER.Where(t => t.Empfaengernummer == vorlaufSatz.Absendernummer && t.Dateifolgenummer == dateiFolgeNummerOriginal).FirstOrDefault();
                if (requestHeader != null)
                {
                    transfer.refEAU_RequestHeader = requestHeader.Id;
                    // A non-empty fehlerText means the request failed. Every sickleave request in
                    // every body of the header then gets an error log entry carrying the error
                    // summary.
                    if (!string.IsNullOrEmpty(transfer.FehlerText))
                    {
                        foreach (tblEAU_REQUEST_BODY body in requestHeader.tblEAU_REQUEST_BODY)
                        {
                            foreach (ltblSICKLEAVE_REQUEST sr in body.ltblSICKLEAVE_REQUEST)
                            {
                                tblERRORLOG error = new tblERRORLOG
                                {
                                    Description = "Die eAU Abfrage konnte der Krankenkasse nicht zugestellt werden: " + transfer.FehlerText,
                                    ErrorDate = DateTime.Now,
                                };
                                // The error is attached through the navigation collection, so it
                                // is linked to that sickleave request when it is saved.
                                sr.tblERRORLOGs.Add(error);
                            }
                        }
                    }
                    else
                    {
                        // On success, each sickleave request behind the header gets its own
                        // sickleave response, so one confirmation can create several rows.
                        foreach (tblEAU_REQUEST_BODY body in requestHeader.tblEAU_REQUEST_BODY)
                        {
                            foreach (ltblSICKLEAVE_REQUEST sr in body.ltblSICKLEAVE_REQUEST)
                            {
                                // refStorno stays null here even for cancellations. A cancellation
                                // request is marked only by the "#STORNO#" description, chosen
                                // from the request's own refStorno.
                                ltblSICKLEAVE_RESPONSE responseSL = new ltblSICKLEAVE_RESPONSE
                                {
                                    Created = DateTime.Now,
                                    refSickLeave = sr.refSickleave,
                                    refStorno = null,
                                    eState = 8,
                                    From = null,
                                    To = null,
                                    FollowUp = null,
                                    Description = (sr.refStorno != null) ? "#STORNO#" : string.Empty,
                                    DiagnoseDate = null,
                                    ArbeitsUnfall = null,
                                    DArzt = null,
                                    Unfall = null,
                                    KHFrom = null,
                                    KHTo = null,
                                };
                                db.ltblSICKLEAVE_RESPONSE.Add(responseSL);
                                // Saving inside the loop persists each response at once, together
                                // with the staged transfer row. A failure part way through leaves
                                // the earlier responses saved.
                                db.SaveChanges();

                            }
                        }
                    }
                }
                else
                {
                    // The fallback text is used when no insurer has a BN equal to the
                    // confirmation's sender number.
                    string bezeichnung = "Unbekannte Krankenkasse";
                    tblHEALTH_INSURANCE hrInsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == transfer.Absendernummer).FirstOrDefault();
                    if (hrInsurance != null)
                    {
                        bezeichnung = hrInsurance.Name1;
                    }
                    string text = "Die eAU Weiterleitungsbestätigung kann keiner eAU Abfrage zugeordnet werden (Krankenkasse " + bezeichnung + ")";
                    // With no original sequence number the file could not be tied to any request
                    // at all, so the message reports an invalid request and appends the insurer's
                    // error text instead.
                    if (string.IsNullOrEmpty(dateiFolgeNummerOriginal))
                    {
                        text = "Es wurde eine unzulässige eAU Abfrage gestellt (Krankenkasse " + bezeichnung + ") " + fehlerText;
                    }

                    tblERRORLOG error = new tblERRORLOG
                    {
                        Description = text,
                        ErrorDate = DateTime.Now,
                    };
                    db.tblERRORLOGs.Add(error);

                    // The early return ends processing for a confirmation whose request is
                    // unknown. The transfer and the error entry remain staged for the caller's
                    // context.
                    return;
                }
            }
            else if (response.Sendungs_Body.Item is eAU_1_0.SVTOAGSendungs_BodyVerfahren)
            {
                log.Debug("XML Datei ist eAU Antwort");
                // Each Rueckmeldung_eAU_KK is processed on its own. A "continue" below drops only
                // the current record, and rows from earlier records stay in the context.
                List<eAU_1_0.Rueckmeldung_eAU_KK> eauResponse = ((eAU_1_0.SVTOAGSendungs_BodyVerfahren)response.Sendungs_Body.Item).Rueckmeldung_eAU_KK.ToList();
                foreach (eAU_1_0.Rueckmeldung_eAU_KK eau in eauResponse)
                {
                    // A fresh header per record keeps fields from a previous record, such as the
                    // accident flags, from carrying over.
                    responseHeader = new tblEAU_RESPONSE
                    {
                        Created = DateTime.Now
                    };

                    // idStorno receives the id of the sickleave response that a cancellation
                    // replaces. It stays null for normal answers and when no earlier sickleave
                    // response is found.
                    int? idStorno = null;


                    // Only a Verfahrensmerkmal whose enum value is 0 is accepted. Because the
                    // value comes from the file header, a wrong value logs one error for each
                    // record in the file and stores none.
                    if ((int)response.SendungsHeaderSVTOAG.Vorlaufsatz.Verfahrensmerkmal == 0)
                    {
                        responseHeader.Verfahrensmerkmal = response.SendungsHeaderSVTOAG.Vorlaufsatz.Verfahrensmerkmal.ToString();
                    }
                    else
                    {
                        tblERRORLOG error = new tblERRORLOG
                        {
                            Description = "eAU Antwort mit falschem Verfahrensmerkmal: " + response.SendungsHeaderSVTOAG.Vorlaufsatz.Verfahrensmerkmal.ToString(),
                            ErrorDate = DateTime.Now,
                        };
                        db.tblERRORLOGs.Add(error);
                        continue;
                    }
                    // Header fields are copied from the file header and body fields from the
                    // record's own SteuerungsdatenKK, so several records from one file share the
                    // same header values.
                    responseHeader.Versionsnummer = response.SendungsHeaderSVTOAG.Versionsnummer;
                    responseHeader.EmpfaengernummerHeader = response.SendungsHeaderSVTOAG.Vorlaufsatz.Empfaengernummer;
                    responseHeader.AbsendernummerHeader = response.SendungsHeaderSVTOAG.Vorlaufsatz.Absendernummer;
                    responseHeader.Datum_Erstellung = response.SendungsHeaderSVTOAG.Vorlaufsatz.Datum_Erstellung;
                    responseHeader.Dateifolgenummer = response.SendungsHeaderSVTOAG.Vorlaufsatz.Dateifolgenummer;
                    responseHeader.Datensatz_ID = eau.SteuerungsdatenKK.Datensatz_ID;
                    responseHeader.Aktenzeichen_Verursacher = eau.SteuerungsdatenKK.Aktenzeichen_Verursacher;
                    responseHeader.AbsendernummerBody = eau.SteuerungsdatenKK.Absendernummer;
                    responseHeader.EmpfaengernummerBody = eau.SteuerungsdatenKK.Empfaengernummer;

                    if (eau.SteuerungsdatenKK.Stornierung != null)
                    {
                        // Datensatz_ID_Ursprungsmeldung names the earlier record that this message
                        // cancels.
                        var datensatzIDUrspungsmeldung = eau.SteuerungsdatenKK.Stornierung.Datensatz_ID_Ursprungsmeldung;
                        var stornoFlag = eau.SteuerungsdatenKK.Stornierung.Stornokennzeichen.ToString();
                        log.Debug("Stornierung einer vorigen Meldung, Datensatz_ID_Ursprungsmeldung: " + datensatzIDUrspungsmeldung);
                        responseHeader.Stornokennzeichen = stornoFlag;
                        responseHeader.Datensatz_ID_Ursprungsm = datensatzIDUrspungsmeldung;

                        // The earlier answer must match both the cancelled record id and the same
                        // Aktenzeichen_Verursacher. Matching the id alone could pick an answer
                        // that belongs to another request.
                        tblEAU_RESPONSE eauResponseStorno = (from t in db.tblEAU_RESPONSE
                                                             where t.Datensatz_ID == responseHeader.Datensatz_ID_Ursprungsm && t.Aktenzeichen_Verursacher == responseHeader.Aktenzeichen_Verursacher
                                                             select t).FirstOrDefault();
                        if (eauResponseStorno != null)
                        {
                            log.Debug("Gefundene eAU Antwort welche storniert werden soll : " + eauResponseStorno.Id.ToString());
                            // The earlier answer's refSickleave_Response points at the sickleave
                            // response it created. If it is null or that row no longer exists,
                            // idStorno stays null and the cancellation is stored like a normal
                            // answer.
                            var eauResponseSLStorno = (from t in db.ltblSICKLEAVE_RESPONSE
                                                       where t.Id == eauResponseStorno.refSickleave_Response
                                                       select t).FirstOrDefault();
                            if (eauResponseSLStorno != null)
                            {
                                log.Debug("Gefundene eAU Rückmeldung welche storniert werden soll : " + eauResponseSLStorno.Id.ToString());
                                idStorno = eauResponseSLStorno.Id;

                            }
                        }
                        else
                        {
                            tblERRORLOG error = new tblERRORLOG
                            {
                                Description = "eAU Antwort ist eine Stornomitteilung, diese kann aber keiner ursprünglichen Meldung zugeordnet werden.",
                                ErrorDate = DateTime.Now,
                            };
                            db.tblERRORLOGs.Add(error);

                            // This skips only this record. Later Rueckmeldungen in the same file
                            // are still processed, and the error is only added to the context,
                            // not saved here.
                            continue;
                        }
                    }
                    else
                    {
                        // Non-cancellations get empty strings instead of null for both
                        // cancellation fields.
                        responseHeader.Stornokennzeichen = string.Empty;
                        responseHeader.Datensatz_ID_Ursprungsm = string.Empty;
                    }


                    responseHeader.Betriebsnummer_Verursacher = eau.Betriebsnummer_Verursacher;

                    if (eau.Ansprechpartner != null)
                    {
                        // StringMaxLength cuts text to 20, 30, 34 or 33 characters and turns null
                        // into an empty string. Telephone, e-mail, fax, postcode and house number
                        // are copied uncut.
                        responseHeader.Ansp_Name = StringMaxLength(eau.Ansprechpartner.Name_Ansprechpartner, 20);
                        if (eau.Ansprechpartner.GeschlechtSpecified)
                        {
                            responseHeader.Ansp_Geschlecht = eau.Ansprechpartner.Geschlecht.ToString();
                        }
                        else
                        {
                            // "X" stands in for a contact whose Geschlecht element was absent.
                            // XmlSerializer sets GeschlechtSpecified to false in that case.
                            responseHeader.Ansp_Geschlecht = "X";
                        }
                        responseHeader.Ansp_Telefon = eau.Ansprechpartner.Telefon_Ansprechpartner;
                        responseHeader.Ansp_Email = eau.Ansprechpartner.E_Mail_Ansprechpartner;
                        responseHeader.Ansp_FAX = eau.Ansprechpartner.FAX_Ansprechpartner;
                        responseHeader.Ansp_Name1 = StringMaxLength(eau.Ansprechpartner.Name_1, 30);
                        responseHeader.Ansp_Name2 = StringMaxLength(eau.Ansprechpartner.Name_2, 30);
                        responseHeader.Ansp_Name3 = StringMaxLength(eau.Ansprechpartner.Name_3, 30);
                        responseHeader.Ansp_PLZ = eau.Ansprechpartner.PLZ;
                        responseHeader.Ansp_Ort = StringMaxLength(eau.Ansprechpartner.Ort, 34);
                        responseHeader.Ansp_Strasse = StringMaxLength(eau.Ansprechpartner.Strasse, 33);
                        responseHeader.Ansp_Haus_Nr = eau.Ansprechpartner.Haus_Nr;
                    }


                    responseHeader.MA_Geschlecht = eau.Angaben_Arbeitnehmer.eAU_Grundangabe_Name.Geschlecht.ToString();
                    // A missing or empty first name, family name or VSNR becomes "-". This matters
                    // later because AssignResponseEAU_OK compares MA_VSNR with the requested
                    // number.
                    responseHeader.MA_Vorname = string.IsNullOrEmpty(eau.Angaben_Arbeitnehmer.eAU_Grundangabe_Name.Vorname) ? "-" : eau.Angaben_Arbeitnehmer.eAU_Grundangabe_Name.Vorname;
                    responseHeader.MA_Familienname = string.IsNullOrEmpty(eau.Angaben_Arbeitnehmer.eAU_Grundangabe_Name.Familienname) ? "-" : eau.Angaben_Arbeitnehmer.eAU_Grundangabe_Name.Familienname;
                    responseHeader.MA_VSNR = string.IsNullOrEmpty(eau.Angaben_Arbeitnehmer.eAU_Grundangabe_Name.VSNR) ? "-" : eau.Angaben_Arbeitnehmer.eAU_Grundangabe_Name.VSNR;

                    responseHeader.AU_ab_AG = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.AU_ab_AG;
                    // The three dates are reset to null so that each one is set only when its own
                    // element is present in the record.
                    responseHeader.AU_seit = null;
                    responseHeader.AU_voraussichtlich_bis = null;
                    responseHeader.AU_festgestellt_am = null;
                    // Each *Specified flag is false when the optional element was missing. The
                    // enum is then left out and the header field stays null.
                    if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.D_Arzt_zugewiesenSpecified)
                    {
                        responseHeader.AU_D_Arzt_zugewiesen = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.D_Arzt_zugewiesen.ToString();
                    }
                    if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.ArbeitsunfallSpecified)
                    {
                        responseHeader.AU_Arbeitsunfall = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Arbeitsunfall.ToString();
                    }
                    if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Sonstiger_Unfall_UnfallfolgenSpecified)
                    {
                        responseHeader.AU_Sonstiger_Unfall = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Sonstiger_Unfall_Unfallfolgen.ToString();
                    }
                    // For an inpatient stay, the admission day becomes the begin of incapacity and
                    // the expected end of hospital treatment becomes the expected end, replacing
                    // AU_seit and Voraussichtlich_AU_bis from the record. KHFrom and KHTo are
                    // later filled only in this case.
                    if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Stationaerer_Aufenthalt != null)
                    {
                        responseHeader.AU_Aufnahmetag = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Stationaerer_Aufenthalt.Aufnahmetag;
                        responseHeader.AU_seit = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Stationaerer_Aufenthalt.Aufnahmetag;
                        responseHeader.AU_Dauer_der_KH = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Stationaerer_Aufenthalt.Voraussichtliche_Dauer_der_KH_Behandlung;

                        responseHeader.AU_voraussichtlich_bis = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Stationaerer_Aufenthalt.Voraussichtliche_Dauer_der_KH_Behandlung;
                    }
                    else
                    {
                        if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.AU_seitSpecified)
                        {
                            responseHeader.AU_seit = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.AU_seit;
                        }
                        if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Voraussichtlich_AU_bisSpecified)
                        {
                            responseHeader.AU_voraussichtlich_bis = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Voraussichtlich_AU_bis;
                        }
                    }
                    if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Festgestellt_amSpecified)
                    {
                        // This logs an error but neither drops the record nor skips the
                        // assignment. The record is dropped only by the later check on the same
                        // date, which runs only when the Aktenzeichen can be parsed, so such a
                        // record can produce two log entries.
                        if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Festgestellt_am > DateTime.Today)
                        {
                            tblERRORLOG error = new tblERRORLOG
                            {
                                Description = "eAU Antwort wird verworfen, das darin enthaltene Enddatum ist nicht plausibel, es liegt mehr als drei Monate in der Zukunft, Datensatz_ID: " + responseHeader.Datensatz_ID,
                                ErrorDate = DateTime.Now,
                            };
                            db.tblERRORLOGs.Add(error);
                        }
                        responseHeader.AU_festgestellt_am = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Festgestellt_am;
                    }
                    if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Kennzeichen_aktuelle_ArbeitsunfaehigkeitSpecified)
                    {
                        // Enum value 0 maps to AU_Kennzeichen 1 and Item4 maps to 4. Any other
                        // value, or no value, leaves it null, and the record then goes to
                        // AssignResponseEAU_OK.
                        if ((int)eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Kennzeichen_aktuelle_Arbeitsunfaehigkeit == 0) //Krankenkasse ist nicht zuständig
                        {
                            responseHeader.AU_Kennzeichen = 1;
                        }
                        if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Kennzeichen_aktuelle_Arbeitsunfaehigkeit == eAU_1_0.Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUKennzeichen_aktuelle_Arbeitsunfaehigkeit.Item4) //keine eAU vorliegend
                        {
                            responseHeader.AU_Kennzeichen = 4;
                        }
                    }
                    // tryFè records that the answer is an Erst- or Folgebescheinigung. Only those
                    // must carry a Festgestellt_am, which the check below enforces.
                    bool tryFè = false;
                    if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Bescheinigungsart != null)
                    {
                        if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Bescheinigungsart.Item is eAU_1_0.Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsartErstbescheinigung)
                        {
                            responseHeader.AU_Erstbescheinigung = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Bescheinigungsart.Item.ToString();
                            tryFè = true;
                        }
                        if (eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Bescheinigungsart.Item is eAU_1_0.Rueckmeldung_eAU_KKAngaben_ArbeitnehmerAngaben_zur_AUBescheinigungsartFolgebescheinigung)
                        {
                            // The stored text is later compared with "J" to set FollowUp on the
                            // sickleave response.
                            responseHeader.AU_Folgebescheinigung = eau.Angaben_Arbeitnehmer.Angaben_zur_AU.Bescheinigungsart.Item.ToString();
                            tryFè = true;
                        }
                    }
                    if (eau.SteuerungsdatenKK.Stornierung != null)
                    {
                        // A Stornokennzeichen with enum value 0 replaces the earlier ToString text
                        // with "J". Other values keep the text set where the cancellation was
                        // first read.
                        if ((int)eau.SteuerungsdatenKK.Stornierung.Stornokennzeichen == 0)
                        {
                            responseHeader.Stornokennzeichen = "J";
                            responseHeader.Datensatz_ID_Ursprungsm = eau.SteuerungsdatenKK.Stornierung.Datensatz_ID_Ursprungsmeldung;
                        }
                    }

                    // refSickleave_Request stays null unless the request id parsed from the
                    // Aktenzeichen is found. The null value steers the record to the error branch
                    // further down.
                    responseHeader.refSickleave_Request = null;
                    // The Aktenzeichen is split on '_' unless it contains '-', in which case '-'
                    // is used. Example: "AB_123" gives ["AB","123"] and request id 123. "A_B_7"
                    // gives three parts and "AB-1_2" gives "1_2", and both fall into the invalid
                    // Aktenzeichen error.
                    string[] delimiter = responseHeader.Aktenzeichen_Verursacher.Split(new char[] { '_' });
                    if (responseHeader.Aktenzeichen_Verursacher.Contains('-'))
                    {
                        delimiter = responseHeader.Aktenzeichen_Verursacher.Split(new char[] { '-' });
                    }

                    // Exactly two parts with an integer second part are required. idAntwort is the
                    // primary key of the ltblSICKLEAVE_REQUEST that was sent.
                    if ((delimiter.Length == 2) && (int.TryParse(delimiter[1], out int idAntwort)))
                    {
                        // Without a Festgestellt_am, today is the base for the three-month limit
                        // on the expected end date.
                        DateTime feststelleDatum = responseHeader.AU_festgestellt_am ?? DateTime.Today;
                        // Find looks in the context before it queries the database and returns
                        // null for an unknown id.
                        var responseAntwort = db.ltblSICKLEAVE_REQUEST.Find(idAntwort);
                        // The Assign* helpers run only after the plausibility checks below. Each
                        // one calls SaveChanges, so its ltblSICKLEAVE_RESPONSE row is stored only
                        // for a response that passed every check.
                        if (responseAntwort != null)
                        {
                            responseHeader.refSickleave_Request = responseAntwort.Id;
                        }

                        // An Erst- or Folgebescheinigung must carry Festgestellt_am. Without it
                        // the header is not added and no sickleave response is saved.
                        if (tryFè)
                        {
                            if (responseHeader.AU_festgestellt_am == null)
                            {
                                tblERRORLOG error = new tblERRORLOG
                                {
                                    Description = "eAU Antwort wird verworfen, es ist eine Erst- oder Folgebescheinigung, diese enthät aber kein Datum der Feststellung , Datensatz_ID: " + responseHeader.Datensatz_ID,
                                    ErrorDate = DateTime.Now,
                                };
                                db.tblERRORLOGs.Add(error);
                                continue;
                            }
                        }

                        // A Festgestellt_am after today drops the record. A date equal to today is
                        // accepted.
                        if (responseHeader.AU_festgestellt_am != null)
                        {
                            if (responseHeader.AU_festgestellt_am.Value > DateTime.Today)
                            {
                                tblERRORLOG error = new tblERRORLOG
                                {
                                    Description = "eAU Antwort wird verworfen, das darin enthaltene Datum der Festellung liegt in der Zukunft, Datensatz_ID: " + responseHeader.Datensatz_ID,
                                    ErrorDate = DateTime.Now,
                                };
                                db.tblERRORLOGs.Add(error);
                                continue;
                            }


                        }
                        if (responseHeader.AU_voraussichtlich_bis != null)
                        {
                            // AddMonths keeps the day of the month, shortened to the length of the
                            // target month, so a base date on the 31st allows an end on the 30th
                            // when the month three later has 30 days. An end date equal to that
                            // limit is still accepted.
                            if (responseHeader.AU_voraussichtlich_bis.Value > feststelleDatum.AddMonths(3))
                            {
                                tblERRORLOG error = new tblERRORLOG
                                {
                                    Description = "eAU Antwort wird verworfen, das darin enthaltene Enddatum ist nicht plausibel, es liegt mehr als drei Monate in der Zukunft, Datensatz_ID: " + responseHeader.Datensatz_ID,
                                    ErrorDate = DateTime.Now,
                                };
                                db.tblERRORLOGs.Add(error);
                                continue;
                            }
                        }
                        if (responseHeader.AU_seit != null)
                        {
                            // A begin date before the fixed cutoff date drops the record. A begin
                            // date on the cutoff is allowed.
                            if (responseHeader.AU_seit.Value < new DateTime(2021, 10, 1))
                            {
                                tblERRORLOG error = new tblERRORLOG
                                {
                                    Description = "eAU Antwort wird verworfen, das darin enthaltene Beginndatum ist ungültig (vor 01.10.2021), Datensatz_ID: " + responseHeader.Datensatz_ID,
                                    ErrorDate = DateTime.Now,
                                };
                                db.tblERRORLOGs.Add(error);
                                continue;
                            }
                        }
                        // Begin and end on the same day pass. Only an end date strictly before the
                        // begin date is rejected.
                        if (responseHeader.AU_seit != null && responseHeader.AU_voraussichtlich_bis != null && (responseHeader.AU_seit.Value > responseHeader.AU_voraussichtlich_bis.Value))
                        {
                            tblERRORLOG error = new tblERRORLOG
                            {
                                Description = "eAU Antwort wird verworfen, der enthaltene Zeitraum ist nicht plausibel (Enddatum vor Beginndatum),  Datensatz_ID: " + responseHeader.Datensatz_ID,
                                ErrorDate = DateTime.Now,
                            };
                            db.tblERRORLOGs.Add(error);
                            continue;
                        }

                        if (responseHeader.refSickleave_Request != null)
                        {
                            // AU_Kennzeichen 1 and 4 choose the special helpers, and everything
                            // else, including null, counts as a valid incapacity answer.
                            if (responseHeader.AU_Kennzeichen != null && responseHeader.AU_Kennzeichen == 1)
                            {
                                AssignResponseEAU_WrongKK(db, responseAntwort, responseHeader, idStorno);
                            }
                            else if (responseHeader.AU_Kennzeichen != null && responseHeader.AU_Kennzeichen == 4)
                            {
                                AssignResponseEAU_NotAvailable(db, responseAntwort, responseHeader, idStorno);
                            }
                            else
                            {
                                AssignResponseEAU_OK(db, responseAntwort, responseHeader, idStorno);
                            }
                            // The header is added after the helper has set refSickleave_Response.
                            // It is written by a later SaveChanges, not by the one inside the
                            // helper.
                            db.tblEAU_RESPONSE.Add(responseHeader);
                        }
                        else
                        {
                            // The Aktenzeichen was valid but no request with that id exists, so
                            // the header is not stored and only the error is logged.
                            tblERRORLOG error = new tblERRORLOG
                            {
                                Description = "eAU Antwort kann keiner Abfrage ltblSICKLEAVE_REQUEST zugeordnet werden, Datensatz_ID: " + responseHeader.Datensatz_ID,
                                ErrorDate = DateTime.Now,
                            };
                            db.tblERRORLOGs.Add(error);
                        }

                    }
                    else
                    {
                        tblERRORLOG error = new tblERRORLOG
                        {
                            Description = "eAU Antwort kann keiner eAU Abfrage zugeordnet werden da das Feld Aktenzeichen_Verursacher einen ungültigen Wert aufweist, Aktenzeichen_Verursacher: " + responseHeader.Aktenzeichen_Verursacher,
                            ErrorDate = DateTime.Now,
                        };
                        db.tblERRORLOGs.Add(error);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string for null or empty input, s unchanged when it fits and otherwise
        /// its first maxLength characters. Example: a 40-character Ort with limit 34 keeps
        /// characters 0 to 33.
        /// </summary>
        private static string StringMaxLength(string s, int maxLength)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            if (s.Length <= maxLength)
            {
                return s;
            }
            return s.Substring(0, maxLength);
        }


        /// <summary>
        /// Stores the answer for a record whose AU_Kennzeichen is 4 as a sickleave response with
        /// state 3. Its description is the insurer's name, found by the record's own sender number.
        /// </summary>
        private static void AssignResponseEAU_NotAvailable(eAU_TIMECARDEntities db, ltblSICKLEAVE_REQUEST sr, tblEAU_RESPONSE response, int? idStorno)
        {
            string bezeichnung = "Unbekannte Krankenkasse";
            // The body sender number is used here, not the file header sender, so the name comes
            // from the insurer that wrote this record.
            tblHEALTH_INSURANCE hrInsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == response.AbsendernummerBody).FirstOrDefault();
            if (hrInsurance != null)
            {
                bezeichnung = hrInsurance.Name1;
            }
            // All period, diagnosis and accident fields stay null because this kind of answer
            // carries no incapacity data.
            ltblSICKLEAVE_RESPONSE responseSL = new ltblSICKLEAVE_RESPONSE
            {
                Created = DateTime.Now,
                refSickLeave = sr.refSickleave,
                refStorno = idStorno,
                eState = 3,
                From = null,
                To = null,
                FollowUp = null,
                Description = bezeichnung,
                DiagnoseDate = null,
                ArbeitsUnfall = null,
                DArzt = null,
                Unfall = null,
                KHFrom = null,
                KHTo = null,
            };
            db.ltblSICKLEAVE_RESPONSE.Add(responseSL);
            // SaveChanges is needed before reading responseSL.Id, because the key is filled in
            // only once the row is inserted. It also writes everything staged earlier in the
            // context.
            db.SaveChanges();
            // Linking the header to the new row lets a later cancellation find this sickleave
            // response through refSickleave_Response.
            response.refSickleave_Response = responseSL.Id;
        }

        /// <summary>
        /// Stores a normal incapacity answer as a sickleave response with state 4, carrying the
        /// period, diagnosis date, accident flags and hospital dates taken from the header.
        /// </summary>
        private static void AssignResponseEAU_OK(eAU_TIMECARDEntities db, ltblSICKLEAVE_REQUEST sr, tblEAU_RESPONSE response, int? idStorno)
        {
            var vsnr = response.MA_VSNR;
            var vsnrrequest = sr.tblEAU_REQUEST_BODY.MA_VSNR;
            // The error is logged only when both numbers are non-empty and differ. Because a
            // missing VSNR in the answer was replaced by "-", a requested "X1" against an absent
            // answer number still differs and logs the error.
            if ((vsnrrequest != vsnr) && (!string.IsNullOrEmpty(vsnrrequest)) && !string.IsNullOrEmpty(vsnr))
            {
                var registerError = "Bei der eAU Anfrage für Mitarbeiter " + sr.tblEAU_REQUEST_BODY.MA_Vorname + " " + sr.tblEAU_REQUEST_BODY.MA_Familienname + " wurde von der Krankenkasse eine andere Sozialversicherungsnummer zurückgeliefert wie von timeCard angefragt wurde. Angefragte SV-Nummer: " + vsnrrequest + ", zurückgelieferte SV-Nummer: " + vsnr;
                tblERRORLOG error = new tblERRORLOG
                {
                    ErrorDate = DateTime.Now,
                    Description = registerError,
                    ErrorProcessed = false,
                    ErrorType = 0,
                };
                // The mismatch is attached to the sickleave request and does not stop the response
                // from being stored.
                sr.tblERRORLOGs.Add(error);
            }


            string bezeichnung = "Unbekannte Krankenkasse";
            tblHEALTH_INSURANCE hrInsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == response.AbsendernummerBody).FirstOrDefault();
            if (hrInsurance != null)
            {
                bezeichnung = hrInsurance.Name1;
            }

            DateTime? dDiagnoseDate = null;
            if (response.AU_festgestellt_am != null)
            {
                // Rebuilding the date from year, month and day drops any time of day, so
                // DiagnoseDate holds midnight of the Festgestellt_am day.
                dDiagnoseDate = new DateTime(response.AU_festgestellt_am.Value.Date.Year, response.AU_festgestellt_am.Value.Date.Month, response.AU_festgestellt_am.Value.Date.Day);
            }


            // Each boolean is true only when its text is exactly "J". Null, empty or any other
            // text gives false, never null.
            ltblSICKLEAVE_RESPONSE responseSL = new ltblSICKLEAVE_RESPONSE
            {
                Created = DateTime.Now,
                refStorno = idStorno,
                refSickLeave = sr.refSickleave,
                eState = 4,
                From = response.AU_seit,
                To = response.AU_voraussichtlich_bis,
                FollowUp = (((!string.IsNullOrEmpty(response.AU_Folgebescheinigung)) && (response.AU_Folgebescheinigung == "J")) ? true : false),

                Description = bezeichnung,
                DiagnoseDate = dDiagnoseDate,
                ArbeitsUnfall = (((!string.IsNullOrEmpty(response.AU_Arbeitsunfall)) && (response.AU_Arbeitsunfall == "J")) ? true : false),
                DArzt = (((!string.IsNullOrEmpty(response.AU_D_Arzt_zugewiesen)) && (response.AU_D_Arzt_zugewiesen == "J")) ? true : false),
                Unfall = (((!string.IsNullOrEmpty(response.AU_Sonstiger_Unfall)) && (response.AU_Sonstiger_Unfall == "J")) ? true : false),

                KHFrom = response.AU_Aufnahmetag,
                KHTo = response.AU_Dauer_der_KH,
            };
            db.ltblSICKLEAVE_RESPONSE.Add(responseSL);
            // Saving here also writes the error log entry attached to sr above, together with all
            // other staged rows.
            db.SaveChanges();
            response.refSickleave_Response = responseSL.Id;
        }

        /// <summary>
        /// Stores the answer for a record whose AU_Kennzeichen is 1 as a sickleave response with
        /// state 1. Its description text wraps the insurer's name in parentheses.
        /// </summary>
        private static void AssignResponseEAU_WrongKK(eAU_TIMECARDEntities db, ltblSICKLEAVE_REQUEST sr, tblEAU_RESPONSE response, int? idStorno)
        {
            string bezeichnung = "Unbekannte Krankenkasse";
            tblHEALTH_INSURANCE hrInsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == response.AbsendernummerBody).FirstOrDefault();
            if (hrInsurance != null)
            {
                bezeichnung = hrInsurance.Name1;
            }
            // Like the not-available case, no period or diagnosis data is stored, and refStorno
            // still links a cancellation to the row it replaces.
            ltblSICKLEAVE_RESPONSE responseSL = new ltblSICKLEAVE_RESPONSE
            {
                Created = DateTime.Now,
                refSickLeave = sr.refSickleave,
                refStorno = idStorno,
                eState = 1,
                From = null,
                To = null,
                FollowUp = null,
                Description = "Die Krankenkasse ist nicht zuständig. (" + bezeichnung + ")",
                DiagnoseDate = null,
                DArzt = null,
                Unfall = null,
                KHFrom = null,
                KHTo = null,
            };
            db.ltblSICKLEAVE_RESPONSE.Add(responseSL);
            // The Id is read after SaveChanges for the same reason as in the other helpers, so the
            // header can reference the new row.
            db.SaveChanges();
            response.refSickleave_Response = responseSL.Id;
        }
    }
}
