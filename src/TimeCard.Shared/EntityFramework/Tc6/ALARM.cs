/*
 * Entity class with a REASON code, ACTIVE and TERMINALCALLBACK booleans and an INTVALUE.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ALARM
    {
        public int PK_ALARM { get; set; }
        public int REASON { get; set; }
        public bool ACTIVE { get; set; }
        public bool TERMINALCALLBACK { get; set; }
        public int INTVALUE { get; set; }
    }
}
