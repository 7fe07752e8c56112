using System;
using System.Diagnostics;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Ui
    {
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
