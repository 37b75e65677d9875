-- Stand-in for SQL Server (stubs/SqlServer): the records that every new TIMECARD holds, which the product's
-- create script makes and its code reads without asking whether they are there: the database version of this
-- schema, the settings the jobs read (the fixed date timecard.trec.close.date, the web terminal notification's
-- marks timecard.messagenotification.*, ...), a region, the user profile Administrator, the default working
-- profile (Monday to Friday 8 hours), the calculation accounts "Gleitzeit" and "Urlaub", the absences that
-- 018 DemoDb books (Urlaub, Krank, Betriebsausflug, Zeitausgleich, Arzt), and the person and user TcAdmin
-- (no password: create.sh sets TIMECARD_TCADMIN_PASSWORD, the installer's settings page resets it).
-- Run once on a new database: by the stand-in's CREATE DATABASE TIMECARD (after timecard.tables.sql and
-- timecard.sql) and by create.sh; plain SQL, in the caller's transaction.
INSERT INTO dbo.tblSETTINGS (Key, StringValue, IntValue, DateValue, TimestampValue, BooleanValue) VALUES
    ('timecard.database.version', '26.02.08.00', NULL, NULL, NULL, NULL),
    ('timecard.trec.close.date', NULL, NULL, NULL, NULL, NULL),
    ('timecard.calculation.running', '0|0', 0, NULL, NULL, false),
    ('timecard.balance.future', NULL, 30, NULL, NULL, NULL),
    ('timecard.monthend.closing.automatic', NULL, NULL, NULL, NULL, false),
    ('timecard.eau.overdue', NULL, 7, NULL, NULL, NULL),
    ('timecard.zuko.updatetime', NULL, NULL, NULL, date_trunc('day', now()) + interval '3 hours', NULL),
    ('timecard.messagenotification.lastapplicationmessage', NULL, 0, NULL, NULL, NULL),
    ('timecard.messagenotification.lastpersonalmessage', NULL, 0, NULL, NULL, NULL),
    ('timecard.contactperson.id', NULL, NULL, NULL, NULL, NULL);

INSERT INTO dbo.tblREGION (Name, Description, LCID, eDateFormat, AmPm, eStartOfWeek, Active) VALUES ('Deutschland', NULL, 1031, 1, false, 2, true);
INSERT INTO dbo.tblUSERPROFILE (Name, Description) VALUES ('Administrator', 'Alle Rechte');

WITH wp AS (INSERT INTO dbo.tblWORKING_PROFILE (Token, Name, Description, eTargetType, ExcludeMin, FirstDayOfWeek, BeginAddHours, CrossOver, Active, Deleted, AllowedCorrApp, DisableStopTime)
            VALUES ('STD', 'Standard', 'Montag bis Freitag 8 Stunden', 1, time '00:00', 2, 0, false, true, false, false, false) RETURNING Id)
INSERT INTO dbo.tblWORKING_DAY (refWorkingProfile, TargetTime, Sequently, WeekDayMask, IsDayOff)
SELECT wp.Id, v.t, false, v.m, v.off FROM wp, (VALUES (time '08:00', 62, false), (time '00:00', 65, true)) v(t, m, off);

INSERT INTO dbo.tblCALCULATION (eType, eTargetType, Name, LastChange, ePeriodType, SubtractIfLess, SubtractIfMore, SystemAccount, OrderNo, Active, Deleted, UseScript, SubtractIfEqual, DynamicLimitMax, DefaultMonthOverview, Hidden)
VALUES (1, 1, 'Gleitzeit', now(), 3, false, false, true, 1, true, false, false, false, false, true, false),
       (2, 1, 'Urlaub', now(), 6, false, false, true, 2, true, false, false, false, false, true, false);

-- eType: AbsenceType (017): HOL 10, ILL 6, BW 3, Time 11, MED 1
INSERT INTO dbo.tblABSENCE (OrderNo, Token, RGB, Name, IsWorkingTime, eType, AnalysisRounding, AnalysisProject, AllowedAbsApp, AllowedAbsBooking, AllowedAbsManual,
                            UsePauseRule, RoundingLastGo, OnlyCoreTime, PresenceAllowed, AlsoIllness, ReduceIllness, NotifyAbsBooking, AllowedSelf, UserRestrictions,
                            WeightingType, isInAbsOverview, isInAbsOvrCol1, isInAbsOvrCol2, isInAbsOvrCol3)
VALUES (1, 'U', 65280, 'Urlaub', true, 10, false, false, true, true, true, false, false, false, false, false, false, false, true, false, 0, true, true, false, false),
       (2, 'K', 16711680, 'Krank', true, 6, false, false, false, true, true, false, false, false, false, true, false, false, true, false, 0, true, false, true, false),
       (3, 'BA', 16776960, 'Betriebsausflug', true, 3, false, false, false, true, true, false, false, false, false, false, false, false, false, false, 0, true, false, false, true),
       (4, 'ZA', 255, 'Zeitausgleich', false, 11, false, false, true, true, true, false, false, false, false, false, false, false, true, false, 0, true, false, false, true),
       (5, 'A', 16744448, 'Arzt', true, 1, false, false, false, true, true, false, false, false, false, false, false, false, true, false, 0, true, false, false, true);
INSERT INTO dbo.lltblABSENCE_SUBSYSTEMS (refAbsence, eSubSystem) SELECT a.Id, s FROM dbo.tblABSENCE a, unnest(ARRAY[3, 4, 7]) s;

WITH p AS (INSERT INTO dbo.tblPERSON (Firstname, Surname, Deleted, refRegion, Hidden)
           SELECT 'timeCard', 'Administrator', false, r.Id, false FROM dbo.tblREGION r RETURNING Id)
INSERT INTO dbo.tblUSER (refPerson, refUserProfile, UserName, Password, ValidFrom, FailedLogins, PasswordReseted)
SELECT p.Id, u.Id, 'TcAdmin', NULL, timestamp '2000-01-01', 0, false FROM p, dbo.tblUSERPROFILE u;
