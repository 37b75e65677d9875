/*
 * Entity row linking a calculation to an input calculation, with a period value type, a Single
 * Factor and a Percent flag.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblCALC_EXT_CALCULATION
    {
        public int Id { get; set; }

        public int refCalculation { get; set; }

        public int refInputCalculation { get; set; }

        public int ePeriodValueType { get; set; }

        public Single Factor { get; set; }

        public bool Percent { get; set; }

        public virtual tblCALCULATION tblCALCULATION { get; set; }

        /// <summary>
        /// A second navigation to tblCALCULATION, so one row refers to that type twice.
        /// </summary>
        public virtual tblCALCULATION tblCALCULATION1 { get; set; }
    }
}
