/*
 * Exposes database stored procedures as methods on the Entity Framework 6 context. Each method
 * turns its arguments into one ObjectParameter apiece and passes them to
 * ObjectContext.ExecuteFunction under the procedure's function-import name. A missing argument,
 * meaning a null string or a Nullable without a value, becomes a typed parameter with no value, so
 * the procedure receives a database NULL instead of the call failing. Methods returning
 * ObjectResult run the procedure when called and hand back its rows for the caller to enumerate.
 * The two methods returning int also take caller-built ObjectParameter objects, which receive
 * values the procedure writes back.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.EntityFramework
{
    public partial class TIMECARDEntities : DbContext
    {
        /// <summary>
        /// Runs uspGetAll with a single locale argument and maps each returned row to
        /// uspGetAll_Result. For example, uspGetAll(null) still executes and sends locale as a NULL
        /// of string type. The method is virtual, so a derived context can replace it.
        /// </summary>
        public virtual ObjectResult<uspGetAll_Result> uspGetAll(string locale)
        {
            // The ObjectParameter constructor that takes a value rejects null. For a null string
            // the type-only constructor is used instead, which keeps the parameter's CLR type
            // known while leaving its value empty.
            ObjectParameter localeParameter = locale != null ?
                new ObjectParameter("locale", locale) :
                new ObjectParameter("locale", typeof(string));
    
            // DbContext implements IObjectContextAdapter explicitly, so this cast is the way to
            // reach the underlying ObjectContext. The name string must match the function import
            // in the model, and each parameter name must match one of its parameters. A mismatch
            // shows up only when the call runs, not at compile time. The returned ObjectResult can
            // be enumerated only once.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetAll_Result>("uspGetAll", localeParameter);
        }
    
        /// <summary>
        /// Returns a column of nullable ints rather than an entity type, so each row yields one
        /// int? value. Any of the four flags or the person id may be left without a value, and each
        /// is then sent as NULL.
        /// </summary>
        public virtual ObjectResult<Nullable<int>> uspGetAllowedPersons(Nullable<bool> selfEntries, Nullable<bool> inferiorEntries, Nullable<bool> showDeletedPersons, Nullable<int> personId)
        {
            // The HasValue test chooses the constructor. For example, selfEntries = true boxes to
            // a bool value, while selfEntries = null yields a bool-typed parameter with no value.
            ObjectParameter selfEntriesParameter = selfEntries.HasValue ?
                new ObjectParameter("selfEntries", selfEntries) :
                new ObjectParameter("selfEntries", typeof(bool));
    
            ObjectParameter inferiorEntriesParameter = inferiorEntries.HasValue ?
                new ObjectParameter("inferiorEntries", inferiorEntries) :
                new ObjectParameter("inferiorEntries", typeof(bool));
    
            ObjectParameter showDeletedPersonsParameter = showDeletedPersons.HasValue ?
                new ObjectParameter("showDeletedPersons", showDeletedPersons) :
                new ObjectParameter("showDeletedPersons", typeof(bool));
    
            ObjectParameter personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            // Parameters are passed in the same order as the method's arguments, with one
            // ObjectParameter per procedure argument.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<int>>("uspGetAllowedPersons", selfEntriesParameter, inferiorEntriesParameter, showDeletedPersonsParameter, personIdParameter);
        }
    
        /// <summary>
        /// Passes a booking id and a day. Either may be absent: uspGetBooking(5, null) sends id 5
        /// and a NULL DateTime for day.
        /// </summary>
        public virtual ObjectResult<uspGetBooking_Result> uspGetBooking(Nullable<int> id, Nullable<System.DateTime> day)
        {
            ObjectParameter idParameter = id.HasValue ?
                new ObjectParameter("id", id) :
                new ObjectParameter("id", typeof(int));
    
            // A DateTime? with a value is boxed as a plain DateTime, so the parameter's type is
            // DateTime in both branches.
            ObjectParameter dayParameter = day.HasValue ?
                new ObjectParameter("day", day) :
                new ObjectParameter("day", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetBooking_Result>("uspGetBooking", idParameter, dayParameter);
        }
    
        /// <summary>
        /// Runs uspGetBookingByApp with one optional int, absAppId, and maps the rows to
        /// uspGetBookingByApp_Result.
        /// </summary>
        public virtual ObjectResult<uspGetBookingByApp_Result> uspGetBookingByApp(Nullable<int> absAppId)
        {
            ObjectParameter absAppIdParameter = absAppId.HasValue ?
                new ObjectParameter("absAppId", absAppId) :
                new ObjectParameter("absAppId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetBookingByApp_Result>("uspGetBookingByApp", absAppIdParameter);
        }
    
        /// <summary>
        /// Runs uspGetBookingExtension for the refBooking key. Because the key is Nullable, a call
        /// with no value still reaches the procedure with NULL; it does not throw here.
        /// </summary>
        public virtual ObjectResult<uspGetBookingExtension_Result> uspGetBookingExtension(Nullable<int> refBooking)
        {
            ObjectParameter refBookingParameter = refBooking.HasValue ?
                new ObjectParameter("refBooking", refBooking) :
                new ObjectParameter("refBooking", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetBookingExtension_Result>("uspGetBookingExtension", refBookingParameter);
        }
    
        /// <summary>
        /// Takes an account key and a min/max DateTime pair. The method does not check that min is
        /// before max; the pair goes to the procedure unchanged.
        /// </summary>
        public virtual ObjectResult<uspGetCalcAccBalance_Result> uspGetCalcAccBalance(Nullable<int> refAccount, Nullable<System.DateTime> min, Nullable<System.DateTime> max)
        {
            ObjectParameter refAccountParameter = refAccount.HasValue ?
                new ObjectParameter("refAccount", refAccount) :
                new ObjectParameter("refAccount", typeof(int));
    
            ObjectParameter minParameter = min.HasValue ?
                new ObjectParameter("min", min) :
                new ObjectParameter("min", typeof(System.DateTime));
    
            ObjectParameter maxParameter = max.HasValue ?
                new ObjectParameter("max", max) :
                new ObjectParameter("max", typeof(System.DateTime));
    
            // The three parameters travel in the order refAccount, min, max, which is the order of
            // the method's arguments.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetCalcAccBalance_Result>("uspGetCalcAccBalance", refAccountParameter, minParameter, maxParameter);
        }
    
        /// <summary>
        /// Passes a person key and a day to uspGetCalcAccount and maps the rows to
        /// uspGetCalcAccount_Result.
        /// </summary>
        public virtual ObjectResult<uspGetCalcAccount_Result> uspGetCalcAccount(Nullable<int> refPerson, Nullable<System.DateTime> day)
        {
            ObjectParameter refPersonParameter = refPerson.HasValue ?
                new ObjectParameter("refPerson", refPerson) :
                new ObjectParameter("refPerson", typeof(int));
    
            ObjectParameter dayParameter = day.HasValue ?
                new ObjectParameter("day", day) :
                new ObjectParameter("day", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetCalcAccount_Result>("uspGetCalcAccount", refPersonParameter, dayParameter);
        }
    
        /// <summary>
        /// Has the same shape as uspGetCalcAccount, except that the key is refAccount. Both
        /// parameters may be sent as NULL.
        /// </summary>
        public virtual ObjectResult<uspGetCalcAccPeriod_Result> uspGetCalcAccPeriod(Nullable<int> refAccount, Nullable<System.DateTime> day)
        {
            ObjectParameter refAccountParameter = refAccount.HasValue ?
                new ObjectParameter("refAccount", refAccount) :
                new ObjectParameter("refAccount", typeof(int));
    
            ObjectParameter dayParameter = day.HasValue ?
                new ObjectParameter("day", day) :
                new ObjectParameter("day", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetCalcAccPeriod_Result>("uspGetCalcAccPeriod", refAccountParameter, dayParameter);
        }
    
        /// <summary>
        /// Mixes both null styles. refCalculation is a Nullable int checked with HasValue, and type
        /// is a reference string checked against null. For example, (7, null) sends 7 and a NULL
        /// string.
        /// </summary>
        public virtual ObjectResult<uspGetCalculationExtension_Result> uspGetCalculationExtension(Nullable<int> refCalculation, string type)
        {
            ObjectParameter refCalculationParameter = refCalculation.HasValue ?
                new ObjectParameter("refCalculation", refCalculation) :
                new ObjectParameter("refCalculation", typeof(int));
    
            // An empty string is not null, so "" is sent as a value, not as NULL.
            ObjectParameter typeParameter = type != null ?
                new ObjectParameter("type", type) :
                new ObjectParameter("type", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetCalculationExtension_Result>("uspGetCalculationExtension", refCalculationParameter, typeParameter);
        }
    
        /// <summary>
        /// One of four methods taking only refDailyBalance. This one returns
        /// uspGetDailyAbsences_Result rows.
        /// </summary>
        public virtual ObjectResult<uspGetDailyAbsences_Result> uspGetDailyAbsences(Nullable<int> refDailyBalance)
        {
            ObjectParameter refDailyBalanceParameter = refDailyBalance.HasValue ?
                new ObjectParameter("refDailyBalance", refDailyBalance) :
                new ObjectParameter("refDailyBalance", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetDailyAbsences_Result>("uspGetDailyAbsences", refDailyBalanceParameter);
        }
    
        /// <summary>
        /// Passes a person key, a from/to DateTime range and two flags, calculate and changedOnly.
        /// Any of the five may be absent and is then sent as NULL. The range is not validated here.
        /// </summary>
        public virtual ObjectResult<uspGetDailyBalance_Result> uspGetDailyBalance(Nullable<int> personId, Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<bool> calculate, Nullable<bool> changedOnly)
        {
            ObjectParameter personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            ObjectParameter fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));
    
            ObjectParameter toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));
    
            ObjectParameter calculateParameter = calculate.HasValue ?
                new ObjectParameter("calculate", calculate) :
                new ObjectParameter("calculate", typeof(bool));
    
            ObjectParameter changedOnlyParameter = changedOnly.HasValue ?
                new ObjectParameter("changedOnly", changedOnly) :
                new ObjectParameter("changedOnly", typeof(bool));
    
            // All five parameters are handed over together. The rows come back as
            // uspGetDailyBalance_Result, built as they are read.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetDailyBalance_Result>("uspGetDailyBalance", personIdParameter, fromParameter, toParameter, calculateParameter, changedOnlyParameter);
        }
    
        /// <summary>
        /// Takes a person key and four bool flags whose names are kept exactly as the procedure's
        /// parameter names, including coreviloation and inc_project. Renaming an argument is
        /// harmless, but changing a name string breaks the mapping.
        /// </summary>
        public virtual ObjectResult<uspGetDailyBalanceInc_Result> uspGetDailyBalanceInc(Nullable<int> personId, Nullable<bool> coreviloation, Nullable<bool> withoutbooking, Nullable<bool> inc, Nullable<bool> inc_project)
        {
            ObjectParameter personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            ObjectParameter coreviloationParameter = coreviloation.HasValue ?
                new ObjectParameter("coreviloation", coreviloation) :
                new ObjectParameter("coreviloation", typeof(bool));
    
            ObjectParameter withoutbookingParameter = withoutbooking.HasValue ?
                new ObjectParameter("withoutbooking", withoutbooking) :
                new ObjectParameter("withoutbooking", typeof(bool));
    
            ObjectParameter incParameter = inc.HasValue ?
                new ObjectParameter("inc", inc) :
                new ObjectParameter("inc", typeof(bool));
    
            ObjectParameter inc_projectParameter = inc_project.HasValue ?
                new ObjectParameter("inc_project", inc_project) :
                new ObjectParameter("inc_project", typeof(bool));
    
            // The parameter name strings here, not the C# variable names, are what bind to the
            // procedure.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetDailyBalanceInc_Result>("uspGetDailyBalanceInc", personIdParameter, coreviloationParameter, withoutbookingParameter, incParameter, inc_projectParameter);
        }
    
        /// <summary>
        /// Runs uspGetDailyCoreViolation for one refDailyBalance key and returns its rows typed as
        /// uspGetDailyCoreViolation_Result.
        /// </summary>
        public virtual ObjectResult<uspGetDailyCoreViolation_Result> uspGetDailyCoreViolation(Nullable<int> refDailyBalance)
        {
            ObjectParameter refDailyBalanceParameter = refDailyBalance.HasValue ?
                new ObjectParameter("refDailyBalance", refDailyBalance) :
                new ObjectParameter("refDailyBalance", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetDailyCoreViolation_Result>("uspGetDailyCoreViolation", refDailyBalanceParameter);
        }
    
        /// <summary>
        /// Same input as the neighbouring daily methods; it returns uspGetDailyInconsistent_Result
        /// rows.
        /// </summary>
        public virtual ObjectResult<uspGetDailyInconsistent_Result> uspGetDailyInconsistent(Nullable<int> refDailyBalance)
        {
            ObjectParameter refDailyBalanceParameter = refDailyBalance.HasValue ?
                new ObjectParameter("refDailyBalance", refDailyBalance) :
                new ObjectParameter("refDailyBalance", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetDailyInconsistent_Result>("uspGetDailyInconsistent", refDailyBalanceParameter);
        }
    
        /// <summary>
        /// Same input again, returning uspGetDailyProjects_Result rows for the given
        /// refDailyBalance.
        /// </summary>
        public virtual ObjectResult<uspGetDailyProjects_Result> uspGetDailyProjects(Nullable<int> refDailyBalance)
        {
            ObjectParameter refDailyBalanceParameter = refDailyBalance.HasValue ?
                new ObjectParameter("refDailyBalance", refDailyBalance) :
                new ObjectParameter("refDailyBalance", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetDailyProjects_Result>("uspGetDailyProjects", refDailyBalanceParameter);
        }
    
        /// <summary>
        /// Last of the refDailyBalance-only wrappers. It returns uspGetDailyTimeViolation_Result
        /// rows.
        /// </summary>
        public virtual ObjectResult<uspGetDailyTimeViolation_Result> uspGetDailyTimeViolation(Nullable<int> refDailyBalance)
        {
            ObjectParameter refDailyBalanceParameter = refDailyBalance.HasValue ?
                new ObjectParameter("refDailyBalance", refDailyBalance) :
                new ObjectParameter("refDailyBalance", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetDailyTimeViolation_Result>("uspGetDailyTimeViolation", refDailyBalanceParameter);
        }
    
        /// <summary>
        /// Six inputs are built here. The last three arguments are ObjectParameter objects supplied
        /// by the caller and passed through unchanged. Their names and types must match the
        /// procedure's output parameters, and after the call returns their Value properties hold
        /// what the procedure wrote back.
        /// </summary>
        public virtual int uspGetDailyWorkingSequent(Nullable<int> dailyBalanceId, Nullable<int> maxTimeInSec, Nullable<int> excludeTimeInSec, Nullable<System.DateTime> beginTime, Nullable<System.DateTime> begin, Nullable<System.DateTime> end, ObjectParameter bookingTimePause, ObjectParameter pauseDuration, ObjectParameter maxPauseInSec)
        {
            // Durations go in as whole seconds (int). For example, maxTimeInSec = 3600 is sent as
            // 3600, and a null is sent as NULL.
            ObjectParameter dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));
    
            ObjectParameter maxTimeInSecParameter = maxTimeInSec.HasValue ?
                new ObjectParameter("maxTimeInSec", maxTimeInSec) :
                new ObjectParameter("maxTimeInSec", typeof(int));
    
            ObjectParameter excludeTimeInSecParameter = excludeTimeInSec.HasValue ?
                new ObjectParameter("excludeTimeInSec", excludeTimeInSec) :
                new ObjectParameter("excludeTimeInSec", typeof(int));
    
            ObjectParameter beginTimeParameter = beginTime.HasValue ?
                new ObjectParameter("beginTime", beginTime) :
                new ObjectParameter("beginTime", typeof(System.DateTime));
    
            ObjectParameter beginParameter = begin.HasValue ?
                new ObjectParameter("begin", begin) :
                new ObjectParameter("begin", typeof(System.DateTime));
    
            ObjectParameter endParameter = end.HasValue ?
                new ObjectParameter("end", end) :
                new ObjectParameter("end", typeof(System.DateTime));
    
            // The non-generic ExecuteFunction runs the procedure without reading rows and returns
            // the rows-affected count as int. Because nothing is left to enumerate, the output
            // parameters are already filled when this line returns.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspGetDailyWorkingSequent", dailyBalanceIdParameter, maxTimeInSecParameter, excludeTimeInSecParameter, beginTimeParameter, beginParameter, endParameter, bookingTimePause, pauseDuration, maxPauseInSec);
        }
    
        /// <summary>
        /// Returns a column of nullable DateTime values for a single string argument. A NULL in the
        /// result arrives as a DateTime? without a value.
        /// </summary>
        public virtual ObjectResult<Nullable<System.DateTime>> uspGetDateOfLastExecutionOfProcedure(string param1)
        {
            ObjectParameter param1Parameter = param1 != null ?
                new ObjectParameter("param1", param1) :
                new ObjectParameter("param1", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<Nullable<System.DateTime>>("uspGetDateOfLastExecutionOfProcedure", param1Parameter);
        }
    
        /// <summary>
        /// Runs uspGetDeviceAbsences for an optional id and maps the rows to
        /// uspGetDeviceAbsences_Result.
        /// </summary>
        public virtual ObjectResult<uspGetDeviceAbsences_Result> uspGetDeviceAbsences(Nullable<int> id)
        {
            ObjectParameter idParameter = id.HasValue ?
                new ObjectParameter("id", id) :
                new ObjectParameter("id", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetDeviceAbsences_Result>("uspGetDeviceAbsences", idParameter);
        }
    
        /// <summary>
        /// Identical in shape to uspGetDeviceAbsences, but maps the rows to
        /// uspGetDeviceProjects_Result.
        /// </summary>
        public virtual ObjectResult<uspGetDeviceProjects_Result> uspGetDeviceProjects(Nullable<int> id)
        {
            ObjectParameter idParameter = id.HasValue ?
                new ObjectParameter("id", id) :
                new ObjectParameter("id", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetDeviceProjects_Result>("uspGetDeviceProjects", idParameter);
        }
    
        /// <summary>
        /// msg is a caller-built ObjectParameter that sits between the two built parameters. The
        /// order errNo, msg, locale therefore mixes internal and caller-owned parameters. After the
        /// call, msg.Value holds whatever the procedure assigned.
        /// </summary>
        public virtual int uspGetErrorText(Nullable<int> errNo, ObjectParameter msg, string locale)
        {
            ObjectParameter errNoParameter = errNo.HasValue ?
                new ObjectParameter("errNo", errNo) :
                new ObjectParameter("errNo", typeof(int));
    
            ObjectParameter localeParameter = locale != null ?
                new ObjectParameter("locale", locale) :
                new ObjectParameter("locale", typeof(string));
    
            // The int returned is the rows-affected count from the non-generic ExecuteFunction,
            // not an error number.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspGetErrorText", errNoParameter, msg, localeParameter);
        }
    
        /// <summary>
        /// Takes only a locale and returns uspGetErrorTextAll_Result rows. A null locale is sent as
        /// a NULL string.
        /// </summary>
        public virtual ObjectResult<uspGetErrorTextAll_Result> uspGetErrorTextAll(string locale)
        {
            ObjectParameter localeParameter = locale != null ?
                new ObjectParameter("locale", locale) :
                new ObjectParameter("locale", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetErrorTextAll_Result>("uspGetErrorTextAll", localeParameter);
        }
    
        /// <summary>
        /// Passes a string called substring and an optional department flag. No pattern or wildcard
        /// is added here; the text is sent exactly as given.
        /// </summary>
        public virtual ObjectResult<uspGetGroupByName_Result> uspGetGroupByName(string substring, Nullable<bool> department)
        {
            ObjectParameter substringParameter = substring != null ?
                new ObjectParameter("substring", substring) :
                new ObjectParameter("substring", typeof(string));
    
            ObjectParameter departmentParameter = department.HasValue ?
                new ObjectParameter("department", department) :
                new ObjectParameter("department", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetGroupByName_Result>("uspGetGroupByName", substringParameter, departmentParameter);
        }
    
        /// <summary>
        /// Passes a person key and an int named last, both optional, and maps the rows to
        /// uspGetLastAbsence_Result.
        /// </summary>
        public virtual ObjectResult<uspGetLastAbsence_Result> uspGetLastAbsence(Nullable<int> personId, Nullable<int> last)
        {
            ObjectParameter personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            ObjectParameter lastParameter = last.HasValue ?
                new ObjectParameter("last", last) :
                new ObjectParameter("last", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetLastAbsence_Result>("uspGetLastAbsence", personIdParameter, lastParameter);
        }
    
        /// <summary>
        /// Extends the uspGetLastAbsence inputs with a workTime flag, in the order personId, last,
        /// workTime.
        /// </summary>
        public virtual ObjectResult<uspGetLastProject_Result> uspGetLastProject(Nullable<int> personId, Nullable<int> last, Nullable<bool> workTime)
        {
            ObjectParameter personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            ObjectParameter lastParameter = last.HasValue ?
                new ObjectParameter("last", last) :
                new ObjectParameter("last", typeof(int));
    
            ObjectParameter workTimeParameter = workTime.HasValue ?
                new ObjectParameter("workTime", workTime) :
                new ObjectParameter("workTime", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetLastProject_Result>("uspGetLastProject", personIdParameter, lastParameter, workTimeParameter);
        }
    
        /// <summary>
        /// Uses person_id with an underscore as both the argument name and the parameter name
        /// string. This differs from personId in the other methods, and the string has to match
        /// this procedure.
        /// </summary>
        public virtual ObjectResult<uspGetLoggedUsersGroup_Result> uspGetLoggedUsersGroup(Nullable<int> person_id)
        {
            ObjectParameter person_idParameter = person_id.HasValue ?
                new ObjectParameter("person_id", person_id) :
                new ObjectParameter("person_id", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetLoggedUsersGroup_Result>("uspGetLoggedUsersGroup", person_idParameter);
        }
    
        /// <summary>
        /// Takes the same person_id input as uspGetLoggedUsersGroup and returns
        /// uspGetLoggedUsersPerson_Result rows.
        /// </summary>
        public virtual ObjectResult<uspGetLoggedUsersPerson_Result> uspGetLoggedUsersPerson(Nullable<int> person_id)
        {
            ObjectParameter person_idParameter = person_id.HasValue ?
                new ObjectParameter("person_id", person_id) :
                new ObjectParameter("person_id", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetLoggedUsersPerson_Result>("uspGetLoggedUsersPerson", person_idParameter);
        }
    
        /// <summary>
        /// Returns a column of string values for one userName argument. A null userName is sent as
        /// a NULL string, not skipped.
        /// </summary>
        public virtual ObjectResult<string> uspGetOIDCSecret(string userName)
        {
            ObjectParameter userNameParameter = userName != null ?
                new ObjectParameter("userName", userName) :
                new ObjectParameter("userName", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<string>("uspGetOIDCSecret", userNameParameter);
        }
    
        /// <summary>
        /// Passes a person key, a day and a workTime flag, and maps the rows to
        /// uspGetOpenProject_Result.
        /// </summary>
        public virtual ObjectResult<uspGetOpenProject_Result> uspGetOpenProject(Nullable<int> personId, Nullable<System.DateTime> day, Nullable<bool> workTime)
        {
            ObjectParameter personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            ObjectParameter dayParameter = day.HasValue ?
                new ObjectParameter("day", day) :
                new ObjectParameter("day", typeof(System.DateTime));
    
            ObjectParameter workTimeParameter = workTime.HasValue ?
                new ObjectParameter("workTime", workTime) :
                new ObjectParameter("workTime", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetOpenProject_Result>("uspGetOpenProject", personIdParameter, dayParameter, workTimeParameter);
        }
    
        /// <summary>
        /// Passes a person key and a from/to range. Each missing value becomes a NULL of the
        /// matching type, int or DateTime.
        /// </summary>
        public virtual ObjectResult<uspGetPersonalShiftsForSubordinatedPersons_Result> uspGetPersonalShiftsForSubordinatedPersons(Nullable<int> personId, Nullable<System.DateTime> from, Nullable<System.DateTime> to)
        {
            ObjectParameter personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            ObjectParameter fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));
    
            ObjectParameter toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetPersonalShiftsForSubordinatedPersons_Result>("uspGetPersonalShiftsForSubordinatedPersons", personIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Passes a person key, a day and a withCalculated flag. As everywhere in this class, the
        /// result can be enumerated only once, so callers that need the rows twice must copy them
        /// first.
        /// </summary>
        public virtual ObjectResult<uspGetPersonBooking_Result> uspGetPersonBooking(Nullable<int> personId, Nullable<System.DateTime> day, Nullable<bool> withCalculated)
        {
            ObjectParameter personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            ObjectParameter dayParameter = day.HasValue ?
                new ObjectParameter("day", day) :
                new ObjectParameter("day", typeof(System.DateTime));
    
            ObjectParameter withCalculatedParameter = withCalculated.HasValue ?
                new ObjectParameter("withCalculated", withCalculated) :
                new ObjectParameter("withCalculated", typeof(bool));
    
            // The procedure runs here, when the method is called, and the open ObjectResult is
            // returned for the caller to read.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGetPersonBooking_Result>("uspGetPersonBooking", personIdParameter, dayParameter, withCalculatedParameter);
        }
    }
}
