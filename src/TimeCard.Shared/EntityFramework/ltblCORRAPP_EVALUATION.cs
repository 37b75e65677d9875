/*
 * Entity row with an int Evaluation and optional From and To TimeSpan bounds for one tblCORRAPP.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblCORRAPP_EVALUATION
    {
        public int Id { get; set; }

        public int refCorrApp { get; set; }

        public int Evaluation { get; set; }

        public System.TimeSpan? From { get; set; }

        public System.TimeSpan? To { get; set; }

        public virtual tblCORRAPP tblCORRAPP { get; set; }
    }
}
