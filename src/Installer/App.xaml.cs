using System;
using System.Linq;
using System.Windows;

namespace Installer
{
    /// <summary>
    /// The GUI installer's application: it opens MainWindow, in uninstall mode when started with
    /// /uninstall (or -uninstall, as from Windows' list of programs).
    /// </summary>
    public partial class App : Application
    {
        /// <summary>MainWindow goes straight to the uninstall question.</summary>
        public static bool UninstallMode { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            UninstallMode = e.Args.Any(a => a.Equals("/uninstall", StringComparison.OrdinalIgnoreCase) || a.Equals("-uninstall", StringComparison.OrdinalIgnoreCase));
            MainWindow window = new MainWindow();
            MainWindow = window;
            window.Show();
        }
    }
}
