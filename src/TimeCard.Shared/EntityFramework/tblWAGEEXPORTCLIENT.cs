/*
 * Maps a wage-export client with a name, consultant and client numbers, an export client id and
 * secret, an e-mail address and its tblWAGEEXPORTPROFILE rows.
 */
namespace Brabenia.TimeCard.EntityFramework {
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class tblWAGEEXPORTCLIENT
    {
        /// <summary>
        /// The profile collection starts empty, so profiles can be added to a new client before it
        /// is saved.
        /// </summary>
        public tblWAGEEXPORTCLIENT()
        {
            this.tblWAGEEXPORTPROFILE = new HashSet<tblWAGEEXPORTPROFILE>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string ConsultantNumber { get; set; }
        public string ClientNumber { get; set; }
        public string ClientIDExport { get; set; }
        public string ClientSecretExport { get; set; }
        public string EMail { get; set; }
    
        public virtual ICollection<tblWAGEEXPORTPROFILE> tblWAGEEXPORTPROFILE { get; set; }
    }
}
