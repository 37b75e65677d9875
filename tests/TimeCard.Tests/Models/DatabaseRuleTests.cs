using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Brabenia.TimeCard.EntityFramework;
using eAU_Entity.EntityFramework;
using TcCore.DbConnectionString;
using Xunit;

namespace Brabenia.TimeCard.Tests.Models
{
    /// <summary>
    /// The rules that the jobs rest on, in the PostgreSQL databases that stand for the SQL Server ones
    /// (stubs/SqlServer/databases): each test builds its own rows in a transaction that is rolled back.
    /// </summary>
    public class DatabaseRuleTests : IClassFixture<Pg>
    {
        readonly Pg pg;

        public DatabaseRuleTests(Pg pg)
        {
            this.pg = pg;
        }

        /// <summary>The rows of a script as label -> the rest of the row.</summary>
        Dictionary<string, string> Labelled(string db, string script) =>
            pg.Query(db, script).Where(r => r.Length > 1).ToDictionary(r => r[0], r => string.Join("|", r.Skip(1)));

        const string Person = @"
INSERT INTO tblREGION (Name, LCID, eDateFormat, AmPm, eStartOfWeek, Active) VALUES ('Test', 1031, 1, false, 2, true) RETURNING Id AS region \gset
INSERT INTO tblPERSON (Firstname, Surname, Deleted, refRegion, Hidden) VALUES ('Erika', 'Test', false, :region, false) RETURNING Id AS person \gset
";

        [PostgresFact]
        public void LoginStateFollowsPasswordFailedLoginsAndValidity()
        {
            var r = Labelled("timecard", Person + @"
INSERT INTO tblUSER (refPerson, UserName, Password, ValidFrom, FailedLogins, PasswordReseted)
VALUES (:person, 'erika.test', dbo.fctPasswordHash('Secret#1'), now() - interval '1 day', 0, false) RETURNING Id AS uid \gset
SELECT 'unknown', * FROM uspGetUserLoginState(username => 'nobody.test', password => 'Secret#1', withtoken => false);
SELECT 'ok', * FROM uspGetUserLoginState(username => 'ERIKA.TEST', password => 'Secret#1', withtoken => false);
SELECT 'wrong', * FROM uspGetUserLoginState(username => 'erika.test', password => 'secret#1', withtoken => false);
SELECT 'counted', FailedLogins FROM tblUSER WHERE Id = :uid;
SELECT 'ok again', * FROM uspGetUserLoginState(username => 'erika.test', password => 'Secret#1', withtoken => false);
SELECT 'reset by ok', FailedLogins FROM tblUSER WHERE Id = :uid;
SELECT 'five wrong', count(*) FROM generate_series(1, 5) g CROSS JOIN LATERAL uspGetUserLoginState(username => 'erika.test', password => 'x' || g, withtoken => false) s WHERE s.""LoginState"" = -1;
SELECT 'locked', * FROM uspGetUserLoginState(username => 'erika.test', password => 'Secret#1', withtoken => false);
SELECT 'locked token', * FROM uspGetUserLoginState(username => 'erika.test', password => '', withtoken => true);
SELECT 'x' FROM (SELECT uspResetFailCounterForUser(refperson => :person)) s;
SELECT 'token', * FROM uspGetUserLoginState(username => 'erika.test', password => '', withtoken => true);
SELECT 'x' FROM (SELECT uspChangeUserPwd(person => :person, newpassword => 'Neu#2')) s;
SELECT 'old password', * FROM uspGetUserLoginState(username => 'erika.test', password => 'Secret#1', withtoken => false);
SELECT 'new password', * FROM uspGetUserLoginState(username => 'erika.test', password => 'Neu#2', withtoken => false);
UPDATE tblUSER SET ValidTo = now() - interval '1 hour' WHERE Id = :uid;
SELECT 'expired', * FROM uspGetUserLoginState(username => 'erika.test', password => 'Neu#2', withtoken => false);
UPDATE tblUSER SET ValidTo = NULL WHERE Id = :uid;
UPDATE tblPERSON SET Deleted = true WHERE Id = :person;
SELECT 'deleted person', * FROM uspGetUserLoginState(username => 'erika.test', password => 'Neu#2', withtoken => false);
");
            Assert.Equal("-2", r["unknown"]);
            Assert.Equal("1", r["ok"]);
            Assert.Equal("-1", r["wrong"]);
            Assert.Equal("1", r["counted"]);
            Assert.Equal("1", r["ok again"]);
            Assert.Equal("0", r["reset by ok"]);
            Assert.Equal("5", r["five wrong"]);
            Assert.Equal("-4", r["locked"]);
            Assert.Equal("-4", r["locked token"]);
            Assert.Equal("1", r["token"]);
            Assert.Equal("-1", r["old password"]);
            Assert.Equal("1", r["new password"]);
            Assert.Equal("-3", r["expired"]);
            Assert.Equal("-2", r["deleted person"]);
        }

        [PostgresFact]
        public void DailyBalanceCountsPairsHolidaysAndFlagsMissingTime()
        {
            // 2024-04-29 is a Monday; 2024-05-01 (Wednesday) a holiday; 2024-05-04 a Saturday.
            var rows = pg.Query("timecard", Person + @"
INSERT INTO tblEMPLOYEE (refPerson, RecordingBegin, DateOfEntry, UseEmployeeLicense, UseEAULicense, UseWageLicence, UseESCalendarLicense, UseESARLicense)
VALUES (:person, '2024-04-29', '2024-04-01', false, false, false, false, false);
INSERT INTO tblWORKING_PROFILE (Token, Name, eTargetType, ExcludeMin, FirstDayOfWeek, BeginAddHours, CrossOver, Active, Deleted, AllowedCorrApp, DisableStopTime)
VALUES ('T', 'Test', 1, '00:00', 2, 0, false, true, false, false, false) RETURNING Id AS wp \gset
INSERT INTO tblWORKING_DAY (refWorkingProfile, TargetTime, Sequently, WeekDayMask, IsDayOff) VALUES (:wp, '08:00', false, 62, false), (:wp, '00:00', false, 65, true);
INSERT INTO tblGROUP (Name, Department, Level, Deleted, Generated, Active) VALUES ('Test', true, 0, false, false, true) RETURNING Id AS grp \gset
INSERT INTO ltblPERSON_GROUPS (refPerson, refGroup, Leader, IsDefault, ValidFrom) VALUES (:person, :grp, false, true, '2024-01-01');
INSERT INTO tblTREC_PROFILE (refGroup, ValidFrom) VALUES (:grp, '2024-01-01') RETURNING Id AS trec \gset
INSERT INTO tblSCHEDULE (refTRecProfile, Created, ValidFrom, eScheduleTask) VALUES (:trec, now(), '2024-01-01', 1) RETURNING Id AS sched \gset
INSERT INTO lltblSCHEDULE_WORKING_PROFILE (refSCHEDULE, refWORKING_PROFILE) VALUES (:sched, :wp);
INSERT INTO tblHOLIDAY_PROFILE (Name, Deleted) VALUES ('Test', false) RETURNING Id AS hp \gset
INSERT INTO tblHOLIDAY (refHolidayProfile, CalendarDate, Name, Fix, Percent, Confirmed, eType, eDenominationType) VALUES (:hp, '2024-05-01', 'Maifeiertag', true, 100, true, 1, 0);
INSERT INTO tblSCHEDULE (refTRecProfile, Created, ValidFrom, eScheduleTask) VALUES (:trec, now(), '2024-01-01', 9) RETURNING Id AS hsched \gset
INSERT INTO lltblHOLIDAY_PROFILE_SCHEDULE (refHOLIDAY_PROFILE, refSCHEDULE) VALUES (:hp, :hsched);
INSERT INTO tblBOOKING (eSubSystem, refPerson, BookingTime, eType) VALUES
  (7, :person, '2024-04-29 08:00', 1), (7, :person, '2024-04-29 12:00', 2), (7, :person, '2024-04-29 12:30', 1), (7, :person, '2024-04-29 17:00', 2),
  (7, :person, '2024-04-30 08:00', 1),
  (7, :person, '2024-05-03 16:00', 2),
  (7, :person, '2024-05-04 10:00', 1), (7, :person, '2024-05-04 11:00', 2);
SELECT 'x' FROM (SELECT uspCalculateDailyBalance(personid => :person, ""from"" => '2024-04-20', ""to"" => '2024-05-04 23:00', changedonly => false)) s;
SELECT 'x' FROM (SELECT uspCalculateDailyBalance(personid => :person, ""from"" => '2024-04-29', ""to"" => '2024-05-04', changedonly => false)) s;
SELECT to_char(BalanceDate, 'MM-DD'), TargetTimeInSec, WorkingTimeInSec, PresentTimeInSec, PhTimeInSec, Inconsistent, CoreTimeViolation
  FROM viewDAILY_BALANCE WHERE refPerson = :person ORDER BY BalanceDate;
");
            rows = rows.Where(r => r.Length > 1).ToArray();
            string Day(string d) => string.Join("|", rows.Single(r => r[0] == d).Skip(1));
            // From the recording begin on (not 04-20), once per day however often it is calculated.
            Assert.Equal(new[] { "04-29", "04-30", "05-01", "05-02", "05-03", "05-04" }, rows.Select(r => r[0]));
            // target | working | present | holiday credit | inconsistent | core time missing
            Assert.Equal("28800|30600|30600|0|0|0", Day("04-29"));   // two pairs, 8.5 hours
            Assert.Equal("28800|0|0|0|1|0", Day("04-30"));           // come without going
            Assert.Equal("28800|28800|0|28800|0|0", Day("05-01"));   // holiday credits the target time
            Assert.Equal("28800|0|0|0|0|1", Day("05-02"));           // working day without any time
            Assert.Equal("28800|0|0|0|1|0", Day("05-03"));           // going without come
            Assert.Equal("0|3600|3600|0|0|0", Day("05-04"));         // Saturday: no target, time counts
        }

        [PostgresFact]
        public void AccessForCardNumberNeedsValidKeyPersonAndPermission()
        {
            // 2024-04-29 is a Monday, 2024-04-28 a Sunday.
            var r = Labelled("timecard", Person + @"
INSERT INTO tblDEVICE (eType, eInterface, Name, MaxInterruptionTimeInSec, PoolingTimeInSec, Active, Deleted) VALUES (2, 1, 'Test', 0, 0, true, false) RETURNING Id AS dev \gset
INSERT INTO tblAC_ACCESS (refDevice, Name, OpenSignalInSec, OfficeMode) VALUES (:dev, 'Eingang', 5, false) RETURNING Id AS acc \gset
INSERT INTO tblAC_ACCESSGROUP (Name, Level, FreeForVisitors, Generated) VALUES ('Türen', 0, false, false) RETURNING Id AS ag \gset
INSERT INTO lltblAC_ACCESS_AC_ACCESSGROUP (refAC_ACCESS, refAC_ACCESSGROUP) VALUES (:acc, :ag);
INSERT INTO tblAC_PERMISSIONGROUP (Name, FreeForVisitors, Generated) VALUES ('Bürozeit', false, false) RETURNING Id AS pg \gset
INSERT INTO tblAC_PERMISSION (Name, ""from"", ""to"", Allowed, Begin, Iteration, WeekDayMask, eTimeIntervalType)
VALUES ('Mo-Fr 7-19', '07:00', '19:00', true, '2024-01-01', 0, 62, 1), ('Mittag gesperrt', '12:00', '13:00', false, '2024-01-01', 0, 62, 1);
INSERT INTO lltblAC_PERMISSION_AC_PERMISSIONGROUP (refAC_PERMISSION, refAC_PERMISSIONGROUP) SELECT Id, :pg FROM tblAC_PERMISSION WHERE Name IN ('Mo-Fr 7-19', 'Mittag gesperrt');
INSERT INTO tblGROUP (Name, Department, Level, Deleted, Generated, Active) VALUES ('Test', true, 0, false, false, true) RETURNING Id AS grp \gset
INSERT INTO ltblPERSON_GROUPS (refPerson, refGroup, Leader, IsDefault, ValidFrom) VALUES (:person, :grp, false, true, '2024-01-01');
INSERT INTO tblAC_PROFILENAME (Name) VALUES ('Test') RETURNING Id AS pn \gset
INSERT INTO ltblAC_PROFILE (refGroup, refAcAccessGroup, refAcPermissionGroup, refACProfileName) VALUES (:grp, :ag, :pg, :pn);
INSERT INTO tblAC_PERSON (refPerson, Level, ValidFrom, ValidTo, UseACLicense) VALUES (:person, 0, '2024-01-01', '2024-06-30', true);
INSERT INTO tblACCESS_KEY (refPerson, eType, AccessKey, State, ValidFrom, Deleted) VALUES (:person, 1, 'T4711', 0, '2024-01-01', false), (:person, 1, 'T4712', 1, '2024-01-01', false);
SELECT 'monday 8', * FROM uspHasAccessForCardNo(refaccess => :acc, cardno => 'T4711', datetime => '2024-04-29 08:00', withbooking => true);
SELECT 'monday 12:30', * FROM uspHasAccessForCardNo(refaccess => :acc, cardno => 'T4711', datetime => '2024-04-29 12:30', withbooking => true);
SELECT 'monday 20', * FROM uspHasAccessForCardNo(refaccess => :acc, cardno => 'T4711', datetime => '2024-04-29 20:00', withbooking => true);
SELECT 'sunday 8', * FROM uspHasAccessForCardNo(refaccess => :acc, cardno => 'T4711', datetime => '2024-04-28 08:00', withbooking => true);
SELECT 'locked key', * FROM uspHasAccessForCardNo(refaccess => :acc, cardno => 'T4712', datetime => '2024-04-29 08:00', withbooking => true);
SELECT 'unknown key', * FROM uspHasAccessForCardNo(refaccess => :acc, cardno => 'T9999', datetime => '2024-04-29 08:00', withbooking => true);
SELECT 'person expired', * FROM uspHasAccessForCardNo(refaccess => :acc, cardno => 'T4711', datetime => '2024-07-01 08:00', withbooking => true);
INSERT INTO tblAC_PERMISSION (Name, ""from"", ""to"", Allowed, Begin, Iteration, WeekDayMask, eTimeIntervalType)
VALUES ('Betriebsruhe', '00:00', '23:59', false, '2024-04-29', 0, 127, 2) RETURNING Id AS lock \gset
INSERT INTO lltblAC_ACCESS_AC_PERMISSION (refAC_ACCESS, refAC_PERMISSION) VALUES (:acc, :lock);
SELECT 'access closed', * FROM uspHasAccessForCardNo(refaccess => :acc, cardno => 'T4711', datetime => '2024-04-29 08:00', withbooking => false);
SELECT 'reasons', string_agg(eReason::text, ',' ORDER BY Id), string_agg(coalesce(refPerson, 0)::text, ',' ORDER BY Id) FROM tblAC_BOOKING WHERE refAcAccess = :acc;
SELECT 'terminal data', count(*), min(accesskey) FROM fctGetAccessDataForTerminals(:acc, '2024-04-01', '2024-04-30');
");
            Assert.Equal("1", r["monday 8"]);
            Assert.Equal("0", r["monday 12:30"]);   // a forbidding permission of the same group wins
            Assert.Equal("0", r["monday 20"]);
            Assert.Equal("0", r["sunday 8"]);
            Assert.Equal("0", r["locked key"]);
            Assert.Equal("0", r["unknown key"]);
            Assert.Equal("0", r["person expired"]);
            Assert.Equal("0", r["access closed"]);
            // withBooking stores each attempt with its reason: 0 ok, 1 time, 2 key, 3 unknown; the last call did not book.
            Assert.Equal("0,1,1,1,2,3,2|" + "P,P,P,P,P,-1,P", PersonAsP(r["reasons"]));
            Assert.Equal("4|T4711", r["terminal data"]);   // both windows for both keys: the terminal gets each key's state
        }

        /// <summary>The persons of the reasons row with the first one's id as P (the id differs from run to run).</summary>
        static string PersonAsP(string reasons)
        {
            string[] parts = reasons.Split('|');
            string[] persons = parts[1].Split(',');
            return parts[0] + "|" + string.Join(",", persons.Select(p => p == persons[0] ? "P" : p));
        }

        [PostgresFact]
        public void LicencesGrantOnlyWhileSignedValidAndTokened()
        {
            var r = Labelled("timecard", Person + @"
DELETE FROM tblLICENSETOKEN; DELETE FROM tblLICENSE;
UPDATE tblEMPLOYEE SET UseEmployeeLicense = false;
INSERT INTO tblEMPLOYEE (refPerson, RecordingBegin, DateOfEntry, UseEmployeeLicense, UseEAULicense, UseWageLicence, UseESCalendarLicense, UseESARLicense)
VALUES (:person, now(), now(), true, false, false, false, false), (:person, now(), now(), true, false, false, false, false);
SELECT 'none', * FROM uspGetFreeLics(lictype => 'Timerecording');
INSERT INTO tblLICENSE (Key, NameType, Count, ActivationDate, LicenseExpirationDate, LicenceSignature) VALUES
  ('UNSIGNED', 'Timerecording', 50, now() - interval '1 day', now() + interval '1 year', NULL),
  ('EXPIRED', 'Timerecording', 50, now() - interval '2 years', now() - interval '1 day', '\x01'),
  ('VALID', 'Timerecording', 5, now() - interval '1 day', now() + interval '1 year', '\x01'),
  ('OTHER', 'Accesscontrol', 50, now() - interval '1 day', now() + interval '1 year', '\x01');
SELECT 'no token', * FROM uspGetFreeLics(lictype => 'Timerecording');
INSERT INTO tblLICENSETOKEN (refLicense, Token, TokenExpiration, TokenSignature) SELECT Id, gen_random_uuid(), now() + interval '7 days', '\x01' FROM tblLICENSE;
SELECT 'tokened', * FROM uspGetFreeLics(lictype => 'Timerecording');
SELECT 'valid licences', string_agg(Key, ',' ORDER BY Key) FROM viewValidLicenses;
SELECT 'x' FROM (SELECT uspCheckLics()) s;
SELECT 'kept', count(*) FROM tblEMPLOYEE WHERE refPerson = :person AND UseEmployeeLicense;
UPDATE tblLICENSE SET Count = 1 WHERE Key = 'VALID';
SELECT 'over', * FROM uspGetFreeLics(lictype => 'Timerecording');
SELECT 'x' FROM (SELECT uspCheckLics()) s;
SELECT 'taken back', count(*) FROM tblEMPLOYEE WHERE refPerson = :person AND UseEmployeeLicense;
UPDATE tblLICENSETOKEN SET TokenExpiration = now() - interval '1 minute';
SELECT 'token run out', * FROM uspGetFreeLics(lictype => 'Timerecording');
SELECT 'x' FROM (SELECT uspCheckLics()) s;
SELECT 'none left', count(*) FROM tblEMPLOYEE WHERE refPerson = :person AND UseEmployeeLicense;
SELECT 'messages', count(*) FROM tblAPPLICATIONMESSAGE WHERE Subject = 'Lizenzen' AND Date > now() - interval '1 minute';
");
            Assert.Equal("0", r["none"]);
            Assert.Equal("0", r["no token"]);        // licences without the licence server's token grant nothing
            Assert.Equal("3", r["tokened"]);         // 5 granted by the valid licence, 2 used
            Assert.Equal("OTHER,VALID", r["valid licences"]);
            Assert.Equal("2", r["kept"]);
            Assert.Equal("0", r["over"]);
            Assert.Equal("1", r["taken back"]);
            Assert.Equal("0", r["token run out"]);
            Assert.Equal("0", r["none left"]);
            Assert.Equal("2", r["messages"]);
        }

        [PostgresFact]
        public void DatabasesHoldWhatTheModelsMap()
        {
            // Each store function of the model is a function of the same name with its parameters, and each
            // table or view of the model that the database has carries the mapped columns.
            Check("timecard", new TIMECARDEntities(ConnectionStringFactory.CreateConnection("sa", "unused", "127.0.0.1", null, "TIMECARD")));
            Check("eau_timecard", new eAU_TIMECARDEntities(ConnectionStringFactory.CreateEAUConnection("127.0.0.1", "unused", true, null, "sa", "eAU_TIMECARD")));
        }

        void Check(string db, System.Data.Entity.DbContext ctx)
        {
            using (ctx)
            {
                var ws = ((IObjectContextAdapter)ctx).ObjectContext.MetadataWorkspace;
                var functions = pg.Query(db, "SELECT p.proname, coalesce((SELECT string_agg(a.n, ',' ORDER BY a.o) FROM unnest(p.proargnames, p.proargmodes) WITH ORDINALITY a(n, m, o) WHERE coalesce(a.m, 'i') IN ('i', 'b', 'o')), '') FROM pg_proc p JOIN pg_namespace s ON s.oid = p.pronamespace WHERE s.nspname = 'dbo';")
                                     .ToDictionary(r => r[0], r => r[1]);
                foreach (EdmFunction f in ws.GetItems<EdmFunction>(DataSpace.SSpace).Where(f => f.Schema == "dbo"))
                {
                    Assert.True(functions.ContainsKey(f.Name.ToLowerInvariant()), "no function dbo." + f.Name + " in " + db);
                    if (f.IsComposableAttribute && f.Parameters.Count > 0 && functions[f.Name.ToLowerInvariant()] == "") continue;
                    Assert.Equal(string.Join(",", f.Parameters.Select(p => p.Name.ToLowerInvariant())), functions[f.Name.ToLowerInvariant()]);
                }
                var columns = pg.Query(db, "SELECT table_name, string_agg(column_name, ',') FROM information_schema.columns WHERE table_schema = 'dbo' GROUP BY table_name;")
                                   .ToDictionary(r => r[0], r => new HashSet<string>(r[1].Split(',')));
                int relations = 0;
                foreach (EntitySet set in ws.GetEntityContainer(ws.GetItems<EntityContainer>(DataSpace.SSpace).Single().Name, DataSpace.SSpace).BaseEntitySets.OfType<EntitySet>())
                {
                    string table = (string)set.MetadataProperties["Table"].Value ?? set.Name;
                    if (!columns.TryGetValue(table.ToLowerInvariant(), out var have)) continue;
                    relations++;
                    foreach (EdmProperty p in set.ElementType.Properties)
                        Assert.True(have.Contains(p.Name.ToLowerInvariant()), db + ": " + table + "." + p.Name + " is missing");
                }
                Assert.True(relations > 15, db + " has only " + relations + " of the model's tables and views");
            }
        }
    }
}
