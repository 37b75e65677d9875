using System.Runtime.CompilerServices;

// 018's DemoDb is internal: the WPF installer's DemoDbUtils (009) and the demo data tests use it.
[assembly: InternalsVisibleTo("Installer")]
[assembly: InternalsVisibleTo("TimeCard.Tests")]
