/*
 * Entity row with name, description and company text, integer keys KEY_RESPONSIBLEPERSON and
 * KEY_ACCESSKEYMODE, and plain integer REASON and SETTINGSFLAG codes not defined here.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public partial class VISITOR
    {
        public int PK_VISITOR { get; set; }
        public int KEY_RESPONSIBLEPERSON { get; set; }
        public int KEY_ACCESSKEYMODE { get; set; }
        public string FNAME { get; set; }
        public string LNAME { get; set; }
        public string DESCRIPTION { get; set; }
        public string COMPANY { get; set; }
        public int REASON { get; set; }
        public int SETTINGSFLAG { get; set; }
    }
}
