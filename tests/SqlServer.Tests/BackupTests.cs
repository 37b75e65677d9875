using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Npgsql;
using Xunit;

namespace SqlServerStandIn.Tests
{
    /// <summary>BACKUP DATABASE and RESTORE as the product's backup (Core DatabaseBackup) and restore (018 TcDbRequestManager.LoadBak) send them.</summary>
    [Collection("stand-in")]
    public class BackupTests
    {
        const string Db = "standin_backup";
        readonly StandIn _s;

        public BackupTests(StandIn s)
        {
            _s = s;
        }

        static void PgIn(string database, string sql)
        {
            using (var c = new NpgsqlConnection(StandIn.PgConnectionString(database)))
            {
                c.Open();
                new NpgsqlCommand(sql, c).ExecuteNonQuery();
            }
        }

        static object Scalar(SqlConnection c, string sql) => new SqlCommand(sql, c) { CommandTimeout = 60 }.ExecuteScalar();

        static void Execute(SqlConnection c, string sql) => new SqlCommand(sql, c) { CommandTimeout = 60 }.ExecuteNonQuery();

        void CreateDatabase()
        {
            PgIn(StandIn.Catalog, $"DROP DATABASE IF EXISTS {Db} WITH (FORCE)");
            PgIn(StandIn.Catalog, $"CREATE DATABASE {Db}");
            PgIn(Db, "CREATE SCHEMA dbo; CREATE TABLE dbo.note (id integer PRIMARY KEY, text varchar(20) NOT NULL); INSERT INTO dbo.note VALUES (1, 'before');");
        }

        [PgFact]
        public void A_backup_restores_the_database_as_it_was()
        {
            CreateDatabase();
            string file = @"C:\Backup\TIMECARD_20240102_030405.bak";
            Directory.CreateDirectory(Path.Combine(_s.DriveRoot, "Backup"));
            using (var c = new SqlConnection(_s.ConnectionString(catalog: Db)))
            {
                // Core DatabaseBackup.BackupDatabase
                var backup = new SqlCommand("BACKUP DATABASE @database TO DISK = @file WITH FORMAT", c);
                backup.Parameters.AddWithValue("@database", Db);
                backup.Parameters.AddWithValue("@file", file);
                c.Open();
                backup.ExecuteNonQuery();
                Execute(c, "UPDATE dbo.note SET text = N'after'");
            }
            Assert.True(File.Exists(Path.Combine(_s.DriveRoot, "Backup", "TIMECARD_20240102_030405.bak")));

            using (var other = new SqlConnection(_s.ConnectionString(catalog: Db)))
            using (var c = new SqlConnection(_s.ConnectionString(catalog: Db)))
            {
                other.Open();
                c.Open();
                // 018 TcDbRequestManager.LoadBak
                string dataPath = Convert.ToString(Scalar(c, "Select CONVERT(sysname, serverproperty('InstanceDefaultDataPath')) as 'DefaultPath'")) + Db;
                Execute(c, "use master");
                Execute(c, string.Format("IF EXISTS (SELECT name FROM master.dbo.sysdatabases WHERE name = N'{0}') alter database [{1}] set offline with rollback immediate", Db.ToUpperInvariant(), Db));
                Assert.Equal("OFFLINE", Scalar(c, $"SELECT state_desc FROM sys.databases WHERE name = N'{Db}'"));
                var files = new List<string>();
                using (var r = new SqlCommand(string.Format("RESTORE FILELISTONLY FROM DISK='{0}'", file), c).ExecuteReader())
                    while (r.Read()) files.Add(r["LogicalName"] + ":" + r["Type"]);
                Assert.Equal(new[] { Db + ":D", Db + "_log:L" }, files);
                Execute(c, string.Format("RESTORE DATABASE [{3}] FROM DISK='{0}' WITH REPLACE, MOVE '{2}' TO '{1}.mdf', MOVE '{2}_Log' TO '{1}_log.ldf';", file, dataPath, Db.ToUpperInvariant(), Db));
                Execute(c, string.Format("ALTER DATABASE [{0}] SET ONLINE", Db));
                Execute(c, "use [" + Db + "]");
                Assert.Equal("before", Scalar(c, "SELECT text FROM dbo.note WHERE id = 1"));

                // the other connection was ended with ROLLBACK IMMEDIATE
                Assert.ThrowsAny<Exception>(() => Scalar(other, "SELECT 1"));
            }
        }

        [PgFact]
        public void Backup_and_restore_errors_are_SQL_Servers()
        {
            CreateDatabase();
            Directory.CreateDirectory(Path.Combine(_s.DriveRoot, "Errors"));
            using (var c = new SqlConnection(_s.ConnectionString()))
            {
                c.Open();
                SqlException Fails(string sql) => Assert.Throws<SqlException>(() => Execute(c, sql));
                var e = Fails(@"BACKUP DATABASE [standin_backup] TO DISK='C:\NoSuchFolder\x.bak' with format");
                Assert.Equal(new[] { 3201, 3013 }, new[] { e.Errors[0].Number, e.Errors[1].Number });
                Assert.Equal(911, Fails(@"BACKUP DATABASE [NoSuchDb] TO DISK='C:\Errors\x.bak' with format").Number);
                Assert.Equal(3201, Fails(@"RESTORE FILELISTONLY FROM DISK='C:\Errors\missing.bak'").Number);
                File.WriteAllText(Path.Combine(_s.DriveRoot, "Errors", "foreign.bak"), "not a backup");
                Assert.Equal(3241, Fails(@"RESTORE DATABASE [standin_backup] FROM DISK='C:\Errors\foreign.bak' WITH REPLACE").Number);

                Execute(c, @"BACKUP DATABASE [standin_backup] TO DISK='C:\Errors\ok.bak' with format");
                Assert.Equal(40517, Fails(@"BACKUP DATABASE [standin_backup] TO DISK='C:\Errors\ok.bak'").Number);   // no appending to a backup file
                // the logical names are the backed-up database's; the session may not restore its own database
                Assert.Equal(3234, Fails(@"RESTORE DATABASE [standin_backup] FROM DISK='C:\Errors\ok.bak' WITH REPLACE, MOVE 'TIMECARD' TO 'x.mdf'").Number);
                Execute(c, "use standin_backup");
                Assert.Equal(3102, Fails(@"RESTORE DATABASE [standin_backup] FROM DISK='C:\Errors\ok.bak' WITH REPLACE").Number);
            }
        }
    }
}
