/*
 * Entity class where Beginn and Ende are long values rather than DateTime, beside Kennzeichen,
 * StartKm, EndKm and a nullable Aktiv.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class FAHRZEUG
    {
        public int PK_FAHRZEUG { get; set; }
        public int KEY_PERSON_EX { get; set; }
        public string Kennzeichen { get; set; }
        public long Beginn { get; set; }
        public int StartKm { get; set; }
        public long Ende { get; set; }
        public int EndKm { get; set; }
        public bool? Aktiv { get; set; }
    }
}
