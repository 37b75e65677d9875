// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (Windows API Code Pack,
// which NuGet does not serve): a file or folder picker, shown through the Windows Forms dialogs.
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public class CommonOpenFileDialog
    {
        public string Title { get; set; }

        /// <summary>Picks a folder instead of a file.</summary>
        public bool IsFolderPicker { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>Lets several files be picked (not folders); FileName is then the first.</summary>
        public bool Multiselect { get; set; }

        /// <summary>The folder or file picked, after ShowDialog answered Ok.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory, ShowNewFolderButton = true })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }

            using (var dialog = new OpenFileDialog { Title = Title, InitialDirectory = InitialDirectory, Multiselect = Multiselect })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return CommonFileDialogResult.Cancel;
                FileName = dialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}
