/*
 * Entity class holding a NAME, a DESCRIPTION and two int codes, TYPE and FLAG.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACCESSGROUP
    {
        public int PK_ACCESSGROUP { get; set; }
        public string NAME { get; set; }
        public string DESCRIPTION { get; set; }
        public int TYPE { get; set; }
        public int FLAG { get; set; }
    }
}
