/*
 * Replaces the inherited dialog's OK handling so that it saves instead of opens. The trimmed typed
 * name is joined to the browser's current folder unless it is rooted. The name of an existing
 * folder navigates into it, and a name without an extension gets DefaultExt. The folder check and
 * the overwrite prompt come next, and only then are FileNames and FileName set and the dialog
 * closed with OK. Each failed check shows a message and leaves the dialog open for another try.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs
{
    /// <summary>
    /// The open dialog's window used to choose where to save: it accepts a file that does not
    /// exist yet, adds DefaultExt to a name typed without extension and asks before overwriting.
    /// </summary>
    class SaveFileDialogForm : OpenFileDialogForm
    {
        public SaveFileDialogForm()
        {
            OkButton.Text = "Salva";
        }

        public global::System.Boolean OverwritePrompt { get; set; } = true;

        public global::System.String DefaultExt
        {
            get
            {
                return _DefaultExt;
            }
            set
            {
                // Leading dots are dropped and null becomes empty, so "..csv" is stored as "csv"
                // and the single dot is added later.
                _DefaultExt = value == null ? String.Empty : value.TrimStart('.');
            }
        }

        protected override void GotoSelectedPathAndCloseDialog()
        {
            // Spaces are trimmed before quotes, so  "report.csv"  becomes report.csv.
            String TypedName = FileNamesField.Text.Trim().Trim('"');
            String InternalMessage = String.Format("Impossibile salvare nel percorso: {0}", TypedName);
            if (TypedName.IsEmpty())
            {
                ShowErrorMessage("Il percorso specificato non è un percorso valido", InternalMessage, new Exception(InternalMessage), MessageBoxIcon.Asterisk);
                return;
            }

            Boolean IsRooted = Path.IsPathRooted(TypedName);
            // With the current folder C:\Data, typing out\report gives C:\Data\out\report.
            String FilePath = IsRooted ? TypedName : Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(FSBrowser.CurrentPath, TypedName);
            // Typing the name of an existing folder opens that folder instead of saving.
            if (Directory.Exists(FilePath))
            {
                LoadPath(FilePath);
                return;
            }

            // With DefaultExt "csv", "report" becomes "report.csv", while "report.txt" is kept as
            // typed.
            if (!Path.HasExtension(FilePath) && !_DefaultExt.IsEmpty())
            {
                FilePath = String.Format("{0}.{1}", FilePath, _DefaultExt);
            }

            // For a relative name the check looks at the browser's current folder. For a rooted
            // name it looks at the folder part of the final path.
            if (_CheckPathExists && !Directory.Exists(IsRooted ? Path.GetDirectoryName(FilePath) : FSBrowser.CurrentPath))
            {
                ShowErrorMessage("La cartella specificata non esiste", InternalMessage, new Exception(InternalMessage), MessageBoxIcon.Asterisk);
                return;
            }

            // Only Yes goes on. Answering No leaves the dialog open so another name can be typed.
            if (OverwritePrompt && File.Exists(FilePath) &&
                MessageBox.Show(String.Format("Il file '{0}' esiste già.\nSostituirlo?", Path.GetFileName(FilePath)), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            FileNames = new String[] { FilePath };
            FileName = FilePath;

            // DialogResult is set before Close so that the caller of ShowDialog sees OK.
            DialogResult = DialogResult.OK;

            Close();
        }
    }
}
