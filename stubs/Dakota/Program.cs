// Stand-in for dakota.ag (ITSG), the program that exchanges the eAU files of the employer with the data
// acceptance offices and the health insurers. It plays both sides of the exchange on this machine: it takes
// the request files from the send folder and answers each with the replies an office and an insurer would
// send, in the receive folder.
//
//   mono Dakota.exe [/stammdaten | /sicherung] [--system dir] [--send dir] [--receive dir] [--extra dir]
//                   [--stammdaten dir]
//
// The folders come from dakota's registry key HKLM\SOFTWARE\WOW6432Node\ITSG\dakota\dakota.ag (values System,
// SendPath, ReceivePath, eXtraPath, StammdatenPath), as the eAU core reads them; the options override them.
//
// Without an argument it transfers:
//   - a status request (STATUS.req) in the send folder acknowledges the state: System\Status.ini goes;
//   - receipts (*.qit.xml) in the send folder are sent back: they go;
//   - every request file (EEAA*) in the send folder is answered and moved to System\Journal: the office's
//     processing result (Weiterleitungsbestaetigung, or Datensatzabweisung with the error codes of the rejected
//     records) and, per insurer, its replies (Rueckmeldung_eAU_KK), each as <name> with its marker
//     <name>.tid.xml in a folder of the receive folder, and its receipt <NAME>.qit.xml in the eXTra folder.
//     The office's result comes with this transfer, the insurers' replies with the next one (an insurer
//     answers what the office has forwarded); until then they wait in System\Postfach.
//     eAU 1.0 requests (Versionsnummer 1.x) get 1.0 replies, 2.0 requests 2.0 replies.
// /stammdaten copies the master data files of [STAMMDATEN] QUELLE into the master data folder;
// /sicherung zips the System folder into [SICHERUNG] ZIEL (else %ProgramData%\ITSG\dakota_s).
//
// What the insurers answer comes from System\Antworten.ini (a file of this stand-in only):
//   [ANTWORTEN]           one line per employee, by Versicherungsnummer or Familienname:
//   65170839J003=au:14      a certificate from the first day of absence for 14 days (au alone: TAGE days)
//   Mustermann=keine        no certificate available (mark 4)
//   Musterfrau=fremd        the insurer is not responsible (mark 1)
//   Beispiel=abweisung:DXAU242   the office rejects the record with this error code
//   [STANDARD] TAGE=7       the days of a certificate without a number; everyone else gets a certificate
//   [STATUS] CODE=100, TEXT=...  a state to leave after the transfer (100/101/300/301 master data update,
//                           200/201 backup)
// A record without Versicherungsnummer and without both Geburtsname and Geburtsort is rejected (DXAU240).
// The exit code is 0 when the run succeeded, 1 otherwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;

namespace DakotaStandIn
{
    /// <summary>
    /// Main takes each "--name value" pair as a folder override and any other argument as the
    /// command, with the last one winning. It fills each folder from its override, else from the
    /// dakota registry value, loads System\Antworten.ini and runs a transfer, a master data copy or
    /// a backup; any exception becomes its message on stderr. A transfer delivers the replies saved
    /// by the previous run before it answers the new requests. Each envelope takes the sender's
    /// next sequence number from System\Folgenummern.ini, which counts from 1 to 999999 and then
    /// starts again at 1.
    /// </summary>
    internal static class Program
    {
        private const string RegistryPath = @"SOFTWARE\WOW6432Node\ITSG\dakota\dakota.ag";
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private static int Main(string[] args)
        {
            try
            {
                var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string command = null;
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i].StartsWith("--") && i + 1 < args.Length)
                        options[args[i].Substring(2)] = args[++i];
                    else
                        command = args[i].ToLowerInvariant();
                }

                var folders = new Folders
                {
                    System = Setting(options, "system", "System"),
                    Send = Setting(options, "send", "SendPath"),
                    Receive = Setting(options, "receive", "ReceivePath"),
                    Extra = Setting(options, "extra", "eXtraPath"),
                    Stammdaten = Setting(options, "stammdaten", "StammdatenPath"),
                };
                if (string.IsNullOrEmpty(folders.System))
                    throw new InvalidOperationException("dakota.ag ist nicht eingerichtet (kein System-Verzeichnis).");
                var answers = Ini.Read(Path.Combine(folders.System, "Antworten.ini"));

                switch (command)
                {
                    case null:
                        new Transfer(folders, answers).Run();
                        break;
                    case "/stammdaten":
                        Stammdaten(folders, answers);
                        break;
                    case "/sicherung":
                        Sicherung(folders, answers);
                        break;
                    default:
                        throw new ArgumentException("Unbekannter Aufruf: " + command);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }

        private static string Setting(Dictionary<string, string> options, string option, string registryValue)
        {
            if (options.TryGetValue(option, out string value))
                return value;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPath))
                return key?.GetValue(registryValue) as string;
        }

        private static void Stammdaten(Folders folders, Ini answers)
        {
            string source = answers.Get("STAMMDATEN", "QUELLE");
            if (string.IsNullOrEmpty(source) || !Directory.Exists(source))
            {
                Console.WriteLine("Keine neuen Stammdaten.");
                return;
            }
            Directory.CreateDirectory(folders.Stammdaten);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(folders.Stammdaten, Path.GetFileName(file)), true);
                Console.WriteLine("Stammdaten: " + Path.GetFileName(file));
            }
        }

        private static void Sicherung(Folders folders, Ini answers)
        {
            string target = answers.Get("SICHERUNG", "ZIEL");
            if (string.IsNullOrEmpty(target))
            {
                string programData = Environment.GetEnvironmentVariable("ProgramData");
                if (string.IsNullOrEmpty(programData))
                    programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                target = Path.Combine(programData, "ITSG", "dakota_s");
            }
            Directory.CreateDirectory(target);
            string zip = Path.Combine(target, "dakota_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
            ZipFile.CreateFromDirectory(folders.System, zip);
            Console.WriteLine("Sicherung: " + zip);
        }

        internal static XDocument Load(string file)
        {
            using (var reader = new StreamReader(file, Latin1))
                return XDocument.Load(reader);
        }

        internal static void Save(XDocument document, string file)
        {
            using (var writer = new StreamWriter(file, false, Latin1))
                document.Save(writer);
        }
    }

    internal class Folders
    {
        public string System, Send, Receive, Extra, Stammdaten;
    }

    /// <summary>One request record as the stand-in needs it.</summary>
    internal class Record
    {
        public string Absender, Krankenkasse, DatensatzId, Aktenzeichen, Betriebsnummer;
        public string Vorname, Familienname, Geschlecht, Vsnr, Geburtsname, Geburtsort;
        public DateTime Beginn;
        public bool Storno;
        public string Rejection;
    }

    /// <summary>A transfer: every request of the send folder answered.</summary>
    internal class Transfer
    {
        private const string G = "http://www.gkv-datenaustausch.de/";
        private readonly Folders folders;
        private readonly Ini answers;
        private readonly string inbox;
        private readonly string pending;

        public Transfer(Folders folders, Ini answers)
        {
            this.folders = folders;
            this.answers = answers;
            inbox = Path.Combine(folders.Receive, DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            pending = Path.Combine(folders.System, "Postfach");
        }

        public void Run()
        {
            Directory.CreateDirectory(folders.Send);
            Directory.CreateDirectory(folders.Extra);

            string statusRequest = Path.Combine(folders.Send, "STATUS.req");
            if (File.Exists(statusRequest))
            {
                File.Delete(statusRequest);
                File.Delete(Path.Combine(folders.System, "Status.ini"));
                Console.WriteLine("Statusanfrage gesendet.");
            }

            foreach (string receipt in Directory.GetFiles(folders.Send).Where(f => f.EndsWith(".qit.xml", StringComparison.OrdinalIgnoreCase)))
            {
                File.Delete(receipt);
                Console.WriteLine("Quittung gesendet: " + Path.GetFileName(receipt));
            }

            // The insurers' replies to the requests of the last transfer.
            if (Directory.Exists(pending))
            {
                foreach (string reply in Directory.GetFiles(pending).OrderBy(f => f, StringComparer.Ordinal))
                {
                    Deliver(Path.GetFileName(reply), Program.Load(reply));
                    File.Delete(reply);
                }
            }

            string journal = Path.Combine(folders.System, "Journal");
            foreach (string request in Directory.GetFiles(folders.Send)
                .Where(f => Path.GetFileName(f).StartsWith("EEAA", StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".qit.xml", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal))
            {
                Answer(request);
                Directory.CreateDirectory(journal);
                string sent = Path.Combine(journal, Path.GetFileName(request));
                File.Delete(sent);
                File.Move(request, sent);
                Console.WriteLine("Gesendet: " + Path.GetFileName(request));
            }

            string code = answers.Get("STATUS", "CODE");
            if (!string.IsNullOrEmpty(code))
            {
                File.WriteAllLines(Path.Combine(folders.System, "Status.ini"),
                    new[] { "[STATUS]", "CODE=" + code, "TEXT=" + answers.Get("STATUS", "TEXT") });
            }
        }

        private void Answer(string requestFile)
        {
            XElement root = Program.Load(requestFile).Root;
            bool v1 = ((string)root.Attribute("Versionsnummer") ?? string.Empty).StartsWith("1.");
            XElement vorlaufsatz = Child(root, "SendungHeaderAGTOSV", "Vorlaufsatz");
            string employer = Text(vorlaufsatz, "Absendernummer");
            string office = Text(vorlaufsatz, "Empfaengernummer");
            string sequence = Text(vorlaufsatz, "Dateifolgenummer");

            List<Record> records = Child(root, "Sendungs_Body").Elements().Select(e => v1 ? ReadV1(e) : ReadV2(e)).ToList();
            foreach (Record record in records)
                Decide(record);

            string name = Path.GetFileNameWithoutExtension(requestFile).ToLowerInvariant();

            // The office's processing result of the file.
            XNamespace sv = G + (v1 ? "XMLSchema/SV_Header_SVTOAG_EAU/1.0" : "XMLSchema/SV_Header_SVTOAG_EAU/2.0");
            List<Record> rejected = records.Where(r => r.Rejection != null).ToList();
            XElement result;
            if (rejected.Count == 0)
            {
                result = new XElement(sv + "Weiterleitungsbestaetigung", new XElement(sv + "Dateifolgenummer_Original", sequence));
            }
            else
            {
                result = new XElement(sv + "Fehlermeldungen", new XElement(sv + "Datensatzabweisung",
                    new XElement(sv + "Dateifolgenummer_Original", sequence),
                    rejected.Select(r => new XElement(sv + "Kernpruefung",
                        new XElement(sv + "Datensatz_ID", r.DatensatzId),
                        new XElement(sv + "Fehlercode",
                            new XElement(sv + "Fehlernummer", r.Rejection),
                            new XElement(sv + "Fehlertext", ErrorText(r.Rejection)))))));
            }
            Deliver(name + "_vrb", Envelope(sv, v1, "EAA", office, employer,
                new XElement(sv + "Verarbeitungsergebnis", new XAttribute("Versionsnummer", v1 ? "1.0.0" : "2.0.0"),
                    new XElement(sv + "Response_ID", Guid.NewGuid().ToString("D")), result)));

            // The insurers' replies, one file per insurer, for the next transfer.
            foreach (var insurer in records.Where(r => r.Rejection == null && !r.Storno).GroupBy(r => r.Krankenkasse))
            {
                var replies = insurer.Select(r => v1 ? ReplyV1(r) : ReplyV2(r)).ToList();
                Directory.CreateDirectory(pending);
                Program.Save(Envelope(sv, v1, "EAR", insurer.Key, employer, new XElement(sv + "Verfahren", replies)),
                    Path.Combine(pending, name + "_" + insurer.Key.ToLowerInvariant()));
            }
        }

        private static Record ReadV1(XElement request)
        {
            XElement steuerung = Child(request, "Steuerungsdaten");
            XElement name = Child(request, "Angaben_zum_Arbeitnehmer", "eAU_Grundangabe_Name");
            XElement more = Child(request, "Angaben_zum_Arbeitnehmer", "eAU_Namensergaenzungen");
            return new Record
            {
                Absender = Text(steuerung, "Absendernummer"),
                Krankenkasse = Text(steuerung, "Empfaengernummer"),
                DatensatzId = Text(steuerung, "Datensatz_ID"),
                Aktenzeichen = Text(steuerung, "Aktenzeichen_Verursacher"),
                Storno = Child(steuerung, "Stornierung") != null,
                Betriebsnummer = Text(request, "Betriebsnummer_Verursacher"),
                Geschlecht = Text(name, "Geschlecht") ?? "X",
                Vorname = Text(name, "Vorname"),
                Familienname = Text(name, "Familienname"),
                Vsnr = Text(name, "VSNR"),
                Geburtsname = Text(more, "Geburtsname"),
                Geburtsort = Text(more, "Geburtsort"),
                Beginn = Date(Text(request, "AU_ab_AG")),
            };
        }

        private static Record ReadV2(XElement request)
        {
            XElement steuerung = Child(request, "Steuerungsdaten");
            XElement art = Child(request, "Art_der_Meldung");
            var record = new Record
            {
                Absender = Text(steuerung, "Absendernummer"),
                Krankenkasse = Text(steuerung, "Empfaengernummer"),
                DatensatzId = Text(steuerung, "Datensatz_ID"),
                Aktenzeichen = Text(steuerung, "Aktenzeichen_Verursacher"),
                Geschlecht = "X",
            };
            XElement storno = Child(art, "Stornierung");
            XElement identification;
            if (storno != null)
            {
                record.Storno = true;
                record.Vorname = Text(storno, "Vorname");
                record.Familienname = Text(storno, "Familienname");
                identification = Child(storno, "Angaben_zur_Identifikation");
            }
            else
            {
                XElement request2 = Child(art, "Anforderung");
                XElement employee = Child(request2, "Angaben_zum_Arbeitnehmer");
                record.Betriebsnummer = Text(request2, "Betriebsnummer_Verursacher");
                record.Beginn = Date(Text(request2, "Abwesenheit_ab_AG"));
                record.Vorname = Text(employee, "eAU_Grundangabe_Name", "Vorname");
                record.Familienname = Text(employee, "eAU_Grundangabe_Name", "Familienname");
                identification = Child(employee, "Angaben_Identifikation");
            }
            record.Vsnr = Text(identification, "VSNR");
            record.Geburtsname = Text(identification, "Geburtsname");
            record.Geburtsort = Text(identification, "Geburtsort");
            return record;
        }

        /// <summary>What the office and the insurer make of a record: Antworten.ini, else a certificate.</summary>
        private void Decide(Record record)
        {
            if (!record.Storno && string.IsNullOrEmpty(record.Vsnr) && (string.IsNullOrEmpty(record.Geburtsname) || string.IsNullOrEmpty(record.Geburtsort)))
            {
                record.Rejection = "DXAU240";
                return;
            }
            string answer = Answer(record);
            if (answer.StartsWith("abweisung"))
                record.Rejection = answer.Contains(":") ? answer.Substring(answer.IndexOf(':') + 1).ToUpperInvariant() : "DXAU999";
        }

        private string Answer(Record record)
        {
            return (answers.Get("ANTWORTEN", record.Vsnr ?? string.Empty) ?? answers.Get("ANTWORTEN", record.Familienname ?? string.Empty) ?? "au").ToLowerInvariant();
        }

        private int Days(string answer)
        {
            int days;
            if (answer.Contains(":") && int.TryParse(answer.Substring(answer.IndexOf(':') + 1), out days))
                return days;
            return int.TryParse(answers.Get("STANDARD", "TAGE"), out days) ? days : 7;
        }

        private static string ErrorText(string code)
        {
            switch (code)
            {
                case "DXAU240": return "Die Versicherungsnummer fehlt; Geburtsname und Geburtsort sind nicht vollständig angegeben.";
                case "DXAU242": return "Die Versicherungsnummer ist ungültig.";
                default: return "Der Datensatz wurde in der Kernprüfung abgewiesen.";
            }
        }

        /// <summary>Rueckmeldung_eAU_KK 1.0.1: mark 1 (not responsible), 4 (no certificate) or the certificate.</summary>
        private XElement ReplyV1(Record record)
        {
            XNamespace rm = G + "XMLSchema/Rueckmeldung_eAU_KK/1.0.1";
            XNamespace bc = G + "Grundsaetze_Technik/XML/Basistypen_Complex";
            string answer = Answer(record);
            var au = new XElement(rm + "Angaben_zur_AU", new XElement(rm + "AU_ab_AG", Day(record.Beginn)));
            if (answer.StartsWith("fremd"))
                au.Add(new XElement(rm + "Kennzeichen_aktuelle_Arbeitsunfaehigkeit", "1"));
            else if (answer.StartsWith("keine"))
                au.Add(new XElement(rm + "Kennzeichen_aktuelle_Arbeitsunfaehigkeit", "4"));
            else
                au.Add(new XElement(rm + "AU_seit", Day(record.Beginn)),
                    new XElement(rm + "Voraussichtlich_AU_bis", Day(record.Beginn.AddDays(Days(answer) - 1))),
                    new XElement(rm + "Festgestellt_am", Day(record.Beginn)),
                    new XElement(rm + "Bescheinigungsart", new XElement(rm + "Erstbescheinigung", "J")));

            return new XElement(rm + "Rueckmeldung_eAU_KK", new XAttribute("Versionsnummer", "1.0.1"),
                new XElement(rm + "SteuerungsdatenKK",
                    new XElement(bc + "Absendernummer", record.Krankenkasse),
                    new XElement(bc + "Empfaengernummer", record.Absender),
                    new XElement(bc + "Datum_Erstellung", Now()),
                    new XElement(bc + "Prod_ID", "0000000"),
                    new XElement(bc + "Mod_ID", "00000000"),
                    new XElement(bc + "Datensatz_ID", Guid.NewGuid().ToString("N")),
                    new XElement(bc + "Aktenzeichen_Verursacher", record.Aktenzeichen)),
                new XElement(rm + "Betriebsnummer_Verursacher", record.Betriebsnummer),
                new XElement(rm + "Angaben_Arbeitnehmer",
                    new XElement(rm + "eAU_Grundangabe_Name",
                        new XElement(bc + "Geschlecht", record.Geschlecht),
                        new XElement(bc + "Vorname", record.Vorname),
                        new XElement(bc + "Familienname", record.Familienname),
                        string.IsNullOrEmpty(record.Vsnr) ? null : new XElement(bc + "VSNR", record.Vsnr)),
                    au));
        }

        /// <summary>Rueckmeldung_eAU_KK 2.0.0: mark 1 (not responsible), 4 (no certificate) or 2 with the certificate.</summary>
        private XElement ReplyV2(Record record)
        {
            XNamespace rm = G + "XMLSchema/Rueckmeldung_eAU_KK/2.0";
            XNamespace bc = G + "Grundsaetze_Technik/XML/eAU_Basistypen_Complex_V2_0";
            string answer = Answer(record);
            var proof = new XElement(rm + "Angaben_zum_Nachweis");
            if (answer.StartsWith("fremd") || answer.StartsWith("keine"))
            {
                proof.Add(new XElement(rm + "Kennzeichen_der_Rueckmeldung", answer.StartsWith("fremd") ? "1" : "4"),
                    new XElement(rm + "Abwesenheit_ab_AG", Day(record.Beginn)));
            }
            else
            {
                proof.Add(new XElement(rm + "Kennzeichen_der_Rueckmeldung", "2"),
                    new XElement(rm + "Abwesenheit_ab_AG", Day(record.Beginn)),
                    new XElement(rm + "Weitere_Angaben_zum_Nachweis",
                        new XElement(rm + "Nachweis_seit", Day(record.Beginn)),
                        new XElement(rm + "Nachweis_bis",
                            new XElement(rm + "Voraussichtlich_Nachweis_bis", Day(record.Beginn.AddDays(Days(answer) - 1))))),
                    new XElement(rm + "Angaben_zur_AU",
                        new XElement(rm + "Festgestellt_am", Day(record.Beginn)),
                        new XElement(rm + "Nachweisart", "1")));
            }

            return new XElement(rm + "Rueckmeldung_eAU_KK", new XAttribute("Versionsnummer", "2.0.0"),
                new XElement(rm + "SteuerungsdatenKK",
                    new XElement(bc + "Absendernummer", record.Krankenkasse),
                    new XElement(bc + "Empfaengernummer", record.Absender),
                    new XElement(bc + "Datum_Erstellung", Now()),
                    new XElement(bc + "Prod_ID", "0000000"),
                    new XElement(bc + "Mod_ID", "00000000"),
                    new XElement(bc + "Datensatz_ID", Guid.NewGuid().ToString("D")),
                    new XElement(bc + "Aktenzeichen_Verursacher", record.Aktenzeichen)),
                new XElement(rm + "Art_der_Meldung",
                    new XElement(rm + "Rueckmeldung",
                        new XElement(rm + "Betriebsnummer_Verursacher", record.Betriebsnummer),
                        new XElement(rm + "Referenz_ID", record.DatensatzId),
                        new XElement(rm + "Angaben_Arbeitnehmer",
                            new XElement(rm + "eAU_Grundangabe_Name",
                                new XElement(bc + "Vorname", record.Vorname),
                                new XElement(bc + "Familienname", record.Familienname)),
                            string.IsNullOrEmpty(record.Vsnr) ? null : new XElement(rm + "VSNR", record.Vsnr),
                            proof))));
        }

        private XDocument Envelope(XNamespace sv, bool v1, string procedure, string sender, string receiver, XElement body)
        {
            string version = v1 ? "1.0.0" : "2.0.0";
            return new XDocument(new XDeclaration("1.0", "ISO-8859-1", null),
                new XElement(sv + "SVTOAG", new XAttribute("Versionsnummer", version),
                    new XElement(sv + "SendungsHeaderSVTOAG", new XAttribute("Versionsnummer", version),
                        new XElement(sv + "Vorlaufsatz",
                            new XElement(sv + "Verfahrensmerkmal", procedure),
                            new XElement(sv + "Absendernummer", sender),
                            new XElement(sv + "Empfaengernummer", receiver),
                            new XElement(sv + "Datum_Erstellung", Now()),
                            new XElement(sv + "Dateifolgenummer", NextSequence(sender)))),
                    new XElement(sv + "Sendungs_Body", body)));
        }

        /// <summary>The reply with its marker in the receive folder and its receipt in the eXTra folder.</summary>
        private void Deliver(string name, XDocument reply)
        {
            Directory.CreateDirectory(inbox);
            string file = Path.Combine(inbox, name);
            Program.Save(reply, file);
            Program.Save(new XDocument(new XElement("TID", new XAttribute("Datei", name), new XAttribute("Eingang", Now()))), file + ".tid.xml");
            Program.Save(new XDocument(new XElement("Quittung", new XAttribute("Datei", name), new XAttribute("Empfangen", Now()))),
                Path.Combine(folders.Extra, name.ToUpperInvariant() + ".qit.xml"));
            Console.WriteLine("Empfangen: " + name);
        }

        /// <summary>The sender's next file sequence number, kept in System\Folgenummern.ini.</summary>
        private string NextSequence(string sender)
        {
            string file = Path.Combine(folders.System, "Folgenummern.ini");
            Ini numbers = Ini.Read(file);
            int.TryParse(numbers.Get("FOLGENUMMER", sender), out int number);
            number = number >= 999999 ? 1 : number + 1;
            numbers.Set("FOLGENUMMER", sender, number.ToString());
            numbers.Write(file);
            return number.ToString("D6");
        }

        private static XElement Child(XElement element, params string[] path)
        {
            foreach (string name in path)
                element = element?.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return element;
        }

        private static string Text(XElement element, params string[] path)
        {
            return Child(element, path)?.Value;
        }

        private static DateTime Date(string value)
        {
            return string.IsNullOrEmpty(value) ? DateTime.Today : DateTime.ParseExact(value.Substring(0, 10), "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static string Day(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>An INI file: [SECTION] and KEY=VALUE lines, keys without regard to case.</summary>
    internal class Ini
    {
        private readonly List<KeyValuePair<string, Dictionary<string, string>>> sections = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public static Ini Read(string file)
        {
            var ini = new Ini();
            if (!File.Exists(file))
                return ini;
            Dictionary<string, string> section = null;
            foreach (string raw in File.ReadAllLines(file, Encoding.GetEncoding(1252)))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = ini.Section(line.Substring(1, line.Length - 2));
                else if (section != null && line.IndexOf('=') > 0 && !line.StartsWith(";"))
                    section[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return ini;
        }

        private Dictionary<string, string> Section(string name)
        {
            foreach (var s in sections)
            {
                if (string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase))
                    return s.Value;
            }
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            sections.Add(new KeyValuePair<string, Dictionary<string, string>>(name, values));
            return values;
        }

        public string Get(string section, string key)
        {
            return Section(section).TryGetValue(key, out string value) ? value : null;
        }

        public void Set(string section, string key, string value)
        {
            Section(section)[key] = value;
        }

        public void Write(string file)
        {
            var lines = new List<string>();
            foreach (var s in sections.Where(s => s.Value.Count > 0))
            {
                lines.Add("[" + s.Key + "]");
                lines.AddRange(s.Value.Select(v => v.Key + "=" + v.Value));
            }
            File.WriteAllLines(file, lines, Encoding.GetEncoding(1252));
        }
    }
}
