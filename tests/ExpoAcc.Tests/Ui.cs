using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ExpoAcc.Tests
{
    /// <summary>
    /// Runs Windows Forms code on a thread of its own and answers the windows it opens.
    /// </summary>
    internal static class Ui
    {
        public static void Run(Action action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>
        /// Calls showDialog; while it is open, each step gets the topmost open window in turn and
        /// is tried again on the next tick while it returns false
        /// </summary>
        public static T Answer<T>(Func<T> showDialog, params Func<Form, bool>[] steps)
        {
            List<Func<Form, bool>> pending = steps.ToList();
            bool running = false;
            Exception failure = null;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 400 })
            {
                timer.Tick += (s, e) =>
                {
                    // Posted, so that a window which the step opens does not block the timer
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
                    if (pending.Count > 0 && top != null && !running)
                    {
                        running = true;
                        top.BeginInvoke(new Action(() =>
                        {
                            Func<Form, bool> step = pending[0];
                            pending.RemoveAt(0);
                            running = false;
                            try
                            {
                                if (!step(top)) pending.Insert(0, step);
                            }
                            catch (Exception ex)
                            {
                                failure = ex;
                                pending.Clear();
                                foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList()) form.Close();
                            }
                        }));
                    }
                };
                timer.Start();
                T result = showDialog();
                if (failure != null)
                    throw new Exception(failure.Message, failure);
                return result;
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }
    }
}
