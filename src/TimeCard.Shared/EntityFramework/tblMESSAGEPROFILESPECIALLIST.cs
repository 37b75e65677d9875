/*
 * Entity for one special list entry: an email plus references to a message profile, a person and a
 * tblABSAPP. All three references are nullable, so an entry may leave any of them unset.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class tblMESSAGEPROFILESPECIALLIST
    {
        public int Id { get; set; }

        public int? refMessageProfile { get; set; }

        public string Email { get; set; }

        public int? refPerson { get; set; }

        public int? refAbsApp { get; set; }

        public virtual tblABSAPP tblABSAPP { get; set; }

        public virtual tblMESSAGEPROFILE tblMESSAGEPROFILE { get; set; }

        public virtual tblPERSON tblPERSON { get; set; }
    }
}
