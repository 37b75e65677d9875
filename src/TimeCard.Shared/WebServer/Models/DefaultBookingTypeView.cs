/*
 * Pairs a default booking type, given as an int, with a ServerTime value.
 */
using System;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Core.UtilityClasses;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class DefaultBookingTypeView
    {
        public int Type { get; set; }             
        public DateTime ServerTime { get; set; } 
    }
}
