/*
 * List row for a calculation template, with its order, name, type, last change and the flags the
 * list shows.
 */
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Core.UtilityClasses;
using System;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CalculationTemplateView
    {
        public int Id { get; set; }
        public int OrderNo { get; set; }
        public string Name { get; set; }
        public CalculationType Type { get; set; }
        public DateTime LastChange { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// disabled is spelled in lower case, so any binding keyed on the exact name must use that
        /// spelling.
        /// </summary>
        public bool disabled { get; set; }
        public bool IsSystemAccount { get; set; }
        public bool IsDefaultMonthOverview { get; set; }
        public int Status { get; set; } // forcolor in view, no eum for views i frontend
    }
}
