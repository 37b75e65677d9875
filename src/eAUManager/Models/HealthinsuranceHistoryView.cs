/*
 * Ties a PersonNoAlpha key to a health insurance name and Betriebsnummer, with an int Type and a
 * non-nullable DateTo.
 */
using System;

namespace eAU_Manager.Models
{
    public class HealthinsuranceHistoryView
    {
        public int Id { get; set; }
        public string PersonNoAlpha { get; set; }
        public string HealthInsuranceName { get; set; }
        public string Betriebsnummer { get; set; }
        public int Type { get; set; }
        public System.DateTime DateTo { get; set; }
    }
}
