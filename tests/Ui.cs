using System;
using System.Diagnostics;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Drives the windows the code opens: pumps messages and closes dialogs.</summary>
    internal static class Ui
    {
        /// <summary>Pumps messages until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Calls act on each modal window (a form or message box) that opens while run runs, then
        /// closes it; returns the titles of the windows seen.
        /// </summary>
        public static System.Collections.Generic.List<string> AnswerDialogs(Action run, Action<Form> act = null)
        {
            var seen = new System.Collections.Generic.List<string>();
            var known = new System.Collections.Generic.HashSet<Form>();
            foreach (Form f in Application.OpenForms) known.Add(f);
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (known.Contains(form) || !form.Modal) continue;
                    known.Add(form);
                    seen.Add(form.Text);
                    if (act != null) act(form);
                    form.Close();
                    break;
                }
            };
            timer.Start();
            try { run(); } finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        public static void CloseAll()
        {
            for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                Application.OpenForms[i].Close();
            Application.DoEvents();
        }
    }
}
