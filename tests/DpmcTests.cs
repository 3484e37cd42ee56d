/*
 * Drives both recovery programs end to end through their own forms and handlers. The two programs
 * share namespace and type names, so each is reached through its own extern alias. ServerTree
 * builds a server directory tree per test and points environment variables at it. Dialogs answers
 * every modal box from a UI timer while a handler blocks, and Ui reaches private fields and
 * handlers by reflection. Each test connects to "srv", walks machines, data sources and versions,
 * then checks lists, recovery rows, dialog texts and copied files.
 */
extern alias dpme;
extern alias dpme2;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using FrmDPME = dpme::DPME.FrmDPME;
using MainFrame = dpme2::DPME.MainFrame;

namespace Tests
{
    /// <summary>
    /// A DPM server tree for the dpmc stand-in, in a temp folder named by DPMC_ROOT: server "srv"
    /// with machine "host.test" (FS source Files with two versions and nested folders, SQL source
    /// Sales with a full and an incremental container, Hyper-V source VM1) and a machine named as
    /// this host (FS source Files).
    /// Drive-letter targets land under Drives (DTSL_DRIVES). Both settings are set per test.
    /// </summary>
    sealed class ServerTree : IDisposable
    {
        /// <summary>
        /// Version folder names used in the tree. The tests expect every version list to show
        /// Latest before Older.
        /// </summary>
        public const string Latest = "2024-05-02 21.00", Older = "2024-05-01 21.00";
        /// <summary>
        /// Static, so the local name is worked out once through FrmDPME's own GetFQDN. The second
        /// machine then carries the name the program itself computes for this computer.
        /// </summary>
        public static readonly string Host = LocalName();
        public readonly string Root, Out, Drives, Machine;

        public ServerTree()
        {
            // A fresh GUID-named folder per instance keeps runs apart. Out is created at once
            // because dialogs pick it as an existing target, while Drives is not created here.
            Root = Path.Combine(Path.GetTempPath(), "dpmc-" + Guid.NewGuid().ToString("N"));
            Out = Directory.CreateDirectory(Path.Combine(Root, "out")).FullName;
            Drives = Path.Combine(Root, "drives");
            Machine = Path.Combine(Root, "srv", "host.test");
            Put("Files/" + Latest + "/docs/a.txt", "a new");
            Put("Files/" + Latest + "/docs/sub/deep.txt", "deep");
            Put("Files/" + Latest + "/readme.txt", "readme");
            Put("Files/" + Older + "/docs/a.txt", "a old");
            Put("Sales/type", "SQL");
            Put("Sales/" + Latest + "/Full/C/Data/sales.mdf", "mdf");
            Put("Sales/" + Latest + "/Incr/0502-2100/C/DPM_SQL_PROTECT/SRV/Sales/Backup/sales.trn", "trn");
            Put("VM1/type", "HYPERV");
            Put("VM1/" + Latest + "/Full/D/VMs/vm1.vhdx", "vhdx");
            // The leading ../ climbs out of Machine, so these files land in a machine folder named
            // Host beside host.test.
            Put("../" + Host + "/Files/" + Latest + "/x.txt", "x new");
            Put("../" + Host + "/Files/" + Older + "/x.txt", "x old");
            // These variables are process-wide and are set only after the tree exists. The UI
            // collection keeps the tests from running at the same time and overwriting each
            // other's settings.
            Environment.SetEnvironmentVariable("DPMC_ROOT", Root);
            Environment.SetEnvironmentVariable("DTSL_DRIVES", Drives);
        }

        public void Put(string rel, string text)
        {
            // rel uses forward slashes, which Path.Combine accepts. CreateDirectory makes every
            // missing parent before the file is written.
            string path = Path.Combine(Machine, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        static string LocalName()
        {
            using (var form = new FrmDPME())
            {
                return form.GetFQDN();
            }
        }

        /// <summary>Waits for a recovered file (the task engine copies in its own process).</summary>
        public static string Arrived(string path)
        {
            // Polls up to 200 times at 100 ms, about 20 seconds. If the file never appears,
            // ReadAllText throws and fails the test.
            for (int i = 0; i < 200 && !File.Exists(path); i++)
            {
                Thread.Sleep(100);
            }
            // The extra 200 ms gives the other process time to finish writing after the file first
            // appears.
            Thread.Sleep(200);
            return File.ReadAllText(path);
        }

        public void Dispose()
        {
            // An IOException, such as a file still held open, is swallowed so cleanup never fails
            // a test; the folder may then remain.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>Answers the modal dialogs a handler opens (message boxes, folder and location
    /// dialogs) and records their texts; a folder dialog picks Folder.</summary>
    sealed class Dialogs : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        /// <summary>
        /// Chooses the text of the button to press for each dialog. The default presses OK, and a
        /// test may supply a function that also changes the dialog before answering.
        /// </summary>
        public Func<Form, string> Choose = f => "OK";
        public string Folder;
        /// <summary>
        /// A Forms timer ticks on the UI thread, so it still fires while a handler waits in a modal
        /// dialog's message loop.
        /// </summary>
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };

        public Dialogs()
        {
            timer.Tick += delegate
            {
                // ToArray copies the list first, because pressing a button closes a form and
                // changes OpenForms during the loop. Only modal forms are answered, so the main
                // form under test is left alone.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    // Mono's folder dialog returns its dialog's SelectedPath on OK.
                    Control folders = Ui.Controls(f).FirstOrDefault(c => c.GetType().Name == "FolderBrowserTreeView");
                    if (folders != null)
                    {
                        Ui.Get<FolderBrowserDialog>(folders, "parentDialog").SelectedPath = Folder;
                    }
                    // Message boxes keep their text in a private msgbox_text field, and that text
                    // is recorded; any other dialog is recorded by its title.
                    FieldInfo text = f.GetType().GetField("msgbox_text", Ui.All);
                    Texts.Add(text != null ? (string)text.GetValue(f) : f.Text);
                    string button = Choose(f);
                    // First throws when no button with the chosen text exists on the dialog.
                    Ui.Controls(f).OfType<Button>().First(b => b.Text == button).PerformClick();
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            // Disposing stops the timer, so dialogs opened after the using block are no longer
            // answered.
            timer.Dispose();
        }
    }

    static class Ui
    {
        /// <summary>
        /// Instance members of any access, which is what reaching the forms' private fields and
        /// handlers needs.
        /// </summary>
        public const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static T Get<T>(object o, string name)
        {
            // GetField returns null for an unknown name, so a misspelled field name throws here.
            return (T)o.GetType().GetField(name, All).GetValue(o);
        }

        /// <summary>Runs one of the form's own handlers.</summary>
        public static void Call(object o, string name, params object[] args)
        {
            try
            {
                o.GetType().GetMethod(name, All).Invoke(o, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception with its original stack, so asserts and
                // xunit see it rather than the reflection wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Pumps the UI until done holds; false when ms ran out first.</summary>
        public static bool PumpUntil(Func<bool> done, int ms = 30000)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // done is checked only after each pump, so even a condition that already holds waits
            // for one round of messages.
            while (sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                if (done()) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>A left click (or double-click) in the middle of at, as the window system sends it.</summary>
        public static void Click(Control c, System.Drawing.Rectangle at, bool twice = false)
        {
            var point = new System.Drawing.Point(at.Left + at.Width / 2, at.Top + at.Height / 2);
            // Packs the middle point with Y in the high 16 bits and X in the low ones. Example: a
            // rectangle at (100, 20) sized 80 by 22 gives the point (140, 31), so 31 << 16 | 140 =
            // 2031756.
            var xy = (IntPtr)(point.Y << 16 | point.X);
            // Mono's grid finds the double-clicked cell under the pointer.
            Cursor.Position = c.PointToScreen(point);
            // Calling WndProc by reflection hands the messages straight to the control, as if the
            // window system had sent them, without any real input.
            MethodInfo wndProc = c.GetType().GetMethod("WndProc", All);
            foreach (int msg in twice ? new[] { 0x201, 0x202, 0x203, 0x202 } : new[] { 0x201, 0x202 })
            {
                // wParam is 1 for every message except 0x202, where it is 0. DoEvents after each
                // message runs whatever the control queued in response before the next one is
                // sent.
                wndProc.Invoke(c, new object[] { Message.Create(c.Handle, msg, (IntPtr)(msg == 0x202 ? 0 : 1), xy) });
                Application.DoEvents();
            }
        }

        public static IEnumerable<Control> Controls(Control c)
        {
            // Walks depth first, each control before its children, over the whole tree below c but
            // not c itself.
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));
        }

        public static string[] Items(ListBox box)
        {
            return box.Items.Cast<object>().Select(x => x.ToString()).ToArray();
        }

        public static void Select(ListBox box, string name)
        {
            box.ClearSelected();
            // Clears first so a multi-select box ends with only this item. A missing name gives
            // index -1, and SetSelected then throws.
            box.SetSelected(Array.IndexOf(Items(box), name), true);
        }

        public static string[] Texts(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        public static TreeNode Node(TreeNodeCollection nodes, string text)
        {
            // First throws when no node has the text, so the test fails at the missing node.
            return nodes.Cast<TreeNode>().First(n => n.Text == text);
        }

        public static string[][] Rows(DataGridView grid)
        {
            // Each row reads as source name, target path and the Tag the program stores, which is
            // the item's path below the version, such as \docs\sub.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => new[] { (string)r.Cells[0].Value, (string)r.Cells[1].Value, (string)r.Tag }).ToArray();
        }
    }

    /// <summary>
    /// The dpmc stand-in (stubs/dpmc) through the programs' own code: one test per job of dpme
    /// (FrmDPME) and dpme2 (MainFrame).
    /// </summary>
    [Collection("UI")]
    public class DpmcTests : IDisposable
    {
        /// <summary>
        /// xunit makes a new instance per test, so each test gets its own tree and environment
        /// settings, which Dispose removes again.
        /// </summary>
        readonly ServerTree tree = new ServerTree();

        public void Dispose()
        {
            tree.Dispose();
        }

        static string Out(string dir, string name)
        {
            // Joined with a backslash because the expected targets use one, even where
            // Path.Combine would use a slash.
            return dir + "\\" + name;
        }

        // ---- dpme (FrmDPME) ----

        static FrmDPME Dpme()
        {
            var form = new FrmDPME();
            StartTests.Pump(form);
            Ui.Get<TextBox>(form, "txtDMPServer").Text = "srv";
            // The handler is called directly with a null sender, as the tests do for most
            // handlers.
            Ui.Call(form, "btnConnection_Click", null, EventArgs.Empty);
            return form;
        }

        /// <summary>Connects, picks machine, data source and version (index in the list).</summary>
        static FrmDPME Dpme(string machine, string ds, int version = 0)
        {
            FrmDPME form = Dpme();
            var machines = Ui.Get<ComboBox>(form, "cboProtectedServers");
            // Setting SelectedItem in code does not raise SelectionChangeCommitted, so that
            // handler is called by hand next.
            machines.SelectedItem = machines.Items.Cast<object>().First(m => m.ToString() == machine);
            Ui.Call(form, "cboProtectedServers_SelectionChangeCommitted", machines, EventArgs.Empty);
            Ui.Select(Ui.Get<ListBox>(form, "lstBoxDataSource"), ds);
            // Index 0 is the version already chosen once the data source is selected, so only
            // another index needs setting.
            if (version > 0)
            {
                Ui.Get<ListBox>(form, "lstBoxVersions").SelectedIndex = version;
            }
            return form;
        }

        [Fact]
        public void DpmeConnectListsProtectedServersAndDataSources()
        {
            using (FrmDPME form = Dpme())
            {
                var machines = Ui.Get<ComboBox>(form, "cboProtectedServers");
                // Machines appear in ordinal order, so which one comes first depends on the
                // computed local name.
                Assert.Equal(new[] { "host.test", ServerTree.Host }.OrderBy(x => x, StringComparer.Ordinal), machines.Items.Cast<object>().Select(m => m.ToString()));
                Assert.Equal(0, machines.SelectedIndex);
                Assert.False(Ui.Get<Button>(form, "btnConnection").Enabled);
            }
        }

        [Fact]
        public void DpmeProtectedServerListsItsDataSources()
        {
            using (FrmDPME form = Dpme("host.test", "Files"))
            {
                Assert.Equal(new[] { "Files", "Sales", "VM1" }, Ui.Items(Ui.Get<ListBox>(form, "lstBoxDataSource")));
            }
            // The local machine has only its Files source, which tells the two machines' lists
            // apart.
            using (FrmDPME form = Dpme(ServerTree.Host, "Files"))
            {
                Assert.Equal(new[] { "Files" }, Ui.Items(Ui.Get<ListBox>(form, "lstBoxDataSource")));
            }
        }

        [Fact]
        public void DpmeDataSourceShowsTypeVersionsAndMountsTheLatest()
        {
            using (FrmDPME form = Dpme("host.test", "Files"))
            {
                Assert.Equal("Version:   File System", Ui.Get<Label>(form, "lblVersions").Text);
                Assert.Equal(new[] { ServerTree.Latest, ServerTree.Older }, Ui.Items(Ui.Get<ListBox>(form, "lstBoxVersions")));
                Assert.Equal(ServerTree.Latest, Ui.Get<GroupBox>(form, "grpObject").Text);
                Assert.Equal(new[] { "docs", "readme.txt" }, Ui.Items(Ui.Get<ListBox>(form, "lstParentFiles")));
            }
            using (FrmDPME form = Dpme("host.test", "Sales"))
            {
                Assert.Equal("Version:   SQL Database", Ui.Get<Label>(form, "lblVersions").Text);
                // For a SQL source, the top level lists the Full and Incr containers instead of
                // files.
                Assert.Equal(new[] { "Full", "Incr" }, Ui.Items(Ui.Get<ListBox>(form, "lstParentFiles")));
            }
        }

        [Fact]
        public void DpmeAnotherVersion()
        {
            using (FrmDPME form = Dpme("host.test", "Files", 1))
            {
                Assert.Equal(ServerTree.Older, Ui.Get<GroupBox>(form, "grpObject").Text);
                // The older version holds only docs/a.txt, so the missing readme.txt shows that
                // the older version was mounted.
                Assert.Equal(new[] { "docs" }, Ui.Items(Ui.Get<ListBox>(form, "lstParentFiles")));
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "docs");
                Assert.Equal(new[] { "a.txt" }, Ui.Items(Ui.Get<ListBox>(form, "lstChildFiles")));
            }
        }

        [Fact]
        public void DpmeParentItemChildren()
        {
            using (FrmDPME form = Dpme("host.test", "Files"))
            {
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "docs");
                Assert.Equal(new[] { "a.txt", "sub" }, Ui.Items(Ui.Get<ListBox>(form, "lstChildFiles")));
            }
            using (FrmDPME form = Dpme("host.test", "Sales"))
            {
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "Incr");
                // Incr's child is its single file, listed with its whole path below the container
                // rather than as a folder to step into.
                Assert.Equal(new[] { @"Incr\0502-2100\C\DPM_SQL_PROTECT\SRV\Sales\Backup\sales.trn" }, Ui.Items(Ui.Get<ListBox>(form, "lstChildFiles")));
            }
        }

        [Fact]
        public void DpmeIntoAFolderAndBackUp()
        {
            using (FrmDPME form = Dpme("host.test", "Files"))
            {
                ListBox children = Ui.Get<ListBox>(form, "lstChildFiles");
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "docs");
                Ui.Select(children, "sub");
                // Double-clicking a folder opens it in the child list with a .. entry on top;
                // selecting .. returns to the parent's children.
                Ui.Call(form, "lstChildFiles_DoubleClick", children, EventArgs.Empty);
                Assert.Equal(new[] { "..", "deep.txt" }, Ui.Items(children));
                Ui.Select(children, "..");
                Assert.Equal(new[] { "a.txt", "sub" }, Ui.Items(children));
            }
        }

        [Fact]
        public void DpmeAddPairs()
        {
            using (FrmDPME form = Dpme("host.test", "Files"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "docs");
                Ui.Select(Ui.Get<ListBox>(form, "lstChildFiles"), "sub");
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                // A share keeps its leading \\.
                dialogs.Folder = @"\\nas\share";
                Ui.Select(Ui.Get<ListBox>(form, "lstChildFiles"), "a.txt");
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                // Each target is the picked folder plus the item name, and rows stay in the order
                // they were added.
                Assert.Equal(new[] { new[] { "sub", Out(tree.Out, "sub"), @"\docs\sub" }, new[] { "a.txt", @"\\nas\share\a.txt", @"\docs\a.txt" } }, Ui.Rows(Ui.Get<DataGridView>(form, "dgPaths")));
            }
            // A version's own file, its name shorter than "Full", makes no pair.
            tree.Put("Sales/" + ServerTree.Latest + "/log", "log");
            using (FrmDPME form = Dpme("host.test", "Sales"))
            {
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "Full");
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "Incr");
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "log");
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                string trn = @"Incr\0502-2100\C\DPM_SQL_PROTECT\SRV\Sales\Backup\sales.trn";
                // SQL targets ignore the picked folder. The drive letter after the container
                // becomes the drive, so Full\C\Data\sales.mdf goes to C:\Data\sales.mdf, and the
                // folder right after Incr is dropped as well.
                Assert.Equal(new[] {
                    new[] { @"Full\C\Data\sales.mdf", @"C:\Data\sales.mdf", @"\Full\C\Data\sales.mdf" },
                    new[] { trn, @"C:\DPM_SQL_PROTECT\SRV\Sales\Backup\sales.trn", @"\" + trn } }, Ui.Rows(Ui.Get<DataGridView>(form, "dgPaths")));
            }
        }

        [Fact]
        public void DpmeChangeTargetAndDeletePairs()
        {
            using (FrmDPME form = Dpme("host.test", "Files"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                var grid = Ui.Get<DataGridView>(form, "dgPaths");
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "readme.txt");
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                dialogs.Folder = Directory.CreateDirectory(Path.Combine(tree.Root, "other")).FullName;
                // A real double-click on the target cell opens the folder dialog, which Dialogs
                // answers with the new folder; EndEdit then commits the cell.
                Ui.Click(grid, grid.GetCellDisplayRectangle(1, 0, false), true);
                grid.EndEdit();
                Assert.Equal(Out(dialogs.Folder, "readme.txt"), grid.Rows[0].Cells[1].Value);
                Ui.Call(form, "btnDelete_Click", null, EventArgs.Empty);
                Assert.Equal(0, grid.Rows.Count);
                // With the only row gone, the recover button is disabled again.
                Assert.False(Ui.Get<Button>(form, "btnBEMToServer").Enabled);
            }
        }

        [Fact]
        public void DpmeBeamConfirmationTexts()
        {
            // Each text belongs to one pick, in order: the latest version on host.test, the older
            // version on the local machine, then the older version on host.test.
            string[] expected = {
                "Please make sure that the latest version is consistent",
                "Please modify the DPM protection group",
                "Click OK to start the recovery." };
            var shown = new List<string>();
            foreach (var pick in new[] { Tuple.Create("host.test", 0), Tuple.Create(ServerTree.Host, 1), Tuple.Create("host.test", 1) })
            {
                using (FrmDPME form = Dpme(pick.Item1, "Files", pick.Item2))
                using (var dialogs = new Dialogs { Choose = f => "Cancel" })
                {
                    Ui.Get<CheckBox>(form, "ckShowRestoreConfirmDlg").Checked = true;
                    Ui.Call(form, "btnBEMToServer_Click", null, EventArgs.Empty);
                    shown.AddRange(dialogs.Texts);
                }
            }
            Assert.Equal(3, shown.Count);
            for (int i = 0; i < 3; i++)
            {
                Assert.StartsWith(expected[i], shown[i]);
            }
        }

        [Fact]
        public void DpmeBeamRecoversFiles()
        {
            using (FrmDPME form = Dpme("host.test", "Files"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                Ui.Get<CheckBox>(form, "ckShowRestoreConfirmDlg").Checked = true;
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "docs");
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Ui.Call(form, "btnBEMToServer_Click", null, EventArgs.Empty);
                // The success box is the last dialog; earlier entries include the folder dialog
                // from Add and the confirmation.
                Assert.Equal("Command Execution Success!", dialogs.Texts.Last());
                Assert.Equal(0, Ui.Get<DataGridView>(form, "dgPaths").Rows.Count);
                // Arrived waits because the copy runs in another process. Once deep.txt has
                // arrived, a.txt is read directly.
                Assert.Equal("deep", ServerTree.Arrived(Path.Combine(tree.Out, "docs", "sub", "deep.txt")));
                Assert.Equal("a new", File.ReadAllText(Path.Combine(tree.Out, "docs", "a.txt")));
            }
        }

        [Fact]
        public void DpmeBeamHyperVThroughRestore()
        {
            using (FrmDPME form = Dpme("host.test", "VM1"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                // With confirmation off, any recorded text would have to come from some other
                // step.
                Ui.Get<CheckBox>(form, "ckShowRestoreConfirmDlg").Checked = false;
                Ui.Select(Ui.Get<ListBox>(form, "lstParentFiles"), "Full");
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Ui.Call(form, "btnBEMToServer_Click", null, EventArgs.Empty);
                // dpmc_restore started the task: no fallback prompt and no file-level run.
                Assert.Empty(dialogs.Texts);
                // Hyper-V content goes to the drive named in the container path, redirected under
                // Drives, and not to the picked Out folder.
                Assert.Equal("vhdx", ServerTree.Arrived(Path.Combine(tree.Drives, "D", "VMs", "vm1.vhdx")));
            }
        }

        [Fact]
        public void DpmeKeepsConfirmChoiceAndLayout()
        {
            using (FrmDPME form = Dpme())
            {
                Ui.Get<CheckBox>(form, "ckShowRestoreConfirmDlg").Checked = false;
                Ui.Get<SplitContainer>(form, "scMain").SplitterDistance = 120;
                Ui.Get<SplitContainer>(form, "scDataSource").SplitterDistance = 260;
                // Closing writes the choice and both splitter positions, which the second form
                // then reads back.
                form.Close();
            }
            using (var form = new FrmDPME())
            {
                StartTests.Pump(form);
                Assert.False(Ui.Get<CheckBox>(form, "ckShowRestoreConfirmDlg").Checked);
                Assert.Equal(120, Ui.Get<SplitContainer>(form, "scMain").SplitterDistance);
                Assert.Equal(260, Ui.Get<SplitContainer>(form, "scDataSource").SplitterDistance);
                // Confirmation is turned on again so later tests start with it shown.
                Ui.Get<CheckBox>(form, "ckShowRestoreConfirmDlg").Checked = true;
                form.Close();
            }
        }

        [Fact]
        public void DpmeWrongServerShowsCannotConnect()
        {
            using (var form = Dpme())
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                // The list is filled first, so the test can see the failed connect empty it.
                Assert.NotEmpty(Ui.Get<ComboBox>(form, "cboProtectedServers").Items);
                Ui.Get<TextBox>(form, "txtDMPServer").Text = "nosuchserver";
                Ui.Call(form, "btnConnection_Click", null, EventArgs.Empty);
                Assert.Contains("cannot be reached", dialogs.Texts.Single());
                Assert.Empty(Ui.Get<ComboBox>(form, "cboProtectedServers").Items);
            }
        }

        // ---- dpme2 (MainFrame) ----

        static string Gui(string id)
        {
            // Texts come from dpme2's loaded resources, so the asserts follow whatever strings are
            // loaded rather than fixed wording.
            return dpme2::GALVEVO.CppWraper.RcmgrGetstring("GUI", id);
        }

        static MainFrame Dpme2()
        {
            // Resources are loaded before each MainFrame is built.
            dpme2::GALVEVO.CppWraper.ResourcesManagerInit();
            var form = new MainFrame();
            StartTests.Pump(form);
            // Confirmations are switched on so every beam test sees the same dialog sequence.
            Ui.Get<ToolStripMenuItem>(form, "tsmiShowRestoreConfirmDlg").Checked = true;
            var server = Ui.Get<TextBox>(form, "txtDMPServer");
            server.Text = "srv";
            // Connecting goes through the Enter key handler of the server box.
            Ui.Call(form, "txtDMPServer_KeyUp", server, new KeyEventArgs(Keys.Return));
            return form;
        }

        static TreeView Tree(MainFrame form, string name)
        {
            return Ui.Get<TreeView>(form, name);
        }

        static void Click(MainFrame form, TreeNode node)
        {
            // The click goes straight to the form's handler with the node, the left button and a
            // count of one; no real mouse event is sent.
            Ui.Call(form, "treeView_NodeMouseClick", node.TreeView, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
        }

        /// <summary>A click on the node's +: the expand, then the click the form swallows.</summary>
        static void Expand(MainFrame form, TreeNode node)
        {
            node.Expand();
            Click(form, node);
        }

        static TreeNode Machine(MainFrame form, string name = "host.test")
        {
            // Nodes[0] is the server root, with the machines below it.
            TreeNode machine = Ui.Node(Tree(form, "tvDataSource").Nodes[0].Nodes, name);
            Expand(form, machine);
            return machine;
        }

        /// <summary>Connects and clicks a data source of host.test.</summary>
        static MainFrame Dpme2(string ds)
        {
            MainFrame form = Dpme2();
            Click(form, Ui.Node(Machine(form).Nodes, ds));
            return form;
        }

        [Fact]
        public void Dpme2ConnectByEnterAndMenu()
        {
            using (MainFrame form = Dpme2())
            {
                TreeNode root = Tree(form, "tvDataSource").Nodes[0];
                Assert.Equal(new[] { "host.test", ServerTree.Host }.OrderBy(x => x, StringComparer.Ordinal), Ui.Texts(root.Nodes));
                Ui.Call(form, "tsmiConnect_Click", null, EventArgs.Empty);
                // Connecting again through the menu rebuilds the list rather than adding to it, so
                // the count stays at two.
                Assert.Equal(2, root.Nodes.Count);
                Assert.Equal(Gui("STR_GUI_DPME_CONTENTS_OF_SOURCE_SERVER") + "srv:", Ui.Get<Label>(form, "lblSourceServer").Text);
            }
        }

        [Fact]
        public void Dpme2RefreshReadsTheTreeAgain()
        {
            using (MainFrame form = Dpme2())
            {
                // An empty version folder is enough for a new machine to appear after refresh.
                Directory.CreateDirectory(Path.Combine(tree.Root, "srv", "added.test", "Files", ServerTree.Latest));
                Ui.Call(form, "btnRefresh_Click", null, EventArgs.Empty);
                Assert.Contains("added.test", Ui.Texts(Tree(form, "tvDataSource").Nodes[0].Nodes));
            }
        }

        [Fact]
        public void Dpme2ExpandMachineShowsDataSourcesWithTypeIcons()
        {
            using (MainFrame form = Dpme2())
            {
                TreeNode machine = Machine(form);
                Assert.Equal(new[] { "Files", "Sales", "VM1" }, Ui.Texts(machine.Nodes));
                // DS_FS is image 8, DS_SQL 10 (Hyper-V shares the SQL icon).
                Assert.Equal(new[] { 8, 10, 10 }, machine.Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));
            }
        }

        [Fact]
        public void Dpme2DataSourceShowsVersions()
        {
            using (MainFrame form = Dpme2("Files"))
            {
                Assert.Equal(new[] { ServerTree.Latest, ServerTree.Older }, Ui.Texts(Tree(form, "tvVersions").Nodes));
            }
        }

        [Fact]
        public void Dpme2FsVersionItemsAndFolderExpansion()
        {
            using (MainFrame form = Dpme2("Files"))
            {
                // Clicking a file-system version fills the item tree at once, while folders fill
                // only when expanded.
                Click(form, Tree(form, "tvVersions").Nodes[0]);
                TreeNodeCollection items = Tree(form, "tvItems").Nodes;
                Assert.Equal(new[] { "docs", "readme.txt" }, Ui.Texts(items));
                Expand(form, items[0]);
                Assert.Equal(new[] { "a.txt", "sub" }, Ui.Texts(items[0].Nodes));
                Expand(form, items[0].Nodes[1]);
                Assert.Equal(new[] { "deep.txt" }, Ui.Texts(items[0].Nodes[1].Nodes));
            }
        }

        [Fact]
        public void Dpme2NonFsVersionRecoveryPointsAndLeaf()
        {
            using (MainFrame form = Dpme2("Sales"))
            {
                TreeNode version = Tree(form, "tvVersions").Nodes[0];
                // A SQL version expands into its containers instead of listing items.
                Expand(form, version);
                Assert.Equal(new[] { "Full", "Incr" }, Ui.Texts(version.Nodes));
                Click(form, version.Nodes[1]);
                // Clicking a container lists one leaf, named after the source.
                Assert.Equal(new[] { "Sales" }, Ui.Texts(Tree(form, "tvItems").Nodes));
            }
        }

        static MainFrame Dpme2Sql(string container)
        {
            MainFrame form = Dpme2("Sales");
            TreeNode version = Tree(form, "tvVersions").Nodes[0];
            Expand(form, version);
            Click(form, Ui.Node(version.Nodes, container));
            TreeView items = Tree(form, "tvItems");
            // Add works on the tree's SelectedNode, and with none it asks for a source, so the
            // selection is set as well as the click.
            items.SelectedNode = items.Nodes[0];
            Click(form, items.Nodes[0]);
            return form;
        }

        [Fact]
        public void Dpme2AddToRecoveryList()
        {
            using (MainFrame form = Dpme2("Files"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                Click(form, Tree(form, "tvVersions").Nodes[0]);
                TreeView items = Tree(form, "tvItems");
                items.SelectedNode = items.Nodes[1];
                Click(form, items.Nodes[1]);
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                dialogs.Folder = @"\\nas\share";
                items.SelectedNode = items.Nodes[0];
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { new[] { "readme.txt", Out(tree.Out, "readme.txt"), @"\readme.txt" }, new[] { "docs", @"\\nas\share\docs", @"\docs" } }, Ui.Rows(Ui.Get<DataGridView>(form, "dgPaths")));
            }
            using (MainFrame form = Dpme2Sql("Incr"))
            using (new Dialogs { Folder = tree.Out })
            {
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                string trn = @"Incr\0502-2100\C\DPM_SQL_PROTECT\SRV\Sales\Backup\sales.trn";
                // An incremental SQL item goes to a fixed recovery folder on C:, keeping only Incr
                // and the file name. It also marks the form as holding an incremental item.
                Assert.Equal(new[] { new[] { trn, @"C:\dbeamerDPM-incremental-recovery\Incr\sales.trn", @"\" + trn } }, Ui.Rows(Ui.Get<DataGridView>(form, "dgPaths")));
                Assert.True(Ui.Get<bool>(form, "hasSQLIncremental"));
            }
            using (MainFrame form = Dpme2Sql("Full"))
            using (new Dialogs { Folder = tree.Out, Choose = f => { if (f is dpme2::DPME.ExchLocationConfirmDlg) Ui.Get<RadioButton>(f, "rbAlternate").Checked = true; return "OK"; } })
            {
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { new[] { @"Full\C\Data\sales.mdf", tree.Out + @"\Data\sales.mdf", @"\Full\C\Data\sales.mdf" } }, Ui.Rows(Ui.Get<DataGridView>(form, "dgPaths")));
            }
        }

        [Fact]
        public void Dpme2ChangeTargetDeleteAndDeleteAll()
        {
            using (MainFrame form = Dpme2("Files"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                var grid = Ui.Get<DataGridView>(form, "dgPaths");
                Click(form, Tree(form, "tvVersions").Nodes[0]);
                TreeView items = Tree(form, "tvItems");
                foreach (TreeNode item in items.Nodes)
                {
                    items.SelectedNode = item;
                    Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                }
                dialogs.Folder = Directory.CreateDirectory(Path.Combine(tree.Root, "other")).FullName;
                // Row 1 is readme.txt, since rows follow the tree order docs, readme.txt.
                Ui.Click(grid, grid.GetCellDisplayRectangle(1, 1, false), true);
                grid.EndEdit();
                Assert.Equal(Out(dialogs.Folder, "readme.txt"), grid.Rows[1].Cells[1].Value);
                // Delete removes the row the double-click left selected, which leaves docs.
                Ui.Call(form, "btnDelete_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { "docs" }, Ui.Rows(grid).Select(r => r[0]));
                Ui.Call(form, "btnDeleteAll_Click", null, EventArgs.Empty);
                Assert.Equal(0, grid.Rows.Count);
                Assert.True(Ui.Get<Button>(form, "btnAdd").Enabled);
            }
        }

        [Fact]
        public void Dpme2EstimateShowsTheCount()
        {
            using (MainFrame form = Dpme2("Files"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                Click(form, Tree(form, "tvVersions").Nodes[0]);
                TreeView items = Tree(form, "tvItems");
                items.SelectedNode = items.Nodes[0];
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Ui.Call(form, "btnEatimate_Click", null, EventArgs.Empty);
                // docs, a.txt, sub, deep.txt
                Assert.Equal(string.Format(Gui("STR_GUI_ENUM_OBJECT_LESS_THAN_50K"), 4), dialogs.Texts.Last());
            }
        }

        [Fact]
        public void Dpme2BeamRecoversFiles()
        {
            using (MainFrame form = Dpme2("Files"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                // Nodes[1] is the older version, so the copied a.txt must hold the older text.
                Click(form, Tree(form, "tvVersions").Nodes[1]);
                TreeView items = Tree(form, "tvItems");
                items.SelectedNode = items.Nodes[0];
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Ui.Call(form, "btnBEMToServer_Click", null, EventArgs.Empty);
                // Skip(1) passes over the first recorded dialog, the one opened by Add; the
                // recover-other prompt then comes before the success box.
                Assert.Equal(new[] { Gui("STR_GUI_DPME_RECOVER_OTHER"), Gui("STR_GUI_COMMAND_SUCCESS") }, dialogs.Texts.Skip(1));
                Assert.Equal("a old", ServerTree.Arrived(Path.Combine(tree.Out, "docs", "a.txt")));
            }
        }

        [Fact]
        public void Dpme2BeamSqlIncrementalThroughRestore()
        {
            using (MainFrame form = Dpme2Sql("Incr"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Ui.Call(form, "btnBEMToServer_Click", null, EventArgs.Empty);
                // The second recorded dialog is the latest-version prompt. The last is the
                // summary, which lists each recovered file after a dash.
                Assert.Equal(Gui("STR_GUI_DPME_RECOVER_LATEST_VERSION"), dialogs.Texts[1]);
                Assert.StartsWith(string.Format(Gui("STR_GUI_SQL_INCREMENTAL_RECOVERY_SUCCESS"), "Sales", "Full", @"- C:\dbeamerDPM-incremental-recovery\Incr\sales.trn" + "\n"), dialogs.Texts.Last());
                // The .trn file lands under Drives because DTSL_DRIVES redirects drive-letter
                // targets there.
                Assert.Equal("trn", ServerTree.Arrived(Path.Combine(tree.Drives, "C", "dbeamerDPM-incremental-recovery", "Incr", "sales.trn")));
            }
        }

        [Fact]
        public void Dpme2HelpAboutAndExit()
        {
            using (MainFrame form = Dpme2())
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                Ui.Call(form, "tsmiHelp_Click", null, EventArgs.Empty);
                Ui.Call(form, "tsmiAbout_Click", null, EventArgs.Empty);
                Assert.StartsWith("About ", dialogs.Texts.Last());
                Ui.Call(form, "tsmiExit_Click", null, EventArgs.Empty);
                // Exit may either dispose or only hide the form, so both count.
                Assert.True(form.IsDisposed || !form.Visible);
            }
        }

        [Fact]
        public void Dpme2KeepsServerNameAndLayout()
        {
            using (MainFrame form = Dpme2())
            {
                Ui.Get<SplitContainer>(form, "scDataSource").SplitterDistance = 280;
                form.Close();
            }
            // Resources are loaded again before the second form is built, as Dpme2 does.
            dpme2::GALVEVO.CppWraper.ResourcesManagerInit();
            using (var form = new MainFrame())
            {
                StartTests.Pump(form);
                // The server name from the connect comes back on the next start, together with the
                // splitter position.
                Assert.Equal("srv", Ui.Get<TextBox>(form, "txtDMPServer").Text);
                Assert.Equal(280, Ui.Get<SplitContainer>(form, "scDataSource").SplitterDistance);
                form.Close();
            }
        }

        [Fact]
        public void Dpme2WrongServerAndAddWithNothingSelected()
        {
            using (MainFrame form = Dpme2Sql("Full"))
            using (var dialogs = new Dialogs { Folder = tree.Out })
            {
                // With no item selected, Add shows only the select-source message.
                Tree(form, "tvItems").SelectedNode = null;
                Ui.Call(form, "btnAdd_Click", null, EventArgs.Empty);
                Assert.Equal(Gui("STR_GUI_DPME_SELECT_SOURCE_FILE"), dialogs.Texts.Single());
                var server = Ui.Get<TextBox>(form, "txtDMPServer");
                server.Text = "nosuchserver";
                Ui.Call(form, "txtDMPServer_KeyUp", server, new KeyEventArgs(Keys.Return));
                Assert.Equal(string.Format(Gui("STR_GUI_DPME_CANNOT_CONNECT"), dpme2::DTOEM.OEMConstants.VERS_PRODUCTNAME_STR, dpme2::DTOEM.OEMConstants.VERS_PRODUCTNAME_SHORT_STR), dialogs.Texts.Last());
                // A failed connect leaves the server root with no machines.
                Assert.Empty(Tree(form, "tvDataSource").Nodes[0].Nodes);
            }
        }
    }
}
