/*
 * Implements a Windows Forms user control that lists the folders and files of one directory in a
 * ListView and lets the user browse through them. LoadPath is the hub: it checks the path,
 * rebuilds the image lists and items, records the visited path in a history list and raises
 * CurrentPathChanged. Reload, the Goto methods, the CurrentPath setter and the double-click and
 * Enter handlers all navigate by calling it. The InitializationInProgress and EventsSuspended
 * flags start true and are cleared by the Load handler; until then they hold back
 * property-triggered reloads and most UI handlers. Failures are first reported through
 * ErrorRaising, whose handlers can set CancelMessage to suppress the control's own message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Obretor.Net.Tools.SDK.Core;
using System.Drawing;

using Obretor.Net.Tools.SDK.WinControls.GenericDialogs;

namespace Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs
{
    public partial class FileSystemBrowser : UserControl
    {

        #region EVENTS DEFINITION

        /// <summary>
        /// Each event starts with an empty delegate, so the Invoke calls in this class never meet a
        /// null event, even when nobody has subscribed.
        /// </summary>
        public event CurrentPathChangedHandler CurrentPathChanged = delegate { };
        public event EventHandler PreviousHistoryPathEndReached = delegate { };
        public event EventHandler NextHistoryPathEndReached = delegate { };
        public event EventHandler ParentPathEndReached = delegate { };
        public event EventHandler SelectedItemsChanged = delegate { };
        public event SelectedItemsChangedAfterDoubleClickHandler SelectedItemsChangedAfterDoubleClick = delegate { };
        public event SelectedItemsChangedAfterEnterHandler SelectedItemsChangedAfterEnter = delegate { };
        /// <summary>
        /// Raised before the control shows any error or info box, so a handler can log the problem
        /// and decide whether the box appears.
        /// </summary>
        public event ErrorRaisingHandler ErrorRaising = delegate { };

        #endregion



        #region "ENUM RECORDS"
        /// <summary>
        /// Display modes mapped one to one onto ListView views by InitList.
        /// </summary>
        public enum ViewModes
        {
            Details,
            LargeIcon,
            SmallIcon,
            List
        }
        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Resolves a directory to start from and caches it. The order is InitialDirectory if set
        /// and existing, then the last history entry if it still exists, then the desktop, then the
        /// MyComputer special folder. If none exists the cache stays empty and the search runs
        /// again on the next read. Once a value is cached it is returned unchanged, even if
        /// InitialDirectory changes later.
        /// </summary>
        public string ValidInitialDirectory
        {
            get
            {
                if (_ValidInitialDirectory.IsEmpty())
                {
                    if (_InitialDirectory.IsEmpty() || !Directory.Exists(_InitialDirectory))
                    {
                        if (PathsHistory != null && PathsHistory.Count > 0 && Directory.Exists(PathsHistory[PathsHistory.Count - 1]))
                        {
                            _ValidInitialDirectory = PathsHistory[PathsHistory.Count - 1];
                        }
                        else if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)))
                        {
                            _ValidInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                        }
                        else if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyComputer)))
                        {
                            _ValidInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                        }
                    }
                    else
                    {
                        _ValidInitialDirectory = _InitialDirectory;
                    }
                }
                return _ValidInitialDirectory;
            }
        }

        /// <summary>
        /// When nothing has been loaded yet this falls back to InitialDirectory, not
        /// ValidInitialDirectory, and stores it, so the value may name a folder that does not
        /// exist.
        /// </summary>
        public string CurrentPath
        {
            get
            {
                if (_CurrentPath.IsEmpty())
                {
                    _CurrentPath = this.InitialDirectory;
                }
                return _CurrentPath;
            }

            // Navigates only when the value differs from the stored path ignoring case and
            // initialization is over; during initialization the value is dropped, not stored. The
            // stored path has no trailing backslash except for roots, so setting "C:\Temp\" when
            // "C:\Temp" is shown still reloads.
            set
            {
                if (string.Compare(_CurrentPath, value, true) != 0 && !InitializationInProgress)
                {
                    LoadPath(value);
                }
            }
        }

        public string InitialDirectory
        {
            get
            {
                return _InitialDirectory;
            }

            // Setting this does not navigate, and has no effect on ValidInitialDirectory once that
            // has been cached.
            set
            {
                _InitialDirectory = value;
            }
        }

        /// <summary>
        /// Search pattern handed to DirectoryInfo.GetFiles, for example "*.txt"; it filters files
        /// only.
        /// </summary>
        public string Filter
        {
            get
            {
                return _Filter;
            }

            set
            {
                // Values that IsEmpty accepts are stored as string.Empty.
                if (value.IsEmpty()) value = string.Empty;
                _Filter = value;
                // Reloads the shown folder at once, except during initialization.
                if (!InitializationInProgress) Reload();
            }
        }

        /// <summary>
        /// Passes straight through to the list view, so it can be set before or after Load.
        /// </summary>
        public bool MultiSelect
        {
            get
            {
                return MainListView.MultiSelect;
            }

            set
            {
                MainListView.MultiSelect = value;
            }
        }

        #endregion

        #region PRIVATE ATTRIBUTES

        /// <summary>
        /// Visited paths in visit order, each stored with its trailing backslash;
        /// CurrentPathsHistoryIndex points at the shown entry and is -1 while the list is empty.
        /// </summary>
        List<string> PathsHistory = new List<string>();
        int CurrentPathsHistoryIndex = -1;
        /// <summary>
        /// True until Load; double-click, selection change, context menu opening and menu clicks
        /// return early while it is set. KeyDown does not check it.
        /// </summary>
        bool EventsSuspended = true;
        /// <summary>
        /// Gates the CurrentPath and Filter setters; cleared by the Load handler or EndInit.
        /// </summary>
        bool InitializationInProgress = true;

        string _CurrentPath = string.Empty;
        string _InitialDirectory = string.Empty;
        string _ValidInitialDirectory = string.Empty;
        string _Filter = string.Empty;

        /// <summary>
        /// Raised only while StartNewFolderCreation is running.
        /// </summary>
        bool NewFolderCreationStarted;

        /// <summary>
        /// Defaults to Details, the first enum member; read by InitList.
        /// </summary>
        ViewModes _ViewMode;

        #endregion

        #region CONSTRUCTORS

        public FileSystemBrowser()
        {
            InitializeComponent();

        }

        #endregion

        #region EVENTS ARGUMENT CLASSES

        /// <summary>
        /// Carries the snapshot built by GetStatus to CurrentPathChanged subscribers.
        /// </summary>
        public class FSBrowserStatusChangedEventArgs : EventArgs
        {
            private FSBrowserStatus _Status;

            public FSBrowserStatusChangedEventArgs(FSBrowserStatus Status)
            {
                this._Status = Status;
            }

            public FSBrowserStatus Status
            {
                get
                {
                    return _Status;
                }
            }
        }

        /// <summary>
        /// Immutable snapshot of the navigation state. Comparing CurrentHistoryIndex with
        /// PathsHistoryUpperBound tells a subscriber whether back and forward are possible: index 0
        /// means no previous path, an index equal to the upper bound means no next path.
        /// </summary>
        public class FSBrowserStatus
        {
            private int _CurrentHistoryIndex = -1;
            private int _PathsHistoryUpperBound = -1;
            private string _CurrentPath = string.Empty;

            public FSBrowserStatus(int CurrentHistoryIndex, int PathsHistoryUpperBound, string CurrentPath)
            {
                _CurrentHistoryIndex = CurrentHistoryIndex;
                _PathsHistoryUpperBound = PathsHistoryUpperBound;
                _CurrentPath = CurrentPath;
            }

            public int CurrentHistoryIndex
            {
                get
                {
                    return _CurrentHistoryIndex;
                }
            }

            public int PathsHistoryUpperBound
            {
                get
                {
                    return _PathsHistoryUpperBound;
                }
            }

            public string CurrentPath
            {
                get
                {
                    return _CurrentPath;
                }
            }
        }

        /// <summary>
        /// Used by the double-click and Enter events; the array holds the DirectoryInfo or FileInfo
        /// objects taken from the selected items' tags.
        /// </summary>
        public class FSBrowserSelectionChangedEventArgs : EventArgs
        {
            private FileSystemInfo[] _SelectedItems;

            public FSBrowserSelectionChangedEventArgs(FileSystemInfo[] SelectedItems)
            {
                _SelectedItems = SelectedItems;
            }

            public FileSystemInfo[] SelectedItems
            {
                get
                {
                    return _SelectedItems;
                }
            }
        }

        public class FSBrowserRaisedErrorEventArgs : EventArgs
        {
            private string _Message;
            private Exception _RaisedException;
            private bool _CancelMessage;

            public FSBrowserRaisedErrorEventArgs(string message, Exception ex)
            {
                _Message = message;
                _RaisedException = ex;
            }

            public string Message
            {
                get
                {
                    return _Message;
                }
            }

            public Exception RaisedException
            {
                get
                {
                    return _RaisedException;
                }
            }

            /// <summary>
            /// A handler sets this to true to skip the message box the control shows right after
            /// raising ErrorRaising.
            /// </summary>
            public bool CancelMessage
            {
                get
                {
                    return _CancelMessage;
                }

                set
                {
                    _CancelMessage = value;
                }
            }
        }

        #endregion

        #region EVENTS DELEGATES RECORDS

        public delegate void CurrentPathChangedHandler(object Sender, FSBrowserStatusChangedEventArgs Args);
        public delegate void ErrorRaisingHandler(object Sender, FSBrowserRaisedErrorEventArgs Args);
        public delegate void SelectedItemsChangedAfterDoubleClickHandler(object Sender, FSBrowserSelectionChangedEventArgs Args);
        public delegate void SelectedItemsChangedAfterEnterHandler(object Sender, FSBrowserSelectionChangedEventArgs Args);

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Reloads the shown folder, or ValidInitialDirectory when nothing has been loaded. It goes
        /// through LoadPath as a normal load, so it raises CurrentPathChanged and adds a history
        /// entry when the last entry differs.
        /// </summary>
        public void Reload()
        {
            string cd = _CurrentPath.IsEmpty() ? ValidInitialDirectory : _CurrentPath;
            LoadPath(cd);
        }

        /// <summary>
        /// At index 0 or -1 it only raises PreviousHistoryPathEndReached. Otherwise it loads with
        /// LoadedFromHistory true so the history is not altered, and it updates the index and
        /// raises CurrentPathChanged itself, only on success. Example: history [A, B, C] at index 2
        /// loads B and moves to index 1; if B is gone the index stays 2.
        /// </summary>
        public void GotoPreviousPath()
        {
            if (CurrentPathsHistoryIndex <= 0)
            {
                PreviousHistoryPathEndReached.Invoke(this, new EventArgs());
                return;
            }
            int PrevIndex = CurrentPathsHistoryIndex - 1;
            if (LoadPath(PathsHistory[PrevIndex], true))
            {
                CurrentPathsHistoryIndex = PrevIndex;
                CurrentPathChanged.Invoke(this, new FSBrowserStatusChangedEventArgs(GetStatus()));
            }
        }

        /// <summary>
        /// Mirror of GotoPreviousPath. With an empty history Count - 1 is -1 and the index is -1,
        /// so the end-reached event fires.
        /// </summary>
        public void GotoNextPath()
        {
            if (CurrentPathsHistoryIndex >= PathsHistory.Count - 1)
            {
                NextHistoryPathEndReached.Invoke(this, new EventArgs());
                return;
            }
            int NextIndex = CurrentPathsHistoryIndex + 1;
            if (LoadPath(PathsHistory[NextIndex], true))
            {
                CurrentPathsHistoryIndex = NextIndex;
                CurrentPathChanged.Invoke(this, new FSBrowserStatusChangedEventArgs(GetStatus()));
            }
        }

        /// <summary>
        /// Parent is null at a drive root, which raises ParentPathEndReached. The parent is loaded
        /// as a new navigation, so it is appended to the history.
        /// </summary>
        public void GotoParentPath()
        {
            DirectoryInfo ParentDir = new DirectoryInfo(CurrentPath).Parent;
            if (ParentDir == null || !ParentDir.Exists)
            {
                ParentPathEndReached.Invoke(this, new EventArgs());
                return;
            }
            LoadPath(ParentDir.FullName);
        }

        /// <summary>
        /// Returns null rather than an empty array when nothing is selected. Each tag is the
        /// DirectoryInfo or FileInfo that LoadPath attached.
        /// </summary>
        public FileSystemInfo[] GetSelectedItems()
        {
            ListView lv = MainListView;
            if (lv.SelectedItems.Count == 0)
            {
                return null;
            }
            List<FileSystemInfo> list = new List<FileSystemInfo>();
            foreach (ListViewItem item in lv.SelectedItems)
            {
                list.Add((FileSystemInfo)item.Tag);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Applies _ViewMode, then clears items and rebuilds the four columns in the order the item
        /// builders fill sub-items: name, last change, type, size.
        /// </summary>
        private void InitList()
        {
            ListView lv = MainListView;
            switch (_ViewMode)
            {
                case ViewModes.Details:
                    lv.View = View.Details;
                    break;

                case ViewModes.LargeIcon:
                    lv.View = View.LargeIcon;
                    break;

                case ViewModes.SmallIcon:
                    lv.View = View.SmallIcon;
                    break;

                case ViewModes.List:
                    lv.View = View.List;
                    break;
            }
            lv.Items.Clear();
            lv.Columns.Clear();
            lv.Columns.Add("NAME", "Nome", 250, HorizontalAlignment.Left, null);
            lv.Columns.Add("LAST_EDIT", "Ultima modifica", 115, HorizontalAlignment.Left, null);
            lv.Columns.Add("TYPE", "Tipo", 115, HorizontalAlignment.Left, null);
            lv.Columns.Add("SIZE", "Dimensione", 100, HorizontalAlignment.Left, null);

        }

        /// <summary>
        /// Public entry point; a load made here counts as a new navigation and updates the history.
        /// </summary>
        public bool LoadPath(string Path)
        {
            return LoadPath(Path, false);
        }

        /// <summary>
        /// LoadedFromHistory true skips the history update and the CurrentPathChanged event, which
        /// GotoPreviousPath and GotoNextPath then handle themselves. Returns false for an invalid
        /// path or any exception, after raising ErrorRaising.
        /// </summary>
        private bool LoadPath(string Path, bool LoadedFromHistory)
        {
            // The wait cursor is put back in the finally block on every exit, including the early
            // return.
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // An invalid path raises no exception: the list, the current path and the history
                // are left as they were.
                if (Path.IsEmpty() || !Directory.Exists(Path))
                {
                    string EmptyPathMsg = string.Format("Il percorso '{0}' non è valido o è irraggiungibile", Path);
                    FSBrowserRaisedErrorEventArgs RaisedErrorEvArgs = new FSBrowserRaisedErrorEventArgs(EmptyPathMsg, new Exception(EmptyPathMsg));
                    ErrorRaising.Invoke(this, RaisedErrorEvArgs);
                    if (!RaisedErrorEvArgs.CancelMessage)
                    {
                        ShowInfoMessage("Il percorso specificato non è un percorso valido");
                    }
                    return false;
                }

                // Assicura la presenza della barra inversa alla fine della stringa del path
                if (!Path.EndsWith("\\")) Path += "\\";

                DirectoryInfo CurrentDir = new DirectoryInfo(Path);
                ListView MyListView = MainListView;
                // Items go before the image lists are replaced, so no item keeps referring to a
                // disposed list.
                MyListView.Items.Clear();

                // Image lists are rebuilt on every load so icons keyed by file name never carry
                // over from a previous folder. Each list starts with the "<FOLDER>" key that every
                // folder item refers to. The previous lists are released first.
                CurrentDirSmallImages?.Dispose();
                CurrentDirLargeImages?.Dispose();
                CurrentDirSmallImages = new ImageList();
                CurrentDirSmallImages.ImageSize = new Size(16, 16);
                CurrentDirSmallImages.ColorDepth = ColorDepth.Depth32Bit;
                CurrentDirSmallImages.Images.Add("<FOLDER>", Obretor.Net.Tools.SDK.WinControls.Properties.Resources.folder_16);
                CurrentDirLargeImages = new ImageList();
                CurrentDirLargeImages.ImageSize = new Size(32, 32);
                CurrentDirLargeImages.ColorDepth = ColorDepth.Depth32Bit;
                CurrentDirLargeImages.Images.Add("<FOLDER>", Obretor.Net.Tools.SDK.WinControls.Properties.Resources.folder_32);
                MyListView.SmallImageList = CurrentDirSmallImages;
                MyListView.LargeImageList = CurrentDirLargeImages;

                // Hidden folders are skipped and folders are listed before files. Each item's Tag
                // holds its info object, which GetSelectedItems and the handlers cast back.
                foreach (DirectoryInfo d in CurrentDir.GetDirectories())
                {
                    if ((d.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        ListViewItem item = MyListView.Items.Add(GetNewListViewItem(d));
                        item.Tag = d;
                    }
                }
                // Filter is passed to GetFiles as a search pattern and applies only to files; an
                // empty one lists every file. Folders are always listed apart from hidden ones.
                foreach (FileInfo f in CurrentDir.GetFiles(Filter.IsEmpty() ? "*" : Filter))
                {
                    if ((f.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        ListViewItem item = MyListView.Items.Add(GetNewListViewItem(f));
                        item.Tag = f;
                    }
                }

                // Elimina la barra inversa alla fine del path
                _CurrentPath = Path.Length > 3 ? Path.TrimEnd('\\') : Path;

                // Alimenta la lista degli spostamenti laterali

                if (!LoadedFromHistory)
                {
                    // History records the path with its trailing backslash while the current path
                    // keeps it only for roots, so "C:\Temp" is stored as "C:\Temp\" and "C:\"
                    // stays "C:\". The comparison ignores case, so reloading the same folder, even
                    // typed in another case, adds no new entry; the index moves to the last entry.
                    if (PathsHistory.Count == 0 || PathsHistory.Count > 0 && string.Compare(PathsHistory[PathsHistory.Count - 1], Path, true) != 0)
                    {
                        PathsHistory.Add(Path);
                    }
                    // The index moves to the last entry even when nothing was added. Entries are
                    // never removed; navigating after going back appends after them, so they
                    // become reachable through GotoPreviousPath.
                    CurrentPathsHistoryIndex = PathsHistory.Count - 1;
                    // Raised after _CurrentPath and the index are updated, so GetStatus reports
                    // the new folder.
                    CurrentPathChanged.Invoke(this, new FSBrowserStatusChangedEventArgs(GetStatus()));
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as denied access while listing, is reported the same way and
                // the method returns false; the history and the current path are not updated.
                FSBrowserRaisedErrorEventArgs RaisedErrorEvArgs = new FSBrowserRaisedErrorEventArgs(ex.Message, ex);
                ErrorRaising.Invoke(this, RaisedErrorEvArgs);
                if (!RaisedErrorEvArgs.CancelMessage)
                {
                    ShowErrorMessage("Si è verificato un errore imprevisto", ex);
                }
                return false;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The upper bound is Count - 1, so it is -1 while the history is empty.
        /// </summary>
        private FSBrowserStatus GetStatus()
        {
            return new FSBrowserStatus(CurrentPathsHistoryIndex, PathsHistory.Count - 1, _CurrentPath);
        }

        /// <summary>
        /// Folder items share the "&lt;FOLDER&gt;" image key that LoadPath adds to both lists; the
        /// size column stays empty.
        /// </summary>
        private ListViewItem GetNewListViewItem(DirectoryInfo d)
        {
            ListViewItem item = new ListViewItem()
            {
                Text = d.Name,
                ImageKey = "<FOLDER>",
                SubItems =
                {
                    d.LastWriteTime.ToString("dd/MM/yyyy HH:mm"),
                    "Cartella di file",
                    string.Empty
                }
            };
            return item;
        }

        /// <summary>
        /// Adds the file's icons under the file name as key to both image lists, so it has to run
        /// after LoadPath has rebuilt them. Names are unique within one folder, so keys do not
        /// clash.
        /// </summary>
        private ListViewItem GetNewListViewItem(FileInfo f)
        {
            ListViewItem item = new ListViewItem();
            item.Text = f.Name;
            CurrentDirSmallImages.Images.Add(f.Name, FilesUtils.GetFileIcon(f.FullName, FilesUtils.FileIconSizes.SmallIcon));
            CurrentDirLargeImages.Images.Add(f.Name, FilesUtils.GetFileIcon(f.FullName, FilesUtils.FileIconSizes.LargeIcon));
            item.ImageKey = f.Name;
            item.SubItems.Add(f.LastWriteTime.ToString("dd/MM/yyyy HH:mm"));
            item.SubItems.Add(FilesUtils.GetFileTypeDescription(f.Extension));
            item.SubItems.Add(GetFileSizeAsText(f.Length));
            return item;
        }

        /// <summary>
        /// Rounds up to whole units of powers of 1024, and anything under 1024^2 bytes is shown in
        /// Kb. Examples: 0 gives "0 Kb", 1 gives "1 Kb", 1536 is 1.5 and gives "2 Kb", 1048576
        /// gives "1 MB", and 1.5 times 1024^3 gives "2 GB". From 1024^5 bytes up, the raw byte
        /// count is shown with "B".
        /// </summary>
        private string GetFileSizeAsText(long SizeInBytes)
        {
            double ToDisplaySize = 0;
            string FileSizeString;

            // In base alla grandezza del file ne ottiene la dimensione in Kb, MB, GB, TB o B
            if (SizeInBytes < Math.Pow(1024, 2))
            {
                ToDisplaySize = Math.Round(Math.Ceiling(SizeInBytes / 1024d), 0);
                FileSizeString = string.Format("{0} Kb", ToDisplaySize.ToString());
            } else if (SizeInBytes < Math.Pow(1024, 3))
            {
                ToDisplaySize = Math.Round(Math.Ceiling(SizeInBytes / Math.Pow(1024, 2)), 0);
                FileSizeString = string.Format("{0} MB", ToDisplaySize.ToString());
            } else if (SizeInBytes < Math.Pow(1024, 4))
            {
                ToDisplaySize = Math.Round(Math.Ceiling(SizeInBytes / Math.Pow(1024, 3)), 0);
                FileSizeString = string.Format("{0} GB", ToDisplaySize.ToString());
            } else if (SizeInBytes < Math.Pow(1024, 5))
            {
                ToDisplaySize = Math.Round(Math.Ceiling(SizeInBytes / Math.Pow(1024, 4)), 0);
                FileSizeString = string.Format("{0} TB", ToDisplaySize.ToString());
            }
            else
            {
                FileSizeString = string.Format("{0} B", SizeInBytes.ToString());
            }
            return FileSizeString;
        }

        /// <summary>
        /// These message boxes take the caption of the form that contains the control.
        /// </summary>
        private void ShowInfoMessage(string msg)
        {
            MessageBox.Show(msg, GetParentForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ShowAlertMessage(string msg)
        {
            MessageBox.Show(msg, GetParentForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void ShowErrorMessage(string msg)
        {
            MessageBox.Show(msg, GetParentForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The exception message goes on a second line under the given text.
        /// </summary>
        private void ShowErrorMessage(string msg, Exception ex)
        {
            MessageBox.Show(string.Format("{0}\n{1}", msg, ex.Message), GetParentForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Prompts in a loop until a folder is created or the user cancels. A null answer from
        /// InputBox cancels, and an invalid name shows a warning and prompts again. For an existing
        /// folder, Yes deletes it with all its contents and then creates an empty one, No prompts
        /// again, and any other answer cancels. Exceptions are reported through ErrorRaising,
        /// followed by a reload.
        /// </summary>
        private void StartNewFolderCreation()
        {
            NewFolderCreationStarted = true;
            try
            {
                // Mostra una input box.
                bool NewFolderOK = false;

                while (!NewFolderOK)
                {
                    string NewFolderName = InputBox.Show("Inserire il nome della nuova cartella:", "Creazione cartella");
                    if (NewFolderName == null)
                    {
                        // Annulla l'operazione.
                        return;
                    }
                    else if (!DirectoriesUtils.CheckNameValidity(NewFolderName))
                    {
                        // Mostra un avviso.
                        string ErrMsg = "I nomi dei file non possono contenere i seguenti caratteri:\n\\ / : * ? \" < > |";
                        MessageBox.Show(ErrMsg, "Creazione cartella", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        // Mostra un avviso di sostituzione nel caso in cui esista già una
                        // cartella con lo stesso nome.

                        DirectoryInfo NewFolder = new DirectoryInfo(PathsUtils.CombineWinPath(CurrentPath, NewFolderName));

                        if (NewFolder.Exists)
                        {
                            string ConfirmSubstitutionMsg = string.Format("La destinazione contiene già una cartella con il nome '{0}'.\n", NewFolderName) + "Sostituire la cartella esistente con la nuova?";
                            DialogResult CnfSubstResult = MessageBox.Show(ConfirmSubstitutionMsg, "Creazione cartella", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                            switch (CnfSubstResult)
                            {
                                case DialogResult.No:
                                    // Ricomincia la routine di inserimento nome.
                                    continue;

                                case DialogResult.Yes:
                                    // Elimina la cartella esistente e continua.
                                    NewFolder.Delete(true);
                                    // Refreshes the DirectoryInfo's cached state after the delete,
                                    // before Create runs on the same object.
                                    NewFolder.Refresh();
                                    break;

                                default:
                                    // Annulla l'operazione.
                                    return;
                            }
                        }
                        NewFolder.Create();
                        // Reloading through LoadPath makes the new folder appear in the list.
                        Reload();
                        NewFolderOK = true;
                    }
                }
            }
            catch (Exception ex)
            {
                FSBrowserRaisedErrorEventArgs RaisedErrorEvArgs = new FSBrowserRaisedErrorEventArgs(ex.Message, ex);
                ErrorRaising.Invoke(this, RaisedErrorEvArgs);
                if (!RaisedErrorEvArgs.CancelMessage)
                {
                    ShowErrorMessage("Impossibile creare la cartella a causa di un errore imprevisto", ex);
                }
                Reload();
            }
            finally
            {
                // Cleared in finally, so the flag drops on cancel, success or error alike.
                NewFolderCreationStarted = false;
            }
        }

        private void RolbackNewFolderCreation()
        {
            Reload();
        }

        /// <summary>
        /// Acts only when exactly one file is selected; folders and multiple selections are
        /// ignored.
        /// </summary>
        private void ShowSelectedFileProperties()
        {
            if (MainListView.SelectedItems.Count != 1)
            {
                return;
            }
            if (MainListView.SelectedItems[0].Tag is DirectoryInfo)
            {
                return;
            }
            string FullPath = ((FileInfo)MainListView.SelectedItems[0].Tag).FullName;
            FilesUtils.ShowFilePropertiesWindow(FullPath);
        }

        /// <summary>
        /// Only raises the flag that makes the CurrentPath and Filter setters skip loading.
        /// </summary>
        public void BeginInit()
        {
            InitializationInProgress = true;
        }

        /// <summary>
        /// Only clears the flag; it loads no folder by itself.
        /// </summary>
        public void EndInit()
        {
            InitializationInProgress = false;
        }

        /// <summary>
        /// Walks up the Parent chain and stops at the first Form; used for message box captions.
        /// </summary>
        private Form GetParentForm()
        {
            Form FormAncestor = null;
            Control ParentOfControl = this.Parent;
            while (FormAncestor == null)
            {
                if (ParentOfControl is Form)
                {
                    FormAncestor = (Form)ParentOfControl;
                }
                else
                {
                    ParentOfControl = ParentOfControl.Parent;
                }
            }
            return FormAncestor;
        }
        #endregion

        #region EVENTS IMPLEMENTATION

        /// <summary>
        /// Builds the columns and then enables the UI handlers and property-triggered loading. No
        /// folder is loaded here, so the list stays empty until CurrentPath, Filter, Reload or
        /// LoadPath is used.
        /// </summary>
        private void FileSystemBrowser_Load(object sender, EventArgs e)
        {
            BeginInit();
            InitList();
            this.Refresh();
            EventsSuspended = false;

            InitializationInProgress = false;
            EndInit();
        }

        /// <summary>
        /// Hit-tests the click point, so double-clicks on blank space or untagged items do nothing.
        /// A folder is refreshed and opened as a new navigation. For a file, the event carries
        /// every selected item, not only the clicked one.
        /// </summary>
        private void MainListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }
            ListViewHitTestInfo MouseLocInfo = MainListView.HitTest(e.Location);
            if (MouseLocInfo == null || MouseLocInfo.Item == null || MouseLocInfo.Item.Tag == null)
            {
                return;
            }
            if (MouseLocInfo.Item.Tag is DirectoryInfo)
            {
                DirectoryInfo d = (DirectoryInfo)MouseLocInfo.Item.Tag;
                d.Refresh();
                LoadPath(d.FullName);
            }
            else
            {
                List<FileSystemInfo> SelectedFSInfos = new List<FileSystemInfo>();
                foreach (ListViewItem item in MainListView.SelectedItems)
                {
                    SelectedFSInfos.Add((FileSystemInfo)item.Tag);
                }
                SelectedItemsChangedAfterDoubleClick.Invoke(this, new FSBrowserSelectionChangedEventArgs(SelectedFSInfos.ToArray()));
            }
        }

        /// <summary>
        /// Only Enter with a selection counts, and the first selected item decides: a folder is
        /// opened, otherwise all selected items are passed to SelectedItemsChangedAfterEnter.
        /// </summary>
        private void MainListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter || MainListView.SelectedItems.Count == 0)
            {
                return;
            }
            if (MainListView.SelectedItems[0].Tag is DirectoryInfo)
            {
                DirectoryInfo d = (DirectoryInfo)MainListView.SelectedItems[0].Tag;
                d.Refresh();
                LoadPath(d.FullName);
            }
            else
            {
                List<FileSystemInfo> SelectedFSInfos = new List<FileSystemInfo>();
                foreach (ListViewItem item in MainListView.SelectedItems)
                {
                    SelectedFSInfos.Add((FileSystemInfo)item.Tag);
                }
                SelectedItemsChangedAfterEnter.Invoke(this, new FSBrowserSelectionChangedEventArgs(SelectedFSInfos.ToArray()));
            }
        }

        /// <summary>
        /// Raised without data; subscribers read the selection through GetSelectedItems.
        /// </summary>
        private void MainListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }
            SelectedItemsChanged.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Enables menu items by selection count. With none, Refresh and New folder are enabled;
        /// with one, Refresh, Cut, Copy and Properties; with more, only Refresh. Paste is never
        /// enabled here.
        /// </summary>
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }
            ListView lv = MainListView;
            if (lv.SelectedItems.Count == 0)
            {
                RefreshMenuItem.Enabled = true;
                CutMenuItem.Enabled = false;
                CopyMenuItem.Enabled = false;
                PasteMenuItem.Enabled = false;
                NewFolderMenuItem.Enabled = true;
                ShowPropertiesMenuItem.Enabled = false;
            }
            else if (lv.SelectedItems.Count == 1)
            {
                RefreshMenuItem.Enabled = true;
                CutMenuItem.Enabled = true;
                CopyMenuItem.Enabled = true;
                PasteMenuItem.Enabled = false;
                NewFolderMenuItem.Enabled = false;
                ShowPropertiesMenuItem.Enabled = true;
            }
            else if (lv.SelectedItems.Count > 1)
            {
                RefreshMenuItem.Enabled = true;
                CutMenuItem.Enabled = false;
                CopyMenuItem.Enabled = false;
                PasteMenuItem.Enabled = false;
                NewFolderMenuItem.Enabled = false;
                ShowPropertiesMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Reloads the shown folder through Reload, which is a normal load and may add a history
        /// entry.
        /// </summary>
        private void RefreshMenuItem_Click(object sender, EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }
            Reload();
        }

        /// <summary>
        /// Delegates to ShowSelectedFileProperties, which ignores folders and multiple selections.
        /// </summary>
        private void ShowPropertiesMenuItem_Click(object sender, EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }
            ShowSelectedFileProperties();
        }

        /// <summary>
        /// Starts the prompt loop for a new folder inside the shown path.
        /// </summary>
        private void NewFolderMenuItem_Click(object sender, EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }
            StartNewFolderCreation();
        }

        #endregion
    }
}
