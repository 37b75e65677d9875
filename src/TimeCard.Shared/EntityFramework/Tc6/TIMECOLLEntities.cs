/*
 * Database-first Entity Framework 6 context: each DbSet property exposes one mapped entity set for
 * LINQ queries and change tracking, and each method wraps a function import that runs through the
 * underlying ObjectContext. Construction picks the connection: the parameterless constructor reads
 * the configured connection string named TIMECOLLEntities, the other takes any name or connection
 * string. The model must come from mapping metadata in that connection string, because
 * OnModelCreating refuses to build one from code. Every function wrapper follows one pattern: turn
 * each argument into an ObjectParameter, then call ExecuteFunction and return the row count it
 * reports.
 */
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    
    public partial class TIMECOLLEntities : DbContext
    {
        /// <summary>
        /// The name= form makes Entity Framework look up a connection string of that name in the
        /// application configuration and fail if none exists, rather than treat the text as a
        /// database name or a raw connection string.
        /// </summary>
        public TIMECOLLEntities()
            : base("name=TIMECOLLEntities")
        {
        }
    
        /// <summary>
        /// Entity Framework calls this only when it must build the model from code, which happens
        /// when the connection string carries no mapping metadata; throwing here turns that
        /// misconfiguration into an immediate error instead of a model inferred from the classes,
        /// and with a metadata connection string the method never runs.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// DbContext assigns every public DbSet property that has a setter when the context is
        /// created, so these need no initialisation here; each set queries and tracks rows of the
        /// entity type it names, and tracked changes reach the database only on SaveChanges.
        /// </summary>
        public virtual DbSet<ABTEILUNG> ABTEILUNG { get; set; }
        public virtual DbSet<ABWANTRAG> ABWANTRAG { get; set; }
        public virtual DbSet<ABWANTRAGBUCHUNG> ABWANTRAGBUCHUNG { get; set; }
        public virtual DbSet<ABWANTRAGINFO> ABWANTRAGINFO { get; set; }
        public virtual DbSet<ABWANTRAGTAG> ABWANTRAGTAG { get; set; }
        public virtual DbSet<ACCESS> ACCESS { get; set; }
        public virtual DbSet<ACCESSCLOSETIME> ACCESSCLOSETIME { get; set; }
        public virtual DbSet<ACCESSGROUP> ACCESSGROUP { get; set; }
        public virtual DbSet<ACCESSGROUPPROFILE> ACCESSGROUPPROFILE { get; set; }
        public virtual DbSet<ACCESSKEYMODE> ACCESSKEYMODE { get; set; }
        public virtual DbSet<ACCESSOPENTIME> ACCESSOPENTIME { get; set; }
        public virtual DbSet<ACCESSPROFILE> ACCESSPROFILE { get; set; }
        public virtual DbSet<ACCESSSTATE> ACCESSSTATE { get; set; }
        public virtual DbSet<ACPERSONGROUP> ACPERSONGROUP { get; set; }
        public virtual DbSet<ACPERSONGROUPPROFILE> ACPERSONGROUPPROFILE { get; set; }
        public virtual DbSet<ACPROFILE> ACPROFILE { get; set; }
        public virtual DbSet<AENDERUNGSLOG> AENDERUNGSLOG { get; set; }
        public virtual DbSet<ALARM> ALARM { get; set; }
        public virtual DbSet<ALARMBOOKING> ALARMBOOKING { get; set; }
        public virtual DbSet<ARCHIV> ARCHIV { get; set; }
        public virtual DbSet<ARCHIVPROJEKTSALDO> ARCHIVPROJEKTSALDO { get; set; }
        public virtual DbSet<ARCHIVSALDO> ARCHIVSALDO { get; set; }
        public virtual DbSet<AZART> AZART { get; set; }
        public virtual DbSet<AZKONTO> AZKONTO { get; set; }
        public virtual DbSet<AZPROFIL> AZPROFIL { get; set; }
        public virtual DbSet<AZZEIT> AZZEIT { get; set; }
        public virtual DbSet<BANKDATEN> BANKDATEN { get; set; }
        public virtual DbSet<BENUTZER> BENUTZER { get; set; }
        public virtual DbSet<BENUTZERGRUPPE> BENUTZERGRUPPE { get; set; }
        public virtual DbSet<BENUTZERNACHRICHT> BENUTZERNACHRICHT { get; set; }
        public virtual DbSet<BENUTZERRECHT> BENUTZERRECHT { get; set; }
        public virtual DbSet<BERUFSPROFIL> BERUFSPROFIL { get; set; }
        public virtual DbSet<BILLING> BILLING { get; set; }
        public virtual DbSet<BONOBOX> BONOBOX { get; set; }
        public virtual DbSet<BUCHUNG> BUCHUNG { get; set; }
        public virtual DbSet<BUCHUNG_BILD> BUCHUNG_BILD { get; set; }
        public virtual DbSet<BUCHUNGSART> BUCHUNGSART { get; set; }
        public virtual DbSet<DOKUMENT> DOKUMENT { get; set; }
        public virtual DbSet<DOORSTATE> DOORSTATE { get; set; }
        public virtual DbSet<ENDDEVICE> ENDDEVICE { get; set; }
        public virtual DbSet<FAHRZEUG> FAHRZEUG { get; set; }
        public virtual DbSet<FEIERTAG> FEIERTAG { get; set; }
        public virtual DbSet<FEIERTAGSPROFIL> FEIERTAGSPROFIL { get; set; }
        public virtual DbSet<FEIERTAGSZUWEISUNG> FEIERTAGSZUWEISUNG { get; set; }
        public virtual DbSet<FILTERMERKMAL> FILTERMERKMAL { get; set; }
        public virtual DbSet<FILTERPROFIL> FILTERPROFIL { get; set; }
        public virtual DbSet<FILTERZUWEISUNG> FILTERZUWEISUNG { get; set; }
        public virtual DbSet<FINANZAMT> FINANZAMT { get; set; }
        public virtual DbSet<FREEFIELD> FREEFIELD { get; set; }
        public virtual DbSet<FUNKTION> FUNKTION { get; set; }
        public virtual DbSet<GEHALT> GEHALT { get; set; }
        public virtual DbSet<GRUPPENRECHT> GRUPPENRECHT { get; set; }
        public virtual DbSet<INKONSISTENTINFO> INKONSISTENTINFO { get; set; }
        public virtual DbSet<JAHRESSALDO> JAHRESSALDO { get; set; }
        public virtual DbSet<KONTAKT> KONTAKT { get; set; }
        public virtual DbSet<KOSTENSTELLE> KOSTENSTELLE { get; set; }
        public virtual DbSet<LOCALE> LOCALE { get; set; }
        public virtual DbSet<MAANTRAGINFO> MAANTRAGINFO { get; set; }
        public virtual DbSet<MELDUNG> MELDUNG { get; set; }
        public virtual DbSet<MITARBEITER> MITARBEITER { get; set; }
        public virtual DbSet<MITARBEITERPROFILE> MITARBEITERPROFILE { get; set; }
        public virtual DbSet<MONATSSALDO> MONATSSALDO { get; set; }
        public virtual DbSet<MONATSSOLL> MONATSSOLL { get; set; }
        public virtual DbSet<MONATSUEBERTRAG> MONATSUEBERTRAG { get; set; }
        public virtual DbSet<NIEDERLASSUNG> NIEDERLASSUNG { get; set; }
        public virtual DbSet<NIEDERLASSUNGSZUWEISUNG> NIEDERLASSUNGSZUWEISUNG { get; set; }
        public virtual DbSet<OFFLINEKEY> OFFLINEKEY { get; set; }
        public virtual DbSet<PCTERMLIC> PCTERMLIC { get; set; }
        public virtual DbSet<PERMISSION> PERMISSION { get; set; }
        public virtual DbSet<PERMISSIONGROUP> PERMISSIONGROUP { get; set; }
        public virtual DbSet<PERMISSIONGROUPPROFILE> PERMISSIONGROUPPROFILE { get; set; }
        public virtual DbSet<PERSON> PERSON { get; set; }
        public virtual DbSet<PERSON_EX> PERSON_EX { get; set; }
        public virtual DbSet<POSITION> POSITION { get; set; }
        public virtual DbSet<PREFERENCES> PREFERENCES { get; set; }
        public virtual DbSet<PRODUKTREGISTRIERUNG> PRODUKTREGISTRIERUNG { get; set; }
        public virtual DbSet<PROJEKT> PROJEKT { get; set; }
        public virtual DbSet<PROJEKT_BUCHUNG> PROJEKT_BUCHUNG { get; set; }
        public virtual DbSet<PROJEKT_BUCHUNGSART> PROJEKT_BUCHUNGSART { get; set; }
        public virtual DbSet<PROJEKTZUWEISUNG> PROJEKTZUWEISUNG { get; set; }
        public virtual DbSet<RGBEREICH> RGBEREICH { get; set; }
        public virtual DbSet<RGDATENTYP> RGDATENTYP { get; set; }
        public virtual DbSet<RGPROFIL> RGPROFIL { get; set; }
        public virtual DbSet<RGREGELN> RGREGELN { get; set; }
        public virtual DbSet<RGSPALTE> RGSPALTE { get; set; }
        public virtual DbSet<SCHICHTERKPROFIL> SCHICHTERKPROFIL { get; set; }
        public virtual DbSet<SCHICHTERKZEIT> SCHICHTERKZEIT { get; set; }
        public virtual DbSet<SCHICHTPLANUNGPROFIL> SCHICHTPLANUNGPROFIL { get; set; }
        public virtual DbSet<SCHICHTPLANUNGWOCHEN> SCHICHTPLANUNGWOCHEN { get; set; }
        public virtual DbSet<STUNDENSAETZE> STUNDENSAETZE { get; set; }
        public virtual DbSet<TAETIGKEIT> TAETIGKEIT { get; set; }
        public virtual DbSet<TAGESINFO> TAGESINFO { get; set; }
        public virtual DbSet<TCCOLORS> TCCOLORS { get; set; }
        public virtual DbSet<URLAUB> URLAUB { get; set; }
        public virtual DbSet<VISITOR> VISITOR { get; set; }
        public virtual DbSet<ZUTRITTSPERSON> ZUTRITTSPERSON { get; set; }
        public virtual DbSet<ZZPROFIL> ZZPROFIL { get; set; }
        public virtual DbSet<ZZPROFILZUORDNUNG> ZZPROFILZUORDNUNG { get; set; }
        public virtual DbSet<ZZZEIT> ZZZEIT { get; set; }
    
        /// <summary>
        /// Runs the addLinkToNotRootGroup function import with two optional integers; for example
        /// addLinkToNotRootGroup(7, null) sends fktNo as 7 and fktNoOld as a database null typed
        /// int.
        /// </summary>
        public virtual int addLinkToNotRootGroup(Nullable<int> fktNo, Nullable<int> fktNoOld)
        {
            // A parameter built from the type alone has no value, so a missing argument reaches
            // the database as null; the type is still required because a null carries none for
            // Entity Framework to map.
            var fktNoParameter = fktNo.HasValue ?
                new ObjectParameter("fktNo", fktNo) :
                new ObjectParameter("fktNo", typeof(int));
    
            var fktNoOldParameter = fktNoOld.HasValue ?
                new ObjectParameter("fktNoOld", fktNoOld) :
                new ObjectParameter("fktNoOld", typeof(int));
    
            // The cast to IObjectContextAdapter reaches the ObjectContext under this DbContext,
            // since DbContext itself has no ExecuteFunction; the ObjectParameter names must match
            // the parameter names of the function import.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("addLinkToNotRootGroup", fktNoParameter, fktNoOldParameter);
        }
    
        /// <summary>
        /// Same pattern with a string second argument: only null counts as missing for pkeyName,
        /// and any other string is passed as a value.
        /// </summary>
        public virtual int addLinkToNotRootGroupPcTerminalGlobal(Nullable<int> fktNo, string pkeyName)
        {
            var fktNoParameter = fktNo.HasValue ?
                new ObjectParameter("fktNo", fktNo) :
                new ObjectParameter("fktNo", typeof(int));
    
            var pkeyNameParameter = pkeyName != null ?
                new ObjectParameter("pkeyName", pkeyName) :
                new ObjectParameter("pkeyName", typeof(string));
    
            // The returned count is what the database reports, which SQL Server gives as -1 when a
            // procedure suppresses row counts.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("addLinkToNotRootGroupPcTerminalGlobal", fktNoParameter, pkeyNameParameter);
        }
    
        /// <summary>
        /// Wraps the function import sp_alterdiagram; all four arguments are optional, and each
        /// falls back to a typed null of its own type.
        /// </summary>
        public virtual int sp_alterdiagram(string diagramname, Nullable<int> owner_id, Nullable<int> version, byte[] definition)
        {
            var diagramnameParameter = diagramname != null ?
                new ObjectParameter("diagramname", diagramname) :
                new ObjectParameter("diagramname", typeof(string));
    
            var owner_idParameter = owner_id.HasValue ?
                new ObjectParameter("owner_id", owner_id) :
                new ObjectParameter("owner_id", typeof(int));
    
            var versionParameter = version.HasValue ?
                new ObjectParameter("version", version) :
                new ObjectParameter("version", typeof(int));
    
            // byte[] is a reference type, so this null test, not HasValue, decides between the
            // value and a typed byte[] null.
            var definitionParameter = definition != null ?
                new ObjectParameter("definition", definition) :
                new ObjectParameter("definition", typeof(byte[]));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("sp_alterdiagram", diagramnameParameter, owner_idParameter, versionParameter, definitionParameter);
        }
    
        /// <summary>
        /// Wraps sp_creatediagram with the same four arguments and the same null handling as
        /// sp_alterdiagram above; only the function import name differs.
        /// </summary>
        public virtual int sp_creatediagram(string diagramname, Nullable<int> owner_id, Nullable<int> version, byte[] definition)
        {
            var diagramnameParameter = diagramname != null ?
                new ObjectParameter("diagramname", diagramname) :
                new ObjectParameter("diagramname", typeof(string));
    
            var owner_idParameter = owner_id.HasValue ?
                new ObjectParameter("owner_id", owner_id) :
                new ObjectParameter("owner_id", typeof(int));
    
            var versionParameter = version.HasValue ?
                new ObjectParameter("version", version) :
                new ObjectParameter("version", typeof(int));
    
            var definitionParameter = definition != null ?
                new ObjectParameter("definition", definition) :
                new ObjectParameter("definition", typeof(byte[]));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("sp_creatediagram", diagramnameParameter, owner_idParameter, versionParameter, definitionParameter);
        }
    
        /// <summary>
        /// Wraps sp_dropdiagram with a name and an optional owner_id; a null owner_id is sent as a
        /// typed int null.
        /// </summary>
        public virtual int sp_dropdiagram(string diagramname, Nullable<int> owner_id)
        {
            var diagramnameParameter = diagramname != null ?
                new ObjectParameter("diagramname", diagramname) :
                new ObjectParameter("diagramname", typeof(string));
    
            var owner_idParameter = owner_id.HasValue ?
                new ObjectParameter("owner_id", owner_id) :
                new ObjectParameter("owner_id", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("sp_dropdiagram", diagramnameParameter, owner_idParameter);
        }
    
        /// <summary>
        /// Wraps sp_renamediagram; each of the three arguments that arrives as null is sent as a
        /// typed null of its own type.
        /// </summary>
        public virtual int sp_renamediagram(string diagramname, Nullable<int> owner_id, string new_diagramname)
        {
            var diagramnameParameter = diagramname != null ?
                new ObjectParameter("diagramname", diagramname) :
                new ObjectParameter("diagramname", typeof(string));
    
            var owner_idParameter = owner_id.HasValue ?
                new ObjectParameter("owner_id", owner_id) :
                new ObjectParameter("owner_id", typeof(int));
    
            var new_diagramnameParameter = new_diagramname != null ?
                new ObjectParameter("new_diagramname", new_diagramname) :
                new ObjectParameter("new_diagramname", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("sp_renamediagram", diagramnameParameter, owner_idParameter, new_diagramnameParameter);
        }
    
        /// <summary>
        /// With no arguments, only the function import name is passed, and ExecuteFunction's
        /// parameter array stays empty.
        /// </summary>
        public virtual int sp_upgraddiagrams()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("sp_upgraddiagrams");
        }

        /// <summary>
        /// Lets callers pass a connection string or a name= form directly; the string must still
        /// supply mapping metadata, or the first use reaches OnModelCreating and throws.
        /// </summary>
        public TIMECOLLEntities(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }
    }
}
