/*
 * Clips a form to a rounded rectangle by joining four quarter arcs, one in each corner, into a
 * path and assigning that path as the form's Region.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obretor.Net.Tools.SDK.WinControls
{
    /// <summary>
    /// Utilities for forms
    /// </summary>
    public static class FormsUtils
    {
        /// <summary>
        /// Each corner arc is drawn in a 20 by 20 square, which gives a corner radius of 10 pixels.
        /// </summary>
        private const int CORNER_DIAMETER = 20;

        /// <summary>
        /// Gives a borderless form rounded corners through its Region
        /// </summary>
        public static void MakeFormBordersRounded(Form form)
        {
            // Uses the size at the time of the call, so after a resize the old shape stays until
            // this is called again.
            Rectangle bounds = new Rectangle(0, 0, form.Width, form.Height);
            GraphicsPath path = new GraphicsPath();
            // Arcs run clockwise from the top-left corner, and AddArc joins each arc to the next
            // with a straight edge. On a 300 by 200 form, the top-right square starts at x 280 and
            // the bottom-left square at y 180.
            path.AddArc(bounds.Left, bounds.Top, CORNER_DIAMETER, CORNER_DIAMETER, 180, 90);
            path.AddArc(bounds.Right - CORNER_DIAMETER, bounds.Top, CORNER_DIAMETER, CORNER_DIAMETER, 270, 90);
            path.AddArc(bounds.Right - CORNER_DIAMETER, bounds.Bottom - CORNER_DIAMETER, CORNER_DIAMETER, CORNER_DIAMETER, 0, 90);
            path.AddArc(bounds.Left, bounds.Bottom - CORNER_DIAMETER, CORNER_DIAMETER, CORNER_DIAMETER, 90, 90);
            // Adds the left edge, from the bottom-left arc back up to the first arc.
            path.CloseFigure();
            form.Region = new Region(path);
        }
    }
}
