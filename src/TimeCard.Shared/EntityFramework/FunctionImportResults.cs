/*
 * Declares the row classes that Entity Framework fills from the results of the database functions
 * and procedures called through TIMECARDEntities. A row is read column by column into the
 * properties of the same name, so a property must match both the name and the type of a returned
 * column. Nullable properties take a database NULL, but a NULL in a column bound to a non-nullable
 * property, such as an int or bool, makes the read throw instead of giving a default. The four
 * classes under the second heading are the rows of fctGetAllowedAbsences, fctGetAllowedProjects,
 * fctGetAllowedWorkoperationsAndProjects and uspGetAbsencePresenceForPerson, and
 * uspGenerateAbsAppBookings_Result is the row of uspGenerateAbsAppBookings.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;

    // The complex types of the function imports whose generated classes are not in the repository.
    // Each holds the columns that the product's code reads from it.

    public partial class GetColumns_Result
    {
    }

    public partial class fctGetFreeDays_Result
    {
    }

    public partial class fctGetHolidays_Result
    {
    }

    public partial class fctGetHolidays_v2_Result
    {
    }

    public partial class fctGetIllnessData_Result
    {
    }

    public partial class fctGetIllnessData_v2_Result
    {
    }

    public partial class fctGetInferiorEntries_Result
    {
    }

    public partial class fctGetIstWorkingTime_Result
    {
    }

    public partial class fctGetLastCreatedSchedule_Result
    {
        /// <summary>
        /// A plain int, so a row whose Id column is NULL cannot be read into this class.
        /// </summary>
        public int Id { get; set; }
    }

    public partial class fctGetOpenTimeForAccess_Result
    {
    }

    public partial class fctGetPermissionsForAccess_Result
    {
        /// <summary>
        /// Id is the only nullable key here; Name and Description are strings and so may be null as
        /// well.
        /// </summary>
        public Nullable<int> Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// From and To are TimeSpan, the .NET type Entity Framework uses for a SQL time column;
        /// neither may be NULL.
        /// </summary>
        public System.TimeSpan From { get; set; }
        public System.TimeSpan To { get; set; }
        public bool Allowed { get; set; }
        /// <summary>
        /// Begin is required, while End is nullable, so a row may have a start without an end.
        /// </summary>
        public System.DateTime Begin { get; set; }
        public Nullable<System.DateTime> End { get; set; }
        /// <summary>
        /// Iteration and WeekDayMask are plain ints that are read as stored, with no check of their
        /// range on this side.
        /// </summary>
        public int Iteration { get; set; }
        public int WeekDayMask { get; set; }
    }

    public partial class fctGetPersonByBluetooth_Result
    {
    }

    public partial class fctGetPersonByHash_Result
    {
    }

    public partial class fctGetPersonByNumber_Result
    {
    }

    public partial class fctGetPersonByPIN_Result
    {
    }

    public partial class fctGetPersonByRFID_Result
    {
    }

    public partial class fctGetPersonView_Result
    {
    }

    public partial class fctGetPersonWeekend_Result
    {
    }

    public partial class fctGetPersonsSupervisorsWithPrio_Result
    {
    }

    public partial class fctGetProjectState_Result
    {
    }

    public partial class fctGetRecieverIds_Result
    {
    }

    public partial class fctGetScheduleCalcIdWithCalculation_Result
    {
    }

    public partial class fctGetScheduleCalcId_Result
    {
    }

    public partial class fctGetScheduleData_Result
    {
    }

    public partial class fctGetScheduleData_v2_Result
    {
    }

    public partial class fctGetScheduleYearData_Result
    {
    }

    public partial class fctGetScheduleYearData_v2_Result
    {
    }

    public partial class fctGetSupervisorsFrom_Result
    {
    }

    public partial class fctGetSurchargeState_Result
    {
    }

    public partial class fctGetTermination_Result
    {
    }

    public partial class fctGetTermination_v2_Result
    {
    }

    public partial class fctGetTermination_v3_Result
    {
    }

    public partial class fctGetUserPersonIDs_Result
    {
    }

    public partial class fctGetVacation_Result
    {
    }

    public partial class fctGetVacation_v2_Result
    {
    }

    public partial class fctGetWeekendDays_Result
    {
    }

    public partial class fctGetWorkingData_Result
    {
    }

    public partial class getAbsOvrPersonAllIntern_Result
    {
    }

    public partial class getAbsenceByTyp_Result
    {
    }

    public partial class getAbsenceByTypeInline_Result
    {
    }

    public partial class getAbsenceDataByDepartment_Result
    {
    }

    public partial class getAbsencesAndColors_Result
    {
    }

    public partial class getAllImportData_Result
    {
    }

    public partial class getAllPersonsInternal_v2_Result
    {
    }

    public partial class getAllRowData_Result
    {
    }

    public partial class getAutoResponderAbsencesByDate_Result
    {
    }

    public partial class getBasisFreeDayProfileInline_AR_Result
    {
    }

    public partial class getBasisFreeDayProfileInline_Result
    {
    }

    public partial class getBasisFreeDayProfile_Result
    {
    }

    public partial class getBookingByWorkingDay_Result
    {
    }

    public partial class getCorrectWorkingDays_Result
    {
    }

    public partial class uspGenerateAbsAppBookings_Result
    {
        /// <summary>
        /// All three columns are nullable, so each needs a HasValue check before use.
        /// </summary>
        public Nullable<System.DateTime> BookingTime { get; set; }
        /// <summary>
        /// eDurationState is a raw int; comparing it with SburEdType needs a cast to that enum.
        /// </summary>
        public Nullable<int> eDurationState { get; set; }
        public Nullable<int> Duration { get; set; }
    }

    public partial class uspGetAll_Result
    {
    }

    public partial class uspGetBookingByApp_Result
    {
    }

    public partial class uspGetBookingExtension_Result
    {
    }

    public partial class uspGetBooking_Result
    {
    }

    public partial class uspGetCalcAccBalance_Result
    {
    }

    public partial class uspGetCalcAccPeriod_Result
    {
    }

    public partial class uspGetCalcAccount_Result
    {
    }

    public partial class uspGetCalculationExtension_Result
    {
    }

    public partial class uspGetDailyAbsences_Result
    {
    }

    public partial class uspGetDailyBalanceInc_Result
    {
    }

    public partial class uspGetDailyBalance_Result
    {
    }

    public partial class uspGetDailyCoreViolation_Result
    {
    }

    public partial class uspGetDailyInconsistent_Result
    {
    }

    public partial class uspGetDailyProjects_Result
    {
    }

    public partial class uspGetDailyTimeViolation_Result
    {
    }

    public partial class uspGetDeviceAbsences_Result
    {
    }

    public partial class uspGetDeviceProjects_Result
    {
    }

    public partial class uspGetErrorTextAll_Result
    {
    }

    public partial class uspGetGroupByName_Result
    {
    }

    // The complex types of the function imports in TIMECARDEntities.AbsenceAndNotificationProcedures.cs, with the columns their callers read.

    public partial class fctGetAllowedAbsences_Result
    {
        /// <summary>
        /// eType is the one non-nullable column, so a NULL eType in a row makes the read fail.
        /// </summary>
        public Nullable<int> Id { get; set; }
        public int eType { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// These two flags have three states; null is neither true nor false, so a test such as
        /// AllowedAbsApp == true treats it as not allowed.
        /// </summary>
        public Nullable<bool> AllowedAbsApp { get; set; }
        public Nullable<bool> AllowedAbsBooking { get; set; }
    }

    public partial class fctGetAllowedProjects_Result
    {
        /// <summary>
        /// Every value-type column of this row is nullable, Id, Number, Create and Enddate
        /// included.
        /// </summary>
        public Nullable<int> Id { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public Nullable<int> Number { get; set; }
        public Nullable<System.DateTime> Create { get; set; }
        public Nullable<System.DateTime> Enddate { get; set; }
    }

    public partial class fctGetAllowedWorkoperationsAndProjects_Result
    {
        /// <summary>
        /// Every column is nullable, so both the p* and the w* values of a row can be null and each
        /// needs a check before use.
        /// </summary>
        public Nullable<int> pId { get; set; }
        public Nullable<bool> pDeleted { get; set; }
        public Nullable<System.DateTime> pCreate { get; set; }
        public Nullable<bool> pActive { get; set; }
        public Nullable<System.DateTime> pEnddate { get; set; }
        public string pName { get; set; }
        public Nullable<int> pNumber { get; set; }
        public string pToken { get; set; }
        /// <summary>
        /// The w* columns come in the same row as the p* columns, with a wId and wNumber of their
        /// own.
        /// </summary>
        public Nullable<int> wId { get; set; }
        public Nullable<bool> wDeleted { get; set; }
        public Nullable<bool> wActive { get; set; }
        public string wName { get; set; }
        public Nullable<int> wNumber { get; set; }
    }

    public partial class uspGetAbsencePresenceForPerson_Result
    {
        /// <summary>
        /// personID is a plain int and must always be present; the other value columns may be NULL.
        /// </summary>
        public int personID { get; set; }
        public string Firstname { get; set; }
        public string Surename { get; set; }
        /// <summary>
        /// PersonalNo is a long, not an int, so it holds numbers beyond the int range.
        /// </summary>
        public Nullable<long> PersonalNo { get; set; }
        public Nullable<int> DepartmentId { get; set; }
        public string DepartmentName { get; set; }
        /// <summary>
        /// Present is a nullable bool, so a person can be neither marked present nor absent.
        /// </summary>
        public Nullable<bool> Present { get; set; }
        public Nullable<System.DateTime> LastBooking { get; set; }
    }
}
