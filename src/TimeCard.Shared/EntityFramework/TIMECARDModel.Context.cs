/*
 * Exposes the model's composable database functions as LINQ query sources on an Entity Framework 6
 * DbContext. Each method wraps its arguments in ObjectParameter objects and builds an Entity SQL
 * call of the form [TIMECARDEntities].[function](@a, @b) through the underlying ObjectContext. A
 * missing nullable value or a null string becomes a typed parameter with no value. Calling a
 * method runs nothing: the returned IQueryable goes to the database only when it is enumerated, so
 * callers can add Where, Select or joins first and have them translated into the same statement.
 * The DbFunction attributes tie each method to the model function of the same name in the
 * TIMECARDEntities namespace, which also lets these methods appear inside other LINQ queries
 * against this context.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    using System.Linq;
    
    public partial class TIMECARDEntities : DbContext
    {
        [DbFunction("TIMECARDEntities", "getAbsOvrPersonAll")]
        public virtual IQueryable<getAbsOvrPersonAll_Result> getAbsOvrPersonAll(Nullable<System.DateTime> startDate, Nullable<int> days, Nullable<int> userId, Nullable<bool> isElevated, string options, Nullable<int> absenceTypes, string absenceIds, string personIds, Nullable<int> isAlt)
        {
            // When startDate has a value, that value is bound. When it is null, the parameter is
            // created with only its CLR type, so its Value stays null and the database receives
            // NULL typed as a date. Example: startDate null yields ObjectParameter("startDate",
            // typeof(DateTime)) with Value null.
            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("startDate", startDate) :
                new ObjectParameter("startDate", typeof(System.DateTime));
    
            // Example: days = 7 binds the int 7. days = null binds an int-typed NULL, which the
            // query text still passes in its position as @days.
            var daysParameter = days.HasValue ?
                new ObjectParameter("days", days) :
                new ObjectParameter("days", typeof(int));
    
            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));
    
            // isElevated binds as a bool, and a null becomes a bool-typed NULL rather than false.
            // The function therefore sees three possible states.
            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));
    
            // Strings are checked against null, since they have no HasValue. Any non-null string
            // is bound exactly as given, so only null reaches the function as NULL.
            var optionsParameter = options != null ?
                new ObjectParameter("options", options) :
                new ObjectParameter("options", typeof(string));
    
            var absenceTypesParameter = absenceTypes.HasValue ?
                new ObjectParameter("absenceTypes", absenceTypes) :
                new ObjectParameter("absenceTypes", typeof(int));
    
            var absenceIdsParameter = absenceIds != null ?
                new ObjectParameter("absenceIds", absenceIds) :
                new ObjectParameter("absenceIds", typeof(string));
    
            // personIds is one string, not a collection. It is bound unchanged, so whatever format
            // the ids are written in must be one the database function reads.
            var personIdsParameter = personIds != null ?
                new ObjectParameter("personIds", personIds) :
                new ObjectParameter("personIds", typeof(string));
    
            // isAlt is an int in this method, so callers pass a number rather than a bool.
            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(int));
    
            // DbContext implements IObjectContextAdapter explicitly, so the cast is needed to
            // reach the ObjectContext whose CreateQuery accepts Entity SQL. The query is only
            // composed here. Any error raised by the function itself appears when the result is
            // enumerated, not in this method.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAbsOvrPersonAll_Result>("[TIMECARDEntities].[getAbsOvrPersonAll](@startDate, @days, @userId, @isElevated, @options, @absenceTypes, @absenceIds, @personIds, @isAlt)", startDateParameter, daysParameter, userIdParameter, isElevatedParameter, optionsParameter, absenceTypesParameter, absenceIdsParameter, personIdsParameter, isAltParameter);
        }
    
        /// <summary>
        /// Takes an explicit endDate where getAbsOvrPersonAll takes a days count, and adds
        /// functionId as a tenth argument. Parameter handling and deferred execution are the same
        /// as in that method.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAbsOvrPersonAllIntern")]
        public virtual IQueryable<getAbsOvrPersonAllIntern_Result> getAbsOvrPersonAllIntern(Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate, Nullable<int> userId, Nullable<bool> isElevated, string options, Nullable<int> absenceTypes, string absenceIds, string personIds, Nullable<int> isAlt, Nullable<int> functionId)
        {
            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("startDate", startDate) :
                new ObjectParameter("startDate", typeof(System.DateTime));
    
            // endDate follows the same null rule as startDate. This method sets no ordering
            // between the two dates and passes both through unchanged.
            var endDateParameter = endDate.HasValue ?
                new ObjectParameter("endDate", endDate) :
                new ObjectParameter("endDate", typeof(System.DateTime));
    
            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));
    
            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));
    
            var optionsParameter = options != null ?
                new ObjectParameter("options", options) :
                new ObjectParameter("options", typeof(string));
    
            var absenceTypesParameter = absenceTypes.HasValue ?
                new ObjectParameter("absenceTypes", absenceTypes) :
                new ObjectParameter("absenceTypes", typeof(int));
    
            var absenceIdsParameter = absenceIds != null ?
                new ObjectParameter("absenceIds", absenceIds) :
                new ObjectParameter("absenceIds", typeof(string));
    
            var personIdsParameter = personIds != null ?
                new ObjectParameter("personIds", personIds) :
                new ObjectParameter("personIds", typeof(string));
    
            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(int));
    
            // functionId is bound last, matching its position as the tenth argument in the query
            // text below.
            var functionIdParameter = functionId.HasValue ?
                new ObjectParameter("functionId", functionId) :
                new ObjectParameter("functionId", typeof(int));
    
            // Ten ObjectParameters are handed to CreateQuery. Entity Framework binds them to the
            // text by name, so their argument order here does not matter, but the @ list inside
            // the text must follow the function's declared order.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAbsOvrPersonAllIntern_Result>("[TIMECARDEntities].[getAbsOvrPersonAllIntern](@startDate, @endDate, @userId, @isElevated, @options, @absenceTypes, @absenceIds, @personIds, @isAlt, @functionId)", startDateParameter, endDateParameter, userIdParameter, isElevatedParameter, optionsParameter, absenceTypesParameter, absenceIdsParameter, personIdsParameter, isAltParameter, functionIdParameter);
        }
    
        /// <summary>
        /// Selects by a year number and a single personId instead of a date range or an id list.
        /// Here isAlt comes before options, unlike in getAbsOvrPersonAll, so the @ list in the text
        /// follows this method's own order.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAbsOvrYearData")]
        public virtual IQueryable<getAbsOvrYearData_Result> getAbsOvrYearData(Nullable<int> year, Nullable<int> personId, Nullable<int> userId, Nullable<bool> isElevated, Nullable<int> isAlt, string options, Nullable<int> absenceTypes, string absenceIds)
        {
            // year is bound as a plain int, not a date, and a null year becomes an int-typed NULL.
            var yearParameter = year.HasValue ?
                new ObjectParameter("year", year) :
                new ObjectParameter("year", typeof(int));
    
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));
    
            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));
    
            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(int));
    
            var optionsParameter = options != null ?
                new ObjectParameter("options", options) :
                new ObjectParameter("options", typeof(string));
    
            var absenceTypesParameter = absenceTypes.HasValue ?
                new ObjectParameter("absenceTypes", absenceTypes) :
                new ObjectParameter("absenceTypes", typeof(int));
    
            var absenceIdsParameter = absenceIds != null ?
                new ObjectParameter("absenceIds", absenceIds) :
                new ObjectParameter("absenceIds", typeof(string));
    
            // Eight parameters are passed in the order year, personId, userId, isElevated, isAlt,
            // options, absenceTypes, absenceIds. Renaming a parameter in only the ObjectParameter
            // or only the text leaves an @name with nothing bound to it.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAbsOvrYearData_Result>("[TIMECARDEntities].[getAbsOvrYearData](@year, @personId, @userId, @isElevated, @isAlt, @options, @absenceTypes, @absenceIds)", yearParameter, personIdParameter, userIdParameter, isElevatedParameter, isAltParameter, optionsParameter, absenceTypesParameter, absenceIdsParameter);
        }
    
        /// <summary>
        /// Takes startDate and endDate instead of a year. Unlike getAbsOvrYearData it has no
        /// isElevated argument, so its eight values are a different set than the eight in that
        /// method.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAbsOvrYearDataIntern")]
        public virtual IQueryable<getAbsOvrYearDataIntern_Result> getAbsOvrYearDataIntern(Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate, Nullable<int> personId, Nullable<int> userId, Nullable<int> isAlt, string options, Nullable<int> absenceTypes, string absenceIds)
        {
            // A null startDate or endDate binds a DateTime-typed NULL, the same as in the
            // person-level functions above.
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
    
            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(int));
    
            var optionsParameter = options != null ?
                new ObjectParameter("options", options) :
                new ObjectParameter("options", typeof(string));
    
            var absenceTypesParameter = absenceTypes.HasValue ?
                new ObjectParameter("absenceTypes", absenceTypes) :
                new ObjectParameter("absenceTypes", typeof(int));
    
            var absenceIdsParameter = absenceIds != null ?
                new ObjectParameter("absenceIds", absenceIds) :
                new ObjectParameter("absenceIds", typeof(string));
    
            // The @ order here starts with the two dates, then personId, userId and isAlt,
            // matching this function's own declaration rather than getAbsOvrYearData's.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAbsOvrYearDataIntern_Result>("[TIMECARDEntities].[getAbsOvrYearDataIntern](@startDate, @endDate, @personId, @userId, @isAlt, @options, @absenceTypes, @absenceIds)", startDateParameter, endDateParameter, personIdParameter, userIdParameter, isAltParameter, optionsParameter, absenceTypesParameter, absenceIdsParameter);
        }
    
        /// <summary>
        /// Returns getAllAbsenceBooking_Result rows for a from/to range and one personId. A null
        /// personId goes through as an int-typed NULL, and the database function decides what that
        /// selects.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAllAbsenceBooking")]
        public virtual IQueryable<getAllAbsenceBooking_Result> getAllAbsenceBooking(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId)
        {
            // from is only a contextual keyword in C#, so it is valid as a parameter name. The
            // Entity SQL text refers to it as @from.
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));
    
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAllAbsenceBooking_Result>("[TIMECARDEntities].[getAllAbsenceBooking](@from, @to, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// Takes a single day together with currentPersonId and isElevated. getAllImportDataIntern
        /// below has the same signature and parameter names and differs only in the function it
        /// calls and its result type.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAllImportData")]
        public virtual IQueryable<getAllImportData_Result> getAllImportData(Nullable<System.DateTime> day, Nullable<int> currentPersonId, Nullable<bool> isElevated)
        {
            var dayParameter = day.HasValue ?
                new ObjectParameter("day", day) :
                new ObjectParameter("day", typeof(System.DateTime));
    
            // currentPersonId keeps its full name in both the ObjectParameter and the text, unlike
            // the userId or personId used by other functions in this context.
            var currentPersonIdParameter = currentPersonId.HasValue ?
                new ObjectParameter("currentPersonId", currentPersonId) :
                new ObjectParameter("currentPersonId", typeof(int));
    
            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAllImportData_Result>("[TIMECARDEntities].[getAllImportData](@day, @currentPersonId, @isElevated)", dayParameter, currentPersonIdParameter, isElevatedParameter);
        }
    
        [DbFunction("TIMECARDEntities", "getAllImportDataIntern")]
        public virtual IQueryable<getAllImportDataIntern_Result> getAllImportDataIntern(Nullable<System.DateTime> day, Nullable<int> currentPersonId, Nullable<bool> isElevated)
        {
            var dayParameter = day.HasValue ?
                new ObjectParameter("day", day) :
                new ObjectParameter("day", typeof(System.DateTime));
    
            var currentPersonIdParameter = currentPersonId.HasValue ?
                new ObjectParameter("currentPersonId", currentPersonId) :
                new ObjectParameter("currentPersonId", typeof(int));
    
            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));
    
            // Uses the same three @ names as getAllImportData. Only the function name in the text
            // and the result type change, so an edit to one method's names does not carry over to
            // the other.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAllImportDataIntern_Result>("[TIMECARDEntities].[getAllImportDataIntern](@day, @currentPersonId, @isElevated)", dayParameter, currentPersonIdParameter, isElevatedParameter);
        }
    
        /// <summary>
        /// Puts userId, isElevated and functionId before the date range and accepts personIds as
        /// one string. Six parameters are bound, in the order the text lists them.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAllPersonsInternal_v2")]
        public virtual IQueryable<getAllPersonsInternal_v2_Result> getAllPersonsInternal_v2(Nullable<int> userId, Nullable<bool> isElevated, Nullable<int> functionId, Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate, string personIds)
        {
            var userIdParameter = userId.HasValue ?
                new ObjectParameter("userId", userId) :
                new ObjectParameter("userId", typeof(int));
    
            var isElevatedParameter = isElevated.HasValue ?
                new ObjectParameter("isElevated", isElevated) :
                new ObjectParameter("isElevated", typeof(bool));
    
            var functionIdParameter = functionId.HasValue ?
                new ObjectParameter("functionId", functionId) :
                new ObjectParameter("functionId", typeof(int));
    
            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("startDate", startDate) :
                new ObjectParameter("startDate", typeof(System.DateTime));
    
            var endDateParameter = endDate.HasValue ?
                new ObjectParameter("endDate", endDate) :
                new ObjectParameter("endDate", typeof(System.DateTime));
    
            // A null personIds binds a string-typed NULL, so the function receives no list at all
            // rather than an empty one.
            var personIdsParameter = personIds != null ?
                new ObjectParameter("personIds", personIds) :
                new ObjectParameter("personIds", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAllPersonsInternal_v2_Result>("[TIMECARDEntities].[getAllPersonsInternal_v2](@userId, @isElevated, @functionId, @startDate, @endDate, @personIds)", userIdParameter, isElevatedParameter, functionIdParameter, startDateParameter, endDateParameter, personIdsParameter);
        }
    
        /// <summary>
        /// isJSON and isAlt are both Nullable&lt;bool&gt; here. So isAlt binds as a bool parameter,
        /// unlike the int isAlt taken by the absence functions above.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAllRowData")]
        public virtual IQueryable<getAllRowData_Result> getAllRowData(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId, Nullable<bool> isJSON, Nullable<bool> isAlt)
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
    
            // The typeof(bool) fallback means a null isAlt is sent as a bool-typed NULL.
            var isAltParameter = isAlt.HasValue ?
                new ObjectParameter("isAlt", isAlt) :
                new ObjectParameter("isAlt", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAllRowData_Result>("[TIMECARDEntities].[getAllRowData](@from, @to, @personId, @isJSON, @isAlt)", fromParameter, toParameter, personIdParameter, isJSONParameter, isAltParameter);
        }
    
        /// <summary>
        /// This method's parameter names are capitalized (PersonID, StartDate, EndDate, Forecast)
        /// while its C# arguments are not. The names that must agree are the ObjectParameter names
        /// and the @ names in the query text, and here they match.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getAutoResponderAbsencesByDate")]
        public virtual IQueryable<getAutoResponderAbsencesByDate_Result> getAutoResponderAbsencesByDate(Nullable<int> personID, Nullable<System.DateTime> startDate, Nullable<System.DateTime> endDate, Nullable<int> forecast)
        {
            // Example: personID = 5 produces ObjectParameter("PersonID", 5), which the text refers
            // to as @PersonID.
            var personIDParameter = personID.HasValue ?
                new ObjectParameter("PersonID", personID) :
                new ObjectParameter("PersonID", typeof(int));
    
            var startDateParameter = startDate.HasValue ?
                new ObjectParameter("StartDate", startDate) :
                new ObjectParameter("StartDate", typeof(System.DateTime));
    
            var endDateParameter = endDate.HasValue ?
                new ObjectParameter("EndDate", endDate) :
                new ObjectParameter("EndDate", typeof(System.DateTime));
    
            var forecastParameter = forecast.HasValue ?
                new ObjectParameter("Forecast", forecast) :
                new ObjectParameter("Forecast", typeof(int));
    
            // The method adds no defaults. A null forecast reaches the function as an int-typed
            // NULL, just like the other missing values.
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getAutoResponderAbsencesByDate_Result>("[TIMECARDEntities].[getAutoResponderAbsencesByDate](@PersonID, @StartDate, @EndDate, @Forecast)", personIDParameter, startDateParameter, endDateParameter, forecastParameter);
        }
    
        /// <summary>
        /// getBasisFreeDayProfile, getBasisFreeDayProfileInline and getBasisFreeDayProfileInline_AR
        /// take the same four arguments with the same names and types. They differ only in the
        /// function named in the query text and the result type each returns.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getBasisFreeDayProfile")]
        public virtual IQueryable<getBasisFreeDayProfile_Result> getBasisFreeDayProfile(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId, Nullable<bool> isJSON)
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
    
            // isJSON is bound as a bool, and a null becomes a bool-typed NULL.
            var isJSONParameter = isJSON.HasValue ?
                new ObjectParameter("isJSON", isJSON) :
                new ObjectParameter("isJSON", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getBasisFreeDayProfile_Result>("[TIMECARDEntities].[getBasisFreeDayProfile](@from, @to, @personId, @isJSON)", fromParameter, toParameter, personIdParameter, isJSONParameter);
        }
    
        /// <summary>
        /// Parameter handling is identical to getBasisFreeDayProfile; only the function name and
        /// result type differ.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getBasisFreeDayProfileInline")]
        public virtual IQueryable<getBasisFreeDayProfileInline_Result> getBasisFreeDayProfileInline(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId, Nullable<bool> isJSON)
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
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getBasisFreeDayProfileInline_Result>("[TIMECARDEntities].[getBasisFreeDayProfileInline](@from, @to, @personId, @isJSON)", fromParameter, toParameter, personIdParameter, isJSONParameter);
        }
    
        /// <summary>
        /// Same four parameters again. The _AR suffix is part of the function name in both the
        /// DbFunction attribute and the query text, and the two names must stay identical for the
        /// mapping to resolve.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getBasisFreeDayProfileInline_AR")]
        public virtual IQueryable<getBasisFreeDayProfileInline_AR_Result> getBasisFreeDayProfileInline_AR(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId, Nullable<bool> isJSON)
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
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getBasisFreeDayProfileInline_AR_Result>("[TIMECARDEntities].[getBasisFreeDayProfileInline_AR](@from, @to, @personId, @isJSON)", fromParameter, toParameter, personIdParameter, isJSONParameter);
        }
    
        /// <summary>
        /// From and To are capitalized in both their ObjectParameters and the query text, while
        /// personId is not. Keeping each pair spelled the same way is what lets the text find its
        /// bound values.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getBookingByWorkingDay")]
        public virtual IQueryable<getBookingByWorkingDay_Result> getBookingByWorkingDay(Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> personId)
        {
            // The C# argument from is stored under the name From. The lowercase name belongs only
            // to the method signature.
            var fromParameter = from.HasValue ?
                new ObjectParameter("From", from) :
                new ObjectParameter("From", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new ObjectParameter("To", to) :
                new ObjectParameter("To", typeof(System.DateTime));
    
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getBookingByWorkingDay_Result>("[TIMECARDEntities].[getBookingByWorkingDay](@From, @To, @personId)", fromParameter, toParameter, personIdParameter);
        }
    
        /// <summary>
        /// The single xmlInsert string is bound without any parsing or checking here. Its text is
        /// handed to GetColumns as-is, and a null binds a string-typed NULL.
        /// </summary>
        [DbFunction("TIMECARDEntities", "GetColumns")]
        public virtual IQueryable<GetColumns_Result> GetColumns(string xmlInsert)
        {
            var xmlInsertParameter = xmlInsert != null ?
                new ObjectParameter("xmlInsert", xmlInsert) :
                new ObjectParameter("xmlInsert", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<GetColumns_Result>("[TIMECARDEntities].[GetColumns](@xmlInsert)", xmlInsertParameter);
        }
    
        /// <summary>
        /// Takes no arguments, so the Entity SQL text ends in empty parentheses and CreateQuery
        /// receives no parameters. As with the other methods, the query runs only when the result
        /// is enumerated, and each new enumeration runs it again.
        /// </summary>
        [DbFunction("TIMECARDEntities", "getCorrectWorkingDays")]
        public virtual IQueryable<getCorrectWorkingDays_Result> getCorrectWorkingDays()
        {
            return ((IObjectContextAdapter)this).ObjectContext.CreateQuery<getCorrectWorkingDays_Result>("[TIMECARDEntities].[getCorrectWorkingDays]()");
        }
    }
}
