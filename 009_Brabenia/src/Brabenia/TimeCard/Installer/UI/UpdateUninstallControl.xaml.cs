/*
 * A WPF user control that turns clicks on its two XAML buttons into its Update and Uninstall
 * events, and exposes both buttons to the hosting code.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brabenia.TimeCard.Installer.UI
{
    /// <summary>
    /// Interaction logic for UpdateUninstallControl.xaml
    /// </summary>
    public partial class UpdateUninstallControl : UserControl
    {
        public delegate void UpdateEvent(object sender);

        public delegate void InstallEvent(object sender);

        public event UpdateEvent Update;

        public event InstallEvent Uninstall;

        public Button UpdateButton => UpdateBtn;

        public Button UninstallButton => UninstallBtn;

        public UpdateUninstallControl()
        {
            InitializeComponent();
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // The control itself, not the clicked button, is passed as sender, and a click with no
            // subscriber does nothing.
            this.Update?.Invoke(this);
        }

        private void Uninstall_Click(object sender, RoutedEventArgs e)
        {
            this.Uninstall?.Invoke(this);
        }
    }
}
