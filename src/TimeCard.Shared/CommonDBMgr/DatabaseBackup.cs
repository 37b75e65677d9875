using System;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.EntityFramework;

namespace CommonDBMgr
{
    /// <summary>
    /// The backup of the two databases, TIMECARD and eAU_TIMECARD, as one archive
    /// "TIMECARD_yyyyMMdd_HHmmss.zip" holding "TIMECARD_….bak" and "eAU_TIMECARD_….bak" (the
    /// names the restore looks for and the backup clean-up deletes).
    /// </summary>
    public static class DatabaseBackup
    {
        private static readonly NLog.ILogger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Backs both databases up into the backup folder (the setting KeyDbSave of the TIMECARD
        /// database, "&lt;ProgramData&gt;" standing for the common application data folder; the
        /// BackupPath setting when it has none) and returns the archive's path. The connection
        /// strings may be Entity Framework or SQL Server ones; without an eAU connection only
        /// TIMECARD is saved.
        /// </summary>
        public static string BackupTCandAUDatabases(string tcConnectionString, string eauConnectionString)
        {
            string folder = GetBackupFolder(tcConnectionString);
            Directory.CreateDirectory(folder);

            string stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            string tcBak = Path.Combine(folder, "TIMECARD_" + stamp + ".bak");
            string eauBak = Path.Combine(folder, "eAU_TIMECARD_" + stamp + ".bak");
            string archive = Path.Combine(folder, "TIMECARD_" + stamp + ".zip");

            BackupDatabase(ToSqlConnectionString(tcConnectionString), tcBak);
            bool withEau = !string.IsNullOrWhiteSpace(eauConnectionString);
            if (withEau)
                BackupDatabase(ToSqlConnectionString(eauConnectionString), eauBak);

            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(tcBak, Path.GetFileName(tcBak), CompressionLevel.Optimal);
                if (withEau)
                    zip.CreateEntryFromFile(eauBak, Path.GetFileName(eauBak), CompressionLevel.Optimal);
            }
            File.Delete(tcBak);
            if (withEau)
                File.Delete(eauBak);

            log.Info("Datensicherung erstellt: {0}", archive);
            return archive;
        }

        /// <summary>
        /// Empties a folder: deletes every file and sub-folder in it, the folder itself stays.
        /// </summary>
        public static void DeleteFilesAndFoldersIn(string path)
        {
            var directory = new DirectoryInfo(path);
            foreach (FileInfo file in directory.GetFiles())
            {
                file.Attributes = FileAttributes.Normal;
                file.Delete();
            }
            foreach (DirectoryInfo sub in directory.GetDirectories())
            {
                DeleteFilesAndFoldersIn(sub.FullName);
                sub.Delete(true);
            }
        }

        /// <summary>
        /// "BACKUP DATABASE … WITH FORMAT" of the connection's database into a file of the SQL
        /// Server's machine.
        /// </summary>
        private static void BackupDatabase(string sqlConnectionString, string file)
        {
            var builder = new SqlConnectionStringBuilder(sqlConnectionString);
            using (var connection = new SqlConnection(sqlConnectionString))
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "BACKUP DATABASE @database TO DISK = @file WITH FORMAT";
                command.CommandTimeout = 3600;
                command.Parameters.AddWithValue("@database", builder.InitialCatalog);
                command.Parameters.AddWithValue("@file", file);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static string GetBackupFolder(string tcConnectionString)
        {
            string folder = null;
            try
            {
                string connection = tcConnectionString.IndexOf("metadata", StringComparison.OrdinalIgnoreCase) >= 0
                    ? tcConnectionString
                    : TcCore.DbConnectionString.ConnectionStringFactory.Wrap(TcCore.DbConnectionString.ConnectionStringFactory.TimecardModel, tcConnectionString);
                using (var ctx = new TIMECARDEntities(connection, false))
                {
                    string key = ctx.viewSettingsKeyname.Select(k => k.KeyDbSave).FirstOrDefault();
                    folder = ctx.tblSETTINGS.Where(s => s.Key == key).Select(s => s.StringValue).FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                log.Warn(e, "Der Sicherungspfad der Datenbank kann nicht gelesen werden.");
            }
            if (string.IsNullOrWhiteSpace(folder))
                folder = new ApplicationProperties().Get(Settings.BackupPath);
            return folder.Replace("<ProgramData>", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        }

        private static string ToSqlConnectionString(string connectionString)
        {
            if (connectionString.IndexOf("provider connection string", StringComparison.OrdinalIgnoreCase) >= 0)
                return new EntityConnectionStringBuilder(connectionString).ProviderConnectionString;
            return connectionString;
        }
    }
}
