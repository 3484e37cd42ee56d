/*
 * Puts the two standard pickers behind one ShowDialog call. With ShowBothFilesAndFolders false it
 * runs a FolderBrowserDialog; otherwise it runs an OpenFileDialog that accepts a name that need
 * not exist. SelectedPath serves as both the starting folder and, after OK, the result. On any
 * other answer it keeps the value it had.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace SOLTERO
{
    /// <summary>
    /// Picks a file or a folder (ShowBothFilesAndFolders, the default) or a folder only. A folder
    /// is picked in the file view by opening it and accepting the "Folder Selection" name.
    /// </summary>
    public class FileFolderDialog
    {
        private const string FolderSelection = "Folder Selection";

        public string SelectedPath { get; set; }
        public string Description { private get; set; }
        public bool ShowBothFilesAndFolders { private get; set; }

        public FileFolderDialog()
        {
            SelectedPath = "";
            Description = "";
            ShowBothFilesAndFolders = true;
        }

        public DialogResult ShowDialog()
        {
            if (!ShowBothFilesAndFolders)
            {
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    dlg.Description = Description;
                    dlg.SelectedPath = SelectedPath;
                    DialogResult rst = dlg.ShowDialog();
                    if (rst == DialogResult.OK)
                        SelectedPath = dlg.SelectedPath;
                    return rst;
                }
            }

            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = Description;
                dlg.InitialDirectory = SelectedPath;
                // Both checks are off so that OK can return the placeholder name in the opened
                // folder, even though no file of that name exists.
                dlg.CheckFileExists = false;
                dlg.ValidateNames = false;
                dlg.FileName = FolderSelection;
                DialogResult rst = dlg.ShowDialog();
                if (rst == DialogResult.OK)
                {
                    SelectedPath = dlg.FileName;
                    // Example: OK in C:\Data with the placeholder left in place gives
                    // C:\Data\Folder Selection, which is cut back to C:\Data. A real file with
                    // that name is kept as picked.
                    if (Path.GetFileName(SelectedPath) == FolderSelection && !File.Exists(SelectedPath))
                        SelectedPath = Path.GetDirectoryName(SelectedPath);
                }
                return rst;
            }
        }
    }
}
