/*
 * Maps a string export number to one person through refPerson and its navigation property.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblEXPORTNO_PERSON
    {
        public int Id { get; set; }
        public string ExportNo { get; set; }
        public int refPerson { get; set; }
    
        public virtual tblPERSON tblPERSON { get; set; }
    }
}
