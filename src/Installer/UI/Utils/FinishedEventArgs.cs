/*
 * Event data holding only whether a finished operation succeeded.
 */
using System;
using System.Windows.Controls;

namespace Brabenia.TimeCard.Installer.UI.Utils {
public class FinishedEventArgs : EventArgs {
    public bool isSuccessFull;
}
}
