/*
 * Exposes the database tables and views as DbSet properties of an Entity Framework 6 context and
 * adds helpers that work on its connection: a stored procedure call, switches for lazy loading and
 * proxies, and ResetAll, which discards pending tracked changes. SetCurrentUser and
 * SetStandartUser must be called in that order on one context, because the user switch lives on
 * its open connection.
 */
namespace eAU_Entity.EntityFramework
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    using System.Linq;
    using System.Data;
    
    public class eAU_TIMECARDEntities : DbContext
    {
        /// <summary>
        /// Looks up the connection string named eAU_TIMECARDEntities in the application
        /// configuration.
        /// </summary>
        public eAU_TIMECARDEntities()
            : base("name=eAU_TIMECARDEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Code First from building a model by convention, so the context
            // needs a connection string carrying the generated model's mapping metadata.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<ltblSICKLEAVE_RANGE> ltblSICKLEAVE_RANGE { get; set; }
        public virtual DbSet<ltblSICKLEAVE_REQUEST> ltblSICKLEAVE_REQUEST { get; set; }
        public virtual DbSet<ltblSICKLEAVE_RESPONSE> ltblSICKLEAVE_RESPONSE { get; set; }
        public virtual DbSet<tblCONFIGURATION> tblCONFIGURATIONs { get; set; }
        public virtual DbSet<tblEAU_REQUEST_BODY> tblEAU_REQUEST_BODY { get; set; }
        public virtual DbSet<tblEAU_REQUEST_HEADER> tblEAU_REQUEST_HEADER { get; set; }
        public virtual DbSet<tblEAU_RESPONSE> tblEAU_RESPONSE { get; set; }
        public virtual DbSet<tblEAU_TRANSFER> tblEAU_TRANSFER { get; set; }
        public virtual DbSet<tblERRORLOG> tblERRORLOGs { get; set; }
        public virtual DbSet<tblFILESEQUENCENUMBER> tblFILESEQUENCENUMBERs { get; set; }
        public virtual DbSet<tblHEALTH_INSURANCE> tblHEALTH_INSURANCE { get; set; }
        public virtual DbSet<tblPERSON> tblPERSONs { get; set; }
        public virtual DbSet<tblPERSON_HISTORY_COMPANYNUMBER> tblPERSON_HISTORY_COMPANYNUMBER { get; set; }
        public virtual DbSet<tblPERSON_HISTORY_ENTRYDATE> tblPERSON_HISTORY_ENTRYDATE { get; set; }
        public virtual DbSet<tblPERSON_HISTORY_HEALTHINSURANCE> tblPERSON_HISTORY_HEALTHINSURANCE { get; set; }
        public virtual DbSet<tblSCHEDULED_SYS_TASK> tblSCHEDULED_SYS_TASK { get; set; }
        public virtual DbSet<tblSCHEDULED_TASK> tblSCHEDULED_TASK { get; set; }
        public virtual DbSet<tblSETTING> tblSETTINGS { get; set; }
        public virtual DbSet<tblSICKLEAVE> tblSICKLEAVEs { get; set; }
        public virtual DbSet<tblUSERSETTING> tblUSERSETTINGS { get; set; }
        public virtual DbSet<eIllnessState> eIllnessStates { get; set; }
        public virtual DbSet<eTimeInterval> eTimeIntervals { get; set; }
        public virtual DbSet<viewConfigKeyname> viewConfigKeynames { get; set; }
        public virtual DbSet<viewSICKLEAVE> viewSICKLEAVEs { get; set; }

        public virtual int uspUpdateLastSync()
        {
            // Runs the procedure through the model's function import and returns the affected-row
            // count that the command reports.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspUpdateLastSync");
        }

        public bool LazyLoading
        {
            // With lazy loading off, virtual navigation properties stay null or empty unless
            // loaded with Include or explicitly.
            get { return base.Configuration.LazyLoadingEnabled; }
            set { base.Configuration.LazyLoadingEnabled = value; }
        }

        public bool ProxyCreation
        {
            // Lazy loading relies on proxies, so turning proxy creation off also stops lazy
            // loading for entities materialized afterwards.
            get { return base.Configuration.ProxyCreationEnabled; }
            set { base.Configuration.ProxyCreationEnabled = value; }
        }

        public eAU_TIMECARDEntities(string connection)
            :base(connection)
        {
        }

        public void SetCurrentUser()
        {
            using (IDbCommand cmd = Database.Connection.CreateCommand())
            {
                // EXECUTE AS switches the session to the database user EAU_User; later commands on
                // this connection run with that user's permissions until REVERT.
                cmd.CommandText = string.Format("execute as user='{0}'", "EAU_User");
                // Opening the connection here keeps it open, because Entity Framework does not
                // close a connection it did not open; otherwise the switch would be lost once the
                // connection closed.
                if (Database.Connection.State != System.Data.ConnectionState.Open)
                {
                    Database.Connection.Open();
                }
                cmd.ExecuteNonQuery();
            }
        }

        public void SetStandartUser()
        {
            using (IDbCommand cmd = Database.Connection.CreateCommand())
            {
                // REVERT returns the session to the context that was active before the last
                // EXECUTE AS on this connection.
                cmd.CommandText = "revert";
                if (Database.Connection.State != ConnectionState.Open)
                {
                    Database.Connection.Open();
                }
                cmd.ExecuteNonQuery();
            }
        }

        public void ResetAll()
        {

            // ToArray copies the entries first, because changing an entry's state below alters the
            // tracker and would break a live enumeration.
            foreach (var entity in this.ChangeTracker.Entries()
                                            .Where(e => e.State != EntityState.Unchanged)
                                            .ToArray())
            {

                switch (entity.State)
                {
                    case EntityState.Modified:
                        // The entity stays attached but SaveChanges no longer writes it.
                        entity.State = EntityState.Unchanged;
                        break;

                    case EntityState.Added:
                        // Detaching drops a new entity from the context, so it is never inserted.
                        entity.State = EntityState.Detached;
                        break;

                    case EntityState.Deleted:
                        // Reload reads the row back from the database and marks the entry
                        // Unchanged, which cancels the delete.
                        entity.Reload();
                        break;
                }

            }
        }
    }
}
