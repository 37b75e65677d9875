-- Stand-in for the TIMECARD create script of the setup folder's Database folder, which this repository
-- lacks. The installer (015 SQLServerInstaller.DeployTcDatabase) and the Agent's SystemMgr.InstallDB (as
-- <WorkingPath>\sql\TIMECARD_Create.sql) run it through SMO on master after their own CREATE DATABASE
-- TIMECARD (018 DatabaseUtils.DeployTcDatabase). Behind the SQL Server stand-in (stubs/SqlServer) that
-- CREATE DATABASE already lays out the tables, views, procedures and functions (the stand-in keeps T-SQL
-- modules as PostgreSQL functions, made from stubs/SqlServer/databases), and the default records with the
-- database version that this schema is (stubs/SqlServer/databases/timecard.defaults.sql, which create.sh
-- runs too). What is left here is what the product's code expects the script to have made: the logins
-- BrabeniaAgent, BrabeniaApp and ReportUser (the update scripts' ChangeUsersPassword gives each a new
-- password) and the application role app_role_brabenia, with the password that
-- TcDbRequestManager.ChangeAllPasswords names as their old one, their users and rights on the schema dbo.
USE [master]
GO
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'BrabeniaAgent')
    CREATE LOGIN [BrabeniaAgent] WITH PASSWORD = N'<DEFAULT_PASSWORD>'
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'BrabeniaApp')
    CREATE LOGIN [BrabeniaApp] WITH PASSWORD = N'<DEFAULT_PASSWORD>'
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'ReportUser')
    CREATE LOGIN [ReportUser] WITH PASSWORD = N'<DEFAULT_PASSWORD>'
GO
USE [TIMECARD]
GO
CREATE USER [BrabeniaAgent] FOR LOGIN [BrabeniaAgent]
CREATE USER [BrabeniaApp] FOR LOGIN [BrabeniaApp]
CREATE USER [ReportUser] FOR LOGIN [ReportUser]
CREATE APPLICATION ROLE [app_role_brabenia] WITH PASSWORD = N'<DEFAULT_PASSWORD>', DEFAULT_SCHEMA = [dbo]
GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[dbo] TO [BrabeniaAgent], [BrabeniaApp], [app_role_brabenia]
GRANT SELECT ON SCHEMA::[dbo] TO [ReportUser]
GO
