/*
 * Entity row tying KEY_PERSON to an AKTIV flag and the integer Id_Db_7.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public partial class ZUTRITTSPERSON
    {
        public int PK_ZUTRITTSPERSON { get; set; }
        public int KEY_PERSON { get; set; }
        public bool AKTIV { get; set; }
        public int Id_Db_7 { get; set; }
    }
}
