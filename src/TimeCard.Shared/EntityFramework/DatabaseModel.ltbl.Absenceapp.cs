/*
 * tblABSAPP is an entity with four child collections, refPerson and refAbsence with their
 * navigations, and a static helper that runs uspGenerateAbsAppBookings on a given TIMECARDEntities
 * context and returns the rows as an array. tblABSAPP_BOOKING ties one absence booking to a
 * tblABSAPP and one tblABSAPP_DETAILS row, with a Temporary flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblABSAPP
    {
        /// <summary>
        /// Starts every collection empty, so a new instance can take child rows through Add before
        /// it is saved, without a null check.
        /// </summary>
        public tblABSAPP()
        {
            tblMESSAGEPROFILESPECIALLIST = new HashSet<tblMESSAGEPROFILESPECIALLIST>();
            tblABSAPP_BOOKING = new HashSet<tblABSAPP_BOOKING>();
            tblABSAPP_DETAILS = new HashSet<tblABSAPP_DETAILS>();
            tblABSAPP_HISTORY = new HashSet<tblABSAPP_HISTORY>();
        }

        public int Id { get; set; }
        public virtual ICollection<tblMESSAGEPROFILESPECIALLIST> tblMESSAGEPROFILESPECIALLIST { get; set; }
        public virtual tblABSENCE tblABSENCE { get; set; }
        public virtual tblPERSON tblPERSON { get; set; }
        public virtual ICollection<tblABSAPP_BOOKING> tblABSAPP_BOOKING { get; set; }
        public virtual ICollection<tblABSAPP_DETAILS> tblABSAPP_DETAILS { get; set; }
        public virtual ICollection<tblABSAPP_HISTORY> tblABSAPP_HISTORY { get; set; }
        public int refPerson { get; set; }
        public int refAbsence { get; set; }

        /// <summary>
        /// Passes all nine arguments unchanged and in this order to
        /// entity.uspGenerateAbsAppBookings, then copies each returned row into an array. Nothing
        /// is validated here; no rows gives an empty array, not null. The array lets callers index
        /// and enumerate the rows more than once.
        /// </summary>
        public static uspGenerateAbsAppBookings_Result[] GetTempAbsAppBookings(TIMECARDEntities entity, int PersonId, int AbsenceId, DateTime From, DateTime To, int weekdayMask, int duration, int factor, bool onHoliday, bool onLeisureTime)
        {
            List<uspGenerateAbsAppBookings_Result> list = new List<uspGenerateAbsAppBookings_Result>();

            foreach(uspGenerateAbsAppBookings_Result res in entity.uspGenerateAbsAppBookings(PersonId, AbsenceId, From, To, weekdayMask, duration,  factor,  onHoliday,  onLeisureTime))
            {
                list.Add(res);
            }

            return list.ToArray();
        }
    }

    public class tblABSAPP_BOOKING
    {
        public int Id { get; set; }
        public int refAbsenceBooking { get; set; }
        public int refAbsApp { get; set; }
        public int refAbsAppDetail { get; set; }
        /// <summary>
        /// Non-nullable bool, so a new row left unset is false.
        /// </summary>
        public bool Temporary { get; set; }

        public virtual tblABSAPP tblABSAPP { get; set; }
        public virtual tblABSAPP_DETAILS tblABSAPP_DETAILS { get; set; }
        public virtual tblABSENCE_BOOKING tblABSENCE_BOOKING { get; set; }
    }
}
