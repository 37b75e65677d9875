using System;

namespace eAU_Manager.Models
{
    /// <summary>
    /// One company number (Betriebsnummer) period of a person, keyed by PersonNoAlpha; DateTo is
    /// the last day the number was valid.
    /// </summary>
    public class CompanyNumberHistoryView
    {
        public int Id { get; set; }
        public string PersonNoAlpha { get; set; }
        public string CompanyNo { get; set; }
        public System.DateTime DateTo { get; set; }
    }
}
