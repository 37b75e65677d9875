/*
 * Entity for a free field: name, type and data type codes, lookup text, sort order and Active and
 * System flags. It also has one navigation collection per kind of record the field can be attached
 * to. The constructor gives each of the nine collections an empty HashSet, so a new instance can
 * take links at once without null checks.
 */
using System.Collections.Generic;

namespace Brabenia.TimeCard.EntityFramework
{
    public class tblFREE_FIELD
    {
        /// <summary>
        /// A new instance starts with Active and System false and every int at 0, so set these when
        /// creating a field; nothing here picks other defaults.
        /// </summary>
        public tblFREE_FIELD()
        {
            this.tblFREEFIELD_ABSENCE = new HashSet<tblFREEFIELD_ABSENCE>();
            this.tblFREEFIELD_CALCULATION = new HashSet<tblFREEFIELD_CALCULATION>();
            this.tblFREEFIELD_GROUP = new HashSet<tblFREEFIELD_GROUP>();
            this.tblFREEFIELD_INSTALLATION = new HashSet<tblFREEFIELD_INSTALLATION>();
            this.tblFREEFIELD_PERSON = new HashSet<tblFREEFIELD_PERSON>();
            this.tblFREEFIELD_PROJECT = new HashSet<tblFREEFIELD_PROJECT>();
            this.tblFREEFIELD_SURCHARGE = new HashSet<tblFREEFIELD_SURCHARGE>();
            this.tblFREEFIELD_WORKOPERATION = new HashSet<tblFREEFIELD_WORKOPERATION>();
            this.tblFREEFIELD_WORKING_PROFILE = new HashSet<tblFREEFIELD_WORKING_PROFILE>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public int eType { get; set; }
        public bool Active { get; set; }
        public int eDataType { get; set; }
        public string Lookup { get; set; }
        public int OrderNo { get; set; }
        public bool System { get; set; }
    
        /// <summary>
        /// The collections are virtual so Entity Framework can override them in a proxy, for
        /// example for lazy loading.
        /// </summary>
        public virtual ICollection<tblFREEFIELD_ABSENCE> tblFREEFIELD_ABSENCE { get; set; }
        public virtual ICollection<tblFREEFIELD_CALCULATION> tblFREEFIELD_CALCULATION { get; set; }
        public virtual ICollection<tblFREEFIELD_GROUP> tblFREEFIELD_GROUP { get; set; }
        public virtual ICollection<tblFREEFIELD_INSTALLATION> tblFREEFIELD_INSTALLATION { get; set; }
        public virtual ICollection<tblFREEFIELD_PERSON> tblFREEFIELD_PERSON { get; set; }
        public virtual ICollection<tblFREEFIELD_PROJECT> tblFREEFIELD_PROJECT { get; set; }
        public virtual ICollection<tblFREEFIELD_SURCHARGE> tblFREEFIELD_SURCHARGE { get; set; }
        public virtual ICollection<tblFREEFIELD_WORKOPERATION> tblFREEFIELD_WORKOPERATION { get; set; }
        public virtual ICollection<tblFREEFIELD_WORKING_PROFILE> tblFREEFIELD_WORKING_PROFILE { get; set; }
    }
}
