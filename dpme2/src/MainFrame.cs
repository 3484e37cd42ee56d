/*
 * Connects to a DPM server and lets the user browse it through three trees that fill themselves on
 * demand. tvDataSource holds machines and their data sources, tvVersions holds recovery points,
 * and tvItems holds what can be recovered. The user builds a grid of source and target paths, and
 * CommandFileMgr runs that grid as a recovery or a RAM estimate. Connect opens dpmc_handle through
 * CppWraper, and every listing call uses that handle. Clicking a data source sets _dsType and
 * loads its versions; clicking a version mounts it and stores the mount in versionNodeInfo. The
 * grid's add, recover and estimate steps all read that mount, so they work only after a version
 * has been chosen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

using DTOEM;
using GALVEVO;

namespace DPME
{    
    public partial class MainFrame : Form
    {
        /// <summary>
        /// Each tree node's Tag holds a NodeInfo whose type is one of these values, and the expand
        /// and click handlers switch on it to decide what to load. DUMMY marks the empty
        /// placeholder child that AddNode adds so a node shows an expander before its real children
        /// are fetched.
        /// </summary>
        enum NodeType
        {
            DPM_NODE_TYPE_ROOT,
            DPM_NODE_TYPE_MACHINE,
            DPM_NODE_TYPE_TYPE,
            DPM_NODE_TYPE_GROUP,
            DPM_NODE_TYPE_DS,
            DPM_NODE_TYPE_VERSION,
            DPM_NODE_TYPE_SUB_VERSION,
            DPM_NODE_TYPE_DIR,
            DPM_NODE_TYPE_FILE,
            DPM_NODE_TYPE_LEAF,
            DPM_NODE_TYPE_DUMMY,
            DPM_NODE_TYPE_COUNT
        }

        /// <summary>
        /// These values are cast to int and used as image indices, so their order must stay aligned
        /// with the entries in imageListNodes.
        /// </summary>
        enum IconID
        {
            DPM_ICONID_ROOT,
            DPM_ICONID_MACHINE,
            DPM_ICONID_TYPE_FS,
            DPM_ICONID_TYPE_EXCH,
            DPM_ICONID_TYPE_SQL,
            DPM_ICONID_GROUP_FS,
            DPM_ICONID_GROUP_EXCH,
            DPM_ICONID_GROUP_SQL,
            DPM_ICONID_DS_FS,
            DPM_ICONID_DS_EXCH,
            DPM_ICONID_DS_SQL,
            DPM_ICONID_DIR,
            DPM_ICONID_FILE,
            /// <summary>
            /// Version and sub-version nodes are created with this ID, so they use entry 13 of
            /// imageListNodes.
            /// </summary>
            DPM_ICONID_DUMMY,
            DPM_ICONID_COUNT
        }

        /// <summary>
        /// Payload stored in TreeNode.Tag for every node this form creates. Depending on type, obj
        /// holds a DpmcRefhandleName, DataSourceRefhandleName, VersionRefhandleName or
        /// DpmcFileInfo, and the handlers cast it back by type.
        /// </summary>
        class NodeInfo
        {
            public NodeType type;
            public IconID iconID;
            public object obj;
            /// <summary>
            /// Set only on version nodes, from the handle that GetSubversionList gets back from
            /// DmpcFileGetRootChildren. It is closed and replaced when the same version is listed
            /// again.
            /// </summary>
            public IntPtr fileHandle;
            /// <summary>
            /// Filled by DmpcMountVersion through a ref argument in GetSubversionList. GetFileList,
            /// btnAdd_Click and InitCommandParameters later read it through versionNodeInfo or
            /// tvItems.Tag.
            /// </summary>
            public IntPtr mountPoint;
            /// <summary>
            /// For sub-version nodes this is the name of the first root child, given to every
            /// sibling. The SQL incremental success message shows it.
            /// </summary>
            public string timestamp;

            /// <summary>
            /// These defaults describe a dummy node. The placeholder children that AddNode creates
            /// rely on them and set only type.
            /// </summary>
            public NodeInfo()
            {
                type = NodeType.DPM_NODE_TYPE_DUMMY;
                iconID = IconID.DPM_ICONID_DUMMY;
                obj = null;
                fileHandle = IntPtr.Zero;
                mountPoint = IntPtr.Zero;
                timestamp = "";
            }
        }

        /// <summary>
        /// Server name from the last successful Connect. Pressing Enter in txtDMPServer compares
        /// against it to skip reconnecting to the same server.
        /// </summary>
        private string dpmServerName = "";
        /// <summary>
        /// Text of the machine node above the last clicked data source, set by GetMachineName. The
        /// recovery confirmation compares it with hostName.
        /// </summary>
        private string protectedServerName = "";
        /// <summary>
        /// Fully qualified name of this computer, from GetFQDN at load time.
        /// </summary>
        private string hostName = "";
        /// <summary>
        /// Cleared while AdjustGrid changes column widths, so the ColumnWidthChanged and
        /// SizeChanged handlers don't call AdjustGrid again from inside itself.
        /// </summary>
        private bool bAdjustGrid = true;
        /// <summary>
        /// In the non-file-system add path, true when items go back to their original drive
        /// letters. BEAM reads it to allow SQL incremental recovery only in that case.
        /// </summary>
        private bool bOriginal = true;
        /// <summary>
        /// Type of the selected data source, decoded from its node icon by IconIDToDsType. It picks
        /// the file-system or per-container branch in clicking, adding, recovering and estimating.
        /// </summary>
        private DpmcDsType _dsType = DpmcDsType.DPMC_DS_TYPE_FS;
        /// <summary>
        /// Native connection handle. It is Zero until DpmcConnect fills it, and it is passed to
        /// every machine, data source and version query.
        /// </summary>
        private IntPtr dpmc_handle = IntPtr.Zero;
        private string helpFilePath;
        /// <summary>
        /// Set true after a successful Execute, and reset to false when a version is mounted or the
        /// version list is cleared.
        /// </summary>
        private bool hasBeam=false;
        /// <summary>
        /// True when the chosen version is the first node in tvVersions. The confirmation dialog
        /// then uses the latest-version text.
        /// </summary>
        private bool bLatestVersion = false;
        /// <summary>
        /// Set by BeforeExpand and BeforeCollapse so that the NodeMouseClick fired by the same
        /// click on the expander is swallowed once rather than treated as a selection.
        /// </summary>
        private bool bExpandCollapse = false;
        /// <summary>
        /// Set in btnAdd_Click when GetIncrementalTarget rewrites any target. BEAM then takes the
        /// DpmcRestore path instead of CommandFileMgr.Execute.
        /// </summary>
        private bool hasSQLIncremental = false;
        /// <summary>
        /// One "- path" line for each rewritten SQL target. It is reset on each Add and shown in
        /// the incremental success message.
        /// </summary>
        private string logPathList = "";

        /// <summary>
        /// Loads and saves the splitter, server name, confirm flag and column widths under the
        /// registry path built in the constructor.
        /// </summary>
        WindowStateSaver windowState;

        //Only one expanded version list is tracked.
        private TreeNode _selectedDS = null;
        /// <summary>
        /// The version (file system) or sub-version node whose contents are shown in tvItems. A
        /// repeated click on the same node is ignored so it is not mounted again.
        /// </summary>
        private TreeNode _selectedSubversion = null;

        /// <summary>
        /// NodeInfo of the version whose mountPoint is used to list folders, build the command and
        /// find the media root for recovery. It stays null until a version or sub-version is
        /// clicked.
        /// </summary>
        private NodeInfo versionNodeInfo = null;

        public MainFrame()
        {
            InitializeComponent();
            // Keeps the versions and items panes at least 180 pixels wide when the splitter is
            // dragged; Panel1 may shrink to zero.
            scDataSource.Panel2MinSize = 180;
            // Replaces the text set in InitializeComponent; Connect writes the real refresh time.
            lblLatestTime.Text = "";
            windowState = new WindowStateSaver();
            windowState.Parent = this;
            // Key path is Software\<company short name>\<product short name>\DPME under the hive
            // WindowStateSaver opens.
            windowState.RegistryPath = string.Format("Software\\{0}\\{1}\\DPME", OEMConstants.VERS_COMPANYNAME_SHORT_STR, OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
            // LoadState and SaveState receive the open registry key from WindowStateSaver.
            windowState.LoadStateEvent += new WindowStateSaver.WindowStateDelegate(LoadState);
            windowState.SaveStateEvent += new WindowStateSaver.WindowStateDelegate(SaveState);
            // dBeamerDPM use Product Data Path to store Help file
            // The path is joined by plain concatenation, with no separator added.
            helpFilePath = Helpers.ProductDataPath + GalvevoConstants.HelpFileName;
        }

        //deconstruct the MainFrame class, to make sure the connection be cleared.
        ~MainFrame()
        {
            CppWraper.DpmcDisconnect(dpmc_handle);
            dpmc_handle = IntPtr.Zero;
        }

        private void MainFrame_Load(object sender, EventArgs e)
        {
            // Splits the grid's spare width between the two path columns before the form is shown.
            AdjustGrid();
            // Removes the version nodes built in InitializeComponent, so the list starts empty
            // until a data source is clicked.
            tvVersions.Nodes.Clear();
            hostName = GetFQDN();

            // The root node from InitializeComponent gets a ROOT NodeInfo, because the expand and
            // click handlers cast every Tag to NodeInfo.
            TreeNode parent = tvDataSource.Nodes[0];
            NodeInfo info = new NodeInfo();
            info.type = NodeType.DPM_NODE_TYPE_ROOT;
            info.iconID = IconID.DPM_ICONID_ROOT;
            parent.Tag = info;
            parent.ImageIndex = (int)IconID.DPM_ICONID_ROOT;
            parent.SelectedImageIndex = (int)IconID.DPM_ICONID_ROOT;
            // Puts the product name into the window title in place of the word "Product".
            this.Text = this.Text.Replace("Product", OEMConstants.VERS_PRODUCTNAME_STR);
            // InitializeComponent shows the form topmost; it is released here once loading is
            // done.
            TopMost = false;
        }

        private void txtDMPServer_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter triggers a connection. If the text equals the last connected server
            // nothing happens; a failed attempt leaves dpmServerName unchanged, so Enter retries.
            // At start both are empty, so Enter on an empty box does nothing.
            if (e.KeyCode == Keys.Return)
            {
                if (dpmServerName == txtDMPServer.Text)
                {
                    return;
                }
                if (Connect())
                {
                    GetMachineList();
                }
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // Reconnects first (which empties the tree), then asks the server to refresh. A busy
            // reply is reported, but the machine list is still reloaded from the new connection.
            if (Connect())
            {
                ResultCode rc = CppWraper.DpmcRefresh(dpmc_handle);
                if(rc == ResultCode.DPMC_RC_DPMI_BUSY)
                {
                    MessageBox.Show(string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_DPMI_BUSY"), OEMConstants.VERS_PRODUCTNAME_STR), this.Text);
                }
                GetMachineList();
            }
        }

        private void scDataSource_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Keeps the column labels over their panes. With SplitterDistance 259 and tvVersions
            // 170 wide, lblVersion moves to 279 and lblItems to 279 + 170 + 5 = 454.
            lblVersion.Left = scDataSource.SplitterDistance + 20;
            lblItems.Left = lblVersion.Left + tvVersions.Width + 5;
        }

        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Marks the coming NodeMouseClick as part of an expand, so it is not taken as a
            // selection.
            bExpandCollapse = true;
            if (e.Node == null)
            {
                return;
            }

            NodeInfo parentInfo = (NodeInfo)e.Node.Tag;

            // Always reload DataSource tree here
            if ((parentInfo.type == NodeType.DPM_NODE_TYPE_ROOT) ||
                (parentInfo.type == NodeType.DPM_NODE_TYPE_TYPE) ||
                (parentInfo.type == NodeType.DPM_NODE_TYPE_GROUP) ||
                (parentInfo.type == NodeType.DPM_NODE_TYPE_MACHINE))
            {
                // When a container node that is itself selected expands, selection moves back to
                // the chosen data source, so the highlighted node still matches the versions
                // shown.
                if (e.Node.IsSelected && _selectedDS != null)
                {
                    tvDataSource.SelectedNode = _selectedDS;
                }
            }

            // Children are fetched only the first time: the node must have exactly one child and
            // it must be the DUMMY placeholder. A folder with one real child also has a count of
            // 1, but fails the type check below.
            if (e.Node.Nodes.Count != 1)
            {
                return;
            }

            NodeInfo info = (NodeInfo)e.Node.Nodes[0].Tag;
            if (info.type != NodeType.DPM_NODE_TYPE_DUMMY)
            {
                return;
            }

            // Drops the placeholder so only the fetched children remain.
            e.Node.Nodes.Clear();

            parentInfo = (NodeInfo)e.Node.Tag;
            switch (parentInfo.type)
            {
                case NodeType.DPM_NODE_TYPE_MACHINE:
                    GetDsList(e.Node);
                    break;
                case NodeType.DPM_NODE_TYPE_VERSION:
                    // Only non-file-system versions get a placeholder in AddNode, so this case
                    // adds sub-version nodes under the version instead of filling tvItems.
                    GetSubversionList(e.Node, false /*not a filesystem*/);
                    break;
                case NodeType.DPM_NODE_TYPE_DIR:
                    GetFileList(e.Node);
                    break;
            }
        }

        private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Swallows the click that follows a collapse, in the same way as BeforeExpand.
            bExpandCollapse = true;
        }

        private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The expander click already fired BeforeExpand or BeforeCollapse; resetting the flag
            // here lets the next real click through.
            if (bExpandCollapse)
            {
                bExpandCollapse = false;
                return;
            }
            if (e.Node == null || e.Node.Tag == null)
            {
                return;
            }
            NodeInfo info = (NodeInfo)e.Node.Tag;
            switch (info.type)
            {
                // Clicking any container above a data source forgets the chosen data source and
                // empties versions, items and the path grid.
                case NodeType.DPM_NODE_TYPE_ROOT:
                case NodeType.DPM_NODE_TYPE_MACHINE:
                case NodeType.DPM_NODE_TYPE_TYPE:
                case NodeType.DPM_NODE_TYPE_GROUP:
                    if (_selectedDS != null)
                    {
                        _selectedDS = null;
                        ClearVersions();
                    }
                    break;
                // A new data source records its machine name for the confirm text and reloads
                // tvVersions, which also empties tvItems and the grid.
                case NodeType.DPM_NODE_TYPE_DS:
                    if (e.Node != _selectedDS)
                    {
                        _selectedDS = e.Node;
                        GetMachineName(e.Node);
                        GetVersionList(info);
                    }
                    break;
                // File-system versions are clicked rather than expanded. The version's NodeInfo
                // goes into tvItems.Tag and versionNodeInfo, and GetSubversionList mounts it and
                // fills tvItems with its root files. Clicks on non-file-system versions do nothing
                // here.
                case NodeType.DPM_NODE_TYPE_VERSION:
                    if (_dsType == DpmcDsType.DPMC_DS_TYPE_FS && e.Node != _selectedSubversion)
                    {
                        _selectedSubversion = e.Node;    
                        tvItems.Tag = e.Node.Tag;
                        bLatestVersion = (e.Node.Index == 0);
                        versionNodeInfo = (NodeInfo)e.Node.Tag;
                        GetSubversionList(e.Node, true /*filesystem*/);
                    }
                    break;
                // A sub-version's parent is its version, so the mount and the latest-version flag
                // come from the parent. tvItems then gets one leaf, labelled with the data source
                // held in tvVersions.Tag.
                case NodeType.DPM_NODE_TYPE_SUB_VERSION:
                    if (e.Node != _selectedSubversion)
                    {
                        _selectedSubversion = e.Node;                        
                        tvItems.Tag = e.Node.Parent.Tag;
                        bLatestVersion = (e.Node.Parent.Index == 0);
                        versionNodeInfo = (NodeInfo)e.Node.Parent.Tag;
                        AddNodetoItemList(info, (NodeInfo)tvVersions.Tag /*version in list*/);
                    }
                    break;
                case NodeType.DPM_NODE_TYPE_DIR:
                case NodeType.DPM_NODE_TYPE_FILE:
                case NodeType.DPM_NODE_TYPE_LEAF:
                    // Any recoverable item may be added, so selecting one turns Add on.
                    btnAdd.Enabled = true;
                    break;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Starts a new list of rewritten SQL targets for this add.
            logPathList = "";
            // Should show confirm dlg
            if (_dsType != DpmcDsType.DPMC_DS_TYPE_FS)
            {
                if (tvItems.Nodes.Count == 0)
                {
                    return;
                }
                if (tvItems.SelectedNode == null)
                {
                    MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_SELECT_SOURCE_FILE"), this.Text);
                    return;
                }
                // tvItems holds only the single leaf made by AddNodetoItemList, so its first node
                // is the sub-version being added.
                DpmcFileInfo selectedFile = (DpmcFileInfo)((NodeInfo)tvItems.Nodes[0].Tag).obj;
                if (selectedFile == null)
                {
                    return;
                }
                bOriginal = true;
                string target = "";
                // The dialog chooses between original and alternate location. Cancelling it adds
                // nothing; cancelling the folder browser afterwards falls back to the original
                // location.
                ExchLocationConfirmDlg dlg = new ExchLocationConfirmDlg();
                DialogResult confirmRes = dlg.ShowDialog();
                if (confirmRes == DialogResult.OK)
                {
                    //Open the folder browser dlg to specify a target
                    bOriginal = dlg.IsOriginal();
                    if (!bOriginal)
                    {
                        DialogResult result = fbDialog.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            target = fbDialog.SelectedPath;
                        }
                        else
                        {
                            bOriginal = true;
                        }
                    }
                    List<DpmcFileInfo> children = new List<DpmcFileInfo>();
                    // tvItems.Tag is the version NodeInfo set on the sub-version click, so this
                    // lists the sub-version's content on that version's mount.
                    IntPtr fileHandle = ((NodeInfo)tvItems.Tag).fileHandle;
                    IntPtr mountPoint = ((NodeInfo)tvItems.Tag).mountPoint;
                    ResultCode rc = CppWraper.DmpcFileGetRootChildren(mountPoint, selectedFile.name, ref children, ref fileHandle, true, true);
                    // Folder used by GetIncrementalTarget. The sub-version name has "/" and ":"
                    // replaced by "-", so "a/b:c" becomes "a-b-c" and makes a valid path part.
                    string timestampPath = "dbeamerDPM-incremental-recovery\\" + selectedFile.name.Replace("/", "-").Replace(":", "-");
                    hasSQLIncremental = false;
                    if (rc == ResultCode.DPMC_RC_SUCCESS)
                    {
                        // Add stays off after a successful listing so the same rows are not added
                        // twice; Delete All turns it on again.
                        btnAdd.Enabled = false;
                        foreach (DpmcFileInfo child in children)
                        {
                            if (child != null)
                            {
                                bool isFull = false;
                                // The length check keeps Substring(0, 4) in range; names beginning
                                // with "Full" are full backups, and every other name is treated as
                                // incremental.
                                if (child.name.Length > 3 && "Full" == child.name.Substring(0, 4))
                                {
                                    isFull = true;
                                }
                                // remove the grandparent directory
                                string mediaPath = child.name;
                                // Turns a child name into a target path. "Full\C\db\a.mdf" loses
                                // "Full\" to give "C\db\a.mdf". An incremental name such as
                                // "Inc\2\C\db\a.ldf" also loses its next folder. Names with too
                                // few backslashes are skipped.
                                int backslashPos = mediaPath.IndexOf("\\");
                                if (backslashPos != -1)
                                {
                                    mediaPath = mediaPath.Substring(backslashPos + 1);
                                    // if it is an incremental folder, remove the parent folder
                                    if (!isFull)
                                    {
                                        backslashPos = mediaPath.IndexOf("\\");
                                        if (backslashPos == -1)
                                        {
                                            continue;
                                        }
                                        mediaPath = mediaPath.Substring(backslashPos + 1);
                                    }
                                    // add a pair, if the device info is not retrieved yet, bring up the screen
                                    backslashPos = mediaPath.IndexOf("\\");
                                    if (backslashPos != -1)
                                    {
                                        // The first folder after stripping is taken as a drive
                                        // letter. "C\db\a.mdf" becomes "C:\db\a.mdf" for the
                                        // original location, or target + "\db\a.mdf" for an
                                        // alternate one.
                                        string driveLetter = mediaPath.Substring(0, 1);
                                        if (bOriginal)
                                        {
                                            mediaPath = driveLetter+":"+mediaPath.Substring(backslashPos);
                                        }
                                        else
                                        {
                                            mediaPath = target + mediaPath.Substring(backslashPos);
                                        }
                                        // Collapses doubled backslashes after the first character,
                                        // so a share's leading "\\" survives. A target of "D:\"
                                        // gives "D:\\db\a.mdf", which becomes "D:\db\a.mdf".
                                        mediaPath = mediaPath.Substring(0, 1) + mediaPath.Substring(1).Replace("\\\\", "\\");
                                        if (_dsType == DpmcDsType.DPMC_DS_TYPE_SQL)
                                        {
                                            // A changed path means this file sits in the SQL
                                            // protection folder. The recovery then goes through
                                            // DpmcRestore, and the new path is listed for the
                                            // success message.
                                            string destination = GetIncrementalTarget(mediaPath, timestampPath);
                                            if (destination != mediaPath)
                                            {
                                                hasSQLIncremental = true;
                                                logPathList += "- " + destination + "\n";
                                            }
                                            mediaPath = destination;
                                        }
                                        string[] row = { child.name, mediaPath };
                                        // The grid shows the backup name as source. The row Tag
                                        // holds the path that InitCommandParameters joins to the
                                        // mount root.
                                        int idx = dgPaths.Rows.Add(row);
                                        dgPaths.Rows[idx].Tag = child.path;
                                    }
                                }
                            }
                        }
                        btnBEMToServer.Enabled = true;
                        // In this branch _dsType is not FS, so Estimate stays disabled.
                        btnEatimate.Enabled = (_dsType == DpmcDsType.DPMC_DS_TYPE_FS);
                        btnDeleteAll.Enabled = true;
                    }
                }
            }
            else
            {
                if (tvItems.SelectedNode == null)
                {
                    MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_SELECT_SOURCE_FILE"), this.Text);
                    return;
                }
                // File-system items are added one at a time; the pair is added only if the user
                // confirms a folder in the browser.
                if (AddSourceTargetPair((DpmcFileInfo)((NodeInfo)tvItems.SelectedNode.Tag).obj))
                {
                    btnBEMToServer.Enabled = true;
                    btnEatimate.Enabled = (_dsType == DpmcDsType.DPMC_DS_TYPE_FS);
                    btnDeleteAll.Enabled = true;
                }
            }
        }

        private void dgPaths_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Resizing the grid or a column spreads the spare width over both columns again,
            // unless AdjustGrid itself caused the change.
            if (bAdjustGrid)
            {
                AdjustGrid();
            }
        }

        private void dgPaths_SizeChanged(object sender, EventArgs e)
        {
            if (bAdjustGrid)
            {
                AdjustGrid();
            }
        }

        private void dgPaths_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 means the column header was double-clicked.
            if (e.RowIndex < 0)
            {
                return;
            }
            if (dgPaths.SelectedRows.Count > 0)
            {
                // Mono begins an edit on a double-click; its end would write the old target back.
                dgPaths.EndEdit();
                // The browser opens at the row's current target folder. For example, "C:\db\a.mdf"
                // opens at "C:\db".
                fbDialog.SelectedPath = Path.GetDirectoryName((string)dgPaths.SelectedRows[0].Cells[1].Value);
                DialogResult result = fbDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // Keeps the file name and replaces its folder. Choosing "E:\new" for
                    // "C:\db\a.mdf" gives "E:\new\a.mdf"; choosing "E:\" gives "E:\\a.mdf", which
                    // the next line collapses to "E:\a.mdf".
                    string path = fbDialog.SelectedPath + "\\" + Path.GetFileName((string)dgPaths.SelectedRows[0].Cells[1].Value);
                    path = path.Substring(0, 1) + path.Substring(1).Replace("\\\\", "\\");
                    dgPaths.SelectedRows[0].Cells[1].Value = path;
                }
            }
        }

        private void dgPaths_SelectionChanged(object sender, EventArgs e)
        {
            // Single rows can be deleted only for file-system data sources; other rows go together
            // through Delete All.
            if (_dsType == DpmcDsType.DPMC_DS_TYPE_FS)
            {
                btnDelete.Enabled = true;
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (dgPaths.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in dgPaths.SelectedRows)
                {
                    if (!row.IsNewRow)
                        dgPaths.Rows.Remove(row);
                }
            }
            // Once the grid is empty there is nothing to recover, estimate or delete, so those
            // buttons turn off. Add keeps its current state.
            if (dgPaths.Rows.Count == 0)
            {
                btnDelete.Enabled = false;
                btnDeleteAll.Enabled = false;
                btnBEMToServer.Enabled = false;
                btnEatimate.Enabled = false;
            }
        }

        private void btnDeleteAll_Click(object sender, EventArgs e)
        {
            ClearSourceTargetPath();
            // Add is turned back on because the non-file-system Add disables itself after filling
            // the grid.
            btnAdd.Enabled = true;
        }

        private void btnBEMToServer_Click(object sender, EventArgs e)
        {
            DialogResult result = DialogResult.OK;
            // The menu option can turn the confirmation off; result then stays OK and recovery
            // goes ahead at once.
            if (tsmiShowRestoreConfirmDlg.Checked)
            {
                // show confirm dialog
                string strText = "";
                // Text order: the latest version comes first. Otherwise a case-insensitive match
                // between this computer and the protected machine means the original location, and
                // anything else uses the general text.
                if (bLatestVersion)
                {
                    strText = CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_RECOVER_LATEST_VERSION");
                }
                else if (string.Compare(hostName, protectedServerName, true) == 0)
                {
                    strText = CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_RECOVER_TO_ORIGINAL_LOCATION");
                }
                else
                {
                    strText = CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_RECOVER_OTHER");
                }
                result = MessageBox.Show(strText, CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_COMFIRM_RECOVERY"), MessageBoxButtons.OKCancel);
            }

            if (result == DialogResult.OK)
            {
            
                CommandFileMgr commandFileMgr = new CommandFileMgr("");
                // InitCommandParameters returns false only when the mount root path can't be read;
                // recovery is then dropped without a message.
                if (InitCommandParameters(ref commandFileMgr))
                {
                    // If this is an SQL incremental recovery
                    if (_dsType == DpmcDsType.DPMC_DS_TYPE_SQL && hasSQLIncremental)
                    {
                        string incResult = "";

                        // Incremental SQL recovery is allowed only to the original location; an
                        // alternate target gets the explanatory message below.
                        if (bOriginal)
                        {
                            string mediaFolder = "";
                            ResultCode rc = CppWraper.DmpcGetRootPath(versionNodeInfo.mountPoint, ref mediaFolder);
                            if (rc != ResultCode.DPMC_RC_SUCCESS)
                            {
                                incResult = CppWraper.RcmgrGetstring((uint)rc);
                            }
                            else
                            {
                                string xmlCommand = commandFileMgr.GetXmlString();
                                if (xmlCommand.Length == 0)
                                {
                                    incResult = CppWraper.RcmgrGetstring("GUI", "STR_GUI_TASK_INFO_EMPTY");
                                }
                                else
                                {
                                    rc = CppWraper.DpmcRestore(mediaFolder, xmlCommand, true);
                                    if (rc != ResultCode.DPMC_RC_SUCCESS)
                                    {
                                        incResult = CppWraper.RcmgrGetstring((uint)rc);
                                    }
                                    else
                                    {
                                        //Get the data source name
                                        string instanceName = "";
                                        string timestamp = "";
                                        NodeInfo n = null;
                                        // The instance name comes from the selected data source
                                        // node, and the timestamp from the selected sub-version,
                                        // for the success text.
                                        if (_selectedDS != null && _selectedDS.Tag != null)
                                        {
                                            n = (NodeInfo)_selectedDS.Tag;
                                            if (n != null)
                                            {
                                                DataSourceRefhandleName dsRef = (DataSourceRefhandleName)n.obj;
                                                instanceName = dsRef.name;
                                            }
                                        }

                                        //Get the subversion name
                                        if (_selectedSubversion != null && _selectedSubversion.Tag != null)
                                        {
                                            n = (NodeInfo)_selectedSubversion.Tag;
                                            if (n != null)
                                            {
                                                timestamp = n.timestamp;
                                            }
                                        }
                                        incResult = string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_SQL_INCREMENTAL_RECOVERY_SUCCESS"), instanceName, timestamp, logPathList);
                                        incResult += "\n\n" + CppWraper.RcmgrGetstring("GUI", "STR_GUI_SQL_INCREMENTAL_RECOVERY_SUCCESS_2");

                                        // Launch dTx Logs
                                        string dtxLogsPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                                        // Builds a path under Program Files from the company short
                                        // name and a fixed folder and program name, then starts
                                        // that program with the argument "dpme".
                                        dtxLogsPath += string.Format("\\{0}\\{1}\\{2}", OEMConstants.VERS_COMPANYNAME_SHORT_STR, "dBeamer", "dtprog.exe");
                                        Process.Start(dtxLogsPath, "dpme");
                                    }
                                }
                            }
                        }
                        else
                        {
                            incResult = CppWraper.RcmgrGetstring("GUI", "STR_GUI_NO_ALTERNATE_SQL_INCREMENTAL_RECOVERY");
                        }
                        // An empty result would give an empty message box, so it falls back to the
                        // text for DPMC_RC_UNKNOWN.
                        if (incResult.Length == 0)
                        {
                            incResult = CppWraper.RcmgrGetstring((uint)ResultCode.DPMC_RC_UNKNOWN);
                        }
                        MessageBox.Show(incResult, CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_EXECUTION_STATUS"));
                        return;
                    }
                    else if (_dsType == DpmcDsType.DPMC_DS_TYPE_HYPERV)
                    {

                        string mediaFolder = "";
                        ResultCode rc = CppWraper.DmpcGetRootPath(versionNodeInfo.mountPoint, ref mediaFolder);
                        if (rc != ResultCode.DPMC_RC_SUCCESS)
                        {
                            string errorText = CppWraper.RcmgrGetstring((uint)rc);
                        }
                        else
                        {
                            string xmlCommand = commandFileMgr.GetXmlString();
                            if (xmlCommand.Length == 0)
                            {
                                string emptyText = CppWraper.RcmgrGetstring("GUI", "STR_GUI_TASK_INFO_EMPTY");
                            }
                            else
                            {       
                                rc = CppWraper.DpmcRestore(mediaFolder, xmlCommand, false);
                                if (rc != ResultCode.DPMC_RC_SUCCESS)
                                {
                                    MessageBox.Show(CppWraper.RcmgrGetstring((uint)rc), CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_EXECUTION_STATUS"));
                                }
                                else
                                {
                                    //launch the dtprog
                                    string path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                                    path += string.Format("\\{0}\\{1}\\{2}", OEMConstants.VERS_COMPANYNAME_SHORT_STR, "dBeamer", "dtprog.exe");
                                    Process.Start(path, "dpme");
                                    MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_COMMAND_SUCCESS"), CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_EXECUTION_STATUS"));

                                    return;
                                }
                            }
                        }


                        // Reached when the root path or command XML can't be obtained, or
                        // DpmcRestore fails. If the user presses OK, control falls through to the
                        // ordinary Execute below.
                        result = MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_HYPERV_VSS_FAIL"));
                        if (result != DialogResult.OK)
                        {
                            return;
                        }
                    }                   

                    string failureString = "";
                    // A return of 0 means every pair ran; any other value is a failure, and
                    // failureString is formatted into the message.
                    int failureIndex = commandFileMgr.Execute(ref failureString);

                    if (failureIndex == 0)
                    {
                        MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_COMMAND_SUCCESS"), CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_EXECUTION_STATUS"));
                        // On success the list is emptied and its buttons disabled. The same
                        // program as in the other branches is then started with "dpme".
                        dgPaths.Rows.Clear();
                        hasBeam = true;
                        btnBEMToServer.Enabled = false;
                        btnEatimate.Enabled = false;
                        btnDelete.Enabled = false;
                        btnDeleteAll.Enabled = false;
                        //launch the dtprog
                        String path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        path += string.Format("\\{0}\\{1}\\{2}", OEMConstants.VERS_COMPANYNAME_SHORT_STR, "dBeamer", "dtprog.exe");
                        Process.Start(path, "dpme");
                    }
                    else
                    {
                        MessageBox.Show(string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_COMMAND_FAILED"), failureString), CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_EXECUTION_STATUS"));
                    }
                }
            }
        }

        private void tsmiConnect_Click(object sender, EventArgs e)
        {
            // Unlike Enter in the server box, this reconnects even when the server name has not
            // changed.
            if (Connect())
            {
                GetMachineList();
            }
        }

        private void tsmiExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tsmiHelp_Click(object sender, EventArgs e)
        {
            // Uses the local help file when present, and otherwise opens the company link from
            // OEMConstants.
            if (File.Exists(helpFilePath))
            {
                Help.ShowHelp(this, helpFilePath);
            }
            else
            {
                OpenWebsite(OEMConstants.VERS_COMPANYLINK_STR);
            }
        }

        private void tsmiAbout_Click(object sender, EventArgs e)
        {
            new About().ShowDialog();
        }

        private void LoadState(object sender, RegistryKey key)
        {
            // Missing values fall back to 105, 205, an empty server name and a shown confirm
            // dialog; each stored value is cast straight to int or string.
            scMain.SplitterDistance = (int)key.GetValue("scMainSplitterDistance", 105);

            scDataSource.SplitterDistance = (int)key.GetValue("scSourceSplitterDistance", 205);
            txtDMPServer.Text = (string)key.GetValue("dpmServerName", "");
            tsmiShowRestoreConfirmDlg.Checked = ((int)key.GetValue("ShowRestoreConfirmDlg", 1) == 1)? true : false;
            // SaveState writes "w0,w1," with a trailing comma, so Split gives one extra empty
            // entry. max drops it and is capped at the column count. "300,350," gives
            // ["300","350",""], so max is 2 and the widths become 300 and 350.
            string columeWidthStr = (string)key.GetValue("pathListColumeWidth", "");
            if (columeWidthStr.Length > 0)
            {
                char[] delimiter = { ',' };
                string[] widthArray = columeWidthStr.Split(delimiter);
                int max = widthArray.Length - 1;
                if (max > dgPaths.Columns.Count)
                {
                    max = dgPaths.Columns.Count;
                }
                for (int i = 0; i < max; i++)
                {
                    dgPaths.Columns[i].Width = Convert.ToInt32(widthArray[i]);
                }
            }
        }

        private void SaveState(object sender, RegistryKey key)
        {
            // Everything is written on each save, including the server text even if it was never
            // connected.
            key.SetValue("scMainSplitterDistance", scMain.SplitterDistance);
            key.SetValue("scSourceSplitterDistance", scDataSource.SplitterDistance);
            key.SetValue("dpmServerName", txtDMPServer.Text);
            key.SetValue("ShowRestoreConfirmDlg", (tsmiShowRestoreConfirmDlg.Checked)? 1 : 0);

            string columeWidthStr = "";
            foreach (DataGridViewColumn column in dgPaths.Columns)
            {
                // Each width is followed by a comma, which LoadState expects when it drops the
                // last split entry.
                columeWidthStr += column.Width.ToString()+",";
            }
            key.SetValue("pathListColumeWidth", columeWidthStr);
        }

        private void AdjustGrid()
        {
            // Guard against re-entry: the width changes below raise ColumnWidthChanged, and that
            // handler calls AdjustGrid only while bAdjustGrid is true.
            bAdjustGrid = false;
            // Spare width is split evenly and may be negative, which shrinks both columns. With a
            // 661-wide grid and two 100-wide columns, extra is 461 and each column gains 230,
            // becoming 330; integer division drops the odd pixel.
            int extraWidth = dgPaths.Width - dgPaths.Columns[0].Width - dgPaths.Columns[1].Width;
            dgPaths.Columns[0].Width += (extraWidth / 2);
            dgPaths.Columns[1].Width += (extraWidth / 2);
            bAdjustGrid = true;
        }

        private bool Connect()
        {
            //if there is an exsting connection, disconnect first.
            CppWraper.DpmcDisconnect(dpmc_handle);
            dpmc_handle = IntPtr.Zero;
            // The refresh time and the cleared tree are set before connecting, so a failed attempt
            // also leaves an empty tree with a new time.
            lblLatestTime.Text = CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_LAST_REFRESHED") + DateTime.Now.ToString();
            // Clearing the tree also empties versions, items and the path grid, since all of them
            // belong to the old connection.
            ClearDataSourceTree();
            ResultCode rc = CppWraper.DpmcConnect(txtDMPServer.Text,ref dpmc_handle);
            if (rc != ResultCode.DPMC_RC_SUCCESS)
            {
                // License and version mismatch get their own messages; every other failure code
                // shows the generic cannot-connect text.
                if (rc == ResultCode.DPMC_RC_ERR_INVALID_SERVER_LIC)
                {                  
                    MessageBox.Show(string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_INVALID_SERVER_LIC"), OEMConstants.VERS_PRODUCTNAME_STR), this.Text);
                }
                else if (rc == ResultCode.DPMC_RC_ERR_VERSION_NOMATCH)
                {
                    MessageBox.Show(string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_CLIENT_VERSION_NOMATCH"), OEMConstants.VERS_PRODUCTNAME_STR), this.Text);
                }
                else
                {
                    MessageBox.Show(string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_CANNOT_CONNECT"), OEMConstants.VERS_PRODUCTNAME_STR, OEMConstants.VERS_PRODUCTNAME_SHORT_STR), this.Text);
                }
                return false;
            }
            // dpmServerName changes only on success, which the Enter handler relies on to allow a
            // retry.
            dpmServerName = txtDMPServer.Text;
            lblSourceServer.Text = CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_CONTENTS_OF_SOURCE_SERVER") + dpmServerName + ":";
            return true;
        }

        private string GetIncrementalTarget(string target, string timestampPath)
        {
            // Rewrites a target that lies under the SQL protection folder. Everything from
            // "DPM_SQL_PROTECT" through the first "Backup" after it, both matched
            // case-insensitively, becomes timestampPath. "C:\DPM_SQL_PROTECT\s\Backup\a.bak" with
            // timestampPath "T" gives "C:\T\a.bak". If either marker is missing the input comes
            // back unchanged, which btnAdd_Click uses to tell incremental files apart.
            int index = target.IndexOf("DPM_SQL_PROTECT", StringComparison.CurrentCultureIgnoreCase);
            if (index < 0)
            {
               return target;
            }
            int backupIndex = target.IndexOf("Backup", index, StringComparison.CurrentCultureIgnoreCase);
            if (backupIndex < 0)
            {
                return target;
            }
            // The 6 skips the length of "Backup", so the text after it, starting with its
            // backslash, is kept.
            return target.Substring(0, index) + timestampPath + target.Substring(backupIndex + 6);
        }

        private void GetMachineList()
        {
            List<DpmcRefhandleName> machines = new List<DpmcRefhandleName>();
            ResultCode rc = CppWraper.DpmcGetMachineList(dpmc_handle, ref machines);
            // On failure the root stays without children and without root lines, and no message is
            // shown.
            if (rc == ResultCode.DPMC_RC_SUCCESS)
            {
                tvDataSource.ShowRootLines = true;
                for (int i = 0; i < machines.Count(); i++)
                {
                    // Each machine gets a placeholder child from AddNode, so its data sources are
                    // fetched by GetDsList on first expand.
                    AddNode(tvDataSource.Nodes[0], NodeType.DPM_NODE_TYPE_MACHINE, IconID.DPM_ICONID_MACHINE, machines[i]);
                }
            }
        }

        private void AddNode(TreeNode parent, NodeType type, IconID iconID, object obj)
        {
            // Same as the full overload with an empty timestamp, which is the case for every node
            // type except sub-versions.
            AddNode(parent, type, iconID, obj, "");
        }

        private void AddNode(TreeNode parent, NodeType type, IconID iconID, object obj, string timestamp)
        {
            NodeInfo info = new NodeInfo();
            info.type = type;
            info.iconID = iconID;
            info.obj = obj;
            info.timestamp = timestamp;
            // The node text is obj.ToString(), so each wrapped type decides how it is labelled.
            TreeNode node = parent.Nodes.Add(obj.ToString());
            node.Tag = info;
            node.ImageIndex = (int)iconID;
            node.SelectedImageIndex = (int)iconID;

            bool bAddDummy = false;
            // Machine, type, group and folder nodes always get a placeholder child so they can
            // expand. Versions get one only for non-file-system sources, where they expand into
            // sub-versions; file-system versions are clicked instead.
            if ((type == NodeType.DPM_NODE_TYPE_MACHINE) ||
                (type == NodeType.DPM_NODE_TYPE_TYPE) ||
                 (type == NodeType.DPM_NODE_TYPE_GROUP) ||
                 (type == NodeType.DPM_NODE_TYPE_DIR))
            {
                bAddDummy = true;
            }
            else if (type == NodeType.DPM_NODE_TYPE_VERSION)
            {
                if (_dsType == DpmcDsType.DPMC_DS_TYPE_FS)
                {
                    node.ToolTipText = CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_RECOVERY_POINT");
                }
                else
                {
                    node.ToolTipText = CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_REPLICA_TIME");
                    bAddDummy = true;
                }
            }
            else if (type == NodeType.DPM_NODE_TYPE_SUB_VERSION)
            {
                node.ToolTipText = CppWraper.RcmgrGetstring("GUI", "STR_GUI_DPME_RECOVERY_POINT");
            }

            if (bAddDummy)
            {
                // The placeholder has empty text and a NodeInfo whose constructor defaults mark it
                // DUMMY, which BeforeExpand checks before loading.
                TreeNode dummy = node.Nodes.Add("");
                info = new NodeInfo();
                info.type = NodeType.DPM_NODE_TYPE_DUMMY;
                dummy.Tag = info;
            }
        }

        private void AddFileNode(TreeNode node, DpmcFileInfo item)
        {
            NodeType type = NodeType.DPM_NODE_TYPE_FILE;
            IconID iconID = IconID.DPM_ICONID_FILE;
            // Only the directory attribute makes a DIR node, and only DIR nodes get a placeholder.
            // Every other entry becomes a FILE node that can be added but not expanded.
            if (item.attr == DmpcFileAttrEnum.DPMC_FILE_ATTR_DIRECTORY)
            {
                type = NodeType.DPM_NODE_TYPE_DIR;
                iconID = IconID.DPM_ICONID_DIR;
            }
            AddNode(node, type, iconID, item);
        }

        private void AddNodetoItemList(NodeInfo subVersion, NodeInfo parent)
        {
            if (subVersion == null || subVersion.obj == null)
            {
                return;
            }
            if (parent == null || parent.obj == null)
            {
                return;
            }
            // Replacing the item list also empties the path grid, because its rows belong to the
            // previous item.
            ClearItems();
            //Copy the info of the subVersion, but change the node type to leaf. 
            NodeInfo info = new NodeInfo();
            info.iconID = subVersion.iconID;
            info.obj = subVersion.obj;
            info.type = NodeType.DPM_NODE_TYPE_LEAF;
            TreeNode node = new TreeNode(parent.obj.ToString());
            node.Tag = info;

            node.ImageIndex = (int)parent.iconID;
            node.SelectedImageIndex = (int)parent.iconID;
            tvItems.Nodes.Add(node);
            // A single leaf needs no lines or expanders.
            tvItems.ShowLines = false;
            tvItems.ShowPlusMinus = false;
        }

        private void GetDsList(TreeNode node)
        {
            if (node == null || node.Tag == null)
            {
                return;
            }
            NodeInfo info = (NodeInfo)node.Tag;
            DpmcRefhandleName machine = (DpmcRefhandleName)info.obj;
            if (machine == null)
            {
                return;
            }

            List<DataSourceRefhandleName> dsList = new List<DataSourceRefhandleName>();
            ResultCode rc = CppWraper.DpmcGetDsList(dpmc_handle, machine.handle, ref dsList);
            if (rc == ResultCode.DPMC_RC_SUCCESS)
            {
                for (int i = 0; i < dsList.Count(); i++)
                {
                    string subtype = string.Empty;
                    DpmcDsType dsType = DpmcDsType.DPMC_DS_TYPE_FS;
                    // A data source whose type query fails is left out of the tree. The type is
                    // not stored on the node; it is kept only as the icon ID, which IconIDToDsType
                    // decodes when the node is clicked.
                    rc = CppWraper.DpmcGetDsType(dpmc_handle, dsList[i].handle, ref dsType, ref subtype);
                    if (rc == ResultCode.DPMC_RC_SUCCESS)
                    {
                        AddNode(node, NodeType.DPM_NODE_TYPE_DS, DsTypeToIconID(dsType), dsList[i]);
                    }
                }
            }
        }

        private void GetMachineName(TreeNode node)
        {
            // Walks up from the clicked node to the first MACHINE ancestor. If it reaches the root
            // without one, protectedServerName keeps its previous value.
            while (node != null)
            {
                NodeInfo info = (NodeInfo)node.Tag;
                if (info != null && info.type == NodeType.DPM_NODE_TYPE_MACHINE)
                {
                    protectedServerName = node.Text;
                    break;
                }
                node = node.Parent;
            }
        }

        private void GetVersionList(NodeInfo nodeInfo)
        {
            DataSourceRefhandleName dataSource = (DataSourceRefhandleName)nodeInfo.obj;
            if (dataSource == null)
            {
                return;
            }
            // The data source type is recovered from the icon set by GetDsList, then everything
            // below it is cleared.
            _dsType = IconIDToDsType(nodeInfo.iconID);
            ClearVersions();

            // File-system versions form a flat clickable list; other types need expanders because
            // their versions open into sub-versions.
            if (_dsType == DpmcDsType.DPMC_DS_TYPE_FS)
            {
                tvVersions.ShowLines = false;
                tvVersions.ShowPlusMinus = false;
            }
            else
            {
                tvVersions.ShowLines = true;
                tvVersions.ShowPlusMinus = true;
            }
            // Later calls read the data source from here: GetSubversionList for the handle, and
            // the sub-version click for the item label.
            tvVersions.Tag = nodeInfo;

            List<VersionRefhandleName> versions = new List<VersionRefhandleName>();
            ResultCode rc = CppWraper.DmpcGetVersionList(dpmc_handle, dataSource.handle, ref versions);
            if (rc == ResultCode.DPMC_RC_SUCCESS)
            {
                // Version nodes are built under a detached TreeNode, since AddNode takes a parent
                // node, and then added to tvVersions.
                TreeNode tempRoot = new TreeNode();
                for (int i = 0; i < versions.Count(); i++)
                {
                    AddNode(tempRoot, NodeType.DPM_NODE_TYPE_VERSION, IconID.DPM_ICONID_DUMMY, versions[i]);
                }
                //move all nodes in the temporalRoot to the real root.
                foreach (TreeNode node in tempRoot.Nodes)
                {
                    tvVersions.Nodes.Add(node);
                }
            }
        }

        private void GetSubversionList(TreeNode node, bool bFS)
        {
            if (node == null || node.Tag == null)
            {
                return;
            }
            NodeInfo info = (NodeInfo)node.Tag;
            NodeInfo nodeInfo = (NodeInfo)tvVersions.Tag;
            if (nodeInfo == null)
            {
                return;
            }
            DataSourceRefhandleName dataSource = (DataSourceRefhandleName)nodeInfo.obj;
            VersionRefhandleName version = (VersionRefhandleName)info.obj;
            if (dataSource == null || version == null)
            {
                return;
            }

            // Every call mounts the version again and stores the mount point in this version's
            // NodeInfo through the ref argument. If mounting or listing fails, the method returns
            // with tvItems unchanged.
            hasBeam = false;
            ResultCode rc = CppWraper.DmpcMountVersion(dpmc_handle, dataSource.handle, version.handle, ref info.mountPoint);
            if (rc != ResultCode.DPMC_RC_SUCCESS)
            {
                return;
            }

            List<DpmcFileInfo> children = new List<DpmcFileInfo>();
            IntPtr fileHandle = IntPtr.Zero;
            rc = CppWraper.DmpcFileGetRootChildren(info.mountPoint, string.Empty, ref children, ref fileHandle, false, _dsType != DpmcDsType.DPMC_DS_TYPE_FS);
            if (rc != ResultCode.DPMC_RC_SUCCESS)
            {
                return;
            }

            // File-system versions show their root files in tvItems, which also empties the path
            // grid. Non-file-system versions get one sub-version node for each root child.
            if (bFS)
            {
                ClearItems();
                tvItems.ShowPlusMinus = true;
                tvItems.ShowLines = true;
                //Create a temporal tree node.
                TreeNode tempRoot = new TreeNode();
                foreach (DpmcFileInfo child in children)
                {
                    AddFileNode(tempRoot, child);
                }
                //Move all nodes in the temporalRoot to the real root.
                foreach (TreeNode child in tempRoot.Nodes)
                {
                    tvItems.Nodes.Add(child);
                }
            }
            else if (children.Count > 0)
            {
                // Every sub-version node gets the first child's name as its timestamp.
                string actualPath = children[0].name;
                //Assume all dataContainers for one version are under the same directory.
                //So when we open one, the corressponding file is automatically opended.
                foreach (DpmcFileInfo child in children)
                {
                    AddNode(node, NodeType.DPM_NODE_TYPE_SUB_VERSION, IconID.DPM_ICONID_DUMMY, child, actualPath);
                }
            }

            // A handle from an earlier listing of this version is closed before the new one
            // replaces it, so each version node keeps at most one open handle.
            if (info.fileHandle != IntPtr.Zero)
            {
                CppWraper.DmpcCloseFile(info.mountPoint, info.fileHandle);
            }
            info.fileHandle = fileHandle;
        }

        private void GetFileList(TreeNode node)
        {
            if (node == null || node.Tag == null)
            {
                return;
            }
            NodeInfo info = (NodeInfo)node.Tag;
            DpmcFileInfo pi = (DpmcFileInfo)info.obj;
            if (pi == null)
            {
                return;
            }
            List<DpmcFileInfo> children = new List<DpmcFileInfo>();
            IntPtr fileHandle = IntPtr.Zero; //Shold always be zero here, since we never reopen an folder.
            // Folder contents are listed by their path on the mount of the version in
            // versionNodeInfo. The returned handle is not stored.
            ResultCode rc = CppWraper.DmpcFileGetRootChildren(versionNodeInfo.mountPoint, pi.path, ref children, ref fileHandle, true, _dsType != DpmcDsType.DPMC_DS_TYPE_FS);
            if (rc == ResultCode.DPMC_RC_SUCCESS)
            {
                foreach (DpmcFileInfo child in children)
                {
                    AddFileNode(node, child);
                }
            }
        }

        private bool AddSourceTargetPair(DpmcFileInfo selectedFile)
        {
            DialogResult result = fbDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                string target = fbDialog.SelectedPath;
                // Adds a trailing backslash if needed, then collapses doubled ones past a share's
                // leading "\\". For example, "D:\out" becomes "D:\out\" and the row target is
                // "D:\out\" + name. A cancelled dialog adds nothing and returns false.
                if (target[target.Length - 1] != '\\')
                {
                    target += "\\";
                }
                target = target.Substring(0, 1) + target.Substring(1).Replace("\\\\", "\\");
                string[] row = { selectedFile.name, target + selectedFile.name };
                int idx = dgPaths.Rows.Add(row);
                
                // The row Tag holds the item's path on the mount, which InitCommandParameters
                // joins to the mount root for the source side.
                dgPaths.Rows[idx].Tag = selectedFile.path;
                return true;
            }
            return false;
        }

        private bool InitCommandParameters(ref CommandFileMgr commandFileMgr)
        {
            // The first row's source column names the operation; the default is used only when the
            // grid is empty.
            string operationName = "BEAMtoRestore";
            if (dgPaths.Rows.Count > 0)
            {
                operationName = (string)dgPaths.Rows[0].Cells[0].Value;
            }
            commandFileMgr.SetParameter("OperationName", operationName);
            commandFileMgr.SetParameter("OperationType", "BEAM");
            commandFileMgr.SetParameter("DataSourceType", _dsType.GetHashCode().ToString());
            commandFileMgr.SetParameter("SchemeID", SchemeID.LIC_SCHEME_DPM.GetHashCode().ToString());
            commandFileMgr.SetParameter("LogLevel", "DEBUG");
            commandFileMgr.SetParameter("CheckPairLimit", "NO");
            commandFileMgr.SetParameter("CheckSize", "NO");
            commandFileMgr.SetParameter("CheckSource", "NO");
            commandFileMgr.SetParameter("IncludeADS", "NO");
            commandFileMgr.SetParameter("CopyACL", "YES");
            commandFileMgr.SetParameter("LockSource", "NO");
            commandFileMgr.SetParameterNoDirty("ShowProgressBar", "NO");

            string mediaFolder = "";
            // If the mount root can't be read the method returns false, after the parameters above
            // have already been set on commandFileMgr.
            ResultCode rc = CppWraper.DmpcGetRootPath(versionNodeInfo.mountPoint, ref mediaFolder);
            if (rc != ResultCode.DPMC_RC_SUCCESS)
            {
                return false;
            }
            // Pairs are numbered from 0 in grid order. Source is the mount root joined by plain
            // concatenation to the row Tag, so any separator must come from the Tag; target is the
            // edited second column.
            int pairSequenceNumber = 0;
            foreach (DataGridViewRow row in dgPaths.Rows)
            {
                commandFileMgr.SetSourceTargetPair(mediaFolder + (string)row.Tag, (string)row.Cells[1].Value, pairSequenceNumber++);
            }
            return true;
        }

        /// <summary>
        /// Decodes the data-source icon set by DsTypeToIconID. Any other icon ID falls back to FS.
        /// </summary>
        private DpmcDsType IconIDToDsType(IconID iconID)
        {
            DpmcDsType dsType = DpmcDsType.DPMC_DS_TYPE_FS;
            switch (iconID)
            {
                case IconID.DPM_ICONID_DS_FS:
                    dsType = DpmcDsType.DPMC_DS_TYPE_FS;
                    break;
                case IconID.DPM_ICONID_DS_EXCH:
                    dsType = DpmcDsType.DPMC_DS_TYPE_EXCH;
                    break;
                case IconID.DPM_ICONID_DS_SQL:
                    dsType = DpmcDsType.DPMC_DS_TYPE_SQL;
                    break;
            }
            return dsType;
        }

        /// <summary>
        /// MOSS and HYPERV types share the SQL icon, and IconIDToDsType maps that icon back to SQL,
        /// so these sources are treated as SQL once clicked. Any type not listed gets the FS icon.
        /// </summary>
        private IconID DsTypeToIconID(DpmcDsType dsType)
        {
            IconID iconID = IconID.DPM_ICONID_DS_FS;
            switch (dsType)
            {
                case DpmcDsType.DPMC_DS_TYPE_FS:
                    iconID = IconID.DPM_ICONID_DS_FS;
                    break;
                case DpmcDsType.DPMC_DS_TYPE_EXCH:
                    iconID = IconID.DPM_ICONID_DS_EXCH;
                    break;
                case DpmcDsType.DPMC_DS_TYPE_SQL:
                    iconID = IconID.DPM_ICONID_DS_SQL;
                    break;
                case DpmcDsType.DPMC_DS_TYPE_MOSS_SERVICE:
                    iconID = IconID.DPM_ICONID_DS_SQL;
                    break;
                case DpmcDsType.DPMC_DS_TYPE_MOSS_SEARCH:
                    iconID = IconID.DPM_ICONID_DS_SQL;
                    break;
                case DpmcDsType.DPMC_DS_TYPE_HYPERV:
                    iconID = IconID.DPM_ICONID_DS_SQL;
                    break;
            }
            return iconID;
        }

        public string GetFQDN()
        {
            string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string hostName = Dns.GetHostName();
            string fqdn = "";
            // The domain is appended unless the host name already contains it. "pc" in domain
            // "corp.example" gives "pc.corp.example"; with an empty domain, Contains("") is true
            // and the bare host name is returned.
            if (!hostName.Contains(domainName))
                fqdn = hostName + "." + domainName;
            else
                fqdn = hostName;
            return fqdn;
        }

        private void OpenWebsite(string strWebURL)
        {
            try
            {
                // Failures to open the link are logged, not shown to the user.
                Process.Start(strWebURL);
            }
            catch (Exception ex)
            {
                CppWraper.LogException(ex);
            }
        }

        private void ClearDataSourceTree()
        {
            // Keeps the root node itself, which still carries its ROOT NodeInfo from
            // MainFrame_Load.
            tvDataSource.Nodes[0].Nodes.Clear();
            tvDataSource.ShowRootLines = false;
            ClearVersions();
        }

        private void ClearVersions()
        {
            // Emptying versions also drops the data source kept in tvVersions.Tag, disables Add,
            // and cascades to items and the path grid.
            tvVersions.Nodes.Clear();
            tvVersions.Tag = null;
            btnAdd.Enabled = false;
            hasBeam = false;
            ClearItems();
        }

        private void ClearItems()
        {
            tvItems.Nodes.Clear();
            ClearSourceTargetPath();
        }

        private void ClearSourceTargetPath()
        {
            // Every button that acts on grid rows turns off with the rows; Add is left as it is.
            dgPaths.Rows.Clear();
            btnBEMToServer.Enabled = false;
            btnEatimate.Enabled = false;
            btnDeleteAll.Enabled = false;
            btnDelete.Enabled = false;
        }

        private void btnEatimate_Click(object sender, EventArgs e)
        {
            // Only file-system lists are estimated, using the same command that BEAM would run.
            if (_dsType == DpmcDsType.DPMC_DS_TYPE_FS)
            {
                CommandFileMgr commandFileMgr = new CommandFileMgr("");
                if (InitCommandParameters(ref commandFileMgr))
                {
                    // The wait cursor covers only the estimate call.
                    this.Cursor = Cursors.WaitCursor;
                    int result = CppWraper.EstimateRAMRequirement(commandFileMgr.GetXmlString(), false);
                    this.Cursor = Cursors.Arrow;
                    // Result bands: below -1 returns silently, -1 means enumeration failed, then
                    // below 50,000, 50,000 up to 200,000, 200,000 up to 500,000, and 500,000 or
                    // more, each with its own text formatted with the count.
                    if (result < -1)//The parameter is invalid
                    {
                        return;
                    }
                    string message = "";
                    if (result == -1)
                    {
                        message = CppWraper.RcmgrGetstring("GUI", "STR_GUI_ENUM_OBJECT_FAILED");
                    }
                    else if (result < 50000)
                    {
                        message = string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_ENUM_OBJECT_LESS_THAN_50K"), result);
                    }
                    else if (50000 <= result && result < 200000)
                    {
                        message = string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_ENUM_OBJECT_50K_200K"), result);
                    }
                    else if (200000 <= result && result < 500000)
                    {
                        message = string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_ENUM_OBJECT_200K_500K"), result);
                    }
                    else if (500000 <= result)
                    {
                        // Integer division: 2,500,000 objects give 4 + 2 = 6, and exactly 500,000
                        // gives 4 + 0 = 4. The figure is passed to the message text with the
                        // count.
                        int recommandRam = 4 + result / 1000000;
                        message = string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_ENUM_OBJECT_MORE_THAN_500K"), result, recommandRam);
                    }
                    MessageBox.Show(message, "BEAM operation", MessageBoxButtons.OK);
                } 
            }
        }
    }
}
