/*
 * An Entity Framework context that logs users in through a stored procedure, using either a
 * password or a time-based token. It reads database roles and a few server facts with raw SQL, and
 * after each save it sends a list of changed entity type names to a SignalR hub. The save
 * overrides capture the changed entries before calling the base save, then hand the list to a
 * background send. The hub connection and proxy are static and shared by every context. They are
 * created lazily inside a semaphore-guarded block on the first send.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNet.SignalR.Client;

using Newtonsoft.Json;

using NLog;

using Brabenia.TimeCard.Core.Totp;
using Brabenia.TimeCard.DbMgr;

using TcCore.utils;



namespace Brabenia.TimeCard.DbMgr
{
    public class ContextTIMECARD : Brabenia.TimeCard.EntityFramework.TIMECARDEntities, IDisposable
    {
        protected static Logger Log = LogManager.GetLogger("ContextTIMECARD");

        /// <summary>
        /// One caller at a time may create or start the shared hub connection; the hub call itself
        /// runs after release.
        /// </summary>
        private readonly SemaphoreSlim toLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Static and shared across all contexts; stays null until the first notification builds
        /// it.
        /// </summary>
        private static volatile Microsoft.AspNet.SignalR.Client.HubConnection  _hubConnection = null;

        private static volatile IHubProxy _hub = null;
        public ContextTIMECARD(string connection, bool WithUserNameFromConnectionString = true)
            : base(connection, WithUserNameFromConnectionString)
        {
            // 600 seconds, so each command may run for up to ten minutes.
            this.Database.CommandTimeout = 600;
        }

        public void LogDatabase(string message)
        {
            // Trailing line breaks are trimmed before tracing so each logged message stays on one
            // line.
            Log.Trace(message.TrimEnd('\r', '\n'));
        }

        public static string CreateConnection(string login, string login_pwd, string host = null, string sqlinstance = null, string database = null, string intialConnectionString = null)
        {
            return TcCore.DbConnectionString.ConnectionStringFactory.CreateConnection(login, login_pwd, host, sqlinstance, database, intialConnectionString);
        }

        /// <summary>
        /// Runs T-SQL REVERT on the context's own connection, opening it first because a raw
        /// command does not open it.
        /// </summary>
        internal void Revert()
        {
            using (var cmd = this.Database.Connection.CreateCommand())
            {
                cmd.CommandText = "revert";
                if (this.Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    this.Database.Connection.Open();
                }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// With no token, the password is checked by the stored procedure; with a token, the
        /// procedure is called with an empty password and flag true, and the token must also match
        /// a generated code. A token mismatch throws before the result code is looked at.
        /// </summary>
        public void SetUser(string user, string password, string token = null)
        {
            if (string.IsNullOrEmpty(user))
                throw new ArgumentNullException("user");
            int? ret;

            if (string.IsNullOrEmpty(token))
            {
                if (string.IsNullOrEmpty(password))
                    throw new ArgumentNullException("password");
                // First() throws if the procedure returns no row.
                ret = this.uspGetUserLoginState(user, password, false).First();
            }
            else
            {
                ret = this.uspGetUserLoginState(user, string.Empty, true).First();

                var totp = new Totp(this.uspGetOIDCSecret(user).FirstOrDefault(), "timeCard");
                if (totp == null)
                {
                    throw new InvalidTokenException("invalid token");
                }

                // Codes are computed for now and for 30 seconds either side, so a code from the
                // window just before or after the current one is accepted too.
                var lastToken = totp.At(DateTime.Now.ToUniversalTime().AddSeconds(-30));
                var currentToken = totp.At(DateTime.Now.ToUniversalTime());
                var nextToken = totp.At(DateTime.Now.ToUniversalTime().AddSeconds(30));

                if ((token != lastToken) && (token != currentToken) && (token != nextToken))
                {
                    throw new InvalidTokenException("invalid token");
                }
            }

            // Only result 1 sets the current user; each known negative code maps to its own
            // exception, and anything else, including null, falls to LoginException.
            switch (ret)
            {
                case  1 : this.SetCurrentUser(user); break;
                case -1: throw new InvalidPasswordException("invalid password");
                case -2: throw new InvalidUserException("invalid user"); ;
                case -3: throw new LoginDateRangeException("outside of allowed time"); ;
                case -4: throw new LoginLockedException("too many failed logins");
                default: throw new LoginException("unknown login failure");
            }

        }

        /// <summary>
        /// The right join keeps every role, and the left join attaches its members. The WHERE
        /// clause on DP2.name then narrows this to roles that the given login belongs to. The {0}
        /// and {1} placeholders are passed to SqlQuery as parameters.
        /// </summary>
        protected bool IsDbRoleByLogin(string role, string login)
        {
            var sql = "SELECT DP1.name AS DatabaseRoleName FROM sys.database_role_members AS DRM RIGHT OUTER JOIN sys.database_principals AS DP1 ON DRM.role_principal_id = DP1.principal_id LEFT OUTER JOIN sys.database_principals AS DP2 ON DRM.member_principal_id = DP2.principal_id WHERE DP1.type = 'R' and DP2.name = {0} and DP1.name = {1}";
            object[] sqlparams = { login, role };
            if ((this.Database.SqlQuery<string>(sql, sqlparams)).FirstOrDefault() != null)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Runs one query per role and ORs the flags together, so a login in both the employee and
        /// admin roles gets Employee | Admin, and a login in none gets None.
        /// </summary>
        public DbRole GetRole(string login)
        {
            DbRole role = DbRole.None;
            if (IsDbRoleByLogin("db_tc_employee", login))
            {
                role |= DbRole.Employee;
            }
            if (IsDbRoleByLogin("db_tc_admin", login))
            {
                role |= DbRole.Admin;
            }
            if (IsDbRoleByLogin("db_tc_da", login))
            {
                role |= DbRole.DA;
            }
            return role;
        }

        /// <summary>
        /// Saves without sending any client notification.
        /// </summary>
        public int SaveChangesWithoutNotify()
        {
            return base.SaveChanges();
        }
        public Task<int> SaveChangesAsyncWithoutNotify()
        {
            return base.SaveChangesAsync();
        }


        /// <summary>
        /// Changes must be captured before the base save, because afterwards added and modified
        /// entries become Unchanged and deleted ones are detached. If the save throws, no
        /// notification is sent.
        /// </summary>
        public override int SaveChanges()
        {
            var changedEntities = GetChangedEntities();
            var ret = base.SaveChanges();
            NotifyClients(changedEntities);
            return ret;
        }

        public override async Task<int> SaveChangesAsync()
        {
            var changedEntities = GetChangedEntities();
            var ret = await  base.SaveChangesAsync();
            NotifyClients(changedEntities);
            return ret;
        }

        public override  async Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            var changedEntities = GetChangedEntities();
            var ret = await base.SaveChangesAsync(cancellationToken);
            NotifyClients(changedEntities);
            return ret;
        }


        /// <summary>
        /// Builds one string per added, modified or deleted entry, as the full type name plus an
        /// optional argument, e.g. "...tblPERSON#refPerson=7". A later branch overwrites an earlier
        /// argument. On any exception, the error is logged and the strings gathered so far are
        /// returned.
        /// </summary>
        private List<string> GetChangedEntities()
        {
            List<string> changedEntities = new List<string>();   
            try {
                // ToList takes a snapshot of the tracked entries before the loop reads them.
                foreach (var entry in ChangeTracker.Entries().Where(e => e.State == EntityState.Deleted || e.State == EntityState.Added || e.State == EntityState.Modified).ToList())
                {
                    PropertyInfo prop = null;

                    string argument = string.Empty;
                    prop = entry.Entity.GetType().GetProperty("refPerson");

                    if (prop != null)
                    {
                        object refPersonValue = prop.GetValue(entry.Entity);
                        if (refPersonValue != null)
                        {
                            int refPerson = (int)refPersonValue;
                            argument = "#refPerson=" + refPerson.ToString();
                        }
                    }

                    // If the entity also has a non-null Department, that argument replaces the
                    // refPerson one.
                    prop = entry.Entity.GetType().GetProperty("Department");

                    if (prop != null)
                    {
                        object isDepartmentValue = prop.GetValue(entry.Entity);
                        if (isDepartmentValue != null)
                        {
                            Boolean isDepartment = (Boolean)isDepartmentValue;
                            argument = "#isDepartment=" + isDepartment.ToString();
                        }
                    }

                    string changedName = entry.Entity.GetType().Name;
                    // Contains matches substrings of the type name, so any type whose name
                    // includes this text takes this branch.
                    if (changedName.Contains("tblTREC_PROFILE"))
                    {
                        prop = entry.Entity.GetType().GetProperty("refPerson");
                        // A profile with a refPerson is skipped; later entries are still reported.
                        if (prop.GetValue(entry.Entity) != null) continue;
                    }
                    // A null or true Leader goes on, and the argument is taken from the related
                    // group's Department flag when that group is loaded.
                    if (changedName.Contains("ltblPERSON_GROUPS"))
                    {
                        prop = entry.Entity.GetType().GetProperty("Leader");
                        object isLeaderValue = prop.GetValue(entry.Entity);
                        // A membership row with Leader false is skipped as well.
                        if (isLeaderValue != null && (bool)isLeaderValue == false) continue;

                        PropertyInfo ptblGROUP = entry.Entity.GetType().GetProperty("tblGROUP");
                        if (ptblGROUP != null)
                        {
                            var tblGROUP = ptblGROUP.GetValue(entry.Entity);
                            if (tblGROUP != null)
                            {
                                var isDepartPropert = tblGROUP.GetType().GetProperty("Department");
                                if (isDepartPropert != null)
                                {
                                    object isDepartmentValue = isDepartPropert.GetValue(tblGROUP);
                                    if (isDepartmentValue != null)
                                    {

                                        Boolean isDepartment = (Boolean)isDepartmentValue;
                                        argument = "#isDepartment=" + isDepartment.ToString();
                                    }
                                }
                            }
                        }
                    }
                    if (changedName.Contains("ltblPERSON_MESSAGEPROFILE"))
                    {
                        prop = entry.Entity.GetType().GetProperty("refPerson");
                        if (prop.GetValue(entry.Entity) != null) continue;
                    }
                    // The argument becomes "#" plus the Key, and then the first non-null typed
                    // value is appended. The order is String, Int, Float, Date, Timestamp,
                    // Boolean, e.g. Key "Port" with IntValue 80 gives "#Port=80". With no value
                    // set, "=null" is appended.
                    if (changedName.Contains("tblSETTINGS"))
                    {
                        prop = entry.Entity.GetType().GetProperty("Key");

                        object keyVal = prop.GetValue(entry.Entity);
                        if (keyVal != null)
                        {
                            String key = (string)keyVal;
                            argument = "#" + key;
                        }

                        if (entry.Entity.GetType().GetProperty("StringValue") != null && entry.Entity.GetType().GetProperty("StringValue").GetValue(entry.Entity) != null)
                        {
                            object value = entry.Entity.GetType().GetProperty("StringValue").GetValue(entry.Entity);
                            argument += "=" + (String)value;
                        }
                        else if (entry.Entity.GetType().GetProperty("IntValue") != null && entry.Entity.GetType().GetProperty("IntValue").GetValue(entry.Entity) != null)
                        {
                            object value = entry.Entity.GetType().GetProperty("IntValue").GetValue(entry.Entity);
                            argument += "=" + ((Int32)value).ToString();
                        }
                        else if (entry.Entity.GetType().GetProperty("FloatValue") != null && entry.Entity.GetType().GetProperty("FloatValue").GetValue(entry.Entity) != null)
                        {
                            object value = entry.Entity.GetType().GetProperty("FloatValue").GetValue(entry.Entity);
                            argument += "=" + ((float)value).ToString();
                        }
                        else if (entry.Entity.GetType().GetProperty("DateValue") != null && entry.Entity.GetType().GetProperty("DateValue").GetValue(entry.Entity) != null)
                        {
                            object value = entry.Entity.GetType().GetProperty("DateValue").GetValue(entry.Entity);
                            argument += "=" + (String)value;
                        }
                        else if (entry.Entity.GetType().GetProperty("TimestampValue") != null && entry.Entity.GetType().GetProperty("TimestampValue").GetValue(entry.Entity) != null)
                        {
                            object value = entry.Entity.GetType().GetProperty("TimestampValue").GetValue(entry.Entity);
                            argument += "=" + (String)value;
                        }
                        else if (entry.Entity.GetType().GetProperty("BooleanValue") != null && entry.Entity.GetType().GetProperty("BooleanValue").GetValue(entry.Entity)!=null)
                        {
                            object value = entry.Entity.GetType().GetProperty("BooleanValue").GetValue(entry.Entity);
                            argument += "=" + ((Boolean)value).ToString();
                        }
                        else
                        {
                            argument += "=null";
                        }

                    }
                    // Lazy-loading proxy types sit in the DynamicProxies namespace; their base
                    // type is the real entity class, whose name clients receive instead.
                    string changedEntityName = entry.Entity.GetType().ToString();
                    if (changedEntityName.StartsWith("System.Data.Entity.DynamicProxies"))
                    {
                        changedEntityName = entry.Entity.GetType().BaseType.ToString();
                    }

                    changedEntities.Add(changedEntityName + argument);
                }
            }
            catch (Exception ex) {
                // The whole exception is serialized to JSON for the log.
                Log.Fatal("Error getting changed entities: " + JsonConvert.SerializeObject(ex));
            }
            return changedEntities;
        }

        /// <summary>
        /// Sends a notification for one type without saving; a refPerson of zero or less sends the
        /// bare type name.
        /// </summary>
        public void NotifyClients(Type t, Int32  refPerson)
        {
            List<string> changedEntities = new List<string>();
            string argument = string.Empty;
            if (refPerson > 0)
            {
                argument = "#refPerson=" + refPerson.ToString();
            }

            changedEntities.Add(t.ToString() + argument);

            NotifyClients(changedEntities);
        }
        /// <summary>
        /// Builds the same "type#refPerson=n" strings from each tuple, leaving out the argument
        /// when the number is zero or less. It returns once the send has been handed to the
        /// background.
        /// </summary>
        public void NotifyClientsAsync(List<Tuple<string, int>> pChangedEntities)
        {
            List<string> changedEntities = new List<string>();

            foreach (var item in pChangedEntities)
            {
                string argument = string.Empty;
                if (item.Item2 > 0) argument = "#refPerson=" + item.Item2.ToString();
                changedEntities.Add(item.Item1.ToString() + argument);
            }
            
            NotifyClients(changedEntities);
        }
        private static List<string> validCerts = new List<string>();
        /// <summary>
        /// Default port, kept when the binding lookup fails.
        /// </summary>
        private static string port = "443";
        private static object obj = new object();
        /// <summary>
        /// Because this is async void, no exception can reach the caller, so both the setup and the
        /// send are caught here. Setup failures are swallowed; a failed send is logged as a
        /// warning.
        /// </summary>
        private async void Invoke(System.Collections.Generic.List<string> changedentities)
        {
            try
            {
                await toLock.WaitAsync();
                try
                {
                    if (_hubConnection == null)
                    {
                        System.Net.ServicePointManager.DefaultConnectionLimit = 10;
                        try
                        {
                            // Reads the "https" port and every "Cert" value from the bindings; any
                            // failure leaves the default port and whatever certificates were
                            // already gathered.
                            var systemConfig = IISUtilities.GetBindings("WebTerminal");
                            port = new List<KeyValuePair<string, string>>(systemConfig).First(x => x.Key == "https").Value;

                            validCerts.AddRange(new List<KeyValuePair<string, string>>(systemConfig).Where(x => x.Key == "Cert").Select(x=>x.Value));
                        }
                        catch (System.Exception)
                        {

                        }

                        // The hub is reached on the local machine over HTTPS, with 5-second limits
                        // on connecting and on deadlock detection.
                        _hubConnection = new Microsoft.AspNet.SignalR.Client.HubConnection("https://localhost:" + port);
                        _hubConnection.TransportConnectTimeout = TimeSpan.FromSeconds(5);
                        _hubConnection.DeadlockErrorTimeout = TimeSpan.FromSeconds(5);

                        
                        _hub = _hubConnection.CreateHubProxy("TimeCardHub");

                    }

                    // The connection is started only when it is disconnected, with a custom HTTP
                    // client given the port and certificate list. A start that is already
                    // connecting or reconnecting is left alone.
                    if (_hubConnection.State == Microsoft.AspNet.SignalR.Client.ConnectionState.Disconnected)
                    {
                        await _hubConnection.Start(new TcDbMgr.Utils.tcCustomDefaultHttpClient(port, validCerts));
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // Released before the send, so concurrent notifications wait only for setup,
                    // not for each other's hub calls.
                    toLock.Release();
                }

                // The whole change list goes as one JSON array string in a single "Send" call.
                await _hub.Invoke("Send", "belsatixservice", JsonConvert.SerializeObject(changedentities));
            }
            catch (Exception cx)
            {
                Log.Warn("Could not notify clients (1): " + cx.ToString());
            }
         }

        /// <summary>
        /// An empty list sends nothing. Otherwise a copy of the list goes to a thread-pool task, so
        /// the caller returns without waiting for the hub.
        /// </summary>
        private void NotifyClients(List<string> changedEntities)
        {
            try
            {
                if (changedEntities.Count() > 0)
                {
                    Task.Run(() => { try { Invoke(changedEntities.GetClone()); changedEntities = null; } catch (Exception) { } });
                }
            }
            catch (Exception)
            {
            }
         }

        /// <summary>
        /// True only when the object is tracked as Added; null gives false.
        /// </summary>
        public bool IsCreated(object obj)
        {
            if (obj != null)
            {
                return Entry(obj).State == EntityState.Added;
            }
            return false;
        }
        public bool IsMarkToDelete<TEntity>(TEntity entity) where TEntity : class
        {
            if (entity != null)
            {
                return Entry(entity).State == EntityState.Deleted;
            }
            return false;
        }

        /// <summary>
        /// Matches on the simple type name, so the namespace is ignored, and returns the entities
        /// still waiting to be inserted.
        /// </summary>
        public object[] GetCreated(Type type)
        {
            return ChangeTracker.Entries().Where(x => x.State == EntityState.Added && x.Entity.GetType().Name == type.Name).Select(x => x.Entity).ToArray();
        }
        public object[] GetDeleted(Type type)
        {
            return ChangeTracker.Entries().Where(x => x.State == EntityState.Deleted && x.Entity.GetType().Name == type.Name).Select(x => x.Entity).ToArray();
        }


        /// <summary>
        /// Returns the database user name that the session currently runs as.
        /// </summary>
        public string GetCurrentUser()
        {
            string sql = "SELECT CURRENT_USER";
            return (this.Database.SqlQuery<string>(sql)).FirstOrDefault();
        }

        /// <summary>
        /// Under 4 characters is VeryWeak. Having all four classes gives Strong, or VeryStrong at
        /// 12 or more characters. The special-character pattern needs at least one character before
        /// the symbol. For example, "Abcdef1!" has all four classes at length 8, so it is Strong.
        /// "abcdefgh1" has only digits and lowercase, so cnt is 2; length 8 raises it to 3, which
        /// gives Weak.
        /// </summary>
        public static PasswordScore CheckStrength(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return PasswordScore.Blank;
            }
            if (password.Length < 4)
            {
                return PasswordScore.VeryWeak;
            }

            bool mDigits = Regex.Match(password, @"\d+", RegexOptions.ECMAScript).Success;
            bool mLower1 = Regex.Match(password, @"[a-z]", RegexOptions.ECMAScript).Success;
            bool mUpper1 = Regex.Match(password, @"[A-Z]", RegexOptions.ECMAScript).Success;
            bool mSpecial = Regex.Match(password, @".[!,@,#,$,%,^,&,*,?,_,~,-,£,(,)]", RegexOptions.ECMAScript).Success;
            bool len8 = password.Length >= 8;
            bool len12 = password.Length >= 12;

            if (mSpecial && mUpper1 && mLower1 && mDigits)
            {
                if (len12)
                {
                    return PasswordScore.VeryStrong;
                }
                return PasswordScore.Strong;
            }
            int cnt = 0;
            if (mDigits) cnt++;
            if (mLower1) cnt++;
            if (mUpper1) cnt++;
            if (mSpecial) cnt++;
            if (cnt > 2 && len8)
            {
                return PasswordScore.Medium;
            }
            // Reaching 8 characters counts as one more class, but only for the Weak threshold.
            if (len8) cnt++;

            if (cnt > 2)
            {
                return PasswordScore.Weak;
            }

            return PasswordScore.VeryWeak;
        }

        /// <summary>
        /// Checks server logins, then users in master, then users in the TIMECARD database, and
        /// returns true on the first match.
        /// </summary>
        public bool IsLoginOrUserNameExists(string userName)
        {
            string sql = "SELECT NAME FROM [master].[sys].[syslogins] WHERE NAME = {0}";
            object[] sqlparams = { userName };
            if ((this.Database.SqlQuery<string>(sql, sqlparams)).FirstOrDefault() != null)
            {
                return true;
            }

            sql = "SELECT NAME FROM [master].[sys].[sysusers] WHERE NAME = {0}";
            if ((this.Database.SqlQuery<string>(sql, sqlparams)).FirstOrDefault() != null)
            {
                return true;
            }
            sql = "SELECT NAME FROM [TIMECARD].[sys].[sysusers] WHERE NAME = {0}";
            if ((this.Database.SqlQuery<string>(sql, sqlparams)).FirstOrDefault() != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls a scalar database function with the profile and date string; FirstOrDefault yields
        /// 0 when no row comes back.
        /// </summary>
        public int getWorkingDayId(int workingProfile, string date)
        {
            var sql = "SELECT dbo.fctGetWorkingdayId({0}, {1})";
            object[] sqlparams = { workingProfile, date};
            int? ret = this.Database.SqlQuery<int>(sql, sqlparams).FirstOrDefault();
            if (ret == null)
            {
                return 0;
            }
            return ret.GetValueOrDefault();
        }
    }
    public static class Extentions
    {
        /// <summary>
        /// Returns a new list holding the same strings, so the background send does not share the
        /// caller's list.
        /// </summary>
        public static List<string> GetClone(this List<string> source)
        {
            return source.Select(item => (string)item.Clone()).ToList();
        }
    }
}
