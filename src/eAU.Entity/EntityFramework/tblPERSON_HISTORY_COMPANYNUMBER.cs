/*
 * Records the CompanyNumber a person had up to DateTo, keyed by both PersonalNo and
 * PersonalNoAlpha.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    
    public class tblPERSON_HISTORY_COMPANYNUMBER
    {
        public int Id { get; set; }
        public long PersonalNo { get; set; }
        public string CompanyNumber { get; set; }
        public System.DateTime DateTo { get; set; }
        public string PersonalNoAlpha { get; set; }
    }
}
