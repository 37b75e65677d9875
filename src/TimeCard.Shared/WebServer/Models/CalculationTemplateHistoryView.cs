/*
 * One change record for a calculation template: time, user, an int action code, and the changed
 * column with its value as text.
 */
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.Core.UtilityClasses;
using System;
using System.ComponentModel.DataAnnotations;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CalculationTemplateHistoryView
    {
        public int Id { get; set; }
        public DateTime ActionTime { get; set; }
        public string ActionTimeUser { get; set; }
        public int eAction { get; set; }
        public string Column { get; set; }
        public string Value { get; set; }
    }
}
