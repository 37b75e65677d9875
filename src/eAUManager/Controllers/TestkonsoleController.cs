/*
 * MVC test console whose actions each return a short German status text serialized as a JSON
 * string. GenerateRequest and ReadResponse pass the inherited EAUdb context to EAURequestGen and
 * EAUResponseReader and report completion afterwards. GenerateTestXML builds, in memory, one
 * SVTOAG object holding a single Rueckmeldung_eAU_KK record whose content is chosen by the grund
 * code. It then writes that object as ISO-8859-1 XML to two files in a fixed local directory. No
 * state is kept between requests beyond what the base controller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using DevExtreme.AspNet.Mvc;
using DevExtreme.AspNet.Data;
using eAU_Entity;
using System.IO;
using NLog;
using System.ComponentModel.Design;
using eAU_Manager.core;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;
using System.Configuration.Assemblies;
using System.Data.Entity;
using System.Timers;
using System.Data.SqlClient;
using System.Linq.Expressions;
using eAU_Manager.core.Serialisation;
using static eAU_Manager.core.Serialisation.eAU_Rueck_KK_Final;
using eAU_2_0;

namespace eAU_Manager.Controllers
{
    /// <summary>
    /// Derives from EAUdbController to obtain the EAUdb context that it hands to the request and
    /// response helpers.
    /// </summary>
    public class TestkonsoleController : EAUdbController
    {
        /// <summary>
        /// Only this action is restricted to GET; the other actions accept any HTTP verb.
        /// </summary>
        [HttpGet]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// The status text is produced only after CreateXMLRequestFile returns; if that call
        /// throws, no JSON is returned and the exception propagates to MVC.
        /// </summary>
        public ActionResult GenerateRequest()
        {
            EAURequestGen.CreateXMLRequestFile(EAUdb, true);

            dynamic message = "Die eAU Abfragen wurden erstellt";
            // Serializing a bare string yields a quoted JSON string literal, so the client
            // receives a JSON string value rather than an object.
            String jsonData = JsonConvert.SerializeObject(message, Newtonsoft.Json.Formatting.None);
            return Content(jsonData, "application/json");
        }

        /// <summary>
        /// Same pattern as GenerateRequest: the success message follows only a ReadResponse call
        /// that did not throw.
        /// </summary>
        public ActionResult ReadResponse()
        {
            EAUResponseReader.ReadResponse(EAUdb);

            dynamic message = "Die eAU Rückmeldungen wurden ausgewertet";
            String jsonData = JsonConvert.SerializeObject(message, Newtonsoft.Json.Formatting.None);
            return Content(jsonData, "application/json");
        }

        /// <summary>
        /// Writes one test shipment to disk. grund 0 produces a cancellation record. Any other
        /// value produces a reply record whose details depend on grund % 10 and on the exact values
        /// 2, 3, 5, 12 and 13.
        /// </summary>
        public ActionResult GenerateTestXML(int grund)
        {
            eAU_2_0.SVTOAG sendung = new eAU_2_0.SVTOAG();
            sendung.Versionsnummer = "2.0.0";
            eAU_2_0.SVTOAGSendungsHeaderSVTOAG header = new eAU_2_0.SVTOAGSendungsHeaderSVTOAG();
            header.Versionsnummer = "2.0.0";
            eAU_2_0.SVTOAGSendungsHeaderSVTOAGVorlaufsatz vorlaufsatz = new eAU_2_0.SVTOAGSendungsHeaderSVTOAGVorlaufsatz();
            vorlaufsatz.Verfahrensmerkmal = eAU_2_0.SVTOAGSendungsHeaderSVTOAGVorlaufsatzVerfahrensmerkmal.EAR;
            vorlaufsatz.Datum_Erstellung = DateTime.Now;
            vorlaufsatz.Absendernummer = "15451439";
            // The header's Empfaengernummer repeats the one set in the control data below, so both
            // levels of the shipment name the same receiver.
            vorlaufsatz.Empfaengernummer = "A0019152";
            vorlaufsatz.Dateifolgenummer = "000061";
            header.Vorlaufsatz = vorlaufsatz;
            sendung.SendungsHeaderSVTOAG = header;
            eAU_2_0.SVTOAGSendungs_Body body = new eAU_2_0.SVTOAGSendungs_Body();
            eAU_2_0.SVTOAGSendungs_BodyVerfahren verfahren = new eAU_2_0.SVTOAGSendungs_BodyVerfahren();
            List<eAU_2_0.Rueckmeldung_eAU_KK> rueckmeldungen = new List<eAU_2_0.Rueckmeldung_eAU_KK>();
            eAU_2_0.Rueckmeldung_eAU_KK rueckmeldung = new eAU_2_0.Rueckmeldung_eAU_KK();
            rueckmeldung.Versionsnummer = "2.0.0";
            eAU_2_0.SteuerungsdatenKKType steuerungsdaten = new eAU_2_0.SteuerungsdatenKKType();

            steuerungsdaten.Absendernummer = "15027365";
            steuerungsdaten.Empfaengernummer = "A0019152";
            // The creation time is moved back one day and forward four hours, i.e. 20 hours before
            // now; at 10:00 it reads 14:00 on the previous day.
            steuerungsdaten.Datum_Erstellung = DateTime.Now.AddDays(-1).AddHours(4);
            // Format D gives the 36-character hyphenated GUID form, lowercased, so every run gets
            // a fresh record ID.
            steuerungsdaten.Datensatz_ID = Guid.NewGuid().ToString("D").ToLowerInvariant();
            steuerungsdaten.Aktenzeichen_Verursacher = "A0019152-000325";
            rueckmeldung.SteuerungsdatenKK = steuerungsdaten;
            eAU_2_0.Rueckmeldung_eAU_KKArt_der_Meldung artDerMeldung = new eAU_2_0.Rueckmeldung_eAU_KKArt_der_Meldung();

            if (grund == 0)
            {              
                eAU_2_0.StornierungType stornierung = new eAU_2_0.StornierungType();
                eAU_2_0.Angaben_IdentifikationType identifikation = new eAU_2_0.Angaben_IdentifikationType();

                // Items and ItemsElementName are parallel arrays: entry i of the choice list names
                // the element under which string i is written. Both lists therefore have to be
                // appended in the same order and kept the same length.
                List<string> itemsAsStr = new List<string>();
                List<eAU_2_0.ItemsChoiceType> itemsAsChoice = new List<eAU_2_0.ItemsChoiceType>();
                itemsAsChoice.Add(eAU_2_0.ItemsChoiceType.VSNR);
                itemsAsStr.Add("123456");

                itemsAsChoice.Add(eAU_2_0.ItemsChoiceType.Geburtsort);
                itemsAsStr.Add("Kork jetzt Kehl");

                itemsAsChoice.Add(eAU_2_0.ItemsChoiceType.Geburtsname);
                itemsAsStr.Add("Reinhardt");

                identifikation.Items = itemsAsStr.ToArray<string>();
                identifikation.ItemsElementName = itemsAsChoice.ToArray<eAU_2_0.ItemsChoiceType>();
                stornierung.Angaben_zur_Identifikation = identifikation;
                stornierung.Datensatz_ID_Ursprungsmeldung = "4711-912";
                stornierung.Familienname = "Maier";
                stornierung.Vorname = "Fritz";
                // The birth date is passed as text in day.month.year form, not as a DateTime.
                stornierung.Geburtsdatum = "29.02.1996";
                artDerMeldung.Item = stornierung;
            }
            else
            {
                // Reply branch: it fills contact, employee and evidence data with fixed test
                // values.
                eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldung rueckmeldungDetails = new eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldung();
                rueckmeldungDetails.Betriebsnummer_Verursacher = "68944793";
                rueckmeldungDetails.Referenz_ID = "111-222";
                eAU_2_0.AnsprechpartnerType ansprechpartner = new eAU_2_0.AnsprechpartnerType();
                ansprechpartner.Name = "Techniker Krankenkasse";
                ansprechpartner.Name_Ansprechpartner = "Team Krankengeld";
                ansprechpartner.Strasse = "Kartäuserstraße";
                ansprechpartner.PLZ = "20908";
                ansprechpartner.Ort = "Hamburg";
                ansprechpartner.Haus_Nr = "53D";
                ansprechpartner.FAX_Ansprechpartner = "0761 123-4";
                ansprechpartner.Telefon_Ansprechpartner = "040/4606614460";
                ansprechpartner.E_Mail_Ansprechpartner = "krank@tkk.de";
                rueckmeldungDetails.Ansprechpartner = ansprechpartner;
                eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_Arbeitnehmer arbeitnehmer = new eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_Arbeitnehmer();
                eAU_2_0.Angaben_Name_Ctp name = new eAU_2_0.Angaben_Name_Ctp();
                name.Vorname = "Max";
                name.Familienname = "Mustermann";
                arbeitnehmer.eAU_Grundangabe_Name = name;
                arbeitnehmer.VSNR = "65010190M000";
                eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_Nachweis nachweis = new eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_Nachweis();


                // Only the last digit of grund picks the flag, so 12 and 2 both select Item2. A
                // last digit of 0, as in grund 10, matches no case and leaves the enum's default
                // value; a negative grund gives a negative remainder and likewise matches nothing.
                switch (grund % 10)
                {
                    case 1: nachweis.Kennzeichen_der_Rueckmeldung = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item1;
                        break;
                    case 2: nachweis.Kennzeichen_der_Rueckmeldung = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item2;
                        break;
                    case 3: nachweis.Kennzeichen_der_Rueckmeldung = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item3;
                        break;
                    case 4: nachweis.Kennzeichen_der_Rueckmeldung = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item4;
                        break;
                    case 5: nachweis.Kennzeichen_der_Rueckmeldung = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item5;
                        break;
                    case 6: nachweis.Kennzeichen_der_Rueckmeldung = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item6;
                        break;
                    case 7: nachweis.Kennzeichen_der_Rueckmeldung = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item7;
                        break;
                    case 8: nachweis.Kennzeichen_der_Rueckmeldung = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item8;
                        break;
                    case 9: nachweis.Kennzeichen_der_Rueckmeldung = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisKennzeichen_der_Rueckmeldung.Item9;
                        break;
                }
                // The absence start is two days before today's date, so it moves with the day the
                // file is built.
                nachweis.Abwesenheit_ab_AG = DateTime.Today.AddDays(-2);
                eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisWeitere_Angaben_zum_Nachweis weitereAngaben = new eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisWeitere_Angaben_zum_Nachweis();
                // XmlSerializer writes Nachweis_seit only while Nachweis_seitSpecified is true;
                // grund 12 skips both, so that element is omitted.
                if (grund != 12)
                {
                    weitereAngaben.Nachweis_seitSpecified = true; 
                    weitereAngaben.Nachweis_seit = new System.DateTime(2024, 9, 9);
                }
                eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisWeitere_Angaben_zum_NachweisNachweis_bis nachweisBis = new eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisWeitere_Angaben_zum_NachweisNachweis_bis();

               
                // Only grund 2, 3, 5, 12 and 13 get the end date and the AU details.
                // weitereAngaben is attached only inside this block, so for every other code the
                // Nachweis_seit set above never reaches the output.
                if ((grund == 2) || (grund == 12) || (grund == 3) || (grund == 13) || (grund == 5))
                {
                    // ItemElementName chooses the element name for the single date in Item: grund
                    // 13 writes it as Tatsaechlich_Nachweis_bis, and the other four codes write it
                    // as Voraussichtlich_Nachweis_bis.
                    if (grund == 13) nachweisBis.ItemElementName = eAU_2_0.ItemChoiceType.Tatsaechlich_Nachweis_bis;
                    else nachweisBis.ItemElementName = eAU_2_0.ItemChoiceType.Voraussichtlich_Nachweis_bis;
                    nachweisBis.Item = new System.DateTime(2024, 9, 15);
                    weitereAngaben.Nachweis_bis = nachweisBis;

                    nachweis.Weitere_Angaben_zum_Nachweis = weitereAngaben;
                    eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AU angabenAU = new eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AU();
                    angabenAU.Festgestellt_am = new System.DateTime(2024, 8, 25);
                    angabenAU.Arbeitsunfall = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUArbeitsunfall.J;
                    // Each Specified flag set here makes the enum value just assigned appear in
                    // the XML; without the flag, that element would be left out.
                    angabenAU.ArbeitsunfallSpecified = true;
                    angabenAU.D_Arzt_zugewiesen = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUD_Arzt_zugewiesen.J;
                    angabenAU.D_Arzt_zugewiesenSpecified = true;
                    // grund 12 is the only code using Nachweisart Item2. Together with the missing
                    // Nachweis_seit, this is what sets 12 apart from 2, which otherwise yields the
                    // same flag.
                    if (grund == 12)
                        angabenAU.Nachweisart = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUNachweisart.Item2;
                    else 
                        angabenAU.Nachweisart = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUNachweisart.Item1;
                    angabenAU.Sonstiger_Unfall_Unfallfolgen = eAU_2_0.Rueckmeldung_eAU_KKArt_der_MeldungRueckmeldungAngaben_ArbeitnehmerAngaben_zum_NachweisAngaben_zur_AUSonstiger_Unfall_Unfallfolgen.J;
                    angabenAU.Sonstiger_Unfall_UnfallfolgenSpecified = true;
                    nachweis.Angaben_zur_AU = angabenAU;
                }
                arbeitnehmer.Angaben_zum_Nachweis = nachweis;
                rueckmeldungDetails.Angaben_Arbeitnehmer = arbeitnehmer;
                artDerMeldung.Item = rueckmeldungDetails;
            }
            rueckmeldung.Art_der_Meldung = artDerMeldung;


            // The list holds exactly one record, which becomes the body's only entry once turned
            // into an array.
            rueckmeldungen.Add(rueckmeldung);
            verfahren.Rueckmeldung_eAU_KK = rueckmeldungen.ToArray();
            body.Item = verfahren;
            sendung.Sendungs_Body = body;
            // append false overwrites any file of the same name left by an earlier run with the
            // same grund.
            var append = false;
            // The encoding is given to the StreamWriter, and XmlSerializer takes the declared
            // encoding in the XML header from that writer, so the declaration matches the bytes
            // written; characters outside ISO-8859-1 are replaced.
            var encoding = System.Text.Encoding.GetEncoding("ISO-8859-1");
            var writer = new System.Xml.Serialization.XmlSerializer(sendung.GetType());

            // The same object is serialized twice, once with the .tid.xml suffix and once under
            // the bare name; for grund 12 that gives test_12.tid.xml and test_12. The directory
            // has to exist already, or StreamWriter throws.
            using (var file = new StreamWriter(@"c:\dakota\test_" + grund.ToString() + ".tid.xml", append, encoding))
            {
                writer.Serialize(file, sendung);
            }
            using (var file = new StreamWriter(@"c:\dakota\test_" + grund.ToString(), append, encoding))
            {
                writer.Serialize(file, sendung);
            }
            dynamic message = "Die Testdatei wurde im Verzeichnis \\dakota erstellt";
            String jsonData = JsonConvert.SerializeObject(message, Newtonsoft.Json.Formatting.None);
            return Content(jsonData, "application/json");
        }
    }
}
