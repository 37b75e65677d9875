/*
 * Holds one user row. ValidFrom and refPerson are required, while ValidTo and refUserProfile may
 * be null.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System;
    
    
    public partial class uspGetUsers_Result {
        public int Id { get; set; }
        public string UserName { get; set; }
        public System.DateTime ValidFrom { get; set; }
        public Nullable<System.DateTime> ValidTo { get; set; }
        public int refPerson { get; set; }
        public Nullable<int> refUserProfile { get; set; }
    }
}
