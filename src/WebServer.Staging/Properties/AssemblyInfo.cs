using System.Runtime.CompilerServices;

// TerminalServerApp (023) is internal: the TerminalServer site and its tests use it.
[assembly: InternalsVisibleTo("Brabenia.TimeCard.TerminalServer")]
[assembly: InternalsVisibleTo("TerminalServer.Tests")]
