/*
 * Applies SQL update scripts embedded in an assembly to a SQL Server database, then sets new
 * passwords on the database accounts. A subclass supplies the assembly, the resource-name prefix
 * and the way a version is read from a resource name. StartUpdate picks the resources whose
 * version lies in the requested range and merges each version's pre-update, main and post-update
 * scripts into three strings in ascending version order. It then runs them through SMO in one
 * transaction, on a connection built from ApplicationProperties or from a given DbContext. After
 * commit or rollback, ChangeUsersPassword sets one fresh random password on several logins and the
 * application role and stores it back in ApplicationProperties.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Newtonsoft.Json;
using NLog;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.DbMgr.Direct;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using TcCore.utils;

namespace Brabenia.TimeCard.Core {
    public abstract class GenerateUpdateSkripts {
        protected ILogger Log = LogManager.GetCurrentClassLogger();
        private readonly string TEMPDATABASEUPDATEPATH = "\\TEMP_DB_UP_DATE\\";
        /// <summary>
        /// Prefix that a resource name must start with to be picked as an update script.
        /// </summary>
        public abstract string GetPartialFullname();

        public abstract Assembly GetAssembly();

        /// <summary>
        /// Gets the version text from a resource name. The selection passes the result to
        /// Versioning.GetVersionAsInt, and if either call throws, that resource is skipped.
        /// </summary>
        public abstract string GetVersionFromFile(string file);

        /// <summary>
        /// The three stages run in this order: pick the resources in the version range, merge their
        /// contents per version, then execute them. A null fromVersion uses the default lower
        /// bound. When ctx and remotePassword are given, they replace the configured server,
        /// database and password.
        /// </summary>
        public virtual void StartUpdate(string fromVersion, string toVersion, DbContext ctx = null, string remotePassword = null) {
            var files = GetAllFilesFromFolderWithVersion(fromVersion, toVersion, GetPartialFullname());
            var update = UpdateFiles(files);
            ExecuteScripts(update, ctx, remotePassword);
        }

        /// <summary>
        /// GetAllFilesFromFolder
        /// Get all embedded sql Files from Assembly.
        /// </summary>
        /// <returns></returns>
        private List<string> GetAllFilesFromFolder() {
            List<string> ret = new List<string>();
            var res = GetAssembly().GetManifestResourceNames();
            foreach (var file in res) {
                ret.Add(file);
            }
            return ret;
        }

        /// <summary>
        /// Keeps resources whose name contains "Update_", starts with the prefix and has a
        /// converted version v with from &lt; v &lt;= to. At or above the migration threshold the
        /// lower bound becomes inclusive. Example with converted values from=100 and to=300, and
        /// resources at 100, 200, 300 and 400: 200 and 300 are kept, and in the inclusive case 100
        /// is kept as well.
        /// </summary>
        private List<string> GetAllFilesFromFolderWithVersion(string fromversion, string toversion, string partialfullqualifiedname) {
            var files = GetAllFilesFromFolder();
            // A null start version falls back to this fixed default, so every matching script
            // above it, up to toversion, is chosen.
            if (fromversion == null) {
                fromversion = "7.00.00.00";
            }
            long fromver = Versioning.GetVersionAsInt(fromversion);
            long tover = Versioning.GetVersionAsInt(toversion);
            // When the start version is at or above this threshold, a script with exactly the
            // start version is run again. Below the threshold only strictly newer scripts are
            // taken.
            bool isMigration = (fromver >= Versioning.GetVersionAsInt("25030400")); // first version for migration!
            List<string> retfiles = new List<string>();
            foreach (var file in files) {
                if (file.Contains("Update_")) {
                    // If a resource's version cannot be read or converted, the error is logged and
                    // the loop goes on with the next name.
                    try {
                        var filever = Versioning.GetVersionAsInt(GetVersionFromFile(file));
                        if (file.StartsWith(partialfullqualifiedname)) {
                            if (((isMigration == true) && (fromver <= filever)) || fromver < filever) {
                                if (tover >= filever) {
                                    retfiles.Add(file);
                                }
                            }
                        }
                    } catch (Exception ex) {
                        Log.Fatal("Error");
                    }
                }
            }
            return retfiles;
        }

        /// <summary>
        /// Connects to master with integrated security under the current process identity. It then
        /// sets the configured login's password to the stored password and clears any lockout.
        /// Every failure is only logged as a warning and never reaches the caller.
        /// </summary>
        public void RenewSAPassword() {
            try {
                string ourID = WindowsIdentity.GetCurrent().Name;
                ApplicationProperties p = new ApplicationProperties();
                string h_Instance = p.Get(Settings.Hostname) + @"\" + p.Get(Settings.Instance);
                string password = p.Get(SecretSettings.Password);
                using (SqlConnection connection = new SqlConnection("Data Source=" + h_Instance + ";Initial Catalog=master;Integrated Security=true;" + "User Id=" + ourID)) {
                    connection.Open();
                    RenewSAPassword(connection, password, p.Get(Settings.Username));
                    connection.Close();
                }
            } catch (Exception ex) {
                Log.Warn(JsonConvert.SerializeObject(ex));
            }
        }

        private void RenewSAPassword(SqlConnection connection, string pw, string username) {
            try {
                SqlCommand cmd;
                // The password is sent as an escaped literal and the login as a bracketed
                // identifier, built by the two helpers below.
                cmd = new SqlCommand(string.Format("ALTER LOGIN {1} WITH PASSWORD = '{0}' UNLOCK;", QuoteLiteral(pw), QuoteName(username)), connection);
                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Bracket-quotes a T-SQL identifier and doubles any ] inside it, so a]b gives [a]]b]. A
        /// null name gives [].
        /// </summary>
        private static string QuoteName(string name) {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Escapes text for a single-quoted T-SQL literal by doubling each quote, so O'x gives
        /// O''x. A null value gives an empty string, and the caller adds the surrounding quotes.
        /// </summary>
        private static string QuoteLiteral(string value) {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Change Users Password! Important when sa needs to execute sql.
        /// </summary>
        public void ChangeUsersPassword() {
            // One random password is made here and set on every account and the application role
            // below, so they all share it afterwards.
            string savepassword = RandomDomainsavePasswordGenerator.GetSavePassword(32);
            ApplicationProperties p = new ApplicationProperties();
            string h_Instance = p.Get(Settings.Hostname) + @"\" + p.Get(Settings.Instance);
            string master = "master";
            // The main database is always in the list. The report database is added only if it
            // exists on the server.
            List<string> tosynclist = new List<string>() { p.Get(Settings.Database) };
            TcDbRequestManager req = new TcDbRequestManager(p.Get(Settings.Hostname), p.Get(Settings.Instance), p.Get(Settings.Database), p.Get(Settings.Username), p.Get(SecretSettings.Password));
            try {
                if (req.DbExists(p.Get(Settings.ReportDatabase))) {
                    tosynclist.Add(p.Get(Settings.ReportDatabase));
                }
                string OldPassword = p.Get(SecretSettings.Password);
                // Connects to master with the configured SQL login and its current stored
                // password. Each command's "use" then switches the connection to the listed
                // database before the ALTER runs.
                using (SqlConnection connection = new SqlConnection("Data Source=" + h_Instance +
                                                       ";Initial Catalog=" + master + ";Integrated Security=false;" + "Password=" + OldPassword + ";User Id=" + p.Get(Settings.Username))) {
                    connection.Open();
                    try {
                        foreach (var dboname in tosynclist) {
                            SqlCommand cmd = new SqlCommand(string.Format("use {0};ALTER LOGIN BrabeniaApp WITH PASSWORD = '{1}' UNLOCK;", QuoteName(dboname), QuoteLiteral(savepassword)), connection);
                            cmd.ExecuteNonQuery();
                        }
                        // The new app-user password is stored only after the login was changed in
                        // every listed database. If an ALTER fails first, the stored value stays
                        // as it was.
                        p.Add(SecretSettings.AppUserPassword, savepassword);
                    } catch (Exception ex) {
                        throw ex;
                    }
                    try {
                        foreach (var dboname in tosynclist) {
                            SqlCommand cmd = new SqlCommand(string.Format("use {0};ALTER APPLICATION ROLE app_role_brabenia WITH PASSWORD = '{1}';", QuoteName(dboname), QuoteLiteral(savepassword)), connection);
                            cmd.ExecuteNonQuery();
                            p.Add(SecretSettings.AppRolePassword, savepassword);
                        }
                    } catch (Exception ex) {
                        throw ex;
                    }
                    try {
                        foreach (var dboname in tosynclist) {
                            SqlCommand cmd = new SqlCommand(string.Format("use {0};ALTER LOGIN BrabeniaAgent WITH PASSWORD = '{1}' UNLOCK;", QuoteName(dboname), QuoteLiteral(savepassword)), connection);
                            cmd.ExecuteNonQuery();
                            p.Add(SecretSettings.timecard_agent_database_password, savepassword);
                        }
                    } catch (Exception ex) {
                        throw ex;
                    }
                    try {
                        foreach (var dboname in tosynclist) {
                            SqlCommand cmd = new SqlCommand(string.Format("use {0};ALTER LOGIN {1} WITH PASSWORD = '{2}' UNLOCK;", QuoteName(dboname), "ReportUser", QuoteLiteral(savepassword)), connection);
                            cmd.ExecuteNonQuery();
                            p.Add(SecretSettings.PGTC_Report_UserUserPassword, savepassword);
                        }
                    } catch (Exception ex) {
                        throw ex;
                    }
                }
            } catch (Exception ex) {
                // Any failure is logged as fatal and the method returns without rethrowing, so
                // callers such as ExecuteScripts always continue as if it succeeded.
                Log.Fatal(ex, "Error ChangeUsersPassword Exception:\n" + JsonConvert.SerializeObject(ex));
                return;
            }
        }

        private string ReadManifestFile(string filename) {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(filename))
            using (StreamReader reader = new StreamReader(stream)) {
                return reader.ReadToEnd();
            }
        }

        protected Assembly GetAssembly(string assemblyname) {
            return Assembly.Load(assemblyname);
        }

        private string WrapupScript {
            get {
                Assembly asm = GetAssembly();
                var res = asm.GetManifestResourceNames();
                // Uses the first resource whose name contains "Wrapup"; if there is none, there is
                // no wrap-up script (null). Each read of this property loads the resource again.
                string ret = res.Where(x => x.Contains("Wrapup")).FirstOrDefault();
                if (ret == null) return null;
                using (Stream stream = asm.GetManifestResourceStream(ret))
                using (StreamReader reader = new StreamReader(stream)) {
                    return reader.ReadToEnd();
                }
            }
        }
        /// <summary>
        /// Same lookup as WrapupScript, for the first resource whose name contains "WrapLic". It is
        /// null when there is none and is read again on every access.
        /// </summary>
        private string WrapLic {
            get {
                Assembly asm = GetAssembly();
                var res = asm.GetManifestResourceNames();
                string ret = res.Where(x => x.Contains("WrapLic")).FirstOrDefault();
                if (ret == null) return null;
                using (Stream stream = asm.GetManifestResourceStream(ret))
                using (StreamReader reader = new StreamReader(stream)) {
                    return reader.ReadToEnd();
                }
            }
        }

        /*
         * Use only when OwnLic is valid or commited into database.
         */
        public void ExecuteWrapUp(DbContext remoteCtx = null, string pPassword = null) {
            // Runs only the wrap-up script, on the configured server and database, or on the data
            // source and database of remoteCtx when one is given. The login name always comes from
            // ApplicationProperties, and pPassword replaces the stored password when it is not
            // null.
            Exception lastError = null;
            try {
                ApplicationProperties p = new ApplicationProperties();
                string h_Instance = p.Get(Settings.Hostname) + @"\" + p.Get(Settings.Instance);
                string database = p.Get(Settings.Database);
                if (remoteCtx != null) {
                    h_Instance = remoteCtx.Database.Connection.DataSource;
                    database = remoteCtx.Database.Connection.Database;
                }
                string password = pPassword != null ? pPassword : p.Get(SecretSettings.Password);

                using (SqlConnection connection = new SqlConnection("Data Source=" + h_Instance +
                    ";Initial Catalog=" + database + ";Integrated Security=false;" + "Password=" + password + ";User Id=" + p.Get(Settings.Username))) {
                    connection.Open();
                    Server server = new Server(new ServerConnection(connection));
                    try {
                        // A blank script is skipped, so when there is no wrap-up resource nothing
                        // runs and nothing is thrown.
                        if (!string.IsNullOrWhiteSpace(WrapupScript)) {
                            server.ConnectionContext.ExecuteNonQuery(WrapupScript);
                        }
                    } catch (Exception ex) {
                        //Fehler beim Script, alles zurückrollen!
                        server.ConnectionContext.RollBackTransaction();
                        // The last row of the server error log is appended as JSON to the original
                        // exception text in the exception that is later thrown.
                        DataTable dt = server.ReadErrorLog();
                        string json = JsonConvert.SerializeObject(dt.Rows[dt.Rows.Count - 1]);
                        lastError = new Exception(ex.ToString() + "\n\n" + json);
                    }
                    connection.Close();
                }
            } catch (Exception ex) {
                // A script error recorded above takes precedence. Otherwise a connection or
                // settings error caught here is rethrown after the block.
                if (lastError == null) {
                    lastError = ex;
                }
            }
            if (lastError != null) {
                throw lastError;
            }
        }

        /*
         * Use only when OwnLic is valid or commited into database.
         */
        public void ExecuteWrapLics(DbContext remoteCtx = null, string pPassword = null) {
            // Same flow as ExecuteWrapUp, but it runs the WrapLic resource.
            Exception lastError = null;
            try {
                ApplicationProperties p = new ApplicationProperties();
                string h_Instance = p.Get(Settings.Hostname) + @"\" + p.Get(Settings.Instance);
                string database = p.Get(Settings.Database);
                if (remoteCtx != null) {
                    h_Instance = remoteCtx.Database.Connection.DataSource;
                    database = remoteCtx.Database.Connection.Database;
                }
                string password = pPassword != null ? pPassword : p.Get(SecretSettings.Password);

                using (SqlConnection connection = new SqlConnection("Data Source=" + h_Instance +
                    ";Initial Catalog=" + database + ";Integrated Security=false;" + "Password=" + password + ";User Id=" + p.Get(Settings.Username))) {
                    connection.Open();
                    Server server = new Server(new ServerConnection(connection));
                    try {
                        if (!string.IsNullOrWhiteSpace(WrapLic)) {
                            server.ConnectionContext.ExecuteNonQuery(WrapLic);
                        }
                    } catch (Exception ex) {
                        //Fehler beim Script, alles zurückrollen!
                        server.ConnectionContext.RollBackTransaction();
                        DataTable dt = server.ReadErrorLog();
                        string json = JsonConvert.SerializeObject(dt.Rows[dt.Rows.Count - 1]);
                        lastError = new Exception(ex.ToString() + "\n\n" + json);
                    }
                    connection.Close();
                }
            } catch (Exception ex) {
                if (lastError == null) {
                    lastError = ex;
                }
            }
            if (lastError != null) {
                throw lastError;
            }
        }

        /// <summary>
        /// Order of work: set the session value, run wrap-up, open a transaction, run each script,
        /// run WrapLic, commit, then renew the passwords. On any failure in that chain the
        /// transaction is rolled back, the passwords are still renewed and the error is rethrown
        /// with error-log details. Wrap-up runs a second time only after success.
        /// </summary>
        protected void ExecuteScripts(List<string> scr, DbContext remoteCtx, string pPassword) {
            Exception lastError = null;
            try {
                ApplicationProperties p = new ApplicationProperties();
                string h_Instance = p.Get(Settings.Hostname) + @"\" + p.Get(Settings.Instance);
                string database = p.Get(Settings.Database);
                if (remoteCtx != null) {
                    h_Instance = remoteCtx.Database.Connection.DataSource;
                    database = remoteCtx.Database.Connection.Database;
                }
                string password = pPassword != null ? pPassword : p.Get(SecretSettings.Password);

                using (SqlConnection connection = new SqlConnection("Data Source=" + h_Instance +
                    ";Initial Catalog=" + database + ";Integrated Security=false;" + "Password=" + password + ";User Id=" + p.Get(Settings.Username))) {
                    connection.Open();
                    Server server = new Server(new ServerConnection(connection));
                    try {
                        //tell server that we user should be admin (sa)
                        using (IDbCommand setSaSessionVar = connection.CreateCommand()) {
                            // Sets the session key tcusername to 'sa' on this connection. Server
                            // code that reads SESSION_CONTEXT during the following statements sees
                            // that value.
                            setSaSessionVar.CommandText = "EXEC sys.sp_set_session_context @key = N'tcusername', @value = 'sa'";
                            if (connection.State != System.Data.ConnectionState.Open) {
                                connection.Open();
                            }
                            setSaSessionVar.ExecuteNonQuery();
                        }
                        try {
                            // This first wrap-up run happens outside the transaction, and its
                            // errors are ignored so that the update still starts.
                            if (!string.IsNullOrWhiteSpace(WrapupScript)) {
                                server.ConnectionContext.ExecuteNonQuery(WrapupScript);
                            }
                        } catch (Exception ex) {
                        }

                        // Everything from here up to CommitTransaction, WrapLic included, is one
                        // transaction. The first failing script stops the loop, and the outer
                        // catch rolls back all earlier scripts.
                        server.ConnectionContext.BeginTransaction();
                        // scr holds three entries per version (pre, main, post) in ascending
                        // version order. Empty slots, such as a version without a preupdate file,
                        // are skipped by the whitespace check.
                        foreach (string script in scr) {
                            try {
                                if (!string.IsNullOrWhiteSpace(script)) {
                                    server.ConnectionContext.ExecuteNonQuery(script);
                                }
                            } catch (Exception ex) {
                                //Fehler beim Script, alles zurückrollen!
                                Log.Fatal("Exception on Update: " + JsonConvert.SerializeObject(ex));
                                Log.Fatal("Exception thrown on script: " + JsonConvert.SerializeObject(script));
                                throw ex;
                            }
                        }
                        // The license script runs inside the same transaction, so a failure here
                        // also undoes every update script.
                        if (!string.IsNullOrWhiteSpace(WrapLic)) {
                            server.ConnectionContext.ExecuteNonQuery(WrapLic);
                        }
                        server.ConnectionContext.CommitTransaction();
                        // Passwords are renewed right after a successful commit.
                        ChangeUsersPassword();
                    } catch (Exception ex) {
                        server.ConnectionContext.RollBackTransaction();
                        try {
                            // Passwords are also renewed after a rollback, so the accounts get a
                            // new shared password either way.
                            ChangeUsersPassword();
                        } catch (Exception ex1) {
                            Log.Error(lastError, "Cant restore passwords.");
                        }
                        //Some strange behavior from smo.
                        DataTable dt = server.ReadErrorLog();
                        string json = JsonConvert.SerializeObject(dt.Rows[dt.Rows.Count - 1]);
                        lastError = new Exception(ex.ToString() + "\n\n" + json); //Stacktrace is wichtig, nicht den Last Error nehmen!
                    }
                    // The second wrap-up run happens only when nothing failed above. Its errors
                    // are ignored as well.
                    if (lastError == null) {
                        try {
                            if (!string.IsNullOrWhiteSpace(WrapupScript)) {
                                server.ConnectionContext.ExecuteNonQuery(WrapupScript);
                            }
                        } catch (Exception ex) {
                        }
                    }
                    connection.Close();
                }
            } catch (Exception ex) {
                // Errors from reading settings or opening the connection are rethrown only if no
                // script error was recorded.
                if (lastError == null) {
                    lastError = ex;
                }
            }
            if (lastError != null) {
                throw lastError;
            }
        }

        /// <summary>
        /// UpdateFiles
        /// Jede Version wird in the Update-HeaderNode zusammengefasst, nach der Versionierung der einzelnen Dateien (update_versions).
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        protected List<string> UpdateFiles(List<string> files) {
            // Groups script contents by converted version into three slots: 0 holds the preupdate
            // script, 1 holds all other scripts joined with newlines, and 2 holds the postupdate
            // script. Example: for version V with files a_preupdate.sql, b_x.sql and c_x.sql, the
            // result is [pre, b+"\n"+c+"\n", ""].
            Assembly assembly = GetAssembly();
            Dictionary<long, List<string>> updatelist = new Dictionary<long, List<string>>();
            // create list of filescripts for each version (file\nfile\nfile)!
            foreach (var file in files) {
                long version = 0L;
                // Only names containing both "_" and ".sql" get a version. Others keep 0 and are
                // skipped, as is any name whose version converts to 0.
                if ((file.Contains("_") == true) && (file.Contains(".sql") == true)) {
                    version = Versioning.GetVersionAsInt(GetVersionFromFile(file));
                    if (updatelist.ContainsKey(version) == false) {
                        if (version != 0L) {
                            updatelist.Add(version, new List<string> { "", "", "" });
                        }
                    }
                }
                if (version != 0L) {
                    try {
                        using (Stream stream = assembly.GetManifestResourceStream(file))
                        using (StreamReader reader = new StreamReader(stream)) {
                            string content = reader.ReadToEnd();
                            // The match ignores case. A second postupdate or preupdate resource
                            // for the same version replaces the first, while main scripts are
                            // appended in the order of files.
                            if (file.ToLower().Contains("postupdate")) {
                                updatelist[version][2] = content;
                            } else if (file.ToLower().Contains("preupdate")) {
                                updatelist[version][0] = content;
                            } else {
                                if (updatelist.Count > 0) {
                                    if (updatelist[version].Count > 0) {
                                        updatelist[version][1] = updatelist[version][1] + content + "\n";
                                    }
                                }
                            }
                        }
                    } catch {
                    }
                }
            }
            List<string> sortedlist = new List<string>();
            // Sorting by key runs the versions from lowest to highest whatever the insertion
            // order, so keys 300 and 100 yield the three slots of 100 followed by those of 300.
            foreach (var item in updatelist.OrderBy(x => x.Key)) {
                sortedlist.AddRange(item.Value);
            }
            return sortedlist;
        }

        private string WriteFile(string name, string content) {
            string filename = RegistryUtils.ReadString(Settings.TEMPPATH.ToString()) + TEMPDATABASEUPDATEPATH + name + ".sql";
            using (StreamWriter sw = new StreamWriter(filename)) {
                sw.Write(content);
            }
            return filename;
        }
    }
}
