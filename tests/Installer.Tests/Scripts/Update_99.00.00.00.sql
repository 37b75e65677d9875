-- An update script that fails: its table is not there.
UPDATE dbo.tblupdate_not_there SET value = 1;
