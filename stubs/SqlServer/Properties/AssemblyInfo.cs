// Stand-in for SQL Server (stubs/SqlServer): assembly attributes.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SqlServer.Tests")]
