/*
 * Entity row joining one group to an access group, a permission group and a profile name, each by
 * a non-nullable int reference with its navigation.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public class ltblAC_PROFILE
    {
        public int Id { get; set; }
        public int refGroup { get; set; }
        public int refAcAccessGroup { get; set; }
        public int refAcPermissionGroup { get; set; }
        public int refACProfileName { get; set; }

        public virtual tblAC_ACCESSGROUP tblAC_ACCESSGROUP { get; set; }
        public virtual tblGROUP tblGROUP { get; set; }
        public virtual tblAC_PROFILENAME tblAC_PROFILENAME { get; set; }
        public virtual tblAC_PERMISSIONGROUP tblAC_PERMISSIONGROUP { get; set; }
    }
}
