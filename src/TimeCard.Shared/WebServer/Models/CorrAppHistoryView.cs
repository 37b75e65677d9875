/*
 * One history step of a correction request: who acted, when, an int action type and a description.
 */
using System;
using Brabenia.TimeCard.EntityFramework;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class CorrAppHistoryView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime ActionTime { get; set; }
        public int ActionType { get; set; }
        public string Description { get; set; }
    }
}
