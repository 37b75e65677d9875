using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SqlServerStandIn.Tests
{
    /// <summary>Mono's System.Data.SqlClient against the stand-in: the TDS requests and their error paths.</summary>
    [Collection("stand-in")]
    public class ProtocolTests
    {
        readonly StandIn _s;

        public ProtocolTests(StandIn s)
        {
            _s = s;
        }

        SqlConnection Open(bool pooling = false)
        {
            var c = new SqlConnection(_s.ConnectionString(pooling: pooling));
            c.Open();
            return c;
        }

        static object Scalar(SqlConnection c, string sql, SqlTransaction tx = null) => new SqlCommand(sql, c, tx).ExecuteScalar();

        [PgFact]
        public void Parameterized_command_round_trips_the_model_types()
        {
            var token = Guid.NewGuid();
            using (var c = Open())
            {
                var insert = new SqlCommand("INSERT INTO dbo.Person (Name, Active, Level, Born, Created, Salary, Photo, Token) VALUES (@n, @a, @l, @b, @c, @s, @p, @t)", c);
                insert.Parameters.AddWithValue("@n", "Types");
                insert.Parameters.AddWithValue("@a", false);
                insert.Parameters.AddWithValue("@l", (byte)200);
                insert.Parameters.Add("@b", SqlDbType.Date).Value = new DateTime(1990, 2, 3);
                insert.Parameters.AddWithValue("@c", new DateTime(2024, 5, 6, 7, 8, 9, 120));
                insert.Parameters.AddWithValue("@s", 1234.5m);
                insert.Parameters.AddWithValue("@p", new byte[] { 1, 2, 3 });
                insert.Parameters.AddWithValue("@t", token);
                Assert.Equal(1, insert.ExecuteNonQuery());

                var select = new SqlCommand("SELECT Id, Name, Active, Level, Born, Created, Salary, Photo, Token FROM dbo.Person WHERE Token = @t", c);
                select.Parameters.AddWithValue("@t", token);
                using (var r = select.ExecuteReader())
                {
                    Assert.True(r.Read());
                    Assert.Equal("Name", r.GetName(1));
                    Assert.Equal("Types", r.GetString(1));
                    Assert.False(r.GetBoolean(2));
                    Assert.Equal((byte)200, r.GetByte(3));
                    Assert.Equal("tinyint", r.GetDataTypeName(3));
                    Assert.Equal(new DateTime(1990, 2, 3), r.GetDateTime(4));
                    Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, 120), r.GetDateTime(5));
                    Assert.Equal(1234.50m, r.GetDecimal(6));
                    Assert.Equal("decimal", r.GetDataTypeName(6));
                    Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])r[7]);
                    Assert.Equal(token, r.GetGuid(8));
                    Assert.False(r.Read());
                }
            }
        }

        [PgFact]
        public void Failed_login_answers_login_failed_18456()
        {
            var e = Assert.Throws<SqlException>(() => new SqlConnection(_s.ConnectionString(password: "wrong")).Open());
            Assert.Equal(18456, e.Number);
            Assert.Equal($"Login failed for user '{StandIn.Login}'.", e.Errors[0].Message);
        }

        [PgFact]
        public void Sql_errors_carry_SQL_Server_numbers()
        {
            using (var c = Open())
            {
                Assert.Equal(208, Assert.Throws<SqlException>(() => Scalar(c, "SELECT * FROM dbo.NoSuchTable")).Number);
                Scalar(c, "INSERT INTO dbo.Person (Name) VALUES (N'Twice')");
                Assert.Equal(2627, Assert.Throws<SqlException>(() => Scalar(c, "INSERT INTO dbo.Person (Name) VALUES (N'Twice')")).Number);
                Assert.Equal(547, Assert.Throws<SqlException>(() => Scalar(c, "INSERT INTO dbo.Booking (PersonId, Minutes) VALUES (-5, 1)")).Number);
                Assert.Equal(102, Assert.Throws<SqlException>(() => Scalar(c, "SELECT FROM WHERE (")).Number);
                Assert.Equal(1, Scalar(c, "SELECT 1"));
            }
        }

        [PgFact]
        public void Stored_procedure_returns_output_parameters_status_and_rows()
        {
            using (var c = Open())
            {
                int person = (int)Scalar(c, "INSERT INTO dbo.Person (Name, Level) VALUES (N'Proc', 7); SELECT CAST(SCOPE_IDENTITY() AS int)");
                Scalar(c, $"INSERT INTO dbo.Booking (PersonId, Minutes) VALUES ({person}, 30), ({person}, 45)");

                var cmd = new SqlCommand("dbo.uspBookingTotals", c) { CommandType = CommandType.StoredProcedure };
                cmd.Parameters.AddWithValue("@personId", person);
                var total = cmd.Parameters.Add("@total", SqlDbType.Int);
                total.Direction = ParameterDirection.Output;
                var bookings = cmd.Parameters.Add("@bookings", SqlDbType.Int);
                bookings.Direction = ParameterDirection.Output;
                var status = cmd.Parameters.Add("@RETURN_VALUE", SqlDbType.Int);
                status.Direction = ParameterDirection.ReturnValue;
                cmd.ExecuteNonQuery();
                Assert.Equal(75, total.Value);
                Assert.Equal(2, bookings.Value);
                Assert.Equal(0, status.Value);

                var rows = new SqlCommand("uspBookingsOf", c) { CommandType = CommandType.StoredProcedure };
                rows.Parameters.AddWithValue("@personId", person);
                using (var r = rows.ExecuteReader())
                {
                    Assert.True(r.Read());
                    Assert.Equal(30, r.GetInt32(1));
                    Assert.Equal((byte)7, r.GetByte(2));
                    Assert.True(r.Read());
                    Assert.False(r.Read());
                }

                var missing = new SqlCommand("dbo.uspNotThere", c) { CommandType = CommandType.StoredProcedure };
                Assert.Equal(2812, Assert.Throws<SqlException>(() => missing.ExecuteNonQuery()).Number);
            }
        }

        [PgFact]
        public void Rollback_undoes_the_transaction_and_a_failed_statement_does_not_end_it()
        {
            using (var c = Open())
            {
                var tx = c.BeginTransaction();
                Assert.Equal(1, new SqlCommand("INSERT INTO dbo.Person (Name) VALUES (N'InTx')", c, tx).ExecuteNonQuery());
                Assert.Equal(547, Assert.Throws<SqlException>(() => Scalar(c, "INSERT INTO dbo.Booking (PersonId, Minutes) VALUES (-1, 1)", tx)).Number);
                Assert.Equal(1, Scalar(c, "SELECT COUNT(*) FROM dbo.Person WHERE Name = N'InTx'", tx));
                tx.Rollback();
                Assert.Equal(0, Scalar(c, "SELECT COUNT(*) FROM dbo.Person WHERE Name = N'InTx'"));
                Assert.Equal(0, Scalar(c, "SELECT @@TRANCOUNT"));
            }
        }

        [PgFact]
        public void Session_context_is_kept_per_connection_and_reset_with_the_pooled_connection()
        {
            using (var c = Open(pooling: true))
            {
                var set = new SqlCommand("EXEC sys.sp_set_session_context @key = N'tcusername', @value = @value", c);
                set.Parameters.Add(new SqlParameter("@value", SqlDbType.VarChar) { Value = "alice" });
                set.ExecuteNonQuery();
                Assert.Equal("alice", Scalar(c, "SELECT SESSION_CONTEXT(N'tcusername')"));
                Assert.Equal("alice", Scalar(c, "SELECT dbo.CurrentUser()"));
            }
            using (var c = Open(pooling: true))
                Assert.Equal(DBNull.Value, Scalar(c, "SELECT SESSION_CONTEXT(N'tcusername')"));
        }

        [PgFact]
        public void Prepared_command_runs_again_with_new_values()
        {
            using (var c = Open())
            {
                Scalar(c, "INSERT INTO dbo.Person (Name) VALUES (N'Prepared')");
                // as 016 CheckTimeCardConnectionJob does it
                var cmd = new SqlCommand("select count(*) from dbo.Person where Name = @un", c);
                cmd.Parameters.Add(new SqlParameter("@un", SqlDbType.NVarChar, 20)).Value = "Prepared";
                cmd.Prepare();
                Assert.Equal(1, (int)cmd.ExecuteScalar());
                cmd.Parameters[0].Value = "Nobody";
                Assert.Equal(0, (int)cmd.ExecuteScalar());
            }
        }

        [PgFact]
        public void Batch_runs_variables_and_control_flow()
        {
            using (var c = Open())
            {
                var r = Scalar(c, "DECLARE @n int, @s nvarchar(10) = N'x'; SELECT @n = COUNT(*) FROM dbo.Counter; " +
                                  "IF @n = 2 BEGIN SET @s = @s + N'y' END ELSE SET @s = N'z'; SELECT @s + CAST(@n AS nvarchar(5)) AS r");
                Assert.Equal("xy2", r);
            }
        }

        [PgFact]
        public void Use_switches_the_catalog_and_refuses_an_unknown_one()
        {
            using (var c = Open())
            {
                Scalar(c, "USE master");
                Assert.Equal("master", c.Database);
                Assert.Equal("master", Scalar(c, "SELECT DB_NAME()"));
                Assert.Equal(911, Assert.Throws<SqlException>(() => Scalar(c, "USE NoSuchCatalog")).Number);
                c.ChangeDatabase(StandIn.Catalog);
                Assert.Equal(2, Scalar(c, "SELECT COUNT(*) FROM dbo.Counter"));
            }
        }

        [PgFact]
        public void Cancelled_command_leaves_the_connection_usable()
        {
            using (var c = Open())
            {
                var cmd = new SqlCommand("WAITFOR DELAY '00:00:00.300'", c);
                var cancel = Task.Run(() => { Thread.Sleep(100); cmd.Cancel(); });
                try { cmd.ExecuteNonQuery(); }
                catch (SqlException) { }
                cancel.Wait();
                Assert.Equal(5, Scalar(c, "SELECT 5"));
            }
        }
    }
}
