using System;
using System.Windows.Forms;

namespace SolleNix
{
    static class Program
    {
        /// <summary>
        /// Starts the main window; the first argument, when given, is the serial port of the bus.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            frmMain form = frmMain.getSharedInstance();
            if (args.Length > 0)
                form.PortName = args[0];
            Application.Run(form);
        }
    }
}
