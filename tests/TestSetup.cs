using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Ui
    {
        /// <summary>Texts of the message boxes shown since the last Clear; each is closed at once.</summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>Called with each modal dialog other than a message box, to fill and close it.</summary>
        public static Action<Form> Dialog;

        private static Timer _closer;

        /// <summary>
        /// Starts the UI timer that answers message boxes and modal dialogs while a handler runs.
        /// </summary>
        public static void AnswerDialogs()
        {
            if (_closer != null)
                return;
            _closer = new Timer { Interval = 100 };
            _closer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null)
                    {
                        Messages.Add((string)text.GetValue(form));
                        form.Close();
                    }
                    else if (form.Modal && Dialog != null)
                    {
                        Dialog(form);
                    }
                }
            };
            _closer.Start();
        }

        /// <summary>
        /// Pumps the UI until the condition holds or the time runs out.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }
    }
}
