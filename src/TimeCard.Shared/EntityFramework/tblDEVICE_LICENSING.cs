/*
 * Holds one licensed flag for a device, tied to it by refDevice and the tblDEVICE navigation.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblDEVICE_LICENSING
    {
        public int Id { get; set; }
        public int refDevice { get; set; }
        public bool Licensed { get; set; }
    
        public virtual tblDEVICE tblDEVICE { get; set; }
    }
}
