/*
 * Holds five strings for one health insurance entry, among them Betriebsnummer, NachfolgeBN and
 * AnnahmestelleBN; it has no Id.
 */
namespace eAU_Manager.Models
{
    public class HealthInsuranceView
    {
        public string Name1 { get; set; }
        public string Kurzbezeichnung { get; set; }
        public string Betriebsnummer { get; set; }
        public string NachfolgeBN { get; set; }
        public string AnnahmestelleBN { get; set; }
    }
}
