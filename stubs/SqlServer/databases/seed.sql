-- Stand-in for SQL Server (stubs/SqlServer): a small demo seed of the TIMECARD database for a try (run by
-- create.sh with TIMECARD_DEMO=1, once): the settings the jobs read, a region, the default working profile
-- (Monday to Friday 8 hours), the default calculation accounts "Gleitzeit" and "Urlaub" that the product's
-- demo data (018 DemoDb) builds on, two absences, a holiday profile, one department with its time-recording
-- profile, and the person TcAdmin with the user TcAdmin (password: psql variable tcadmin_pw). No licence:
-- licences come only from the licence server.
SET search_path = dbo, public;
SELECT NOT EXISTS (SELECT 1 FROM dbo.tblSETTINGS WHERE Key = 'timecard.database.version') AS seed \gset
\if :seed
BEGIN;
INSERT INTO dbo.tblSETTINGS (Key, StringValue, IntValue, DateValue, TimestampValue, BooleanValue) VALUES
    ('timecard.database.version', '26.02.08.00', NULL, NULL, NULL, NULL),
    ('timecard.trec.close.date', NULL, NULL, NULL, NULL, NULL),
    ('timecard.calculation.running', '0|0', 0, NULL, NULL, false),
    ('timecard.balance.future', NULL, 30, NULL, NULL, NULL),
    ('timecard.monthend.closing.automatic', NULL, NULL, NULL, NULL, false),
    ('timecard.eau.overdue', NULL, 7, NULL, NULL, NULL),
    ('timecard.zuko.updatetime', NULL, NULL, NULL, date_trunc('day', now()) + interval '3 hours', NULL);

INSERT INTO dbo.tblREGION (Name, Description, LCID, eDateFormat, AmPm, eStartOfWeek, Active) VALUES ('Deutschland', NULL, 1031, 1, false, 2, true);
INSERT INTO dbo.tblUSERPROFILE (Name, Description) VALUES ('Administrator', 'Alle Rechte');

WITH wp AS (INSERT INTO dbo.tblWORKING_PROFILE (Token, Name, Description, eTargetType, ExcludeMin, FirstDayOfWeek, BeginAddHours, CrossOver, Active, Deleted, AllowedCorrApp, DisableStopTime)
            VALUES ('STD', 'Standard', 'Montag bis Freitag 8 Stunden', 1, time '00:00', 2, 0, false, true, false, false, false) RETURNING Id)
INSERT INTO dbo.tblWORKING_DAY (refWorkingProfile, TargetTime, Sequently, WeekDayMask, IsDayOff)
SELECT wp.Id, v.t, false, v.m, v.off FROM wp, (VALUES (time '08:00', 62, false), (time '00:00', 65, true)) v(t, m, off);

INSERT INTO dbo.tblCALCULATION (eType, eTargetType, Name, LastChange, ePeriodType, SubtractIfLess, SubtractIfMore, SystemAccount, OrderNo, Active, Deleted, UseScript, SubtractIfEqual, DynamicLimitMax, DefaultMonthOverview, Hidden)
VALUES (1, 1, 'Gleitzeit', now(), 3, false, false, true, 1, true, false, false, false, false, true, false),
       (2, 1, 'Urlaub', now(), 6, false, false, true, 2, true, false, false, false, false, true, false);

INSERT INTO dbo.tblABSENCE (OrderNo, Token, RGB, Name, IsWorkingTime, eType, AnalysisRounding, AnalysisProject, AllowedAbsApp, AllowedAbsBooking, AllowedAbsManual,
                            UsePauseRule, RoundingLastGo, OnlyCoreTime, PresenceAllowed, AlsoIllness, ReduceIllness, NotifyAbsBooking, AllowedSelf, UserRestrictions,
                            WeightingType, isInAbsOverview, isInAbsOvrCol1, isInAbsOvrCol2, isInAbsOvrCol3)
VALUES (1, 'U', 65280, 'Urlaub', true, 10, false, false, true, true, true, false, false, false, false, false, false, false, true, false, 0, true, true, false, false),
       (2, 'K', 16711680, 'Krank', true, 6, false, false, false, true, true, false, false, false, false, true, false, false, true, false, 0, true, false, true, false);
INSERT INTO dbo.lltblABSENCE_SUBSYSTEMS (refAbsence, eSubSystem) SELECT a.Id, s FROM dbo.tblABSENCE a, unnest(ARRAY[3, 4, 7]) s;

WITH hp AS (INSERT INTO dbo.tblHOLIDAY_PROFILE (Name, Description, Deleted) VALUES ('Bundesweit', 'Gesetzliche Feiertage', false) RETURNING Id)
INSERT INTO dbo.tblHOLIDAY (refHolidayProfile, CalendarDate, Name, Fix, Percent, Confirmed, eType, eDenominationType)
SELECT hp.Id, make_date(extract(year FROM now())::int, v.m, v.d), v.n, true, 100, true, 1, 0
  FROM hp, (VALUES (1, 1, 'Neujahr'), (5, 1, 'Tag der Arbeit'), (10, 3, 'Tag der Deutschen Einheit'), (12, 25, '1. Weihnachtstag'), (12, 26, '2. Weihnachtstag')) v(m, d, n);

INSERT INTO dbo.tblGROUP (Name, Description, Department, Level, Deleted, Generated, Active) VALUES ('Firma', 'Hauptabteilung', true, 0, false, false, true);
INSERT INTO dbo.tblTREC_PROFILE (refGroup, ValidFrom) SELECT Id, timestamp '2000-01-01' FROM dbo.tblGROUP WHERE Name = 'Firma';
WITH s AS (INSERT INTO dbo.tblSCHEDULE (refTRecProfile, Created, ValidFrom, eScheduleTask)
           SELECT t.Id, now(), timestamp '2000-01-01', 1 FROM dbo.tblTREC_PROFILE t RETURNING Id)
INSERT INTO dbo.lltblSCHEDULE_WORKING_PROFILE (refSCHEDULE, refWORKING_PROFILE) SELECT s.Id, w.Id FROM s, dbo.tblWORKING_PROFILE w;
WITH s AS (INSERT INTO dbo.tblSCHEDULE (refTRecProfile, Created, ValidFrom, eScheduleTask)
           SELECT t.Id, now(), timestamp '2000-01-01', 9 FROM dbo.tblTREC_PROFILE t RETURNING Id)
INSERT INTO dbo.lltblHOLIDAY_PROFILE_SCHEDULE (refHOLIDAY_PROFILE, refSCHEDULE) SELECT h.Id, s.Id FROM s, dbo.tblHOLIDAY_PROFILE h;

WITH p AS (INSERT INTO dbo.tblPERSON (Firstname, Surname, Deleted, refRegion, Hidden)
           SELECT 'timeCard', 'Administrator', false, r.Id, false FROM dbo.tblREGION r RETURNING Id)
INSERT INTO dbo.tblEMPLOYEE (refPerson, RecordingBegin, DateOfEntry, UseEmployeeLicense, UseEAULicense, UseWageLicence, UseESCalendarLicense, UseESARLicense)
SELECT p.Id, date_trunc('month', now()) - interval '2 months', date_trunc('month', now()) - interval '2 months', false, false, false, false, false FROM p;
INSERT INTO dbo.ltblPERSON_GROUPS (refPerson, refGroup, Leader, IsDefault, ValidFrom)
SELECT p.Id, g.Id, true, true, timestamp '2000-01-01' FROM dbo.tblPERSON p, dbo.tblGROUP g;
INSERT INTO dbo.tblUSER (refPerson, refUserProfile, UserName, Password, ValidFrom, FailedLogins, PasswordReseted)
SELECT p.Id, u.Id, 'TcAdmin', dbo.fctPasswordHash(nullif(:'tcadmin_pw', '')), timestamp '2000-01-01', 0, false
  FROM dbo.tblPERSON p, dbo.tblUSERPROFILE u;
COMMIT;
\endif
