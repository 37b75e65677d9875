/*
 * Entity class holding int SALDO and KOSTEN values for one combination of KEY_ARCHIV,
 * KEY_MITARBEITER, KEY_PROJEKT and KEY_TAETIGKEIT.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ARCHIVPROJEKTSALDO
    {
        public int PK_ARCHIVPROJEKTSALDO { get; set; }
        public int KEY_ARCHIV { get; set; }
        public int KEY_MITARBEITER { get; set; }
        public int KEY_PROJEKT { get; set; }
        public int KEY_TAETIGKEIT { get; set; }
        public int SALDO { get; set; }
        public int KOSTEN { get; set; }
    }
}
