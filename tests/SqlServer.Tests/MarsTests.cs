using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static SqlServerStandIn.Tests.ProductCodeTests;

namespace SqlServerStandIn.Tests
{
    /// <summary>MARS: several open readers and commands on one connection (MultipleActiveResultSets=True).</summary>
    [Collection("stand-in")]
    public class MarsTests
    {
        readonly StandIn _s;

        public MarsTests(StandIn s)
        {
            _s = s;
        }

        SqlConnection Open()
        {
            var c = new SqlConnection(_s.ConnectionString(mars: true));
            c.Open();
            return c;
        }

        [PgFact]
        public void Two_readers_stay_open_while_other_commands_run_on_the_connection()
        {
            using (var c = Open())
            using (var outer = new SqlCommand("SELECT n, pad FROM dbo.Numbers ORDER BY n", c).ExecuteReader())
            {
                int rows = 0;
                while (outer.Read())
                {
                    rows++;
                    Assert.Equal(rows, outer.GetInt32(0));
                    if (rows % 100 != 1) continue;
                    using (var inner = new SqlCommand("SELECT n FROM dbo.Numbers WHERE n > @n ORDER BY n", c) { Parameters = { new SqlParameter("@n", rows) } }.ExecuteReader())
                    {
                        Assert.True(inner.Read());
                        Assert.Equal(rows + 1, inner.GetInt32(0));
                        // read to the end, or closed with most rows unread
                        if (rows % 200 == 1) Assert.Equal(400 - rows, 1 + CountRest(inner));
                    }
                    Assert.Equal(1, new SqlCommand("UPDATE dbo.Counter SET v = v + 1 WHERE Id = 1", c).ExecuteNonQuery());
                }
                Assert.Equal(400, rows);
            }
        }

        [PgFact]
        public void EF6_loads_lazily_and_queries_while_it_enumerates_a_query()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var ctx = new BlogContext(_s.ConnectionString(mars: true)))
            {
                for (int k = 1; k <= 3; k++)
                    ctx.Blogs.Add(new Blog { Name = tag + k, Level = (byte)k, Created = DateTime.Now, Posts = Enumerable.Range(0, k).Select(i => new Post { Title = tag }).ToList() });
                ctx.SaveChanges();
            }
            using (var ctx = new BlogContext(_s.ConnectionString(mars: true)))
            {
                var seen = new List<string>();
                foreach (var blog in ctx.Blogs.Where(b => b.Name.StartsWith(tag)).OrderBy(b => b.Name))
                {
                    // lazy loading of the navigation and a query of their own, the outer reader still open
                    Assert.Equal(blog.Level, blog.Posts.Count);
                    Assert.Equal(blog.Level, ctx.Posts.Count(p => p.BlogId == blog.Id && p.Title == tag));
                    seen.Add(blog.Name);
                }
                Assert.Equal(new[] { tag + 1, tag + 2, tag + 3 }, seen);
            }
        }

        [PgFact]
        public void The_sessions_of_a_connection_share_its_transaction_and_session_context()
        {
            using (var c = Open())
            {
                new SqlCommand("EXEC sys.sp_set_session_context @key = N'tcusername', @value = N'mars'", c).ExecuteNonQuery();
                var tx = c.BeginTransaction();
                using (var r = new SqlCommand("SELECT n FROM dbo.Numbers WHERE n <= 3 ORDER BY n", c, tx).ExecuteReader())
                {
                    Assert.True(r.Read());
                    new SqlCommand("INSERT INTO dbo.Person (Name) VALUES (N'MarsTx')", c, tx).ExecuteNonQuery();
                    Assert.Equal("mars", new SqlCommand("SELECT dbo.CurrentUser()", c, tx).ExecuteScalar());
                    Assert.True(r.Read());
                }
                Assert.Equal(1, new SqlCommand("SELECT COUNT(*) FROM dbo.Person WHERE Name = N'MarsTx'", c, tx).ExecuteScalar());
                tx.Rollback();
                Assert.Equal(0, new SqlCommand("SELECT COUNT(*) FROM dbo.Person WHERE Name = N'MarsTx'", c).ExecuteScalar());
            }
        }

        [PgFact]
        public void A_command_cancelled_on_one_session_leaves_the_other_sessions_going()
        {
            using (var c = Open())
            using (var outer = new SqlCommand("SELECT n FROM dbo.Numbers ORDER BY n", c).ExecuteReader())
            {
                Assert.True(outer.Read());
                var slow = new SqlCommand("WAITFOR DELAY '00:00:02'", c);
                var cancel = Task.Run(() => { Thread.Sleep(200); slow.Cancel(); });
                var watch = System.Diagnostics.Stopwatch.StartNew();
                try { slow.ExecuteNonQuery(); }
                catch (SqlException) { }
                cancel.Wait();
                Assert.True(watch.ElapsedMilliseconds < 1500, "cancelled after " + watch.ElapsedMilliseconds + " ms");
                Assert.Equal(5, new SqlCommand("SELECT 5", c).ExecuteScalar());
                Assert.Equal(399, CountRest(outer));
            }
        }

        static int CountRest(SqlDataReader r)
        {
            int n = 0;
            while (r.Read()) n++;
            return n;
        }
    }
}
