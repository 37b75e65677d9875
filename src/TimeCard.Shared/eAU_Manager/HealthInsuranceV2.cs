using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using eAU_Entity.EntityFramework;
using eAU_Manager.Beitragssatzdatei;
using eAU_Manager.core;
using NLog;

namespace eAU_Manager
{
    /// <summary>
    /// The list of health insurers (tblHEALTH_INSURANCE) from the Beitragssatzdatei of the GKV, the
    /// file of all health insurers with their names, validity, successor and data acceptance
    /// office, which dakota.ag keeps current in its master data folder (Dakota.StammdatenPath).
    /// </summary>
    public static class HealthInsuranceV2
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        /// <summary>The tblCONFIGURATION key that holds the date of the file last taken (DateValue) and when (TimestampValue).</summary>
        public const string ConfigurationKey = "HealthInsuranceUpdate";

        /// <summary>
        /// Takes the newest Beitragssatzdatei of the master data folder into tblHEALTH_INSURANCE
        /// when it is newer than the one last taken: every insurer (ADR entry, by its Betriebsnummer)
        /// is added or updated with its names, validity, successor and the data acceptance office
        /// valid today. Returns null when all went well (also when there was nothing newer), else
        /// the error.
        /// </summary>
        public static string Update(eAU_TIMECARDEntities db)
        {
            try
            {
                string folder = Dakota.StammdatenPath;
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    return "Das Verzeichnis der Stammdaten von dakota wurde nicht gefunden: " + folder;

                Beitragssatzdatei.Beitragssatzdatei newest = null;
                DateTime newestDate = DateTime.MinValue;
                XmlSerializer serializer = new XmlSerializer(typeof(Beitragssatzdatei.Beitragssatzdatei));
                foreach (string file in Directory.GetFiles(folder, "*.xml"))
                {
                    if (!IsBeitragssatzdatei(file))
                        continue;
                    Beitragssatzdatei.Beitragssatzdatei content;
                    using (XmlReader reader = XmlReader.Create(file))
                    {
                        content = (Beitragssatzdatei.Beitragssatzdatei)serializer.Deserialize(reader);
                    }
                    DateTime date = content.HDR?.XML_Datei != null
                        ? content.HDR.XML_Datei.Datum.Date + content.HDR.XML_Datei.Uhrzeit.TimeOfDay
                        : File.GetLastWriteTime(file);
                    if (newest == null || date > newestDate)
                    {
                        newest = content;
                        newestDate = date;
                    }
                }

                if (newest == null)
                    return "Im Verzeichnis " + folder + " gibt es keine Beitragssatzdatei.";

                tblCONFIGURATION configuration = db.tblCONFIGURATIONs.FirstOrDefault(t => t.Key == ConfigurationKey);
                if (configuration != null && configuration.DateValue.HasValue && configuration.DateValue.Value >= newestDate)
                {
                    log.Debug("Die Beitragssatzdatei vom " + newestDate.ToString("dd.MM.yyyy HH:mm") + " ist bereits übernommen.");
                    return null;
                }

                int added = 0, changed = 0;
                foreach (BeitragssatzdateiADR adr in (newest.ADR ?? new BeitragssatzdateiADR[0]).OrderBy(a => a.gueltig_abSpecified ? a.gueltig_ab : DateTime.MinValue))
                {
                    string bn = adr.bn.ToString("D8");
                    tblHEALTH_INSURANCE insurance = db.tblHEALTH_INSURANCE.Local.FirstOrDefault(t => t.BN == bn)
                        ?? db.tblHEALTH_INSURANCE.FirstOrDefault(t => t.BN == bn);
                    if (insurance == null)
                    {
                        insurance = new tblHEALTH_INSURANCE() { BN = bn };
                        db.tblHEALTH_INSURANCE.Add(insurance);
                        added++;
                    }
                    else
                    {
                        changed++;
                    }

                    insurance.Name1 = adr.Name1;
                    insurance.Name2 = adr.Name2;
                    insurance.Name3 = adr.Name3;
                    insurance.Kurzbezeichnung = adr.Kurzbezeichnung;
                    insurance.Gueltig_ab = adr.gueltig_abSpecified ? adr.gueltig_ab : (DateTime?)null;
                    insurance.Gueltig_bis = adr.gueltig_bisSpecified ? adr.gueltig_bis : (DateTime?)null;
                    insurance.NachfolgeBN = adr.nachfolge_bnSpecified ? adr.nachfolge_bn.ToString("D8") : null;

                    // The data acceptance office valid today: the latest DFUE entry that has begun.
                    BeitragssatzdateiADRDFUE dfue = (adr.DFUE ?? new BeitragssatzdateiADRDFUE[0])
                        .Where(d => d.DAVBN != null && d.gueltig_ab <= DateTime.Today)
                        .OrderByDescending(d => d.gueltig_ab).FirstOrDefault();
                    if (dfue != null)
                        insurance.DAVBN = dfue.DAVBN.bn.ToString("D8");
                }

                if (configuration == null)
                {
                    configuration = new tblCONFIGURATION() { Key = ConfigurationKey };
                    db.tblCONFIGURATIONs.Add(configuration);
                }
                configuration.DateValue = newestDate;
                configuration.TimestampValue = DateTime.Now;

                db.SaveChanges();
                log.Info("Beitragssatzdatei vom " + newestDate.ToString("dd.MM.yyyy HH:mm") + " übernommen: " + added + " Krankenkassen neu, " + changed + " aktualisiert.");
                return null;
            }
            catch (Exception ex)
            {
                string error = "Das Verzeichnis der Krankenkassen kann nicht aktualisiert werden: " + EAUException.GetExceptionDetails(ex);
                log.Error(error);
                return error;
            }
        }

        private static bool IsBeitragssatzdatei(string file)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(file))
                {
                    reader.MoveToContent();
                    return reader.LocalName == "Beitragssatzdatei" && reader.NamespaceURI == "http://www.gkv-ag.de/beitragssatz";
                }
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
