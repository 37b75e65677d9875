/*
 * Declares stubs that Entity Framework maps, through DbFunction attributes, to database functions
 * in the TIMECARDModel.Store namespace. When one of them appears inside a LINQ to Entities query,
 * the provider emits a call to the named store function and the database computes the value. The
 * C# bodies only throw NotSupportedException, so any call outside a translated query fails at run
 * time, including a call over an in-memory collection.
 */
using System;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    /// <summary>
    /// Abstract and made up only of static members, so it cannot be instantiated and only holds the
    /// mapped methods.
    /// </summary>
    public abstract class FunctionHelper
    {
        /// <summary>
        /// The mapping comes from the attribute's namespace and function name, not from the C#
        /// method name. The parameter order and types must match the store function's signature for
        /// the query to translate.
        /// </summary>
        [DbFunction("TIMECARDModel.Store", "fctGetEnumNameSubSystem")]
        public static string fctGetEnumNameSubSystem(int no)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        [DbFunction("TIMECARDModel.Store", "fctGetDBVersionInt")]
        public static int fctGetDBVersionInt()
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        [DbFunction("TIMECARDModel.Store", "fctIsOtherDevice")]
        public static bool fctIsOtherDevice(int device_id)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        [DbFunction("TIMECARDModel.Store", "fctGetAbsAppLastHistoryId")]
        public static int fctGetAbsAppLastHistoryId(int absapp_id)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }


        [DbFunction("TIMECARDModel.Store", "fctGetTrecProfileId")]
        public static int fctGetTrecProfileId(int person_id, bool default_group)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        [DbFunction("TIMECARDModel.Store", "fctGetProjectHash")]
        public static int fctGetProjectHash()
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        [DbFunction("TIMECARDModel.Store", "fctGetNextSchedule")]
        public static int fctGetNextSchedule(int trec_profile_id, int task_no, DateTime validToDate)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        [DbFunction("TIMECARDModel.Store", "fctGetLastCreatedScheduleId")]
        public static int fctGetLastCreatedScheduleId(int trec_profile_id, DateTime date, int scheduleNo)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }
        [DbFunction("TIMECARDModel.Store", "fctGetWeekDayMaskBitNo")]
        public static int fctGetWeekDayMaskBitNo(DateTime date)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }

        [DbFunction("TIMECARDModel.Store", "fctGetWorkingDayId")]
        public static int fctGetWorkingDayId(int working_id, DateTime day)
        {
            throw new NotSupportedException("Direct calls are not supported.");
        }
    }
}
