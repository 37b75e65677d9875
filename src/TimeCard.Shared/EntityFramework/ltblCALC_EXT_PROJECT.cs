/*
 * Entity row holding a calculation and a project reference, an optional work operation and a
 * Single TargetValue, with a navigation for each reference.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblCALC_EXT_PROJECT
    {
        public int Id { get; set; }
        public int refCalculation { get; set; }
        public int refProject { get; set; }
        public Nullable<int> refWorkOperation { get; set; }
        public Single TargetValue { get; set; }

        public virtual tblCALCULATION tblCALCULATION { get; set; }
        public virtual tblPROJECT tblPROJECT { get; set; }
        public virtual tblWORK_OPERATIONS tblWORK_OPERATIONS { get; set; }
    }
}
