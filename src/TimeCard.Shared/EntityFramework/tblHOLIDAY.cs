/*
 * Entity for one holiday date in a holiday profile, with its surcharge links and two checks that
 * classify it by its eType code.
 */
using System;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblHOLIDAY
    {
        public tblHOLIDAY()
        {
            this.ltblDAILY_SURCHARGES = new HashSet<ltblDAILY_SURCHARGES>();
        }

        public int Id { get; set; }

        public int refHolidayProfile { get; set; }

        public DateTime CalendarDate { get; set; }

        public string Name { get; set; }

        public bool Fix { get; set; }

        public byte Percent { get; set; }

        public bool Confirmed { get; set; }

        public int eType { get; set; }

        public int eDenominationType { get; set; }

        public virtual ICollection<ltblDAILY_SURCHARGES> ltblDAILY_SURCHARGES { get; set; }

        public virtual tblHOLIDAY_PROFILE tblHOLIDAY_PROFILE { get; set; }

        /// <summary>
        /// True for eType 1, 2, 3 or 6, while IsDefaultSelect accepts only 1, 2 and 3. A holiday
        /// with eType 6 is official but not selected by default, and any other value is neither.
        /// </summary>
        public bool IsOfficial() => eType == 1 || eType == 3 || eType == 2 || eType == 6;

        public bool IsDefaultSelect() => eType == 1 || eType == 3 || eType == 2;
    }
}
