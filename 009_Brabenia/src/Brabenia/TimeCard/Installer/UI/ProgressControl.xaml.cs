/*
 * Provides a progress bar fixed to the range 0–100, starting at 0, and a rich text log box for
 * other installer code to update.
 */
using System.Windows.Controls;

namespace Brabenia.TimeCard.Installer.UI
{
    public partial class ProgressControl : UserControl
    {
        public ProgressControl()
        {
            InitializeComponent();
            Progress.Maximum = 100;
            Progress.Value = 0;
        }

        public ProgressBar Progress { get => progress; }
        public RichTextBox Log { get => log; }
    }
}
