/*
 * Extends the TIMECARDEntities Entity Framework 6 context with entity sets for lookup tables and
 * database views, and with wrappers for table-valued functions in the model's TIMECARDEntities
 * namespace. Each wrapper turns its arguments into ObjectParameter objects, sending NULL when an
 * argument is missing. It then hands them, with an Entity SQL call text, to
 * ObjectContext.CreateQuery. The result is a deferred IQueryable: nothing reaches the database
 * until it is enumerated, and further LINQ operators compose into the same query. The DbFunction
 * attributes also let the methods appear inside LINQ to Entities expressions, where the call is
 * translated rather than run.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Objects;
using System.Linq;

namespace Brabenia.TimeCard.EntityFramework
{
    public partial class TIMECARDEntities : DbContext
    {
        /// <summary>
        /// DbContext fills every public DbSet property that has a setter when the context is
        /// constructed, so these need no explicit initialization. Being virtual, they can be
        /// overridden by test doubles or derived contexts. These properties join those declared in
        /// the other parts of this partial class, so reusing a property name in another part would
        /// not compile.
        /// </summary>
        public virtual DbSet<eSupervisorType> eSupervisorType { get; set; }
        public virtual DbSet<eSurchargeCalculation> eSurchargeCalculation { get; set; }
        public virtual DbSet<eSurchargeType> eSurchargeType { get; set; }
        public virtual DbSet<eSeltaViaCommuType> eSeltaViaCommuType { get; set; }
        public virtual DbSet<eTimeInterval> eTimeInterval { get; set; }
        public virtual DbSet<eTimeIntervalType> eTimeIntervalType { get; set; }
        public virtual DbSet<eTimeViolation> eTimeViolation { get; set; }
        public virtual DbSet<eWageExportFormat> eWageExportFormat { get; set; }
        public virtual DbSet<eWageExportTimeType> eWageExportTimeType { get; set; }
        public virtual DbSet<eWageExportType> eWageExportType { get; set; }
        public virtual DbSet<eWeekDay> eWeekDay { get; set; }
        public virtual DbSet<eWeekDayMask> eWeekDayMask { get; set; }
        public virtual DbSet<eWorkingTargetType> eWorkingTargetType { get; set; }
        public virtual DbSet<SuperiorSubordinateRuleType> SuperiorSubordinateRuleType { get; set; }
        /// <summary>
        /// Each of these sets maps to the model type of the same name and is queried like any table
        /// set. Whether changes saved through one reach the database depends on how that type is
        /// mapped in the model.
        /// </summary>
        public virtual DbSet<viewABSAPP_ALL_WITH_F_REJECTED_APPROVED> viewABSAPP_ALL_WITH_F_REJECTED_APPROVED { get; set; }
        public virtual DbSet<viewABSAPP_ALL_WITH_NF_CREATED_EDITED> viewABSAPP_ALL_WITH_NF_CREATED_EDITED { get; set; }
        public virtual DbSet<viewABSAPP_ALL_WITH_NOT_FINISHED> viewABSAPP_ALL_WITH_NOT_FINISHED { get; set; }
        public virtual DbSet<viewABSAPP_BOOKING_COMPLETED> viewABSAPP_BOOKING_COMPLETED { get; set; }
        public virtual DbSet<viewABSAPP_BOOKING_TEMPORARY> viewABSAPP_BOOKING_TEMPORARY { get; set; }
        public virtual DbSet<viewABSAPP_LAST_HISTORY> viewABSAPP_LAST_HISTORY { get; set; }
        public virtual DbSet<viewABSENCE_BOOKING_ALL> viewABSENCE_BOOKING_ALL { get; set; }
        public virtual DbSet<viewABSENCE_BOOKING_APP> viewABSENCE_BOOKING_APP { get; set; }
        public virtual DbSet<viewABSENCE_BOOKING_DIRECT> viewABSENCE_BOOKING_DIRECT { get; set; }
        public virtual DbSet<viewABSENCE_BOOKING_ILL> viewABSENCE_BOOKING_ILL { get; set; }
        public virtual DbSet<viewABSENCE_CALCULATION> viewABSENCE_CALCULATION { get; set; }
        public virtual DbSet<viewAccessType> viewAccessType { get; set; }
        public virtual DbSet<viewACPERSON> viewACPERSON { get; set; }
        public virtual DbSet<viewBOOKING_WITH_COMMENT> viewBOOKING_WITH_COMMENT { get; set; }
        public virtual DbSet<viewCALC_ACC_WITH_SCHEDULE> viewCALC_ACC_WITH_SCHEDULE { get; set; }
        public virtual DbSet<viewCALC_ACC_WITH_SCHEDULE_INDV> viewCALC_ACC_WITH_SCHEDULE_INDV { get; set; }
        public virtual DbSet<viewCALC_ACCOUNT> viewCALC_ACCOUNT { get; set; }
        public virtual DbSet<viewCALC_ACCOUNT_CURRENT> viewCALC_ACCOUNT_CURRENT { get; set; }
        public virtual DbSet<viewCALC_ACCOUNT_WITH_NAME> viewCALC_ACCOUNT_WITH_NAME { get; set; }
        public virtual DbSet<viewCORRAPP_LAST_HISTORY> viewCORRAPP_LAST_HISTORY { get; set; }
        public virtual DbSet<viewCURR_TREC_CALCULATION> viewCURR_TREC_CALCULATION { get; set; }
        public virtual DbSet<viewCurrentSUPERVISORWithSubordinated> viewCurrentSUPERVISORWithSubordinated { get; set; }
        public virtual DbSet<viewDAILY_ABSENCES> viewDAILY_ABSENCES { get; set; }
        public virtual DbSet<viewDAILY_BALANCE> viewDAILY_BALANCE { get; set; }
        public virtual DbSet<viewDAILY_BALANCE_WITH_ABS_ZN> viewDAILY_BALANCE_WITH_ABS_ZN { get; set; }
        public virtual DbSet<viewDAILY_COREVIOLATION> viewDAILY_COREVIOLATION { get; set; }
        public virtual DbSet<viewDAILY_INCONSISTENT> viewDAILY_INCONSISTENT { get; set; }
        public virtual DbSet<viewDAILY_PROJECTS> viewDAILY_PROJECTS { get; set; }
        public virtual DbSet<viewDEPARTMENT> viewDEPARTMENT { get; set; }
        public virtual DbSet<viewDIRECT_ACCESSGROUP> viewDIRECT_ACCESSGROUP { get; set; }
        public virtual DbSet<viewEMPLOYEE> viewEMPLOYEE { get; set; }
        public virtual DbSet<viewEVALUATE_BOOKING> viewEVALUATE_BOOKING { get; set; }
        public virtual DbSet<viewFREEFIELD_ABSENCE> viewFREEFIELD_ABSENCE { get; set; }
        public virtual DbSet<viewFREEFIELD_GROUP> viewFREEFIELD_GROUP { get; set; }
        public virtual DbSet<viewFREEFIELD_INSTALLATION> viewFREEFIELD_INSTALLATION { get; set; }
        public virtual DbSet<viewFREEFIELD_PERSON> viewFREEFIELD_PERSON { get; set; }
        public virtual DbSet<viewFREEFIELD_PROJECT> viewFREEFIELD_PROJECT { get; set; }
        public virtual DbSet<viewFREEFIELD_SURCHARGE> viewFREEFIELD_SURCHARGE { get; set; }
        public virtual DbSet<viewFREEFIELD_WORKING> viewFREEFIELD_WORKING { get; set; }
        public virtual DbSet<viewFREEFIELD_WORKOPERATION> viewFREEFIELD_WORKOPERATION { get; set; }
        public virtual DbSet<viewGROUP_WITH_PROFILE> viewGROUP_WITH_PROFILE { get; set; }
        public virtual DbSet<viewLOGINDATA> viewLOGINDATA { get; set; }
        public virtual DbSet<viewMAIL_NOT_SENT> viewMAIL_NOT_SENT { get; set; }
        public virtual DbSet<viewPOST_CALCULATION> viewPOST_CALCULATION { get; set; }
        public virtual DbSet<viewPRJFREE_BOOKING> viewPRJFREE_BOOKING { get; set; }
        public virtual DbSet<viewPROJECT_BOOKING> viewPROJECT_BOOKING { get; set; }
        public virtual DbSet<viewPROJECT_CALCULATION> viewPROJECT_CALCULATION { get; set; }
        public virtual DbSet<viewSCHEDULE_CALCULATION> viewSCHEDULE_CALCULATION { get; set; }
        public virtual DbSet<viewSCHEDULE_FIRSTDAYOFMONTH> viewSCHEDULE_FIRSTDAYOFMONTH { get; set; }
        public virtual DbSet<viewSCHEDULE_HOLIDAY> viewSCHEDULE_HOLIDAY { get; set; }
        public virtual DbSet<viewSCHEDULE_HOURLYRATE> viewSCHEDULE_HOURLYRATE { get; set; }
        public virtual DbSet<viewSCHEDULE_LEAVE> viewSCHEDULE_LEAVE { get; set; }
        public virtual DbSet<viewSCHEDULE_MULTI> viewSCHEDULE_MULTI { get; set; }
        public virtual DbSet<viewSCHEDULE_NOFORMAT> viewSCHEDULE_NOFORMAT { get; set; }
        public virtual DbSet<viewSCHEDULE_TARGETHOURS> viewSCHEDULE_TARGETHOURS { get; set; }
        public virtual DbSet<viewSCHEDULE_TERMINALTEXT> viewSCHEDULE_TERMINALTEXT { get; set; }
        public virtual DbSet<viewSCHEDULE_WORKING> viewSCHEDULE_WORKING { get; set; }
        public virtual DbSet<viewSettingsKeyname> viewSettingsKeyname { get; set; }
        public virtual DbSet<viewSHADOW_BOOKING_VIEW> viewSHADOW_BOOKING_VIEW { get; set; }
        public virtual DbSet<viewSURCHARGE_CALCULATION> viewSURCHARGE_CALCULATION { get; set; }
        public virtual DbSet<viewSYSTEM_BOOKING> viewSYSTEM_BOOKING { get; set; }
        public virtual DbSet<viewtblFREEFIELD_CALCULATION> viewtblFREEFIELD_CALCULATION { get; set; }
        public virtual DbSet<viewTREC_BOOKING> viewTREC_BOOKING { get; set; }
        public virtual DbSet<viewUSER> viewUSER { get; set; }
        public virtual DbSet<viewUSERPROFILE_FUNCTION> viewUSERPROFILE_FUNCTION { get; set; }
        public virtual DbSet<viewVISITORACCESSGROUP> viewVISITORACCESSGROUP { get; set; }
        public virtual DbSet<viewVISITORPERMISSION> viewVISITORPERMISSION { get; set; }
        /// <summary>
        /// These sets live on the same context as the time-keeping sets above, so a single context
        /// instance shares one connection and one change tracker across all of them.
        /// </summary>
        public virtual DbSet<LogLevel> LogLevel { get; set; }
        public virtual DbSet<viewAllLicences> viewAllLicences { get; set; }
        public virtual DbSet<viewCountFreeTestLicenses> viewCountFreeTestLicenses { get; set; }
        public virtual DbSet<viewCountLics> viewCountLics { get; set; }
        public virtual DbSet<viewLicsAboutToExpire> viewLicsAboutToExpire { get; set; }
        public virtual DbSet<viewPartner> viewPartner { get; set; }
        public virtual DbSet<viewSettingsCloseDateComment> viewSettingsCloseDateComment { get; set; }
        public virtual DbSet<viewValidLicenses> viewValidLicenses { get; set; }
    
        /// <summary>
        /// The attribute names the model namespace and the function, matching the bracketed name in
        /// the Entity SQL text below. If the two disagree, the function cannot be resolved when the
        /// query is built or translated.
        /// </summary>
        [DbFunction("TIMECARDEntities", "CalculatedChangedColumns")]
        public virtual IQueryable<CalculatedChangedColumns_Result> CalculatedChangedColumns(string xmlInsert, string xmlDeleted)
        {
            // A null string becomes a parameter typed as string with no value, which Entity
            // Framework sends as a database NULL. The type is still given so the parameter is
            // typed even without a value. For example, CalculatedChangedColumns(someXml, null)
            // sends someXml and NULL.
            var xmlInsertParameter = xmlInsert != null ?
                new ObjectParameter("xmlInsert", xmlInsert) :
                new ObjectParameter("xmlInsert", typeof(string));
    
            var xmlDeletedParameter = xmlDeleted != null ?
                new ObjectParameter("xmlDeleted", xmlDeleted) :
                new ObjectParameter("xmlDeleted", typeof(string));
    
            // CreateQuery only builds the query. The function runs in the database when the result
            // is enumerated, for example by ToList, and each enumeration runs it again. The @
            // names in the text must match the ObjectParameter names created above, or the query
            // cannot bind them.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<CalculatedChangedColumns_Result>("[TIMECARDEntities].[CalculatedChangedColumns](@xmlInsert, @xmlDeleted)", xmlInsertParameter, xmlDeletedParameter);
        }
    
        /// <summary>
        /// All seven arguments are nullable. The order of the @ names in the call text, not the C#
        /// order, decides which function argument each value fills, and here the two orders agree.
        /// </summary>
        [DbFunction("TIMECARDEntities", "checkAbsenceIsValid")]
        public virtual IQueryable<checkAbsenceIsValid_Result> checkAbsenceIsValid(Nullable<int> personId, Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate, Nullable<bool> ovrFreeDays, string getWeekDays, Nullable<int> nPercent, Nullable<int> nMinute)
        {
            // Nullable value types are checked with HasValue rather than compared to null. When a
            // value is present it is boxed into the parameter; otherwise a parameter typed int
            // with no value stands for NULL. The same pattern repeats for every argument below,
            // each with its own CLR type.
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("startDate", startDate) :
                new ObjectParameter("startDate", typeof(System.DateTime));
    
            var endDateParameter = endDate.HasValue ?
                new ObjectParameter("endDate", endDate) :
                new ObjectParameter("endDate", typeof(System.DateTime));
    
            var ovrFreeDaysParameter = ovrFreeDays.HasValue ?
                new ObjectParameter("ovrFreeDays", ovrFreeDays) :
                new ObjectParameter("ovrFreeDays", typeof(bool));
    
            var getWeekDaysParameter = getWeekDays != null ?
                new ObjectParameter("getWeekDays", getWeekDays) :
                new ObjectParameter("getWeekDays", typeof(string));
    
            var nPercentParameter = nPercent.HasValue ?
                new ObjectParameter("nPercent", nPercent) :
                new ObjectParameter("nPercent", typeof(int));
    
            var nMinuteParameter = nMinute.HasValue ?
                new ObjectParameter("nMinute", nMinute) :
                new ObjectParameter("nMinute", typeof(int));
    
            // For example, checkAbsenceIsValid(7, start, end, null, null, 50, null) yields
            // personId 7, startDate start, endDate end, and nPercent 50. It also yields
            // ovrFreeDays NULL typed bool, getWeekDays NULL typed string, and nMinute NULL typed
            // int. All seven parameters are supplied to the call whether set or not.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<checkAbsenceIsValid_Result>("[TIMECARDEntities].[checkAbsenceIsValid](@personId, @startDate, @endDate, @ovrFreeDays, @getWeekDays, @nPercent, @nMinute)", personIdParameter, startDateParameter, endDateParameter, ovrFreeDaysParameter, getWeekDaysParameter, nPercentParameter, nMinuteParameter);
        }
    
        /// <summary>
        /// Dates come first here and personId third, unlike checkAbsenceIsValid. Because personId
        /// and shiftId share the type Nullable&lt;int&gt;, swapping them at a call site still
        /// compiles.
        /// </summary>
        [DbFunction("TIMECARDEntities", "createShiftCalendar")]
        public virtual IQueryable<createShiftCalendar_Result> createShiftCalendar(Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate, Nullable<int> personId, Nullable<int> shiftId)
        {
            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("startDate", startDate) :
                new ObjectParameter("startDate", typeof(System.DateTime));
    
            var endDateParameter = endDate.HasValue ?
                new ObjectParameter("endDate", endDate) :
                new ObjectParameter("endDate", typeof(System.DateTime));
    
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var shiftIdParameter = shiftId.HasValue ?
                new ObjectParameter("shiftId", shiftId) :
                new ObjectParameter("shiftId", typeof(int));
    
            // As with the other wrappers, the result is composable: a Where added by the caller
            // becomes part of the SQL sent to the database rather than a filter applied in memory.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<createShiftCalendar_Result>("[TIMECARDEntities].[createShiftCalendar](@startDate, @endDate, @personId, @shiftId)", startDateParameter, endDateParameter, personIdParameter, shiftIdParameter);
        }
    
        /// <summary>
        /// The parameters are named From and To with capitals while the C# arguments are lowercase.
        /// The capitalized names are the ones the call text refers to, so both spellings must
        /// change together.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctCreateEmptyCalendar")]
        public virtual IQueryable<fctCreateEmptyCalendar_Result> fctCreateEmptyCalendar(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId)
        {
            // from is only a keyword inside C# query expressions, so it works as an ordinary
            // parameter name here.
            var fromParameter = from.HasValue ?
                new ObjectParameter("From", from) :
                new ObjectParameter("From", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new ObjectParameter("To", to) :
                new ObjectParameter("To", typeof(System.DateTime));
    
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            // Three parameters are passed even when every argument is null. The function receives
            // a full argument list, and a missing date reaches it as NULL rather than being left
            // out.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctCreateEmptyCalendar_Result>("[TIMECARDEntities].[fctCreateEmptyCalendar](@From, @To, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// The signature and parameter handling match fctCreateEmptyCalendar; only the function
        /// name and result type differ. A change to the parameter names in one method is not picked
        /// up by the other.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctCreateEmptyCalendarWithWeekEnd")]
        public virtual IQueryable<fctCreateEmptyCalendarWithWeekEnd_Result> fctCreateEmptyCalendarWithWeekEnd(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("From", from) :
                new ObjectParameter("From", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new ObjectParameter("To", to) :
                new ObjectParameter("To", typeof(System.DateTime));
    
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctCreateEmptyCalendarWithWeekEnd_Result>("[TIMECARDEntities].[fctCreateEmptyCalendarWithWeekEnd](@From, @To, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// checkWeekDay is an int, not a bool, and is passed through unchanged. No range check
        /// happens here, so any int value reaches the database function as is.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctCreateMaskDayCal")]
        public virtual IQueryable<fctCreateMaskDayCal_Result> fctCreateMaskDayCal(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> absAppId, Nullable<int> checkWeekDay)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("From", from) :
                new ObjectParameter("From", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new ObjectParameter("To", to) :
                new ObjectParameter("To", typeof(System.DateTime));
    
            var absAppIdParameter = absAppId.HasValue ?
                new ObjectParameter("absAppId", absAppId) :
                new ObjectParameter("absAppId", typeof(int));
    
            var checkWeekDayParameter = checkWeekDay.HasValue ?
                new ObjectParameter("checkWeekDay", checkWeekDay) :
                new ObjectParameter("checkWeekDay", typeof(int));
    
            // The order in the call text is From, To, absAppId, checkWeekDay, which matches the C#
            // argument order.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctCreateMaskDayCal_Result>("[TIMECARDEntities].[fctCreateMaskDayCal](@From, @To, @absAppId, @checkWeekDay)", fromParameter, toParameter, absAppIdParameter, checkWeekDayParameter);
        }
    
        /// <summary>
        /// Unlike the other calendar wrappers, this one names its date parameters from and to in
        /// lowercase. The ObjectParameter names and the call text both use that spelling, so the
        /// two stay consistent with each other.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetAbscences")]
        public virtual IQueryable<fctGetAbscences_Result> fctGetAbscences(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId, Nullable<bool> isAlt)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));
    
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            // When isAlt has no value, a parameter typed bool with no value stands for NULL, which
            // the database sees as distinct from false.
            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetAbscences_Result>("[TIMECARDEntities].[fctGetAbscences](@from, @to, @personId, @isAlt)", fromParameter, toParameter, personIdParameter, isAltParameter);
        }
    
        /// <summary>
        /// With no arguments, no ObjectParameter objects are built and the query text never varies.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetAbsenceForGoBooking")]
        public virtual IQueryable<fctGetAbsenceForGoBooking_Result> fctGetAbsenceForGoBooking()
        {
            // The empty parentheses are still needed in the Entity SQL text for a function call.
            // Every enumeration re-runs the function with no parameters.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetAbsenceForGoBooking_Result>("[TIMECARDEntities].[fctGetAbsenceForGoBooking]()");
        }
    
        /// <summary>
        /// fctGetAccessData and fctGetAccessDataForTerminals take identical arguments and build
        /// identical parameters; only the function called and the result type differ. A null
        /// validFrom or validTo is sent as NULL.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetAccessData")]
        public virtual IQueryable<fctGetAccessData_Result> fctGetAccessData(Nullable<int> refAccess, Nullable<System.DateTime> validFrom, Nullable<System.DateTime> validTo)
        {
            var refAccessParameter = refAccess.HasValue ?
                new ObjectParameter("refAccess", refAccess) :
                new ObjectParameter("refAccess", typeof(int));
    
            var validFromParameter = validFrom.HasValue ?
                new ObjectParameter("validFrom", validFrom) :
                new ObjectParameter("validFrom", typeof(System.DateTime));
    
            var validToParameter = validTo.HasValue ?
                new ObjectParameter("validTo", validTo) :
                new ObjectParameter("validTo", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetAccessData_Result>("[TIMECARDEntities].[fctGetAccessData](@refAccess, @validFrom, @validTo)", refAccessParameter, validFromParameter, validToParameter);
        }
    
        [DbFunction("TIMECARDEntities", "fctGetAccessDataForTerminals")]
        public virtual IQueryable<fctGetAccessDataForTerminals_Result> fctGetAccessDataForTerminals(Nullable<int> refAccess, Nullable<System.DateTime> validFrom, Nullable<System.DateTime> validTo)
        {
            var refAccessParameter = refAccess.HasValue ?
                new ObjectParameter("refAccess", refAccess) :
                new ObjectParameter("refAccess", typeof(int));
    
            var validFromParameter = validFrom.HasValue ?
                new ObjectParameter("validFrom", validFrom) :
                new ObjectParameter("validFrom", typeof(System.DateTime));
    
            var validToParameter = validTo.HasValue ?
                new ObjectParameter("validTo", validTo) :
                new ObjectParameter("validTo", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetAccessDataForTerminals_Result>("[TIMECARDEntities].[fctGetAccessDataForTerminals](@refAccess, @validFrom, @validTo)", refAccessParameter, validFromParameter, validToParameter);
        }
    
        /// <summary>
        /// Takes no arguments, so the same query text is sent every time.
        /// fctgetAllApplicantsForSupervisor below takes one person id instead.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctgetAllApplicantsForAllSupervisors")]
        public virtual IQueryable<fctgetAllApplicantsForAllSupervisors_Result> fctgetAllApplicantsForAllSupervisors()
        {
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctgetAllApplicantsForAllSupervisors_Result>("[TIMECARDEntities].[fctgetAllApplicantsForAllSupervisors]()");
        }
    
        [DbFunction("TIMECARDEntities", "fctgetAllApplicantsForSupervisor")]
        public virtual IQueryable<fctgetAllApplicantsForSupervisor_Result> fctgetAllApplicantsForSupervisor(Nullable<int> presumedSuperiorPersonId)
        {
            // The parameter name PresumedSuperiorPersonId starts with a capital while the C#
            // argument does not, and the capitalized form is what the call text uses. A null id is
            // sent as NULL rather than rejected here, so the database function decides what a
            // missing id returns.
            var presumedSuperiorPersonIdParameter = presumedSuperiorPersonId.HasValue ?
                new ObjectParameter("PresumedSuperiorPersonId", presumedSuperiorPersonId) :
                new ObjectParameter("PresumedSuperiorPersonId", typeof(int));
    
            // The id is captured into the parameter object when this method is called. Enumerating
            // the returned query later uses that captured value, not any later change to the
            // caller's variable.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctgetAllApplicantsForSupervisor_Result>("[TIMECARDEntities].[fctgetAllApplicantsForSupervisor](@PresumedSuperiorPersonId)", presumedSuperiorPersonIdParameter);
        }
    }
}
