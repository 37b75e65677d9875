/*
 * Links a PersonNoAlpha key to a request with Begin and Created times and its RequestNo and
 * LastResponseNo strings.
 */
using System;

namespace eAU_Manager.Models
{
    public class SickleaveRequestView
    {
        public int Id { get; set; }
        public string PersonNoAlpha { get; set; }
        public System.DateTime Begin { get; set; }
        public System.DateTime Created { get; set; }
        public string RequestNo { get; set; }
        public string LastResponseNo { get; set; }
    }
}
