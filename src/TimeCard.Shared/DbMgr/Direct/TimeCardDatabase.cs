/*
 * Wraps a single SqlConnection to a SQL Server database. The connection string comes from one of
 * three sources: an Entity Framework Database, a connection string, or host, instance and
 * credentials. A second builder targets the same server's master catalog. Connect opens the
 * connection once and remembers whether master was chosen, and ReConnectIfClosed uses that choice
 * to reopen a closed or broken connection before non-query commands and LoadDatabaseInfo. The
 * ExecuteSQL helpers and both Load methods lock on the instance, so threads take turns on the
 * shared connection. The Load methods fill DatabaseInfo, and Dispose releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Data.Entity;
using NLog;
using System.Data.Common;
using Brabenia.TimeCard.DbMgr.utils;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Core;

namespace Brabenia.TimeCard.DbMgr.Direct
{
    /// <summary>
    /// Handler signature for RaiseActionEvent; the payload is one message string.
    /// </summary>
    public delegate void ActionEventHandler(object sender, ActionEventArgs a);

    public class TimeCardDatabase : IDisposable
    {
        /// <summary>
        /// Builder for the application database; every non-master Connect and every reconnect after
        /// one uses its string.
        /// </summary>
        private readonly SqlConnectionStringBuilder _conn;


        /// <summary>
        /// Same server and credentials as _conn but with InitialCatalog set to master, used when
        /// Connect gets useMaster true, as needed for server-level statements such as the CREATE
        /// DATABASE run by DeployDatabase.
        /// </summary>
        private readonly SqlConnectionStringBuilder _connM;

        public readonly Logger log;

        /// <summary>
        /// Set by Connect so ReConnectIfClosed reopens against the same catalog; false until
        /// Connect runs.
        /// </summary>
        private bool _isMaster;
        /// <summary>
        /// Takes the connection string from an Entity Framework Database and raises the connect and
        /// pool lifetime timeouts to 600 seconds on both builders, against 15 in the other
        /// constructors.
        /// </summary>
        public TimeCardDatabase(System.Data.Entity.Database db)
        {
            log = LogManager.GetCurrentClassLogger();
            _conn = new SqlConnectionStringBuilder(db.Connection.ConnectionString);

            // _connM is copied from _conn before any timeout is changed, so both builders get
            // their timeouts set explicitly below.
            _connM = new SqlConnectionStringBuilder(_conn.ToString());
            _connM.InitialCatalog = "master";
            _connM.ConnectTimeout = 600;
            _connM.LoadBalanceTimeout = 600;
            _conn.ConnectTimeout = 600;
            _conn.LoadBalanceTimeout = 600;
        }
        /// <summary>
        /// Builds both builders straight from the given string with 15-second connect and pool
        /// lifetime timeouts; Host and Instance stay null with this constructor.
        /// </summary>
        public TimeCardDatabase(string connectionString)
        {
            log = LogManager.GetCurrentClassLogger();
           _conn = new SqlConnectionStringBuilder(connectionString);
            _conn.ConnectTimeout = 15;
            _conn.LoadBalanceTimeout = 15;

            _connM = new SqlConnectionStringBuilder(connectionString);
            _connM.InitialCatalog = "master";
            _connM.ConnectTimeout = 15;
            _connM.LoadBalanceTimeout = 15;


        }
        /// <summary>
        /// Builds a SQL-authentication string for a named instance; only this constructor sets Host
        /// and Instance, and its logger is named after the runtime type.
        /// </summary>
        public TimeCardDatabase(string host, string instance, string db, string user, string pwd)
        {
            log = LogManager.GetLogger(this.GetType().Name);
            this.Host = host;
            this.Instance = instance;
            _conn = new SqlConnectionStringBuilder();
            // Named-instance form, e.g. host "srv" and instance "SQLEXPRESS" give the DataSource
            // srv\SQLEXPRESS.
            _conn.DataSource = $@"{host}\{instance}";
            _conn.InitialCatalog = db;
            _conn.UserID = user;
            _conn.Password = pwd;
            _conn.ConnectTimeout = 15;
            _conn.LoadBalanceTimeout = 15;

            // Copied after all credentials are set, so the master builder reaches the same server
            // as the same user.
            _connM = new SqlConnectionStringBuilder(_conn.ToString());
            _connM.InitialCatalog = "master";
            _connM.ConnectTimeout = 15;
            _connM.LoadBalanceTimeout = 15;

        }

        /// <summary>
        /// Null until Connect and again after Disconnect; all command helpers run on this one
        /// connection.
        /// </summary>
        public SqlConnection Connection { get; private set; }

        /// <summary>
        /// LoadDatabaseInfo replaces this with a new object each time, dropping any version read
        /// earlier; LoadDatabaseVersion creates it only if it is still null.
        /// </summary>
        public DbInfo DatabaseInfo { get; private set; }


        public string Host { get; private set; }

        public string Instance { get; private set; }


        /// <summary>
        /// Disposes the connection if one exists; Disconnect also closes it, logs and sets the
        /// property back to null.
        /// </summary>
        public void Dispose()
        {
            if (this.Connection != null)
            {
                this.Connection.Dispose();
            }
        }

        /// <summary>
        /// Opens a connection to the application database, or to master when useMaster is true.
        /// </summary>
        public void Connect(bool useMaster = false)
        {
            log.Debug("Datenbankverbindung wird initialisiert");
            // An existing connection is kept as it is, even if useMaster differs from the earlier
            // call, so Disconnect must run first to switch catalogs.
            if (this.Connection != null)
            {
                return;
            }
            // Remembered before Open, so a retry in ReConnectIfClosed targets the same catalog
            // even if Open throws here.
            this._isMaster = useMaster;
            this.Connection = new SqlConnection(useMaster ? _connM.ToString() : _conn.ToString());
            if (this.Connection == null)
            {
                log.Error("Datenbankverbindung kann nicht erstellt werden.");
                return;
            }
            // Open can throw SqlException; it is not caught here, but ReConnectIfClosed catches
            // it.
            this.Connection.Open();

            return;
        }
        /// <summary>
        /// Closes and disposes the connection and clears the property, so a later Connect builds a
        /// fresh one; does nothing when not connected.
        /// </summary>
        public void Disconnect()
        {
            log.Debug("Datenbankverbindung wird geschlossen...");
            if (Connection == null)
            {
                return;
            }
            // Captured before Close so the log line can still name the database.
            string databaseName = Connection.Database;
            Connection.Close();
            Connection.Dispose();
            Connection = null;
            log.Debug("Verbindung zur Datenbank {0} wurde getrennt.", databaseName);
        }
        /// <summary>
        /// Reopens only when the connection is missing, Closed or Broken; Open, Connecting and
        /// executing states are left alone.
        /// </summary>
        public void ReConnectIfClosed()
        {
            try
            {
                if (Connection == null || Connection.State == ConnectionState.Closed || Connection.State == ConnectionState.Broken)
                {
                    log.Debug("Verbindung zur Datenbank wurde geschlossen. Neuinitialisierung...");
                    // Cleared first because Connect returns at once while Connection is non-null,
                    // which would leave the dead connection in place.
                    Connection = null;
                    this.Connect(this._isMaster);
                }
            }
            catch (SqlException se)
            {
                // A failed first attempt gets one retry; a second SqlException is only logged, and
                // the caller's command then runs on whatever connection is left. Exceptions other
                // than SqlException are not caught.
                log.Error("Neuinitialisierung fehlgeschlagen, 2. Versuch.", se);
                try
                {
                    if (Connection == null || Connection.State == ConnectionState.Closed || Connection.State == ConnectionState.Broken)
                    {
                        Connection = null;
                        this.Connect(this._isMaster);
                    }
                }
                catch (SqlException se2)
                {
                    log.Error("Neuinitialisierung fehlgeschlagen.", se2);
                }
            }
        }

        /// <summary>
        /// Returns true when the server's edition property contains "Express"; throws
        /// NullReferenceException if the query returns no row.
        /// </summary>
        public bool isExpress()
        {
            //SELECT SERVERPROPERTY ('edition');
            // rslt Microsoft SQL Server 2012 - 11.0.5058.0 (X64)   Aug 16 2014 21:44:04   Copyright(c) Microsoft Corporation Express Edition with Advanced Services (64-bit) on Windows NT 6.3 <X64> (Build 9600: ) (Hypervisor)
            var result = ExecuteSQL("SELECT SERVERPROPERTY ('edition') as 'Edition';", "Edition");
            if (result == null)
            {
                throw new NullReferenceException("DBInstance Edition null");
            }

            if (result.Contains("Express"))
            {
                return true;
            }
            return false;
        }

        public string GetSQLVersion()
        {
            var result = ExecuteSQL("SELECT @@version as 'Version'", "Version");
            if (result == null)
            {
                throw new NullReferenceException("DBInstance Edition null");
            }
            // Removes the product-name prefix and keeps the next four characters, so for the
            // banner quoted above isExpress the result is "2012".
            string version = string.Concat(result.Replace("Microsoft SQL Server ", "").Take(4));
            return version;
        }
        /// <summary>
        /// Runs a statement that returns no result, under the instance lock and with a 600-second
        /// timeout, reconnecting first if needed; a null or empty command does nothing. secret
        /// keeps the statement text out of the debug log, as ChangePwd needs for passwords.
        /// </summary>
        public void ExecuteSQL(string executeCommand, bool secret = false, SqlTransaction transaction = null)
        {
            if (string.IsNullOrEmpty(executeCommand))
            {
                return;
            }
            if (!secret)
            {
                log.Debug($"run sql command:>{executeCommand}");
            }
            lock (this)
            {
                // Done inside the lock so no other thread can replace Connection between the
                // reconnect and the command.
                this.ReConnectIfClosed();

                // A supplied transaction must belong to this Connection; ADO.NET rejects a command
                // whose transaction comes from another connection.
                if (transaction != null)
                {
                    using (SqlCommand cmd = new SqlCommand(executeCommand, this.Connection))
                    {
                        cmd.CommandTimeout = 600;
                        cmd.Transaction = transaction;
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (SqlCommand cmd = new SqlCommand(executeCommand, this.Connection))
                    {
                        cmd.CommandTimeout = 600;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }




        /// <summary>
        /// Führt den im Parameter angegebenen Befehl als SQL-Abfrage aus. Gibt dabei alle Datensätze der angegebenen Spalte als Liste zurück.
        /// </summary>
        /// <param name="executeCommand"></param>
        /// <param name="returnStrColumn"></param>
        /// <returns></returns>
        public List<string> ExecuteSQLWithResultset(string executeCommand, string returnStrColumn, bool secret = false)
        {
            // Returns null for a null or empty command and an empty list when no rows come back.
            // It neither reconnects nor sets a timeout, so Connection must already be open and the
            // default command timeout applies.
            if (string.IsNullOrEmpty(executeCommand))
            {
                return null;
            }
            if (!secret)
            {
                log.Debug($"run sql command:>{executeCommand}");
            }
            var result = new List<string>();

            lock (this)
            {
                using (SqlCommand cmd = new SqlCommand(executeCommand, this.Connection))
                {
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                // SQL NULL arrives as DBNull, whose ToString is empty, so NULL
                                // values appear as empty strings in the list; a column name
                                // missing from the result throws IndexOutOfRangeException.
                                if (reader[returnStrColumn] != null)
                                {
                                    result.Add(reader[returnStrColumn].ToString());
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the named column of the first row as a string, or null when the command is empty
        /// or yields no rows; further rows are ignored, and Connection must already be open.
        /// </summary>
        public string ExecuteSQL(string executeCommand, string returnStrColumn, bool secret = false)
        {
            if (string.IsNullOrEmpty(executeCommand))
            {
                return null;
            }
            if (!secret)
            {
                log.Debug($"run sql command:>{executeCommand}");
            }

            lock (this)
            {
                using (SqlCommand cmd = new SqlCommand(executeCommand, this.Connection))
                {
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        // A NULL value in that row comes back as an empty string rather than null.
                        if (reader.HasRows && reader.Read())
                        {
                            return reader[returnStrColumn].ToString();
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the first row, inside the transaction if one is given, and returns its second
        /// column (ordinal 1), or null for an empty command or no rows; the command text is never
        /// logged.
        /// </summary>
        public string ExecuteSQL(string executeCommand, SqlTransaction transaction)
        {
            if (string.IsNullOrEmpty(executeCommand))
            {
                return null;
            }
            lock (this)
            {
                using (SqlCommand cmd = new SqlCommand(executeCommand, this.Connection))
                {
                    if (transaction != null)
                    {
                        cmd.Transaction = transaction;
                    }
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows && reader.Read())
                        {
                            return reader[1].ToString();
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
        }
        //##################################################################################################
        public void DeployDatabase(string sqlfile)
        {

            // Expects an open connection to master, as after Connect(true). The routine closes
            // that connection when it finishes, and the next non-query ExecuteSQL reopens it
            // through ReConnectIfClosed.
            Brabenia.TimeCard.DbMgr.utils.DatabaseUtils.DeployTcDatabase(this.Connection, sqlfile);
        }

        public event ActionEventHandler RaiseActionEvent;

        /// <summary>
        /// Raises RaiseActionEvent with this instance as sender, and does nothing while there are
        /// no subscribers.
        /// </summary>
        protected virtual void OnRaiseActionEvent(ActionEventArgs e)
        {
            if (RaiseActionEvent != null)
            {
                RaiseActionEvent(this, e);
            }
        }
        //##################################################################################################

        public void ChangePwd(string login, string newPwd, string oldPwd = null, bool isAppRole = false)
        {
            // ALTER LOGIN BRABENIA_Agent WITH PASSWORD ='xxxxxxxxxxxx'
            // ALTER LOGIN BRABENIA WITH PASSWORD ='xxxxxxxxxxxx'
            // ALTER LOGIN BRABENIAApp WITH PASSWORD ='xxxxxxxxxxxx'
            string quotedLogin = "[" + (login ?? string.Empty).Replace("]", "]]") + "]";
            // The login is bracket-quoted with ] doubled and the password has ' doubled, e.g.
            // login a]b becomes [a]]b] and O'Neil becomes O''Neil, so each stays a single
            // identifier and a single literal.
            string escapedPwd = (newPwd ?? string.Empty).Replace("'", "''");
            // isAppRole selects ALTER APPLICATION ROLE; otherwise a server login's password is
            // changed.
            string str = isAppRole ?
                string.Format("ALTER APPLICATION ROLE {0} WITH PASSWORD = '{1}'", quotedLogin, escapedPwd)
                :
                string.Format("ALTER LOGIN {0} WITH PASSWORD='{1}'", quotedLogin, escapedPwd);
            // secret is true so the statement holding the password is not written to the debug
            // log.
            this.ExecuteSQL(str, true);
            Core.ApplicationProperties _props = new Core.ApplicationProperties();
            // Reached only if the server change did not throw. For three fixed names the new
            // password is also stored under the matching secret setting; the comparison is
            // case-sensitive, and any other name is changed on the server only.
            if (login.Equals("BrabeniaApp"))
            {
                _props.Add(Core.SecretSettings.timecard_app_database_password, newPwd);
            }
            if (login.Equals("app_role_brabenia"))
            {
                _props.Add(Core.SecretSettings.timecard_frontend_database_password, newPwd);
            }
            if (login.Equals("BrabeniaAgent"))
            {
                _props.Add(Core.SecretSettings.timecard_agent_database_password, newPwd);
            }
        }

        /// <summary>
        /// Does nothing without a connection. Otherwise it switches the session to the connected
        /// database, sets ymd date parsing, and rebuilds DatabaseInfo with the name, creation date,
        /// file count and size read from sys.databases and sys.master_files.
        /// </summary>
        public void LoadDatabaseInfo()
        {
            if (this.Connection == null) return;
            ExecuteSQL("use [" + this.Connection.Database.Replace("]", "]]") + "]");
            ExecuteSQL("set dateformat ymd");


            log.Debug($"Mit der Datenbank {this.Connection.Database} verbunden.");

            this.DatabaseInfo = new DbInfo();
            this.DatabaseInfo.Name = this.Connection.Database;

            lock (this)
            {
                this.ReConnectIfClosed();
                // size in sys.master_files counts 8 KB pages, so (size*8)/1024 is megabytes: 65536
                // pages give 512 MB. Styles 103 and 108 format the creation date as dd/mm/yyyy and
                // the time as hh:mi:ss.
                using (SqlCommand cmd = new SqlCommand("SELECT database_id, CONVERT(VARCHAR(25), DB.name) AS dbName, (SELECT COUNT(1) FROM sys.master_files WHERE DB_NAME(database_id) = DB.name AND type_desc = 'rows') AS DataFiles, (SELECT SUM((size*8)/1024) FROM sys.master_files WHERE DB_NAME(database_id) = DB.name AND type_desc = 'rows') AS DataMB, (SELECT COUNT(1) FROM sys.master_files WHERE DB_NAME(database_id) = DB.name AND type_desc = 'log') AS LogFiles, (SELECT SUM((size*8)/1024) FROM sys.master_files WHERE DB_NAME(database_id) = DB.name AND type_desc = 'log') AS LogMB, CONVERT(VARCHAR(20), create_date, 103) + ' ' + CONVERT(VARCHAR(20), create_date, 108) AS [Creation date] FROM sys.databases DB where DB.name=@dbName", Connection))
                {
                    cmd.Parameters.AddWithValue("@dbName", this.Connection.Database);
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        // Reads the first row of the current result set, then moves on with
                        // NextResult; the loop runs while the current result reports rows.
                        while (reader.HasRows)
                        {
                            if (reader.Read())
                            {
                                this.DatabaseInfo.CreationDateTime = reader["Creation date"].ToString();

                                // Data and log file counts are added, e.g. 1 data file and 1 log
                                // file give Files = 2.
                                this.DatabaseInfo.Files = (int)(Convert.ToDecimal(reader["DataFiles"].ToString()) + Convert.ToDecimal(reader["LogFiles"].ToString()));

                                string sizeVal = reader["DataMB"].ToString();
                                // SUM yields NULL when a database has no files of that type, which
                                // reads as an empty string and is taken as 0; e.g. 512 MB of data
                                // plus 128 MB of log gives Size = 640.
                                decimal size = decimal.Parse(string.IsNullOrEmpty(sizeVal) ? "0" : sizeVal);
                                sizeVal = reader["LogMB"].ToString();
                                size += decimal.Parse(string.IsNullOrEmpty(sizeVal) ? "0" : sizeVal);
                                this.DatabaseInfo.Size = Convert.ToInt32(size);

                            }
                            reader.NextResult();
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Läd die DB-Version im Format MM00.00.00.00 (MMJJXXXX) und speichert diese in z.b. 16.12.00.00
        /// </summary>
        /// <returns></returns>
        public string LoadDatabaseVersion(SqlTransaction transaction = null)
        {
            // Returns the raw version string from the settings table and stores it, parsed as a
            // Version, in DatabaseInfo; returns null when there is no connection or no setting
            // row.
            if (this.Connection == null) return null;
            //TIMECARD.DBO 16.05.00.09

            log.Debug("Version der Datenbank wird ausgelesen...");
            Version dbVersion;
            // The leading use switches this connection's session to the Timecard database, and
            // that context stays in effect for later commands on the connection.
            string sql = @"use Timecard; Select * From brabenia.tblSETTINGS WHERE [Key] like 'timecard.database.version';";
            string rkCount = null;
            lock (this)
            {
                using (SqlCommand cmd = new SqlCommand(sql, this.Connection))
                {
                    if (transaction != null)
                    {
                        cmd.Transaction = transaction;
                    }
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows && reader.Read())
                        {
                            rkCount = reader["StringValue"].ToString();
                            if (rkCount.StartsWith("7"))
                            {
                                // == 7.0.0.0 DB-Version bis Version 10.00.00.00
                                rkCount = "10.00.00.00";
                            }

                            dbVersion = new Version(Convert.ToInt32(rkCount.Substring(0, 2)),
                                Convert.ToInt32(rkCount.Substring(3, 2)),
                                Convert.ToInt32(rkCount.Substring(6, 2)),
                                Convert.ToInt32(rkCount.Substring(9, 2)));



                            if (DatabaseInfo == null)
                                DatabaseInfo = new DbInfo();
                            DatabaseInfo.DatabaseVersion = dbVersion;

                        }
                        else
                        {
                            // With no setting row the method returns null and leaves DatabaseInfo
                            // unchanged.
                            return null;
                        }
                    }
                }
            }
            log.Info("Datenbankversion {0}", DatabaseInfo.DatabaseVersion != null ? DatabaseInfo.DatabaseVersion.ToString() : "-");
            return rkCount;
        }
    }
}
