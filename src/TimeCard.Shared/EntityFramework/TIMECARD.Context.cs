/*
 * Adds stored-procedure wrappers, a scheduled-update status writer, per-connection user tagging,
 * change rollback and single-record accessors for registration and partner data to the Entity
 * Framework context. The constructor hooks the connection's StateChange event, so each time the
 * connection opens, the current Username and deputyId are written into the SQL Server session
 * context. Changing either value therefore reaches the server only on the next open. The
 * registration and partner setters only stage additions or edits in the change tracker and leave
 * SaveChanges to the caller, while UpdateUpdateState saves by itself.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using Brabenia.TimeCard.Agent;
    using System;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;
    using System.Linq;
    
    public partial class TIMECARDEntities : DbContext
    {
    
        /// <summary>
        /// Every procedure wrapper below follows one pattern: each argument becomes an
        /// ObjectParameter named after the procedure parameter, and ObjectContext.ExecuteFunction
        /// runs the procedure and returns its int result.
        /// </summary>
        public virtual int uspGetFreeLics(string licType, ObjectParameter count)
        {
            // A null string cannot carry its own type, so the parameter is built from
            // typeof(string) with no value, which EF sends to the procedure as a database NULL.
            var licTypeParameter = licType != null ?
                new ObjectParameter("licType", licType) :
                new ObjectParameter("licType", typeof(string));
    
            // count is passed through untouched, so the caller creates it and reads any value the
            // procedure writes into it after this call returns.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspGetFreeLics", licTypeParameter, count);
        }
    
        /// <summary>
        /// This is the only wrapper that returns rows, mapped onto uspGetSettings_Result; an
        /// ObjectResult can be enumerated only once, so callers needing the rows twice must copy
        /// them first.
        /// </summary>
        public virtual ObjectResult<uspGetSettings_Result> uspGetSettings(string key)
        {
            var keyParameter = key != null ?
                new ObjectParameter("key", key) :
                new ObjectParameter("key", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetSettings_Result>("uspGetSettings", keyParameter);
        }
    
        /// <summary>
        /// Takes no input, only the caller-owned count parameter.
        /// </summary>
        public virtual int uspGetUsedEmployeeLics(ObjectParameter count)
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspGetUsedEmployeeLics", count);
        }
    
        public virtual int uspGetValidLicenseCount(string licType, ObjectParameter count)
        {
            var licTypeParameter = licType != null ?
                new ObjectParameter("licType", licType) :
                new ObjectParameter("licType", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspGetValidLicenseCount", licTypeParameter, count);
        }
    
        /// <summary>
        /// Both path and locale are passed to the procedure as plain strings; this method does not
        /// touch the file itself.
        /// </summary>
        public virtual int uspImportTextFromFile(string pathAndFileName, string locale)
        {
            var pathAndFileNameParameter = pathAndFileName != null ?
                new ObjectParameter("pathAndFileName", pathAndFileName) :
                new ObjectParameter("pathAndFileName", typeof(string));
    
            var localeParameter = locale != null ?
                new ObjectParameter("locale", locale) :
                new ObjectParameter("locale", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspImportTextFromFile", pathAndFileNameParameter, localeParameter);
        }
    
        /// <summary>
        /// For nullable value types the missing case is typed from the underlying type (DateTime,
        /// bool), so a null closeDate or recalculate still reaches the procedure as a typed NULL.
        /// </summary>
        public virtual int uspSetCloseDate(Nullable<System.DateTime> closeDate, Nullable<bool> recalculate)
        {
            var closeDateParameter = closeDate.HasValue ?
                new ObjectParameter("closeDate", closeDate) :
                new ObjectParameter("closeDate", typeof(System.DateTime));
    
            var recalculateParameter = recalculate.HasValue ?
                new ObjectParameter("recalculate", recalculate) :
                new ObjectParameter("recalculate", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetCloseDate", closeDateParameter, recalculateParameter);
        }
    
        /// <summary>
        /// Same null handling as above; a null holidayProfile is sent as a typed int NULL.
        /// </summary>
        public virtual int uspSetDefaultHolidayProfile(Nullable<int> holidayProfile)
        {
            var holidayProfileParameter = holidayProfile.HasValue ?
                new ObjectParameter("holidayProfile", holidayProfile) :
                new ObjectParameter("holidayProfile", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetDefaultHolidayProfile", holidayProfileParameter);
        }
    
        public virtual int uspSetDomainName(string domainName)
        {
            var domainNameParameter = domainName != null ?
                new ObjectParameter("domainName", domainName) :
                new ObjectParameter("domainName", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetDomainName", domainNameParameter);
        }
    
        public virtual int uspSetMonthlyAverage(Nullable<int> monthlyAverage)
        {
            var monthlyAverageParameter = monthlyAverage.HasValue ?
                new ObjectParameter("monthlyAverage", monthlyAverage) :
                new ObjectParameter("monthlyAverage", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetMonthlyAverage", monthlyAverageParameter);
        }
    
        public virtual int uspSetProjectAutoEnd(Nullable<bool> autoEnd)
        {
            var autoEndParameter = autoEnd.HasValue ?
                new ObjectParameter("autoEnd", autoEnd) :
                new ObjectParameter("autoEnd", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetProjectAutoEnd", autoEndParameter);
        }
    
        /// <summary>
        /// This wrapper and the four after it each set one value through its own procedure, with
        /// the same nullable-to-typed-NULL handling.
        /// </summary>
        public virtual int uspSetZuKoInvalidAccess(Nullable<int> invalidAccess)
        {
            var invalidAccessParameter = invalidAccess.HasValue ?
                new ObjectParameter("invalidAccess", invalidAccess) :
                new ObjectParameter("invalidAccess", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetZuKoInvalidAccess", invalidAccessParameter);
        }
    
        public virtual int uspSetZuKoLockedKey(Nullable<bool> lockedKey)
        {
            var lockedKeyParameter = lockedKey.HasValue ?
                new ObjectParameter("lockedKey", lockedKey) :
                new ObjectParameter("lockedKey", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetZuKoLockedKey", lockedKeyParameter);
        }
    
        public virtual int uspSetZuKoMessageProfile(Nullable<int> messageProfile)
        {
            var messageProfileParameter = messageProfile.HasValue ?
                new ObjectParameter("messageProfile", messageProfile) :
                new ObjectParameter("messageProfile", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetZuKoMessageProfile", messageProfileParameter);
        }
    
        public virtual int uspSetZuKoNotTransmitted(Nullable<bool> notTransmitted)
        {
            var notTransmittedParameter = notTransmitted.HasValue ?
                new ObjectParameter("notTransmitted", notTransmitted) :
                new ObjectParameter("notTransmitted", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetZuKoNotTransmitted", notTransmittedParameter);
        }
    
        public virtual int uspSetZuKoUpdateTime(Nullable<System.DateTime> updateTime)
        {
            var updateTimeParameter = updateTime.HasValue ?
                new ObjectParameter("updateTime", updateTime) :
                new ObjectParameter("updateTime", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspSetZuKoUpdateTime", updateTimeParameter);
        }

        /// <summary>
        /// Finds the scheduled-update row by IP address and returns the number of rows SaveChanges
        /// writes; throws UpdateAbortedException when no row matches.
        /// </summary>
        public int UpdateUpdateState(string ipaddress, int? refDevice, eScheduledUpdatesState state, string errortext)
        {
            // Only the first match is used, so duplicate IP addresses leave the other rows
            // untouched.
            var update = tblSCHEDULEDUPDATES.Where(u => u.IPAddress.Equals(ipaddress)).FirstOrDefault();
            if (update != null)
            {
                // A repeated report of the same state changes nothing, so StartedAt and Errortext
                // keep the values from the first report of that state.
                if (update.eState != (int)state)
                {
                    update.eState = (int)state;
                    update.StartedAt = DateTime.Now;
                    update.Errortext = errortext;
                    if (refDevice.HasValue)
                    {
                        // A booking is written only for the two final states and only when a
                        // device id was given; other states merely update the row.
                        if (state.Equals(eScheduledUpdatesState.Success) || state.Equals(eScheduledUpdatesState.Failed))
                        {
                            // The first access record bound to the device is used; with none
                            // found, the state change is still saved but no booking is added.
                            var access = tblAC_ACCESS.Where(ac => ac.refDevice == refDevice).FirstOrDefault();
                            if (access != null)
                            {
                                // Both branches add the same booking with person -1 and key "-1",
                                // differing only in eReason: 37 for Success, 38 for Failed.
                                if (state.Equals(eScheduledUpdatesState.Success))
                                {
                                    tblAC_BOOKING.Add(new tblAC_BOOKING()
                                    {
                                        BookingTime = DateTime.Now,
                                        AccessKey = "-1",
                                        eReason = 37,
                                        refAcAccess = access.Id,
                                        refPerson = -1
                                    });
                                }
                                else if (state.Equals(eScheduledUpdatesState.Failed))
                                {
                                    tblAC_BOOKING.Add(new tblAC_BOOKING()
                                    {
                                        BookingTime = DateTime.Now,
                                        AccessKey = "-1",
                                        eReason = 38,
                                        refAcAccess = access.Id,
                                        refPerson = -1
                                    });
                                }
                            }
                        }
                    }
                    return SaveChanges();
                }
                else
                {
                    // Runs even when nothing here changed, so any other pending changes in this
                    // context are saved and counted in the result.
                    return SaveChanges();
                }
            }
            else
            {
                throw new UpdateAbortedException();
            }
        }

        public string Username { get; set; }
        /// <summary>
        /// Values above zero are pushed to the session context on each connection open; the default
        /// 0 skips that step.
        /// </summary>
        public Int32 deputyId { get; set; }
        
        public bool LazyLoading
        {
            get
            {
                return Configuration.LazyLoadingEnabled;
            }
            set
            {
                Configuration.LazyLoadingEnabled = value;
            }
        }
        
        public bool ProxyCreation
        {
            get
            {
                return Configuration.ProxyCreationEnabled;
            }
            set
            {
                Configuration.ProxyCreationEnabled = value;
            }
        }

        /// <summary>
        /// The 600-second timeout applies to every command this context sends. Passing false skips
        /// reading the user from the connection string and leaves Username null until it is set.
        /// </summary>
        public TIMECARDEntities(string connection, bool WithUserNameFromConnectionString = true) : base(connection)
        {
            Database.CommandTimeout = 600;
            // setting session_context with the current user being the logged in TC user; 
            // this statement sets the TC user name during each new connection opening
            Database.Connection.StateChange += Connection_StateChange;
            if (WithUserNameFromConnectionString)
            {
                // Needs an entity connection string with a provider and a provider connection
                // string; the provider's own builder parses the latter.
                SetUsernameFromConnectionString(connection);
            }
        }

        public void SetUsernameFromConnectionString(string originalConnectionString)
        {
            var efConnectionStringBuilder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder(originalConnectionString);
            DbConnectionStringBuilder dbStringBuilder = System.Data.Common.DbProviderFactories.GetFactory(efConnectionStringBuilder.Provider).CreateConnectionStringBuilder();
            dbStringBuilder.ConnectionString = efConnectionStringBuilder.ProviderConnectionString;
            efConnectionStringBuilder.ProviderConnectionString = dbStringBuilder.ToString();
            // The login name from the provider string becomes the name later written to the
            // session context.
            Username = (string)dbStringBuilder["user id"];
        }

        private void Connection_StateChange(object sender, System.Data.StateChangeEventArgs e)
        {
            // Only the transition to Open matters, because the session context is rebuilt on every
            // open; closing and other states are ignored.
            if (e.CurrentState == System.Data.ConnectionState.Open)
            {
                var con = (DbConnection)sender;
                SetCurrentUserOnConnection(con);
            }
        }

        public void SetCurrentUser(tblUSER pUser)
        {
            string username = null;
            // A null user or a blank name both reduce to null, which SetCurrentUserOnConnection
            // then sends as an empty string.
            if (pUser == null || String.IsNullOrWhiteSpace(pUser.UserName))
                username = null;
            else
                username = pUser.UserName;
            SetCurrentUser(username);
        }

        public void SetCurrentUser(string user)
        {
            // Changes only the field; an already open connection keeps the old session value until
            // it is opened again.
            Username = user;
        }

        private void SetCurrentUserOnConnection(DbConnection Connection)
        {
            string UserToken = "";
            // A null or empty Username is sent as an empty string, so the key is always set on
            // every open.
            if (!String.IsNullOrEmpty(Username))
                UserToken = Username;
            // Because the session_context values are reset each time the connection get's (re-)opened, we 
            // have to set the session context info here, before the connection is given to another thread
            // to consume.
            using (var command = Connection.CreateCommand())
            {
                string query = "EXEC sys.sp_set_session_context @key = N'tcusername', @value = @value";
                command.CommandText = query;
                var valueParameter = command.CreateParameter();
                valueParameter.ParameterName = "@value";
                // AnsiString makes the value travel as a non-Unicode string.
                valueParameter.DbType = System.Data.DbType.AnsiString;
                valueParameter.Value = UserToken;
                command.Parameters.Add(valueParameter);
                command.ExecuteNonQuery();
            }
            // The deputy key is written only for a positive id, so with deputyId at 0 the key
            // stays unset after the reset on open.
            if (deputyId > 0)
            {
                using (var command = Connection.CreateCommand())
                {
                    string query = String.Format("EXEC sys.sp_set_session_context @key = N'tc_deputy', @value = {0}", deputyId);
                    command.CommandText = query;
                    command.ExecuteNonQuery();
                }
            }
        }

        public void SetStandartUser()
        {
            // Null here means an empty tcusername in the session context from the next connection
            // open on.
            Username = null;
        }    

        /// <summary>
        /// Reset any entity changed without saving
        /// </summary>
        public void ResetAll()
        {
            // ToArray takes a snapshot first, because changing entry states below would otherwise
            // alter the collection being enumerated.
            var entries = this.ChangeTracker.Entries().Where(e => e.State != EntityState.Unchanged).ToArray();
            foreach (var entry in entries)
            {
                switch (entry.State)
                {
                    case EntityState.Modified:
                        entry.State = EntityState.Unchanged;
                        break;
                    case EntityState.Added:
                        // Detaching an added entity drops it from the context, so it is never
                        // inserted.
                        entry.State = EntityState.Detached;
                        break;
                    case EntityState.Deleted:
                        // Reload queries the database for the row's stored values and leaves the
                        // entry Unchanged, costing one round trip per deleted entry.
                        entry.Reload();
                        break;
                }
            }
        }

        public tblREGISTRATIONDATA GetIntermediaryRegistrationData()
        {
            // Returns the Intermediary row with the lowest Id, or null when none exists.
            return tblREGISTRATIONDATA
                .Where(regdata => regdata.eRegistrationDataType == (Int32)RegistrationDataType.Intermediary)
                .OrderBy(regdata => regdata.Id)
                .FirstOrDefault();
        }

        public void SetIntermediaryRegistrationData(tblREGISTRATIONDATA data)
        {
            // Nothing is saved here; the caller must call SaveChanges.
            if (data == null) { throw new ArgumentNullException(); }

            var dataToUpdate = GetIntermediaryRegistrationData();

            if (dataToUpdate == null)
            {
                // The caller's object itself becomes the tracked new row, with its type forced to
                // Intermediary; its null fields are kept as they are, unlike the update branch.
                dataToUpdate = data;
                dataToUpdate.eRegistrationDataType = (int)RegistrationDataType.Intermediary;
                tblREGISTRATIONDATA.Add(dataToUpdate);
            }
            else
            {
                // On update, each null field is stored as an empty string.
                dataToUpdate.CompanyName = data.CompanyName ?? string.Empty;
                dataToUpdate.Email = data.Email ?? string.Empty;
                dataToUpdate.Firstname = data.Firstname ?? string.Empty;
                dataToUpdate.Surname = data.Surname ?? string.Empty;
                dataToUpdate.Street = data.Street ?? string.Empty;
                dataToUpdate.PostCode = data.PostCode ?? string.Empty;
                dataToUpdate.City = data.City ?? string.Empty;
                dataToUpdate.Country = data.Country ?? string.Empty;
                dataToUpdate.eRegistrationDataType = (int)RegistrationDataType.Intermediary;
            }
        }

        public tblREGISTRATIONDATA GetClientRegistrationData()
        {
            var RegData = tblREGISTRATIONDATA
                .Where(regdata => regdata.eRegistrationDataType == (Int32)RegistrationDataType.Customer)
                .OrderBy(regdata => regdata.Id)
                .FirstOrDefault();

            if (RegData != null)
            {
                return RegData;
            }// Fallback: registration data not connected to a partner
            else
            {
                // GroupJoin with DefaultIfEmpty and SelectMany forms a left outer join, so a
                // registration row linked to no partner appears once with partnerobj null.
                var subpartnerTemp =
                    tblREGISTRATIONDATA
                        .GroupJoin(tblPARTNER,
                            regdata => regdata.Id,
                            p => p.refRegistrationData,
                            (regdata, gj) =>
                                new { regdata = regdata, gj = gj.DefaultIfEmpty() })
                        .SelectMany(
                            joined => joined.gj,
                            (joined, subpartner) =>
                                new { regdataobj = joined.regdata, partnerobj = subpartner });
                // Every registration row yields at least one joined row, so the count is zero only
                // when the table is empty. Example: Id 1 Intermediary, Id 2 linked to a partner,
                // Id 3 unlinked of another type gives Id 3.
                if (subpartnerTemp != null && subpartnerTemp.Count() >= 1)
                {
                    // Among non-intermediary registration rows linked to no partner, the lowest Id
                    // is taken, the same order the primary lookup uses.
                    var subpartner = subpartnerTemp
                        .Where(r => r.partnerobj == null && r.regdataobj.eRegistrationDataType != (Int32)RegistrationDataType.Intermediary)
                        .OrderBy(r => r.regdataobj.Id)
                        .FirstOrDefault();
                    if (subpartner == null)
                    {
                        return null;
                    }
                    else
                    {
                        // Find returns the tracked entity for that Id, so edits made by
                        // SetRegistrationData apply to it.
                        return tblREGISTRATIONDATA.Find(subpartner.regdataobj.Id);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public void SetRegistrationData(tblREGISTRATIONDATA data)
        {
            if (data == null) { throw new ArgumentNullException(); }

            // Because of the fallback, an unlinked row of another type (never an Intermediary
            // one) can be returned here and then retyped as Client below.
            var dataToUpdate = GetClientRegistrationData();

            // With no matching row the caller's object is added as a new Customer row, null fields
            // included.
            if (dataToUpdate == null)
            {
                dataToUpdate = data;
                dataToUpdate.eRegistrationDataType = (int)RegistrationDataType.Customer;
                tblREGISTRATIONDATA.Add(dataToUpdate);
            }
            else
            {
                dataToUpdate.CompanyName = data.CompanyName ?? string.Empty;
                dataToUpdate.Email = data.Email ?? string.Empty;
                dataToUpdate.Firstname = data.Firstname ?? string.Empty;
                dataToUpdate.Surname = data.Surname ?? string.Empty;
                dataToUpdate.Street = data.Street ?? string.Empty;
                dataToUpdate.PostCode = data.PostCode ?? string.Empty;
                dataToUpdate.City = data.City ?? string.Empty;
                dataToUpdate.Country = data.Country ?? string.Empty;
                dataToUpdate.eRegistrationDataType = (int)RegistrationDataType.Customer;
            }
        }

        public tblPARTNER GetPartner()
        {
            // The partner with the lowest Id is the one SetPartner keeps, so reads and writes
            // agree on which record counts.
            return tblPARTNER
                .OrderBy(regData => regData.Id)
                .FirstOrDefault();
        }

        public void SetPartner(tblPARTNER partner, tblREGISTRATIONDATA partnerRegData)
        {
            if (partner == null || partnerRegData == null) { throw new ArgumentNullException(); }

            // All partners except the lowest Id are marked for removal together with their linked
            // registration rows, so after saving at most one partner remains.
            foreach (var p in tblPARTNER.OrderBy(p => p.Id).Skip(1))
            {
                // if registration data is connected to the deleted partner, then delete it too. 
                // If registration data is connected to the singular partner data set, then registration data is just edited instead of creating a new one.
                if (p.tblREGISTRATIONDATA != null)
                {
                    tblREGISTRATIONDATA.Remove(p.tblREGISTRATIONDATA);
                }
                tblPARTNER.Remove(p);
            }

            // This query still finds the lowest-Id partner, which the loop skipped, so the
            // removals above do not change which record is edited.
            var temppartner = GetPartner();

            if (temppartner == null)
            {
                temppartner = partner;
                // When no partner exists, the given partner is added with a fresh registration row
                // copied from partnerRegData; the partnerRegData object itself is not tracked.
                temppartner.tblREGISTRATIONDATA = new tblREGISTRATIONDATA()
                {
                    CompanyName = partnerRegData.CompanyName ?? string.Empty,
                    Firstname = partnerRegData.Firstname ?? string.Empty,
                    Surname = partnerRegData.Surname ?? string.Empty,
                    Street = partnerRegData.Street ?? string.Empty,
                    PostCode = partnerRegData.PostCode ?? string.Empty,
                    City = partnerRegData.City ?? string.Empty,
                    Country = partnerRegData.Country ?? string.Empty,
                    Email = partnerRegData.Email ?? string.Empty, 
                    eRegistrationDataType = (Int32)RegistrationDataType.Partner
                };
                tblPARTNER.Add(temppartner);
            }
            else
            {
                // Token and website are always overwritten, null included.
                temppartner.PartnerToken = partner.PartnerToken;
                temppartner.Website = partner.Website;

                // Username, password and license change only for non-empty input, so blank values
                // keep what is stored.
                if (!string.IsNullOrEmpty(partner.UserName))
                {
                    temppartner.UserName = partner.UserName;
                }
                if (!string.IsNullOrEmpty(partner.Password))
                {
                    temppartner.Password = partner.Password;
                }
                if (!string.IsNullOrEmpty(partner.License))
                {
                    temppartner.License = partner.License;
                }
                // A positive reference means a linked registration row exists, which is edited in
                // place instead of adding a new one.
                if (temppartner.refRegistrationData > 0)
                {
                    var registrationData =
                        tblREGISTRATIONDATA
                            .Where(regd => regd.Id == temppartner.refRegistrationData)
                            .FirstOrDefault();
                    registrationData.CompanyName = partnerRegData.CompanyName ?? string.Empty;
                    registrationData.Firstname = partnerRegData.Firstname ?? string.Empty;
                    registrationData.Surname = partnerRegData.Surname ?? string.Empty;
                    registrationData.Street = partnerRegData.Street ?? string.Empty;
                    registrationData.PostCode = partnerRegData.PostCode ?? string.Empty;
                    registrationData.City = partnerRegData.City ?? string.Empty;
                    registrationData.Country = partnerRegData.Country ?? string.Empty;
                    registrationData.Email = partnerRegData.Email ?? string.Empty;
                    registrationData.eRegistrationDataType = (Int32)RegistrationDataType.Partner;
                }
                else
                {
                    // Without a link, the caller's partnerRegData object itself is attached as the
                    // partner's new registration row.
                    partnerRegData.eRegistrationDataType = (Int32)RegistrationDataType.Partner;
                    temppartner.tblREGISTRATIONDATA = partnerRegData;
                }
            }
        }
    }
}
