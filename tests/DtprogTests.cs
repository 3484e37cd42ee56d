/*
 * Runs end-to-end xUnit tests of the DTPROG progress window against real copy tasks. Each test
 * builds a temporary source tree and starts a task through CommandFileMgr. It then drives a
 * MainFrame, pumping messages until this task's row reaches an expected state. Rows are found by a
 * random operation name unique to the test instance, so rows from other tasks are ignored. Tasks
 * that must stay unfinished get a 1 GiB file and have their engine process frozen with SIGSTOP,
 * and the constructor first clears DTPROG's saved user settings.
 */
extern alias dpme2;
extern alias dtprog;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using CommandFileMgr = dpme2::GALVEVO.CommandFileMgr;
using MainFrame = dtprog::DTPROG.MainFrame;
using ProgressGrup = dtprog::DTPROG.ProgressGrup;

namespace Tests
{
    /// <summary>
    /// DTPROG's jobs on tasks run by the dtsl stand-in's engine.
    /// </summary>
    [Collection("UI")]
    public class DtprogTests : IDisposable
    {
        /// <summary>
        /// Sends a POSIX signal to a process id; here it is used only to freeze a task's engine
        /// process.
        /// </summary>
        [DllImport("libc")]
        static extern int kill(int pid, int sig);
        const int SIGSTOP = 19;

        /// <summary>
        /// xUnit creates a new class instance for each fact, so every test gets its own temporary
        /// tree and task name.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "dtprog-test-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Eight hex characters, used both as the task's OperationName and as the key Row searches
        /// for.
        /// </summary>
        readonly string name = "dtprog-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public DtprogTests()
        {
            // The nested sub folder makes the copy cover a file below the top level; dst is left
            // for the task to create.
            Directory.CreateDirectory(Path.Combine(root, "src", "sub"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(root, "src", "sub", "b.txt"), "beta");
            // Passing false means no exception when the key is absent, so every test starts with
            // the stored settings at their defaults.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Brightwell\dBeamer\DTPROG", false);
        }

        public void Dispose()
        {
            // An IOException during cleanup is ignored so it cannot fail a passed test; other
            // exceptions still propagate.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Starts a task copying src to dst. With bigBytes, src also holds a big file and the
        /// engine is stopped at once, so the task reads as paused until it is resumed or cancelled.
        /// </summary>
        void StartTask(long bigBytes = 0)
        {
            // SetLength sizes the file without writing any content, so a 1L << 30 request gives a
            // 1,073,741,824-byte source.
            if (bigBytes > 0)
                using (var f = File.Create(Path.Combine(root, "src", "big.bin"))) f.SetLength(bigBytes);
            var task = new CommandFileMgr("");
            task.SetParameter("OperationName", name);
            task.SetParameter("OperationType", "BEAM");
            task.SetSourceTargetPair(Path.Combine(root, "src"), Path.Combine(root, "dst"), 0);
            string response = "";
            // Execute must return 0; the response text is not checked.
            Assert.Equal(0, task.Execute(ref response));
            if (bigBytes > 0)
            {
                var ops = new List<dpme2::GALVEVO.OperationData>();
                // Lists the known operations; Last takes the final one carrying this test's name
                // when several match.
                dpme2::GALVEVO.CppWraper.GetOperationDatas("", ref ops, -1, true);
                // Freezing the engine keeps the big copy from finishing, which leaves the row
                // unfinished until it is resumed or killed.
                kill((int)ops.Last(o => o.operationName == name).processID, SIGSTOP);
            }
        }

        ProgressGrup Row(MainFrame form)
        {
            // Returns null until a row for this task's name is listed, so callers can poll it
            // inside PumpUntil.
            return Ui.Get<List<ProgressGrup>>(form, "list").ToList().FirstOrDefault(g => g.data.operationName == name);
        }

        static bool Shows(ProgressGrup row, string status)
        {
            // Null-safe so it can be polled before the row exists; the label must be visible and
            // the text must match exactly.
            return row != null && row.status.Visible && row.status.Text == status;
        }

        [Fact]
        public void ListShowsTaskProgressThenSuccessByItself()
        {
            StartTask();
            using (var form = new MainFrame())
            {
                StartTests.Pump(form);
                Assert.True(Ui.PumpUntil(() => Shows(Row(form), "Success")));
                // The row must both reach 100 progress and show its status label wider than 60
                // pixels.
                Assert.Equal(100, Row(form).data.progress);
                Assert.True(Row(form).status.Width > 60);
                form.Close();
            }
            // Read after the form closes, proving the nested file was really copied.
            Assert.Equal("beta", File.ReadAllText(Path.Combine(root, "dst", "sub", "b.txt")));
        }

        [Fact]
        public void F5ListsNewTasks()
        {
            using (var form = new MainFrame())
            {
                StartTests.Pump(form);
                // With the refresh timer off, the new task can only appear through the F5 path
                // tested below.
                Ui.Get<System.Windows.Forms.Timer>(form, "timerRefresh").Enabled = false;
                // Waits until the form is not mid-refresh, so no refresh already under way picks
                // up the task.
                Assert.True(Ui.PumpUntil(() => !Ui.Get<bool>(form, "lvOperationInProcess")));
                StartTask(1L << 30);
                // Gives an automatic refresh time to happen; the null row proves none did.
                Thread.Sleep(500);
                Application.DoEvents();
                Assert.Null(Row(form));

                // F5 on a focused button reaches the form.
                Button close = Ui.Get<Button>(form, "btnClose");
                var m = Message.Create(close.Handle, 0x0101, (IntPtr)Keys.F5, IntPtr.Zero);
                // ProcessKeyMessage is not public, so it is invoked by reflection to feed the F5
                // key message to the button as if typed there.
                close.GetType().GetMethod("ProcessKeyMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(close, new object[] { m });
                Assert.True(Ui.PumpUntil(() => Row(form) != null));

                int status = 0;
                // Kills the frozen task so its engine does not outlive the test.
                dtprog::GALVEVO.CppWraper.KillTask(Row(form).data.taskID.ToString(), ref status);
                form.Close();
            }
        }

        [Fact]
        public void CancelAsksOnceAndKeepsTheChoice()
        {
            using (var form = new MainFrame())
            {
                StartTests.Pump(form);
                StartTask(1L << 30);
                Assert.True(Ui.PumpUntil(() => Row(form) != null && Row(form).action.Visible));
                // Pause popups may already be open for the frozen task; closing them keeps them
                // from getting in the way of the confirm dialog.
                Application.OpenForms.OfType<dtprog::GALVEVO.PauseMessageBox>().ToList().ForEach(f => f.Close());

                // The confirm dialog: "don't ask again", then OK.
                var answer = new System.Windows.Forms.Timer { Interval = 200 };
                // PerformClick shows the confirm dialog modally and blocks, so this timer polls
                // every 200 ms to answer it from inside the modal loop.
                answer.Tick += delegate
                {
                    var dlg = Application.OpenForms.OfType<dtprog::GALVEVO.CancelConfirmDlg>().FirstOrDefault();
                    if (dlg == null) return;
                    answer.Stop();
                    dlg.Controls.OfType<CheckBox>().First().Checked = true;
                    // Setting DialogResult closes the modal dialog and returns OK to the cancel
                    // handler.
                    dlg.DialogResult = DialogResult.OK;
                };
                answer.Start();
                Row(form).action.PerformClick();

                Assert.False(Ui.Get<CheckBox>(form, "ckShowCancelConfirmDlg").Checked);
                Assert.True(Ui.PumpUntil(() => Shows(Row(form), "Canceled")));
                form.Close();
            }
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Brightwell\dBeamer\DTPROG"))
            {
                // The choice is stored as 0; the second MainFrame below proves it is read back on
                // startup.
                Assert.Equal(0, (int)key.GetValue("ShowCancelConfirmDlg"));
            }
            using (var form = new MainFrame())
            {
                StartTests.Pump(form);
                Assert.False(Ui.Get<CheckBox>(form, "ckShowCancelConfirmDlg").Checked);
                form.Close();
            }
        }

        [Fact]
        public void StoppedTaskShowsPauseAndResumeFinishesIt()
        {
            using (var form = new MainFrame())
            {
                StartTests.Pump(form);
                StartTask(1L << 30);
                Assert.True(Ui.PumpUntil(() => Shows(Row(form), "Pause") && Row(form).resume.Visible));
                // A stopped task should also raise a PauseMessageBox, which is closed before
                // resuming.
                Assert.True(Ui.PumpUntil(() => Application.OpenForms.OfType<dtprog::GALVEVO.PauseMessageBox>().Any()));
                Application.OpenForms.OfType<dtprog::GALVEVO.PauseMessageBox>().First().Close();

                Row(form).resume.PerformClick();
                // The 1 GiB copy needs time, so this waits up to 60000 ms for taskStatus 0.
                Assert.True(Ui.PumpUntil(() => Row(form).data.taskStatus == 0, 60000));
                form.Close();
            }
        }

        [Fact]
        public void AutoPopupOffKeepsDteeStartsHidden()
        {
            string config = "/usr/share/Brightwell/dBeamer/dBeamer.Config";
            // A null saved value means no config existed, so the finally block deletes the file
            // instead of restoring it.
            string saved = File.Exists(config) ? File.ReadAllText(config) : null;
            try
            {
                using (var form = new MainFrame())
                {
                    StartTests.Pump(form);
                    Ui.Get<CheckBox>(form, "ckAutoPopup").Checked = false;
                    form.Close();
                    form.CloseMainFrame();
                }
                // The config is checked only after both Close and CloseMainFrame have run.
                Assert.Contains("<AutoDtprogPopup>no</AutoDtprogPopup>", File.ReadAllText(config));

                string exe = Path.Combine(Path.GetDirectoryName(typeof(MainFrame).Assembly.Location), "DTPROG.exe");
                var start = new ProcessStartInfo("mono", "\"" + exe + "\" dtee") { UseShellExecute = false };
                using (var p = Process.Start(start))
                {
                    // The dtee start must end by itself within 30000 ms for the test to pass.
                    Assert.True(p.WaitForExit(30000));
                }
            }
            finally
            {
                if (saved == null) File.Delete(config); else File.WriteAllText(config, saved);
            }
        }
    }
}
