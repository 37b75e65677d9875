/*
 * Code-behind for a WPF user control: the constructor only loads the XAML layout, and the
 * server-address text-changed handler and the OK and Cancel click handlers have empty bodies.
 */
using System.Windows;
using System.Windows.Controls;



namespace Brabenia.TimeCard.Installer.UI
{
    /// <summary>
    /// Interaktionslogik für LDAPConnectionString.xaml
    /// </summary>
    public partial class LDAPConnectionString : UserControl
    {


        public LDAPConnectionString()
        {
            InitializeComponent();
        }

        private void tbServerAdress_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
