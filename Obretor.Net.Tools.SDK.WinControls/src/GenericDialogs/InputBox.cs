/*
 * Builds a new modal form on each call with a prompt, a text box and OK and cancel buttons, then
 * returns the typed text on OK and null otherwise. Enter and Esc act through AcceptButton and
 * CancelButton. Closing from the title bar also yields Cancel, so it also gives null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obretor.Net.Tools.SDK.WinControls.GenericDialogs
{
    /// <summary>
    /// Modal box that asks the user for a line of text.
    /// </summary>
    public static class InputBox
    {
        /// <summary>
        /// Returns the typed text, or null when the user cancels.
        /// </summary>
        public static string Show(string prompt, string title)
        {
            using (Form form = new Form())
            {
                Label PromptLabel = new Label() { Name = "PromptLabel", Text = prompt, Location = new Point(9, 9), Size = new Size(330, 20) };
                TextBox ValueField = new TextBox() { Name = "ValueField", Location = new Point(12, 32), Size = new Size(324, 20) };
                Button OkButton = new Button() { Name = "OkButton", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(180, 62), Size = new Size(75, 23) };
                Button CloseButton = new Button() { Name = "CloseButton", Text = "Annulla", DialogResult = DialogResult.Cancel, Location = new Point(261, 62), Size = new Size(75, 23) };

                form.Text = title;
                form.ClientSize = new Size(348, 95);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                // ShowDialog is called without an owner, so the active window becomes the owner,
                // and the box centers over it.
                form.StartPosition = FormStartPosition.CenterParent;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.ShowInTaskbar = false;
                form.Controls.AddRange(new Control[] { PromptLabel, ValueField, OkButton, CloseButton });
                form.AcceptButton = OkButton;
                form.CancelButton = CloseButton;

                // The text is read before the using block disposes the form. OK on an empty field
                // returns "" rather than null, so callers can tell an empty answer from a cancel.
                return form.ShowDialog() == DialogResult.OK ? ValueField.Text : null;
            }
        }
    }
}
