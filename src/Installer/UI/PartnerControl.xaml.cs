/*
 * A WPF wizard step that collects an optional TCP number and, when the intermediary box is
 * checked, a full set of partner contact details. The properties read the current text of the
 * input controls. Checking or unchecking the box enables or disables the detail fields and
 * revalidates. Validation shows the Continue button only when the input passes. Previous and
 * Continue raise Finished with a success flag.
 */
using Installer;
using Brabenia.TimeCard.Installer.UI.Utils;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Brabenia.TimeCard.Installer.UI;

/// <summary>
/// Interaktionslogik für PartnerControl.xaml
/// </summary>
public partial class PartnerControl : UserControl
{
    /// <summary>
    /// Occurs when <see cref="PartnerControl"/> finished.
    /// </summary>
    public event EventHandler<FinishedEventArgs> Finished;

    /// <summary>
    /// Gets The entered Subcontractor
    /// </summary>
    public string TCPNumber { get { return tcpNumber.Text; } }

    /// <summary>
    /// Gets The entered Company
    /// </summary>
    public string Company { get { return tbCompany.Text; } }

    /// <summary>
    /// Gets The entered Firstname
    /// </summary>
    public string Firstname { get { return tbFirstname.Text; } }

    /// <summary>
    /// Gets The entered Lastname
    /// </summary>
    public string Lastname { get { return tbLastname.Text; } }

    /// <summary>
    /// Gets The entered Street
    /// </summary>
    public string Street { get { return tbStreet.Text; } }

    /// <summary>
    /// Gets the entered PostCode
    /// </summary>
    public string PostCode { get { return tbPostCode.Text; } }

    /// <summary>
    /// Gets The entered City
    /// </summary>
    public string City { get { return tbCity.Text; } }

    /// <summary>
    /// Gets the entered Country
    /// </summary>
    public string Country { get { return tbCountry.Text; } }

    /// <summary>
    /// Gets the entered Email
    /// </summary>
    public string Email { get { return tbEmail.Text; } }

    /// <summary>
    /// Gets the entered information about the person is an intermediary.
    /// </summary>
    public bool? IsIntermediary { get { return cbIntermediary.IsChecked; } }


    public PartnerControl()
    {
        // Builds the XAML-defined controls; every other member reads them, so this must run first.
        InitializeComponent();
    }

    /// <summary>
    /// Logs into the file <see cref="MainWindow.LogPath"/>
    /// </summary>
    /// <param name="line">Line to Log</param>
    public void Log(string line)
    {
        // Creates the log file on the first call and appends afterwards. Each call opens and
        // disposes its own writer and writes one line. File errors are not caught and reach the
        // caller.
        if (!File.Exists(MainWindow.LogPath))
        {
            using (StreamWriter w = File.CreateText(MainWindow.LogPath))
            {
                w.WriteLine(line);
            }
        }
        else
        {
            using (StreamWriter w = File.AppendText(MainWindow.LogPath))
            {
                w.WriteLine(line);
            }
        }
    }

    private void TextChanged(object sender, TextChangedEventArgs e)
    {
        // Revalidates on every text change so the Continue button always reflects the current
        // input.
        ValidatePartnerControl();
    }

    private void IntermediaryHandleChecked(object sender, RoutedEventArgs e)
    {
        // Enables the detail fields that become required, then revalidates because the required
        // set has changed.
        tbCompany.IsEnabled = true;
        tbFirstname.IsEnabled = true;
        tbLastname.IsEnabled = true;
        tbStreet.IsEnabled = true;
        tbPostCode.IsEnabled = true;
        tbCity.IsEnabled = true;
        tbCountry.IsEnabled = true;
        tbEmail.IsEnabled = true;
        ValidatePartnerControl();
    }

    private void IntermediaryHandleUnchecked(object sender, RoutedEventArgs e)
    {
        // Disabled fields keep their text, and the properties still return it, but validation
        // ignores them while the box is unchecked.
        tbCompany.IsEnabled = false;
        tbFirstname.IsEnabled = false;
        tbLastname.IsEnabled = false;
        tbStreet.IsEnabled = false;
        tbPostCode.IsEnabled = false;
        tbCity.IsEnabled = false;
        tbCountry.IsEnabled = false;
        tbEmail.IsEnabled = false;
        ValidatePartnerControl();
    }

    /// <summary>
    /// With no subscribers the null-conditional makes this a no-op; false signals going back and
    /// true going forward.
    /// </summary>
    private void BtnPrevious_Click(object sender, RoutedEventArgs e) => Finished?.Invoke(this, new FinishedEventArgs { isSuccessFull = false });
    private void BtnContinue_Click(object sender, RoutedEventArgs e) => Finished?.Invoke(this, new FinishedEventArgs { isSuccessFull = true });

    private void ValidatePartnerControl()
    {
        string emailPattern = @"^[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}$";

        // An indeterminate (null) checkbox state counts as unchecked.
        if (cbIntermediary.IsChecked.GetValueOrDefault(false))
        {
            // All eight detail fields must contain non-whitespace text and the email must match
            // the pattern; otherwise Continue is hidden, whatever the TCP number is.
            if (string.IsNullOrWhiteSpace(tbCompany.Text)
                || string.IsNullOrWhiteSpace(tbFirstname.Text)
                || string.IsNullOrWhiteSpace(tbLastname.Text)
                || string.IsNullOrWhiteSpace(tbStreet.Text)
                || string.IsNullOrWhiteSpace(tbPostCode.Text)
                || string.IsNullOrWhiteSpace(tbCity.Text)
                || string.IsNullOrWhiteSpace(tbCountry.Text)
                || string.IsNullOrWhiteSpace(tbEmail.Text)
                || !Regex.IsMatch(tbEmail.Text, emailPattern, RegexOptions.IgnoreCase)
                )
            {
                btnContinue.Visibility = Visibility.Hidden;
                return;
            }
            else if (string.IsNullOrWhiteSpace(tcpNumber.Text) || (!string.IsNullOrWhiteSpace(tcpNumber.Text) && tcpNumber.Text.ToLower().StartsWith("tcp") && tcpNumber.Text.Length == 7))
            {
                // An empty TCP number is accepted. A non-empty one must start with "tcp" in any
                // letter case and be exactly 7 characters long: "TCP1234" passes, while "TCP123"
                // and "TC12345" hide the button.
                btnContinue.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                btnContinue.Visibility = Visibility.Hidden;
                return;
            }
        }
        else if (string.IsNullOrWhiteSpace(tcpNumber.Text) || (!string.IsNullOrWhiteSpace(tcpNumber.Text) && tcpNumber.Text.ToLower().StartsWith("tcp") && tcpNumber.Text.Length == 7))
        {
            // Same TCP rule as the checked case, but the detail fields are not checked at all
            // here.
            btnContinue.Visibility = Visibility.Visible;
            return;
        }
        else
        {
            btnContinue.Visibility = Visibility.Hidden;
            return;
        }
    }
}
