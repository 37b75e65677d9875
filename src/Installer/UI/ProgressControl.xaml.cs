/*
 * Sets its progress bar to the range 0 to 100, starting at zero, and exposes the bar and the log
 * text box to callers.
 */
using System.Windows.Controls;

namespace Brabenia.TimeCard.Installer.UI
{
    public partial class ProgressControl : UserControl
    {
        public ProgressControl()
        {
            InitializeComponent();
            progress.Maximum = 100;
            progress.Value = 0;
        }

        public ProgressBar Progress { get => progress; }

        public RichTextBox Log { get => log; }
    }
}
