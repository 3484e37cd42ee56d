/*
 * Starts the Windows Forms app, setting up the native wrapper's resources and connection before
 * the main window runs and tearing them down in reverse order afterwards.
 */
using System;
using System.Windows.Forms;
using GALVEVO;

namespace DPME
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            CppWraper.ResourcesManagerInit();
            CppWraper.Connect();

            Application.Run(new MainFrame());

            // Reached only once the main form closes and Application.Run returns.
            CppWraper.Disconnect();
            CppWraper.ResourcesManagerUninit();
        }
    }
}
