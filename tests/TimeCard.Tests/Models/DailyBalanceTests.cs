/*
 * Builds one day of TIMECARD data through the Pg fixture: a daily balance and two device-break
 * bookings. It then checks DailyBalance.GetDailyBreakTime on it. The breaks are inserted straight
 * with SQL, and the method reads them back through the entity context.
 */
using System;
using Brabenia.TimeCard.EntityFramework;
using Brabenia.TimeCard.WebServer.Data.Models;
using TcCore.DbConnectionString;
using Xunit;

namespace Brabenia.TimeCard.Tests.Models
{
    /// <summary>005's DailyBalance on the TIMECARD database, as DbHelper.GetDailyBalanceView calls it for a day.</summary>
    public class DailyBalanceTests : IClassFixture<Pg>
    {
        readonly Pg pg;

        public DailyBalanceTests(Pg pg)
        {
            this.pg = pg;
            pg.Sql.Check();
        }

        [PostgresFact]
        public void OverlappingDeviceBreaksCountOnceInTheDailyBreakTime()
        {
            // A day of the default person with two device breaks: 10:00 for 600 s and 10:05 for 300 s.
            var day = new DateTime(2024, 3, 4);
            // The balance row uses the lowest person and working profile ids; RETURNING gives its
            // Id for the bookings.
            int id = (int)pg.Sql.Scalar("timecard", @"INSERT INTO tblDAILY_BALANCE (refPerson, refWorkingProfile, BalanceDate, Calculated, refScheduleCalc)
    SELECT min(p.Id), min(w.Id), @day, now(), 0 FROM tblPERSON p, tblWORKING_PROFILE w RETURNING Id", ("day", day));
            // The breaks run 10:00–10:10 and 10:05–10:10, so the second lies fully inside the
            // first.
            foreach (var (time, seconds) in new[] { (day.AddHours(10), 600), (day.AddHours(10).AddMinutes(5), 300) })
                pg.Sql.Query("timecard", @"WITH b AS (INSERT INTO tblBOOKING (refPerson, BookingTime, eType) SELECT refPerson, @time, @type FROM tblDAILY_BALANCE WHERE Id = @id RETURNING Id)
INSERT INTO tblSYSTEM_BOOKING (refBooking, refDailyBalance, DurationInSec) SELECT Id, @id, @seconds FROM b",
                    ("time", time), ("type", (int)SystemBookingType.Break_By_Device), ("id", id), ("seconds", seconds));

            // The 08:00–17:00 window holds both breaks. Their union is 600 s, whereas adding them
            // would give 900 s.
            using (var ctx = new TIMECARDEntities(ConnectionStringFactory.CreateConnection("sa", pg.Sql.SaPassword, "127.0.0.1," + pg.Sql.Port, null, "TIMECARD")))
                Assert.Equal(600, new DailyBalance().GetDailyBreakTime(ctx, id, day.AddHours(8), day.AddHours(17)));
        }
    }
}
