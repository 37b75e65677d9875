using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brabenia.TimeCard.EntityFramework;
using Xunit;

namespace SqlServerStandIn.Tests
{
    /// <summary>The product's own data-layer code (017) running against the stand-in.</summary>
    [Collection("stand-in")]
    public class ProductCodeTests
    {
        readonly StandIn _s;

        public ProductCodeTests(StandIn s)
        {
            _s = s;
        }

        [PgFact]
        public void Opening_a_TIMECARD_context_connection_writes_user_and_deputy_into_the_session_context()
        {
            using (var ctx = new TIMECARDEntities(_s.ConnectionString(), false))
            {
                ctx.SetCurrentUser("Alice");
                ctx.deputyId = 12;
                var con = ctx.Database.Connection;
                con.Open();
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "SELECT SESSION_CONTEXT(N'tcusername'), SESSION_CONTEXT(N'tc_deputy'), dbo.CurrentUser()";
                    using (var r = cmd.ExecuteReader())
                    {
                        Assert.True(r.Read());
                        Assert.Equal("Alice", r.GetString(0));
                        Assert.Equal("12", r.GetString(1));
                        Assert.Equal("Alice", r.GetString(2));
                    }
                }
            }
        }

        [PgFact]
        public void TcExecutionRetryStrategy_retries_a_deadlock_victim()
        {
            // The first attempt is made the deadlock victim (it waits first, so PostgreSQL's detector
            // picks it); the stand-in answers 1205, which the product's strategy retries.
            StandIn.Pg("UPDATE dbo.counter SET v = 0");
            int attempts = 0;
            var strategy = new TcExecutionRetryStrategy(3, TimeSpan.FromSeconds(2));
            using (var holdsRow2 = new ManualResetEventSlim())
            using (var waitsForRow1 = new ManualResetEventSlim())
            {
                Task other = null;
                strategy.Execute(() =>
                {
                    attempts++;
                    using (var c = new SqlConnection(_s.ConnectionString()))
                    {
                        c.Open();
                        using (var tx = c.BeginTransaction())
                        {
                            new SqlCommand("UPDATE dbo.Counter SET v = v + 1 WHERE Id = 1", c, tx).ExecuteNonQuery();
                            if (attempts == 1)
                            {
                                other = Task.Run(() => Other(holdsRow2, waitsForRow1));
                                holdsRow2.Wait();
                                Task.Run(() => { Thread.Sleep(300); waitsForRow1.Set(); });
                            }
                            new SqlCommand("UPDATE dbo.Counter SET v = v + 1 WHERE Id = 2", c, tx).ExecuteNonQuery();
                            tx.Commit();
                        }
                    }
                });
                other.Wait();
            }
            Assert.Equal(2, attempts);
            using (var c = new SqlConnection(_s.ConnectionString()))
            {
                c.Open();
                Assert.Equal(2, new SqlCommand("SELECT SUM(v) FROM dbo.Counter WHERE Id = 1", c).ExecuteScalar());
                Assert.Equal(2, new SqlCommand("SELECT SUM(v) FROM dbo.Counter WHERE Id = 2", c).ExecuteScalar());
            }
        }

        void Other(ManualResetEventSlim holdsRow2, ManualResetEventSlim waitsForRow1)
        {
            using (var c = new SqlConnection(_s.ConnectionString()))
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

        [Table("efBlog", Schema = "dbo")]
        public class Blog
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public bool Active { get; set; }
            public byte Level { get; set; }
            public DateTime Created { get; set; }
            public decimal? Amount { get; set; }
            public virtual List<Post> Posts { get; set; }
        }

        [Table("efPost", Schema = "dbo")]
        public class Post
        {
            public int Id { get; set; }
            public int BlogId { get; set; }
            public string Title { get; set; }
            public virtual Blog Blog { get; set; }
        }

        /// <summary>A small code-first context under the product's EF configuration (retry strategy 017).</summary>
        [DbConfigurationType(typeof(TcEfConfiguration))]
        public class BlogContext : DbContext
        {
            static BlogContext() => Database.SetInitializer<BlogContext>(null);
            public BlogContext(string cs) : base(new SqlConnection(cs), true) { }
            public DbSet<Blog> Blogs { get; set; }
            public DbSet<Post> Posts { get; set; }
        }

        [PgFact]
        public void EF6_aggregates_over_tinyint_and_datetime_columns_read_as_byte_and_DateTime()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var ctx = new BlogContext(_s.ConnectionString()))
            {
                ctx.Blogs.Add(new Blog { Name = tag + "a", Active = true, Level = 2, Created = new DateTime(2024, 1, 2) });
                ctx.Blogs.Add(new Blog { Name = tag + "b", Active = true, Level = 9, Created = new DateTime(2024, 3, 4, 5, 6, 7) });
                ctx.SaveChanges();
            }
            using (var ctx = new BlogContext(_s.ConnectionString()))
            {
                var mine = ctx.Blogs.Where(b => b.Name.StartsWith(tag));
                Assert.Equal((byte)9, mine.Max(b => b.Level));
                Assert.Equal((byte)2, mine.Min(b => b.Level));
                var g = mine.GroupBy(b => b.Active).Select(x => new { x.Key, Top = x.Max(b => b.Level), Last = x.Max(b => (DateTime?)b.Created) }).Single();
                Assert.Equal((byte)9, g.Top);
                Assert.Equal(new DateTime(2024, 3, 4, 5, 6, 7), g.Last);
            }
        }

        [PgFact]
        public void EF6_queries_inserts_updates_and_deletes_through_the_stand_in()
        {
            int id;
            using (var ctx = new BlogContext(_s.ConnectionString()))
            {
                var blog = new Blog
                {
                    Name = "First", Active = true, Level = 3, Created = new DateTime(2024, 5, 6, 7, 8, 9), Amount = 12.5m,
                    Posts = new List<Post> { new Post { Title = "Hello" }, new Post { Title = "World" } }
                };
                ctx.Blogs.Add(blog);
                ctx.Blogs.Add(new Blog { Name = "Second", Active = false, Level = 1, Created = DateTime.Now });
                ctx.SaveChanges();
                id = blog.Id;
                Assert.True(id > 0 && blog.Posts.All(p => p.Id > 0 && p.BlogId == id));
            }
            using (var ctx = new BlogContext(_s.ConnectionString()))
            {
                var found = ctx.Blogs.Where(x => x.Active && x.Name.Contains("IR")).OrderBy(x => x.Name).ToList();
                Assert.Equal(3, Assert.Single(found).Level);

                var summary = ctx.Blogs.Where(x => x.Posts.Any(p => p.Title.StartsWith("Wor")))
                                 .Select(x => new { x.Name, Count = x.Posts.Count(), Sum = x.Posts.Sum(p => p.Id) }).Single();
                Assert.Equal(2, summary.Count);

                Assert.Equal("Second", ctx.Blogs.Where(x => x.Id >= id).OrderBy(x => x.Id).Skip(1).Take(1).Single().Name);
                Assert.Equal(1, ctx.Blogs.Count(x => x.Created.Year == 2024 && DbFunctions.TruncateTime(x.Created) == new DateTime(2024, 5, 6)));

                var first = ctx.Blogs.Include(x => x.Posts).Single(x => x.Id == id);
                first.Name = "Renamed";
                first.Amount = null;
                ctx.SaveChanges();
            }
            using (var ctx = new BlogContext(_s.ConnectionString()))
            {
                var renamed = ctx.Blogs.Single(x => x.Id == id);
                Assert.Equal("Renamed", renamed.Name);
                Assert.Null(renamed.Amount);
                ctx.Posts.RemoveRange(ctx.Posts.Where(p => p.BlogId == id));
                ctx.Blogs.Remove(renamed);
                ctx.SaveChanges();
                Assert.False(ctx.Blogs.Any(x => x.Id == id));
            }
        }
    }
}
