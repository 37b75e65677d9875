namespace TerminalServer.Tests.Harness
{
    /// <summary>
    /// What the administrator has entered before a terminal calls (after the default records and the demo seed:
    /// region 1, the group "Firma" 1, the absences Urlaub 1, Krank 2 ... Arzt 5, the person TcAdmin 1): the paired Terminal 3 "Empfang"
    /// (device 1, serial T3-0001, PIN 4711) and the employee Erika Muster (person 2, personnel number
    /// 1001, in "Firma") with her card 4711, a locked card 4712 and the user emuster. No licence is free,
    /// so she uses none (tblEMPLOYEE.UseEmployeeLicense false), as the licence rules leave it.
    /// </summary>
    public static class TestData
    {
        public const string Serial = "T3-0001";
        public const string Pin = "4711";
        public const int Device = 1;
        public const int Person = 2;

        public const string Terminal = @"
INSERT INTO tblDEVICE (eType, eInterface, Name, Version, Language, MaxInterruptionTimeInSec, PoolingTimeInSec, Active, Deleted)
VALUES (1, 4, 'Empfang', '1.2.3.4', 'de-DE', 10, 5, true, false);
INSERT INTO tblDEVICE_TSERVER (refDevice, Initialized, Restart, SerialNumber, PIN, Password, Bondingmaterial)
VALUES (1, true, '03:30', 'T3-0001', '4711', 'ABCDEFGHIJKLMNOP', 'AAAAAAAAAAAAAAAAAAAAAA==');
INSERT INTO tblPERSON (Firstname, Surname, PersonalNo, Deleted, refRegion, Hidden) VALUES ('Erika', 'Muster', 1001, false, 1, false);
INSERT INTO tblEMPLOYEE (refPerson, RecordingBegin, DateOfEntry, UseEmployeeLicense)
VALUES (2, date_trunc('month', now()) - interval '1 month', date_trunc('month', now()) - interval '1 month',
        (SELECT count > 0 FROM uspGetFreeLics(lictype => 'Timerecording')));
INSERT INTO ltblPERSON_GROUPS (refPerson, refGroup, Leader, IsDefault, ValidFrom) VALUES (2, 1, false, true, '2024-01-01');
INSERT INTO tblACCESS_KEY (refPerson, eType, AccessKey, State, ValidFrom, Deleted) VALUES (2, 1, '4711', 0, '2024-01-01', false), (2, 1, '4712', 1, '2024-01-01', false);
INSERT INTO tblUSER (refPerson, refUserProfile, UserName, ValidFrom, FailedLogins, PasswordReseted) VALUES (2, 1, 'emuster', '2024-01-01', 0, false);
";

        /// <summary>
        /// The access point "Eingang" of the terminal: the access group "Türen" is open at all times to the
        /// group "Firma" (profile "Standard"); Erika Muster is an access-control person.
        /// </summary>
        public const string AccessPoint = @"
INSERT INTO tblAC_ACCESS (refDevice, Name, OpenSignalInSec, OfficeMode) VALUES (1, 'Eingang', 5, false);
INSERT INTO tblAC_ACCESSGROUP (Name, Level, FreeForVisitors, Generated) VALUES ('Türen', 0, false, false);
INSERT INTO lltblAC_ACCESS_AC_ACCESSGROUP (refAC_ACCESS, refAC_ACCESSGROUP) VALUES (1, 1);
INSERT INTO tblAC_PERMISSIONGROUP (Name, FreeForVisitors, Generated) VALUES ('Immer', false, false);
INSERT INTO tblAC_PERMISSION (Name, ""from"", ""to"", Allowed, Begin, Iteration, WeekDayMask, eTimeIntervalType) VALUES ('Immer', '00:00', '00:00', true, '2024-01-01', 0, 127, 1);
INSERT INTO lltblAC_PERMISSION_AC_PERMISSIONGROUP (refAC_PERMISSION, refAC_PERMISSIONGROUP) VALUES (1, 1);
INSERT INTO tblAC_PROFILENAME (Name) VALUES ('Standard');
INSERT INTO ltblAC_PROFILE (refGroup, refAcAccessGroup, refAcPermissionGroup, refACProfileName) VALUES (1, 1, 1, 1);
INSERT INTO tblAC_PERSON (refPerson, Level, ValidFrom, UseACLicense) VALUES (2, 0, '2024-01-01', (SELECT count > 0 FROM uspGetFreeLics(lictype => 'Accesscontrol')));
";
    }
}
