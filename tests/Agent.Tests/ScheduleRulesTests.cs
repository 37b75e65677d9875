using System;
using Brabenia.TimeCard.Agent.TcTask.Task;
using Brabenia.TimeCard.EntityFramework;
using Xunit;

namespace Brabenia.TimeCard.Agent.Tests
{
    /// <summary>
    /// When the scheduler finds a task due (TimeCardScheduleHelper.ReadyForNextExecution, by the
    /// Interval code of its row), and how the licence check's schedule is moved
    /// (TcTaskScheduleLicenseCheck.SetLicenseCheckTime). The times are chosen so that they hold at
    /// any time of day: 00:00 has always passed, 23:59:59 is always ahead.
    /// </summary>
    public class ScheduleRulesTests
    {
        private static readonly TimeSpan StartOfDay = TimeSpan.Zero;
        private static readonly TimeSpan EndOfDay = new TimeSpan(0, 23, 59, 59, 999);

        private static tblSCHEDULED_TASK Task(int interval, DateTime date, DateTime? last, int weekdays = 0)
        {
            return new tblSCHEDULED_TASK { Interval = interval, Date = date, LastExecution = last, Startdate = DateTime.Now.AddDays(-1), WEEDAYS = weekdays };
        }

        private static bool Due(tblSCHEDULED_TASK task) => TimeCardScheduleHelper.ReadyForNextExecution(task);

        [Fact]
        public void ADailyTaskIsDueOnceADayAfterItsTime()
        {
            DateTime today = DateTime.Today;
            Assert.True(Due(Task(6, today + StartOfDay, today.AddDays(-1))));
            Assert.False(Due(Task(6, today + StartOfDay, DateTime.Now)));
            Assert.False(Due(Task(6, today + EndOfDay, today.AddDays(-1))));
            // Never run: due once its time of day has been reached, not before.
            Assert.False(Due(Task(6, today + EndOfDay, null)));
            Assert.True(Due(Task(6, today + StartOfDay, null)));
        }

        [Fact]
        public void WeeklyMonthlyAndYearlyTasksAreDueOnePeriodAfterTheirLastRun()
        {
            DateTime today = DateTime.Today;
            // Started two years ago: the period counts from the last run, not from the start.
            tblSCHEDULED_TASK LongStarted(int interval, DateTime? last)
            {
                var task = Task(interval, today + StartOfDay, last);
                task.Startdate = today.AddYears(-2);
                return task;
            }
            foreach (var (interval, periodAgo) in new[] { (7, today.AddDays(-7)), (8, today.AddMonths(-1)), (9, today.AddYears(-1)) })
            {
                Assert.False(Due(LongStarted(interval, today.AddDays(-1))));
                Assert.True(Due(LongStarted(interval, periodAgo)));
                // Never run: due once a period has passed since the start, and from then on.
                Assert.True(Due(LongStarted(interval, null)));
                Assert.False(Due(Task(interval, today + StartOfDay, null)));
            }
        }

        [Fact]
        public void CountedIntervalsTakeTheirLengthFromTheMatchingPartOfTheDate()
        {
            DateTime now = DateTime.Now;
            // Every 7 seconds (4), 10 minutes (2), 2 hours (3).
            Assert.True(Due(Task(4, new DateTime(1900, 1, 1, 0, 0, 7), now.AddSeconds(-8))));
            Assert.False(Due(Task(4, new DateTime(1900, 1, 1, 0, 0, 7), now.AddSeconds(-5))));
            Assert.True(Due(Task(2, new DateTime(1900, 1, 1, 0, 10, 0), now.AddMinutes(-11))));
            Assert.False(Due(Task(2, new DateTime(1900, 1, 1, 0, 10, 0), now.AddMinutes(-9))));
            Assert.True(Due(Task(3, new DateTime(1900, 1, 1, 2, 0, 0), now.AddHours(-3))));
            Assert.False(Due(Task(3, new DateTime(1900, 1, 1, 2, 0, 0), now.AddHours(-1))));
            // The first day's poll (5): on a new day only.
            Assert.True(Due(Task(5, now, now.AddDays(-1))));
            Assert.False(Due(Task(5, now, now)));
        }

        [Fact]
        public void OnceAndOneOffTasksRunOnlyWhileNeverRun()
        {
            DateTime today = DateTime.Today;
            Assert.True(Due(Task(1, today, null)));
            Assert.False(Due(Task(1, today, today.AddDays(-30))));
            // A one-off (11) of an earlier day that never ran is still due; one of tomorrow is not.
            Assert.True(Due(Task(11, today.AddDays(-2), null)));
            Assert.False(Due(Task(11, today.AddDays(1), null)));
            Assert.False(Due(Task(11, today.AddDays(-2), today.AddDays(-1))));
        }

        [Fact]
        public void AWeekdayTaskRunsOnlyOnTheDaysOfItsMaskWithSundayAsBitZero()
        {
            DateTime today = DateTime.Today;
            int todaysBit = 1 << (int)today.DayOfWeek;
            Assert.True(Due(Task(10, today + StartOfDay, today.AddDays(-1), todaysBit)));
            Assert.False(Due(Task(10, today + StartOfDay, today.AddDays(-1), 0x7F & ~todaysBit)));
            // The SQL Server restart is seeded with no weekday: never due until a user sets one.
            Assert.False(Due(Task(10, today + StartOfDay, today.AddDays(-1), 0)));
            Assert.False(Due(Task(99, today, null)));
        }

        [Fact]
        public void TheLicenceCheckTimeMovesItsLastRunSoThatItRunsOnTheIntendedDay()
        {
            DateTime today = DateTime.Today;

            // A time before 02:30 (after midnight): a run of yesterday counts as today's.
            var early = new tblSCHEDULED_TASK { LastExecution = today.AddDays(-1).AddHours(1.5) };
            TcTaskScheduleLicenseCheck.SetLicenseCheckTime(early, today.AddDays(1).AddHours(1));
            Assert.Equal(today.AddDays(1).AddHours(1), early.Date);
            Assert.Equal(today.AddHours(1.5), early.LastExecution);

            // A later time: today's run is taken back, so the check still runs today.
            var late = new tblSCHEDULED_TASK { LastExecution = today.AddHours(1.5) };
            TcTaskScheduleLicenseCheck.SetLicenseCheckTime(late, today.AddHours(14));
            Assert.Equal(today.AddDays(-1).AddHours(1.5), late.LastExecution);

            // Runs of other days stay as they are.
            var old = new tblSCHEDULED_TASK { LastExecution = today.AddDays(-5) };
            TcTaskScheduleLicenseCheck.SetLicenseCheckTime(old, today.AddHours(14));
            Assert.Equal(today.AddDays(-5), old.LastExecution);
        }
    }
}
