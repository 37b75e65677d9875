-- Stand-in for the TIMECARD create script of the setup folder's Database folder, which this repository
-- lacks. The installer (015 SQLServerInstaller.DeployTcDatabase) and the Agent's SystemMgr.InstallDB (as
-- <WorkingPath>\sql\TIMECARD_Create.sql) run it through SMO on master after their own CREATE DATABASE
-- TIMECARD (018 DatabaseUtils.DeployTcDatabase). Behind the SQL Server stand-in (stubs/SqlServer) that
-- CREATE DATABASE already lays out the tables, views, procedures and functions (the stand-in keeps T-SQL
-- modules as PostgreSQL functions, made from stubs/SqlServer/databases). What is left here is what the
-- product's code expects the script to have made: the logins BrabeniaAgent and BrabeniaApp and the
-- application role app_role_brabenia, with the password that TcDbRequestManager.ChangeAllPasswords names
-- as their old one (it gives them a new one at once), their users and rights on the schema dbo, and the
-- database version that this schema is (LoadDatabaseVersion reads it; the installer's updates start there).
USE [master]
GO
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'BrabeniaAgent')
    CREATE LOGIN [BrabeniaAgent] WITH PASSWORD = N'<DEFAULT_PASSWORD>'
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'BrabeniaApp')
    CREATE LOGIN [BrabeniaApp] WITH PASSWORD = N'<DEFAULT_PASSWORD>'
GO
USE [TIMECARD]
GO
CREATE USER [BrabeniaAgent] FOR LOGIN [BrabeniaAgent]
CREATE USER [BrabeniaApp] FOR LOGIN [BrabeniaApp]
CREATE APPLICATION ROLE [app_role_brabenia] WITH PASSWORD = N'<DEFAULT_PASSWORD>', DEFAULT_SCHEMA = [dbo]
GRANT SELECT, INSERT, UPDATE, DELETE, EXECUTE ON SCHEMA::[dbo] TO [BrabeniaAgent], [BrabeniaApp], [app_role_brabenia]
INSERT INTO [dbo].[tblSETTINGS] ([Key], [StringValue]) VALUES (N'timecard.database.version', N'26.02.08.00')
GO
