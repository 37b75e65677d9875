/*
 * Exposes table-valued store functions as composable Entity Framework queries on the
 * TIMECARDEntities context. Each method turns its optional arguments into ObjectParameter
 * instances. It then asks the underlying ObjectContext to build an Entity SQL query that calls the
 * matching function in the TIMECARDEntities model namespace and yields typed result rows. Nothing
 * runs against the database when a method returns: the IQueryable executes only when enumerated,
 * and callers may add Where, OrderBy or joins first. The DbFunction attribute on each method also
 * lets it be called inside other LINQ to Entities queries against this context.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    using System.Linq;

    public partial class TIMECARDEntities : DbContext
    {
        /// <summary>
        /// The namespace and function name in this attribute must match the function import in the
        /// model; if they diverge, LINQ queries that use this method inside an expression can no
        /// longer be translated.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetFreeDays")]
        public virtual IQueryable<fctGetFreeDays_Result> fctGetFreeDays(Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to, Nullable<int> personId)
        {
            // A null argument still yields a parameter, typed as DateTime with no value, so the
            // store function receives a database null. Dropping the parameter instead would break
            // the call, because the Entity SQL text below names @From unconditionally.
            var fromParameter = from.HasValue ?
                new ObjectParameter("From", from) :
                new ObjectParameter("From", typeof(global::System.DateTime));

            // Same pattern as the start date: a missing end date becomes a typed null parameter
            // rather than being left out.
            var toParameter = to.HasValue ?
                new ObjectParameter("To", to) :
                new ObjectParameter("To", typeof(global::System.DateTime));

            // For example, personId 42 produces a parameter "personId" holding 42, while null
            // produces an int-typed parameter with a null value.
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            // The @From, @To and @personId placeholders bind by name to the parameters above. Here
            // the date parameters are capitalised, unlike most other methods, so renaming a
            // parameter means changing the query text in step. The argument order in the call must
            // follow the store function's declared parameter order.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetFreeDays_Result>("[TIMECARDEntities].[fctGetFreeDays](@From, @To, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// Maps to the store function fctGetHolidays, which takes a fourth, flag argument beyond
        /// the date range and person.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetHolidays")]
        public virtual IQueryable<fctGetHolidays_Result> fctGetHolidays(Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to, Nullable<int> personId, Nullable<bool> isAlt)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(global::System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(global::System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            // A null isAlt is sent as a bool-typed database null, so the store function, not this
            // method, decides what an absent flag means.
            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(bool));

            // The four placeholders appear in the order the parameters are created; Entity SQL
            // matches them by name, but the function call itself is positional.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetHolidays_Result>("[TIMECARDEntities].[fctGetHolidays](@from, @to, @personId, @isAlt)", fromParameter, toParameter, personIdParameter, isAltParameter);
        }
    
        /// <summary>
        /// Binds to fctGetHolidays_v2, a separate store function with only the date range and
        /// person. Its rows come back as fctGetHolidays_v2_Result, a different type from
        /// fctGetHolidays_Result, so results of the two need a projection to be combined.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetHolidays_v2")]
        public virtual IQueryable<fctGetHolidays_v2_Result> fctGetHolidays_v2(Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to, Nullable<int> personId)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(global::System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(global::System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            // The query is only composed here; a from later than to raises no error in this method
            // and is left to the store function.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetHolidays_v2_Result>("[TIMECARDEntities].[fctGetHolidays_v2](@from, @to, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// Calls fctGetIllnessData with five arguments, the most of the date-range functions here,
        /// two of them nullable flags.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetIllnessData")]
        public virtual IQueryable<fctGetIllnessData_Result> fctGetIllnessData(Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to, Nullable<int> personId, Nullable<bool> isAlt, Nullable<bool> tempEAU)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(global::System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(global::System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(bool));

            // Like isAlt, tempEAU falls back to a bool-typed null parameter when the caller passes
            // null.
            var tempEAUParameter = tempEAU.HasValue ?
                new ObjectParameter("tempEAU", tempEAU) :
                new ObjectParameter("tempEAU", typeof(bool));

            // Each call creates fresh ObjectParameter objects, so separate queries built from this
            // method do not share parameter values.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetIllnessData_Result>("[TIMECARDEntities].[fctGetIllnessData](@from, @to, @personId, @isAlt, @tempEAU)", fromParameter, toParameter, personIdParameter, isAltParameter, tempEAUParameter);
        }
    
        /// <summary>
        /// The _v2 variant takes only the date range and person, dropping both flags of
        /// fctGetIllnessData.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetIllnessData_v2")]
        public virtual IQueryable<fctGetIllnessData_v2_Result> fctGetIllnessData_v2(Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to, Nullable<int> personId)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(global::System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(global::System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetIllnessData_v2_Result>("[TIMECARDEntities].[fctGetIllnessData_v2](@from, @to, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// Binds to fctGetInferiorEntries, keyed by a person id and a single date instead of a
        /// range.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetInferiorEntries")]
        public virtual IQueryable<fctGetInferiorEntries_Result> fctGetInferiorEntries(Nullable<int> currentPersonId, Nullable<global::System.DateTime> curDate)
        {
            // The parameter is named CurrentPersonId with a capital C, matching the
            // @CurrentPersonId placeholder in the query text; the two must stay identical.
            var currentPersonIdParameter = currentPersonId.HasValue ?
                new ObjectParameter("CurrentPersonId", currentPersonId) :
                new ObjectParameter("CurrentPersonId", typeof(int));

            var curDateParameter = curDate.HasValue ?
                new ObjectParameter("curDate", curDate) :
                new ObjectParameter("curDate", typeof(global::System.DateTime));

            // Parameters are passed in the order person then date, which must match the store
            // function's signature.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetInferiorEntries_Result>("[TIMECARDEntities].[fctGetInferiorEntries](@CurrentPersonId, @curDate)", currentPersonIdParameter, curDateParameter);
        }
    
        /// <summary>
        /// Shares the capitalised From and To parameter names with fctGetFreeDays and
        /// fctGetPersonWeekend.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetIstWorkingTime")]
        public virtual IQueryable<fctGetIstWorkingTime_Result> fctGetIstWorkingTime(Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to, Nullable<int> personId)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("From", from) :
                new ObjectParameter("From", typeof(global::System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("To", to) :
                new ObjectParameter("To", typeof(global::System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetIstWorkingTime_Result>("[TIMECARDEntities].[fctGetIstWorkingTime](@From, @To, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// Binds to fctGetLastCreatedSchedule, taking an id, a day and a schedule number, each
        /// optional.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetLastCreatedSchedule")]
        public virtual IQueryable<fctGetLastCreatedSchedule_Result> fctGetLastCreatedSchedule(Nullable<int> refTRecProfile, Nullable<global::System.DateTime> day, Nullable<int> scheduleNo)
        {
            var refTRecProfileParameter = refTRecProfile.HasValue ?
                new ObjectParameter("refTRecProfile", refTRecProfile) :
                new ObjectParameter("refTRecProfile", typeof(int));

            var dayParameter = day.HasValue ?
                new ObjectParameter("day", day) :
                new ObjectParameter("day", typeof(global::System.DateTime));

            var scheduleNoParameter = scheduleNo.HasValue ?
                new ObjectParameter("scheduleNo", scheduleNo) :
                new ObjectParameter("scheduleNo", typeof(int));

            // With every argument null, the function is still called and receives three typed
            // database nulls.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetLastCreatedSchedule_Result>("[TIMECARDEntities].[fctGetLastCreatedSchedule](@refTRecProfile, @day, @scheduleNo)", refTRecProfileParameter, dayParameter, scheduleNoParameter);
        }
    
        /// <summary>
        /// fctGetOpenTimeForAccess and fctGetPermissionsForAccess take the same three arguments
        /// under the same names and differ only in the store function called and the result type.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetOpenTimeForAccess")]
        public virtual IQueryable<fctGetOpenTimeForAccess_Result> fctGetOpenTimeForAccess(Nullable<int> refAccess, Nullable<global::System.DateTime> validFrom, Nullable<global::System.DateTime> validTo)
        {
            var refAccessParameter = refAccess.HasValue ?
                new ObjectParameter("refAccess", refAccess) :
                new ObjectParameter("refAccess", typeof(int));

            var validFromParameter = validFrom.HasValue ?
                new ObjectParameter("validFrom", validFrom) :
                new ObjectParameter("validFrom", typeof(global::System.DateTime));

            var validToParameter = validTo.HasValue ?
                new ObjectParameter("validTo", validTo) :
                new ObjectParameter("validTo", typeof(global::System.DateTime));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetOpenTimeForAccess_Result>("[TIMECARDEntities].[fctGetOpenTimeForAccess](@refAccess, @validFrom, @validTo)", refAccessParameter, validFromParameter, validToParameter);
        }
    
        /// <summary>
        /// Same argument handling as fctGetOpenTimeForAccess; only the function name and the
        /// fctGetPermissionsForAccess_Result row type differ.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetPermissionsForAccess")]
        public virtual IQueryable<fctGetPermissionsForAccess_Result> fctGetPermissionsForAccess(Nullable<int> refAccess, Nullable<global::System.DateTime> validFrom, Nullable<global::System.DateTime> validTo)
        {
            var refAccessParameter = refAccess.HasValue ?
                new ObjectParameter("refAccess", refAccess) :
                new ObjectParameter("refAccess", typeof(int));

            var validFromParameter = validFrom.HasValue ?
                new ObjectParameter("validFrom", validFrom) :
                new ObjectParameter("validFrom", typeof(global::System.DateTime));

            var validToParameter = validTo.HasValue ?
                new ObjectParameter("validTo", validTo) :
                new ObjectParameter("validTo", typeof(global::System.DateTime));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetPermissionsForAccess_Result>("[TIMECARDEntities].[fctGetPermissionsForAccess](@refAccess, @validFrom, @validTo)", refAccessParameter, validFromParameter, validToParameter);
        }
    
        /// <summary>
        /// String lookups test for null with != null, since string has no HasValue; any non-null
        /// string, including an empty one, is sent as a value.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetPersonByBluetooth")]
        public virtual IQueryable<fctGetPersonByBluetooth_Result> fctGetPersonByBluetooth(string number)
        {
            // A null number becomes a string-typed parameter with a null value rather than a
            // missing parameter.
            var numberParameter = number != null ?
                new ObjectParameter("number", number) :
                new ObjectParameter("number", typeof(string));

            // The lookups by bluetooth, hash, number and PIN each bind a single parameter called
            // number, so their query texts differ only in function name and result type.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetPersonByBluetooth_Result>("[TIMECARDEntities].[fctGetPersonByBluetooth](@number)", numberParameter);
        }
    
        /// <summary>
        /// Same single-string pattern as fctGetPersonByBluetooth, calling fctGetPersonByHash.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetPersonByHash")]
        public virtual IQueryable<fctGetPersonByHash_Result> fctGetPersonByHash(string number)
        {
            var numberParameter = number != null ?
                new ObjectParameter("number", number) :
                new ObjectParameter("number", typeof(string));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetPersonByHash_Result>("[TIMECARDEntities].[fctGetPersonByHash](@number)", numberParameter);
        }
    
        /// <summary>
        /// Same single-string pattern, calling fctGetPersonByNumber.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetPersonByNumber")]
        public virtual IQueryable<fctGetPersonByNumber_Result> fctGetPersonByNumber(string number)
        {
            var numberParameter = number != null ?
                new ObjectParameter("number", number) :
                new ObjectParameter("number", typeof(string));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetPersonByNumber_Result>("[TIMECARDEntities].[fctGetPersonByNumber](@number)", numberParameter);
        }
    
        /// <summary>
        /// Same single-string pattern, calling fctGetPersonByPIN.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetPersonByPIN")]
        public virtual IQueryable<fctGetPersonByPIN_Result> fctGetPersonByPIN(string number)
        {
            var numberParameter = number != null ?
                new ObjectParameter("number", number) :
                new ObjectParameter("number", typeof(string));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetPersonByPIN_Result>("[TIMECARDEntities].[fctGetPersonByPIN](@number)", numberParameter);
        }
    
        [DbFunction("TIMECARDEntities", "fctGetPersonByRFID")]
        public virtual IQueryable<fctGetPersonByRFID_Result> fctGetPersonByRFID(string cardId)
        {
            var cardIdParameter = cardId != null ?
                new ObjectParameter("cardId", cardId) :
                new ObjectParameter("cardId", typeof(string));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetPersonByRFID_Result>("[TIMECARDEntities].[fctGetPersonByRFID](@cardId)", cardIdParameter);
        }
    
        /// <summary>
        /// Takes no arguments, so no ObjectParameter is built.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetPersonsSupervisorsWithPrio")]
        public virtual IQueryable<fctGetPersonsSupervisorsWithPrio_Result> fctGetPersonsSupervisorsWithPrio()
        {
            // The empty parentheses make the Entity SQL text a call of the function even though it
            // has no arguments.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetPersonsSupervisorsWithPrio_Result>("[TIMECARDEntities].[fctGetPersonsSupervisorsWithPrio]()");
        }
    
        /// <summary>
        /// Calls fctGetPersonView with five optional arguments, the widest signature here, mixing
        /// int ids and bool flags.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetPersonView")]
        public virtual IQueryable<fctGetPersonView_Result> fctGetPersonView(Nullable<int> excludePersonId, Nullable<bool> onlyActivPerson, Nullable<int> currentPersonId, Nullable<int> currentApplicaion, Nullable<bool> isElevated)
        {
            var excludePersonIdParameter = excludePersonId.HasValue ?
                new ObjectParameter("excludePersonId", excludePersonId) :
                new ObjectParameter("excludePersonId", typeof(int));

            var onlyActivPersonParameter = onlyActivPerson.HasValue ?
                new ObjectParameter("onlyActivPerson", onlyActivPerson) :
                new ObjectParameter("onlyActivPerson", typeof(bool));

            var currentPersonIdParameter = currentPersonId.HasValue ?
                new ObjectParameter("currentPersonId", currentPersonId) :
                new ObjectParameter("currentPersonId", typeof(int));

            // The name currentApplicaion must appear identically here and in the placeholder
            // below; changing it in only one place leaves @currentApplicaion unbound.
            var currentApplicaionParameter = currentApplicaion.HasValue ?
                new ObjectParameter("currentApplicaion", currentApplicaion) :
                new ObjectParameter("currentApplicaion", typeof(int));

            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));

            // The five parameters are passed positionally, in the order the store function
            // declares them.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetPersonView_Result>("[TIMECARDEntities].[fctGetPersonView](@excludePersonId, @onlyActivPerson, @currentPersonId, @currentApplicaion, @isElevated)", excludePersonIdParameter, onlyActivPersonParameter, currentPersonIdParameter, currentApplicaionParameter, isElevatedParameter);
        }
    
        /// <summary>
        /// Same From, To and personId shape as fctGetFreeDays, calling fctGetPersonWeekend.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetPersonWeekend")]
        public virtual IQueryable<fctGetPersonWeekend_Result> fctGetPersonWeekend(Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to, Nullable<int> personId)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("From", from) :
                new ObjectParameter("From", typeof(global::System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("To", to) :
                new ObjectParameter("To", typeof(global::System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetPersonWeekend_Result>("[TIMECARDEntities].[fctGetPersonWeekend](@From, @To, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// Here the id comes first and the date range after it, unlike the functions that take the
        /// range first; the placeholder order in the query text follows that.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetProjectState")]
        public virtual IQueryable<fctGetProjectState_Result> fctGetProjectState(Nullable<int> dailyBalanceId, Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to)
        {
            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(global::System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(global::System.DateTime));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetProjectState_Result>("[TIMECARDEntities].[fctGetProjectState](@dailyBalanceId, @from, @to)", dailyBalanceIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Calls fctGetRecieverIds with four optional int ids, each sent as an int-typed null when
        /// absent.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetRecieverIds")]
        public virtual IQueryable<fctGetRecieverIds_Result> fctGetRecieverIds(Nullable<int> messagepProfileId, Nullable<int> personId, Nullable<int> messageCategory, Nullable<int> objectId)
        {
            // The name messagepProfileId is used as it stands and must match @messagepProfileId in
            // the query text below.
            var messagepProfileIdParameter = messagepProfileId.HasValue ?
                new ObjectParameter("messagepProfileId", messagepProfileId) :
                new ObjectParameter("messagepProfileId", typeof(int));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var messageCategoryParameter = messageCategory.HasValue ?
                new ObjectParameter("messageCategory", messageCategory) :
                new ObjectParameter("messageCategory", typeof(int));

            var objectIdParameter = objectId.HasValue ?
                new ObjectParameter("objectId", objectId) :
                new ObjectParameter("objectId", typeof(int));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetRecieverIds_Result>("[TIMECARDEntities].[fctGetRecieverIds](@messagepProfileId, @personId, @messageCategory, @objectId)", messagepProfileIdParameter, personIdParameter, messageCategoryParameter, objectIdParameter);
        }
    
        /// <summary>
        /// fctGetScheduleCalcId and fctGetScheduleCalcIdWithCalculation take identical person, from
        /// and to arguments and differ only in the store function and result type.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetScheduleCalcId")]
        public virtual IQueryable<fctGetScheduleCalcId_Result> fctGetScheduleCalcId(Nullable<int> personId, Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(global::System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(global::System.DateTime));

            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetScheduleCalcId_Result>("[TIMECARDEntities].[fctGetScheduleCalcId](@personId, @from, @to)", personIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Same argument handling as fctGetScheduleCalcId; the result rows are
        /// fctGetScheduleCalcIdWithCalculation_Result.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetScheduleCalcIdWithCalculation")]
        public virtual IQueryable<fctGetScheduleCalcIdWithCalculation_Result> fctGetScheduleCalcIdWithCalculation(Nullable<int> personId, Nullable<global::System.DateTime> @from, Nullable<global::System.DateTime> to)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(global::System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(global::System.DateTime));

            // As with the other methods, the returned query does not execute until it is
            // enumerated, and each enumeration runs the store function again.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetScheduleCalcIdWithCalculation_Result>("[TIMECARDEntities].[fctGetScheduleCalcIdWithCalculation](@personId, @from, @to)", personIdParameter, fromParameter, toParameter);
        }
    }
}
