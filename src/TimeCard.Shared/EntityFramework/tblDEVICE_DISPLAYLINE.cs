/*
 * Holds left and right text for one numbered line of a device display. LineNo is a byte, so it
 * ranges from 0 to 255.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblDEVICE_DISPLAYLINE
    {
        public int Id { get; set; }
        public int refDevice { get; set; }
        public byte LineNo { get; set; }
        public string TextLeft { get; set; }
        public string TextRight { get; set; }
    
        public virtual tblDEVICE tblDEVICE { get; set; }
    }
}
