/*
 * Holds one pair of Entry and Leaving dates for a PersonNoAlpha key; either date may be null.
 */
using System;

namespace eAU_Manager.Models
{
    public class EntryDateHistoryView
    {
        public int Id { get; set; }
        public string PersonNoAlpha { get; set; }
        public Nullable<System.DateTime> Entry { get; set; }
        public Nullable<System.DateTime> Leaving { get; set; }
    }
}
