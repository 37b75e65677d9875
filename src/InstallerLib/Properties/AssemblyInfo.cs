using System.Runtime.CompilerServices;

// The tests set the setup folder and the processor count, and check the installer's age rule.
[assembly: InternalsVisibleTo("Installer.Tests")]
