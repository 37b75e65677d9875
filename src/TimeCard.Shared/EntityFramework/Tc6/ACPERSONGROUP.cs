/*
 * Entity class with NAME, DESCRIPTION and a FLAG int, ACCESSGROUP's shape without TYPE.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACPERSONGROUP
    {
        public int PK_ACPERSONGROUP { get; set; }
        public string NAME { get; set; }
        public string DESCRIPTION { get; set; }
        public int FLAG { get; set; }
    }
}
