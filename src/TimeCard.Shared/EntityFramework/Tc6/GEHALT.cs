/*
 * Entity class whose fields besides PK_GEHALT and KEY_PERSON_EX are byte arrays, so Betrag and
 * Seit need converting before arithmetic or date use.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class GEHALT
    {
        public int PK_GEHALT { get; set; }
        public int KEY_PERSON_EX { get; set; }
        public byte[] Lohnart { get; set; }
        public byte[] BezugsNr { get; set; }
        public byte[] Betrag { get; set; }
        public byte[] Seit { get; set; }
        public byte[] Flag { get; set; }
        public byte[] Bemerkung { get; set; }
        public byte[] Bearbeitet { get; set; }
        public byte[] BearbeitetAm { get; set; }
    }
}
