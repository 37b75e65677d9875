/*
 * Stores one free field's string value for one working profile, keyed by refFreeField and
 * refWorkingProfile with a navigation property for each.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblFREEFIELD_WORKING_PROFILE
    {
        public int Id { get; set; }
        public int refFreeField { get; set; }
        public int refWorkingProfile { get; set; }
        public string Value { get; set; }
    
        public virtual tblFREE_FIELD tblFREE_FIELD { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE { get; set; }
    }
}
