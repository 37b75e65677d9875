-- Stand-in for SQL Server (stubs/SqlServer): a small demo seed of the TIMECARD database for a try (run by
-- create.sh with TIMECARD_DEMO=1, once), on the default records of timecard.defaults.sql: a holiday profile,
-- one department "Firma" with its time-recording profile (the default working profile), and the person
-- TcAdmin as an employee and leader of it. No licence: licences come only from the licence server.
SET search_path = dbo, public;
SELECT NOT EXISTS (SELECT 1 FROM dbo.tblGROUP WHERE Name = 'Firma') AS seed \gset
\if :seed
BEGIN;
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

INSERT INTO dbo.tblEMPLOYEE (refPerson, RecordingBegin, DateOfEntry, UseEmployeeLicense, UseEAULicense, UseWageLicence, UseESCalendarLicense, UseESARLicense)
SELECT refPerson, date_trunc('month', now()) - interval '2 months', date_trunc('month', now()) - interval '2 months', false, false, false, false, false
  FROM dbo.tblUSER WHERE UserName = 'TcAdmin';
INSERT INTO dbo.ltblPERSON_GROUPS (refPerson, refGroup, Leader, IsDefault, ValidFrom)
SELECT u.refPerson, g.Id, true, true, timestamp '2000-01-01' FROM dbo.tblUSER u, dbo.tblGROUP g WHERE u.UserName = 'TcAdmin' AND g.Name = 'Firma';
COMMIT;
\endif
