/*
 * Stores one free field's string value for one group; these rows are reached from the
 * tblFREEFIELD_GROUP collection on tblGROUP.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblFREEFIELD_GROUP
    {
        public int Id { get; set; }
        public int refFreeField { get; set; }
        public int refGroup { get; set; }
        public string Value { get; set; }
    
        public virtual tblFREE_FIELD tblFREE_FIELD { get; set; }
        public virtual tblGROUP tblGROUP { get; set; }
    }
}
