/*
 * Exposes database stored procedures as typed methods on the context. Each method turns its
 * arguments into named ObjectParameter objects, using a typed null parameter for any missing
 * value. It then passes them, with a function-import name, to the underlying ObjectContext through
 * ExecuteFunction and returns the integer that call reports. The methods share nothing but the
 * context, and none reads back output values or rows, so callers only ever get that count.
 * Procedure names and parameter names are plain strings, so they must stay in step with the entity
 * model's function imports.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class TIMECARDEntities : DbContext
    {
        /// <summary>
        /// Sends five arguments in the order personId, accId, calculationId, from, to. The week,
        /// month, quarter, half-year and year methods below build the same five parameters and
        /// differ only in the function-import name. Because the method is virtual, a subclass or
        /// test double can override it and skip the database entirely.
        /// </summary>
        public virtual int uspCalcAccWorkingTimeDay(Nullable<int> personId, Nullable<int> accId, Nullable<int> calculationId, Nullable<System.DateTime> from, Nullable<System.DateTime> to)
        {
            // A null personId still produces a parameter. The typeof(int) overload declares the
            // type with no value, so the procedure receives a NULL typed as int rather than
            // missing the argument. For example, personId = 42 binds 42, while personId = null
            // binds NULL of type int.
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var accIdParameter = accId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", accId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", typeof(int));
    
            var calculationIdParameter = calculationId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", calculationId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", typeof(int));
    
            // The typed overload matters most for dates. With from = null, the parameter still
            // carries DateTime as its type, so the provider can bind it even though no value
            // exists to infer a type from.
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("to", to) :
                new System.Data.Entity.Core.Objects.ObjectParameter("to", typeof(System.DateTime));
    
            // The cast to IObjectContextAdapter reaches the ObjectContext that DbContext wraps,
            // which is where ExecuteFunction lives. The name string and each ObjectParameter name
            // are not checked by the compiler, so a misspelling shows up only when the call runs.
            // The int returned is the count ExecuteFunction reports for the command, not data
            // produced by the procedure.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCalcAccWorkingTimeDay", personIdParameter, accIdParameter, calculationIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Takes the same argument list as the day method and sends it unchanged. Calling the wrong
        /// period method therefore compiles and runs against a different procedure without any
        /// warning.
        /// </summary>
        public virtual int uspCalcAccWorkingTimeHalfYear(Nullable<int> personId, Nullable<int> accId, Nullable<int> calculationId, Nullable<System.DateTime> from, Nullable<System.DateTime> to)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var accIdParameter = accId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", accId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", typeof(int));
    
            var calculationIdParameter = calculationId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", calculationId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("to", to) :
                new System.Data.Entity.Core.Objects.ObjectParameter("to", typeof(System.DateTime));
    
            // The only line that differs from the day wrapper is the function-import name, so
            // renaming the procedure in the model means changing just this string.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCalcAccWorkingTimeHalfYear", personIdParameter, accIdParameter, calculationIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Same five-parameter shape as the other period methods. Null handling for each argument
        /// follows the HasValue test used in the day method.
        /// </summary>
        public virtual int uspCalcAccWorkingTimeMonth(Nullable<int> personId, Nullable<int> accId, Nullable<int> calculationId, Nullable<System.DateTime> from, Nullable<System.DateTime> to)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var accIdParameter = accId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", accId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", typeof(int));
    
            var calculationIdParameter = calculationId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", calculationId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("to", to) :
                new System.Data.Entity.Core.Objects.ObjectParameter("to", typeof(System.DateTime));
    
            // Like every wrapper here, no ObjectParameter is kept after the call, so any output
            // value the procedure might set on a parameter is discarded.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCalcAccWorkingTimeMonth", personIdParameter, accIdParameter, calculationIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Quarter variant of the five-argument period call. from and to are passed as the caller
        /// gives them; this method does not align them to any period boundary.
        /// </summary>
        public virtual int uspCalcAccWorkingTimeQuarter(Nullable<int> personId, Nullable<int> accId, Nullable<int> calculationId, Nullable<System.DateTime> from, Nullable<System.DateTime> to)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var accIdParameter = accId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", accId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", typeof(int));
    
            var calculationIdParameter = calculationId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", calculationId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("to", to) :
                new System.Data.Entity.Core.Objects.ObjectParameter("to", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCalcAccWorkingTimeQuarter", personIdParameter, accIdParameter, calculationIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Week variant. Because personId, accId and calculationId are all Nullable&lt;int&gt;,
        /// swapping two of them at a call site compiles cleanly and silently sends the wrong
        /// values.
        /// </summary>
        public virtual int uspCalcAccWorkingTimeWeek(Nullable<int> personId, Nullable<int> accId, Nullable<int> calculationId, Nullable<System.DateTime> from, Nullable<System.DateTime> to)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var accIdParameter = accId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", accId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", typeof(int));
    
            var calculationIdParameter = calculationId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", calculationId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("to", to) :
                new System.Data.Entity.Core.Objects.ObjectParameter("to", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCalcAccWorkingTimeWeek", personIdParameter, accIdParameter, calculationIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Year variant. When both from and to are null, the procedure receives two typed NULL
        /// dates; nothing in this method rejects that case.
        /// </summary>
        public virtual int uspCalcAccWorkingTimeYear(Nullable<int> personId, Nullable<int> accId, Nullable<int> calculationId, Nullable<System.DateTime> from, Nullable<System.DateTime> to)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var accIdParameter = accId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", accId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("accId", typeof(int));
    
            var calculationIdParameter = calculationId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", calculationId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("calculationId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("to", to) :
                new System.Data.Entity.Core.Objects.ObjectParameter("to", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCalcAccWorkingTimeYear", personIdParameter, accIdParameter, calculationIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Unlike the period methods, takes no accId or calculationId, only a person and a from/to
        /// range, and builds three parameters.
        /// </summary>
        public virtual int uspCalculateAccounts(Nullable<int> personId, Nullable<System.DateTime> from, Nullable<System.DateTime> to)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("to", to) :
                new System.Data.Entity.Core.Objects.ObjectParameter("to", typeof(System.DateTime));
    
            // The parameters are passed in the order personId, from, to. Any parameter added to
            // the procedure must also be created above and appended here, or the call will not
            // supply it.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCalculateAccounts", personIdParameter, fromParameter, toParameter);
        }
    
        /// <summary>
        /// Adds a fourth, Boolean argument, changedOnly, after the person and date range.
        /// </summary>
        public virtual int uspCalculateDailyBalance(Nullable<int> personId, Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<bool> changedOnly)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("to", to) :
                new System.Data.Entity.Core.Objects.ObjectParameter("to", typeof(System.DateTime));
    
            // A null changedOnly is not turned into false. It is bound as a NULL typed as bool, so
            // a caller that needs false must pass false explicitly.
            var changedOnlyParameter = changedOnly.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("changedOnly", changedOnly) :
                new System.Data.Entity.Core.Objects.ObjectParameter("changedOnly", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCalculateDailyBalance", personIdParameter, fromParameter, toParameter, changedOnlyParameter);
        }
    
        /// <summary>
        /// Takes two ints, refPerson and refGroup, followed by two nullable bools, leader and
        /// isDefault, each forwarded as its value or as a typed NULL.
        /// </summary>
        public virtual int uspChangePersonGroups(Nullable<int> refPerson, Nullable<int> refGroup, Nullable<bool> leader, Nullable<bool> isDefault)
        {
            var refPersonParameter = refPerson.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("refPerson", refPerson) :
                new System.Data.Entity.Core.Objects.ObjectParameter("refPerson", typeof(int));
    
            var refGroupParameter = refGroup.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("refGroup", refGroup) :
                new System.Data.Entity.Core.Objects.ObjectParameter("refGroup", typeof(int));
    
            // leader and isDefault are separate nullable flags, so four combinations of true and
            // false plus NULL states are possible, and this method passes all of them through
            // unfiltered.
            var leaderParameter = leader.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("leader", leader) :
                new System.Data.Entity.Core.Objects.ObjectParameter("leader", typeof(bool));
    
            var isDefaultParameter = isDefault.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("isDefault", isDefault) :
                new System.Data.Entity.Core.Objects.ObjectParameter("isDefault", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspChangePersonGroups", refPersonParameter, refGroupParameter, leaderParameter, isDefaultParameter);
        }
    
        /// <summary>
        /// Takes six arguments: two ints, two dates and two strings, in the order person,
        /// refUserProfile, validFrom, validTo, domainUserName, entraUserName.
        /// </summary>
        public virtual int uspChangeUserData(Nullable<int> person, Nullable<int> refUserProfile, Nullable<System.DateTime> validFrom, Nullable<System.DateTime> validTo, string domainUserName, string entraUserName)
        {
            var personParameter = person.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("person", person) :
                new System.Data.Entity.Core.Objects.ObjectParameter("person", typeof(int));
    
            var refUserProfileParameter = refUserProfile.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("refUserProfile", refUserProfile) :
                new System.Data.Entity.Core.Objects.ObjectParameter("refUserProfile", typeof(int));
    
            var validFromParameter = validFrom.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("validFrom", validFrom) :
                new System.Data.Entity.Core.Objects.ObjectParameter("validFrom", typeof(System.DateTime));
    
            var validToParameter = validTo.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("validTo", validTo) :
                new System.Data.Entity.Core.Objects.ObjectParameter("validTo", typeof(System.DateTime));
    
            // Strings are reference types, so the test is != null rather than HasValue. An empty
            // string counts as present and is bound as a value; only a null reference yields the
            // typed string NULL parameter.
            var domainUserNameParameter = domainUserName != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("domainUserName", domainUserName) :
                new System.Data.Entity.Core.Objects.ObjectParameter("domainUserName", typeof(string));
    
            var entraUserNameParameter = entraUserName != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("entraUserName", entraUserName) :
                new System.Data.Entity.Core.Objects.ObjectParameter("entraUserName", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspChangeUserData", personParameter, refUserProfileParameter, validFromParameter, validToParameter, domainUserNameParameter, entraUserNameParameter);
        }
    
        /// <summary>
        /// Binds just two parameters: refPersonId as an int and userName as a string, with null
        /// handled as in the other string arguments.
        /// </summary>
        public virtual int uspChangeUserName(Nullable<int> refPersonId, string userName)
        {
            var refPersonIdParameter = refPersonId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("refPersonId", refPersonId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("refPersonId", typeof(int));
    
            var userNameParameter = userName != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("userName", userName) :
                new System.Data.Entity.Core.Objects.ObjectParameter("userName", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspChangeUserName", refPersonIdParameter, userNameParameter);
        }
    
        /// <summary>
        /// newPassword is bound to the parameter exactly as received; this method applies no
        /// transformation to the text before the call.
        /// </summary>
        public virtual int uspChangeUserPwd(Nullable<int> person, string newPassword)
        {
            var personParameter = person.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("person", person) :
                new System.Data.Entity.Core.Objects.ObjectParameter("person", typeof(int));
    
            var newPasswordParameter = newPassword != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("newPassword", newPassword) :
                new System.Data.Entity.Core.Objects.ObjectParameter("newPassword", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspChangeUserPwd", personParameter, newPasswordParameter);
        }
    
        /// <summary>
        /// Takes a person and a single start date, from, with no end date, so it builds only two
        /// parameters.
        /// </summary>
        public virtual int uspCheckAbsBooking(Nullable<int> personId, Nullable<System.DateTime> from)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckAbsBooking", personIdParameter, fromParameter);
        }
    
        /// <summary>
        /// Binds refAccess, cardNo and datetime, in that order. The last parameter name is the
        /// lowercase string "datetime", which must match the model's import exactly.
        /// </summary>
        public virtual int uspCheckACBookingForMultipleNotAllowed(Nullable<int> refAccess, string cardNo, Nullable<System.DateTime> datetime)
        {
            var refAccessParameter = refAccess.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("refAccess", refAccess) :
                new System.Data.Entity.Core.Objects.ObjectParameter("refAccess", typeof(int));
    
            var cardNoParameter = cardNo != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("cardNo", cardNo) :
                new System.Data.Entity.Core.Objects.ObjectParameter("cardNo", typeof(string));
    
            var datetimeParameter = datetime.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("datetime", datetime) :
                new System.Data.Entity.Core.Objects.ObjectParameter("datetime", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckACBookingForMultipleNotAllowed", refAccessParameter, cardNoParameter, datetimeParameter);
        }
    
        /// <summary>
        /// Has the same three arguments, in the same order and with the same names, as the previous
        /// method; only the function-import name differs.
        /// </summary>
        public virtual int uspCheckAlarmtime(Nullable<int> refAccess, string cardNo, Nullable<System.DateTime> datetime)
        {
            var refAccessParameter = refAccess.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("refAccess", refAccess) :
                new System.Data.Entity.Core.Objects.ObjectParameter("refAccess", typeof(int));
    
            var cardNoParameter = cardNo != null ?
                new System.Data.Entity.Core.Objects.ObjectParameter("cardNo", cardNo) :
                new System.Data.Entity.Core.Objects.ObjectParameter("cardNo", typeof(string));
    
            var datetimeParameter = datetime.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("datetime", datetime) :
                new System.Data.Entity.Core.Objects.ObjectParameter("datetime", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckAlarmtime", refAccessParameter, cardNoParameter, datetimeParameter);
        }
    
        /// <summary>
        /// Takes six arguments. targetTimeInSec is passed as a whole int with no unit conversion
        /// here. A caller holding a TimeSpan must convert it first; for example,
        /// TimeSpan.FromHours(8).TotalSeconds gives 28800, which must be cast to int before the
        /// call.
        /// </summary>
        public virtual int uspCheckAutoGeneratedGoing(Nullable<int> personId, Nullable<System.DateTime> begin, Nullable<System.DateTime> end, Nullable<int> targetTimeInSec, Nullable<int> dailyBalanceId, Nullable<int> autoEnd)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var beginParameter = begin.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("begin", begin) :
                new System.Data.Entity.Core.Objects.ObjectParameter("begin", typeof(System.DateTime));
    
            var endParameter = end.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("end", end) :
                new System.Data.Entity.Core.Objects.ObjectParameter("end", typeof(System.DateTime));
    
            var targetTimeInSecParameter = targetTimeInSec.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("targetTimeInSec", targetTimeInSec) :
                new System.Data.Entity.Core.Objects.ObjectParameter("targetTimeInSec", typeof(int));
    
            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("dailyBalanceId", typeof(int));
    
            // autoEnd is an int, not a bool, so any integer value the caller passes reaches the
            // procedure unchanged.
            var autoEndParameter = autoEnd.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("autoEnd", autoEnd) :
                new System.Data.Entity.Core.Objects.ObjectParameter("autoEnd", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckAutoGeneratedGoing", personIdParameter, beginParameter, endParameter, targetTimeInSecParameter, dailyBalanceIdParameter, autoEndParameter);
        }
    
        /// <summary>
        /// The order here is dailyBalanceId first, then personId, the reverse of most methods in
        /// this class. Since both are Nullable&lt;int&gt;, swapping them at a call site compiles
        /// without error.
        /// </summary>
        public virtual int uspCheckBreakTime(Nullable<int> dailyBalanceId, Nullable<int> personId, Nullable<System.DateTime> breakTime, Nullable<int> breakDurationInSec)
        {
            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("dailyBalanceId", typeof(int));
    
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var breakTimeParameter = breakTime.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("breakTime", breakTime) :
                new System.Data.Entity.Core.Objects.ObjectParameter("breakTime", typeof(System.DateTime));
    
            // breakDurationInSec is a separate int from breakTime. The method does not derive one
            // from the other, so the caller must keep them consistent.
            var breakDurationInSecParameter = breakDurationInSec.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("breakDurationInSec", breakDurationInSec) :
                new System.Data.Entity.Core.Objects.ObjectParameter("breakDurationInSec", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckBreakTime", dailyBalanceIdParameter, personIdParameter, breakTimeParameter, breakDurationInSecParameter);
        }
    
        /// <summary>
        /// Takes personId, scheduleId and a from date. scheduleId appears only in this method of
        /// the class.
        /// </summary>
        public virtual int uspCheckCalculationAccounts(Nullable<int> personId, Nullable<int> scheduleId, Nullable<System.DateTime> from)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var scheduleIdParameter = scheduleId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("scheduleId", scheduleId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("scheduleId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckCalculationAccounts", personIdParameter, scheduleIdParameter, fromParameter);
        }
    
        /// <summary>
        /// Binds one DateTime parameter named "value". Any time-of-day portion is passed as given;
        /// this method does not strip it.
        /// </summary>
        public virtual int uspCheckCloseDate(Nullable<System.DateTime> value)
        {
            var valueParameter = value.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("value", value) :
                new System.Data.Entity.Core.Objects.ObjectParameter("value", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckCloseDate", valueParameter);
        }
    
        /// <summary>
        /// Has the same single DateTime argument and the same parameter name as uspCheckCloseDate;
        /// only the function-import name separates the two calls.
        /// </summary>
        public virtual int uspCheckCloseDateTime(Nullable<System.DateTime> value)
        {
            var valueParameter = value.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("value", value) :
                new System.Data.Entity.Core.Objects.ObjectParameter("value", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckCloseDateTime", valueParameter);
        }
    
        /// <summary>
        /// Takes five arguments, with dailyBalanceId last. beginAddHours is forwarded as a plain
        /// int, and no range check or conversion happens here.
        /// </summary>
        public virtual int uspCheckComingBeforeAllowedTime(Nullable<int> personId, Nullable<System.DateTime> from, Nullable<int> workingDayId, Nullable<int> beginAddHours, Nullable<int> dailyBalanceId)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("from", from) :
                new System.Data.Entity.Core.Objects.ObjectParameter("from", typeof(System.DateTime));
    
            var workingDayIdParameter = workingDayId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("workingDayId", workingDayId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("workingDayId", typeof(int));
    
            var beginAddHoursParameter = beginAddHours.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("beginAddHours", beginAddHours) :
                new System.Data.Entity.Core.Objects.ObjectParameter("beginAddHours", typeof(int));
    
            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("dailyBalanceId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckComingBeforeAllowedTime", personIdParameter, fromParameter, workingDayIdParameter, beginAddHoursParameter, dailyBalanceIdParameter);
        }
    
        /// <summary>
        /// workingId and workingDayId are adjacent Nullable&lt;int&gt; arguments, so reversing them
        /// compiles silently. The date argument here is named balanceDate rather than from.
        /// </summary>
        public virtual int uspCheckContinousWorkingTime(Nullable<int> personId, Nullable<int> workingId, Nullable<int> workingDayId, Nullable<System.DateTime> balanceDate)
        {
            var personIdParameter = personId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", personId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("personId", typeof(int));
    
            var workingIdParameter = workingId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("workingId", workingId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("workingId", typeof(int));
    
            var workingDayIdParameter = workingDayId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("workingDayId", workingDayId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("workingDayId", typeof(int));
    
            var balanceDateParameter = balanceDate.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("balanceDate", balanceDate) :
                new System.Data.Entity.Core.Objects.ObjectParameter("balanceDate", typeof(System.DateTime));
    
            // Passes the four parameters in declaration order. The function-import name keeps its
            // spelling "Continous", and the string must match the model's import exactly for the
            // call to resolve.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckContinousWorkingTime", personIdParameter, workingIdParameter, workingDayIdParameter, balanceDateParameter);
        }
    }
}
