/*
 * Entity for a group: name, description, format, department, deleted, generated and active flags,
 * a byte level, and twenty-one navigation collections to records tied to a group. The constructor
 * assigns an empty HashSet to every one of those collections, so code can add to any of them on a
 * new instance at once. Groups link to groups through two collections, and to supervisors through
 * two, so each pair stands for two different relationships.
 */
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblGROUP
    {
        public tblGROUP()
        {
            this.ltblAC_PROFILE = new HashSet<ltblAC_PROFILE>();
            this.ltblGROUP_MESSAGEPROFILE = new HashSet<ltblGROUP_MESSAGEPROFILE>();
            this.ltblPERSON_APPLICATIONGROUPS = new HashSet<ltblPERSON_APPLICATIONGROUPS>();
            this.ltblPERSON_GROUPS = new HashSet<ltblPERSON_GROUPS>();
            this.ltblPERSON_MESSAGEPROFILE = new HashSet<ltblPERSON_MESSAGEPROFILE>();
            this.ltblREPORTPERMISSION = new HashSet<ltblREPORTPERMISSION>();
            this.ltblWAGEEXPORT_PERSON_GROUP = new HashSet<ltblWAGEEXPORT_PERSON_GROUP>();
            this.tblCALENDAR_ADDRESS = new HashSet<tblCALENDAR_ADDRESS>();
            this.tblEMAIL = new HashSet<tblEMAIL>();
            this.tblFREEFIELD_GROUP = new HashSet<tblFREEFIELD_GROUP>();
            this.tblSUPERVISOR = new HashSet<tblSUPERVISOR>();
            this.tblTREC_PROFILE = new HashSet<tblTREC_PROFILE>();
            this.tblSUPERVISOR1 = new HashSet<tblSUPERVISOR>();
            this.tblABSENCE = new HashSet<tblABSENCE>();
            this.tblDEVICE = new HashSet<tblDEVICE>();
            this.tblNOTIFICATION_EVENT = new HashSet<tblNOTIFICATION_EVENT>();
            this.tblPROJECT = new HashSet<tblPROJECT>();
            this.tblUSER = new HashSet<tblUSER>();
            this.tblWORK_OPERATIONS = new HashSet<tblWORK_OPERATIONS>();
            this.tblGROUP1 = new HashSet<tblGROUP>();
            this.tblGROUP2 = new HashSet<tblGROUP>();
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Format { get; set; }

        public bool Department { get; set; }

        /// <summary>
        /// Level is a byte, so only 0 to 255 fit; an unchecked cast from a larger int wraps, so
        /// (byte)256 gives 0.
        /// </summary>
        public byte Level { get; set; }

        /// <summary>
        /// Deleted and Active are separate flags, so a query has to test the one it means.
        /// </summary>
        public bool Deleted { get; set; }

        public bool Generated { get; set; }

        public bool Active { get; set; }

        public virtual ICollection<ltblAC_PROFILE> ltblAC_PROFILE { get; set; }

        public virtual ICollection<ltblGROUP_MESSAGEPROFILE> ltblGROUP_MESSAGEPROFILE { get; set; }

        public virtual ICollection<ltblPERSON_APPLICATIONGROUPS> ltblPERSON_APPLICATIONGROUPS { get; set; }

        public virtual ICollection<ltblPERSON_GROUPS> ltblPERSON_GROUPS { get; set; }

        public virtual ICollection<ltblPERSON_MESSAGEPROFILE> ltblPERSON_MESSAGEPROFILE { get; set; }

        public virtual ICollection<ltblREPORTPERMISSION> ltblREPORTPERMISSION { get; set; }

        public virtual ICollection<ltblWAGEEXPORT_PERSON_GROUP> ltblWAGEEXPORT_PERSON_GROUP { get; set; }

        public virtual ICollection<tblCALENDAR_ADDRESS> tblCALENDAR_ADDRESS { get; set; }

        public virtual ICollection<tblEMAIL> tblEMAIL { get; set; }

        public virtual ICollection<tblFREEFIELD_GROUP> tblFREEFIELD_GROUP { get; set; }

        /// <summary>
        /// tblSUPERVISOR and tblSUPERVISOR1 hold the same entity type but stand for different
        /// relationships, so a row added to one of them is linked through that relationship only.
        /// </summary>
        public virtual ICollection<tblSUPERVISOR> tblSUPERVISOR { get; set; }

        public virtual ICollection<tblTREC_PROFILE> tblTREC_PROFILE { get; set; }

        public virtual ICollection<tblSUPERVISOR> tblSUPERVISOR1 { get; set; }

        public virtual ICollection<tblABSENCE> tblABSENCE { get; set; }

        public virtual ICollection<tblDEVICE> tblDEVICE { get; set; }

        /// <summary>
        /// tblNOTIFICATION_EVENT holds a matching tblGROUP collection, so this link is a collection
        /// on both ends.
        /// </summary>
        public virtual ICollection<tblNOTIFICATION_EVENT> tblNOTIFICATION_EVENT { get; set; }

        public virtual ICollection<tblPROJECT> tblPROJECT { get; set; }

        public virtual ICollection<tblUSER> tblUSER { get; set; }

        public virtual ICollection<tblWORK_OPERATIONS> tblWORK_OPERATIONS { get; set; }

        /// <summary>
        /// tblGROUP1 and tblGROUP2 are both collections of groups, one for each side of a
        /// group-to-group relationship, so keep the two apart when adding.
        /// </summary>
        public virtual ICollection<tblGROUP> tblGROUP1 { get; set; }

        public virtual ICollection<tblGROUP> tblGROUP2 { get; set; }
    }
}
