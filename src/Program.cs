using System;
using System.Windows.Forms;

namespace MonitorBright
{
    static class Program
    {
        /// <summary>
        /// The main entry point of the application
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
