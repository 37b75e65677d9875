/*
 * Describes one insurer, looked up by BN, with an optional validity window and a NachfolgeBN that
 * GetHealthInsuranceByDate follows once a date passes Gueltig_bis.
 */
namespace eAU_Entity.EntityFramework
{
    using System;
    
    public class tblHEALTH_INSURANCE
    {
        public int Id { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Name3 { get; set; }
        public string Kurzbezeichnung { get; set; }
        public string BN { get; set; }
        public Nullable<System.DateTime> Gueltig_bis { get; set; }
        public Nullable<System.DateTime> Gueltig_ab { get; set; }
        public string NachfolgeBN { get; set; }
        public string DAVBN { get; set; }
    }
}
