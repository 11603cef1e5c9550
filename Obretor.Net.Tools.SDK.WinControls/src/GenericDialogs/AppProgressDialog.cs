/*
 * Shows a fixed, centered window with a bold caption, two text lines and a progress bar that
 * appears only when a value is given. Each ReportProgress or ReportError call rewrites all three
 * texts and repaints at once with Refresh, so the window updates even while the caller keeps the
 * UI thread busy. A close started by the user is cancelled and turned into CloseDialogRequested.
 * The window closes only through this class's own Close, which sets _ClosingByCode for
 * OnFormClosing to read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obretor.Net.Tools.SDK.WinControls.GenericDialogs
{
    /// <summary>
    /// Small window that shows the progress of an application's work: a caption, two lines and a
    /// progress bar. Closing it by hand only raises CloseDialogRequested.
    /// </summary>
    public class AppProgressDialog : Form
    {
        private Label CaptionLabel;
        private Label Line1Label;
        private Label Line2Label;
        private ProgressBar ValueBar;
        /// <summary>
        /// Set only by Close. It tells OnFormClosing that the close came from code, so the close is
        /// allowed to go ahead.
        /// </summary>
        private bool _ClosingByCode = false;

        /// <summary>
        /// Raised when the user asks to close the window; the owner decides whether to close it.
        /// </summary>
        public event EventHandler CloseDialogRequested;

        public AppProgressDialog(string title)
        {
            CaptionLabel = new Label() { Name = "CaptionLabel", Location = new Point(12, 9), Size = new Size(376, 20), Font = new Font(Font, FontStyle.Bold) };
            Line1Label = new Label() { Name = "Line1Label", Location = new Point(12, 34), Size = new Size(376, 20) };
            Line2Label = new Label() { Name = "Line2Label", Location = new Point(12, 56), Size = new Size(376, 20) };
            ValueBar = new ProgressBar() { Name = "ValueBar", Location = new Point(12, 82), Size = new Size(376, 16), Visible = false };

            Text = title;
            ClientSize = new Size(400, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.AddRange(new Control[] { CaptionLabel, Line1Label, Line2Label, ValueBar });
        }

        public void Show(IWin32Window owner, bool topMost, bool showInTaskbar)
        {
            // Both are set before Show, so they are already in effect when the window first
            // appears.
            TopMost = topMost;
            ShowInTaskbar = showInTaskbar;
            Show(owner);
        }

        public void ReportProgress(string caption, string line1)
        {
            ReportProgress(caption, line1, string.Empty);
        }

        public void ReportProgress(string caption, string line1, string line2)
        {
            ShowLines(caption, line1, line2, SystemColors.ControlText);
            ValueBar.Visible = false;
        }

        public void ReportProgress(string caption, string line1, string line2, int value)
        {
            ShowLines(caption, line1, line2, SystemColors.ControlText);
            // Clamps the value to the bar's range, because ProgressBar.Value throws outside it.
            // With the default 0 to 100 range, 150 becomes 100 and -5 becomes 0.
            ValueBar.Value = Math.Max(ValueBar.Minimum, Math.Min(ValueBar.Maximum, value));
            ValueBar.Visible = true;
        }

        public void ReportError(string caption, string message)
        {
            // Only the first line turns red. The next ReportProgress call sets it back to
            // ControlText.
            ShowLines(caption, message, string.Empty, Color.Red);
            ValueBar.Visible = false;
        }

        /// <summary>
        /// Because "new" only hides Form.Close, a call made through a Form-typed reference skips
        /// the flag. Form.Close reports UserClosing, so OnFormClosing would then cancel that close.
        /// </summary>
        public new void Close()
        {
            _ClosingByCode = true;
            base.Close();
        }

        private void ShowLines(string caption, string line1, string line2, Color linesColor)
        {
            CaptionLabel.Text = caption;
            Line1Label.Text = line1;
            Line2Label.Text = line2;
            Line1Label.ForeColor = linesColor;
            // Refresh paints synchronously instead of waiting for the message loop.
            Refresh();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closes for other reasons, such as shutdown or the owner closing, pass through
            // unchanged.
            if (!_ClosingByCode && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                // BeginInvoke raises the event after this closing handler returns. A handler that
                // calls Close therefore runs outside the cancelled FormClosing.
                BeginInvoke(new Action(() => CloseDialogRequested?.Invoke(this, EventArgs.Empty)));
                return;
            }
            base.OnFormClosing(e);
        }
    }
}
