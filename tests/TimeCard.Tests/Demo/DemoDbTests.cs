using System;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.Core;
using Brabenia.TimeCard.DbMgr;
using Brabenia.TimeCard.Import;
using Brabenia.TimeCard.TcDbMgr;
using TimeCard.Tests.Shared;
using Xunit;

namespace Brabenia.TimeCard.Tests.Demo
{
    /// <summary>
    /// The demo data job (the installer's demo button: 009 DemoDbUtils.SetupDemoMiddleEarth) through 018's DemoDb,
    /// against a database of its own behind the SQL Server stand-in, with the demo data files of the application
    /// directory (setting AppDirectory: the test's output folder, where the files are copied; put back afterwards).
    /// </summary>
    [Collection("Registry")]
    public class DemoDbTests : IClassFixture<DemoDatabase>, IDisposable
    {
        private readonly DemoDatabase db;
        private readonly string oldAppDirectory = RegistryUtils.ReadString(Settings.AppDirectory.ToString());

        public DemoDbTests(DemoDatabase db)
        {
            this.db = db;
            RegistryUtils.WriteString(Settings.AppDirectory.ToString(), AppDomain.CurrentDomain.BaseDirectory);
        }

        public void Dispose()
        {
            if (oldAppDirectory == null)
                RegistryUtils.DeleteKey(Settings.AppDirectory.ToString());
            else
                RegistryUtils.WriteString(Settings.AppDirectory.ToString(), oldAppDirectory);
        }

        private Dictionary<string, string> Labelled(string sql) =>
            db.Sql(sql).ToDictionary(r => r[0], r => string.Join("|", r.Skip(1)));

        [DemoDatabaseFact]
        public void SetupDemoFillsHolidaysDepartmentsPersonsAndProjects()
        {
            DateTime firstDemoDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-2);
            using (var context = new ContextTIMECARD(db.Connection, true))
            {
                // the steps of DemoDbUtils.SetupDemoMiddleEarth
                var demodb = new DemoDb(context);
                demodb.CreatHolidayProfile(HolidayRegion.DE_BW);
                demodb.CreateDepartments();
                demodb.CreateGroups();
                demodb.CreateDemoPerson(3);
                demodb.CreateWorkOperation();
                demodb.CreateProjects();
                demodb.CreateSurcharge();
                demodb.CreateBookings(context.tblPROJECT.ToList(), context.tblWORK_OPERATIONS.ToList(), true, true, true, true, true);
                context.SaveChangesWithoutNotify();
            }

            var r = Labelled(@"
SELECT 'holidays', count(*), count(*) FILTER (WHERE eType IN (1, 2, 3)) FROM tblHOLIDAY h JOIN tblHOLIDAY_PROFILE p ON p.Id = h.refHolidayProfile WHERE p.Name = 'DE_BW';
SELECT 'easter monday', to_char(CalendarDate, 'YYYY-MM-DD'), Fix FROM tblHOLIDAY WHERE Name = 'Ostermontag';
SELECT 'new year', to_char(CalendarDate, 'YYYY-MM-DD'), Fix FROM tblHOLIDAY WHERE Name = 'Neujahr' AND refHolidayProfile = (SELECT Id FROM tblHOLIDAY_PROFILE WHERE Name = 'DE_BW');
SELECT 'departments', count(*) FROM tblGROUP WHERE Department AND Name <> 'Firma';
SELECT 'groups', count(*) FROM tblGROUP WHERE NOT Department;
SELECT 'holiday schedules', count(*) FROM tblSCHEDULE s JOIN lltblHOLIDAY_PROFILE_SCHEDULE l ON l.refSCHEDULE = s.Id
   JOIN tblHOLIDAY_PROFILE p ON p.Id = l.refHOLIDAY_PROFILE WHERE p.Name = 'DE_BW' AND s.eScheduleTask = 9;
SELECT 'persons', count(*), string_agg(Surname, ',' ORDER BY PersonalNo) FROM tblPERSON WHERE PersonalNo IS NOT NULL;
SELECT 'memberships', count(*), count(*) FILTER (WHERE Leader) FROM ltblPERSON_GROUPS m JOIN tblPERSON p ON p.Id = m.refPerson WHERE p.PersonalNo IS NOT NULL;
SELECT 'addresses', count(*), count(DISTINCT refPostCode) FROM tblADDRESS;
SELECT 'stuttgart', count(*) FROM tblPOSTCODE WHERE PostCode = '70173';
SELECT 'employees', count(*), count(*) FILTER (WHERE e.UseEmployeeLicense) FROM tblEMPLOYEE e JOIN tblPERSON p ON p.Id = e.refPerson WHERE p.PersonalNo IS NOT NULL;
SELECT 'recording from', to_char(min(RecordingBegin), 'YYYY-MM-DD') FROM tblEMPLOYEE e JOIN tblPERSON p ON p.Id = e.refPerson WHERE p.PersonalNo = 1001;
SELECT 'projects', count(*) FROM tblPROJECT;
SELECT 'work operations', count(*) FROM tblWORK_OPERATIONS;
SELECT 'surcharges', count(*) FROM tblSURCHARGE;
SELECT 'close date', to_char(DateValue, 'YYYY-MM-DD') FROM tblSETTINGS WHERE Key = 'timecard.trec.close.date';
SELECT 'bookings', count(*) FROM tblBOOKING;");

            // the holidays that are selected by default (public, Sunday, half) of the region's file, dated this year
            Assert.Equal("16|16", r["holidays"]);
            Assert.Equal(DateTime.Now.Year + "-01-01|t", r["new year"]);
            Assert.StartsWith(DateTime.Now.Year + "-", r["easter monday"]);
            Assert.EndsWith("|f", r["easter monday"]);
            Assert.Equal("7", r["departments"]);
            Assert.Equal("5", r["groups"]);
            Assert.Equal("12", r["holiday schedules"]);
            // the ten persons of demo\musterdaten.csv (Windows-1252), each with a department and the address of
            // the file; the two in 70173 Stuttgart share one post code
            Assert.Equal("10|Krüger,Weiß,Schäfer,Bauer,Demir,Hoffmann,Wagner,Öztürk,Schmid,Fischer", r["persons"]);
            Assert.Equal("10|4", r["memberships"]);
            Assert.Equal("10|9", r["addresses"]);
            Assert.Equal("1", r["stuttgart"]);
            // every person is an employee from the first demo day; there are no licences, so nobody records time
            // and no bookings are made
            Assert.Equal("10|0", r["employees"]);
            Assert.Equal(firstDemoDay.ToString("yyyy-MM-dd"), r["recording from"]);
            Assert.Equal("5", r["projects"]);
            Assert.Equal("8", r["work operations"]);
            Assert.Equal("4", r["surcharges"]);
            Assert.Equal(firstDemoDay.AddDays(-1).ToString("yyyy-MM-dd"), r["close date"]);
            Assert.Equal("0", r["bookings"]);
        }
    }

    /// <summary>A fact that needs the demo database; skipped only when PostgreSQL's server programs are missing.</summary>
    public sealed class DemoDatabaseFactAttribute : FactAttribute
    {
        public DemoDatabaseFactAttribute()
        {
            if (TimeCardSqlServer.Unavailable != null)
                Skip = TimeCardSqlServer.Unavailable;
        }
    }
}
