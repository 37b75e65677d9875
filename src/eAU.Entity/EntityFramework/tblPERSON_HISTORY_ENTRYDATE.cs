/*
 * Records one entry and termination period for a person; unlike tblPERSON, DateOfTermination is
 * required here.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    
    public class tblPERSON_HISTORY_ENTRYDATE
    {
        public int Id { get; set; }
        public long PersonalNo { get; set; }
        public System.DateTime DateOfEntry { get; set; }
        public System.DateTime DateOfTermination { get; set; }
        public string PersonalNoAlpha { get; set; }
    }
}
