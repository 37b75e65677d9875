/*
 * Gives the program an Entity Framework 6 database-first context whose model is read from mapping
 * metadata named by a configured connection string, never built from the entity classes. Each
 * public DbSet property exposes one entity type for LINQ queries, inserts and deletes. All sets on
 * one instance share a single change tracker, so entities loaded through one property and edited
 * through another are written together by one SaveChanges call. DbContext is not thread-safe, so
 * an instance should serve one thread at a time and be disposed afterwards to release its
 * connection.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class TIMECARDEntities : DbContext
    {
        /// <summary>
        /// The "name=" prefix makes EF look up a connection string called TIMECARDEntities in the
        /// application or web config file, and throw if it is missing rather than falling back to a
        /// database chosen by convention. For this model that entry has to be an EntityClient
        /// string whose metadata part points at the mapping resources. A plain provider string
        /// makes EF switch to Code First, which ends in the exception thrown by OnModelCreating
        /// below. Every instance created through this parameterless constructor uses that same
        /// named connection.
        /// </summary>
        public TIMECARDEntities() : base("name=TIMECARDEntities")
        {
        }
    
        /// <summary>
        /// EF calls this override only when it has to build the model from code. That happens when
        /// the connection string carries no model metadata, so with a correct database-first
        /// connection string this body is never reached.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing UnintentionalCodeFirstException stops EF from inferring a model from the
            // entity classes, which could differ silently from the real schema. The failure
            // surfaces at the first query or save, not at construction.
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// When the context is constructed, EF6 assigns every DbSet property that has a public
        /// setter, so these properties are not null on a fresh instance. Removing a setter or
        /// making it private leaves that property null. The properties are virtual so that a
        /// subclass or a mocking library can substitute in-memory sets for tests.
        /// </summary>
        public virtual DbSet<C__RefactorLog> C__RefactorLog { get; set; }
        /// <summary>
        /// The sets are grouped by name prefix: lltbl first, then ltbl, tbl and finally e. Each
        /// property has the same name as its entity type. The table it reads comes from the mapping
        /// metadata, so renaming a property alone does not change which table it reads.
        /// </summary>
        public virtual DbSet<lltblABSENCE_SUBSYSTEMS> lltblABSENCE_SUBSYSTEMS { get; set; }
        public virtual DbSet<lltblPROJECT_DEVICES> lltblPROJECT_DEVICES { get; set; }
        public virtual DbSet<lltblPROJECT_SUBSYSTEMS> lltblPROJECT_SUBSYSTEMS { get; set; }
        public virtual DbSet<lltblUSER_SUBSYSTEMS> lltblUSER_SUBSYSTEMS { get; set; }
        public virtual DbSet<lltblWORKOPERATION_SUBSYSTEMS> lltblWORKOPERATION_SUBSYSTEMS { get; set; }
        /// <summary>
        /// Queries started from any of these sets are LINQ to Entities expressions, translated to
        /// SQL only when they are enumerated, for example by ToList or First. A method EF cannot
        /// translate throws NotSupportedException at that point, not where the query is written.
        /// </summary>
        public virtual DbSet<ltblAC_PROFILE> ltblAC_PROFILE { get; set; }
        public virtual DbSet<ltblACCESS_PIN> ltblACCESS_PIN { get; set; }
        public virtual DbSet<ltblCALC_EXT_ABSENCE> ltblCALC_EXT_ABSENCE { get; set; }
        public virtual DbSet<ltblCALC_EXT_CALCULATION> ltblCALC_EXT_CALCULATION { get; set; }
        public virtual DbSet<ltblCALC_EXT_PROJECT> ltblCALC_EXT_PROJECT { get; set; }
        public virtual DbSet<ltblCORRAPP_BOOKING> ltblCORRAPP_BOOKING { get; set; }
        public virtual DbSet<ltblCORRAPP_BREAKRULE> ltblCORRAPP_BREAKRULE { get; set; }
        public virtual DbSet<ltblCORRAPP_EVALUATION> ltblCORRAPP_EVALUATION { get; set; }
        public virtual DbSet<ltblCORRAPP_WORKING_PROFILE> ltblCORRAPP_WORKING_PROFILE { get; set; }
        /// <summary>
        /// Find looks first among entities this context already tracks and queries the database
        /// only on a miss. Two Find calls for the same key on one instance therefore return the
        /// same object, even if the row changed in between.
        /// </summary>
        public virtual DbSet<ltblDAILY_ABSENCES> ltblDAILY_ABSENCES { get; set; }
        public virtual DbSet<ltblDAILY_COREVIOLATION> ltblDAILY_COREVIOLATION { get; set; }
        public virtual DbSet<ltblDAILY_INCONSISTENT> ltblDAILY_INCONSISTENT { get; set; }
        public virtual DbSet<ltblDAILY_PROJECTS> ltblDAILY_PROJECTS { get; set; }
        public virtual DbSet<ltblDAILY_SURCHARGES> ltblDAILY_SURCHARGES { get; set; }
        public virtual DbSet<ltblDAILY_TIMEVIOLATION> ltblDAILY_TIMEVIOLATION { get; set; }
        public virtual DbSet<ltblGROUP_MESSAGEPROFILE> ltblGROUP_MESSAGEPROFILE { get; set; }
        public virtual DbSet<ltblILLNESS_MESSAGE> ltblILLNESS_MESSAGE { get; set; }
        public virtual DbSet<ltblILLNESS_STATE> ltblILLNESS_STATE { get; set; }
        public virtual DbSet<ltblMAIL_ATTACHMENT> ltblMAIL_ATTACHMENT { get; set; }
        public virtual DbSet<ltblMAIL_HISTORY> ltblMAIL_HISTORY { get; set; }
        public virtual DbSet<ltblMAIL_RECEIVER> ltblMAIL_RECEIVER { get; set; }
        public virtual DbSet<ltblNOTIFICATION_EMAIL> ltblNOTIFICATION_EMAIL { get; set; }
        public virtual DbSet<ltblNOTIFICATION_HISTORY> ltblNOTIFICATION_HISTORY { get; set; }
        public virtual DbSet<ltblPERSON_APPLICATIONGROUPS> ltblPERSON_APPLICATIONGROUPS { get; set; }
        public virtual DbSet<ltblPERSON_GROUPS> ltblPERSON_GROUPS { get; set; }
        public virtual DbSet<ltblPERSON_MESSAGEPROFILE> ltblPERSON_MESSAGEPROFILE { get; set; }
        public virtual DbSet<ltblREPORTPERMISSION> ltblREPORTPERMISSION { get; set; }
        /// <summary>
        /// Entities returned by an ordinary query are tracked. Adding AsNoTracking to a set's query
        /// skips tracking for read-only lists and returns new objects on every run, but edits made
        /// to those objects are not saved by SaveChanges.
        /// </summary>
        public virtual DbSet<ltblSCHEDULE_BIT> ltblSCHEDULE_BIT { get; set; }
        public virtual DbSet<ltblSCHEDULE_CALCULATION> ltblSCHEDULE_CALCULATION { get; set; }
        public virtual DbSet<ltblSCHEDULE_DECIMAL> ltblSCHEDULE_DECIMAL { get; set; }
        public virtual DbSet<ltblSCHEDULE_HOURLYRATE> ltblSCHEDULE_HOURLYRATE { get; set; }
        public virtual DbSet<ltblSCHEDULE_INT> ltblSCHEDULE_INT { get; set; }
        public virtual DbSet<ltblSCHEDULE_LEAVE> ltblSCHEDULE_LEAVE { get; set; }
        public virtual DbSet<ltblSCHEDULE_STRING> ltblSCHEDULE_STRING { get; set; }
        public virtual DbSet<ltblTREC_PROFILE_WP_RECOGNITION> ltblTREC_PROFILE_WP_RECOGNITION { get; set; }
        public virtual DbSet<ltblUSERPROFILE_FUNCTION> ltblUSERPROFILE_FUNCTION { get; set; }
        public virtual DbSet<ltblWAGEEXPORT_ABSENCE> ltblWAGEEXPORT_ABSENCE { get; set; }
        public virtual DbSet<ltblWAGEEXPORT_CALCULATION> ltblWAGEEXPORT_CALCULATION { get; set; }
        public virtual DbSet<ltblWAGEEXPORT_PERSON_GROUP> ltblWAGEEXPORT_PERSON_GROUP { get; set; }
        /// <summary>
        /// Add only marks the entity as Added in the shared tracker. Nothing is written until
        /// SaveChanges, which sends all pending inserts, updates and deletes from every set inside
        /// one transaction and rolls them all back together if any statement fails.
        /// </summary>
        public virtual DbSet<tblABSAPP> tblABSAPP { get; set; }
        public virtual DbSet<tblABSAPP_BOOKING> tblABSAPP_BOOKING { get; set; }
        public virtual DbSet<tblABSAPP_DETAILS> tblABSAPP_DETAILS { get; set; }
        public virtual DbSet<tblABSAPP_HISTORY> tblABSAPP_HISTORY { get; set; }
        public virtual DbSet<tblABSENCE> tblABSENCE { get; set; }
        public virtual DbSet<tblABSENCE_AUTO_RESPONDER> tblABSENCE_AUTO_RESPONDER { get; set; }
        public virtual DbSet<tblABSENCE_BOOKING> tblABSENCE_BOOKING { get; set; }
        public virtual DbSet<tblAC_ACCESS> tblAC_ACCESS { get; set; }
        public virtual DbSet<tblAC_ACCESSGROUP> tblAC_ACCESSGROUP { get; set; }
        public virtual DbSet<tblAC_BOOKING> tblAC_BOOKING { get; set; }
        public virtual DbSet<tblAC_PERMISSION> tblAC_PERMISSION { get; set; }
        public virtual DbSet<tblAC_PERMISSIONGROUP> tblAC_PERMISSIONGROUP { get; set; }
        public virtual DbSet<tblAC_PERSON> tblAC_PERSON { get; set; }
        public virtual DbSet<tblAC_PROFILENAME> tblAC_PROFILENAME { get; set; }
        public virtual DbSet<tblACCESS_KEY> tblACCESS_KEY { get; set; }
        public virtual DbSet<tblADDRESS> tblADDRESS { get; set; }
        public virtual DbSet<tblAPPLICATION_MESSAGE_NOTIFICATION_LIST> tblAPPLICATION_MESSAGE_NOTIFICATION_LIST { get; set; }
        public virtual DbSet<tblAPPLICATIONMESSAGE> tblAPPLICATIONMESSAGE { get; set; }
        public virtual DbSet<tblAUTO_RESPONDER> tblAUTO_RESPONDER { get; set; }
        /// <summary>
        /// Remove needs an entity that this instance tracks. Passing one loaded by another context
        /// or built by hand throws InvalidOperationException unless it is attached first.
        /// </summary>
        public virtual DbSet<tblBOOKING> tblBOOKING { get; set; }
        public virtual DbSet<tblBOOKING_EVAL> tblBOOKING_EVAL { get; set; }
        public virtual DbSet<tblBOOKING_EXT> tblBOOKING_EXT { get; set; }
        public virtual DbSet<tblBOOKING_HISTORY> tblBOOKING_HISTORY { get; set; }
        public virtual DbSet<tblBREAKTIME> tblBREAKTIME { get; set; }
        public virtual DbSet<tblCALC_ACC_BALANCE> tblCALC_ACC_BALANCE { get; set; }
        public virtual DbSet<tblCALC_ACC_PERIOD> tblCALC_ACC_PERIOD { get; set; }
        public virtual DbSet<tblCALC_ACCOUNT> tblCALC_ACCOUNT { get; set; }
        public virtual DbSet<tblCALC_PERIOD_BALANCE> tblCALC_PERIOD_BALANCE { get; set; }
        public virtual DbSet<tblCALCULATION> tblCALCULATION { get; set; }
        public virtual DbSet<tblCALCULATION_OUT> tblCALCULATION_OUT { get; set; }
        public virtual DbSet<tblCALENDAR_ADDRESS> tblCALENDAR_ADDRESS { get; set; }
        public virtual DbSet<tblCALL_NUMBER> tblCALL_NUMBER { get; set; }
        public virtual DbSet<tblCLASS> tblCLASS { get; set; }
        public virtual DbSet<tblCORRAPP> tblCORRAPP { get; set; }
        public virtual DbSet<tblCORRAPP_HISTORY> tblCORRAPP_HISTORY { get; set; }
        public virtual DbSet<tblDAILY_BALANCE> tblDAILY_BALANCE { get; set; }
        public virtual DbSet<tblDATEV_LOG> tblDATEV_LOG { get; set; }
        public virtual DbSet<tblDEPUTY> tblDEPUTY { get; set; }
        public virtual DbSet<tblDEPUTY_HISTORY> tblDEPUTY_HISTORY { get; set; }
        public virtual DbSet<tblDEVICE> tblDEVICE { get; set; }
        public virtual DbSet<tblDEVICE_AC_SETTINGS> tblDEVICE_AC_SETTINGS { get; set; }
        public virtual DbSet<tblDEVICE_COMMAND> tblDEVICE_COMMAND { get; set; }
        public virtual DbSet<tblDEVICE_DIRECT> tblDEVICE_DIRECT { get; set; }
        public virtual DbSet<tblDEVICE_DISPLAYLINE> tblDEVICE_DISPLAYLINE { get; set; }
        public virtual DbSet<tblDEVICE_LICENSING> tblDEVICE_LICENSING { get; set; }
        public virtual DbSet<tblDEVICE_SELTAVIA> tblDEVICE_SELTAVIA { get; set; }
        public virtual DbSet<tblDEVICE_TSERVER> tblDEVICE_TSERVER { get; set; }
        public virtual DbSet<tblEMAIL> tblEMAIL { get; set; }
        public virtual DbSet<tblEMP_ENTRY_HISTORY> tblEMP_ENTRY_HISTORY { get; set; }
        /// <summary>
        /// When SaveChanges fails, for example on a constraint violation, it throws
        /// DbUpdateException and leaves the tracked entities in their pending states. Calling it
        /// again on the same instance resends the same changes, so the instance is usually
        /// discarded after such an error.
        /// </summary>
        public virtual DbSet<tblEMPLOYEE> tblEMPLOYEE { get; set; }
        public virtual DbSet<tblEXPORTNO_PERSON> tblEXPORTNO_PERSON { get; set; }
        public virtual DbSet<tblFILEATTACHMENT> tblFILEATTACHMENT { get; set; }
        public virtual DbSet<tblFILTER> tblFILTER { get; set; }
        public virtual DbSet<tblFILTER_ATTRIBUTE> tblFILTER_ATTRIBUTE { get; set; }
        public virtual DbSet<tblFREE_FIELD> tblFREE_FIELD { get; set; }
        public virtual DbSet<tblFREEFIELD_ABSENCE> tblFREEFIELD_ABSENCE { get; set; }
        public virtual DbSet<tblFREEFIELD_CALCULATION> tblFREEFIELD_CALCULATION { get; set; }
        public virtual DbSet<tblFREEFIELD_GROUP> tblFREEFIELD_GROUP { get; set; }
        public virtual DbSet<tblFREEFIELD_INSTALLATION> tblFREEFIELD_INSTALLATION { get; set; }
        public virtual DbSet<tblFREEFIELD_PERSON> tblFREEFIELD_PERSON { get; set; }
        public virtual DbSet<tblFREEFIELD_PROJECT> tblFREEFIELD_PROJECT { get; set; }
        public virtual DbSet<tblFREEFIELD_SURCHARGE> tblFREEFIELD_SURCHARGE { get; set; }
        public virtual DbSet<tblFREEFIELD_WORKING_PROFILE> tblFREEFIELD_WORKING_PROFILE { get; set; }
        public virtual DbSet<tblFREEFIELD_WORKOPERATION> tblFREEFIELD_WORKOPERATION { get; set; }
        public virtual DbSet<tblGROUP> tblGROUP { get; set; }
        public virtual DbSet<tblHOLIDAY> tblHOLIDAY { get; set; }
        public virtual DbSet<tblHOLIDAY_PROFILE> tblHOLIDAY_PROFILE { get; set; }
        public virtual DbSet<tblILLNESS> tblILLNESS { get; set; }
        public virtual DbSet<tblILLNESS_BOOKING> tblILLNESS_BOOKING { get; set; }
        public virtual DbSet<tblINC_MSG_PROFILE> tblINC_MSG_PROFILE { get; set; }
        public virtual DbSet<tblMAIL> tblMAIL { get; set; }
        public virtual DbSet<tblMAIL_TEMPLATE> tblMAIL_TEMPLATE { get; set; }
        public virtual DbSet<tblMESSAGEPROFILE> tblMESSAGEPROFILE { get; set; }
        public virtual DbSet<tblMESSAGEPROFILESPECIALLIST> tblMESSAGEPROFILESPECIALLIST { get; set; }
        public virtual DbSet<tblNOTIFICATION> tblNOTIFICATION { get; set; }
        public virtual DbSet<tblNOTIFICATION_EVENT> tblNOTIFICATION_EVENT { get; set; }
        public virtual DbSet<tblNOTIFICATION_SCHEDULE> tblNOTIFICATION_SCHEDULE { get; set; }
        public virtual DbSet<tblNOTIFICATION_TEXT> tblNOTIFICATION_TEXT { get; set; }
        /// <summary>
        /// Include on a query loads related entities in the same round trip by navigation path.
        /// Without it, related data arrives later only if lazy loading is enabled on the context
        /// and the entity classes allow proxies, and each such access costs its own query.
        /// </summary>
        public virtual DbSet<tblPERSON> tblPERSON { get; set; }
        public virtual DbSet<tblPERSON_RELATED_TASK> tblPERSON_RELATED_TASK { get; set; }
        public virtual DbSet<tblPERSONMESSAGE> tblPERSONMESSAGE { get; set; }
        public virtual DbSet<tblPOSTCODE> tblPOSTCODE { get; set; }
        public virtual DbSet<tblPROJECT> tblPROJECT { get; set; }
        public virtual DbSet<tblPROJECT_BOOKING> tblPROJECT_BOOKING { get; set; }
        public virtual DbSet<tblRANGETIME> tblRANGETIME { get; set; }
        public virtual DbSet<tblREGION> tblREGION { get; set; }
        public virtual DbSet<tblREPORT_XTRA_STORAGE> tblREPORT_XTRA_STORAGE { get; set; }
        public virtual DbSet<tblSCHEDULE> tblSCHEDULE { get; set; }
        public virtual DbSet<tblSCHEDULE_MULTIPLE> tblSCHEDULE_MULTIPLE { get; set; }
        public virtual DbSet<tblSCHEDULED_MAIL> tblSCHEDULED_MAIL { get; set; }
        public virtual DbSet<tblSCHEDULED_REPORT> tblSCHEDULED_REPORT { get; set; }
        public virtual DbSet<tblSCHEDULED_SYS_TASK> tblSCHEDULED_SYS_TASK { get; set; }
        public virtual DbSet<tblSCHEDULED_TASK> tblSCHEDULED_TASK { get; set; }
        public virtual DbSet<tblSCHEDULEDUPDATES> tblSCHEDULEDUPDATES { get; set; }
        public virtual DbSet<tblSHADOW_BOOKING> tblSHADOW_BOOKING { get; set; }
        public virtual DbSet<tblSHIFTWORK_PROFILE> tblSHIFTWORK_PROFILE { get; set; }
        public virtual DbSet<tblSHIFTWORK_WEEK> tblSHIFTWORK_WEEK { get; set; }
        public virtual DbSet<tblSUBDEVICE> tblSUBDEVICE { get; set; }
        public virtual DbSet<tblSUPERVISOR> tblSUPERVISOR { get; set; }
        public virtual DbSet<tblSURCHARGE> tblSURCHARGE { get; set; }
        public virtual DbSet<tblSYSTEM_BOOKING> tblSYSTEM_BOOKING { get; set; }
        public virtual DbSet<tblSYSTEM_EVALUATING> tblSYSTEM_EVALUATING { get; set; }
        public virtual DbSet<tblTREC_PROFILE> tblTREC_PROFILE { get; set; }
        /// <summary>
        /// Local returns, without querying the database, only the entities this instance already
        /// tracks for that set. It includes added entities that are not yet saved and leaves out
        /// entities marked for deletion.
        /// </summary>
        public virtual DbSet<tblUSER> tblUSER { get; set; }
        public virtual DbSet<tblUSER_HISTORY> tblUSER_HISTORY { get; set; }
        public virtual DbSet<tblUSER_TOTP> tblUSER_TOTP { get; set; }
        public virtual DbSet<tblUSERPROFILE> tblUSERPROFILE { get; set; }
        public virtual DbSet<tblUSERSETTINGS> tblUSERSETTINGS { get; set; }
        public virtual DbSet<tblVISITOR> tblVISITOR { get; set; }
        public virtual DbSet<tblWAGEEXPORTCLIENT> tblWAGEEXPORTCLIENT { get; set; }
        public virtual DbSet<tblWAGEEXPORTFILES> tblWAGEEXPORTFILES { get; set; }
        public virtual DbSet<tblWAGEEXPORTPARAMETER> tblWAGEEXPORTPARAMETER { get; set; }
        public virtual DbSet<tblWAGEEXPORTPROFILE> tblWAGEEXPORTPROFILE { get; set; }
        public virtual DbSet<tblWORK_OPERATIONS> tblWORK_OPERATIONS { get; set; }
        public virtual DbSet<tblWORKING_DAY> tblWORKING_DAY { get; set; }
        public virtual DbSet<tblWORKING_PROFILE> tblWORKING_PROFILE { get; set; }
        public virtual DbSet<tblWORKING_PROFILE_RECOGNITION> tblWORKING_PROFILE_RECOGNITION { get; set; }
        public virtual DbSet<tblWP_RECOGNITION_RANGETIME> tblWP_RECOGNITION_RANGETIME { get; set; }
        /// <summary>
        /// From here the tbl sets no longer follow alphabetical order. The order of the properties
        /// has no effect on mapping or on which table each set reads.
        /// </summary>
        public virtual DbSet<tblLOG> tblLOG { get; set; }
        public virtual DbSet<tblBILLING> tblBILLING { get; set; }
        public virtual DbSet<tblDBLOGIN_3RD> tblDBLOGIN_3RD { get; set; }
        public virtual DbSet<tblDBSAVES> tblDBSAVES { get; set; }
        public virtual DbSet<tblEVENTLOG> tblEVENTLOG { get; set; }
        public virtual DbSet<tblEVENTLOG_LINKTABLES> tblEVENTLOG_LINKTABLES { get; set; }
        public virtual DbSet<tblFUNCTION> tblFUNCTION { get; set; }
        public virtual DbSet<tblLANGUAGE> tblLANGUAGE { get; set; }
        public virtual DbSet<tblLICENSE> tblLICENSE { get; set; }
        public virtual DbSet<tblLICENSETOKEN> tblLICENSETOKEN { get; set; }
        public virtual DbSet<tblPARTNER> tblPARTNER { get; set; }
        public virtual DbSet<tblREGISTRATIONDATA> tblREGISTRATIONDATA { get; set; }
        public virtual DbSet<tblSETTINGS> tblSETTINGS { get; set; }
        public virtual DbSet<tblSYSTEM_STATE> tblSYSTEM_STATE { get; set; }
        public virtual DbSet<tblLOGON_HISTORY> tblLOGON_HISTORY { get; set; }
        /// <summary>
        /// The e-prefixed sets are ordinary entity sets like the others. They accept the same
        /// queries, inserts and deletes, and nothing in this class makes them read-only.
        /// </summary>
        public virtual DbSet<eAbsAppActionType> eAbsAppActionType { get; set; }
        public virtual DbSet<eAbsAppTimeType> eAbsAppTimeType { get; set; }
        public virtual DbSet<eAbsAppType> eAbsAppType { get; set; }
        public virtual DbSet<eAbsenceReplaceTimeState> eAbsenceReplaceTimeState { get; set; }
        public virtual DbSet<eAbsenceType> eAbsenceType { get; set; }
        public virtual DbSet<eAccessKeyState> eAccessKeyState { get; set; }
        public virtual DbSet<eAccessKeyType> eAccessKeyType { get; set; }
        public virtual DbSet<eApplicationMsgModuleType> eApplicationMsgModuleType { get; set; }
        public virtual DbSet<eAUState> eAUState { get; set; }
        public virtual DbSet<eBookingDuration> eBookingDuration { get; set; }
        public virtual DbSet<eBookingType> eBookingType { get; set; }
        public virtual DbSet<eBreakTime> eBreakTime { get; set; }
        public virtual DbSet<eCalcExtPeriodValue> eCalcExtPeriodValue { get; set; }
        public virtual DbSet<eCalcOutputFormat> eCalcOutputFormat { get; set; }
        public virtual DbSet<eCalculationTargetType> eCalculationTargetType { get; set; }
        public virtual DbSet<eCalculationType> eCalculationType { get; set; }
        public virtual DbSet<eCalendarAddressType> eCalendarAddressType { get; set; }
        public virtual DbSet<eCoreViolation> eCoreViolation { get; set; }
        public virtual DbSet<eCorrAppType> eCorrAppType { get; set; }
        public virtual DbSet<eDateFormat> eDateFormat { get; set; }
        public virtual DbSet<eDeviceInterface> eDeviceInterface { get; set; }
        public virtual DbSet<eDeviceType> eDeviceType { get; set; }
        public virtual DbSet<eEventLogAction> eEventLogAction { get; set; }
        public virtual DbSet<eEventType> eEventType { get; set; }
        public virtual DbSet<eFileAttachmentType> eFileAttachmentType { get; set; }
        public virtual DbSet<eFilterAttributeType> eFilterAttributeType { get; set; }
        public virtual DbSet<eFilterType> eFilterType { get; set; }
        public virtual DbSet<eFreeFieldDataType> eFreeFieldDataType { get; set; }
        public virtual DbSet<eFreeFieldType> eFreeFieldType { get; set; }
        public virtual DbSet<eHolidayDenominationType> eHolidayDenominationType { get; set; }
        public virtual DbSet<eHolidayType> eHolidayType { get; set; }
        public virtual DbSet<eIllnessState> eIllnessState { get; set; }
        public virtual DbSet<eInconsistent> eInconsistent { get; set; }
        public virtual DbSet<eLeaveStarting> eLeaveStarting { get; set; }
        public virtual DbSet<eLeaveType> eLeaveType { get; set; }
        public virtual DbSet<eLicenceType> eLicenceType { get; set; }
        public virtual DbSet<eMailAddressType> eMailAddressType { get; set; }
        public virtual DbSet<eMailGender> eMailGender { get; set; }
        public virtual DbSet<eMailState> eMailState { get; set; }
        public virtual DbSet<eMailTemplate> eMailTemplate { get; set; }
        public virtual DbSet<eMailType> eMailType { get; set; }
        public virtual DbSet<eMessageCategory> eMessageCategory { get; set; }
        public virtual DbSet<eMessageState> eMessageState { get; set; }
        public virtual DbSet<eMessageType> eMessageType { get; set; }
        public virtual DbSet<eNotificationType> eNotificationType { get; set; }
        public virtual DbSet<ePeriodType> ePeriodType { get; set; }
        public virtual DbSet<eRangeTime> eRangeTime { get; set; }
        public virtual DbSet<eRegistrationDataType> eRegistrationDataType { get; set; }
        public virtual DbSet<eReportClass> eReportClass { get; set; }
        public virtual DbSet<eScheduleTask> eScheduleTask { get; set; }
        public virtual DbSet<eSendMsgMask> eSendMsgMask { get; set; }
        public virtual DbSet<eSubDeviceType> eSubDeviceType { get; set; }
        /// <summary>
        /// Every type used through a property here or through Set&lt;T&gt;() has to exist in the
        /// mapping metadata. A DbSet for a type the model does not contain throws
        /// InvalidOperationException the first time it is queried or added to.
        /// </summary>
        public virtual DbSet<eSubSystem> eSubSystem { get; set; }
    }
}
