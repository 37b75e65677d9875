/*
 * Entity class with a KURZNAME and a NAME string.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class AZART
    {
        public int PK_AZART { get; set; }
        public string KURZNAME { get; set; }
        public string NAME { get; set; }
    }
}
