/*
 * Entity Framework entity for a wage export profile: a named, described setting tied to one client
 * record that owns parameter rows and person-group links.
 */
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblWAGEEXPORTPROFILE 
    {
        /// <summary>
        /// Both collections start as empty sets, so a profile built in code can take children
        /// before it is saved without a null check.
        /// </summary>
        public tblWAGEEXPORTPROFILE()
        {
            this.ltblWAGEEXPORT_PERSON_GROUP = new HashSet<ltblWAGEEXPORT_PERSON_GROUP>();
            this.tblWAGEEXPORTPARAMETER = new HashSet<tblWAGEEXPORTPARAMETER>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int refWageExportClient { get; set; }
        public int eExportFormat { get; set; }
        public bool AlternativePersonalNo { get; set; }
    
        /// <summary>
        /// These are virtual so Entity Framework can load the related rows lazily through proxy
        /// types.
        /// </summary>
        public virtual ICollection<ltblWAGEEXPORT_PERSON_GROUP> ltblWAGEEXPORT_PERSON_GROUP { get; set; }
        public virtual tblWAGEEXPORTCLIENT tblWAGEEXPORTCLIENT { get; set; }
        public virtual ICollection<tblWAGEEXPORTPARAMETER> tblWAGEEXPORTPARAMETER { get; set; }
    }
}
