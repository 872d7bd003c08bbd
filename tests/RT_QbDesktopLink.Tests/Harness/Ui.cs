using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace RT_QbDesktopLink.Tests
{
    /// <summary>
    /// The user at the screen: while an action runs, every window that opens is handed to the test's
    /// answer on its own thread (a dialog to fill in and close), and every message box is read and
    /// answered with OK (Yes when it asks Yes or No). The texts of the message boxes are returned in the order they showed.
    /// </summary>
    internal static class Ui
    {
        public static List<string> Run(Action action, Action<Form> answer = null)
        {
            // A quit an earlier Application.Exit left in the queue would end the next dialog at once.
            Application.DoEvents();
            var messages = new List<string>();
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var done = false;
            var watcher = new Thread(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    Thread.Sleep(50);
                    Form[] open;
                    try
                    {
                        open = Application.OpenForms.Cast<Form>().ToArray();
                    }
                    catch (InvalidOperationException)
                    {
                        continue;
                    }

                    foreach (var form in open.Where(f => f.Visible && f.IsHandleCreated && seen.Add(f)))
                    {
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) as string;
                        if (text != null)
                        {
                            lock (messages) messages.Add(text);
                            var yesNo = Equals(form.GetType().GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form), MessageBoxButtons.YesNo);
                            form.BeginInvoke((Action)(() => { form.DialogResult = yesNo ? DialogResult.Yes : DialogResult.OK; form.Close(); }));
                        }
                        else if (answer != null)
                        {
                            form.BeginInvoke((Action)(() => answer(form)));
                        }
                    }
                }
            }) { IsBackground = true };
            watcher.Start();
            try
            {
                action();
            }
            finally
            {
                Volatile.Write(ref done, true);
                watcher.Join();
            }

            return messages;
        }
    }
}
