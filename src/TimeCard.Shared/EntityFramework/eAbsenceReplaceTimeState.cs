/*
 * Holds three settable int properties named after absence replace-time states; each reads zero
 * until assigned.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class eAbsenceReplaceTimeState
    {
        public int Flexitime { get; set; }
        public int Padding { get; set; }
        public int Fixed { get; set; }
    }
}
