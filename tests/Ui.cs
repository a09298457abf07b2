using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Drives the program's forms on the test thread: pumps events until a condition holds, clicks
    /// controls and menus, and answers the modal dialogs (message boxes and forms) that an action
    /// opens, in order, from a timer that runs inside their modal loops.
    /// </summary>
    static class Ui
    {
        static readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        static readonly HashSet<Form> seen = new HashSet<Form>();
        static Exception failure;

        public static void Until(Func<bool> done, int ms = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.ElapsedMilliseconds > ms)
                    throw new TimeoutException("condition not met in " + ms + " ms");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static void Pump(int ms = 200)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>Runs action; each dialog it opens is handed to the next answer, which must close it.</summary>
        public static void Run(Action action, params Action<Form>[] dialogAnswers)
        {
            foreach (Action<Form> a in dialogAnswers)
                answers.Enqueue(a);
            failure = null;
            // The timer ticks on the thread that runs the action, inside the dialogs' modal loops.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += Tick;
                timer.Start();
                action();
            }
            Exception f = failure;
            int left = answers.Count;
            answers.Clear();
            failure = null;
            if (f != null)
                throw new Exception("in a dialog: " + f.Message, f);
            Assert(left == 0, left + " expected dialog(s) did not open");
        }

        static void Tick(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms)
            {
                if (!f.Modal || !f.Visible || seen.Contains(f))
                    continue;
                seen.Add(f);
                if (answers.Count == 0)
                {
                    failure = failure ?? new Exception("unexpected dialog " + f.Text + ": " + MessageText(f));
                    f.DialogResult = DialogResult.Cancel;
                    return;
                }
                Action<Form> answer = answers.Dequeue();
                try { answer(f); }
                catch (Exception ex)
                {
                    failure = failure ?? ex;
                    f.DialogResult = DialogResult.Cancel;
                }
                return;
            }
        }

        static void Assert(bool ok, string message)
        {
            if (!ok)
                throw new Exception(message);
        }

        /// <summary>An answer that checks a message box's text and closes it with the given button.</summary>
        public static Action<Form> Message(string contains, DialogResult result = DialogResult.OK)
        {
            return f =>
            {
                string text = f.Text + "|" + MessageText(f);
                f.DialogResult = result;
                Assert(text.Contains(contains), "message \"" + text + "\" does not hold \"" + contains + "\"");
            };
        }

        public static string MessageText(Form f)
        {
            FieldInfo field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field == null ? "" : (string)field.GetValue(f);
        }

        public static void Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }
    }
}
