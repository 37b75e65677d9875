using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Linq;
using NLog;
using System.Data.Entity.Core.Objects;
using System.Collections.Generic;
using Brabenia.TimeCard.WebServer.Helper;

#pragma warning disable CS0618 // Typ oder Element ist veraltet

namespace Brabenia.TimeCard.WebServer.Data.Models
{
    public class DailyBalance
    {
        /// <summary>
        /// Berechnung der Pausenzeit anhand der SystemBookings
        /// </summary>
        /// <param name="dailyBalanceId"></param>
        /// <param name="firstCO"></param>
        /// <param name="lastGO"></param>
        /// <returns></returns>
        public int? GetDailyBreakTime(TIMECARDEntities timecardDB, int dailyBalanceId, DateTime? firstCO, DateTime? lastGO)
        {
            int? breakTime = null;
            // Without both a first clock-in and a last clock-out there is no window to clip
            // against, so the result stays null instead of 0.
            if (firstCO != null && lastGO != null)
            {
                // Ordering by time is required: the summing loop below relies on each booking
                // starting no earlier than the previous one.
                var dbSystemBookings = timecardDB.viewSYSTEM_BOOKING.Where(t => t.refDailyBalance == dailyBalanceId && (t.eType == (int)SystemBookingType.Break_Started || t.eType == (int)SystemBookingType.Break_Ended || t.eType == (int)SystemBookingType.Break_By_Device)).OrderBy(t => t.BookingTime);

                var systemBookings = dbSystemBookings.Select(t => new SystemBooking { BookingTime = t.BookingTime, DurationInSec = t.DurationInSec, eType = t.eType }).ToList();

                //Breaks bereinigen, sodass keine EInträge vom Typ BreakStarted und BreakEnded nebeneinander stehen
                //wenn direkt dahinter ein Break_By_Device ansteht kpomnt die Buchung noch vor dem BreakStarted Eintrag doppelt vor. 
                //Dies wird durch diese Schleife verhindert   
                List<SystemBooking> systemBreaks = systemBookings.Where(t => t.eType == (int)SystemBookingType.Break_By_Device).ToList();
                // The objects in systemBreaks are the same instances as in systemBookings, so
                // duration changes here also affect the summing loop.
                if (systemBreaks.Count >= 2)
                {
                    var sysBoo = systemBreaks[0];
                    for (int i = 1; i < systemBreaks.Count; i++)
                    {
                        //Wenn sich die Buchungen zeitlich überschneiden nimmt man den superset Eintrag.
                        if (sysBoo.BookingTime.AddSeconds(sysBoo.DurationInSec) > systemBreaks[i].BookingTime)
                        {
                            // The earlier device break is extended to the later end of both
                            // entries. Example: 10:00 for 600 s and 10:05 for 300 s give 600
                            // s on the first entry and 0 on the second.
                            sysBoo.DurationInSec = Math.Max(sysBoo.DurationInSec, (int)Math.Round((systemBreaks[i].BookingTime - sysBoo.BookingTime).TotalSeconds) + systemBreaks[i].DurationInSec);
                            // A zero duration makes the end equal the start, so the summing loop
                            // adds nothing for this entry.
                            systemBreaks[i].DurationInSec = 0;  //Eintrag wird auf NULL gesetzt, sodass der Eintrag ignoriert wird
                        }
                        else
                        {
                            sysBoo = systemBreaks[i];
                        }
                    }
                }

                //Erste Buchung nehmen
                var pointer = firstCO.Value;
                //Auf Sekunden abrunden (ohne Komma stelle)
                DateTime previousBooking = new DateTime(pointer.Year, pointer.Month, pointer.Day, pointer.Hour, pointer.Minute, pointer.Second);
                // Set to 0 only after both bounds are known, so a day with bookings but no breaks
                // returns 0.
                breakTime = 0;

                foreach (SystemBooking sysBoo in systemBookings)
                {
                    // sekunden des SystemBooking nehmen und auf sekunden abrunden (also vollkommen sekunden nehmen ohne Komma)
                    DateTime tmpSysBTime = sysBoo.BookingTime;
                    DateTime currentBooking = new DateTime(tmpSysBTime.Year, tmpSysBTime.Month, tmpSysBTime.Day, tmpSysBTime.Hour, tmpSysBTime.Minute, tmpSysBTime.Second);

                    //Ist die Buchung die ich gerade betrachte (nach dem i-ten Durchlauf) früher als meine erste Buchung
                    if (currentBooking < previousBooking)
                    {
                        currentBooking = previousBooking;
                    }

                    DateTime bookingEndDatetime = currentBooking.AddSeconds(sysBoo.DurationInSec);

                    // Break time after the last clock-out is cut off at lastGO, truncated to whole
                    // seconds.
                    if (bookingEndDatetime > lastGO)
                    {
                        //Setzen von lastGo als Ende
                        var tmpLastgo = lastGO.Value;
                        bookingEndDatetime = new DateTime(tmpLastgo.Year, tmpLastgo.Month, tmpLastgo.Day, tmpLastgo.Hour, tmpLastgo.Minute, tmpLastgo.Second);
                    }

                    // Entries that end at or before their clipped start add nothing and leave the
                    // window unchanged.
                    if (bookingEndDatetime > currentBooking)    //Wenn der jetzige Eintrag größer ist
                    {
                        // Both times are whole seconds, so the difference is already integral; the
                        // +0.5 only guards against floating error in TotalSeconds.
                        breakTime += (int)((bookingEndDatetime - currentBooking).TotalSeconds + 0.5);
                        //sliding window
                        previousBooking = bookingEndDatetime;
                    }
                }
            }
            return breakTime;
        } //end method

        /// <summary>
        /// Klasse um die Systembookingsinformationen zusammenzufassen
        /// </summary>
        private class SystemBooking
        {
            public DateTime BookingTime { get; set; }
            public int DurationInSec { get; set; }
            public int eType { get; set; }
        }

        public void GetFirstLastBookingOfDay(TIMECARDEntities timecardDB, int refPerson, DateTime day, 
            out DateTime? firstCOBooking, out DateTime? firstCORounded, out DateTime? firstCOEvaluated,
            out DateTime? lastGOBooking, out DateTime? lastGORounded, out DateTime? lastGOEvaluated)
        { 
            DateTime limitStart;
            DateTime limitEnd;
            
            firstCOBooking = null;
            firstCORounded = null;
            firstCOEvaluated = null;

            // Limits the search to the person's booking window for this day; the start is
            // inclusive and the end exclusive.
            DbHelper.GetBookingTimeLimits(timecardDB, refPerson, day, out limitStart, out limitEnd);

            //zu den busy buchungen gehört jetzt auch BreakCoCome (eType = 9), wie im DbHelper, StartSet-Method
            var firstBooking = timecardDB.tblBOOKING
                .Where(t => t.refPerson == refPerson && (t.eType == (int)BookingType.CoCome || t.eType == (int)BookingType.BusinessTripCoCome || t.eType == (int)BookingType.BreakCoCome) && t.BookingTime >= limitStart && t.BookingTime < limitEnd)
                .OrderBy(t => t.BookingTime)
                .FirstOrDefault();
            if (firstBooking != null)
            {
                firstCOBooking = firstBooking.BookingTime;
                // Only the first evaluation row is used. Without one, the rounded and evaluated
                // times stay null while the raw booking time is still set.
                var rbTransaction = firstBooking.tblSYSTEM_EVALUATING.FirstOrDefault();
                if (rbTransaction != null)
                {
                    firstCORounded = rbTransaction.RoundedTime;
                    firstCOEvaluated = rbTransaction.EvaluatedTime;
                }
            }

            lastGOBooking = null;
            lastGORounded = null;
            lastGOEvaluated = null;

            //zu den busy buchungen gehört jetzt auch BreakCoCome (eType = 9), wie im DbHelper, StartSet-Method
            var lastBooking = timecardDB.tblBOOKING
                .Where(t => t.refPerson == refPerson && (t.eType == (int)BookingType.GoHome || t.eType == (int)BookingType.BusinessTripGoHome || t.eType == (int)BookingType.SickAtWork || t.eType == (int)BookingType.BreakCoCome) && t.BookingTime >= limitStart && t.BookingTime < limitEnd)
                .OrderByDescending(t => t.BookingTime)
                .FirstOrDefault();
            if (lastBooking != null)
            {
                lastGOBooking = lastBooking.BookingTime;
                var rbTransaction = lastBooking.tblSYSTEM_EVALUATING.FirstOrDefault();
                if (rbTransaction != null)
                {
                    lastGORounded = rbTransaction.RoundedTime;
                    lastGOEvaluated = rbTransaction.EvaluatedTime;
                }
            }
        }
    }
} //end namesapce
