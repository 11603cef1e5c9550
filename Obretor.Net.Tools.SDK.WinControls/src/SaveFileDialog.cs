namespace Obretor.Net.Tools.SDK.WinControls.FileSystemDialogs
{
    /// <summary>
    /// Component wrapper around a SaveFileDialogForm. Every property and ShowDialog call goes to
    /// that one form, which is created on first use and kept until Dispose.
    /// </summary>
    public class SaveFileDialog : System.ComponentModel.Component
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Object Declaration

        SaveFileDialogForm _dialog;
        public delegate void ErrorRaisingHandler(object Sender, FileSystemBrowser.FSBrowserRaisedErrorEventArgs Args);
        #region ErrorRaising
        /// <summary>
        /// Starts with an empty handler, so raising the event never meets a null delegate, even
        /// with no subscribers.
        /// </summary>
        public event ErrorRaisingHandler ErrorRaising = delegate { };
        #endregion
        #endregion

        #region Proxy administration
        /// <summary>
        /// Any access creates the form, a getter included. The handler is attached only at
        /// creation, so each error is forwarded once.
        /// </summary>
        private SaveFileDialogForm dialog
        {
            get
            {
                if (_dialog == null)
                {
                    _dialog = new SaveFileDialogForm();
                    _dialog.ErrorRaising += new SaveFileDialogForm.ErrorRaisingHandler(dialog_ErrorRaising);
                }
                return _dialog;
            }
        }
        public string InitialDirectory
        {
            get { return dialog.InitialDirectory; }
            set { dialog.InitialDirectory = value; }
        }
        public string Title
        {
            get { return dialog.Title; }
            set { dialog.Title = value; }
        }
        public string FileName
        {
            get { return dialog.FileName; }
            set { dialog.FileName = value; }
        }
        public string[] FileNames
        {
            get { return dialog.FileNames; }
            set { dialog.FileNames = value; }
        }
        public string Filter
        {
            get { return dialog.Filter; }
            set { dialog.Filter = value; }
        }
        public int FilterIndex
        {
            set { dialog.FilterIndex = value; }
            get { return dialog.FilterIndex; }
        }
        public bool TopMost
        {
            get { return dialog.TopMost; }
            set { dialog.TopMost = value; }
        }
        public bool OverwritePrompt
        {
            get { return dialog.OverwritePrompt; }
            set { dialog.OverwritePrompt = value; }
        }
        public string DefaultExt
        {
            get { return dialog.DefaultExt; }
            set { dialog.DefaultExt = value; }
        }
        #endregion

        #region Constructors
        public SaveFileDialog()
            : base()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Adding to the container makes the container's disposal dispose this component too. A
        /// null container throws here.
        /// </summary>
        public SaveFileDialog(System.ComponentModel.IContainer container)
            : base()
        {
            container.Add(this);
            this.InitializeComponent();
        }
        #endregion

        #region Execute
        #region Execute(System.Windows.Forms.DialogResult)
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            // StartPosition is set again on each call, so a value set on an earlier call does not
            // carry over. With no owner, the dialog is centred on the screen.
            dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            return dialog.ShowDialog();
        }
        #endregion

        #region Execute(System.Windows.Forms.Form, System.Windows.Forms.DialogResult)
        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form owner)
        {
            // With an owner, the dialog is centred on that form.
            dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            return dialog.ShowDialog(owner);
        }
        #endregion

        #region ErrorRaising Delegate Method
        void dialog_ErrorRaising(object Sender, FileSystemBrowser.FSBrowserRaisedErrorEventArgs Args)
        {
            // The form's own sender and arguments are passed on unchanged. Sender is the inner
            // form, not this component.
            ErrorRaising(Sender, Args);
        }
        #endregion
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Reads the field, not the property, so disposing never creates a form that was never
            // shown.
            if (disposing && (_dialog != null))
            {
                _dialog.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
