using Brabenia.TimeCard.InstallerLib;

namespace Installer
{
    /// <summary>The WPF installer's window as 009's DemoDbUtils reads it: its connections, those of the installer library (as 015's MainWindow gives them).</summary>
    internal static class MainWindow
    {
        public static string Connection => InstallerNew.Connection;
        public static string EAUconnection => InstallerNew.EAUconnection;
    }
}
