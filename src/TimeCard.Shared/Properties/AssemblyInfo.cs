using System.Runtime.CompilerServices;

// 018's DemoDb is internal: the WPF installer's DemoDbUtils (009) and the demo data tests use it.
[assembly: InternalsVisibleTo("Installer")]
[assembly: InternalsVisibleTo("Installer.Tests")]
[assembly: InternalsVisibleTo("TimeCard.Tests")]

// TerminalServerApp (023) is internal: the TerminalServer site and its tests use it.
[assembly: InternalsVisibleTo("Brabenia.TimeCard.TerminalServer")]
[assembly: InternalsVisibleTo("TerminalServer.Tests")]
