/*
 * Entity class pairing KEY_PERSON with KEY_PERSONGROUP and marking that pairing with a VISITOR
 * boolean.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACPERSONGROUPPROFILE
    {
        public int PK_ACPERSONGROUPPROFILE { get; set; }
        public int KEY_PERSON { get; set; }
        public int KEY_PERSONGROUP { get; set; }
        public bool VISITOR { get; set; }
    }
}
