using Microsoft.SqlServer.Management.Common;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// How the SMO stand-in (stubs/Smo) splits the scripts that the database update runs: at GO lines,
    /// as SQL Server's tools do, but not at a GO inside a string literal, a name or a block comment.
    /// </summary>
    public class ScriptBatchTests
    {
        [Fact]
        public void Batches_SplitAtGoLinesOnly()
        {
            string script = string.Join("\r\n",
                "CREATE TABLE t (n int)",
                "go",
                "  GO  -- next",
                "INSERT INTO t VALUES (1) -- GO",
                "/* a comment /* nested */",
                "GO",
                "*/ SELECT 'text",
                "GO",
                "', [a",
                "GO",
                "b] FROM t",
                "GO",
                "SELECT 'GO' GO",
                "GO");

            Assert.Equal(new[]
            {
                "CREATE TABLE t (n int)",
                "INSERT INTO t VALUES (1) -- GO\r\n/* a comment /* nested */\r\nGO\r\n*/ SELECT 'text\r\nGO\r\n', [a\r\nGO\r\nb] FROM t",
                "SELECT 'GO' GO",
            }, ServerConnection.Batches(script));
        }
    }
}
