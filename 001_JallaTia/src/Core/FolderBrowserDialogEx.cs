using System;
using System.Windows.Forms;

namespace JallaTia.Core
{
    /// <summary>
    /// The folder picker of the task editor, handing on to Windows Forms' FolderBrowserDialog.
    /// </summary>
    public class FolderBrowserDialogEx
    {
        public string Description { get; set; }
        public bool ShowNewFolderButton { get; set; }
        /// <summary>FolderBrowserDialog always lets the path be typed in its own way; kept for the callers.</summary>
        public bool ShowEditBox { get; set; }
        public bool ShowFullPathInEditBox { get; set; }
        public Environment.SpecialFolder RootFolder { get; set; } = Environment.SpecialFolder.Desktop;
        public string SelectedPath { get; set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog
            {
                Description = Description,
                ShowNewFolderButton = ShowNewFolderButton,
                RootFolder = RootFolder,
                SelectedPath = SelectedPath ?? ""
            })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }
}
