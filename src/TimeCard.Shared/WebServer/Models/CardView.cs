/*
 * Describes one card assigned to a person, with its key, type, state and validity period.
 */
using System;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CardView
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Description { get; set; }
        public int PersonId { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public DateTime ValidFrom { get; set; }
        /// <summary>
        /// ValidTo is nullable, so a card can have a start date but no end date.
        /// </summary>
        public DateTime? ValidTo { get; set; }
        public int State { get; set; }
        public bool Deleted { get; set; }
        }
}
