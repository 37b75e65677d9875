using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Brabenia.TimeCard.EntityFramework
{
    using System.Data.Entity.Core.Objects;

    // The function imports that the product calls and no other part of the context holds.
    public partial class TIMECARDEntities : DbContext
    {
        public virtual ObjectResult<uspGenerateAbsAppBookings_Result> uspGenerateAbsAppBookings(Nullable<int> personId, Nullable<int> absenceId, Nullable<System.DateTime> from, Nullable<System.DateTime> to, Nullable<int> weekDayMask, Nullable<int> duration, Nullable<int> factor, Nullable<bool> calcOnHolidays, Nullable<bool> calcOnLeisureTime)
        {
            var personIdParameter = personId.HasValue ?
                new ObjectParameter("personId", personId) :
                new ObjectParameter("personId", typeof(int));
    
            var absenceIdParameter = absenceId.HasValue ?
                new ObjectParameter("absenceId", absenceId) :
                new ObjectParameter("absenceId", typeof(int));
    
            var fromParameter = from.HasValue ?
                new ObjectParameter("from", from) :
                new ObjectParameter("from", typeof(System.DateTime));
    
            var toParameter = to.HasValue ?
                new ObjectParameter("to", to) :
                new ObjectParameter("to", typeof(System.DateTime));
    
            var weekDayMaskParameter = weekDayMask.HasValue ?
                new ObjectParameter("weekDayMask", weekDayMask) :
                new ObjectParameter("weekDayMask", typeof(int));
    
            var durationParameter = duration.HasValue ?
                new ObjectParameter("duration", duration) :
                new ObjectParameter("duration", typeof(int));
    
            var factorParameter = factor.HasValue ?
                new ObjectParameter("factor", factor) :
                new ObjectParameter("factor", typeof(int));
    
            var calcOnHolidaysParameter = calcOnHolidays.HasValue ?
                new ObjectParameter("calcOnHolidays", calcOnHolidays) :
                new ObjectParameter("calcOnHolidays", typeof(bool));
    
            var calcOnLeisureTimeParameter = calcOnLeisureTime.HasValue ?
                new ObjectParameter("calcOnLeisureTime", calcOnLeisureTime) :
                new ObjectParameter("calcOnLeisureTime", typeof(bool));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<uspGenerateAbsAppBookings_Result>("uspGenerateAbsAppBookings", personIdParameter, absenceIdParameter, fromParameter, toParameter, weekDayMaskParameter, durationParameter, factorParameter, calcOnHolidaysParameter, calcOnLeisureTimeParameter);
        }
    }
}
