/*
 * Processes reply files from the receive folder. For each "*.tid.xml" marker it loads the reply
 * file of the same name without that suffix and hands it to the V1 or V2 reader, chosen by the
 * root's Versionsnummer attribute. It then saves, archives the reply, moves the matching
 * acknowledgement file to the send folder and deletes the marker, and a failure on one file is
 * logged before the loop goes on. CheckErrors separately turns error log entries of recent
 * requests into state 7 responses unless a matching state 1 or 7 response already exists, and both
 * methods save the caller's context themselves.
 */
using eAU_Entity.EntityFramework;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace eAU_Manager.core
{
    public class EAUResponseReader
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();

        public static void ReadResponse(eAU_TIMECARDEntities db)
        {
            string eAUResponse = Dakota.ReceivePath;
            string responseBackupPath = EAUHelper.ProgramData+@"\Northwind Devices\timeCard 10\eAU_Response";
            log.Debug("Pfad mit Antworten " + eAUResponse);
            if (Directory.Exists(eAUResponse))
            {
                // Subfolders are searched too; each match is a marker whose reply file sits beside
                // it in the same folder.
                string[] TIDFiles = System.IO.Directory.GetFiles(eAUResponse, "*.tid.xml", SearchOption.AllDirectories);
                log.Debug("Antwortdateien gefunden " + TIDFiles.Count().ToString());
                foreach (string tidfile in TIDFiles)
                {
                    try
                    {
                        // The whole path is lowercased before the suffix is stripped, so any
                        // casing of the suffix matches: "...\Abc.TID.xml" becomes "...\abc".
                        string TIDfile = tidfile.ToLower().Replace(".tid.xml", string.Empty);
                        log.Debug("Antwortdatei 1 " + tidfile);
                        log.Debug("Antwortdatei 2 " + TIDfile);
                        // A marker without its reply is skipped and left in place, so it is picked
                        // up again on the next run.
                        if (!File.Exists(TIDfile))
                        {
                            log.Debug("Response Datei existiert nicht " + TIDfile);
                            continue;
                        }
                        XDocument xdoc = XDocument.Load(TIDfile);
                        string schemaVersion = (string)xdoc.Root.Attribute("Versionsnummer");
                        // Only versions starting with "1." go to the V1 reader; a missing or empty
                        // attribute, or any other value, goes to V2.
                        if (!string.IsNullOrEmpty(schemaVersion) && schemaVersion.StartsWith("1."))
                        {
                            EAUResponseReaderV1.ReadResponse(db, TIDfile);
                        }
                        else
                        {
                            EAUResponseReaderV2.ReadResponse(db, TIDfile);
                        }
                        // Saved before the reply is archived and its marker deleted, so a failed
                        // save leaves both in place for the next run.
                        db.SaveChanges();

                        Directory.CreateDirectory(responseBackupPath);
                        string TIDFileName = Path.GetFileName(TIDfile);
                        string TIDPath = Path.Combine(responseBackupPath, TIDFileName);
                        string dir = Path.GetDirectoryName(tidfile);
                        string dstTIDfile = TIDPath;
                        // If an archived file of that name already exists, the reply is not moved
                        // and stays beside where its marker was.
                        if (!File.Exists(dstTIDfile))
                        {
                            log.Debug("Verschiebe Antwortdatei " + TIDfile +" ==> "+ dstTIDfile);
                            File.Move(TIDfile, dstTIDfile);
                        }

                        // The acknowledgement name comes from the marker: "abc.tid.xml" gives
                        // "abc.tid", upper-cased "ABC.TID", and then "ABC", so "ABC.qit.xml" is
                        // moved from eXtraPath to SendPath.
                        string quittungsDatei = Path.GetFileNameWithoutExtension(tidfile).ToUpperInvariant().Replace(".TID", string.Empty);
                        string srcQIT = Path.Combine(Dakota.eXtraPath, quittungsDatei) + ".qit.xml";
                        string dstQIT = Path.Combine(Dakota.SendPath, quittungsDatei) + ".qit.xml";
                        log.Debug("Verschiebe Quittungsdatei " + srcQIT + " ==> " + dstQIT);
                        // A missing acknowledgement is only logged; the marker is still deleted
                        // below.
                        if (File.Exists(srcQIT))
                        {
                            File.Move(srcQIT, dstQIT);
                            log.Debug("Verschieben OK");
                        }
                        else
                        {
                            log.Debug("Verschieben Fehler. Datei nicht gefunden " + srcQIT);
                        }

                        // Once the marker is deleted, this reply is no longer found by later runs.
                        File.Delete(tidfile);

                        // Only the marker's own folder is removed, and only when no files are left
                        // in it; the receive folder itself stays.
                        if (!Directory.GetFiles(dir).Any() && Path.GetFullPath(dir).TrimEnd('\\', '/') != Path.GetFullPath(eAUResponse).TrimEnd('\\', '/'))
                        {
                            Directory.Delete(dir);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception skips the remaining steps for this file only; if it came
                        // before the marker was deleted, the marker stays and the file is retried
                        // next run.
                        log.Fatal("Fehler beim Auswerten der Antwortdatei " + tidfile + ": " + EAUException.GetExceptionDetails(ex));
                    }
                }
                try
                {
                    // Each file's changes were saved before it was archived; this saves what is
                    // left.
                    db.SaveChanges();
                }
                catch (Exception ex)
                {
                    log.Fatal("Datenbankfehler: " + EAUException.GetExceptionDetails(ex));
                }
            }
            else
            {
                log.Debug("Verzeichnis mit Antworten existiert nicht: " + eAUResponse);
            }
        }

        public static void CheckErrors(eAU_TIMECARDEntities db)
        {
            // Only requests created after midnight at the start of yesterday are checked.
            DateTime limit = DateTime.Today.AddDays(-1);
            foreach (ltblSICKLEAVE_REQUEST sickLeaveRequest in db.ltblSICKLEAVE_REQUEST.Where(t => t.Created > limit))
            {
                foreach (tblERRORLOG errorLog in sickLeaveRequest.tblERRORLOGs)
                {
                    bool found = false;
                    // Responses are queried again for each error entry and then filtered to the
                    // same sick leave and states 1 or 7.
                    foreach (ltblSICKLEAVE_RESPONSE sickLeaveResponse in db.ltblSICKLEAVE_RESPONSE.Where(t => t.refSickLeave == sickLeaveRequest.refSickleave && (t.eState == 1 || t.eState == 7)))
                    {
                        // An error counts as answered when a response with state 1 (written with
                        // the error) or 7 (written by an earlier check) was created within 30
                        // seconds of the error, in either direction.
                        if (Math.Abs((sickLeaveResponse.Created - errorLog.ErrorDate).TotalSeconds) < 30)
                        {
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        // Created is set to the error's own date, so a later check finds this
                        // response at a difference of 0 seconds and does not add it again.
                        ltblSICKLEAVE_RESPONSE sickLeaveResponse = new ltblSICKLEAVE_RESPONSE
                        {
                            Created = errorLog.ErrorDate,
                            refSickLeave = sickLeaveRequest.refSickleave,
                            eState = 7,
                            From = null,
                            To = null,
                            FollowUp = null,
                            Description = errorLog.Description,
                            DiagnoseDate = null,
                            DArzt = null,
                            Unfall = null,
                            KHFrom = null,
                            KHTo = null
                        };
                        db.ltblSICKLEAVE_RESPONSE.Add(sickLeaveResponse);
                    }
                }
            }
            try
            {
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                // A failed save is logged at debug level only and is not passed on to the caller.
                log.Debug("DB Fehler in CheckErrors " + EAUException.GetExceptionDetails(ex));
            }
        }
    }
}
