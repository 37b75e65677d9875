/*
 * Entity class combining three int values in one row: KEY_PERMISSIONGROUP, KEY_ACPERSONGROUP and
 * KEY_ACCESSGROUP.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACPROFILE
    {
        public int PK_ACPROFILE { get; set; }
        public int KEY_PERMISSIONGROUP { get; set; }
        public int KEY_ACPERSONGROUP { get; set; }
        public int KEY_ACCESSGROUP { get; set; }
    }
}
