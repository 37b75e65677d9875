/*
 * Runs the TIMECARD context and its retry strategy against the Pg fixture's SQL endpoint. The
 * first test checks that opening a connection puts the current user and deputy into
 * SESSION_CONTEXT. The second forces a deadlock between two transactions that lock two Counter
 * rows in opposite order. It then checks that TcExecutionRetryStrategy reruns the losing attempt
 * once.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brabenia.TimeCard.EntityFramework;
using TcCore.DbConnectionString;
using Xunit;

namespace Brabenia.TimeCard.Tests.Models
{
    /// <summary>017's TIMECARD context on its connections: the session context and the retry strategy.</summary>
    public class ContextConnectionTests : IClassFixture<Pg>
    {
        readonly Pg pg;

        public ContextConnectionTests(Pg pg)
        {
            this.pg = pg;
            // xUnit builds the class once per test, so Check runs before every test.
            pg.Sql.Check();
        }

        /// <summary>
        /// Pooling is off so each SqlConnection opens its own session, and no session is reused
        /// from a pool.
        /// </summary>
        string Sql() => $"Data Source=127.0.0.1,{pg.Sql.Port};Initial Catalog=TIMECARD;User ID=sa;Password={pg.Sql.SaPassword};Pooling=false";

        [PostgresFact]
        public void OpeningTheConnectionWritesUserAndDeputyIntoTheSessionContext()
        {
            // A null instance leaves the data source as host and port only.
            using (var ctx = new TIMECARDEntities(ConnectionStringFactory.CreateConnection("sa", pg.Sql.SaPassword, "127.0.0.1," + pg.Sql.Port, null, "TIMECARD")))
            {
                // User and deputy are set before Open; the test expects them to be written when
                // the connection opens.
                ctx.SetCurrentUser("Alice");
                ctx.deputyId = 12;
                var con = ctx.Database.Connection;
                con.Open();
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "SELECT SESSION_CONTEXT(N'tcusername'), SESSION_CONTEXT(N'tc_deputy')";
                    using (var r = cmd.ExecuteReader())
                    {
                        Assert.True(r.Read());
                        Assert.Equal("Alice", r.GetString(0));
                        // SESSION_CONTEXT returns the deputy id as the text "12".
                        Assert.Equal("12", r.GetString(1));
                    }
                }
            }
        }

        [PostgresFact]
        public void TheRetryStrategyRetriesADeadlockVictim()
        {
            // The first attempt is made the deadlock victim (it waits first, so PostgreSQL's detector
            // picks it); SQL Server's answer is 1205, which the product's strategy retries.
            pg.Sql.Psql("timecard", "CREATE TABLE IF NOT EXISTS dbo.Counter (Id int PRIMARY KEY, v int); DELETE FROM dbo.Counter; INSERT INTO dbo.Counter VALUES (1, 0), (2, 0); GRANT ALL ON dbo.Counter TO PUBLIC;");
            int attempts = 0;
            var strategy = new TcExecutionRetryStrategy(3, TimeSpan.FromSeconds(2));
            using (var holdsRow2 = new ManualResetEventSlim())
            using (var waitsForRow1 = new ManualResetEventSlim())
            {
                Task other = null;
                // Execute calls the lambda again after a failure the strategy treats as retriable;
                // attempts counts the calls.
                strategy.Execute(() =>
                {
                    attempts++;
                    using (var c = new SqlConnection(Sql()))
                    {
                        c.Open();
                        using (var tx = c.BeginTransaction())
                        {
                            new SqlCommand("UPDATE dbo.Counter SET v = v + 1 WHERE Id = 1", c, tx).ExecuteNonQuery();
                            // Only the first attempt starts the competing transaction, so the
                            // retry runs without contention.
                            if (attempts == 1)
                            {
                                other = Task.Run(() => Other(holdsRow2, waitsForRow1));
                                // Other now holds row 2, and this transaction holds row 1.
                                holdsRow2.Wait();
                                // Other is released only after 300 ms, so this attempt is already
                                // waiting on row 2 before Other asks for row 1.
                                Task.Run(() => { Thread.Sleep(300); waitsForRow1.Set(); });
                            }
                            // On the first attempt this blocks and closes the lock cycle. The
                            // victim's exception leaves the using blocks, which rolls back its row
                            // 1 update.
                            new SqlCommand("UPDATE dbo.Counter SET v = v + 1 WHERE Id = 2", c, tx).ExecuteNonQuery();
                            tx.Commit();
                        }
                    }
                });
                // other is set during the first attempt; waiting lets its commit finish before the
                // counts are read.
                other.Wait();
            }
            Assert.Equal(2, attempts);
            // Each row gets one increment from Other and one from the retry. The rolled-back first
            // attempt adds nothing, so the result is "2|2".
            Assert.Equal("2|2", string.Join("|", pg.Sql.Psql("timecard", "SELECT v FROM dbo.Counter ORDER BY Id;").Select(r => r[0])));
        }

        /// <summary>
        /// Locks row 2 first, then row 1, the opposite order to the main attempt.
        /// </summary>
        void Other(ManualResetEventSlim holdsRow2, ManualResetEventSlim waitsForRow1)
        {
            using (var c = new SqlConnection(Sql()))
            {
                c.Open();
                using (var tx = c.BeginTransaction())
                {
                    new SqlCommand("UPDATE dbo.Counter SET v = v + 1 WHERE Id = 2", c, tx).ExecuteNonQuery();
                    holdsRow2.Set();
                    waitsForRow1.Wait();
                    new SqlCommand("UPDATE dbo.Counter SET v = v + 1 WHERE Id = 1", c, tx).ExecuteNonQuery();
                    tx.Commit();
                }
            }
        }
    }
}
