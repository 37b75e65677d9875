/*
 * Manages SQL Server logins, database users and the timecard role memberships for third-party
 * login records. The SQL is built by formatting the login name into bracketed identifiers. Each
 * name passes through QuoteIdentifier first, and the password through QuoteLiteral. Existence
 * checks use the @loginname parameter.
 */
using Brabenia.TimeCard.EntityFramework;
using System;

namespace Brabenia.TimeCard.DbMgr
{
    public class CtxTcLogin : ContextTIMECARD
    {
        public CtxTcLogin(string connection) : base(connection, true)
        {
        }

        /// <summary>
        /// Only flags that are still null are filled from IsDbRoleByLogin. Values already set on
        /// the object are kept.
        /// </summary>
        public void LoadUserRights(tblDBLOGIN_3RD obj)
        {
            if (obj.IsDbTcDA == null)
                obj.IsDbTcDA = IsDbRoleByLogin("db_tc_da", obj.Login);
            if (obj.IsDbTcEmployee == null)
                obj.IsDbTcEmployee = IsDbRoleByLogin("db_tc_employee", obj.Login);
            if (obj.IsDbTcAdmin == null)
                obj.IsDbTcAdmin = IsDbRoleByLogin("db_tc_admin", obj.Login);
        }

        public void DropLoginUserTo(tblDBLOGIN_3RD item)
        {
            // The logins BrabeniaAgent, BrabeniaApp and TcAdmin are refused with an
            // ArgumentException before any SQL runs.
            if (item.Login.Equals("BrabeniaAgent") || item.Login.Equals("BrabeniaApp") || item.Login.Equals("TcAdmin"))
                throw new ArgumentException(String.Format("Benutzer {0} existiert bereits.", item.Login));
            string login = QuoteIdentifier(item.Login);
            string sql = String.Format(
                @"IF EXISTS (SELECT name 
                FROM sys.database_principals WHERE name = @loginname)
                BEGIN 
                    ALTER ROLE [db_tc_da] DROP MEMBER [{0}];
                    ALTER ROLE [db_tc_employee] DROP MEMBER [{0}];
                    ALTER ROLE [db_tc_admin] DROP MEMBER [{0}];
                    DROP USER [{0}] 
                END", login);
            Database.ExecuteSqlCommand(sql, new System.Data.SqlClient.SqlParameter("@loginname", item.Login));

            // This second block runs only if a database user with that name still exists. When the
            // first block has already dropped the user, its IF is false.
            sql = String.Format(
                @"IF EXISTS (SELECT name 
                FROM sys.database_principals WHERE name = @loginname)
                BEGIN 
                    REVOKE CONNECT TO [{0}];
                    DROP USER [{0}];
                    DROP LOGIN [{0}]; 
                END", login);
            Database.ExecuteSqlCommand(sql, new System.Data.SqlClient.SqlParameter("@loginname", item.Login));

            // The later check reads master.sys.server_principals, where server logins are listed,
            // as opposed to sys.database_principals.
            sql = @"use [master]";
            Database.ExecuteSqlCommand(sql);

            sql = String.Format(
                @"IF EXISTS (SELECT name  
                FROM master.sys.server_principals WHERE name = @loginname)
                BEGIN 
                    DROP LOGIN [{0}]; 
                END", login);
            Database.ExecuteSqlCommand(sql, new System.Data.SqlClient.SqlParameter("@loginname", item.Login));

        }

        public void AddLoginUserTo(tblDBLOGIN_3RD item)
        {
            // The server login is created only if it is missing. An existing login keeps its
            // current password.
            string login = QuoteIdentifier(item.Login);
            string sql = String.Format(
                @"IF NOT EXISTS (SELECT name  
                FROM master.sys.server_principals WHERE name = @loginname)
                BEGIN 
                    CREATE LOGIN [{0}] WITH PASSWORD = '{1}';
                END", login, QuoteLiteral(item.NewLoginPwd));
            Database.ExecuteSqlCommand(sql, new System.Data.SqlClient.SqlParameter("@loginname", item.Login));

            // GRANT CONNECT runs only if a database user with that name already exists. On a first
            // creation the user is made by the following CREATE USER.
            sql = String.Format(
                @"IF EXISTS (SELECT name 
                FROM sys.database_principals WHERE name = @loginname)
                BEGIN 
                    GRANT CONNECT TO [{0}];
                END", login);
            Database.ExecuteSqlCommand(sql, new System.Data.SqlClient.SqlParameter("@loginname", item.Login));

            sql = String.Format(
                @"CREATE USER [{0}] FOR LOGIN [{0}] WITH DEFAULT_SCHEMA = [dbo]", login);
            Database.ExecuteSqlCommand(sql);

            // Every added user joins db_tc_user. The three optional roles follow the item's flags,
            // and a null flag counts as false.
            sql = String.Format(
                @"ALTER ROLE [db_tc_user] ADD MEMBER [{0}]", login);
            Database.ExecuteSqlCommand(sql);

            if (item.IsDbTcDA ?? false)
            {
                sql = String.Format(
                    @"ALTER ROLE [db_tc_da] ADD MEMBER [{0}]", login);
                Database.ExecuteSqlCommand(sql);
            }

            if (item.IsDbTcEmployee ?? false)
            {
                sql = String.Format(
                    @"ALTER ROLE [db_tc_employee] ADD MEMBER [{0}]", login);
                Database.ExecuteSqlCommand(sql);
            }

            if (item.IsDbTcAdmin ?? false)
            {
                sql = String.Format(
                    @"ALTER ROLE [db_tc_admin] ADD MEMBER [{0}]", login);
                Database.ExecuteSqlCommand(sql);
            }
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays one identifier inside [ ]. For example,
        /// a]b becomes a]]b.
        /// </summary>
        private static string QuoteIdentifier(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles each single quote so the password stays one string literal inside ' '. For
        /// example, O'x becomes O''x.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
