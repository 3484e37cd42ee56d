using System;
using System.Windows.Forms;
using GALVEVO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace DTPROG
{
    /// <summary>
    /// Entry point: stops when auto-popup is off or another copy is running, otherwise runs the
    /// main frame between resource setup and teardown.
    /// </summary>
    static class Program
    {
        #region Import user32.dll
        /// <summary>
        /// Win32 show command that restores a minimized window to its former size and position.
        /// </summary>
        const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int IsIconic(IntPtr hWnd);
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The main frame of D-Titan
            MainFrame form = new MainFrame();

            // Determine whether we should bring up the GUI
            if (!Helpers.AutoPopup(form.configFileMgr))
            {
                return;
            }

            // Bring the opening window from the iconic state
            Process objProcess = Helpers.PriorProcess();
            // A non-null prior process means another copy is already running, so this copy only
            // brings that one forward and exits without opening its own window.
            if (objProcess != null)
            {
                IntPtr hWnd = objProcess.MainWindowHandle;

                // The handle is zero when the other copy has no main window yet, in which case
                // there is nothing to restore.
                if (hWnd != IntPtr.Zero)
                {
                    // Restore only when minimized; a window that is not minimized would not come
                    // back just by being activated.
                    if (IsIconic(hWnd) != 0)
                    {
                        ShowWindow(hWnd, SW_RESTORE);
                    }
                    // Activate the main window of the opening process
                    SetForegroundWindow(hWnd);
                }
                
                return;
            }
            
            // Order matters: resources are set up before connecting, and teardown runs in the
            // reverse order, disconnect before uninit, also after a failure is shown.
            try
            {
                // Initialize the resource manager.
                CppWraper.ResourcesManagerInit();

                // Connect to the server
                CppWraper.Connect();

                // Run the GUI message loop
                Application.Run(form);

                // Runs only after the message loop ends, while the server connection is still
                // open.
                form.CloseMainFrame();
            }
            catch (System.Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                // Disconnect from the server
                CppWraper.Disconnect();

                // Net users release all resources which they occupy.
                CppWraper.ResourcesManagerUninit();
            }
        }
    }
}
