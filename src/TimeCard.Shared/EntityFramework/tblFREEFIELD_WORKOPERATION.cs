/*
 * Stores one free field's string value for one work operation, keyed by refFreeField and
 * refWorkOperation with a navigation property for each.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblFREEFIELD_WORKOPERATION
    {
        public int Id { get; set; }
        public int refFreeField { get; set; }
        public int refWorkOperation { get; set; }
        public string Value { get; set; }
    
        public virtual tblFREE_FIELD tblFREE_FIELD { get; set; }
        public virtual tblWORK_OPERATIONS tblWORK_OPERATIONS { get; set; }
    }
}
