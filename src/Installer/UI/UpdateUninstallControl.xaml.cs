/*
 * WPF control that turns clicks on its two buttons into Update and Uninstall events, passing the
 * control itself as the sender rather than the button. It also exposes both buttons so a host can
 * change them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brabenia.TimeCard.Installer.UI {
public partial class UpdateUninstallControl : UserControl {
    public delegate void UpdateEvent(object sender);

    /// <summary>
    /// Same signature as UpdateEvent; the Uninstall event uses this delegate type.
    /// </summary>
    public delegate void InstallEvent(object sender);

    public event UpdateEvent Update;
    public event InstallEvent Uninstall;

    public UpdateUninstallControl() {
        InitializeComponent();
    }

    private void UpdateButton_Click(object sender, RoutedEventArgs e) {
        // The null check skips raising the event when no handler is attached.
        if (Update != null)
            Update(this);
    }

    private void Uninstall_Click(object sender, RoutedEventArgs e) {
        if (Uninstall != null)
            Uninstall(this);
    }

    public Button UpdateButton {
        get
        {
            return UpdateBtn;
        }
    }

    public Button UninstallButton {
        get
        {
            return UninstallBtn;
        }
    }
}
}
