/*
 * Entity row linking one tblCORRAPP to one working profile, both by non-nullable int references
 * with navigations.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblCORRAPP_WORKING_PROFILE
    {
        public int Id { get; set; }
        public int refCorrApp { get; set; }
        public int refWorkingProfile { get; set; }

        public virtual tblCORRAPP tblCORRAPP { get; set; }
        public virtual tblWORKING_PROFILE tblWORKING_PROFILE { get; set; }
    }
}
