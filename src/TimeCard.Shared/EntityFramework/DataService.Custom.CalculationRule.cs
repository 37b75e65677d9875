/*
 * Entity row holding refCalculation and refAbsence with their navigations, an eOutputFormat code
 * and a TargetValue.
 */
using System;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblCALC_EXT_ABSENCE
    {
        public int Id { get; set; }
        public int refCalculation { get; set; }
        public int refAbsence { get; set; }
        public int eOutputFormat { get; set; }
        /// <summary>
        /// Single is a 32-bit float, about seven significant digits.
        /// </summary>
        public Single TargetValue { get; set; }

        public virtual tblABSENCE tblABSENCE { get; set; }
        public virtual tblCALCULATION tblCALCULATION { get; set; }
    }
}
