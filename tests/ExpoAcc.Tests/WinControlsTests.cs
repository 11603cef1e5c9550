/*
 * Tests the file-system browser and the save, open, input and progress dialogs from the
 * WinControls namespaces. Each test runs its form code on an STA thread through Ui.Run. Modal
 * dialogs are driven by Ui.Answer, which hands the topmost window to each queued step in turn.
 * Each test works in its own temporary folder, which Dispose deletes. The Type and Click helpers
 * find controls by name and press buttons; both return true, so Answer treats the step as done.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs;
using Obretor.Net.Tools.SDK.WinControls.GenericDialogs;
using OpenFileDialog = Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs.OpenFileDialog;
using SaveFileDialog = Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs.SaveFileDialog;
using Xunit;

namespace ExpoAcc.Tests
{
    public class WinControlsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh folder. Dispose
        /// removes that folder recursively.
        /// </summary>
        private readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "winctl-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        [Fact]
        public void FileSystemBrowserListsFoldersAndFilteredFilesAndWalksItsHistory()
        {
            string sub = Directory.CreateDirectory(Path.Combine(Folder, "sotto")).FullName;
            File.WriteAllText(Path.Combine(Folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(Folder, "b.log"), "b");
            Ui.Run(() =>
            {
                FileSystemBrowser browser = new FileSystemBrowser();
                browser.Filter = "*.txt";

                Assert.True(browser.LoadPath(Folder));
                ListView list = Ui.Find<ListView>(browser, "MainListView");
                // With the filter "*.txt", b.log is left out, and the subfolder is listed before
                // the matching file.
                Assert.Equal(new[] { "sotto", "a.txt" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.True(list.SmallImageList.Images.ContainsKey("a.txt"));
                Assert.True(list.LargeImageList.Images.ContainsKey("a.txt"));
                // The large image list holds 32-pixel icons, and both lists key each icon by the
                // item's text.
                Assert.Equal(32, list.LargeImageList.ImageSize.Width);

                // Loading sub after Folder gives a history of two entries. Previous and Next move
                // between them, and Parent loads the folder above the current one.
                Assert.True(browser.LoadPath(sub));
                browser.GotoPreviousPath();
                Assert.Equal(Folder, browser.CurrentPath);
                browser.GotoNextPath();
                Assert.Equal(sub, browser.CurrentPath);
                browser.GotoParentPath();
                Assert.Equal(Folder, browser.CurrentPath);

                // Back one step, then the folder of the last history entry: the history follows
                browser.GotoPreviousPath();
                Assert.True(browser.LoadPath(Folder));
                // After the step back and a fresh load of Folder, Previous still lands on sub.
                browser.GotoPreviousPath();
                Assert.Equal(sub, browser.CurrentPath);
            });
        }

        [Fact]
        public void SaveDialogAddsTheDefaultExtensionToANewName()
        {
            Ui.Run(() =>
            {
                // DefaultExt is given here with a leading dot and in the overwrite test without
                // one. Both are expected to produce a single ".mdb" suffix.
                SaveFileDialog dialog = new SaveFileDialog() { InitialDirectory = Folder, DefaultExt = ".mdb", Filter = "Database di Access|*.mdb" };

                DialogResult result = Ui.Answer(dialog.ShowDialog, form => Type(form, "nuovo"));

                Assert.Equal(DialogResult.OK, result);
                // Backslashes are turned into slashes so that the dialog's separator matches the
                // Unix path built by Path.Combine.
                Assert.Equal(Path.Combine(Folder, "nuovo.mdb"), dialog.FileName.Replace('\\', '/'));
            });
        }

        [Fact]
        public void SaveDialogAsksBeforeOverwritingAnExistingFile()
        {
            File.WriteAllText(Path.Combine(Folder, "esiste.mdb"), "x");
            Ui.Run(() =>
            {
                SaveFileDialog dialog = new SaveFileDialog() { InitialDirectory = Folder, DefaultExt = "mdb", Filter = "Database di Access|*.mdb", OverwritePrompt = true };
                Form saveForm = null, questionBox = null;

                // Step one types an existing name and presses OK. Step two returns false until a
                // window other than the save form is on top, then closes that question without
                // confirming. Step three waits until the question is gone and presses CloseButton
                // on the save form, so the dialog ends with Cancel.
                DialogResult result = Ui.Answer(dialog.ShowDialog,
                    form => { saveForm = form; return Type(form, "esiste.mdb"); },
                    form => { if (form == saveForm) return false; questionBox = form; form.Close(); return true; },
                    form => form != questionBox && Click(form, "CloseButton"));

                Assert.NotSame(saveForm, questionBox);
                Assert.Equal(DialogResult.Cancel, result);
            });
        }

        [Fact]
        public void OpenDialogRefusesAMissingFileAndTakesAnExistingOne()
        {
            File.WriteAllText(Path.Combine(Folder, "c.txt"), "c");
            Ui.Run(() =>
            {
                // The empty filter, the default, lists every file
                OpenFileDialog dialog = new OpenFileDialog() { InitialDirectory = Folder, Filter = "" };
                int errors = 0;
                // Setting CancelMessage suppresses the error message box, so no extra modal window
                // blocks the next step. The counter records how many times the error was raised.
                dialog.ErrorRaising += (sender, args) => { errors++; args.CancelMessage = true; };

                string[] listed = null;

                // Step one records the listed names and types a missing file; the dialog stays
                // open after the single error it raises. Step two then types the existing file,
                // which is accepted.
                DialogResult result = Ui.Answer(dialog.ShowDialog,
                    form => { listed = Ui.Find<ListView>(form, "MainListView").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); return Type(form, "manca.txt"); },
                    form => Type(form, "c.txt"));

                Assert.Equal(new[] { "c.txt" }, listed);
                Assert.Equal(1, errors);
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(Path.Combine(Folder, "c.txt"), dialog.FileName.Replace('\\', '/'));
            });
        }

        [Fact]
        public void InputBoxGivesTheTextOrNullOnCancel()
        {
            Ui.Run(() =>
            {
                // OkButton returns the text typed into ValueField, while CloseButton makes Show
                // return null.
                Assert.Equal("cartella", Ui.Answer(() => InputBox.Show("Nome:", "Titolo"), form => { Ui.Find<TextBox>(form, "ValueField").Text = "cartella"; return Click(form, "OkButton"); }));
                Assert.Null(Ui.Answer(() => InputBox.Show("Nome:", "Titolo"), form => Click(form, "CloseButton")));
            });
        }

        [Fact]
        public void ProgressDialogShowsWhatItIsToldAndLeavesClosingToItsOwner()
        {
            Ui.Run(() =>
            {
                AppProgressDialog dialog = new AppProgressDialog("Titolo");
                int requests = 0;
                dialog.CloseDialogRequested += (sender, args) => requests++;
                dialog.Show(null, true, false);

                dialog.ReportProgress("Esportazione", "Riga 1", "Riga 2", 40);
                Assert.Equal(new[] { "Esportazione", "Riga 1", "Riga 2" }, new[] { "CaptionLabel", "Line1Label", "Line2Label" }.Select(n => Ui.Find<Label>(dialog, n).Text));
                Assert.Equal(40, Ui.Find<ProgressBar>(dialog, "ValueBar").Value);

                // An error replaces Line1 with the message in red and hides the progress bar.
                dialog.ReportError("Esportazione", "Fallita");
                Assert.Equal("Fallita", Ui.Find<Label>(dialog, "Line1Label").Text);
                Assert.Equal(Color.Red, Ui.Find<Label>(dialog, "Line1Label").ForeColor);
                Assert.False(Ui.Find<ProgressBar>(dialog, "ValueBar").Visible);

                ((Form)dialog).Close();
                // Closing through the Form base class only raises CloseDialogRequested. After
                // DoEvents delivers it, the count is one and the dialog is still shown. The
                // dialog's own Close below is what hides it.
                Application.DoEvents();
                Assert.Equal(1, requests);
                Assert.True(dialog.Visible);

                dialog.Close();
                Assert.False(dialog.Visible);
            });
        }

        /// <summary>
        /// Puts the name into the file-names combo box and confirms with OkButton.
        /// </summary>
        private static bool Type(Form form, string name)
        {
            Ui.Find<ComboBox>(form, "FileNamesField").Text = name;
            return Click(form, "OkButton");
        }

        /// <summary>
        /// Presses the named button through PerformClick and always reports the step as done.
        /// </summary>
        private static bool Click(Form form, string button)
        {
            Ui.Find<Button>(form, button).PerformClick();
            return true;
        }
    }
}
