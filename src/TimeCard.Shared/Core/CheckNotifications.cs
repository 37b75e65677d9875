/*
 * Runs a nightly check for one person. It reads whether the MissingCorrectionAlert and
 * WorkingTimeAlert events are enabled, then finds the newest daily balance that has already ended.
 * For that one day it may add up to two notifications through uspAddNotification.
 */
using NLog;
using Brabenia.TimeCard.EntityFramework;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace Brabenia.TimeCard.Core
{
    public class CheckNotifications
    {
        private static ILogger log = LogManager.GetCurrentClassLogger();

        public void NightlyCheck(TIMECARDEntities timecardDB, int personId)
        {
            // check if alert configured
            bool ceActive = timecardDB.tblNOTIFICATION_EVENT.Where(t => t.eType == (int)tblNOTIFICATION_EVENT.eTypes.MissingCorrectionAlert).Select(t => t.Enabled).DefaultIfEmpty(false).FirstOrDefault();
            // DefaultIfEmpty(false) makes a missing event row count as disabled instead of
            // failing.
            bool wcActive = timecardDB.tblNOTIFICATION_EVENT.Where(t => t.eType == (int)tblNOTIFICATION_EVENT.eTypes.WorkingTimeAlert).Select(t => t.Enabled).DefaultIfEmpty(false).FirstOrDefault();

            if (!ceActive && !wcActive) return;

            // Walks back from tomorrow to six days ago, newest first, so it covers eight dates.
            for (DateTime balanceDate = DateTime.Today.AddDays(1); balanceDate > DateTime.Today.AddDays(-7); balanceDate = balanceDate.AddDays(-1))
            {
                viewDAILY_BALANCE dailyBalance = timecardDB.viewDAILY_BALANCE.Where(t => t.refPerson == personId && t.BalanceDate == balanceDate).FirstOrDefault();

                // A day counts only once its End is in the past, so today is skipped until its
                // balance has ended and the loop moves on to yesterday.
                if (dailyBalance != null && dailyBalance.End < DateTime.Now)
                {
                    // Fires when at least one PostingCorrection booking lies between the day's
                    // Begin and End, both inclusive. The date is also passed as text in
                    // day.month.year form.
                    if (ceActive && timecardDB.tblBOOKING.Where(t => t.refPerson == personId && t.BookingTime >= dailyBalance.Begin && t.BookingTime <= dailyBalance.End &&
                        t.eType == (int)tblBOOKING.eTypes.PostingCorrection).Any())
                    {
                        timecardDB.uspAddNotification((int)tblNOTIFICATION_EVENT.eTypes.MissingCorrectionAlert, personId, balanceDate, balanceDate.ToString("dd.MM.yyyy"), string.Empty);
                    }

                    // check if a target time is set for the day
                    if (wcActive && dailyBalance.TargetTimeInSec.HasValue && dailyBalance.TargetTimeInSec.Value > 0)
                    {
                        // A positive target time with no booking of any type in the day's range
                        // gives a WorkingTimeAlert.
                        if (!timecardDB.tblBOOKING.Where(t => t.refPerson == personId && t.BookingTime >= dailyBalance.Begin && t.BookingTime <= dailyBalance.End).Any())
                        {
                            timecardDB.uspAddNotification((int)tblNOTIFICATION_EVENT.eTypes.WorkingTimeAlert, personId, balanceDate, balanceDate.ToString("dd.MM.yyyy"), string.Empty);
                        }
                    }

                    // Stops at the first ended day, so each run raises alerts for at most one
                    // date.
                    return;
                }
            }
        }
    }
}
