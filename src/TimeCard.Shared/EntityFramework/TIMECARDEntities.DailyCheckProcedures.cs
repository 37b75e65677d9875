/*
 * Exposes a set of database stored procedures as methods on the Entity Framework 6 context, so
 * callers pass plain nullable CLR values instead of building store parameters themselves. Each
 * method turns every nullable argument into a named ObjectParameter, which carries the value when
 * one is present and only a CLR type when it is absent. It then hands the whole set to
 * ObjectContext.ExecuteFunction under the procedure's function-import name and returns the int
 * that call yields. The methods keep no state of their own beyond the context, and the code here
 * imposes no call order among them. Two methods also pass through a caller-built ObjectParameter,
 * so a value the procedure writes can be read back after the call.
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
        /// Runs uspCheckDailyAutoBreaks with twelve arguments, each converted by the same
        /// value-or-typed-null rule, and returns the result of ExecuteFunction. It is virtual, so a
        /// derived context can override it. No argument is checked here, so any combination of
        /// nulls and values, including a begin later than end, reaches the procedure unchanged.
        /// </summary>
        public virtual int uspCheckDailyAutoBreaks(Nullable<int> personId, Nullable<int> workingId, Nullable<int> workingDayId, Nullable<System.DateTime> from, Nullable<int> beginAddHours, Nullable<int> targetTimeInSec, Nullable<System.DateTime> begin, Nullable<System.DateTime> end, Nullable<int> excludeMinInSec, Nullable<int> excludeMaxInSec, Nullable<int> dailyBalanceId, Nullable<int> autoEnd)
        {
            // If personId has a value, the parameter carries it; otherwise it carries only the
            // type int. For example, personId = 42 gives a parameter named personId holding 42,
            // while personId = null gives an empty int parameter, which Entity Framework sends as
            // a database NULL. The type is still needed in the null case because the store
            // parameter must be typed even without a value.
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var workingIdParameter = workingId.HasValue ?
                new ObjectParameter("workingId", workingId) :
                new ObjectParameter("workingId", typeof(int));

            var workingDayIdParameter = workingDayId.HasValue ?
                new ObjectParameter("workingDayId", workingDayId) :
                new ObjectParameter("workingDayId", typeof(int));

            // DateTime arguments follow the same rule, and their null branch is typed as
            // System.DateTime rather than int, so the empty parameter keeps its date type.
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var beginAddHoursParameter = beginAddHours.HasValue ?
                new ObjectParameter("beginAddHours", beginAddHours) :
                new ObjectParameter("beginAddHours", typeof(int));

            var targetTimeInSecParameter = targetTimeInSec.HasValue ?
                new ObjectParameter("targetTimeInSec", targetTimeInSec) :
                new ObjectParameter("targetTimeInSec", typeof(int));

            var beginParameter = begin.HasValue ?
                new ObjectParameter("begin", begin) :
                new ObjectParameter("begin", typeof(System.DateTime));

            var endParameter = end.HasValue ?
                new ObjectParameter("end", end) :
                new ObjectParameter("end", typeof(System.DateTime));

            // The string name starts with a capital letter while the C# argument does not. The
            // string is what Entity Framework matches against the function import's parameter, so
            // it has to stay exactly as declared there, whatever the argument is called.
            var excludeMinInSecParameter = excludeMinInSec.HasValue ?
                new ObjectParameter("ExcludeMinInSec", excludeMinInSec) :
                new ObjectParameter("ExcludeMinInSec", typeof(int));

            var excludeMaxInSecParameter = excludeMaxInSec.HasValue ?
                new ObjectParameter("ExcludeMaxInSec", excludeMaxInSec) :
                new ObjectParameter("ExcludeMaxInSec", typeof(int));

            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            var autoEndParameter = autoEnd.HasValue ?
                new ObjectParameter("autoEnd", autoEnd) :
                new ObjectParameter("autoEnd", typeof(int));

            // DbContext does not expose the underlying ObjectContext directly, so the cast to
            // IObjectContextAdapter is what reaches ExecuteFunction. In Entity Framework 6, this
            // overload of ExecuteFunction returns the count of affected rows as the store reports
            // it, and it returns no result set. The method simply passes that int back to its
            // caller.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckDailyAutoBreaks", personIdParameter, workingIdParameter, workingDayIdParameter, fromParameter, beginAddHoursParameter, targetTimeInSecParameter, beginParameter, endParameter, excludeMinInSecParameter, excludeMaxInSecParameter, dailyBalanceIdParameter, autoEndParameter);
        }

        /// <summary>
        /// Runs uspCheckDailyBookings with seventeen nullable arguments, converted one by one, plus
        /// autoEndTime. autoEndTime is not converted: it is placed unchanged as the last parameter
        /// of the call. The caller therefore builds it with the name and type the function import
        /// expects, then reads its Value after the call for whatever the procedure wrote into it.
        /// </summary>
        public virtual int uspCheckDailyBookings(Nullable<int> personId, Nullable<int> holidayId, Nullable<byte> hOLPercent, Nullable<int> workingId, Nullable<int> workingDayId, Nullable<System.DateTime> from, Nullable<System.DateTime> begin, Nullable<System.DateTime> end, Nullable<int> beginAddHours, Nullable<int> targetTimeInSec, Nullable<int> excludeMinInSec, Nullable<int> excludeMaxInSec, Nullable<System.DateTime> permittedStart, Nullable<System.DateTime> permittedEnd, Nullable<System.DateTime> evaluatedStart, Nullable<System.DateTime> evaluatedEnd, Nullable<int> dailyBalanceId, ObjectParameter autoEndTime)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            // The string name here is HolidayId, with a capital H, and it must match the import's
            // parameter name exactly.
            var holidayIdParameter = holidayId.HasValue ?
                new ObjectParameter("HolidayId", holidayId) :
                new ObjectParameter("HolidayId", typeof(int));

            // HOLPercent is typed as byte, so only values from 0 to 255 can be passed. Its null
            // branch is typed byte as well, keeping the store parameter's type the same whether or
            // not a value is given.
            var hOLPercentParameter = hOLPercent.HasValue ?
                new ObjectParameter("HOLPercent", hOLPercent) :
                new ObjectParameter("HOLPercent", typeof(byte));

            var workingIdParameter = workingId.HasValue ?
                new ObjectParameter("workingId", workingId) :
                new ObjectParameter("workingId", typeof(int));

            var workingDayIdParameter = workingDayId.HasValue ?
                new ObjectParameter("workingDayId", workingDayId) :
                new ObjectParameter("workingDayId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var beginParameter = begin.HasValue ?
                new ObjectParameter("begin", begin) :
                new ObjectParameter("begin", typeof(System.DateTime));

            var endParameter = end.HasValue ?
                new ObjectParameter("end", end) :
                new ObjectParameter("end", typeof(System.DateTime));

            var beginAddHoursParameter = beginAddHours.HasValue ?
                new ObjectParameter("beginAddHours", beginAddHours) :
                new ObjectParameter("beginAddHours", typeof(int));

            var targetTimeInSecParameter = targetTimeInSec.HasValue ?
                new ObjectParameter("targetTimeInSec", targetTimeInSec) :
                new ObjectParameter("targetTimeInSec", typeof(int));

            var excludeMinInSecParameter = excludeMinInSec.HasValue ?
                new ObjectParameter("ExcludeMinInSec", excludeMinInSec) :
                new ObjectParameter("ExcludeMinInSec", typeof(int));

            var excludeMaxInSecParameter = excludeMaxInSec.HasValue ?
                new ObjectParameter("ExcludeMaxInSec", excludeMaxInSec) :
                new ObjectParameter("ExcludeMaxInSec", typeof(int));

            // The two permitted and two evaluated timestamps are built independently. Nothing here
            // requires a start to be earlier than its end, or both members of a pair to be set
            // together.
            var permittedStartParameter = permittedStart.HasValue ?
                new ObjectParameter("permittedStart", permittedStart) :
                new ObjectParameter("permittedStart", typeof(System.DateTime));

            var permittedEndParameter = permittedEnd.HasValue ?
                new ObjectParameter("permittedEnd", permittedEnd) :
                new ObjectParameter("permittedEnd", typeof(System.DateTime));

            var evaluatedStartParameter = evaluatedStart.HasValue ?
                new ObjectParameter("evaluatedStart", evaluatedStart) :
                new ObjectParameter("evaluatedStart", typeof(System.DateTime));

            var evaluatedEndParameter = evaluatedEnd.HasValue ?
                new ObjectParameter("evaluatedEnd", evaluatedEnd) :
                new ObjectParameter("evaluatedEnd", typeof(System.DateTime));

            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            // The built parameters are passed in the same order as the method's arguments, with
            // the caller's autoEndTime object last. Because it is the caller's own instance, any
            // value the procedure writes into it is visible to the caller once this call returns.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckDailyBookings", personIdParameter, holidayIdParameter, hOLPercentParameter, workingIdParameter, workingDayIdParameter, fromParameter, beginParameter, endParameter, beginAddHoursParameter, targetTimeInSecParameter, excludeMinInSecParameter, excludeMaxInSecParameter, permittedStartParameter, permittedEndParameter, evaluatedStartParameter, evaluatedEndParameter, dailyBalanceIdParameter, autoEndTime);
        }

        /// <summary>
        /// Runs uspCheckDailyCoreViolation. Unlike most methods here, it takes no personId: the day
        /// is identified only through workingDayId and dailyBalanceId, alongside the timestamps and
        /// second counts.
        /// </summary>
        public virtual int uspCheckDailyCoreViolation(Nullable<int> workingDayId, Nullable<System.DateTime> from, Nullable<System.DateTime> firstCO, Nullable<System.DateTime> lastGO, Nullable<int> beginAddHours, Nullable<int> targetTimeInSec, Nullable<int> workingTimeInSec, Nullable<int> dailyBalanceId)
        {
            var workingDayIdParameter = workingDayId.HasValue ?
                new ObjectParameter("workingDayId", workingDayId) :
                new ObjectParameter("workingDayId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            // firstCO and lastGO are independent DateTime arguments. If either is null, a typed
            // empty DateTime parameter is sent in its place, and no ordering between the two is
            // checked before the call.
            var firstCOParameter = firstCO.HasValue ?
                new ObjectParameter("firstCO", firstCO) :
                new ObjectParameter("firstCO", typeof(System.DateTime));

            var lastGOParameter = lastGO.HasValue ?
                new ObjectParameter("lastGO", lastGO) :
                new ObjectParameter("lastGO", typeof(System.DateTime));

            var beginAddHoursParameter = beginAddHours.HasValue ?
                new ObjectParameter("beginAddHours", beginAddHours) :
                new ObjectParameter("beginAddHours", typeof(int));

            var targetTimeInSecParameter = targetTimeInSec.HasValue ?
                new ObjectParameter("targetTimeInSec", targetTimeInSec) :
                new ObjectParameter("targetTimeInSec", typeof(int));

            var workingTimeInSecParameter = workingTimeInSec.HasValue ?
                new ObjectParameter("workingTimeInSec", workingTimeInSec) :
                new ObjectParameter("workingTimeInSec", typeof(int));

            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            // The eight parameters are passed in argument order, and the method returns whatever
            // int ExecuteFunction yields for this procedure.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckDailyCoreViolation", workingDayIdParameter, fromParameter, firstCOParameter, lastGOParameter, beginAddHoursParameter, targetTimeInSecParameter, workingTimeInSecParameter, dailyBalanceIdParameter);
        }

        /// <summary>
        /// Runs uspCheckDailyFreeProjects with six arguments. Its signature and parameter names are
        /// identical to uspCheckDailyProjects; only the function-import name passed to
        /// ExecuteFunction differs, so a change to one signature usually has to be mirrored in the
        /// other.
        /// </summary>
        public virtual int uspCheckDailyFreeProjects(Nullable<int> personId, Nullable<int> workingId, Nullable<int> workingDayId, Nullable<System.DateTime> evaluatedStart, Nullable<int> targetTimeInSec, Nullable<int> dailyBalanceId)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var workingIdParameter = workingId.HasValue ?
                new ObjectParameter("workingId", workingId) :
                new ObjectParameter("workingId", typeof(int));

            var workingDayIdParameter = workingDayId.HasValue ?
                new ObjectParameter("workingDayId", workingDayId) :
                new ObjectParameter("workingDayId", typeof(int));

            var evaluatedStartParameter = evaluatedStart.HasValue ?
                new ObjectParameter("evaluatedStart", evaluatedStart) :
                new ObjectParameter("evaluatedStart", typeof(System.DateTime));

            var targetTimeInSecParameter = targetTimeInSec.HasValue ?
                new ObjectParameter("targetTimeInSec", targetTimeInSec) :
                new ObjectParameter("targetTimeInSec", typeof(int));

            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            // The function name string decides which procedure runs. Six parameters are passed, in
            // the same order as the method's arguments.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckDailyFreeProjects", personIdParameter, workingIdParameter, workingDayIdParameter, evaluatedStartParameter, targetTimeInSecParameter, dailyBalanceIdParameter);
        }

        /// <summary>
        /// Runs uspCheckDailyProjects with the same six arguments as uspCheckDailyFreeProjects,
        /// built by the same value-or-typed-null rule.
        /// </summary>
        public virtual int uspCheckDailyProjects(Nullable<int> personId, Nullable<int> workingId, Nullable<int> workingDayId, Nullable<System.DateTime> evaluatedStart, Nullable<int> targetTimeInSec, Nullable<int> dailyBalanceId)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var workingIdParameter = workingId.HasValue ?
                new ObjectParameter("workingId", workingId) :
                new ObjectParameter("workingId", typeof(int));

            var workingDayIdParameter = workingDayId.HasValue ?
                new ObjectParameter("workingDayId", workingDayId) :
                new ObjectParameter("workingDayId", typeof(int));

            var evaluatedStartParameter = evaluatedStart.HasValue ?
                new ObjectParameter("evaluatedStart", evaluatedStart) :
                new ObjectParameter("evaluatedStart", typeof(System.DateTime));

            var targetTimeInSecParameter = targetTimeInSec.HasValue ?
                new ObjectParameter("targetTimeInSec", targetTimeInSec) :
                new ObjectParameter("targetTimeInSec", typeof(int));

            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            // This call differs from the one in uspCheckDailyFreeProjects only in the procedure
            // name string it passes to ExecuteFunction.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckDailyProjects", personIdParameter, workingIdParameter, workingDayIdParameter, evaluatedStartParameter, targetTimeInSecParameter, dailyBalanceIdParameter);
        }

        /// <summary>
        /// Runs uspCheckDailySurcharge with nine arguments. It takes both beginAddHours and
        /// beginAddHoursNextDay as separate int arguments, and each one is converted independently
        /// of the other.
        /// </summary>
        public virtual int uspCheckDailySurcharge(Nullable<int> personId, Nullable<int> workingId, Nullable<int> workingDayId, Nullable<int> holidayProfileId, Nullable<System.DateTime> from, Nullable<int> targetTimeInSec, Nullable<int> dailyBalanceId, Nullable<int> beginAddHours, Nullable<int> beginAddHoursNextDay)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var workingIdParameter = workingId.HasValue ?
                new ObjectParameter("workingId", workingId) :
                new ObjectParameter("workingId", typeof(int));

            var workingDayIdParameter = workingDayId.HasValue ?
                new ObjectParameter("workingDayId", workingDayId) :
                new ObjectParameter("workingDayId", typeof(int));

            // holidayProfileId is an int like the other ids. When it is null, an empty int
            // parameter is sent rather than the parameter being left out of the call.
            var holidayProfileIdParameter = holidayProfileId.HasValue ?
                new ObjectParameter("holidayProfileId", holidayProfileId) :
                new ObjectParameter("holidayProfileId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var targetTimeInSecParameter = targetTimeInSec.HasValue ?
                new ObjectParameter("targetTimeInSec", targetTimeInSec) :
                new ObjectParameter("targetTimeInSec", typeof(int));

            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            var beginAddHoursParameter = beginAddHours.HasValue ?
                new ObjectParameter("beginAddHours", beginAddHours) :
                new ObjectParameter("beginAddHours", typeof(int));

            var beginAddHoursNextDayParameter = beginAddHoursNextDay.HasValue ?
                new ObjectParameter("beginAddHoursNextDay", beginAddHoursNextDay) :
                new ObjectParameter("beginAddHoursNextDay", typeof(int));

            // The parameters are passed in argument order, with beginAddHours and then
            // beginAddHoursNextDay last.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckDailySurcharge", personIdParameter, workingIdParameter, workingDayIdParameter, holidayProfileIdParameter, fromParameter, targetTimeInSecParameter, dailyBalanceIdParameter, beginAddHoursParameter, beginAddHoursNextDayParameter);
        }

        /// <summary>
        /// Runs uspCheckFreeDay with four arguments. Here from comes before workingDayId, and the
        /// call passes them in that same order.
        /// </summary>
        public virtual int uspCheckFreeDay(Nullable<int> personId, Nullable<System.DateTime> from, Nullable<int> workingDayId, Nullable<int> dailyBalanceId)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var workingDayIdParameter = workingDayId.HasValue ?
                new ObjectParameter("workingDayId", workingDayId) :
                new ObjectParameter("workingDayId", typeof(int));

            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            // Passing from second matches how it is declared in this method's signature, not the
            // position it has in the other procedures.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckFreeDay", personIdParameter, fromParameter, workingDayIdParameter, dailyBalanceIdParameter);
        }

        /// <summary>
        /// Runs uspCheckGoingInCoretime with five arguments. Every one of them is nullable, and
        /// each is converted to either a value or a typed empty parameter.
        /// </summary>
        public virtual int uspCheckGoingInCoretime(Nullable<int> personId, Nullable<System.DateTime> from, Nullable<int> workingDayId, Nullable<int> beginAddHours, Nullable<int> dailyBalanceId)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var workingDayIdParameter = workingDayId.HasValue ?
                new ObjectParameter("workingDayId", workingDayId) :
                new ObjectParameter("workingDayId", typeof(int));

            var beginAddHoursParameter = beginAddHours.HasValue ?
                new ObjectParameter("beginAddHours", beginAddHours) :
                new ObjectParameter("beginAddHours", typeof(int));

            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            // The five parameters are passed in argument order, and the int from ExecuteFunction
            // is returned unchanged.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckGoingInCoretime", personIdParameter, fromParameter, workingDayIdParameter, beginAddHoursParameter, dailyBalanceIdParameter);
        }

        /// <summary>
        /// Runs uspCheckIllness. isIll is a caller-created ObjectParameter that is passed straight
        /// through, so the caller reads its Value after the call to learn what the procedure set.
        /// The other eight arguments follow the value-or-typed-null rule.
        /// </summary>
        public virtual int uspCheckIllness(Nullable<int> personId, Nullable<int> holidayId, Nullable<byte> hOLPercent, Nullable<int> workingId, Nullable<int> workingDayId, Nullable<System.DateTime> from, Nullable<int> targetTimeInSec, Nullable<int> dailyBalanceId, ObjectParameter isIll)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var holidayIdParameter = holidayId.HasValue ?
                new ObjectParameter("HolidayId", holidayId) :
                new ObjectParameter("HolidayId", typeof(int));

            // As in uspCheckDailyBookings, HOLPercent is a byte in both branches, so values run
            // from 0 to 255 and null sends a typed empty byte.
            var hOLPercentParameter = hOLPercent.HasValue ?
                new ObjectParameter("HOLPercent", hOLPercent) :
                new ObjectParameter("HOLPercent", typeof(byte));

            var workingIdParameter = workingId.HasValue ?
                new ObjectParameter("workingId", workingId) :
                new ObjectParameter("workingId", typeof(int));

            var workingDayIdParameter = workingDayId.HasValue ?
                new ObjectParameter("workingDayId", workingDayId) :
                new ObjectParameter("workingDayId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var targetTimeInSecParameter = targetTimeInSec.HasValue ?
                new ObjectParameter("targetTimeInSec", targetTimeInSec) :
                new ObjectParameter("targetTimeInSec", typeof(int));

            var dailyBalanceIdParameter = dailyBalanceId.HasValue ?
                new ObjectParameter("dailyBalanceId", dailyBalanceId) :
                new ObjectParameter("dailyBalanceId", typeof(int));

            // isIll goes last and untouched. Because the same object is passed, the procedure's
            // output lands in the caller's instance.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckIllness", personIdParameter, holidayIdParameter, hOLPercentParameter, workingIdParameter, workingDayIdParameter, fromParameter, targetTimeInSecParameter, dailyBalanceIdParameter, isIll);
        }

        /// <summary>
        /// Runs uspCheckLeaveCarryOver over a from/to range, with an account, an output format and
        /// a carry-over date. No range check is made here, so a from later than to reaches the
        /// procedure as given.
        /// </summary>
        public virtual int uspCheckLeaveCarryOver(Nullable<int> personId, Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> accountId, Nullable<int> outputFormat, Nullable<System.DateTime> leaveCarryOverDate)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));

            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));

            var accountIdParameter = accountId.HasValue ?
                new ObjectParameter("accountId", accountId) :
                new ObjectParameter("accountId", typeof(int));

            // outputFormat is passed as a plain int. This method does not restrict or validate its
            // value.
            var outputFormatParameter = outputFormat.HasValue ?
                new ObjectParameter("outputFormat", outputFormat) :
                new ObjectParameter("outputFormat", typeof(int));

            var leaveCarryOverDateParameter = leaveCarryOverDate.HasValue ?
                new ObjectParameter("leaveCarryOverDate", leaveCarryOverDate) :
                new ObjectParameter("leaveCarryOverDate", typeof(System.DateTime));

            // The six parameters are passed in argument order, and the method returns the int from
            // ExecuteFunction.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckLeaveCarryOver", personIdParameter, fromParameter, toParameter, accountIdParameter, outputFormatParameter, leaveCarryOverDateParameter);
        }

        /// <summary>
        /// Runs uspCheckMaxWorkingTime for one person and one balance date. If both arguments are
        /// null, the call is still made, and it sends two typed empty parameters.
        /// </summary>
        public virtual int uspCheckMaxWorkingTime(Nullable<int> personId, Nullable<System.DateTime> balanceDate)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));

            var balanceDateParameter = balanceDate.HasValue ?
                new ObjectParameter("balanceDate", balanceDate) :
                new ObjectParameter("balanceDate", typeof(System.DateTime));

            // Only two parameters are passed to this procedure, the person and the balance date,
            // and the int from ExecuteFunction is returned to the caller.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("uspCheckMaxWorkingTime", personIdParameter, balanceDateParameter);
        }
    }
}
