/*
 * Reads one XML reply file from a health insurer in the eAU exchange and turns it into rows of an
 * Entity Framework context, recording each problem as an error-log row instead of throwing.
 * ReadResponse deserializes the file and branches on the body type. A processing result (a
 * forwarding confirmation or error messages) becomes a transfer row tied back to the request
 * header it answers. A procedure body holds a list of replies, each checked on its own, matched to
 * a sick-leave request through its Aktenzeichen_Verursacher and handed to one of the private
 * Assign helpers. Each helper creates a sick-leave response, saves, and writes the new key back
 * onto the reply row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using eAU_2_0;
using eAU_Entity.EntityFramework;

using NLog;

namespace eAU_Manager.core
{
    /// <summary>
    /// Holds no state apart from the logger. The database context is passed in, so the caller owns
    /// its lifetime and decides when changes that are still pending get saved.
    /// </summary>
    public class EAUResponseReaderV2
    {
        /// <summary>
        /// NLog logger shared by all calls and used only for debug traces; problems meant for users
        /// go into tblERRORLOG rows instead.
        /// </summary>
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The file must hold an SVTOAG document, and deserialization errors reach the caller
        /// because nothing here catches them. A body that is neither a processing result nor a
        /// procedure body is ignored and leaves no log entry. Rows added after the last SaveChanges
        /// in this method stay pending in the context when it returns.
        /// </summary>
        public static void ReadResponse(eAU_TIMECARDEntities db, string responseFile)
        {
            SVTOAG answerAU;
            XmlSerializer xa = new XmlSerializer(typeof(SVTOAG));

            // The StreamReader decodes the bytes as ISO-8859-1, though a byte-order mark at the
            // start would take precedence. The serializer reads characters that are already
            // decoded, so the encoding named in the XML declaration does not change how the file
            // is read.
            using (StreamReader sr = new StreamReader(responseFile, Encoding.GetEncoding("iso-8859-1")))
            {
                answerAU = (SVTOAG)xa.Deserialize(sr);
            }

            log.Debug("XML Datei gelesen");

            // Reply row with the AU fields cleared. The procedure branch replaces it with a fresh
            // instance for each reply, and the processing-result branch does not use it.
            tblEAU_RESPONSE response = new tblEAU_RESPONSE()
            {
                AU_Kennzeichen = null,
                AU_Erstbescheinigung = null,
                AU_Folgebescheinigung = null,
                Created = System.DateTime.Now
            };

            // Processing-result branch: the insurer confirms forwarding, or reports errors, for a
            // file sent earlier. The outcome is reduced to two strings, the original file sequence
            // number and an error text, and an empty error text later counts as success.
            if (answerAU.Sendungs_Body.Item is SVTOAGSendungs_BodyVerarbeitungsergebnis)
            {
                log.Debug("XML Datei ist Weiterleitungsbestätigung");

                // Header of this reply file. Its Absendernummer is the sender of the reply and is
                // compared below with the recipient number stored on the original request header.
                var vF = answerAU.SendungsHeaderSVTOAG.Vorlaufsatz;
                var sendungsBody = (SVTOAGSendungs_BodyVerarbeitungsergebnis)answerAU.Sendungs_Body.Item;
                // Version number and response ID come from the result body, not from the file
                // header, and are stored unchanged on the transfer row.
                string versNr = sendungsBody.Versionsnummer;
                string respId = sendungsBody.Response_ID;

                // Both start empty, so a result whose item matches none of the checks below still
                // yields a transfer row with empty fields and is treated as success.
                string dateiFolgeNummerOriginal = string.Empty;
                string fehlerText = string.Empty;

                // These are separate if blocks rather than else-if. Because the item has a single
                // runtime type, at most one of them matches.
                if (sendungsBody.Item is SVTOAGSendungs_BodyVerarbeitungsergebnisWeiterleitungsbestaetigung)
                {
                    var responseItem = (SVTOAGSendungs_BodyVerarbeitungsergebnisWeiterleitungsbestaetigung)sendungsBody.Item;

                    // A confirmation supplies only the original sequence number, so fehlerText
                    // stays empty and the success path is taken later.
                    dateiFolgeNummerOriginal = responseItem.Dateifolgenummer_Original;
                }

                // Each error kind builds its own text. A parser error carries no original file
                // sequence number, so dateiFolgeNummerOriginal stays empty in that case.
                if (sendungsBody.Item is SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen)
                {
                    var fehlerMeldungItem = (SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungen)sendungsBody.Item;

                    if (fehlerMeldungItem.Item is SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehler)
                    {
                        var dateiFehler = (SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDateifehler)fehlerMeldungItem.Item;
                        dateiFolgeNummerOriginal = dateiFehler.Dateifolgenummer_Original;
                        var dFehler = dateiFehler.Fehler;

                        // Example: a file error with code C and text T gives "Dateifehler C: T".
                        fehlerText = "Dateifehler " + dFehler.Code + ": " + dFehler.Text;

                    }

                    if (fehlerMeldungItem.Item is SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung)
                    {
                        var datensatzAbweisung = (SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenDatensatzabweisung)fehlerMeldungItem.Item;
                        dateiFolgeNummerOriginal = datensatzAbweisung.Dateifolgenummer_Original;
                        var datensatzAbweisungKernpruefung = datensatzAbweisung.Kernpruefung;

                        // The text grows by appending record by record. With record A (errors 1
                        // and 2) and record B (error 3) it ends as "Datensatzabweisung
                        // Datensatz_ID A: Fehler 1: t1 Fehler 2: t2 ; Datensatz_ID B: Fehler 3: t3
                        // ".
                        fehlerText = "Datensatzabweisung ";

                        for (int i = 0; i < datensatzAbweisungKernpruefung.Length; i++)
                        {
                            // The separator goes only between records, so the first record follows
                            // the prefix directly.
                            if (i > 0)
                            {
                                fehlerText += "; ";
                            }

                            fehlerText += "Datensatz_ID " + datensatzAbweisungKernpruefung[i].Datensatz_ID + ": ";

                            var dkernPruefFehlerCode = datensatzAbweisungKernpruefung[i].Fehlercode;

                            // Every error code of a record is appended with a trailing space,
                            // which is why a space comes before each "; " separator.
                            for (int j = 0; j < dkernPruefFehlerCode.Length; j++)
                            {
                                fehlerText += "Fehler " + dkernPruefFehlerCode[j].Fehlernummer + ": " + dkernPruefFehlerCode[j].Fehlertext + " ";
                            }
                        }
                    }

                    if (fehlerMeldungItem.Item is SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenParser_Fehler)
                    {
                        var parserFehler = (SVTOAGSendungs_BodyVerarbeitungsergebnisFehlermeldungenParser_Fehler)fehlerMeldungItem.Item;

                        fehlerText = "Parser Fehler " + parserFehler.Fehlertext;

                    }
                }

                // The transfer row keeps the reply's header fields plus the extracted outcome.
                // refEAU_RequestHeader starts null and is filled in only when the originating
                // request header is found.
                tblEAU_TRANSFER transfer = new tblEAU_TRANSFER()
                {
                    Created = DateTime.Now,
                    Verfahrensmerkmal = vF.Verfahrensmerkmal.ToString(),
                    Versionsnummer = versNr,
                    Absendernummer = vF.Absendernummer,
                    Empfaengernummer = vF.Empfaengernummer,
                    Datum_Erstellung = vF.Datum_Erstellung,
                    Dateifolgenummer = vF.Dateifolgenummer,
                    Response_ID = respId,
                    Dateifolgenummer_Original = dateiFolgeNummerOriginal,
                    FehlerText = fehlerText,
                    refEAU_RequestHeader = null,
                };

                // The row is added before the header lookup, so it is kept whether or not a header
                // matches. It reaches the database with the next SaveChanges on this context.
                db.tblEAU_TRANSFER.Add(transfer);

                // 04.12.2024: Mitarbeiter-Info in der Weiterleitungsbestätigung (transfer) ergänzen,
                // wenn der betreffende eAU_RequestBody gelesen werden kann

                var requestHeader = db.tblEAU_REQUEST_HEADER.Where(t => t.Empfaengernummer == vF.Absendernummer && t.Dateifolgenummer == dateiFolgeNummerOriginal).FirstOrDefault();

                // A matching header is a request whose recipient number equals this reply's sender
                // and whose file sequence number equals the original number taken from the reply.
                // When several headers match, the first one returned is used.
                if (requestHeader != null)
                {
                    transfer.refEAU_RequestHeader = requestHeader.Id;
                   
                    // Wenn Fehlertext, Error in Sick_Leave Request ablegen, ansonsten OK in Response ablegen
                    if (!string.IsNullOrEmpty(transfer.FehlerText))
                    {
                        // Failure case: one error-log row for each sick-leave request under every
                        // body of the header. Each row goes into that request's own error
                        // collection and names the employee, the AUAG date as dd.MM.yyyy and the
                        // error text.
                        foreach (var requestBody in requestHeader.tblEAU_REQUEST_BODY)
                        {
                            foreach (var sickleaveRequest in requestBody.ltblSICKLEAVE_REQUEST)
                            {
                                var err = new tblERRORLOG()
                                {
                                   Description = "Die eAU Abfrage " + requestBody.MA_Vorname + " " + requestBody.MA_Familienname + " " + requestBody.AUAG.ToString("dd.MM.yyyy") + " konnte der Krankenkasse nicht zugestellt werden: " + transfer.FehlerText,
                                   ErrorDate = DateTime.Now 
                                };

                                sickleaveRequest.tblERRORLOGs.Add(err);
                            }
                        }
                    }
                    else
                    {
                        // Success case: one sick-leave response with state 8 for each sick-leave
                        // request, pointing at the same sick leave. Requests that carry a
                        // refStorno get the Description "#STORNO#", and all others get an empty
                        // text.
                        foreach (var requestBody in requestHeader.tblEAU_REQUEST_BODY)
                        {
                            foreach (var sickleaveRequest in requestBody.ltblSICKLEAVE_REQUEST)
                            {
                                var sickleaveResponse = new ltblSICKLEAVE_RESPONSE()
                                {
                                    Created = DateTime.Now,
                                    refSickLeave = sickleaveRequest.refSickleave,
                                    refStorno = null,
                                    eState = 8, 
                                    From = null,
                                    To = null,
                                    FollowUp = null,
                                    Description = sickleaveRequest.refStorno == null ? string.Empty : "#STORNO#",
                                    DiagnoseDate = null,
                                    ArbeitsUnfall = null,
                                    DArzt = null,
                                    Unfall = null,
                                    KHFrom = null,
                                    KHTo = null,
                                };
                                db.ltblSICKLEAVE_RESPONSE.Add(sickleaveResponse);
                                // Saves once for each created response. Each call also writes the
                                // transfer row and every other pending row in the context.
                                db.SaveChanges();
                            }
                        }
                    }
                    
                }
                else
                {
                    // No header matched. The insurer is looked up by its BN so the log text can
                    // name it, and the default name remains when no insurer matches.
                    string kkName = "Unbekannte Krankenkasse";
                    var hinsurance = db.tblHEALTH_INSURANCE.Where(t =>  t.BN == transfer.Absendernummer).FirstOrDefault();

                    if (hinsurance != null)
                    {
                        kkName = hinsurance.Name1;
                    }

                    string logDescription = "Die eAU Weiterleitungsbestätigung kann keiner eAU Abfrage zugeordnet werden (Krankenkasse " + kkName + ")";
                    // Without an original sequence number, as after a parser error, the text
                    // reports an inadmissible request and appends the error text. Otherwise it
                    // reports a confirmation that cannot be assigned.
                    if (string.IsNullOrEmpty(dateiFolgeNummerOriginal))
                    {
                        logDescription = "Es wurde eine unzulässige eAU Abfrage gestellt (Krankenkasse " + kkName + ") " + fehlerText;
                    }

                    var err = new tblERRORLOG()
                    {
                        Description = logDescription,
                        ErrorDate = DateTime.Now,
                    };

                    db.tblERRORLOGs.Add(err);

                    // Ends the call. The transfer row and this error row stay added to the context
                    // but are not saved on this path.
                    return;
                }
            }
            else if (answerAU.Sendungs_Body.Item is SVTOAGSendungs_BodyVerfahren)
            {
                log.Debug("XML Datei ist eAU Antwort");

                // The reply array from the body is copied into a list and walked in document
                // order.
                List<Rueckmeldung_eAU_KK> responses = ((SVTOAGSendungs_BodyVerfahren)answerAU.Sendungs_Body.Item).Rueckmeldung_eAU_KK.ToList();

                foreach (Rueckmeldung_eAU_KK resp in responses)
                {
                    // A new row for each reply, so values from one reply never carry over into the
                    // next. Fields not set below keep their defaults; for example, AU_Kennzeichen
                    // stays unset when the reply has no Angaben_zum_Nachweis.
                    response = new tblEAU_RESPONSE()
                    {
                        Created = System.DateTime.Now
                    };

                    // Key of the sick-leave response being cancelled. It is set only on the
                    // cancellation path, so every helper called from the normal-reply path
                    // receives null.
                    int? idstorno = null;

                    // Only the procedure marker EAR (reply) is accepted. Every reply in a file with any
                    // other marker is logged and skipped.
                    if (answerAU.SendungsHeaderSVTOAG.Vorlaufsatz.Verfahrensmerkmal == SVTOAGSendungsHeaderSVTOAGVorlaufsatzVerfahrensmerkmal.EAR)
                    {
                        // The marker is stored as the enum member's name.
                        response.Verfahrensmerkmal = answerAU.SendungsHeaderSVTOAG.Vorlaufsatz.Verfahrensmerkmal.ToString();
                    }

                    else
                    {
                        var err = new tblERRORLOG()
                        {
                            Description = "eAU Antwort mit falschem Verfahrensmerkmal: " + answerAU.SendungsHeaderSVTOAG.Vorlaufsatz.Verfahrensmerkmal.ToString(),
                            ErrorDate = DateTime.Now
                        };

                        db.tblERRORLOGs.Add(err);

                        continue;
                    }

                    // Header values are copied onto every reply of the file. Datensatz_ID and
                    // Aktenzeichen_Verursacher come from the reply's own control data and are the
                    // keys used later for cancellation and request matching.
                    response.Versionsnummer = answerAU.SendungsHeaderSVTOAG.Versionsnummer;
                    response.EmpfaengernummerHeader = answerAU.SendungsHeaderSVTOAG.Vorlaufsatz.Empfaengernummer;
                    response.AbsendernummerHeader = answerAU.SendungsHeaderSVTOAG.Vorlaufsatz.Absendernummer;
                    response.Datum_Erstellung = answerAU.SendungsHeaderSVTOAG.Vorlaufsatz.Datum_Erstellung;
                    response.Dateifolgenummer = answerAU.SendungsHeaderSVTOAG.Vorlaufsatz.Dateifolgenummer;
                    response.Datensatz_ID = resp.SteuerungsdatenKK.Datensatz_ID;
                    response.Aktenzeichen_Verursacher = resp.SteuerungsdatenKK.Aktenzeichen_Verursacher;
                    response.AbsendernummerBody = resp.SteuerungsdatenKK.Absendernummer;
                    response.EmpfaengernummerBody = resp.SteuerungsdatenKK.Empfaengernummer;

                    // Exact type comparison: only an item whose runtime type is StornierungType
                    // takes the cancellation path, and any other item is handled as a normal
                    // reply.
                    if (resp.Art_der_Meldung.Item.GetType() == typeof(StornierungType))
                    {
                        var stornoItem = (StornierungType)resp.Art_der_Meldung.Item;

                        var stornoId = stornoItem.Datensatz_ID_Ursprungsmeldung;
                        // The cancellation flag is stored as "J"; normal replies store an empty
                        // string in the same column.
                        var flagStorno = "J";

                        log.Debug("Stornierung einer vorigen Meldung, Datensatz_ID_Ursprungsmeldung: " + stornoId);

                        response.Stornokennzeichen = flagStorno;
                        response.Datensatz_ID_Ursprungsm = stornoItem.Datensatz_ID_Ursprungsmeldung;
                        // For a cancellation, the employee's name comes from the cancellation item
                        // itself.
                        response.MA_Familienname = stornoItem.Familienname;
                        response.MA_Vorname = stornoItem.Vorname;

                        // The cancelled reply is found by its Datensatz_ID together with the same
                        // Aktenzeichen_Verursacher, so the same ID under another case number does
                        // not match.
                        var eauResponseStorno = db.tblEAU_RESPONSE.Where(t => t.Datensatz_ID == response.Datensatz_ID_Ursprungsm && t.Aktenzeichen_Verursacher == response.Aktenzeichen_Verursacher).FirstOrDefault();

                        if (eauResponseStorno != null)
                        {
                            log.Debug("Gefundene eAU Antwort welche storniert werden soll : " + eauResponseStorno.Id.ToString());

                            // The earlier reply's refSickleave_Response leads to the sick-leave
                            // response it produced. That response's Id becomes the refStorno of
                            // the cancellation entry.
                            var sickLeaveResponseOrig = db.ltblSICKLEAVE_RESPONSE.Where(t => t.Id == eauResponseStorno.refSickleave_Response).FirstOrDefault();

                            if (sickLeaveResponseOrig != null)
                            {
                                log.Debug("Gefundene eAU Rückmeldung welche storniert werden soll : " + sickLeaveResponseOrig.Id.ToString());

                                idstorno = sickLeaveResponseOrig.Id;
                            }
                            else
                            {
                                var errOrig = new tblERRORLOG()
                                {
                                    Description = "eAU Antwort ist eine Stornomitteilung, diese kann aber keiner ursprünglichen Meldung zugeordnet werden.",
                                    ErrorDate = DateTime.Now
                                };

                                db.tblERRORLOGs.Add(errOrig);

                                // Without the earlier sick-leave response there is nothing to
                                // reverse, so this reply is dropped once the error is logged.
                                continue;
                            }

                            string kkName = "Unbekannte Krankenkasse";

                            var hinsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == response.AbsendernummerBody).FirstOrDefault();

                            if (hinsurance != null)
                            {
                                kkName = hinsurance.Name1;
                            }

                            // The cancellation entry gets state 7, points at the same sick leave
                            // as the cancelled response, and refers to that response through
                            // refStorno.
                            var sickleaveResponse = new ltblSICKLEAVE_RESPONSE()
                            {
                                Created = System.DateTime.Now,
                                refStorno = idstorno,
                                refSickLeave = sickLeaveResponseOrig.refSickLeave,
                                eState = 7,
                                From = null,
                                To = null,
                                FollowUp = null,
                                Description = "Eine zuvor übermittelte Arbeitsunfähigkeitsbescheinigung oder Liegebescheinigung wurde storniert",
                                DiagnoseDate = null,
                                DArzt = null,
                                Unfall = null,
                                KHFrom = null,
                                KHTo = null,
                            };

                            db.ltblSICKLEAVE_RESPONSE.Add(sickleaveResponse);

                            // Saving lets the database assign the new entry's Id, which the reply
                            // row then references. The call also writes any other pending rows.
                            db.SaveChanges();

                            response.refSickleave_Response = sickleaveResponse.Id;
                        }
                        else
                        {
                            // No earlier reply has this ID and case number. The error is logged
                            // and the reply row is not linked to anything.
                            var err = new tblERRORLOG()
                            {
                                Description = "eAU Antwort ist eine Stornomitteilung, diese kann aber keiner ursprünglichen Meldung zugeordnet werden.",
                                ErrorDate = DateTime.Now
                            };

                            db.tblERRORLOGs.Add(err);
                        }
                    }
                    else
                    {
                        // Normal reply: the cancellation columns hold empty strings rather than
                        // null.
                        response.Stornokennzeichen = string.Empty;
                        response.Datensatz_ID_Ursprungsm = string.Empty;

                        // The item's fields supply the causer's company number and the reference
                        // ID.
                        var itemRueck = (Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldung)resp.Art_der_Meldung.Item;
                        response.Betriebsnummer_Verursacher = itemRueck.Betriebsnummer_Verursacher;
                        response.Referenz_ID = itemRueck.Referenz_ID;

                        var apr = itemRueck.Ansprechpartner;

                        if (apr != null)
                        {
                            // Names and address parts are clipped to fixed widths (20, 30, 34 and
                            // 33 characters) by StringMaxLength, which also turns null into an
                            // empty string. The other contact fields are copied unchanged and may
                            // stay null.
                            response.Ansp_Name = StringMaxLength(apr.Name_Ansprechpartner, 20);
                            // The contact's gender code is set to the fixed value "X" and is not
                            // taken from the reply.
                            response.Ansp_Geschlecht = "X";
                            response.Ansp_Telefon = apr.Telefon_Ansprechpartner;
                            response.Ansp_Email = apr.E_Mail_Ansprechpartner;
                            response.Ansp_FAX = apr.FAX_Ansprechpartner;
                            response.Ansp_Name1 = StringMaxLength(apr.Name, 30);
                            response.Ansp_Name2 = string.Empty;
                            response.Ansp_Name3 = string.Empty;
                            response.Ansp_PLZ = apr.PLZ;
                            response.Ansp_Ort = StringMaxLength(apr.Ort, 34);
                            response.Ansp_Strasse = StringMaxLength(apr.Strasse, 33);
                            response.Ansp_Haus_Nr = apr.Haus_Nr;
                        }

                        var emp = itemRueck.Angaben_Arbeitnehmer;

                        // A null or empty VSNR is stored as an empty string, and the helpers'
                        // number check treats an empty value as not given.
                        response.MA_VSNR = string.IsNullOrEmpty(emp.VSNR) ? string.Empty : emp.VSNR;

                        var empGrundAngabe = emp.eAU_Grundangabe_Name;

                        if (empGrundAngabe != null)
                        {
                            response.MA_Vorname = empGrundAngabe.Vorname;
                            response.MA_Familienname = empGrundAngabe.Familienname;
                            // The employee gets the same fixed gender code "X" as the contact.
                            response.MA_Geschlecht = "X";
                        }

                        // The dates start as null so that a reply lacking the matching elements
                        // stores nulls.
                        response.AU_seit = null;
                        response.AU_voraussichtlich_bis = null;
                        response.AU_festgestellt_am = null;

                        var nachweis = emp.Angaben_zum_Nachweis;

                        if (nachweis != null)
                        {
                            // The employer's absence start date is copied whenever
                            // Angaben_zum_Nachweis exists.
                            response.AU_ab_AG = nachweis.Abwesenheit_ab_AG;

                            // Maps the enum members Item1 to Item9 onto the numbers 1 to 9, and
                            // that number later picks the Assign helper. A value without a case
                            // leaves AU_Kennzeichen unset, and such a reply ends in the OK helper.
                            switch (nachweis.Kennzeichen_der_Rueckmeldung)
                            {
                                case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item1:

                                    response.AU_Kennzeichen = 1; //U1
                                    break;

                                case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item2:

                                    response.AU_Kennzeichen = 2; //U2
                                    break;

                                case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item3: // Stationäre Behandlung 

                                    response.AU_Kennzeichen = 3; 
                                    break;

                                case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item4: //Arbeitnehmer nicht versichert

                                    response.AU_Kennzeichen = 4;
                                    break;

                                case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item5: // Stationäre Rehamaßnahme

                                    response.AU_Kennzeichen = 5; 
                                    break;

                                case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item6: // Stationäre Behandlung ohne Arbeitsunfähigkeit

                                    response.AU_Kennzeichen = 6;
                                    break;

                                case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item7: //Stationäre Rehabilitation ohne Arbeitsunfähigkeit 

                                    response.AU_Kennzeichen = 7;
                                    break;

                                case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item8: // Ambulante palliativversorgte Versicherte ohne Arbeitsunfähigkeit

                                    response.AU_Kennzeichen = 8;
                                    break;

                                case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item9: // Auf Kostenträger und Aufnahmedatum hinweisen 

                                    response.AU_Kennzeichen = 9;
                                    break;

                            }

                            var aUAngaben = nachweis.Angaben_zur_AU;

                            if (aUAngaben != null)
                            {
                                // Each optional flag is copied only when its Specified companion
                                // is true, which XmlSerializer sets when the element was present.
                                // The stored text is the value's ToString, which the helpers
                                // compare with "J".
                                if (aUAngaben.D_Arzt_zugewiesenSpecified == true)
                                {
                                    response.AU_D_Arzt_zugewiesen = aUAngaben.D_Arzt_zugewiesen.ToString();
                                }

                                if (aUAngaben.ArbeitsunfallSpecified == true)
                                {
                                    response.AU_Arbeitsunfall = aUAngaben.Arbeitsunfall.ToString();
                                }

                                if (aUAngaben.Sonstiger_Unfall_UnfallfolgenSpecified == true)
                                {
                                    response.AU_Sonstiger_Unfall = aUAngaben.Sonstiger_Unfall_Unfallfolgen.ToString();
                                }

                                // Festgestellt_am is copied whenever Angaben_zur_AU exists. It
                                // feeds both the plausibility checks and the diagnosis date in the
                                // helpers.
                                response.AU_festgestellt_am = aUAngaben.Festgestellt_am;

                                // Item1 sets the first-certificate flag and Item2 the follow-up
                                // flag. Any other value sets neither, and both stay null on a
                                // fresh row.
                                switch (aUAngaben.Nachweisart)
                                {
                                    case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUNachweisart.Item1:

                                        response.AU_Erstbescheinigung = "J";

                                        break;

                                    case Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUNachweisart.Item2:

                                        response.AU_Folgebescheinigung = "J";
                                        break;

                                    default:
                                        break;
                                }
                            }

                            var weitereAngaben = nachweis.Weitere_Angaben_zum_Nachweis;

                            if (weitereAngaben != null)
                            {
                                var nachwBIS = weitereAngaben.Nachweis_bis;

                                // Nachweis_bis is a choice element, and ItemElementName tells
                                // which date was sent. An actual end date goes to AU_Dauer_der_KH
                                // and an expected end date goes to AU_voraussichtlich_bis.
                                if (nachwBIS.ItemElementName == ItemChoiceType.Tatsaechlich_Nachweis_bis)
                                {
                                    response.AU_Dauer_der_KH = nachwBIS.Item;
                                }

                                if (nachwBIS.ItemElementName == ItemChoiceType.Voraussichtlich_Nachweis_bis)
                                {
                                    response.AU_voraussichtlich_bis = nachwBIS.Item;
                                }

                                // The start date is copied only when Nachweis_seit was present in
                                // the XML.
                                if (weitereAngaben.Nachweis_seitSpecified == true)
                                {
                                    response.AU_seit = weitereAngaben.Nachweis_seit;
                                }
                            }
                        }

                        // Cleared so that it marks a successful match below: only replies that end
                        // up with a request id are stored.
                        response.refSickleave_Request = null;

                        // The request id is expected as the second of two parts. The value is
                        // split at '_', but if it contains any '-' the split at '-' is used
                        // instead. "X_42" gives ["X","42"] and id 42, "X_Y-42" gives ["X_Y","42"]
                        // and id 42, and "X_Y_42" gives three parts and is rejected.
                        var ids = response.Aktenzeichen_Verursacher.Split('_');

                        if (response.Aktenzeichen_Verursacher.Contains('-'))
                        {
                            ids = response.Aktenzeichen_Verursacher.Split('-');
                        }

                        // Erst jetzt die eAU Datensatz ID ermitteln

                        if ((ids.Length == 2) && (int.TryParse(ids[1], out int iid)))
                        {
                            // Reference date for the three-month limit: the diagnosis date, or
                            // today when the reply sent none.
                            DateTime dFeststellung = response.AU_festgestellt_am ?? DateTime.Today;

                            // Looked up by primary key. A null result is checked only after the
                            // plausibility checks, so an implausible reply is rejected even when
                            // no request matches.
                            var sickLeaveRequest = db.ltblSICKLEAVE_REQUEST.Find(iid);

                            // Plausibilitätsprüfungen
                            // Datum der Feststellung darf nicht in der Zukunft liegen
                            if (response.AU_festgestellt_am != null)
                            {
                                // DateTime.Today is midnight, so a diagnosis value that carries a
                                // time of day later than midnight today is also greater and leads
                                // to rejection.
                                if (response.AU_festgestellt_am > DateTime.Today)
                                {
                                    var err = new tblERRORLOG()
                                    {
                                        Description = "eAU Antwort wird verworfen, das darin enthaltene Datum der Festellung liegt in der Zukunft, Datensatz_ID: " + response.Datensatz_ID,
                                        ErrorDate = DateTime.Now
                                    };

                                    db.tblERRORLOGs.Add(err);

                                    // A rejected reply is not stored, and the error row is not
                                    // attached to the request.
                                    continue;
                                }
                            }

                            // Voraussichtlich bis darf nicht mehr als 3 Monate in der Zukunft liegen

                            if (response.AU_voraussichtlich_bis != null)
                            {
                                // Example: a diagnosis on the 10th of a month allows an expected
                                // end up to the 10th three months later, and one day more is
                                // rejected. AddMonths clamps to the month's end, so a diagnosis on
                                // the 30th of November allows up to the last day of February.
                                if (response.AU_voraussichtlich_bis > dFeststellung.AddMonths(3))
                                {
                                    var err = new tblERRORLOG()
                                    {
                                        Description = "eAU Antwort wird verworfen, das darin enthaltene Enddatum ist nicht plausibel, es liegt mehr als drei Monate in der Zukunft, Datensatz_ID: " + response.Datensatz_ID,
                                        ErrorDate = DateTime.Now
                                    };

                                    db.tblERRORLOGs.Add(err);

                                    continue;
                                }
                            }

                            if (response.AU_seit != null)
                            {
                                // Start dates before the fixed cutoff written in this check are
                                // rejected.
                                if (response.AU_seit < new DateTime(2021, 10, 1))
                                {
                                    var err = new tblERRORLOG()
                                    {
                                        Description = "eAU Antwort wird verworfen, das darin enthaltene Beginndatum ist ungültig (vor 01.10.2021), Datensatz_ID: " + response.Datensatz_ID,
                                        ErrorDate = DateTime.Now
                                    };

                                    db.tblERRORLOGs.Add(err);

                                    continue;
                                }
                            }

                            // Von / bis Plausibilitätsprüfung

                            if ((response.AU_seit != null) && (response.AU_voraussichtlich_bis != null))
                            {
                                // A start after the end is rejected, while equal dates pass. The
                                // check runs only when both dates are present.
                                if (response.AU_seit > response.AU_voraussichtlich_bis)
                                {
                                    var err = new tblERRORLOG()
                                    {
                                        Description = "eAU Antwort wird verworfen, der enthaltene Zeitraum ist nicht plausibel (Enddatum vor Beginndatum),  Datensatz_ID: " + response.Datensatz_ID,
                                        ErrorDate = DateTime.Now
                                    };

                                    db.tblERRORLOGs.Add(err);

                                    continue;
                                }
                            }

                            if (sickLeaveRequest != null)
                            {
                                // Setting this also marks the reply to be stored below.
                                response.refSickleave_Request = sickLeaveRequest.Id;

                                // Meldung ist ungültig bzw Zuständigkeit für eAU Meldung stimmt nicht mit der AK überein
                                if (response.AU_Kennzeichen == 1) // U1
                                {
                                    // AU_Kennzeichen picks the helper: 1 goes to wrong insurer, 3
                                    // or 5 to hospital or rehab, 6 to 9 to the info cases, and 4
                                    // to not insured. A value of 2, or an unset flag, falls
                                    // through to the OK helper.
                                    AssignResponseEAU_WrongKK(db, sickLeaveRequest, response, idstorno);
                                }
                                else if (response.AU_Kennzeichen == 3 || response.AU_Kennzeichen == 5) // Kennzeichen zeigt an dass Patient stationär ist
                                {
                                    // The flag value 5 turns on the rehab variant, and 3 gives the
                                    // hospital variant.
                                    AssignResponseKH_Reha(db, sickLeaveRequest, response, idstorno, response.AU_Kennzeichen == 5);
                                }
                                else if (response.AU_Kennzeichen == 6 || response.AU_Kennzeichen == 7 || response.AU_Kennzeichen == 8 || response.AU_Kennzeichen == 9)
                                {
                                    // The cast cannot fail here, because this branch runs only for
                                    // the values 6 to 9.
                                    AssignResponseInfo(db, sickLeaveRequest, response, idstorno, (int)response.AU_Kennzeichen);
                                }
                                // Nicht versicherter Arbeitnehmer
                                else if (response.AU_Kennzeichen == 4) // U4
                                {
                                    AssignResponseEAU_NotAvailable(db, sickLeaveRequest, response, idstorno);
                                }
                                // eAU Meldung ist übernahmefähig (doku vollständig etc) - Alles OK
                                else
                                {
                                    AssignResponseEAU_OK(db, sickLeaveRequest, response, idstorno);
                                }
                            }

                            // Only linked replies are stored, and by now the helper has set
                            // refSickleave_Response on the row.
                            if (response.refSickleave_Request != null)
                            {
                                db.tblEAU_RESPONSE.Add(response);
                            }
                            else
                            {
                                var err = new tblERRORLOG()
                                {
                                    Description = "eAU Antwort kann keiner Abfrage ltblSICKLEAVE_REQUEST zugeordnet werden, Datensatz_ID: " + response.Datensatz_ID,
                                    ErrorDate = DateTime.Now
                                };

                                db.tblERRORLOGs.Add(err);
                            }
                        }
                        else
                        {
                            // Reached when the case number does not split into exactly two parts
                            // or its second part is not an integer.
                            var err = new tblERRORLOG()
                            {
                                Description = "eAU Antwort kann keiner eAU Abfrage zugeordnet werden da das Feld Aktenzeichen_Verursacher einen ungültigen Wert aufweist, Aktenzeichen_Verursacher: " + response.Aktenzeichen_Verursacher,
                                ErrorDate = DateTime.Now
                            };

                            db.tblERRORLOGs.Add(err);
                        }
                    }
                }
            }
        }
   
        /// <summary>
        /// Null or empty input gives an empty string; longer text is cut to its first maxLength
        /// characters. Example: a 40-character street with maxLength 33 keeps the characters at
        /// positions 0 to 32.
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


        // Arbeitnehmer nicht versichert
        private static void AssignResponseEAU_NotAvailable(eAU_TIMECARDEntities db, ltblSICKLEAVE_REQUEST sr, tblEAU_RESPONSE response, int? idStorno)
        {
            // Notice: do not modify tblEAU_REQUEST here, but a new tblSICKLEAVE_RESPONSE
            string kkName = "Unbekannte Krankenkasse";

            // The insurer is looked up by BN against the reply body's sender number. Its name, or
            // the default name when none matches, is the whole description of the new entry.
            var hinsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == response.AbsendernummerBody).FirstOrDefault();

            if (hinsurance != null)
            {
                kkName = hinsurance.Name1;
            }

            // The entry has state 3 and carries no period, diagnosis date or flags.
            var sickleaveResponse = new ltblSICKLEAVE_RESPONSE()
            {
                Created = DateTime.Now,
                refSickLeave = sr.refSickleave,
                refStorno = idStorno,
                eState = 3,
                From = null,
                To = null,
                FollowUp = null,
                Description = kkName,
                DiagnoseDate = null,
                ArbeitsUnfall = null,
                DArzt = null,
                Unfall = null,
                KHFrom = null,
                KHTo = null
            };

            db.ltblSICKLEAVE_RESPONSE.Add(sickleaveResponse);

            // Saving assigns the new Id. It also writes every other pending row in the context,
            // including error logs added earlier for the same file.
            db.SaveChanges();

            // The reply row keeps the link, and the caller adds that row to the context after this
            // method returns.
            response.refSickleave_Response = sickleaveResponse.Id;
        }

        //EAU OK
        private static void AssignResponseEAU_OK(eAU_TIMECARDEntities db, ltblSICKLEAVE_REQUEST sr, tblEAU_RESPONSE response, int? idStorno)
        {
            // Notice: do not modify tblEAU_REQUEST here, but a new tblSICKLEAVE_RESPONSE
            var svResp = response.MA_VSNR;
            // The requested number is read from the request's body. A mismatch is logged only when
            // both numbers are present and differ, and the reply is still processed with its own
            // values.
            var svReq = sr.tblEAU_REQUEST_BODY.MA_VSNR;

            // Check ob eAU_Request Svn == eAU_Response Svn  
            if (svReq != svResp && !string.IsNullOrEmpty(svReq) && !string.IsNullOrEmpty(svResp))
            {
                var err = new tblERRORLOG()
                {
                    ErrorDate = DateTime.Now,
                    Description = "Bei der eAU Anfrage für Mitarbeiter " + sr.tblEAU_REQUEST_BODY.MA_Vorname + " " + sr.tblEAU_REQUEST_BODY.MA_Familienname + " wurde von der Krankenkasse eine andere Sozialversicherungsnummer zurückgeliefert wie von timeCard angefragt wurde. Angefragte SV-Nummer: " + svReq + ", zurückgelieferte SV-Nummer: " + svResp,
                    ErrorProcessed = false,
                    ErrorType = 0
                };

                // The error row goes into the request's own error collection with ErrorProcessed
                // set to false, so it is tied to that request.
                sr.tblERRORLOGs.Add(err);
            }


            string kkName = "Unbekannte Krankenkasse";
            var hinsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == response.AbsendernummerBody).FirstOrDefault();

            if (hinsurance != null)
            {
                kkName = hinsurance.Name1;
            }

            // It is possible to return date of determination and date of diagnosis at the same time.
            // The diagnosis timestamp is validated to have the correct timestamp where in eAU it seems the time part gets lost

            DateTime? diagnoseDate = null;

            if (response.AU_festgestellt_am != null)
            {
                // Only the calendar date is kept, so any time part of the diagnosis value is
                // dropped.
                diagnoseDate = ((DateTime)response.AU_festgestellt_am).Date;
            }

            // A state 4 entry carrying the reply's period. Each text flag becomes a bool where
            // only exactly "J" counts as true, and null or empty gives false. KHTo takes the
            // actual end date that the reader stored in AU_Dauer_der_KH.
            var sickleaveResponse = new ltblSICKLEAVE_RESPONSE()
            {
                Created = DateTime.Now,
                refStorno = idStorno,
                refSickLeave = sr.refSickleave,
                eState = 4,
                From = response.AU_seit,
                To = response.AU_voraussichtlich_bis,
                FollowUp = (string.IsNullOrEmpty(response.AU_Folgebescheinigung) ? false : (response.AU_Folgebescheinigung == "J" ? true : false)),
                Description = kkName,
                DiagnoseDate = diagnoseDate,
                ArbeitsUnfall = (string.IsNullOrEmpty(response.AU_Arbeitsunfall) ? false : (response.AU_Arbeitsunfall == "J" ? true : false)),
                DArzt = (string.IsNullOrEmpty(response.AU_D_Arzt_zugewiesen) ? false : (response.AU_D_Arzt_zugewiesen == "J" ? true : false)),
                Unfall = (string.IsNullOrEmpty(response.AU_Sonstiger_Unfall) ? false : (response.AU_Sonstiger_Unfall == "J" ? true : false)),
                KHFrom = response.AU_Aufnahmetag, // 04/2024 - Hinzugefügt neues Feld für Aufnahmetag
                KHTo = response.AU_Dauer_der_KH
            };

            db.ltblSICKLEAVE_RESPONSE.Add(sickleaveResponse);

            db.SaveChanges();

            response.refSickleave_Response = sickleaveResponse.Id;
        }

        // Kennzeichen 3 und 5 -> Krankenhaus oder Rehamaßnahme
        private static void AssignResponseKH_Reha(eAU_TIMECARDEntities db, ltblSICKLEAVE_REQUEST sr, tblEAU_RESPONSE response, int? idStorno, bool reha)
        {
            // Notice: do not modify tblEAU_REQUEST here, but a new tblSICKLEAVE_RESPONSE
            var svResp = response.MA_VSNR;
            // Same request-versus-reply insurance number check as in the OK helper, also logged on
            // the request without stopping.
            var svReq = sr.tblEAU_REQUEST_BODY.MA_VSNR;

            // Check ob eAU_Request Svn == eAU_Response Svn  
            if (svReq != svResp && !String.IsNullOrEmpty(svReq) && !String.IsNullOrEmpty(svResp))
            {
                var err = new tblERRORLOG()
                {
                    ErrorDate = DateTime.Now,
                    Description = "Bei der eAU Anfrage für Mitarbeiter " + sr.tblEAU_REQUEST_BODY.MA_Vorname + " " + sr.tblEAU_REQUEST_BODY.MA_Familienname + " wurde von der Krankenkasse eine andere Sozialversicherungsnummer zurückgeliefert wie von timeCard angefragt wurde. Angefragte SV-Nummer: "+svReq+", zurückgelieferte SV-Nummer: "+svResp,
                    ErrorProcessed = false,
                    ErrorType = 0
                };

                sr.tblERRORLOGs.Add(err);
            }

            string kkName = "Unbekannte Krankenkasse";

            var hinsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == response.AbsendernummerBody).FirstOrDefault();

            if (hinsurance != null)
            {
                kkName = hinsurance.Name1;
            }

            // It is possible to return date of determination and date of diagnosis at the same time.
            // The diagnosis timestamp is validated to have the correct timestamp where in eAU it seems the time part gets lost

            DateTime? diagnoseDate = null;

            if (response.AU_festgestellt_am != null)
            {
                // The diagnosis date keeps only its calendar date, as in the OK helper.
                diagnoseDate = ((DateTime)response.AU_festgestellt_am).Date;
            }

            // State 10 for rehab (flag 5) and 9 for hospital (flag 3). The period and flags are
            // copied as in the OK helper, KHFrom stays null and KHTo takes AU_Dauer_der_KH.
            var sickleaveResponse = new ltblSICKLEAVE_RESPONSE()
            {
                Created = DateTime.Now,
                refStorno = idStorno,
                refSickLeave = sr.refSickleave,
                eState = reha ? 10 : 9,
                From = response.AU_seit,
                To = response.AU_voraussichtlich_bis,
                FollowUp = (string.IsNullOrEmpty(response.AU_Folgebescheinigung) ? false : (response.AU_Folgebescheinigung == "J" ? true : false)),
                Description = kkName,
                DiagnoseDate = diagnoseDate,
                ArbeitsUnfall = (string.IsNullOrEmpty(response.AU_Arbeitsunfall) ? false : (response.AU_Arbeitsunfall == "J" ? true : false)),
                DArzt = (string.IsNullOrEmpty(response.AU_D_Arzt_zugewiesen) ? false : (response.AU_D_Arzt_zugewiesen == "J" ? true : false)),
                Unfall = (string.IsNullOrEmpty(response.AU_Sonstiger_Unfall) ? false : (response.AU_Sonstiger_Unfall == "J" ? true : false)),
                KHFrom = null,
                KHTo = response.AU_Dauer_der_KH
            };

            db.ltblSICKLEAVE_RESPONSE.Add(sickleaveResponse);

            db.SaveChanges();

            response.refSickleave_Response = sickleaveResponse.Id;

        }

        // Kennzeichen 6,7,8,9 Info Fälle
        private static void AssignResponseInfo(eAU_TIMECARDEntities db, ltblSICKLEAVE_REQUEST sr, tblEAU_RESPONSE response, int? idStorno, int kennzeichen)
        {

            // Same insurance number comparison as the other helpers, done before the entry is
            // built.
            var svResp = response.MA_VSNR;
            var svReq = sr.tblEAU_REQUEST_BODY.MA_VSNR;

            // Check ob eAU_Request Svn == eAU_Response Svn  
            if (svReq != svResp && !String.IsNullOrEmpty(svReq) && !String.IsNullOrEmpty(svResp))
            {
                var err = new tblERRORLOG()
                {
                    ErrorDate = DateTime.Now,
                    Description = "Bei der eAU Anfrage für Mitarbeiter " + sr.tblEAU_REQUEST_BODY.MA_Vorname + " " + sr.tblEAU_REQUEST_BODY.MA_Familienname + " wurde von der Krankenkasse eine andere Sozialversicherungsnummer zurückgeliefert wie von timeCard angefragt wurde. Angefragte SV-Nummer: " + svReq + ", zurückgelieferte SV-Nummer: " + svResp,
                    ErrorProcessed = false,
                    ErrorType = 0
                };

                sr.tblERRORLOGs.Add(err);
            }

            string kkName = "Unbekannte Krankenkasse";

            var hinsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == response.AbsendernummerBody).FirstOrDefault();

            if (hinsurance != null)
            {
                kkName = hinsurance.Name1;
            }

            // It is possible to return date of determination and date of diagnosis at the same time.
            // The diagnosis timestamp is validated to have the correct timestamp where in eAU it seems the time part gets lost

            DateTime? diagnoseDate = null;

            if (response.AU_festgestellt_am != null)
            {
                diagnoseDate = ((DateTime)response.AU_festgestellt_am).Date;
            }


            // Period, diagnosis date and accident flags stay null, and only FollowUp is taken from
            // the reply. eState starts at 0 and the switch below replaces it.
            var sickleaveResponse = new ltblSICKLEAVE_RESPONSE()
            {
                Created = DateTime.Now,
                refStorno = idStorno,
                refSickLeave = sr.refSickleave,
                eState = 0, 
                From = null,
                To = null,
                FollowUp = (string.IsNullOrEmpty(response.AU_Folgebescheinigung) ? false : (response.AU_Folgebescheinigung == "J" ? true : false)),
                Description = kkName,
                DiagnoseDate = null,
                DArzt = null,
                Unfall = null,
                KHFrom = null,
                KHTo = null
            };

            // Flags 6, 7, 8 and 9 map to states 11, 12, 13 and 14; any other value keeps state 0.
            switch (kennzeichen)
            {
                case 6: // Stationäre Behandlung ohne Arbeitsunfähigkeitd
                    sickleaveResponse.eState = 11;
                    break;

                case 7: // Stationäre Rehabilation ohne Arbeitsunfähigkeit
                    sickleaveResponse.eState = 12;
                    break;

                case 8: // Ambulante palliativversorgte Versicherte ohne Arbeitsunfähigkeit
                    sickleaveResponse.eState = 13;
                    break;

                case 9: // Auf Kostenträger und Aufnahmedatum hinweisen 
                    sickleaveResponse.eState = 14;
                    break;

                default:
                    break;
            }

            db.ltblSICKLEAVE_RESPONSE.Add(sickleaveResponse);

            // Saving assigns the Id that is then written back onto the reply row.
            db.SaveChanges();

            response.refSickleave_Response = sickleaveResponse.Id;
        }


        // As from eAU 2_0, the response contains a flag indicating that the concerned employee is not registered with the queried health insurance
        private static void AssignResponseEAU_WrongKK(eAU_TIMECARDEntities db, ltblSICKLEAVE_REQUEST sr, tblEAU_RESPONSE response, int? idStorno)
        {
            // The insurer name found by BN, or the default name, is wrapped in the not-responsible
            // sentence of the description.
            string kkName = "Unbekannte Krankenkasse";

            var hinsurance = db.tblHEALTH_INSURANCE.Where(t => t.BN == response.AbsendernummerBody).FirstOrDefault();

            if (hinsurance != null)
            {
                kkName = hinsurance.Name1;
            }

            // A state 1 entry with no period, flags or diagnosis date. It refers to the same sick
            // leave as the request.
            var sickleaveResponse = new ltblSICKLEAVE_RESPONSE()
            {
                Created = DateTime.Now,
                refSickLeave = sr.refSickleave,
                refStorno = idStorno,
                eState = 1,
                From = null,
                To = null,
                FollowUp = null,
                Description = "Die Krankenkasse ist nicht zuständig. (" + kkName + ")",
                DiagnoseDate = null,
                DArzt = null,
                Unfall = null,
                KHFrom = null,
                KHTo = null,
            };

            db.ltblSICKLEAVE_RESPONSE.Add(sickleaveResponse);

            // Saving assigns the new Id, and every other pending row in the context is written
            // along with it.
            db.SaveChanges();

            response.refSickleave_Response = sickleaveResponse.Id;
        }
    }
}
