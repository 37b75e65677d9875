/*
 * Holds three string properties and nothing else; each may be null.
 */
namespace Brabenia.TimeCard.EntityFramework {
    
    
    public partial class viewAccessType {
        public string Multiple { get; set; }
        public string Single { get; set; }
        public string Default { get; set; }
    }
}
