/*
 * Exposes table-valued functions of the TIMECARDEntities model as composable LINQ queries on this
 * DbContext. Each method turns its nullable arguments into ObjectParameters, one per argument in
 * declaration order. It then builds an Entity SQL call string that names the function inside the
 * TIMECARDEntities container and refers to those parameters by @name, and hands both to the
 * underlying ObjectContext's CreateQuery. The IQueryable that comes back is deferred: no SQL runs
 * until it is enumerated, and any further Where or Select calls compose into the same database
 * statement. The methods share no state beyond the context itself, so each result must be consumed
 * while the context is still alive.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    using System.Linq;
    using NLog;
    using Newtonsoft.Json;

    public partial class TIMECARDEntities : DbContext
    {
        /// <summary>
        /// The DbFunction attribute maps this method to the store function by namespace and name,
        /// so a call nested inside another LINQ to Entities query is translated to SQL instead of
        /// running this body. Its first argument must match the container name used in the Entity
        /// SQL string below, or the two paths reach different functions. The method is virtual, so
        /// a derived context can override it.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetScheduleData")]
        public virtual IQueryable<fctGetScheduleData_Result> fctGetScheduleData(Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate, Nullable<int> personId, Nullable<int> userId, Nullable<int> functionId, Nullable<bool> isElevated)
        {
            // Every argument follows the same pattern. A value becomes a parameter carrying that
            // value; null becomes a parameter that has only a CLR type and reaches the function as
            // SQL NULL. The type is needed because EF cannot infer a parameter type from a missing
            // value. Example: personId = 5 and userId = null give a "personId" parameter holding 5
            // and an int-typed "userId" parameter holding NULL.
            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("startDate", startDate) :
                new ObjectParameter("startDate", typeof(System.DateTime));

            var endDateParameter = endDate.HasValue ?
                new ObjectParameter("endDate", endDate) :
                new ObjectParameter("endDate", typeof(System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));

            var functionIdParameter = functionId.HasValue ?
                new ObjectParameter("functionId", functionId) :
                new ObjectParameter("functionId", typeof(int));

            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));

            // The parameter names used when building the ObjectParameters must match the @
            // placeholders here exactly, and the placeholders must appear in the function's
            // declared argument order. CreateQuery only builds the query; the database is not
            // contacted until the result is enumerated.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetScheduleData_Result>("[TIMECARDEntities].[fctGetScheduleData](@startDate, @endDate, @personId, @userId, @functionId, @isElevated)", startDateParameter, endDateParameter, personIdParameter, userIdParameter, functionIdParameter, isElevatedParameter);
        }
    
        /// <summary>
        /// Takes the same six arguments as fctGetScheduleData and builds them the same way, but
        /// calls a different store function and returns a separate result type,
        /// fctGetScheduleData_v2_Result. The two result shapes are not interchangeable at compile
        /// time.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetScheduleData_v2")]
        public virtual IQueryable<fctGetScheduleData_v2_Result> fctGetScheduleData_v2(Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate, Nullable<int> personId, Nullable<int> userId, Nullable<int> functionId, Nullable<bool> isElevated)
        {
            // As in fctGetScheduleData, a null argument is sent as a typed NULL rather than being
            // left out, so the function always receives all six parameters.
            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("startDate", startDate) :
                new ObjectParameter("startDate", typeof(System.DateTime));

            var endDateParameter = endDate.HasValue ?
                new ObjectParameter("endDate", endDate) :
                new ObjectParameter("endDate", typeof(System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));

            var functionIdParameter = functionId.HasValue ?
                new ObjectParameter("functionId", functionId) :
                new ObjectParameter("functionId", typeof(int));

            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));

            // The argument order here (@startDate, @endDate, @personId, @userId, @functionId,
            // @isElevated) must match fctGetScheduleData_v2's parameter list in the model.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetScheduleData_v2_Result>("[TIMECARDEntities].[fctGetScheduleData_v2](@startDate, @endDate, @personId, @userId, @functionId, @isElevated)", startDateParameter, endDateParameter, personIdParameter, userIdParameter, functionIdParameter, isElevatedParameter);
        }
    
        /// <summary>
        /// Same shape as the schedule functions, except that the date range is replaced by a single
        /// int year. Callers who pass a year get whatever rows the store function returns for that
        /// value; nothing in this method checks the range of the year.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetScheduleYearData")]
        public virtual IQueryable<fctGetScheduleYearData_Result> fctGetScheduleYearData(Nullable<int> year, Nullable<int> personId, Nullable<int> userId, Nullable<int> functionId, Nullable<bool> isElevated)
        {
            // A null year produces an int-typed parameter with no value, so the function receives
            // NULL for @year instead of an error being raised here.
            var yearParameter = year.HasValue ?
                new ObjectParameter("year", year) :
                new ObjectParameter("year", typeof(int));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));

            var functionIdParameter = functionId.HasValue ?
                new ObjectParameter("functionId", functionId) :
                new ObjectParameter("functionId", typeof(int));

            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));

            // Five parameters are passed, in the same order as the placeholders in the call
            // string.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetScheduleYearData_Result>("[TIMECARDEntities].[fctGetScheduleYearData](@year, @personId, @userId, @functionId, @isElevated)", yearParameter, personIdParameter, userIdParameter, functionIdParameter, isElevatedParameter);
        }
    
        /// <summary>
        /// Counterpart to fctGetScheduleYearData that targets the _v2 store function and its own
        /// result type. The parameter construction is identical.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetScheduleYearData_v2")]
        public virtual IQueryable<fctGetScheduleYearData_v2_Result> fctGetScheduleYearData_v2(Nullable<int> year, Nullable<int> personId, Nullable<int> userId, Nullable<int> functionId, Nullable<bool> isElevated)
        {
            var yearParameter = year.HasValue ?
                new ObjectParameter("year", year) :
                new ObjectParameter("year", typeof(int));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));

            var functionIdParameter = functionId.HasValue ?
                new ObjectParameter("functionId", functionId) :
                new ObjectParameter("functionId", typeof(int));

            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));

            // Only the function name in the Entity SQL string and the generic result type separate
            // this call from the one in fctGetScheduleYearData.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetScheduleYearData_v2_Result>("[TIMECARDEntities].[fctGetScheduleYearData_v2](@year, @personId, @userId, @functionId, @isElevated)", yearParameter, personIdParameter, userIdParameter, functionIdParameter, isElevatedParameter);
        }
    
        /// <summary>
        /// Wraps a three-argument store function. queueNo is an int and isCorrApp a bool; both are
        /// forwarded unchanged, and null is sent as NULL.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetSupervisorsFrom")]
        public virtual IQueryable<fctGetSupervisorsFrom_Result> fctGetSupervisorsFrom(Nullable<int> personId, Nullable<int> queueNo, Nullable<bool> isCorrApp)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            // Each parameter name is local to its own query, so "queueNo" here cannot clash with
            // names used by other methods.
            var queueNoParameter = queueNo.HasValue ?
                new ObjectParameter("queueNo", queueNo) :
                new ObjectParameter("queueNo", typeof(int));

            var isCorrAppParameter = isCorrApp.HasValue ?
                new ObjectParameter("isCorrApp", isCorrApp) :
                new ObjectParameter("isCorrApp", typeof(bool));

            // The result is an IQueryable, so a caller can add, for example, .Where(...) and have
            // that filter applied inside the same SQL statement before any rows are returned.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetSupervisorsFrom_Result>("[TIMECARDEntities].[fctGetSupervisorsFrom](@personId, @queueNo, @isCorrApp)", personIdParameter, queueNoParameter, isCorrAppParameter);
        }
    
        /// <summary>
        /// Wraps a single-argument store function keyed by dailyBalanceId.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetSurchargeState")]
        public virtual IQueryable<fctGetSurchargeState_Result> fctGetSurchargeState(Nullable<int> dailyBalanceId)
        {
            // Passing null does not skip the query: the function still runs, with @dailyBalanceId
            // set to NULL, and whatever it returns for NULL is what the caller sees.
            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            // This is the smallest form of the pattern: one parameter, one placeholder.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetSurchargeState_Result>("[TIMECARDEntities].[fctGetSurchargeState](@dailyBalanceId)", dailyBalanceIdParameter);
        }
    
        /// <summary>
        /// Takes a from/to DateTime pair and refPerson. The parameter names here are lowercase
        /// "from" and "to"; fctGetWeekendDays and fctGetWorkingData use "From" and "To". Each name
        /// only has to agree with its own call string.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetTermination")]
        public virtual IQueryable<fctGetTermination_Result> fctGetTermination(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> refPerson)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));

            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));

            // Order is @from, @to, @refPerson, matching the order in which the parameters are
            // passed.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetTermination_Result>("[TIMECARDEntities].[fctGetTermination](@from, @to, @refPerson)", fromParameter, toParameter, refPersonParameter);
        }
    
        /// <summary>
        /// Same arguments and parameter construction as fctGetTermination, pointed at the _v2 store
        /// function and result type.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetTermination_v2")]
        public virtual IQueryable<fctGetTermination_v2_Result> fctGetTermination_v2(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> refPerson)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));

            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));

            // Changing this string to another function name without also changing the DbFunction
            // attribute would make direct calls and nested LINQ calls reach different functions.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetTermination_v2_Result>("[TIMECARDEntities].[fctGetTermination_v2](@from, @to, @refPerson)", fromParameter, toParameter, refPersonParameter);
        }
    
        /// <summary>
        /// Extends the termination signature with a fourth argument, isJSON, which is forwarded as
        /// a bool parameter like the others.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetTermination_v3")]
        public virtual IQueryable<fctGetTermination_v3_Result> fctGetTermination_v3(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> refPerson, Nullable<bool> isJSON)
        {
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));

            var refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));

            // isJSON gets the same null handling as the other arguments: no value means a
            // bool-typed NULL.
            var isJSONParameter = isJSON.HasValue ?
                new ObjectParameter("isJSON", isJSON) :
                new ObjectParameter("isJSON", typeof(bool));

            // Four placeholders and four parameters; adding an argument means changing the
            // signature, building a parameter, adding a placeholder and passing the parameter
            // here, all in the same position.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetTermination_v3_Result>("[TIMECARDEntities].[fctGetTermination_v3](@from, @to, @refPerson, @isJSON)", fromParameter, toParameter, refPersonParameter, isJSONParameter);
        }
    
        /// <summary>
        /// Wraps a one-argument store function that takes refPersonId and returns
        /// fctGetUserPersonIDs_Result rows.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetUserPersonIDs")]
        public virtual IQueryable<fctGetUserPersonIDs_Result> fctGetUserPersonIDs(Nullable<int> refPersonId)
        {
            var refPersonIdParameter = refPersonId.HasValue ?
                new ObjectParameter("refPersonId", refPersonId) :
                new ObjectParameter("refPersonId", typeof(int));

            // Like the others, this returns a deferred query, so calling the method alone does not
            // hit the database.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetUserPersonIDs_Result>("[TIMECARDEntities].[fctGetUserPersonIDs](@refPersonId)", refPersonIdParameter);
        }
    
        /// <summary>
        /// Takes a date range, personId and two bool arguments, isAlt and overFreeDays, and
        /// forwards all five in declaration order.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetVacation")]
        public virtual IQueryable<fctGetVacation_Result> fctGetVacation(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId, Nullable<bool> isAlt, Nullable<bool> overFreeDays)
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

            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(bool));

            // overFreeDays is the only argument that fctGetVacation_v2 lacks, so that method sends
            // four parameters instead of five.
            var overFreeDaysParameter = overFreeDays.HasValue ?
                new ObjectParameter("overFreeDays", overFreeDays) :
                new ObjectParameter("overFreeDays", typeof(bool));

            // The five placeholders here line up one-for-one with the five ObjectParameters passed
            // after the string.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetVacation_Result>("[TIMECARDEntities].[fctGetVacation](@from, @to, @personId, @isAlt, @overFreeDays)", fromParameter, toParameter, personIdParameter, isAltParameter, overFreeDaysParameter);
        }
    
        /// <summary>
        /// Same as fctGetVacation but without overFreeDays, and it targets the _v2 store function
        /// and result type.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetVacation_v2")]
        public virtual IQueryable<fctGetVacation_v2_Result> fctGetVacation_v2(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId, Nullable<bool> isAlt)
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

            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(bool));

            // Only four parameters are passed; supplying an extra ObjectParameter whose name does
            // not appear in the string would not supply an argument to the function.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetVacation_v2_Result>("[TIMECARDEntities].[fctGetVacation_v2](@from, @to, @personId, @isAlt)", fromParameter, toParameter, personIdParameter, isAltParameter);
        }
    
        [DbFunction("TIMECARDEntities", "fctGetWeekendDays")]
        public virtual IQueryable<fctGetWeekendDays_Result> fctGetWeekendDays(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId)
        {
            // Keep these capitalised names in step with the placeholders below; renaming one
            // without the other breaks the match between parameter and placeholder.
            var fromParameter = from.HasValue ?
                new ObjectParameter("From", from) :
                new ObjectParameter("From", typeof(System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("To", to) :
                new ObjectParameter("To", typeof(System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            // Three arguments, with the date range first and personId last.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetWeekendDays_Result>("[TIMECARDEntities].[fctGetWeekendDays](@From, @To, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// Same signature and capitalised "From"/"To" parameter names as fctGetWeekendDays, but it
        /// calls a different store function and returns fctGetWorkingData_Result.
        /// </summary>
        [DbFunction("TIMECARDEntities", "fctGetWorkingData")]
        public virtual IQueryable<fctGetWorkingData_Result> fctGetWorkingData(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId)
        {
            // A null from or to still yields a DateTime-typed parameter, so the function is called
            // with NULL for that bound.
            var fromParameter = from.HasValue ?
                new ObjectParameter("From", from) :
                new ObjectParameter("From", typeof(System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("To", to) :
                new ObjectParameter("To", typeof(System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            // Returned rows are materialised as fctGetWorkingData_Result only when the query is
            // enumerated.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<fctGetWorkingData_Result>("[TIMECARDEntities].[fctGetWorkingData](@From, @To, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// Takes an absence type, a current date, a person and a start/end range. Its parameter
        /// names mix cases ("AbsenceType", "curDate", "PersonId", "StartDate", "EndDate"), and the
        /// call string below reproduces that casing.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAbsenceByTyp")]
        public virtual IQueryable<getAbsenceByTyp_Result> getAbsenceByTyp(Nullable<int> absenceType, Nullable<System.DateTime> curDate, Nullable<int> personId, Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate)
        {
            // The C# argument absenceType is lowercase, but its parameter name is "AbsenceType";
            // the parameter name is what must agree with the placeholder.
            var absenceTypeParameter = absenceType.HasValue ?
                new ObjectParameter("AbsenceType", absenceType) :
                new ObjectParameter("AbsenceType", typeof(int));

            var curDateParameter = curDate.HasValue ?
                new ObjectParameter("curDate", curDate) :
                new ObjectParameter("curDate", typeof(System.DateTime));

            // Here the personId argument is sent as "PersonId", whereas most other methods in this
            // class use "personId".
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("PersonId", personId) :
                new ObjectParameter("PersonId", typeof(int));

            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("StartDate", startDate) :
                new ObjectParameter("StartDate", typeof(System.DateTime));

            var endDateParameter = endDate.HasValue ?
                new ObjectParameter("EndDate", endDate) :
                new ObjectParameter("EndDate", typeof(System.DateTime));

            // Five placeholders in the order @AbsenceType, @curDate, @PersonId, @StartDate,
            // @EndDate, matching the C# argument order.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAbsenceByTyp_Result>("[TIMECARDEntities].[getAbsenceByTyp](@AbsenceType, @curDate, @PersonId, @StartDate, @EndDate)", absenceTypeParameter, curDateParameter, personIdParameter, startDateParameter, endDateParameter);
        }
    
        /// <summary>
        /// Shares getAbsenceByTyp's signature and parameter names exactly, but calls the
        /// getAbsenceByTypeInline store function and returns its own result type.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAbsenceByTypeInline")]
        public virtual IQueryable<getAbsenceByTypeInline_Result> getAbsenceByTypeInline(Nullable<int> absenceType, Nullable<System.DateTime> curDate, Nullable<int> personId, Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate)
        {
            var absenceTypeParameter = absenceType.HasValue ?
                new ObjectParameter("AbsenceType", absenceType) :
                new ObjectParameter("AbsenceType", typeof(int));

            var curDateParameter = curDate.HasValue ?
                new ObjectParameter("curDate", curDate) :
                new ObjectParameter("curDate", typeof(System.DateTime));

            var personIdParameter = personId.HasValue ?
                new ObjectParameter("PersonId", personId) :
                new ObjectParameter("PersonId", typeof(int));

            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("StartDate", startDate) :
                new ObjectParameter("StartDate", typeof(System.DateTime));

            var endDateParameter = endDate.HasValue ?
                new ObjectParameter("EndDate", endDate) :
                new ObjectParameter("EndDate", typeof(System.DateTime));

            // Apart from the function name and the result type, this string is identical to the
            // one in getAbsenceByTyp.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAbsenceByTypeInline_Result>("[TIMECARDEntities].[getAbsenceByTypeInline](@AbsenceType, @curDate, @PersonId, @StartDate, @EndDate)", absenceTypeParameter, curDateParameter, personIdParameter, startDateParameter, endDateParameter);
        }
    
        /// <summary>
        /// Combines a date range and personId with the two bool arguments isJSON and isAlt, in that
        /// order.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAbsenceDataByDepartment")]
        public virtual IQueryable<getAbsenceDataByDepartment_Result> getAbsenceDataByDepartment(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId, Nullable<bool> isJSON, Nullable<bool> isAlt)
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

            var isJSONParameter = isJSON.HasValue ?
                new ObjectParameter("isJSON", isJSON) :
                new ObjectParameter("isJSON", typeof(bool));

            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(bool));

            // Note the order here: @isJSON comes before @isAlt, following the C# signature, not
            // the order used in fctGetVacation.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAbsenceDataByDepartment_Result>("[TIMECARDEntities].[getAbsenceDataByDepartment](@from, @to, @personId, @isJSON, @isAlt)", fromParameter, toParameter, personIdParameter, isJSONParameter, isAltParameter);
        }
    
        /// <summary>
        /// The only wrapper with no arguments: no parameters are built, and an empty argument list
        /// is passed to the function.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAbsencesAndColors")]
        public virtual IQueryable<getAbsencesAndColors_Result> getAbsencesAndColors()
        {
            // The empty parentheses are still needed so that Entity SQL treats this as a function
            // call; the result stays a deferred query like all the others.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAbsencesAndColors_Result>("[TIMECARDEntities].[getAbsencesAndColors]()");
        }
    }
}
