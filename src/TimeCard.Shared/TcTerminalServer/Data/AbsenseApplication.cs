/*
 * Carries one absence application to the terminal as a Response. The mapping constructor reads an
 * entity application together with its history. The newest history entry by ActionTime supplies
 * the dates, day mask, time type, calculation flags, state, factor and text, while the oldest
 * entry supplies FiledTimestamp. The static ART_ and STATUS_ getters return fixed integer codes
 * and carry no DataMember. StartEndDate formats the stored range for display.
 */
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.TcTerminalServer.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    [DataContract]
    public sealed class AbsenseApplication : Response
    {
        

        public static int ART_NEUE_ABWESENHEIT { get { return 1; } } 
        public static int ART_AENDERUNG { get { return 2; } } 
        public static int ART_STORNIERUNG { get { return 3; } }

        public static int ART_NEUE_ABWESENHEIT_MITARBEITER { get { return 4;} }
        public static int ART_MITARBEITER_STO { get {return 5;} }
        public static int ART_MITARBEITER_AEN { get { return 6; } }

        public static int STATUS_NEU { get { return 1; } }
        public static int STATUS_GEAENDERT { get { return 2; } }
        public static int STATUS_GENEHMIGT { get { return 3; } }
        public static int STATUS_ABGELEHNT { get { return 4; } }
        public static int STATUS_STORNIERT { get { return 5; } }
        public static int STATUS_IN_BEARBEITUNG_ZWEITER_VORGESETZTER { get { return 6; } }

        [DataMember]
        public int Percent { get; set; } = -1;


        /// <summary>
        /// Public field, serialized like the properties; it starts as an empty list and neither
        /// constructor fills it.
        /// </summary>
        [DataMember]
        public List<string> deciders = new List<string>();


        public AbsenseApplication()
        {
        }

        public AbsenseApplication(tblABSAPP appl, AbsenceAccount account)
        {
            this.AbsenceAccount = account;

            // Picks the newest history entry by ActionTime. Last throws InvalidOperationException
            // when the application has no history, so the constructor needs at least one entry.
            var lastEntry = appl.tblABSAPP_HISTORY.OrderBy(x => x.ActionTime).Last();
            Id = appl.Id;

            // The detail's WeekDayMask goes through DayMask.Id's setter, which reads bits 0 to 6
            // of the lowest byte (Sunday to Saturday).
            DayConstant = new DayMask(lastEntry.tblABSAPP_DETAILS.WeekDayMask);
           
            Duration = lastEntry.tblABSAPP_DETAILS.Begin.ToLongDateString() + "-" + lastEntry.tblABSAPP_DETAILS.End.ToLongDateString();
            // Sorting descending and then taking Last yields the entry with the earliest
            // ActionTime, not the newest one.
            FiledTimestamp = appl.tblABSAPP_HISTORY.OrderByDescending(x => x.ActionTime).Last().ActionTime;
            FromTime = lastEntry.tblABSAPP_DETAILS.Begin;
            // These casts map the stored integers straight to the enums by value; an integer with
            // no matching member still casts without error.
            HalfOrFullDay = (AbsAppTimeType)lastEntry.tblABSAPP_DETAILS.eTimeType;
            IsHollyday = lastEntry.tblABSAPP_DETAILS.CalcOnHolidays;
            IsLeisureTime = lastEntry.tblABSAPP_DETAILS.CalcOnLeisureTime;
            State = (AbsAppActionType)lastEntry.eActionType;
            // A missing Factor counts as 100. For example, a null Factor gives Percent 100 and a
            // Factor of 50 gives 50.
            Percent = lastEntry.tblABSAPP_DETAILS.Factor.HasValue ? lastEntry.tblABSAPP_DETAILS.Factor.Value : 100;
            Text = lastEntry.Description;
            TillTime = lastEntry.tblABSAPP_DETAILS.End;
            Type = (AbsAppType)lastEntry.tblABSAPP_DETAILS.eType;


        }


        [DataMember]
        public bool ChangeAllowed;

        [DataMember]
        public AbsenceAccount AbsenceAccount { get; set; }

        [DataMember]
        public DateTimeOffset TillTime { get; set; }

        [DataMember]
        public DateTimeOffset FiledTimestamp { get; set; }

        [DataMember]
        public string Duration { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public DateTimeOffset FromTime { get; set; }

        [DataMember]
        public AbsAppTimeType HalfOrFullDay { get; set; }

        [DataMember]
        public bool IsHollyday { get; set; }

        [DataMember]
        public bool IsLeisureTime { get; set; }

        [DataMember]
        public DayMask DayConstant { get; set; }

        [DataMember]
        public AbsAppType Type { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public AbsAppActionType State { get; set; }

        [DataMember]
        public List<string> Weeks { get; set; }

        [DataMember]
        public int Warning { get; set; }

        public string StartEndDate
        {
            get
            {
                // Ranges shorter than 24 hours show only hour and minute; this includes ranges
                // where TillTime lies before FromTime. For example, 8:30 to 16:45 gives 8:30 -
                // 16:45, while longer ranges use the full default ToString of both values.
                if ((TillTime - FromTime).TotalHours < 24)
                    return string.Empty + FromTime.Hour.ToString() + ":" + FromTime.Minute.ToString() + " - " + TillTime.Hour.ToString() + ":" + TillTime.Minute.ToString();
                else
                    return string.Empty + FromTime.ToString() + " - " + TillTime.ToString();
            }
        }

    }

   
   
}
