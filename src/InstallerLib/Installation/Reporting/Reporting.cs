using System.IO;
using System.Linq;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using NLog;

namespace Brabenia.TimeCard.Installation.Reporting
{
    /// <summary>
    /// The report templates that ship with timeCard: the files "Reports\*.repx" of the
    /// installation folder, stored in tblREPORT_XTRA_STORAGE as system reports.
    /// </summary>
    public static class Reporting
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public const string ReportFolder = "Reports";
        public const string ReportPattern = "*.repx";

        /// <summary>
        /// Imports every template file: a system report of the same name (the file name without
        /// extension) gets the file's template, any other name becomes a new system report.
        /// Reports of the users' own are not touched. Returns the number of files imported.
        /// </summary>
        public static int ImportReportsFromInstallPath(string connection, string installPath)
        {
            string folder = Path.Combine(installPath, ReportFolder);
            if (!Directory.Exists(folder))
            {
                Log.Info("Keine Berichte zu importieren: {0} fehlt", folder);
                return 0;
            }

            string[] files = Directory.GetFiles(folder, ReportPattern).OrderBy(f => f).ToArray();
            using (ContextTIMECARD ctx = new ContextTIMECARD(connection, true))
            {
                foreach (string file in files)
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    tblREPORT_XTRA_STORAGE report = ctx.tblREPORT_XTRA_STORAGE.FirstOrDefault(r => r.SystemReport && r.Name == name);
                    if (report == null)
                    {
                        report = new tblREPORT_XTRA_STORAGE { Name = name, SystemReport = true };
                        ctx.tblREPORT_XTRA_STORAGE.Add(report);
                    }
                    report.ReportTemplate = File.ReadAllText(file);
                    report.Encrypted = false;
                    Log.Info("Bericht {0} importiert", name);
                }
                ctx.SaveChangesWithoutNotify();
            }
            return files.Length;
        }
    }
}
