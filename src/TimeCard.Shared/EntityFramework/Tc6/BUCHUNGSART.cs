/*
 * Entity class with an ID alongside PK_BUCHUNGSART, KURZNAME and NAME strings, and
 * DEFAULTBUCHUNGSART and DISABLED booleans.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class BUCHUNGSART
    {
        public int PK_BUCHUNGSART { get; set; }
        public int ID { get; set; }
        public string KURZNAME { get; set; }
        public string NAME { get; set; }
        public bool DEFAULTBUCHUNGSART { get; set; }
        public bool DISABLED { get; set; }
    }
}
