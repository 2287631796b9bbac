using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Runs forms on one UI thread while a WinForms timer answers the windows they open: the n-th
    /// window to appear goes to the n-th handler; after the last handler, windows are closed.
    /// Forms are made inside run: Mono answers a BackgroundWorker on the thread of the first form.
    /// </summary>
    public static class Ui
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Ui()
        {
            Thread thread = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Returns each window that appeared as "Type: caption: message".
        /// </summary>
        public static List<string> Drive(Action run, params Action<Form>[] handlers)
        {
            List<string> windows = new List<string>();
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                HashSet<Form> known = new HashSet<Form>();
                int next = 0;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    // A dialog shown again counts as a new window.
                    known.RemoveWhere(f => !f.Visible);
                    // SwipeCardFrm closes itself when the PIN pad answers, often before a tick.
                    List<Form> open = Application.OpenForms.Cast<Form>().Where(f => f.Visible && !(f is RMSPaymentAddin.SwipeCardFrm)).ToList();
                    Form form = open.FirstOrDefault(f => !known.Contains(f));
                    if (form == null)
                    {
                        // Once every handler has had its window, what is still open is closed.
                        if (next == handlers.Length && open.Count > 0)
                            open.Last().BeginInvoke(new Action(open.Last().Close));
                        return;
                    }
                    known.Add(form);
                    windows.Add(Describe(form));
                    // Run from a timer of its own: Mono doesn't fire a timer again while its tick
                    // runs, and a handler may open a modal dialog.
                    Action<Form> handler = next < handlers.Length ? handlers[next++] : f => f.Close();
                    System.Windows.Forms.Timer once = new System.Windows.Forms.Timer { Interval = 1 };
                    once.Tick += (s2, e2) => { once.Stop(); handler(form); once.Dispose(); };
                    once.Start();
                };
                timer.Start();
                try
                {
                    run();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    timer.Stop();
                    timer.Dispose();
                    done.Set();
                }
            });
            if (!done.Wait(TimeSpan.FromSeconds(90)))
                throw new TimeoutException("Still running; windows: " + string.Join(" / ", windows));
            if (error != null)
                throw new Exception("Failed; windows: " + string.Join(" / ", windows), error);
            return windows;
        }

        static string Describe(Form form)
        {
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return form.GetType().Name + ": " + form.Text + (message != null ? ": " + message.GetValue(form) : "");
        }

        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static void Click(Form form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }

        /// <summary>
        /// Closes a form that a click left open.
        /// </summary>
        public static void Close(Form form)
        {
            if (form.Visible)
                form.Close();
        }

        public static readonly Action<Form> Ok = f => f.DialogResult = DialogResult.OK;
        public static readonly Action<Form> Yes = f => f.DialogResult = DialogResult.Yes;
        public static readonly Action<Form> No = f => f.DialogResult = DialogResult.No;
    }
}
