/*
 * Drives the console's main window through xUnit tests: each test starts a MainFrame with a chosen
 * start-tab argument, pumps the Windows Forms message loop until loading and the first task
 * refresh are over, then calls the window's private handlers by reflection and checks controls,
 * the native task store and the config file. A static constructor points the native library's data
 * and home folders into a per-process temp folder and connects once. Each instance saves the
 * config file and starts a guard timer against unanswered dialogs; Dispose closes every form,
 * restores the host's arguments and the config, and then fails on any dialog the guard had to
 * close. Answer runs an action while a timer records and answers each modal dialog, which is how
 * tests read message boxes. The "jobs" tests walk whole features, and the "rules" tests pin down
 * filter text, timer intervals and tab indexes.
 */
extern alias soltero;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Cpp = soltero::GALVEVO.CppWraper;
using MainFrame = soltero::SOLTERO.MainFrame;

namespace Tests
{
    /// <summary>
    /// SOLTERO's jobs through MainFrame's own handlers (private, so reached by reflection), on the
    /// dtsl stand-in's store and the console's config file; then the rules they rest on.
    /// </summary>
    [Collection("UI")]
    public class SolteroTests : IDisposable
    {
        /// <summary>
        /// The folder name carries the process id, so two runs going at once never share a store,
        /// source files or home folder.
        /// </summary>
        static readonly string Temp = Path.Combine(Path.GetTempPath(), "soltero-tests-" + Process.GetCurrentProcess().Id);
        /// <summary>
        /// A fixed absolute path outside Temp; every test instance saves its text first and puts it
        /// back in Dispose.
        /// </summary>
        static readonly string ConfigPath = "/usr/share/Dorritec/dBeamer/dBeamer.Config";
        /// <summary>
        /// Captured at type initialisation, before any Start overwrites the runtime's main
        /// arguments, so Dispose can hand the host its own arguments back.
        /// </summary>
        static readonly string[] HostArgs = Environment.GetCommandLineArgs();
        /// <summary>
        /// Null when no config file existed before the test; Dispose then deletes whatever the test
        /// wrote.
        /// </summary>
        readonly string savedConfig;
        /// <summary>
        /// The guard ticks every 500 ms, but only while messages are being pumped, so an unanswered
        /// dialog is closed after somewhere between one and two intervals.
        /// </summary>
        readonly System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer { Interval = 500 };
        /// <summary>
        /// Each entry is "TypeName|Title" of a dialog the guard cancelled; Dispose asserts the list
        /// is empty.
        /// </summary>
        readonly List<string> unexpected = new List<string>();

        // MainFrame_Shown reads the start tab from the process's arguments; the test host's own
        // ("--port ...") are no tab index, so each start gets the console's arguments here.
        [DllImport("__Internal")]
        static extern int mono_runtime_set_main_args(int argc, string[] argv);

        /// <summary>
        /// Runs once before the first instance, so the environment variables are in place before
        /// ResourcesManagerInit and Connect make the library's first use.
        /// </summary>
        static SolteroTests()
        {
            Directory.CreateDirectory(Temp);
            // The store folder is fixed at the library's first use; a test run started before
            // keeps its own, so the tests find their tasks by id.
            Environment.SetEnvironmentVariable("DTSL_DATA", Path.Combine(Temp, "data"));
            // Send Home writes its log under this folder; the help test looks for
            // Temp/home/REF-7.log there.
            Environment.SetEnvironmentVariable("DTSL_HOME", Path.Combine(Temp, "home"));
            // Makes sure the config's folder exists, so saving setup can create the file on a
            // clean machine.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            // Resources are loaded before Connect; the tests build expected texts from them
            // through RcmgrGetstring.
            Cpp.ResourcesManagerInit();
            Cpp.Connect();
        }

        public SolteroTests()
        {
            // Read before the guard starts and before any form is shown, so the saved text is the
            // one the test began with.
            savedConfig = File.Exists(ConfigPath) ? File.ReadAllText(ConfigPath) : null;
            // A dialog no test answers is closed on the guard's second look and fails the test,
            // rather than leaving the run waiting.
            var seen = new HashSet<Form>();
            // The first tick that meets a modal form only notes it in seen; a later tick finding
            // it already noted records it and sets DialogResult, which ends that form's modal
            // loop.
            guard.Tick += delegate
            {
                // ToList takes a snapshot, because cancelling a dialog changes
                // Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList())
                {
                    if (seen.Add(f))
                        continue;
                    unexpected.Add(f.GetType().Name + "|" + f.Text);
                    f.DialogResult = DialogResult.Cancel;
                }
            };
            guard.Start();
        }

        /// <summary>
        /// The guard is disposed first so it can't act during teardown, and the assertion comes
        /// last so forms, arguments and config are restored even when it fails.
        /// </summary>
        public void Dispose()
        {
            guard.Dispose();
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                f.Close();
            mono_runtime_set_main_args(HostArgs.Length, HostArgs);
            // An empty saved file counts the same as a missing one: the config is deleted rather
            // than rewritten empty.
            if (!string.IsNullOrEmpty(savedConfig))
            {
                // The saved text goes to a side file first and is then moved over the deleted
                // config.
                File.WriteAllText(ConfigPath + ".test", savedConfig);
                File.Delete(ConfigPath);
                File.Move(ConfigPath + ".test", ConfigPath);
            }
            else
                File.Delete(ConfigPath);
            Assert.Empty(unexpected);
        }

        // ---- helpers ----

        static object Call(object o, string name, params object[] args)
        {
            // Takes the first non-public instance method whose name and parameter count match;
            // handlers are called as (sender, e), and tests pass null for both where the handler
            // ignores them.
            MethodInfo m = o.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(x => x.Name == name && x.GetParameters().Length == args.Length);
            // An exception thrown inside the handler reaches the test wrapped in a
            // TargetInvocationException.
            return m.Invoke(o, args);
        }

        /// <summary>
        /// Processes pending messages for at least ms milliseconds, sleeping 10 ms between rounds;
        /// the default gives timers and queued invokes 200 ms to run.
        /// </summary>
        static void Pump(int ms = 200)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static void PumpUntil(Func<bool> done, int ms = 15000)
        {
            // Fails the test with "timed out" when the wait gives false; the default allows 15
            // seconds.
            Assert.True(Ui.PumpUntil(done, ms), "timed out");
        }

        static MainFrame Start(string tab = "1")
        {
            // The argument list is program name plus tab index, so Start("2") puts "2" where
            // MainFrame_Shown looks for the start tab.
            mono_runtime_set_main_args(2, new[] { "SOLTERO.exe", tab });
            var form = new MainFrame();
            form.Show();
            // Load may come with the first messages; its last step names the product.
            PumpUntil(() => !form.Text.StartsWith("Product"));
            // A short pump lets the Shown handler start its work before the task refresh flag is
            // polled.
            Pump(300);
            // Returns only once the task list refresh has cleared lvOperationInProcess, so rows
            // are in place when the test looks.
            PumpUntil(() => !Ui.Get<bool>(form, "lvOperationInProcess"));
            return form;
        }

        /// <summary>
        /// Runs act while every dialog it opens is answered with result (after onDialog had its
        /// look); returns the texts each dialog held.
        /// </summary>
        static List<string> Answer(DialogResult result, Action act, Action<Form> onDialog = null)
        {
            // Unlike the guard, this timer answers a dialog on its first look, and ticks every 100
            // ms while the dialog's own modal loop pumps messages.
            var seen = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList())
                {
                    var texts = new StringBuilder(f.GetType().Name + "|" + f.Text);
                    // Every private string field of the dialog is appended, so message text kept
                    // in such fields ends up in the record the test searches.
                    foreach (FieldInfo fi in f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(x => x.FieldType == typeof(string)))
                        texts.Append("|" + fi.GetValue(f));
                    seen.Add(texts.ToString());
                    if (onDialog != null)
                        onDialog(f);
                    // The answer is set after onDialog ran, so onDialog can still tick boxes in
                    // the dialog before it closes.
                    f.DialogResult = result;
                }
            };
            timer.Start();
            try
            {
                act();
            }
            finally
            {
                // Disposed in finally, so a failing act leaves no timer answering later dialogs.
                timer.Dispose();
            }
            return seen;
        }

        static uint NewTask(string name, string source, string target)
        {
            // Starts at 1 so that a call that never sets the result also fails the assert below.
            int result = 1;
            string xml = "<Task><OperationName>" + name + "</OperationName><OperationType>BEAM</OperationType>"
                + "<SourceTargetList><SourceTargetPair><Source>" + source + "</Source><Target>" + target
                + "</Target><IsFile /></SourceTargetPair></SourceTargetList></Task>";
            // The name, source and target go into the task XML as they are; the store answers with
            // the new task's id as a string.
            string id = Cpp.CreateTask(xml, ref result);
            Assert.Equal(0, result);
            // Ids grow with each task; the double-click test keeps creating tasks until one has id
            // 10.
            return uint.Parse(id);
        }

        static ListViewItem Row(MainFrame form, uint id)
        {
            // Matches the first column's text exactly, so id 1 never matches row "10"; gives null
            // while the task isn't listed.
            return Ui.Get<ListView>(form, "lvOperation").Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == id.ToString());
        }

        static bool Refresh(MainFrame form)
        {
            // Runs the refresh timer's handler at once instead of waiting for its 30-second tick.
            Call(form, "timerOperation_Tick", null, null);
            // Always true, so it can lead a && chain inside PumpUntil and refresh on every poll.
            return true;
        }

        static uint Status(ListViewItem row)
        {
            // The long-task test waits for 3 while the engine is stopped, 4 after Resume, and 2
            // together with "Canceled" after Cancel.
            return ((soltero::GALVEVO.OperationData)row.Tag).taskStatus;
        }

        static string SmallSource()
        {
            // Every call rewrites the same small file; tasks only read it as their source.
            string src = Path.Combine(Temp, "src.txt");
            File.WriteAllText(src, "some data");
            return src;
        }

        // ---- jobs ----

        [Fact]
        public void SolteroStartRemovesCommandTabWithoutLicence()
        {
            // Default tab "1" opens on Operations with the command tab gone.
            using (var form = Start())
            {
                TabControl tabs = Ui.Get<TabControl>(form, "tabControl1");
                // Five tabs remain once the command tab is taken out.
                Assert.Equal(5, tabs.TabCount);
                Assert.DoesNotContain(Ui.Get<TabPage>(form, "tabCommand"), tabs.TabPages.Cast<TabPage>());
                Assert.Same(Ui.Get<TabPage>(form, "tabOperations"), tabs.SelectedTab);
                ToolStripStatusLabel bar = Ui.Get<ToolStripStatusLabel>(form, "tssMessage");
                // Without a licence the status bar shows the licence message, and its tag keeps
                // the message key.
                Assert.Equal(Cpp.RcmgrGetstring("GUI", "STR_GUI_LICENSE_INVALID_BAR"), bar.Text);
                Assert.Equal("SBMT_LICENSE_INVALID", bar.Tag.ToString());
                // The Load's last step has replaced the "Product" placeholder title.
                Assert.Equal("dBeamer Console", form.Text);
            }
        }

        [Fact]
        public void SolteroStartTabArgumentCountsWithoutTheCommandTab()
        {
            using (var form = Start("2"))
            {
                // Index 2 lands on Events, one place past Operations, since the command tab no
                // longer counts.
                Assert.Same(Ui.Get<TabPage>(form, "tabEvents"), Ui.Get<TabControl>(form, "tabControl1").SelectedTab);
            }
        }

        [Fact]
        public void SolteroOperationsListsTasksWithDetailsAndSort()
        {
            uint id = NewTask("ops-list", SmallSource(), Path.Combine(Temp, "dst-list.txt"));
            // Half a second passes between creating the task and loading the list.
            Thread.Sleep(500);
            using (var form = Start())
            {
                ListViewItem row = Row(form, id);
                Assert.NotNull(row);
                Assert.Equal("ops-list", row.SubItems[1].Text);
                // Selecting a row fills the detail box for that task.
                row.Selected = true;
                Pump();
                Assert.Contains("Task ID = " + id, Ui.Get<RichTextBox>(form, "richTextDetail").Text);

                ListView lv = Ui.Get<ListView>(form, "lvOperation");
                // The first click on column 0 sorts ascending and marks the header with an up
                // triangle.
                Call(form, "lvOperation_ColumnClick", lv, new ColumnClickEventArgs(0));
                Assert.EndsWith("\u25B2", lv.Columns[0].Text);
                uint[] ids = lv.Items.Cast<ListViewItem>().Select(i => uint.Parse(i.Text)).ToArray();
                Assert.Equal(ids.OrderBy(i => i), ids);
                // Clicking the same column again flips the order and the marker turns to a down
                // triangle.
                Call(form, "lvOperation_ColumnClick", lv, new ColumnClickEventArgs(0));
                Assert.EndsWith("\u25BC", lv.Columns[0].Text);
            }
        }

        [Fact]
        public void SolteroOperationsResumeAndCancelKeepTheirRows()
        {
            // A big sparse source, its engine stopped at once: the task reads as paused until resumed.
            string big = Path.Combine(Temp, "big.bin"), dst = Path.Combine(Temp, "dst-long.bin");
            // SetLength makes the file 1 << 32 = 4,294,967,296 bytes long without writing data, so
            // the copy can't finish before the engine is stopped.
            using (var f = File.Create(big)) f.SetLength(1L << 32);
            uint id = NewTask("ops-long", big, dst);
            var ops = new List<soltero::GALVEVO.OperationData>();
            // Reads the whole task list to learn which process runs the new task.
            Cpp.GetOperationDatas("", ref ops, -1, true);
            // SIGSTOP halts that process; WaitForExit only waits for the kill command.
            Process.Start("kill", "-STOP " + ops.Single(o => o.taskID == id).processID).WaitForExit();
            using (var form = Start())
            {
                ListViewItem row = Row(form, id);
                var lv = Ui.Get<soltero::SOLTERO.ListViewEx>(form, "lvOperation");
                // The first load builds the rows and their buttons on the UI thread.
                Assert.False(lv.GetEmbeddedControl(7, row.Index).InvokeRequired);
                // A task made after the start comes in at the top; the paused one keeps its buttons.
                uint later = NewTask("ops-later", SmallSource(), Path.Combine(Temp, "dst-later.txt"));
                // Each poll refreshes the list; it ends when the later task has a row and the
                // stopped one reads 3.
                PumpUntil(() => Refresh(form) && Row(form, later) != null && Status(Row(form, id)) == 3);
                // Column 8 holds the Resume button and column 7 the Cancel button of a row.
                Button resume = (Button)lv.GetEmbeddedControl(8, row.Index);
                Button cancel = (Button)lv.GetEmbeddedControl(7, row.Index);
                Assert.NotNull(resume);
                Assert.NotNull(cancel);
                // The newer task has no Resume button.
                Assert.Null(lv.GetEmbeddedControl(8, Row(form, later).Index));

                // Clicking a row's button also selects that row.
                resume.PerformClick();
                Assert.True(row.Selected);
                // After Resume the status reads 4 and the row loses its Resume button.
                PumpUntil(() => Refresh(form) && Status(row) == 4 && lv.GetEmbeddedControl(8, row.Index) == null);

                // The confirm dialog is kept and answered "don't ask again".
                CheckBox ask = Ui.Get<CheckBox>(form, "ckShowCancelConfirmDlg");
                // Checked means the confirm dialog is shown when Cancel is clicked.
                ask.Checked = true;
                // The Cancel button is taken from column 7 again after the refreshes, not reused
                // from the earlier lookup.
                cancel = (Button)lv.GetEmbeddedControl(7, row.Index);
                List<string> dialogs = Answer(DialogResult.OK, () => cancel.PerformClick(),
                    dlg => dlg.Controls.OfType<CheckBox>().Single().Checked = true);
                // Exactly one dialog came up, and ticking its only checkbox cleared the window's
                // own checkbox.
                Assert.Single(dialogs);
                Assert.False(ask.Checked);
                // The cancelled row stays in the list with status 2 and "Canceled" in column 6.
                PumpUntil(() => Refresh(form) && Status(row) == 2 && row.SubItems[6].Text == "Canceled");
            }
            // The target and the 4 GiB source are removed only after the window is closed.
            File.Delete(dst);
            File.Delete(big);
        }

        [Fact]
        public void SolteroDoubleClickShowsThatTasksEvents()
        {
            uint id = NewTask("ops-events", SmallSource(), Path.Combine(Temp, "dst-events.txt"));
            Thread.Sleep(500);
            using (var form = Start())
            {
                ListViewItem row = Row(form, id);
                row.Selected = true;
                Pump();
                // Double-clicking the selected row switches to Events and loads that task's
                // events.
                Call(form, "lvOperation_DoubleClick", null, null);
                PumpUntil(() => !Ui.Get<bool>(form, "bEventsInProgrssing") && Ui.Get<ListView>(form, "lvEventList").Items.Count > 0);
                Assert.Same(Ui.Get<TabPage>(form, "tabEvents"), Ui.Get<TabControl>(form, "tabControl1").SelectedTab);
                // The task filter is set to the row's id, and every listed event belongs to it.
                Assert.Equal(id.ToString(), Ui.Get<ComboBox>(form, "cbTaskID").Text);
                Assert.All(Ui.Get<ListView>(form, "lvEventList").Items.Cast<ListViewItem>(), i => Assert.Equal(id.ToString(), i.Text));
            }
            // Among all events, task 1's own rows are picked, not those of task 10.
            while (id < 10)
                id = NewTask("ops-events", SmallSource(), Path.Combine(Temp, "dst-events.txt"));
            Thread.Sleep(500);
            using (var form = Start())
            {
                TabControl tabs = Ui.Get<TabControl>(form, "tabControl1");
                ListView events = Ui.Get<ListView>(form, "lvEventList");
                tabs.SelectTab(Ui.Get<TabPage>(form, "tabEvents"));
                // With the default ALL filter, the wait ends once task 10's events are in the
                // list.
                Call(form, "btnApplyFilter_Click", null, null);
                PumpUntil(() => !Ui.Get<bool>(form, "bEventsInProgrssing") && events.Items.Cast<ListViewItem>().Any(i => i.Text == "10"));
                // The tab switch starts a refresh of the tasks; the pick comes once it is done.
                tabs.SelectTab(Ui.Get<TabPage>(form, "tabOperations"));
                Pump(500);
                PumpUntil(() => !Ui.Get<bool>(form, "lvOperationInProcess"));
                // Only row 1 is selected before the double-click.
                Ui.Get<ListView>(form, "lvOperation").SelectedItems.Clear();
                Row(form, 1).Selected = true;
                Pump();
                Call(form, "lvOperation_DoubleClick", null, null);
                // Exactly one event is selected, and it is task 1's, not one of task 10's.
                Assert.Equal("1", events.SelectedItems.Cast<ListViewItem>().Single().Text);
            }
        }

        [Fact]
        public void SolteroEventsApplyFilterListDetailsSortAndCount()
        {
            uint id = NewTask("ev-apply", SmallSource(), Path.Combine(Temp, "dst-apply.txt"));
            // A warning from another component, which the DTCMD filter must leave out.
            Cpp.Log(soltero::GALVEVO.elog_serverity_t.ELOG_WARNING, soltero::GALVEVO.comp_id_t.COMP_SOLTERO, "a console warning");
            Thread.Sleep(500);
            using (var form = Start())
            {
                Ui.Get<TabControl>(form, "tabControl1").SelectTab(Ui.Get<TabPage>(form, "tabEvents"));
                var components = Ui.Get<soltero::SOLTERO.CheckBoxComboBox>(form, "cbComponents");
                // Ticking one component clears the ALL item at index 1.
                components.CheckBoxItems.First(i => i.Text == "DTCMD").Checked = true;
                Assert.False(components.CheckBoxItems[1].Checked);
                Call(form, "btnApplyFilter_Click", null, null);
                ListView list = Ui.Get<ListView>(form, "lvEventList");
                PumpUntil(() => !Ui.Get<bool>(form, "bEventsInProgrssing") && list.Items.Count > 0);
                // Every row is from DTCMD, the new task's events are among them, and the count
                // label equals the row count.
                Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.Equal("DTCMD", i.SubItems[1].Text));
                Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.Text == id.ToString());
                Assert.Equal(list.Items.Count.ToString(), Ui.Get<Label>(form, "lblEventNum").Text);

                list.Items[0].Selected = true;
                Pump();
                // Selecting an event fills its details, including the component line.
                Assert.Contains(Cpp.RcmgrGetstring("GUI", "STR_GUI_COMPONENT_NAME") + " = DTCMD", Ui.Get<RichTextBox>(form, "richTextEventDetail").Text);
                // A click on the id column sorts the events ascending.
                Call(form, "lvEventList_ColumnClick", list, new ColumnClickEventArgs(0));
                uint[] ids = list.Items.Cast<ListViewItem>().Select(i => uint.Parse(i.Text)).ToArray();
                Assert.Equal(ids.OrderBy(i => i), ids);
            }
        }

        [Fact]
        public void SolteroSetupSaveResetAndCancel()
        {
            using (var form = Start())
            {
                // Setup values are changed in the controls first and reach the config only on
                // Save.
                NumericUpDown front = Ui.Get<NumericUpDown>(form, "numFrontInterval");
                front.Value = 12;
                // The log level is picked from the opened list with the mouse.
                ComboBox level = Ui.Get<ComboBox>(form, "cbLogLevel");
                level.DroppedDown = true;
                // The open list's control comes from the combo's private field, and the click
                // lands on the "Warning" item's rectangle as the list itself reports it.
                Control list = Ui.Get<Control>(level, "listbox_ctrl");
                Ui.Click(list, (System.Drawing.Rectangle)Call(list, "GetItemDisplayRectangle", level.FindStringExact("Warning"), 0));
                Assert.Equal("Warning", level.Text);
                NumericUpDown port = Ui.Get<NumericUpDown>(form, "numSMTPPort");
                port.Value = 2525;
                // Save writes the front interval and log level as elements of the config file.
                Call(form, "btnSaveSetup_Click", null, null);
                Assert.Contains("<FrontInterval>12</FrontInterval>", File.ReadAllText(ConfigPath));
                Assert.Contains("<DebugLevel>Warning</DebugLevel>", File.ReadAllText(ConfigPath));

                // SSL on sets its port; Cancel brings back the saved port with SSL off.
                front.Value = 13;
                Ui.Get<CheckBox>(form, "ckSSL").Checked = true;
                // Ticking SSL sets the port to 465.
                Assert.Equal(465, port.Value);
                // Cancel reloads the saved values, so 13 and 465 are lost while the file still
                // holds 12 and 2525.
                Call(form, "btnCancel_Click", null, null);
                Assert.Equal(12, front.Value);
                Assert.Equal(2525, port.Value);
                Assert.Contains("<FrontInterval>12</FrontInterval>", File.ReadAllText(ConfigPath));
                Assert.Contains("<SMTPPort>2525</SMTPPort>", File.ReadAllText(ConfigPath));

                // Reset asks one question; with Yes the front interval goes back to 30, and the
                // file is written too.
                List<string> dialogs = Answer(DialogResult.Yes, () => Call(form, "btnReset_Click", null, null));
                Assert.Single(dialogs);
                Assert.Equal(30, front.Value);
                Assert.Contains("<FrontInterval>30</FrontInterval>", File.ReadAllText(ConfigPath));
            }
        }

        [Fact]
        public void SolteroSetupTestMailReachesListener()
        {
            // Port 0 lets the system pick a free loopback port, which is read back below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var mail = new StringBuilder();
            // A one-connection SMTP server: greeting 220, 250 for each command, 354 after DATA and
            // 250 after the lone ".", 221 on QUIT, and every received line is appended to mail.
            var server = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var reader = new StreamReader(client.GetStream()))
                using (var writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true })
                {
                    writer.WriteLine("220 test");
                    bool data = false;
                    for (string line; (line = reader.ReadLine()) != null; )
                    {
                        mail.AppendLine(line);
                        if (data) { if (line == ".") { data = false; writer.WriteLine("250 ok"); } }
                        else if (line.StartsWith("DATA")) { data = true; writer.WriteLine("354 go"); }
                        else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                        else writer.WriteLine("250 ok");
                    }
                }
            });
            server.Start();
            using (var form = Start())
            {
                Ui.Get<TextBox>(form, "textSMTPServer").Text = "127.0.0.1";
                Ui.Get<NumericUpDown>(form, "numSMTPPort").Value = port;
                Ui.Get<TextBox>(form, "textEmailID").Text = "console@example.org";
                Ui.Get<TextBox>(form, "textRecipientEmail").Text = "admin@example.org";
                // The Test button sends one mail to the listener and reports success in a single
                // dialog.
                List<string> dialogs = Answer(DialogResult.OK, () => Call(form, "btnTest_Click", null, null));
                Assert.Contains(Cpp.RcmgrGetstring("GUI", "STR_GUI_SEND_MAIL_SUCCESS"), Assert.Single(dialogs));
            }
            // Waits up to 5 seconds for the server thread before reading mail.
            server.Join(5000);
            listener.Stop();
            // The recipient appears in the envelope, and the subject in the message.
            Assert.Contains("RCPT TO:<admin@example.org>", mail.ToString());
            Assert.Contains("Subject: Test Mail", mail.ToString());
        }

        [Fact]
        public void SolteroLicenseActivateIsRefusedAndStatusBarLeadsThere()
        {
            using (var form = Start())
            {
                TextBox key1 = Ui.Get<TextBox>(form, "txtSplit1");
                // Ten typed characters are uppercased and split five and five across the two key
                // boxes.
                key1.Text = "abcde12345";
                Assert.Equal("ABCDE", key1.Text);
                Assert.Equal("12345", Ui.Get<TextBox>(form, "txtSplit2").Text);
                // The contract id joins the parts with a dash.
                Assert.Equal("ABCDE-12345", Ui.Get<string>(form, "contractID"));

                // Activation fails with one message, and the tab count stays at five.
                List<string> dialogs = Answer(DialogResult.OK, () => Call(form, "btnRefreshLicense_Click", null, null));
                Assert.Contains("Cannot activate the license key", Assert.Single(dialogs));
                TabControl tabs = Ui.Get<TabControl>(form, "tabControl1");
                Assert.Equal(5, tabs.TabCount);

                // Clicking the status bar opens the License tab.
                Call(form, "tssMessage_Click", null, null);
                Assert.Same(Ui.Get<TabPage>(form, "tabLicense"), tabs.SelectedTab);
                // The help dialog names the OEM company link.
                dialogs = Answer(DialogResult.OK, () => Call(form, "btnLogonAcctHelp_Click", null, null));
                Assert.Contains(soltero::DTOEM.OEMConstants.VERS_COMPANYLINK_STR, Assert.Single(dialogs));
            }
        }

        [Fact]
        public void SolteroHelpSendHomeAndAbout()
        {
            using (var form = Start())
            {
                Button send = Ui.Get<Button>(form, "btnSend");
                // Send is enabled only while a reference number is entered.
                Assert.False(send.Enabled);
                Ui.Get<TextBox>(form, "textReferenceNum").Text = "REF-7";
                Assert.True(send.Enabled);
                List<string> dialogs = Answer(DialogResult.OK, () => Call(form, "btnSend_Click", null, null));
                Assert.Contains(Cpp.RcmgrGetstring("GUI", "STR_GUI_SEND_HOME_SUCCESS"), Assert.Single(dialogs));
                // Send Home writes a log named after the reference into the home folder.
                Assert.True(File.Exists(Path.Combine(Temp, "home", "REF-7.log")));
                Ui.Get<TextBox>(form, "textReferenceNum").Text = "";
                Assert.False(send.Enabled);

                dialogs = Answer(DialogResult.OK, () => Call(form, "btnAbout_Click", null, null));
                // The About dialog's type name is "About".
                Assert.StartsWith("About|", Assert.Single(dialogs));
            }
        }

        [Fact]
        public void SolteroKeepsWindowColumnsAndCancelConfirmChoice()
        {
            // Position and size are set to values unlikely to be the defaults.
            var bounds = new System.Drawing.Rectangle(30, 40, 820, 560);
            using (var form = Start())
            {
                form.Bounds = bounds;
                Ui.Get<ListView>(form, "lvOperation").Columns[1].Width = 222;
                Ui.Get<ListView>(form, "lvEventList").Columns[4].Width = 333;
                Ui.Get<CheckBox>(form, "ckShowCancelConfirmDlg").Checked = false;
                // Closing the window stores its bounds, the two column widths and the confirm
                // choice.
                form.Close();
            }
            using (var form = Start())
            {
                // The second start brings back every stored value.
                Assert.Equal(bounds, form.Bounds);
                Assert.Equal(222, Ui.Get<ListView>(form, "lvOperation").Columns[1].Width);
                Assert.Equal(333, Ui.Get<ListView>(form, "lvEventList").Columns[4].Width);
                Assert.False(Ui.Get<CheckBox>(form, "ckShowCancelConfirmDlg").Checked);
                // The confirm choice is stored as checked again when this window closes.
                Ui.Get<CheckBox>(form, "ckShowCancelConfirmDlg").Checked = true;
                form.Close();
            }
        }

        // ---- rules ----

        [Fact]
        public void SolteroEventsFilterFollowsAllAndPicks()
        {
            using (var form = Start())
            {
                var tasks = Ui.Get<soltero::SOLTERO.CheckBoxComboBox>(form, "cbTaskID");
                var components = Ui.Get<soltero::SOLTERO.CheckBoxComboBox>(form, "cbComponents");
                // Entries added to the task combo come after ALL, which sits at index 1.
                tasks.Items.Add("7");
                tasks.Items.Add("9");
                Assert.Equal("ALL", tasks.CheckBoxItems[1].Text);
                Assert.Equal("ALL", tasks.Text);
                tasks.CheckBoxItems.First(i => i.Text == "7").Checked = true;
                tasks.CheckBoxItems.First(i => i.Text == "9").Checked = true;
                // Ticking specific tasks clears ALL, and the text lists them with ", ".
                Assert.False(tasks.CheckBoxItems[1].Checked);
                Assert.Equal("7, 9", tasks.Text);
                components.CheckBoxItems.First(i => i.Text == "DTCMD").Checked = true;
                components.CheckBoxItems.First(i => i.Text == "SOLTERO").Checked = true;
                // The level is typed in lower case and is upper-cased in the filter.
                Ui.Get<ComboBox>(form, "cbDebugLevel").Text = "warning";
                Call(form, "btnApplyFilter_Click", null, null);
                // Task ids are joined without spaces, and components come out as SOLTERO,DTCMD,
                // not in the order they were ticked.
                Assert.Equal("<filter><taskid>7,9</taskid><component>SOLTERO,DTCMD</component><debugLevel>WARNING</debugLevel></filter>",
                    Ui.Get<string>(form, "eventFilter"));

                // Ticking ALL again shows "ALL" as the text.
                components.CheckBoxItems[1].Checked = true;
                Assert.Equal("ALL", components.Text);
                // The event level list has no "Debug" entry.
                Assert.Equal(-1, Ui.Get<ComboBox>(form, "cbDebugLevel").FindStringExact("Debug"));
                // Waits for the Apply's event load before the form is disposed.
                PumpUntil(() => !Ui.Get<bool>(form, "bEventsInProgrssing"));
            }
        }

        [Fact]
        public void SolteroTabIndexesHoldWithoutTheCommandTab()
        {
            uint id = NewTask("tab-rule", SmallSource(), Path.Combine(Temp, "dst-tab.txt"));
            using (var form = Start())
            {
                TabControl tabs = Ui.Get<TabControl>(form, "tabControl1");
                var timerOperation = Ui.Get<System.Windows.Forms.Timer>(form, "timerOperation");
                var timerEvent = Ui.Get<System.Windows.Forms.Timer>(form, "timerEvent");
                // On Operations the task timer runs every 30 s and the event timer every 300 s.
                Assert.Equal(30000, timerOperation.Interval);
                Assert.Equal(300000, timerEvent.Interval);

                tabs.SelectTab(Ui.Get<TabPage>(form, "tabEvents"));
                Pump();
                // On Events the two intervals swap, and the info label shows.
                Assert.Equal(300000, timerOperation.Interval);
                Assert.Equal(30000, timerEvent.Interval);
                Assert.True(Ui.Get<ToolStripStatusLabel>(form, "tssMessage_Info").Visible);

                // F5 on Events refreshes the events after an Apply; on Operations, the tasks.
                Call(form, "btnApplyFilter_Click", null, null);
                ListView events = Ui.Get<ListView>(form, "lvEventList");
                // bApplyed marks that a filter was applied, which F5 on Events needs before it
                // reloads.
                PumpUntil(() => Ui.Get<bool>(form, "bApplyed") && !Ui.Get<bool>(form, "bEventsInProgrssing"));
                int before = events.Items.Count;
                Cpp.Log(soltero::GALVEVO.elog_serverity_t.ELOG_ERROR, soltero::GALVEVO.comp_id_t.COMP_SOLTERO, "after apply");
                Call(form, "MainFrame_KeyUp", form, new KeyEventArgs(Keys.F5));
                // The error logged after Apply appears once F5 has reloaded the events.
                PumpUntil(() => events.Items.Count > before);

                // The tab switch itself starts a refresh; F5 comes once that one is done.
                tabs.SelectTab(Ui.Get<TabPage>(form, "tabOperations"));
                Pump(500);
                PumpUntil(() => !Ui.Get<bool>(form, "lvOperationInProcess"));
                uint later = NewTask("tab-rule-later", SmallSource(), Path.Combine(Temp, "dst-tab2.txt"));
                Call(form, "MainFrame_KeyUp", form, new KeyEventArgs(Keys.F5));
                // F5 on Operations lists the task made after the refresh.
                PumpUntil(() => Row(form, later) != null);

                tabs.SelectTab(Ui.Get<TabPage>(form, "tabSetup"));
                Pump();
                // On Setup the info label hides, and the task timer keeps its slow 300 s interval.
                Assert.False(Ui.Get<ToolStripStatusLabel>(form, "tssMessage_Info").Visible);
                Assert.Equal(300000, timerOperation.Interval);
            }
        }
    }
}
