/*
 * Holds one person's absence overview: person data, absence sums, and per-day entries kept both as
 * a list and as thirty-one named slots.
 */
using System.Collections.Generic;

namespace Brabenia.TimeCard.WebServer.Models
{
    public class AbsenceOverview
    {
        /// <summary>
        /// Id is a plain int, so an overview that has not been given one reads 0.
        /// </summary>
        public int Id { get; set; }
        public AbsenceOverviewPerson PersonData { get; set; }
        public AbsenceOverviewAbsSum AbsSumData { get; set; }
        /// <summary>
        /// DayDataList holds the same AbsenceOverviewDayData type as the Day slots below, but
        /// nothing in this class links the list to those slots, so each is set on its own.
        /// </summary>
        public List<AbsenceOverviewDayData> DayDataList { get; set; }
        /// <summary>
        /// Day1 to Day31 give one named property per day number, so a fixed column layout can bind
        /// to each day directly; thirty-one covers the longest month, and because the type is a
        /// class, any slot left unassigned stays null.
        /// </summary>
        public AbsenceOverviewDayData Day1 { get; set; }
        public AbsenceOverviewDayData Day2 { get; set; }
        public AbsenceOverviewDayData Day3 { get; set; }
        public AbsenceOverviewDayData Day4 { get; set; }
        public AbsenceOverviewDayData Day5 { get; set; }
        public AbsenceOverviewDayData Day6 { get; set; }
        public AbsenceOverviewDayData Day7 { get; set; }
        public AbsenceOverviewDayData Day8 { get; set; }
        public AbsenceOverviewDayData Day9 { get; set; }
        public AbsenceOverviewDayData Day10 { get; set; }
        public AbsenceOverviewDayData Day11 { get; set; }
        public AbsenceOverviewDayData Day12 { get; set; }
        public AbsenceOverviewDayData Day13 { get; set; }
        public AbsenceOverviewDayData Day14 { get; set; }
        public AbsenceOverviewDayData Day15 { get; set; }
        public AbsenceOverviewDayData Day16 { get; set; }
        public AbsenceOverviewDayData Day17 { get; set; }
        public AbsenceOverviewDayData Day18 { get; set; }
        public AbsenceOverviewDayData Day19 { get; set; }
        public AbsenceOverviewDayData Day20 { get; set; }
        public AbsenceOverviewDayData Day21 { get; set; }
        public AbsenceOverviewDayData Day22 { get; set; }
        public AbsenceOverviewDayData Day23 { get; set; }
        public AbsenceOverviewDayData Day24 { get; set; }
        public AbsenceOverviewDayData Day25 { get; set; }
        public AbsenceOverviewDayData Day26 { get; set; }
        public AbsenceOverviewDayData Day27 { get; set; }
        public AbsenceOverviewDayData Day28 { get; set; }
        public AbsenceOverviewDayData Day29 { get; set; }
        public AbsenceOverviewDayData Day30 { get; set; }
        public AbsenceOverviewDayData Day31 { get; set; }

    }
}
