/*
 * Maps database functions onto methods of the EntitiesModel DbContext. Each method turns its
 * nullable arguments into ObjectParameter objects, giving a missing value a parameter that holds
 * only its type. It then calls ExecuteFunction on the underlying ObjectContext with the function
 * import name. The result is an ObjectResult of the matching _Result class, which is filled from
 * the function's columns and can be enumerated only once. No state is kept between the methods
 * besides the context they run on.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;


    public partial class EntitiesModel : DbContext
    {
        /// <summary>
        /// Builds three parameters (person, from, to) and returns rows of
        /// fctCreateEmptyCalendarWithWeekEnd_Result, which include a color column.
        /// </summary>
        public virtual ObjectResult<fctCreateEmptyCalendarWithWeekEnd_Result> fctCreateEmptyCalendarWithWeekEnd(Nullable<int> aPerson, Nullable<System.DateTime> aFrom, Nullable<System.DateTime> aTo)
        {
            // HasValue picks between a valued parameter and a type-only one. Example: aPerson = 3
            // sends 3, while null sends an int-typed NULL, so the parameter is present in both
            // cases.
            var aPersonParameter = aPerson.HasValue ?
                new ObjectParameter("aPerson", aPerson) :
                new ObjectParameter("aPerson", typeof(int));
    
            var aFromParameter = aFrom.HasValue ?
                new ObjectParameter("aFrom", aFrom) :
                new ObjectParameter("aFrom", typeof(System.DateTime));
    
            var aToParameter = aTo.HasValue ?
                new ObjectParameter("aTo", aTo) :
                new ObjectParameter("aTo", typeof(System.DateTime));
    
            // ExecuteFunction is reached through IObjectContextAdapter because DbContext does not
            // expose it. The name string must equal the import name.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctCreateEmptyCalendarWithWeekEnd_Result>("fctCreateEmptyCalendarWithWeekEnd", aPersonParameter, aFromParameter, aToParameter);
        }
    
        /// <summary>
        /// Same inputs as the week-end variant. The rows map to fctCreateEmptyCalendar_Result,
        /// which has refPerson, tag, zeile and weekday but no color.
        /// </summary>
        public virtual ObjectResult<fctCreateEmptyCalendar_Result> fctCreateEmptyCalendar(Nullable<int> aPerson, Nullable<System.DateTime> aFrom, Nullable<System.DateTime> aTo)
        {
            var aPersonParameter = aPerson.HasValue ?
                new ObjectParameter("aPerson", aPerson) :
                new ObjectParameter("aPerson", typeof(int));
    
            var aFromParameter = aFrom.HasValue ?
                new ObjectParameter("aFrom", aFrom) :
                new ObjectParameter("aFrom", typeof(System.DateTime));
    
            var aToParameter = aTo.HasValue ?
                new ObjectParameter("aTo", aTo) :
                new ObjectParameter("aTo", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctCreateEmptyCalendar_Result>("fctCreateEmptyCalendar", aPersonParameter, aFromParameter, aToParameter);
        }
    
        /// <summary>
        /// Keys the call on an aAbsApp id instead of a person and yields refAbsApp and tag per row.
        /// </summary>
        public virtual ObjectResult<fctCreateMaskDayCal_Result> fctCreateMaskDayCal(Nullable<int> aAbsApp, Nullable<System.DateTime> aFrom, Nullable<System.DateTime> aTo)
        {
            var aAbsAppParameter = aAbsApp.HasValue ?
                new ObjectParameter("aAbsApp", aAbsApp) :
                new ObjectParameter("aAbsApp", typeof(int));
    
            var aFromParameter = aFrom.HasValue ?
                new ObjectParameter("aFrom", aFrom) :
                new ObjectParameter("aFrom", typeof(System.DateTime));
    
            var aToParameter = aTo.HasValue ?
                new ObjectParameter("aTo", aTo) :
                new ObjectParameter("aTo", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctCreateMaskDayCal_Result>("fctCreateMaskDayCal", aAbsAppParameter, aFromParameter, aToParameter);
        }
    
        /// <summary>
        /// Runs fctGetAbscences for a person and date range. The rows carry per-date name, token,
        /// eType, color, factor and isTemp columns.
        /// </summary>
        public virtual ObjectResult<fctGetAbscences_Result> fctGetAbscences(Nullable<int> aPerson, Nullable<System.DateTime> aFrom, Nullable<System.DateTime> aTo)
        {
            var aPersonParameter = aPerson.HasValue ?
                new ObjectParameter("aPerson", aPerson) :
                new ObjectParameter("aPerson", typeof(int));
    
            var aFromParameter = aFrom.HasValue ?
                new ObjectParameter("aFrom", aFrom) :
                new ObjectParameter("aFrom", typeof(System.DateTime));
    
            var aToParameter = aTo.HasValue ?
                new ObjectParameter("aTo", aTo) :
                new ObjectParameter("aTo", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctGetAbscences_Result>("fctGetAbscences", aPersonParameter, aFromParameter, aToParameter);
        }
    
        /// <summary>
        /// Passes an absence id and a booking time. The result class has mostly non-nullable
        /// properties, so a NULL in those columns throws while the rows are read.
        /// </summary>
        public virtual ObjectResult<fctGetAbsenceForGoBooking_Result> fctGetAbsenceForGoBooking(Nullable<int> aAbsence, Nullable<System.DateTime> aBookTime)
        {
            var aAbsenceParameter = aAbsence.HasValue ?
                new ObjectParameter("aAbsence", aAbsence) :
                new ObjectParameter("aAbsence", typeof(int));
    
            var aBookTimeParameter = aBookTime.HasValue ?
                new ObjectParameter("aBookTime", aBookTime) :
                new ObjectParameter("aBookTime", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctGetAbsenceForGoBooking_Result>("fctGetAbsenceForGoBooking", aAbsenceParameter, aBookTimeParameter);
        }
    
        /// <summary>
        /// Sends device, booking time, time and key. The two strings are checked with != null
        /// because they are reference types.
        /// </summary>
        public virtual ObjectResult<fctGetAccessDataForTerminals_Result> fctGetAccessDataForTerminals(string aDevice, Nullable<System.DateTime> aBookTime, Nullable<System.TimeSpan> aTime, string aKey)
        {
            // An empty aDevice is still a non-null string and is sent as that value. Only null
            // becomes a string-typed NULL parameter.
            var aDeviceParameter = aDevice != null ?
                new ObjectParameter("aDevice", aDevice) :
                new ObjectParameter("aDevice", typeof(string));
    
            var aBookTimeParameter = aBookTime.HasValue ?
                new ObjectParameter("aBookTime", aBookTime) :
                new ObjectParameter("aBookTime", typeof(System.DateTime));
    
            var aTimeParameter = aTime.HasValue ?
                new ObjectParameter("aTime", aTime) :
                new ObjectParameter("aTime", typeof(System.TimeSpan));
    
            var aKeyParameter = aKey != null ?
                new ObjectParameter("aKey", aKey) :
                new ObjectParameter("aKey", typeof(string));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctGetAccessDataForTerminals_Result>("fctGetAccessDataForTerminals", aDeviceParameter, aBookTimeParameter, aTimeParameter, aKeyParameter);
        }
    
        /// <summary>
        /// Person-based access query with the same time inputs as fctGetAccessDataForTerminals. It
        /// returns no key columns.
        /// </summary>
        public virtual ObjectResult<fctGetAccessData_Result> fctGetAccessData(Nullable<int> aPerson, Nullable<System.DateTime> aBookTime, Nullable<System.TimeSpan> aTime)
        {
            var aPersonParameter = aPerson.HasValue ?
                new ObjectParameter("aPerson", aPerson) :
                new ObjectParameter("aPerson", typeof(int));
    
            var aBookTimeParameter = aBookTime.HasValue ?
                new ObjectParameter("aBookTime", aBookTime) :
                new ObjectParameter("aBookTime", typeof(System.DateTime));
    
            var aTimeParameter = aTime.HasValue ?
                new ObjectParameter("aTime", aTime) :
                new ObjectParameter("aTime", typeof(System.TimeSpan));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctGetAccessData_Result>("fctGetAccessData", aPersonParameter, aBookTimeParameter, aTimeParameter);
        }
    
        /// <summary>
        /// Has no parameters, so only the function name is handed to ExecuteFunction.
        /// </summary>
        public virtual ObjectResult<fctgetAllApplicantsForAllSupervisors_Result> fctgetAllApplicantsForAllSupervisors()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctgetAllApplicantsForAllSupervisors_Result>("fctgetAllApplicantsForAllSupervisors");
        }
    
        /// <summary>
        /// Limits the applicants to one supervisorId as of validOn. If validOn is null, a
        /// DateTime-typed NULL is sent.
        /// </summary>
        public virtual ObjectResult<fctgetAllApplicantsForSupervisor_Result> fctgetAllApplicantsForSupervisor(Nullable<int> supervisorId, Nullable<System.DateTime> validOn)
        {
            var supervisorIdParameter = supervisorId.HasValue ?
                new ObjectParameter("supervisorId", supervisorId) :
                new ObjectParameter("supervisorId", typeof(int));
    
            var validOnParameter = validOn.HasValue ?
                new ObjectParameter("validOn", validOn) :
                new ObjectParameter("validOn", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctgetAllApplicantsForSupervisor_Result>("fctgetAllApplicantsForSupervisor", supervisorIdParameter, validOnParameter);
        }
    
        /// <summary>
        /// A parameterless call that returns calcId with its validity dates.
        /// </summary>
        public virtual ObjectResult<fctGetAllCalcAccountWithUsed_Result> fctGetAllCalcAccountWithUsed()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctGetAllCalcAccountWithUsed_Result>("fctGetAllCalcAccountWithUsed");
        }
    
        /// <summary>
        /// The caller builds and passes in ardstValidFrom and ardstValidTo unchanged, so EF sets
        /// their Value as output parameters. That value is available only once the returned rows
        /// have been fully read.
        /// </summary>
        public virtual ObjectResult<fctGetAllCalculationSchedulesProfilesFor_Result> fctGetAllCalculationSchedulesProfilesFor(Nullable<int> aCalculationSchedulesProfileId, Nullable<System.DateTime> aValidOn, ObjectParameter ardstValidFrom, ObjectParameter ardstValidTo)
        {
            var aCalculationSchedulesProfileIdParameter = aCalculationSchedulesProfileId.HasValue ?
                new ObjectParameter("aCalculationSchedulesProfileId", aCalculationSchedulesProfileId) :
                new ObjectParameter("aCalculationSchedulesProfileId", typeof(int));
    
            var aValidOnParameter = aValidOn.HasValue ?
                new ObjectParameter("aValidOn", aValidOn) :
                new ObjectParameter("aValidOn", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctGetAllCalculationSchedulesProfilesFor_Result>("fctGetAllCalculationSchedulesProfilesFor", aCalculationSchedulesProfileIdParameter, aValidOnParameter, ardstValidFrom, ardstValidTo);
        }
    
        /// <summary>
        /// A parameterless call that returns every holiday row with its profile and percent.
        /// </summary>
        public virtual ObjectResult<fctGetAllHolidays_Result> fctGetAllHolidays()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<fctGetAllHolidays_Result>("fctGetAllHolidays");
        }
    }
}
