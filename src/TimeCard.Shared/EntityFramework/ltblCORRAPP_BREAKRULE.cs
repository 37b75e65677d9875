/*
 * Entity row holding a single NoPauseRule flag for one tblCORRAPP.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblCORRAPP_BREAKRULE
    {
        public int Id { get; set; }

        public int refCorrApp { get; set; }

        public bool NoPauseRule { get; set; }

        public virtual tblCORRAPP tblCORRAPP { get; set; }
    }
}
