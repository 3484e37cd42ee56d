using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SOLTERO
{
    static class Program
    {
        [DllImport("user32.dll")]
        static extern int IsIconic(IntPtr hWnd);
        const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Only one copy runs. If one already exists, its window is brought forward and this
            // process exits before any native or UI setup.
            System.Diagnostics.Process prior = GALVEVO.Helpers.PriorProcess();
            if (prior != null)
            {
                IntPtr hWnd = prior.MainWindowHandle;
                // The handle is zero when the earlier process has no main window, and then this
                // just exits.
                if (hWnd != IntPtr.Zero)
                {
                    // SetForegroundWindow does not restore a minimized window, so it is restored
                    // first. 9 is the Win32 SW_RESTORE value.
                    if (IsIconic(hWnd) != 0)
                    {
                        ShowWindow(hWnd, SW_RESTORE);
                    }

                    SetForegroundWindow(hWnd);
                }

                return;
            }

            IntPtr parentHwnd = new IntPtr(0);
            IntPtr childHwnd = new IntPtr(0);

            try
            {
                // The native side is set up before the UI runs and shut down in reverse order
                // after the main form closes, or after a failure is shown.
                GALVEVO.CppWraper.ResourcesManagerInit();
                GALVEVO.CppWraper.Connect();

                // Both calls must come before any window is created.
                // SetCompatibleTextRenderingDefault throws once one exists.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Raise up user privileges
                GALVEVO.CppWraper.RaiseUserPrivileges(parentHwnd, childHwnd);

                Application.Run(new SOLTERO.MainFrame());
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                GALVEVO.CppWraper.Disconnect();
                GALVEVO.CppWraper.ResourcesManagerUninit();
            }
        }
    }
}
