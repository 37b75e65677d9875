-- Stand-in for SQL Server (stubs/SqlServer): the views and the procedure of the eAU_TIMECARD database
-- (eAU_TIMECARDEntities, 004), each in its plainest working form. Runs after eau_timecard.tables.sql.
SET search_path = dbo, public;

-- A sick leave with the period its ranges span.
CREATE OR REPLACE VIEW dbo.viewSICKLEAVE AS
    SELECT s.Id, s.IdOriginal, s.PersonalNoAlpha, s.AURequiredPeriod, s.Storno, s.Cancellation,
           (SELECT min(r."from") FROM dbo.ltblSICKLEAVE_RANGE r WHERE r.refSickLeave = s.Id) AS "from",
           (SELECT max(r."to") FROM dbo.ltblSICKLEAVE_RANGE r WHERE r.refSickLeave = s.Id) AS "to"
      FROM dbo.tblSICKLEAVE s;

CREATE OR REPLACE VIEW dbo.viewConfigKeyname AS
    SELECT 'eau.database.version' AS KeyDbVersion, 'eau.database.save' AS KeyDbSave;

CREATE OR REPLACE VIEW dbo.eIllnessState AS
    SELECT 1 AS eAUNotPossible, 2 AS eAURequested, 3 AS eAUNotAvailable, 4 AS eAUConfirmation, 7 AS Information,
           8 AS eAUAcknowledgement, 9 AS Krankenhaus, 10 AS Reha, 11 AS KrankenhausTeilstationaer, 12 AS InPruefung,
           13 AS AndererNachweis, 14 AS Weiterleitungsverfahren;

CREATE OR REPLACE VIEW dbo.eTimeInterval AS
    SELECT 1 AS NOW, 2 AS MINUTE, 3 AS HOUR, 4 AS SECOND, 5 AS STARTOFDAY, 6 AS DAYLY, 7 AS WEEKLY, 8 AS MONTHLY,
           9 AS ANUALY, 10 AS WEEKDAYS, 11 AS DATE;

-- The time of the last synchronisation with the timeCard database.
CREATE OR REPLACE FUNCTION dbo.uspUpdateLastSync() RETURNS void LANGUAGE plpgsql AS $$
BEGIN
    UPDATE dbo.tblCONFIGURATION SET TimestampValue = now() WHERE Key = 'LastSync';
    IF NOT FOUND THEN INSERT INTO dbo.tblCONFIGURATION (Key, TimestampValue) VALUES ('LastSync', now()); END IF;
END $$;
