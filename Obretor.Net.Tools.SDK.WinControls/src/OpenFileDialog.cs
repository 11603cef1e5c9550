using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs
{
    /// <summary>
    /// Проводник для выбора существующих файлов из файловой системы.
    /// </summary>
    public class OpenFileDialog : Component
    {
        /// <summary>
        /// Этот метод вызывается при возникновении ошибки при работе файлового диалога.
        /// </summary>
        /// <param name="sender">Объект, формировавший ошибку.</param>
        /// <param name="args">Параметры события</param>
        public delegate void ErrorRaisingHandler(object sender, FileSystemBrowser.FSBrowserRaisedErrorEventArgs args);

        private OpenFileDialogForm _dialog;

        private IContainer components;

        /// <summary />
        public OpenFileDialog()
        {
            InitializeComponent();
        }

        /// <summary />
        public OpenFileDialog(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Этот метод вызывается при возникновении ошибки при работе файлового диалога.
        /// Starts as an empty handler so the event can be raised without a null check, even when no
        /// subscriber is attached.
        /// </summary>
        public event ErrorRaisingHandler ErrorRaising = delegate { };

        /// <summary>
        /// Возвращает диалоговое окно для использования.
        /// </summary>
        private OpenFileDialogForm dialog
        {
            get
            {
                // The form is created lazily on first use, so every property read or write below
                // creates it if it does not exist yet.
                if (_dialog == null)
                {
                    _dialog = new OpenFileDialogForm();
                    // Forwards the form's errors to this component's subscribers. It is wired only
                    // once, together with creating the form, so handlers are never attached twice.
                    _dialog.ErrorRaising += new OpenFileDialogForm.ErrorRaisingHandler(this.dialog_ErrorRaising);
                }
                return _dialog;
            }
        }

        /// <summary>
        /// Возвращает или задает путь, выбранный изначально в приложении.
        /// </summary>
        [Description("Gets or sets the initial directory displayed by the file dialog box.")]
        public string InitialDirectory
        {
            get
            {
                // Values are not cached here; the form holds the state, so settings persist
                // between successive ShowDialog calls on the same instance.
                return dialog.InitialDirectory;
            }
            set
            {
                dialog.InitialDirectory = value;
            }
        }

        /// <summary>
        /// Возвращает или задает заголовок диалогового окна.
        /// </summary>
        [Category("File Dialog")]
        [Description("Gets or sets file dialog title.")]
        public string Title
        {
            get
            {
                return dialog.Title;
            }
            set
            {
                dialog.Title = value;
            }
        }

        /// <summary>
        /// Возвращает или задает имя выбранного изначально файла.
        /// </summary>
        [Category("File Dialog")]
        [Description("Gets or sets a string containing the file name selected in the file dialog box.")]
        public string FileName
        {
            get
            {
                return dialog.FileName;
            }
            set
            {
                dialog.FileName = value;
            }
        }

        /// <summary>
        /// Возвращает массив, содержащий имена файлов, выбранные пользователем в диалоговом окне.
        /// </summary>
        [Category("File Dialog")]
        [Description("Gets an array containing the full paths of all files selected in the dialog box.")]
        public string[] FileNames
        {
            get
            {
                // After the dialog closes, this returns the form's current list of chosen files.
                return dialog.FileNames;
            }
            set
            {
                dialog.FileNames = value;
            }
        }

        /// <summary>
        /// Возвращает или задает строку, определяющую текущие фильтры имен файлов.
        /// </summary>
        [DefaultValue("*.*|All Files")]
        [Description("Gets or sets the files filter as in the standard Window's open/save dialog box. Example: *.txt|Text Files")]
        public string Filter
        {
            get
            {
                return dialog.Filter;
            }
            set
            {
                dialog.Filter = value;
            }
        }

        /// <summary>
        /// Возвращает или задает значение, указывающее индекс текущего выбранного фильтра.
        /// </summary>
        [Category("File Dialog")]
        [Description("Gets or sets a value corresponding to the index of the selected filter.")]
        public int FilterIndex
        {
            get
            {
                return dialog.FilterIndex;
            }
            set
            {
                dialog.FilterIndex = value;
            }
        }

        /// <summary>
        /// Возвращает или задает значение, показывающее будет ли диалоговое окно позволять выбирать несколько файлов.
        /// </summary>
        [Description("Gets or sets a value indicating whether the dialog can have multiple file selections.")]
        [Category("File Dialog")]
        public bool MultiSelect
        {
            get
            {
                return dialog.MultiSelect;
            }
            set
            {
                dialog.MultiSelect = value;
            }
        }

        /// <summary>
        /// Возвращает или задает значение, показывающее поверх какого окна будет отображаться диалог.
        /// </summary>
        [Description("Gets or sets a value indicating whether the dialog box shows over TopMost windows.")]
        [Category("File Dialog")]
        public bool TopMost
        {
            get
            {
                return dialog.TopMost;
            }
            set
            {
                dialog.TopMost = value;
            }
        }

        /// <summary>
        /// Запускает проводник, отображаемый модально. Родительский процесс приостанавливается пока не
        /// закроется файловый диалог.
        /// </summary>
        /// <returns></returns>
        public DialogResult ShowDialog()
        {
            // Reset on every call, because the same form is reused and may last have been shown
            // centered on an owner.
            this.dialog.StartPosition = FormStartPosition.CenterScreen;
            return this.dialog.ShowDialog();
        }

        /// <summary>
        /// Запускает проводник, который отображается со указанного модального окна.
        /// </summary>
        /// <param name="owner">Любой объект, который реализует <see cref="T:System.Windows.Forms.IWin32Window"></see> представляющий главный 
        /// управляемый элемент, который владеет в модальном диалоговом окне.</param>
        /// <returns>
        /// <see cref="T:System.Windows.Forms.DialogResult"></see> значения, как <see cref="F:System.Windows.Forms.DialogResult.OK"></see> или <see cref="F:System.Windows.Forms.DialogResult.Cancel"></see>.
        /// </returns>
        public DialogResult ShowDialog(Form owner)
        {
            // Centered on the owner rather than the screen, since an owning window is given.
            this.dialog.StartPosition = FormStartPosition.CenterParent;
            return this.dialog.ShowDialog(owner);
        }

        private void dialog_ErrorRaising
            (object Sender, FileSystemBrowser.FSBrowserRaisedErrorEventArgs Args)
        {
            // Safe to invoke directly because the event always holds at least the empty starting
            // handler and removal cannot take that one out.
            this.ErrorRaising(Sender, Args);
        }

        protected override void Dispose(bool disposing)
        {
            // The container and the lazily created form, which is not placed in it, are disposed
            // only on explicit disposal.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            if (disposing && _dialog != null)
            {
                _dialog.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }
    }
}
