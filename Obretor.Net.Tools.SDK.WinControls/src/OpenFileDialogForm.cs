using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs
{
    /// <summary>
    /// Open-file dialog built on FileSystemBrowser. After DialogResult.OK, FileName holds the first
    /// chosen file and FileNames holds all of them, as full paths.
    /// </summary>
    class OpenFileDialogForm : global::System.Windows.Forms.Form
    {
        public delegate void ErrorRaisingHandler(object sender, FileSystemBrowser.FSBrowserRaisedErrorEventArgs args);
        /// <summary>
        /// Starts with an empty handler, so it is raised without a null check.
        /// </summary>
        public event ErrorRaisingHandler ErrorRaising = delegate { };

        private global::System.String[] _FileNames;
        private global::System.Int32 _FilterIndex;
        private global::System.Boolean InitializationInProgress = true;
        /// <summary>
        /// True from construction until the end of Load. The button, combo, form key and browser
        /// status handlers return early while it is set, so the path and filter that Load applies
        /// do not trigger them.
        /// </summary>
        private global::System.Boolean EventsSuspended = true;
        private global::System.String _FileName = String.Empty;
        protected global::System.Boolean _CheckPathExists = true;
        protected global::System.String _DefaultExt = String.Empty;
        private global::System.String _Filter = String.Empty;

        private global::System.ComponentModel.IContainer components = null;

        protected global::System.Windows.Forms.ComboBox FileNamesField;
        protected global::System.Windows.Forms.Button OkButton;
        private global::System.Windows.Forms.Button CloseButton;
        private global::System.Windows.Forms.Label FileNameLabel;
        private global::System.Windows.Forms.Panel panel1;
        private global::System.Windows.Forms.ComboBox FiltersCombo;
        private global::System.Windows.Forms.Button PreviousButton;
        private global::System.Windows.Forms.Button NextButton;
        private global::System.Windows.Forms.Button ParentButton;
        private global::System.Windows.Forms.Button RefreshButton;
        protected FileSystemBrowser FSBrowser;
        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private global::System.Windows.Forms.Panel panel2;
        private global::System.Windows.Forms.TextBox FolderPathField;

        public OpenFileDialogForm()
        {
            InitializeComponent();
        }

        public global::System.String InitialDirectory
        {
            get
            {
                return FSBrowser.InitialDirectory;
            }
            set
            {
                FSBrowser.InitialDirectory = value;
            }
        }
        public global::System.String Title
        {
            get
            {
                return Text;
            }
            set
            {
                Text = value;
            }
        }
        /// <summary>
        /// Never returns null: a null value reads back as an empty string.
        /// </summary>
        public global::System.String FileName 
        {
            get 
            {
                if (_FileName == null)
                {
                    _FileName = String.Empty;
                }
                return _FileName;
            }
            set 
            {
                _FileName = value;
            }
        }
        /// <summary>
        /// Never returns null: a null value reads back as an empty array.
        /// </summary>
        public global::System.String[] FileNames
        {
            get
            {
                if (_FileNames == null)
                {
                    _FileNames = new String[] { };
                }
                return _FileNames;
            }
            set
            {
                _FileNames = value;
            }
        }
        /// <summary>
        /// Zero-based index into the filter pairs. Negative values throw here. Values past the last
        /// filter are only reset to 0 when the form loads.
        /// </summary>
        public global::System.Int32 FilterIndex
        {
            get
            {
                return _FilterIndex;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("La proprietà FilterIndex non può essere inferiore a 0");
                }
                _FilterIndex = value;
            }
        }
        /// <summary>
        /// The getter returns the value trimmed of spaces and outer pipes, so " |Text|*.txt| "
        /// reads back as "Text|*.txt". Setting it selects the first filter, if any, and FilterIndex
        /// applies only at Load. A null value throws.
        /// </summary>
        public global::System.String Filter
        {
            get
            {
                return _Filter;
            }
            set
            {
                InitializeFiltersList(value);
                FSBrowser.Filter = FiltersCombo.SelectedItem == null ? String.Empty : ((FileSystemDialogFilesFilter)FiltersCombo.SelectedItem).Filter;
            }
        }
        public global::System.Boolean MultiSelect
        {
            get
            {
                return FSBrowser.MultiSelect;
            }
            set
            {
                FSBrowser.MultiSelect = value;
            }
        }

        private void InitializeFiltersList(global::System.String value)
        {
            // Parts alternate description and pattern, so "Text|*.txt|All|*.*" gives two filters.
            // An odd count throws before the list is cleared, so the previous filters stay.
            global::System.String FilterModified = value.Trim().Trim(new Char[] { '|' });
            // An empty filter, the default, clears the list.
            global::System.String[] FilterValues = FilterModified == String.Empty ? new String[0] : FilterModified.Split(new Char[] { '|' });
            if (FilterValues.Length % 2 != 0)
            {
                throw new ArgumentException("La stringa di filtro fornita non è valida.");
            }

            FiltersCombo.Items.Clear();

            for (int i = 0; i <= FilterValues.Length - 1; i += 2)
            {
                FiltersCombo.Items.Add(new FileSystemDialogFilesFilter(FilterValues[i], FilterValues[i + 1]));
            }

            if (FiltersCombo.Items.Count > 0)
            {
                // Once Load has finished, this raises SelectedIndexChanged, which reloads the
                // browser with the new filter.
                FiltersCombo.SelectedIndex = 0;
            }

            _Filter = value.Trim().Trim(new Char[] { '|' });
        }
        private void BeginInit()
        {
            InitializationInProgress = true;

            FSBrowser.BeginInit();
        }
        private void EndInit()
        {
            InitializationInProgress = false;

            FSBrowser.EndInit();
        }
        /// <summary>
        /// A single entry naming an existing folder opens that folder and keeps the dialog open.
        /// Otherwise every entry must be an existing file, with relative entries resolved against
        /// the current folder. The first failure shows a message and leaves the dialog open.
        /// </summary>
        protected virtual void GotoSelectedPathAndCloseDialog()
        {
            String InternalMessage = String.Format("Impossibile accedere al percroso: {0}", FileNamesField.Text);
            String Message = "Il percorso specificato non è un percorso valido";
            try
            {
                String[] Paths = SplitPathsList(FileNamesField.Text);
                if (Paths.Length == 0)
                {
                    ShowErrorMessage(Message, InternalMessage, new Exception(InternalMessage), MessageBoxIcon.Asterisk);
                    return;
                }

                String FolderPath;
                if (Paths.Length == 1)
                {
                    String FileName = Paths[0];
                    if (System.IO.Path.IsPathRooted(FileName))
                    {
                        FolderPath = FileName;
                    }
                    else
                    {
                        FolderPath = Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(FSBrowser.CurrentPath, FileName);
                    }

                    // Folders are only followed for a single entry. In a list, a folder fails the
                    // File.Exists check below.
                    if (Directory.Exists(FolderPath))
                    {
                        LoadPath(FolderPath);
                        return;
                    }
                }

                List<String> FinalPaths = new List<String>();
                List<String> FinalFile = new List<String>();

                foreach (String Path in Paths)
                {
                    if (Path.IsEmpty())
                    {
                        ShowErrorMessage(Message, InternalMessage, new Exception(InternalMessage), MessageBoxIcon.Asterisk);
                        return;
                    }
                    if (System.IO.Path.IsPathRooted(Path))
                    {
                        FinalPaths.Add(Path);
                    }
                    else
                    {
                        FinalPaths.Add(Obretor.Net.Tools.SDK.Core.PathsUtils.CombineWinPath(FSBrowser.CurrentPath, Path));
                    }
                }

                foreach (String Path in FinalPaths)
                {
                    if (!File.Exists(Path))
                    {
                        ShowErrorMessage(Message, InternalMessage, new Exception(InternalMessage), MessageBoxIcon.Asterisk);
                        return;
                    }
                    FinalFile.Add(Path);
                }

                if (FinalFile.Count == 0)
                {
                    ShowErrorMessage(Message, InternalMessage, new Exception(InternalMessage), MessageBoxIcon.Asterisk);
                    return;
                }

                FileNames = FinalFile.ToArray();
                FileName = FinalFile[0];

                // DialogResult is set before Close so the caller sees OK.
                DialogResult = DialogResult.OK;

                Close();
            }
            catch (Exception ex)
            {
                // Exceptions from the path checks, such as invalid path characters, are shown as a
                // message instead of propagating.
                ShowErrorMessage("Impossibile utilizzare il file selezionato a causa di un errore imprevisto", InternalMessage, ex, MessageBoxIcon.Error);
                return;
            }
        }
        /// <summary>
        /// A quote closes the current name, and text outside quotes starts a name that runs to the
        /// next quote, spaces included, so an unquoted my file.txt stays one name. For "a.txt"
        /// "b.txt", the space between the names becomes a name of its own that trims to empty, so
        /// the result is a.txt and b.txt once empties are dropped.
        /// </summary>
        private String[] SplitPathsList(String value)
        {
            if (value.IsEmpty())
            {
                return new String[] { };
            }

            List<String> ToReturn = new List<String>();
            StringBuilder CurrentPath = new StringBuilder();
            Boolean IsInsideQuotes = false;
            foreach (Char c in value.ToCharArray())
            {
                if (c == '"' && !IsInsideQuotes)
                {
                    IsInsideQuotes = true;
                }
                else if (c == '"' && IsInsideQuotes)
                {
                    IsInsideQuotes = false;
                    ToReturn.Add(CurrentPath.ToString().Trim());

                    CurrentPath = new StringBuilder();
                }
                else if (c != '"' && !IsInsideQuotes)
                {
                    IsInsideQuotes = true;
                    CurrentPath.Append(c);
                }
                else
                {
                    CurrentPath.Append(c);
                }
            }

            if (CurrentPath.Length > 0)
            {
                ToReturn.Add(CurrentPath.ToString().Trim());
            }

            // Walks backwards so RemoveAt does not shift entries not yet checked.
            for (Int32 i = ToReturn.Count - 1; i >= 0; i--)
            {
                if (ToReturn[i].IsEmpty())
                {
                    ToReturn.RemoveAt(i);
                }
            }

            return ToReturn.ToArray();
        }
        /// <summary>
        /// On failure the folder field gets focus with the caret at its end, so the typed path can
        /// be corrected.
        /// </summary>
        protected void LoadPath(String Path)
        {
            if (!FSBrowser.LoadPath(Path))
            {
                FolderPathField.Focus();
                if (FolderPathField.Text.Length > 0)
                {
                    FolderPathField.Select(FolderPathField.Text.Length, 0);
                }
            }
            else
            {
                FSBrowser.Focus();
            }
        }
        /// <summary>
        /// ErrorRaising is raised first, and a handler that sets CancelMessage suppresses the
        /// message box. The box is titled with the form's caption.
        /// </summary>
        protected void ShowErrorMessage(String message, String internalMessage, Exception ex, MessageBoxIcon icon)
        {
            FileSystemBrowser.FSBrowserRaisedErrorEventArgs Args = new FileSystemBrowser.FSBrowserRaisedErrorEventArgs(internalMessage, ex);
            ErrorRaising(this, Args);

            if (!Args.CancelMessage)
            {
                MessageBox.Show(message, Text, MessageBoxButtons.OK, icon);
            }
        }

        /// <summary>
        /// The start folder and filter are applied while events are suspended. Reload runs only
        /// after EventsSuspended is cleared, so the events it raises update the buttons and fields.
        /// </summary>
        private void OpenFileDialogForm_Load(global::System.Object sender, global::System.EventArgs e)
        {
            BeginInit();

            // Clears any result left from an earlier showing of the same instance.
            DialogResult = DialogResult.None;

            // Falls back to the Desktop, then to MyComputer, when InitialDirectory does not exist.
            if (Directory.Exists(InitialDirectory))
            {
                FSBrowser.CurrentPath = InitialDirectory;
            }
            else if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)))
            {
                FSBrowser.CurrentPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
            else
            {
                FSBrowser.CurrentPath = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            }

            // An out-of-range index selects the first filter, so 3 with two filters becomes 0.
            if (FilterIndex < 0 || FilterIndex > FiltersCombo.Items.Count - 1)
            {
                _FilterIndex = 0;
            }
            if (FiltersCombo.Items.Count == 0)
            {
                FiltersCombo.SelectedIndex = -1;
            }
            else
            {
                FiltersCombo.SelectedIndex = _FilterIndex;
            }

            // Set directly because FiltersCombo_SelectedIndexChanged ignores the selection made
            // above while events are suspended.
            FSBrowser.Filter = FiltersCombo.SelectedItem == null ? String.Empty : ((FileSystemDialogFilesFilter)FiltersCombo.SelectedItem).Filter;
            
            EndInit();

            EventsSuspended = false;

            FSBrowser.Reload();
        }
        private void PreviousButton_Click(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            FSBrowser.GotoPreviousPath();
        }
        private void NextButton_Click(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            FSBrowser.GotoNextPath();
        }
        private void ParentButton_Click(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            FSBrowser.GotoParentPath();
        }
        private void RefreshButton_Click(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            FSBrowser.Reload();
        }
        private void CancelButton_Click(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            DialogResult = DialogResult.Cancel;

            Close();
        }
        private void OkButton_Click(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            GotoSelectedPathAndCloseDialog();
        }
        private void FSBrowser_NextHistoryPathEndReached(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            NextButton.Enabled = false;
        }
        private void FSBrowser_ParentPathEndReached(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            ParentButton.Enabled = false;
        }
        private void FSBrowser_PreviousHistoryPathEndReached(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            PreviousButton.Enabled = false;
        }
        /// <summary>
        /// Navigating clears the file name field and the stored results, so a selection from the
        /// previous folder does not carry over.
        /// </summary>
        private void FSBrowser_CurrentPathChanged(global::System.Object sender, FileSystemBrowser.FSBrowserStatusChangedEventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            FileSystemBrowser.FSBrowserStatus Status = e.Status;

            // Previous needs an earlier history entry, and Next needs one after the current index.
            PreviousButton.Enabled = Status.CurrentHistoryIndex > 0;
            NextButton.Enabled = Status.CurrentHistoryIndex < Status.PathsHistoryUpperBound;

            // Parent stays disabled for a missing folder or one without a parent, such as a drive
            // root.
            DirectoryInfo NewDirectory = new DirectoryInfo(Status.CurrentPath);
            if (NewDirectory.Exists && NewDirectory.Parent != null)
            {
                ParentButton.Enabled = true;
            }
            else
            {
                ParentButton.Enabled = false;
            }

            FolderPathField.Text = NewDirectory.FullName;
            FileNamesField.Text = String.Empty;

            _FileName = String.Empty;
            _FileNames = null;
        }
        /// <summary>
        /// Only files count, and selected folders are ignored. One file shows as its bare name,
        /// several as "a.txt" "b.txt", the form that SplitPathsList reads back. FileNames gets full
        /// paths in selection order, and FileName gets the first.
        /// </summary>
        private void FSBrowser_SelectedItemsChanged(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            FileSystemInfo[] SelectedItems = FSBrowser.GetSelectedItems();
            List<FileInfo> SelectedFileInfoItems = new List<FileInfo>();
            
            if (SelectedItems != null)
            {
                foreach (FileSystemInfo Item in SelectedItems)
                {
                    if (Item is FileInfo)
                    {
                        SelectedFileInfoItems.Add((FileInfo)Item);
                    }
                }
            }
            if (SelectedFileInfoItems == null || SelectedFileInfoItems.Count == 0)
            {
                FileNamesField.Text = String.Empty;

                _FileName = String.Empty;
                _FileNames = null;

                return;
            }

            StringBuilder ConcatenatedNames = new StringBuilder();
            for (Int32 i = 0; i <= SelectedFileInfoItems.Count - 1; i++)
            {
                FileInfo Item = SelectedFileInfoItems[i];
                ConcatenatedNames.AppendFormat("\"{0}\"", Item.Name);
                
                if (i < SelectedFileInfoItems.Count - 1)
                {
                    ConcatenatedNames.Append(" ");
                }
            }

            FileNamesField.Text = SelectedFileInfoItems.Count > 1 ? ConcatenatedNames.ToString() : ConcatenatedNames.ToString().Trim(new Char[] { '"' });

            _FileName = SelectedFileInfoItems[0].FullName;
            
            List<String> FullNames = new List<String>();
            for (Int32 i = 0; i <= SelectedFileInfoItems.Count - 1; i++)
            {
                FullNames.Add(SelectedFileInfoItems[i].FullName);
            }
            _FileNames = FullNames.ToArray();
        }
        private void FSBrowser_MouseDoubleClick(global::System.Object sender, global::System.Windows.Forms.MouseEventArgs e)
        {
            FileSystemInfo[] SelectedItems = FSBrowser.GetSelectedItems();
            if (SelectedItems.Length == 0)
            {
                return;
            }

            GotoSelectedPathAndCloseDialog();
        }
        private void FiltersCombo_SelectedIndexChanged(global::System.Object sender, global::System.EventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            FSBrowser.Filter = FiltersCombo.SelectedItem == null ? String.Empty : ((FileSystemDialogFilesFilter)FiltersCombo.SelectedItem).Filter;

            FSBrowser.Reload();
        }

        /// <summary>
        /// KeyPreview is on, so F5 reaches this handler whichever control has focus.
        /// </summary>
        private void OpenFileDialogForm_KeyDown(global::System.Object sender, global::System.Windows.Forms.KeyEventArgs e)
        {
            if (EventsSuspended)
            {
                return;
            }

            if (e.KeyCode == Keys.F5)
            {
                FSBrowser.Reload();
                e.Handled = true;
                return;
            }

            e.Handled = false;
        }
        private void FolderPathField_KeyDown(global::System.Object sender, global::System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                LoadPath(FolderPathField.Text);
            }
        }
        /// <summary>
        /// Enter confirms the typed names like the OK button.
        /// </summary>
        private void FileNamesField_KeyDown(global::System.Object sender, global::System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                GotoSelectedPathAndCloseDialog();
            }
        }
        #region " FSBROWSER EVENTS HANDLERS "
        private void FSBrowser_SelectedItemsChangedAfterDoubleClick(global::System.Object Sender, FileSystemBrowser.FSBrowserSelectionChangedEventArgs Args)
        {
            if (Args.SelectedItems.Length > 0)
            {
                GotoSelectedPathAndCloseDialog();
            }
        }
        private void FSBrowser_SelectedItemsChangedAfterEnter(global::System.Object Sender, FileSystemBrowser.FSBrowserSelectionChangedEventArgs Args)
        {
            if (Args.SelectedItems.Length > 0)
            {
                GotoSelectedPathAndCloseDialog();
            }
        }
        /// <summary>
        /// Forwards browser errors to this form's subscribers, keeping the browser as sender.
        /// </summary>
        private void FSBrowser_ErrorRaising(global::System.Object Sender, FileSystemBrowser.FSBrowserRaisedErrorEventArgs Args)
        {
            ErrorRaising(Sender, Args);
        }
        #endregion

        protected override void Dispose(global::System.Boolean disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(OpenFileDialogForm));
            this.FileNamesField = new global::System.Windows.Forms.ComboBox();
            this.OkButton = new global::System.Windows.Forms.Button();
            this.CloseButton = new global::System.Windows.Forms.Button();
            this.FileNameLabel = new global::System.Windows.Forms.Label();
            this.panel1 = new global::System.Windows.Forms.Panel();
            this.FiltersCombo = new global::System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1 = new global::System.Windows.Forms.TableLayoutPanel();
            this.RefreshButton = new global::System.Windows.Forms.Button();
            this.panel2 = new global::System.Windows.Forms.Panel();
            this.FolderPathField = new global::System.Windows.Forms.TextBox();
            this.ParentButton = new global::System.Windows.Forms.Button();
            this.NextButton = new global::System.Windows.Forms.Button();
            this.PreviousButton = new global::System.Windows.Forms.Button();
            this.FSBrowser = new FileSystemBrowser();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // FileNamesField
            // 
            this.FileNamesField.Anchor = ((global::System.Windows.Forms.AnchorStyles)(((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.FileNamesField.FormattingEnabled = true;
            this.FileNamesField.Location = new global::System.Drawing.Point(72, 9);
            this.FileNamesField.Name = "FileNamesField";
            this.FileNamesField.Size = new global::System.Drawing.Size(280, 21);
            this.FileNamesField.TabIndex = 1;
            this.FileNamesField.KeyDown += new global::System.Windows.Forms.KeyEventHandler(this.FileNamesField_KeyDown);
            // 
            // OkButton
            // 
            this.OkButton.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Right)));
            this.OkButton.Location = new global::System.Drawing.Point(358, 38);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new global::System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 3;
            this.OkButton.Text = "Apri";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new global::System.EventHandler(this.OkButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new global::System.Drawing.Point(439, 38);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new global::System.Drawing.Size(75, 23);
            this.CloseButton.TabIndex = 4;
            this.CloseButton.Text = "Annulla";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new global::System.EventHandler(this.CancelButton_Click);
            // 
            // FileNameLabel
            // 
            this.FileNameLabel.Location = new global::System.Drawing.Point(9, 9);
            this.FileNameLabel.Name = "FileNameLabel";
            this.FileNameLabel.Size = new global::System.Drawing.Size(69, 21);
            this.FileNameLabel.TabIndex = 5;
            this.FileNameLabel.Text = "Nome file:";
            this.FileNameLabel.TextAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.FiltersCombo);
            this.panel1.Controls.Add(this.FileNamesField);
            this.panel1.Controls.Add(this.FileNameLabel);
            this.panel1.Controls.Add(this.CloseButton);
            this.panel1.Controls.Add(this.OkButton);
            this.panel1.Dock = global::System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new global::System.Drawing.Point(0, 258);
            this.panel1.Name = "panel1";
            this.panel1.Size = new global::System.Drawing.Size(521, 70);
            this.panel1.TabIndex = 6;
            // 
            // FiltersCombo
            // 
            this.FiltersCombo.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Right)));
            this.FiltersCombo.DisplayMember = "Description";
            this.FiltersCombo.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FiltersCombo.FormattingEnabled = true;
            this.FiltersCombo.Location = new global::System.Drawing.Point(358, 10);
            this.FiltersCombo.Name = "FiltersCombo";
            this.FiltersCombo.Size = new global::System.Drawing.Size(156, 21);
            this.FiltersCombo.TabIndex = 6;
            this.FiltersCombo.SelectedIndexChanged += new global::System.EventHandler(this.FiltersCombo_SelectedIndexChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.RefreshButton, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.ParentButton, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.NextButton, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.PreviousButton, 0, 0);
            this.tableLayoutPanel1.Dock = global::System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new global::System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new global::System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new global::System.Drawing.Size(521, 28);
            this.tableLayoutPanel1.TabIndex = 12;
            // 
            // RefreshButton
            // 
            this.RefreshButton.FlatAppearance.BorderSize = 0;
            this.RefreshButton.FlatStyle = global::System.Windows.Forms.FlatStyle.Flat;
            this.RefreshButton.Image = global::Obretor.Net.Tools.SDK.WinControls.Properties.Resources.search_16;
            this.RefreshButton.Location = new global::System.Drawing.Point(487, 3);
            this.RefreshButton.Name = "RefreshButton";
            this.RefreshButton.Size = new global::System.Drawing.Size(31, 21);
            this.RefreshButton.TabIndex = 13;
            this.RefreshButton.UseVisualStyleBackColor = true;
            this.RefreshButton.Click += new global::System.EventHandler(this.RefreshButton_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = global::System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.FolderPathField);
            this.panel2.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new global::System.Drawing.Point(114, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new global::System.Drawing.Size(367, 22);
            this.panel2.TabIndex = 11;
            // 
            // FolderPathField
            // 
            this.FolderPathField.Anchor = ((global::System.Windows.Forms.AnchorStyles)(((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.FolderPathField.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.FolderPathField.Location = new global::System.Drawing.Point(2, 1);
            this.FolderPathField.Name = "FolderPathField";
            this.FolderPathField.Size = new global::System.Drawing.Size(365, 20);
            this.FolderPathField.TabIndex = 13;
            this.FolderPathField.WordWrap = false;
            this.FolderPathField.KeyDown += new global::System.Windows.Forms.KeyEventHandler(this.FolderPathField_KeyDown);
            // 
            // ParentButton
            // 
            this.ParentButton.FlatAppearance.BorderSize = 0;
            this.ParentButton.FlatStyle = global::System.Windows.Forms.FlatStyle.Flat;
            this.ParentButton.Image = ((global::System.Drawing.Image)(resources.GetObject("ParentButton.Image")));
            this.ParentButton.Location = new global::System.Drawing.Point(77, 2);
            this.ParentButton.Margin = new global::System.Windows.Forms.Padding(3, 2, 3, 3);
            this.ParentButton.Name = "ParentButton";
            this.ParentButton.Size = new global::System.Drawing.Size(31, 22);
            this.ParentButton.TabIndex = 11;
            this.ParentButton.UseVisualStyleBackColor = true;
            this.ParentButton.Click += new global::System.EventHandler(this.ParentButton_Click);
            // 
            // NextButton
            // 
            this.NextButton.Enabled = false;
            this.NextButton.FlatAppearance.BorderSize = 0;
            this.NextButton.FlatStyle = global::System.Windows.Forms.FlatStyle.Flat;
            this.NextButton.Image = ((global::System.Drawing.Image)(resources.GetObject("NextButton.Image")));
            this.NextButton.Location = new global::System.Drawing.Point(40, 3);
            this.NextButton.Name = "NextButton";
            this.NextButton.Size = new global::System.Drawing.Size(31, 21);
            this.NextButton.TabIndex = 10;
            this.NextButton.UseVisualStyleBackColor = true;
            this.NextButton.Click += new global::System.EventHandler(this.NextButton_Click);
            // 
            // PreviousButton
            // 
            this.PreviousButton.Enabled = false;
            this.PreviousButton.FlatAppearance.BorderSize = 0;
            this.PreviousButton.FlatStyle = global::System.Windows.Forms.FlatStyle.Flat;
            this.PreviousButton.Image = ((global::System.Drawing.Image)(resources.GetObject("PreviousButton.Image")));
            this.PreviousButton.Location = new global::System.Drawing.Point(3, 3);
            this.PreviousButton.Name = "PreviousButton";
            this.PreviousButton.Size = new global::System.Drawing.Size(31, 21);
            this.PreviousButton.TabIndex = 9;
            this.PreviousButton.UseVisualStyleBackColor = true;
            this.PreviousButton.Click += new global::System.EventHandler(this.PreviousButton_Click);
            // 
            // FSBrowser
            // 
            this.FSBrowser.CurrentPath = "C:\\Users\\jdoe\\Desktop";
            this.FSBrowser.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.FSBrowser.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.FSBrowser.Filter = "";
            this.FSBrowser.InitialDirectory = "C:\\Users\\jdoe\\Desktop";
            this.FSBrowser.Location = new global::System.Drawing.Point(0, 28);
            this.FSBrowser.MultiSelect = false;
            this.FSBrowser.Name = "FSBrowser";
            this.FSBrowser.Padding = new global::System.Windows.Forms.Padding(6, 0, 6, 0);
            this.FSBrowser.Size = new global::System.Drawing.Size(521, 230);
            this.FSBrowser.TabIndex = 11;
            this.FSBrowser.CurrentPathChanged += new FileSystemBrowser.CurrentPathChangedHandler(this.FSBrowser_CurrentPathChanged);
            this.FSBrowser.PreviousHistoryPathEndReached += new global::System.EventHandler(this.FSBrowser_PreviousHistoryPathEndReached);
            this.FSBrowser.NextHistoryPathEndReached += new global::System.EventHandler(this.FSBrowser_NextHistoryPathEndReached);
            this.FSBrowser.ParentPathEndReached += new global::System.EventHandler(this.FSBrowser_ParentPathEndReached);
            this.FSBrowser.SelectedItemsChanged += new global::System.EventHandler(this.FSBrowser_SelectedItemsChanged);
            this.FSBrowser.SelectedItemsChangedAfterDoubleClick += new FileSystemBrowser.SelectedItemsChangedAfterDoubleClickHandler(this.FSBrowser_SelectedItemsChangedAfterDoubleClick);
            this.FSBrowser.SelectedItemsChangedAfterEnter += new FileSystemBrowser.SelectedItemsChangedAfterEnterHandler(this.FSBrowser_SelectedItemsChangedAfterEnter);
            this.FSBrowser.ErrorRaising += new FileSystemBrowser.ErrorRaisingHandler(this.FSBrowser_ErrorRaising);
            this.FSBrowser.MouseDoubleClick += new MouseEventHandler(FSBrowser_MouseDoubleClick);
            // 
            // OpenFileDialogForm
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CloseButton;
            this.ClientSize = new global::System.Drawing.Size(521, 328);
            this.Controls.Add(this.FSBrowser);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new global::System.Drawing.Size(410, 295);
            this.Name = "OpenFileDialogForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Finestra di selezione file";
            this.Load += new global::System.EventHandler(this.OpenFileDialogForm_Load);
            this.KeyDown += new global::System.Windows.Forms.KeyEventHandler(this.OpenFileDialogForm_KeyDown);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

    }
}
