/*
 * Browses the recovery versions held by a DPM server through the native wrapper and turns chosen
 * files into source and target pairs for a recovery command. Control runs down a chain: Connect
 * fills the server list, a server fills the data sources, a data source fills the versions and
 * mounts one, the mount's root listing fills the parent list, and a parent or a folder fills the
 * child list. Chosen items become grid rows, which the recover button hands to a command file
 * manager. The connection handle, the mount handle, the data source type and the recovery flag are
 * fields shared by every handler. Choosing at one level always clears every level below it first,
 * so a maintainer changing one handler must keep that cascade intact.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using GALVEVO;
using DTOEM;
using System.Collections.Concurrent;
using FileTypeAndIcon;

namespace DPME
{
    public partial class FrmDPME : Form
    {
        #region Private Members
        /// <summary>
        /// Connection to the DPM server; zero until Connect succeeds, and every wrapper call that
        /// lists servers, sources or versions goes through it.
        /// </summary>
        private IntPtr dpmc_handle = IntPtr.Zero;
        /// <summary>
        /// Handle of the currently mounted version; zero whenever no mount is held, which the
        /// unmount paths test before releasing it.
        /// </summary>
        private IntPtr mp_handle = IntPtr.Zero;
        private GALVEVO.WindowStateSaver m_windowState;
        /// <summary>
        /// Navigation stack for the child list: the parent's listing sits at the bottom and every
        /// folder opened by double-click pushes one more listing, which MoveUp pops.
        /// </summary>
        private System.Collections.Stack listBackup = new System.Collections.Stack();
        /// <summary>
        /// Cleared while AdjustGrid resizes columns so that the ColumnWidthChanged event it raises
        /// does not call AdjustGrid again.
        /// </summary>
        private bool bAdjustGrid = true;
        /// <summary>
        /// True until Load finishes, keeping panel resize events during construction from resizing
        /// the grid.
        /// </summary>
        private bool IsLoading = true;
        /// <summary>
        /// Type of the selected data source as reported by the wrapper; it decides between
        /// file-system browsing and the full-listing mode in the child, add and draw handlers.
        /// </summary>
        private DpmcDsType dsType = DpmcDsType.DPMC_DS_TYPE_FS;
        /// <summary>
        /// Icon currently cached for drawing; fileIcon names which one it is so a redraw can skip
        /// reloading it.
        /// </summary>
        private System.Drawing.Icon icon = null;
        private string protectedServerName = "";
        private string hostName = "";
        /// <summary>
        /// Set after a file-level recovery succeeds; while set, the current mount is not released
        /// by ClearVersions, FillParentPathListbox or the finalizer.
        /// </summary>
        private bool hasBeam = false;
        /// <summary>
        /// True when the mounted version is the first one in the version list; it picks the warning
        /// text in the recovery confirmation.
        /// </summary>
        private bool bLatestVersion = false;
        /// <summary>
        /// Marker for the cached icon: ".mydocs" means the folder icon is loaded, the other values
        /// only tell the draw handlers it must be reloaded.
        /// </summary>
        private string fileIcon = ".mydocs";
        /// <summary>
        /// Map from a file extension to its registered icon source, filled in Load and read by
        /// getIcon.
        /// </summary>
        private System.Collections.Hashtable iconsInfo;
        private System.Reflection.Assembly assmbly = System.Reflection.Assembly.GetExecutingAssembly();
        #endregion
        #region "Public"
        public FrmDPME()
        {
            // The designer leaves every panel minimum at zero; the real minimums are set only
            // after the controls exist and are sized.
            InitializeComponent();
            scMain.Panel1MinSize = 100;
            scMain.Panel2MinSize = 180;
            scDataSource.Panel1MinSize = 200;
            scDataSource.Panel2MinSize = 200;
            scDataObject_STPath.Panel1MinSize = 110;
            scDataObject_STPath.Panel2MinSize = 50;
            scObject.Panel1MinSize = 180;
            scObject.Panel2MinSize = 200;
            // Splitter positions, grid column widths and the confirmation checkbox are persisted
            // under the product's registry key through LoadState and SaveState.
            m_windowState = new WindowStateSaver();
            m_windowState.Parent = this;
            m_windowState.RegistryPath = string.Format(@"Software\{0}\{1}\DPME", OEMConstants.VERS_COMPANYNAME_SHORT_STR, OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
            m_windowState.LoadStateEvent += new WindowStateSaver.WindowStateDelegate(LoadState);
            m_windowState.SaveStateEvent += new WindowStateSaver.WindowStateDelegate(SaveState);
        }
        #endregion "Public"
        #region UI Events

        ~FrmDPME()
        {
            // Closes the connection and, unless a recovery ran against it, releases the last
            // mount. The disconnect call is made even when the handle is still zero.
            CppWraper.DpmcDisconnect(dpmc_handle);
            if (!hasBeam && IntPtr.Zero != mp_handle)
            {
                CppWraper.DmpcUnmountVersion(mp_handle);
            }
        }
        private void FrmDPME_Load(object sender, EventArgs e)//Main form loader 
        {   
            // The icon map must exist before getIcon runs, since getIcon indexes it directly.
            iconsInfo = FileTypeAndIcon.RegisteredFileType.GetFileTypeAndIcon();
            icon = getIcon(fileIcon);

            this.SetStyle(ControlStyles.StandardDoubleClick, true);
            // Cleared before the first AdjustGrid so that later panel resizes also rebalance the
            // grid columns.
            IsLoading = false;
            AdjustGrid();
            // Cached once; the confirmation dialog compares it with the chosen protected server to
            // detect a recovery onto this machine.
            hostName = GetFQDN();
            this.Text = this.Text.Replace("Product", OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
        }

        private void txtDMPServer_TextChanged(object sender, EventArgs e)
        {
            // Any edit to the server name allows reconnecting, even after a successful connection
            // disabled the button.
            btnConnection.Enabled = true;
        }

        private void btnConnection_Click(object sender, EventArgs e)
        {
            // ClearProtectedServers cascades through data sources, versions, parent files and
            // child files, releasing the mount on the way unless a recovery ran.
            if (cboProtectedServers.Items.Count > 0)
            {
                ClearProtectedServers();
            }
            // The old connection is closed and the field zeroed before reconnecting, so a failed
            // connect leaves the handle at zero, which is how failure is detected below.
            CppWraper.DpmcDisconnect(dpmc_handle);
            dpmc_handle = IntPtr.Zero;
            CppWraper.DpmcConnect(txtDMPServer.Text, ref dpmc_handle);
            if (dpmc_handle == IntPtr.Zero)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("The {0} service at the DPM server cannot be reached. Please verify that the DPM server name or DPM server IP address is correct, and {1} service is activated.", OEMConstants.VERS_PRODUCTNAME_SHORT_STR, OEMConstants.VERS_PRODUCTNAME_SHORT_STR));
            }
            else
            {
                List<DpmcRefhandleName> nameList = new List<DpmcRefhandleName>();
                ResultCode result = CppWraper.DpmcGetMachineList(dpmc_handle, ref nameList);
                if (ResultCode.DPMC_RC_NO_ERR == result)
                {
                    for (int Index = 0; Index < nameList.Count(); Index++)
                    {
                        cboProtectedServers.Items.Add(nameList[Index]);
                    }
                    if (cboProtectedServers.Items.Count > 0)
                    {
                        cboProtectedServers.SelectedItem = cboProtectedServers.Items[0];
                        // Setting SelectedItem in code does not raise SelectionChangeCommitted, so
                        // the handler is called directly to load the first server's data sources.
                        // Connect is disabled only when at least one server was listed.
                        cboProtectedServers_SelectionChangeCommitted(new object(), EventArgs.Empty);
                        btnConnection.Enabled = false;
                    }
                }
            }
        }

        private void cboProtectedServers_SelectionChangeCommitted(object sender, EventArgs e)
        {
            DpmcRefhandleName selectedMachine = (DpmcRefhandleName)cboProtectedServers.SelectedItem;
            if (null != selectedMachine)
            {
                // Kept for the confirmation dialog, which compares it case-insensitively with this
                // machine's name.
                protectedServerName = selectedMachine.name;
                if (lstBoxDataSource.Items.Count > 0)
                {
                    ClearDataSources();
                }
                List<DataSourceRefhandleName> dataSourceList = new List<DataSourceRefhandleName>();
                ResultCode result = CppWraper.DpmcGetDsList(dpmc_handle, selectedMachine.handle, ref dataSourceList);
                if (ResultCode.DPMC_RC_NO_ERR == result)
                {
                    for (int Index = 0; Index < dataSourceList.Count(); Index++)
                    {
                        lstBoxDataSource.Items.Add(dataSourceList[Index]);
                    }
                }
                else if (ResultCode.DPMC_RC_NOT_CONNECTED_TOSRVR == result)
                {
                    // A lost connection re-enables Connect; other error codes leave the list empty
                    // with no message.
                    btnConnection.Enabled = true;
                }
            }
        }

        public string GetFQDN()
        {
            string domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string hostName = System.Net.Dns.GetHostName();
            string fqdn = "";
            // Appends the domain unless the host name already contains it as a substring. With
            // host "node1" and domain "lab" the result is "node1.lab"; with an empty domain,
            // Contains("") is true and the bare host name is returned.
            if (!hostName.Contains(domainName))
                fqdn = hostName + "." + domainName;
            else
                fqdn = hostName;

            return fqdn;
        }

        private void lstBoxDataSource_SelectedValueChanged(object sender, EventArgs e)
        {
            DataSourceRefhandleName selectedItem = (DataSourceRefhandleName)lstBoxDataSource.SelectedItem;
            if (null == selectedItem)
            {
                return;
            }

            //clear Versions
            if (lstBoxVersions.Items.Count > 0)
            {
                // ClearVersions also releases the current mount and empties the parent, child and
                // grid lists.
                ClearVersions();
            }

            string type_text = string.Empty;
            // Sets the shared dsType field, which every later browse, add and draw step reads.
            ResultCode result = CppWraper.DpmcGetDsType(dpmc_handle, selectedItem.handle, ref dsType, ref type_text);
            if (ResultCode.DPMC_RC_NO_ERR == result)
            {
                lblVersions.Text = "Version:   " + type_text;
                List<VersionRefhandleName> versionNameList = new List<VersionRefhandleName>();
                result = CppWraper.DmpcGetVersionList(dpmc_handle, selectedItem.handle, ref versionNameList);
                if (ResultCode.DPMC_RC_NO_ERR == result)
                {
                    foreach (VersionRefhandleName version in versionNameList)
                    {
                        lstBoxVersions.Items.Add(version);
                    }
                    lstBoxVersions.Update();
                    // The first version is mounted and listed at once, but no row in the version
                    // list is selected by this code, so the list shows no highlight while its
                    // contents are displayed.
                    if (lstBoxVersions.Items.Count > 0)
                    {
                        bLatestVersion = true;
                        FillParentPathListbox(selectedItem, versionNameList[0]);
                    } 
                }
            }
            else if (ResultCode.DPMC_RC_NOT_CONNECTED_TOSRVR == result)
            {
                btnConnection.Enabled = true;
            }
        }

        private void lstBoxVersions_SelectedValueChanged(object sender, EventArgs e)
        {
            DataSourceRefhandleName selectedDataSource = (DataSourceRefhandleName)lstBoxDataSource.SelectedItem;
            VersionRefhandleName selectedVersion = (VersionRefhandleName)lstBoxVersions.SelectedItem;
            if (null == selectedDataSource || null == selectedVersion)
            {
                return;
            }
            //clear parent
            if (lstParentFiles.Items.Count > 0)
            {
                // Only the lists are cleared here; FillParentPathListbox closes and releases the
                // old mount before mounting the chosen one.
                ClearParentFiles();
            }

            // Index 0 is the same version that is mounted automatically when a data source is
            // chosen.
            bLatestVersion = (0 == lstBoxVersions.SelectedIndex) ? true : false;
            FillParentPathListbox(selectedDataSource, selectedVersion);
        }

        private void lstParentFiles_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is negative when an empty list is painted; there is no item to draw.
            if ((e.Index < 0))
            {
                return;
            }
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            e.DrawBackground();
            StringFormat strformat = new StringFormat();
            strformat.Alignment = StringAlignment.Near;

            Rectangle next = new Rectangle(e.Bounds.X + 30, e.Bounds.Y, e.Bounds.Width - 10, e.Bounds.Height);
            // The child list shares the cached icon and may have left a file icon in it, so the
            // folder icon is reloaded when the marker says otherwise.
            if (fileIcon != ".mydocs")
            {
                fileIcon = ".mydocs";
                icon = getIcon(fileIcon);
            }
            lstParentFiles = (ListBox)sender;
            string name = ((DpmcFileInfo)lstParentFiles.Items[e.Index]).name;
            // Icon is drawn 15 by 15 at 5 pixels in, text at 30 pixels in.
            e.Graphics.DrawIcon(icon,new Rectangle(e.Bounds.X+5, e.Bounds.Y, 15, 15));
            Font font = new Font("Ariel", 8);
            SolidBrush brush = new SolidBrush(selected ? System.Drawing.SystemColors.HighlightText : System.Drawing.SystemColors.WindowText);
            e.Graphics.DrawString(name, font, brush, e.Bounds.X+30, e.Bounds.Y, strformat);
            // The extent only grows: text measuring 120 pixels raises it to 150, and it is reset
            // to zero only when the list is cleared.
            int width = (int)e.Graphics.MeasureString(name, font).Width + 30;
            font.Dispose();
            brush.Dispose();
            if (width > lstParentFiles.HorizontalExtent)
            {
                lstParentFiles.HorizontalExtent = width;
            }
            e.DrawFocusRectangle();
        }

        private void lstParentFiles_SelectedValueChanged(object sender, EventArgs e)
        {
            DpmcFileInfo selectedFile = (DpmcFileInfo)lstParentFiles.SelectedItem;

            if (null == selectedFile)
            {
                return;
            }
            //clear child
            if (lstChildFiles.Items.Count > 0)
            {
                ClearChildFiles();
            }

            // Lists the children of the chosen root entry into the child list and pushes that
            // listing as the base of the navigation stack, which ClearChildFiles has just emptied.
            List<DpmcFileInfo> fileInfoList = new List<DpmcFileInfo>();
            IntPtr pos = IntPtr.Zero;
            ResultCode result = ResultCode.DPMC_RC_NO_ERR;
            bool bFullDir = (DpmcDsType.DPMC_DS_TYPE_FS != dsType);
            if (bFullDir)
            {
                // Non file-system sources look the entry up by name and continue from the
                // enumeration position saved in Tag by FillParentPathListbox; file-system sources
                // use the path and start at zero.
                pos = (IntPtr)lstParentFiles.Tag;
                result = CppWraper.DmpcFileGetRootChildren(mp_handle, selectedFile.name, ref fileInfoList, ref pos, true, bFullDir);
            }
            else
            {
                result = CppWraper.DmpcFileGetRootChildren(mp_handle, selectedFile.path, ref fileInfoList, ref pos, true, bFullDir);
            }
            if (ResultCode.DPMC_RC_NO_ERR == result)
            {
                foreach (DpmcFileInfo fileInfo in fileInfoList)
                {
                    lstChildFiles.Items.Add(fileInfo);
                }
                listBackup.Push(fileInfoList);
            }
            else if (ResultCode.DPMC_RC_NOT_CONNECTED_TOSRVR == result)
            {
                btnConnection.Enabled = true;
            }

        }

        private void lstChildFiles_SelectedValueChanged(object sender, EventArgs e)
        {
            // Navigation by the ".." row applies to file-system sources only; other listings have
            // no folders to climb.
            if (DpmcDsType.DPMC_DS_TYPE_FS != dsType)
            {
                return;
            }
            DpmcFileInfo selectedChild = (DpmcFileInfo)lstChildFiles.SelectedItem;
            // Selecting the ".." row returns to the previous listing without a double-click.
            if ((null != selectedChild) && selectedChild.name.EndsWith(".."))
            {
                MoveUp();
            }
        }

        private void lstChildFiles_DrawItem(object sender, DrawItemEventArgs e)
        {
            if ((e.Index < 0))
            {
                return;
            }
            e.DrawBackground();
            StringFormat strformat = new StringFormat();
            strformat.Alignment = StringAlignment.Near;
            Rectangle next = new Rectangle(e.Bounds.X + 30, e.Bounds.Y, e.Bounds.Width - 10, e.Bounds.Height);
            string name = ((DpmcFileInfo)lstChildFiles.Items[e.Index]).name;
            
            // Always true here, since negative indexes returned earlier.
            if (e.Index != -1)
            {
                bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
                if (name != "..")
                {
                    // Directories reuse the cached folder icon; files look up an icon by extension
                    // on every draw, falling back to an embedded icon when the lookup gives none.
                    if (((DpmcFileInfo)(lstChildFiles.Items[e.Index])).attr == DmpcFileAttrEnum.DPMC_FILE_ATTR_DIRECTORY)
                    {
                        if (fileIcon != ".mydocs")
                        {
                            fileIcon = ".mydocs";
                            icon = getIcon(fileIcon);
                        }
                        fileIcon = ".mydocs";
                    }
                    else
                    {
                        icon = getIcon(getExtension(((DpmcFileInfo)(lstChildFiles.Items[e.Index])).name));
                        if (icon == null)
                        {
                            icon = new System.Drawing.Icon(assmbly.GetManifestResourceStream("dpme.docl.ico"));
                        }
                        // Marks the cache as holding a file icon, so the next directory or parent
                        // item reloads the folder icon.
                        fileIcon = ".txt";
                    }
                }
                else
                {
                    // The ".." row uses its own embedded icon, loaded once while its marker stays
                    // set.
                    if (fileIcon != ".rmi")
                    {
                        fileIcon = ".rmi";
                        icon = new System.Drawing.Icon(assmbly.GetManifestResourceStream("dpme.1.ico"));
                    }
                }

                e.Graphics.DrawIcon(icon, new Rectangle(e.Bounds.X + 5, e.Bounds.Y, 15, 15));
                Font font = new Font("Ariel", 8);
                SolidBrush brush = new SolidBrush(selected ? System.Drawing.SystemColors.HighlightText : System.Drawing.SystemColors.WindowText);
                e.Graphics.DrawString(name, font, brush, e.Bounds.X + 30, e.Bounds.Y, strformat);
                int width = (int)e.Graphics.MeasureString(name, font).Width + 30;
                font.Dispose();
                brush.Dispose();
                if (width > lstChildFiles.HorizontalExtent)
                {
                    lstChildFiles.HorizontalExtent = width;
                }
            }
            e.DrawFocusRectangle();
        }

        private void lstChildFiles_DoubleClick(object sender, EventArgs e)
        {
            // Folder navigation applies to file-system sources only.
            if (DpmcDsType.DPMC_DS_TYPE_FS != dsType)
            {
                return;
            }
            DpmcFileInfo selectedChild = (DpmcFileInfo)lstChildFiles.SelectedItem;
            if (null == selectedChild)
            {
                return;
            }
            if (selectedChild.name.EndsWith(".."))
            {
                MoveUp();
                return;
            }
            if (selectedChild.attr == DmpcFileAttrEnum.DPMC_FILE_ATTR_DIRECTORY)
            {
                List<DpmcFileInfo> fileInfoList = new List<DpmcFileInfo>();
                IntPtr pos = IntPtr.Zero;
                // The last argument is always false here, because non file-system types returned
                // above.
                ResultCode result = CppWraper.DmpcFileGetRootChildren(mp_handle, selectedChild.path, ref fileInfoList, ref pos, true, (DpmcDsType.DPMC_DS_TYPE_FS != dsType));
                if (ResultCode.DPMC_RC_NO_ERR == result)
                {
                    // The ".." row carries the opened folder's path and attribute, and is added
                    // first both to the list and to the listing pushed on the stack, so MoveUp
                    // restores each level with its own ".." row.
                    DpmcFileInfo selectedInfo = new DpmcFileInfo();
                    selectedInfo.attr = selectedChild.attr;
                    selectedInfo.path = selectedChild.path;
                    selectedInfo.name = "..";
                    lstChildFiles.Items.Clear();
                    lstChildFiles.HorizontalExtent = 0;
                    lstChildFiles.Items.Add(selectedInfo);

                    foreach (DpmcFileInfo fileInfo in fileInfoList)
                    {
                         lstChildFiles.Items.Add(fileInfo);
                    }

                    fileInfoList.Insert(0, selectedInfo);
                    listBackup.Push(fileInfoList);
                }
                else if (ResultCode.DPMC_RC_NOT_CONNECTED_TOSRVR == result)
                {
                    btnConnection.Enabled = true;
                }
            }
        }
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Non file-system sources add every child row, selected or not, and derive each target
            // from the name alone.
            if (DpmcDsType.DPMC_DS_TYPE_FS != dsType)
            {
                if (lstChildFiles.Items.Count != 0)
                {
                    foreach (DpmcFileInfo fileInfo in lstChildFiles.Items)
                    {
                        bool bFull = false;
                        if (fileInfo.name.StartsWith("Full"))
                        {
                            bFull = true;
                        }
                        // A name starting with "Full" loses one leading segment, any other name
                        // loses two. The next segment's first letter becomes a drive:
                        // "A\B\C\Users\doc" becomes "C\Users\doc", then "C:\Users\doc";
                        // "Full\C\Users\doc" gives the same. Names with too few backslashes are
                        // skipped.
                        string shortName = fileInfo.name;
                        int backslashPos = shortName.IndexOf("\\");
                        if (backslashPos == -1)
                        {
                            continue;
                        }
                        shortName = shortName.Substring(backslashPos + 1);
                        if (!bFull)
                        {
                            backslashPos = shortName.IndexOf("\\");
                            if (-1 == backslashPos)
                            {
                                continue;
                            }
                            shortName = shortName.Substring(backslashPos + 1);
                        }
                        backslashPos = shortName.IndexOf("\\");
                        if (backslashPos == -1)
                        {
                            continue;
                        }
                        shortName = shortName.Substring(0, 1) + ":" + shortName.Substring(backslashPos);
                        shortName = shortName.Replace("\\\\", "\\");

                        string[] row = new string[] { fileInfo.name, shortName};
                        int newRowIndex = dgPaths.Rows.Add(row);
                        // The row's Tag keeps the server path; InitCommandParameters prefixes it
                        // with the mount root to build the source.
                        dgPaths.Rows[newRowIndex].Tag = fileInfo.path;

                    }
                    // Both buttons are enabled even when every name was skipped and no row was
                    // added.
                    btnBEMToServer.Enabled = true;
                    btnDelete.Enabled = true;
                }
                return;
            }
            // File-system sources use the chosen child items, or the parent item when no child is
            // chosen.
            if (lstChildFiles.SelectedItems.Count == 0)
            {
                if (lstParentFiles.SelectedItems.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show("Please select a recoverable item!", this.Text);
                    return;
                }
                if (AddSourceTargetPair(lstParentFiles.SelectedItems))
                {
                    btnBEMToServer.Enabled = true;
                    btnDelete.Enabled = true;
                }
            }
            else
            {
                // A lone ".." selection is rejected here; mixed with other items, ".." is dropped
                // in AddSourceTargetPair.
                if (lstChildFiles.SelectedItems.Count == 1)
                {
                    DpmcFileInfo fileInfo = (DpmcFileInfo)lstChildFiles.SelectedItems[0];
                    if (fileInfo.name == "..")
                    {

                        System.Windows.Forms.MessageBox.Show("Please select a recoverable item!", this.Text);
                        return;
                    }
                }
                if (AddSourceTargetPair(lstChildFiles.SelectedItems))
                {
                    btnBEMToServer.Enabled = true;
                    btnDelete.Enabled = true;
                }
            }
        }

        private void dgPaths_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index means the header was double-clicked.
            if (e.RowIndex < 0)
            {
                return;
            }
            if (dgPaths.SelectedRows.Count > 0)
            {
                // Mono begins an edit on a double-click; its end would write the old target back.
                dgPaths.EndEdit();
                fbDailog.SelectedPath = System.IO.Path.GetDirectoryName((string)dgPaths.SelectedRows[0].Cells[1].Value);
                DialogResult result = fbDailog.ShowDialog();
                if (DialogResult.OK == result)
                {
                    // Only the folder is replaced and the file name kept: target
                    // "D:\restore\a.txt" with folder "E:\out" chosen becomes "E:\out\a.txt".
                    dgPaths.SelectedRows[0].Cells[1].Value = fbDailog.SelectedPath + "\\" + System.IO.Path.GetFileName((string)dgPaths.SelectedRows[0].Cells[1].Value);
                }
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (dgPaths.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow row in dgPaths.SelectedRows)
                {
                    if (!row.IsNewRow)
                    {
                        dgPaths.Rows.Remove(row);
                    }
                }
            }
            // With no rows left there is nothing to recover, so both actions are disabled.
            if (dgPaths.Rows.Count == 0)
            {
                btnDelete.Enabled = false;
                btnBEMToServer.Enabled = false;
            }
        }

        private void btnBEMToServer_Click(object sender, EventArgs e)
        {
            DialogResult result = DialogResult.OK;
            if (ckShowRestoreConfirmDlg.Checked)
            {
                string strWarning="";
                // The warning is picked in order: latest version first, then a protected server
                // that matches this machine, else a plain prompt.
                if (bLatestVersion)
                {
                    strWarning = "Please make sure that the latest version is consistent and change the DPM protection group to stop protecting this data set. This is to prevent the latest version from being modified during the recovery. After protection is stopped, click OK to begin the recovery."; ;
                }
                else if(string.Compare(hostName,protectedServerName,true)==0)//the protected server is localhost
                {
                    strWarning = "Please modify the DPM protection group to stop protecting this data set. Snapshot backup should not be captured while data is partially recovered. Once recovery is completed, protection can be re-enabled. After protection is stopped, click OK to begin the recovery.";
                }
                else
                {
                    strWarning = "Click OK to start the recovery.";
                }

                result = MessageBox.Show(strWarning, "Confirm Recovery", MessageBoxButtons.OKCancel);
            }

            if (DialogResult.OK == result)
            {
                // When the parameters cannot be built because the mount root path is unavailable,
                // nothing further happens and no message is shown.
                CommandFileMgr initCommandFileMgr = new CommandFileMgr("");
                if (InitCommandParameters(ref initCommandFileMgr))
                {
                    //First try VSS
                    if (DpmcDsType.DPMC_DS_TYPE_HYPERV == dsType)
                    {
                        string vssBeamPath = "";
                        // Hyper-V sources first try a restore of the command XML against the mount
                        // root; success returns at once, leaving the grid, hasBeam and the recover
                        // button unchanged.
                        ResultCode vssResult = CppWraper.DmpcGetRootPath(mp_handle, ref vssBeamPath);
                        if (ResultCode.DPMC_RC_NO_ERR==vssResult)
                        {
                            string vssCommandXml = initCommandFileMgr.GetXmlString();
                            if (0 != vssCommandXml.Length)
                            {
                                vssResult = CppWraper.DpmcRestore(vssBeamPath, vssCommandXml, false);
                                if (ResultCode.DPMC_RC_NO_ERR == vssResult)
                                {
                                    return;
                                }
                            }
                        }
                        result = MessageBox.Show("Recovering thru VSS is failed. Do you want to do a file level recovery?", this.Text, MessageBoxButtons.OKCancel);
                        if (result != DialogResult.OK)
                        {
                            return;
                        }
                    }

                    string output = "";
                    // File-level recovery: zero means success. The rows are cleared and hasBeam
                    // set so the mount used by the recovery is not released afterwards.
                    int ret = initCommandFileMgr.Execute(ref output);

                    if (0 == ret)
                    {
                        MessageBox.Show("Command Execution Success!", "Execution Status");
                        dgPaths.Rows.Clear();
                        hasBeam = true;
                        btnBEMToServer.Enabled = false;
                    }
                    else
                    {
                        MessageBox.Show(string.Format("Command Execution Failed. \n Error: {0}", output), "Execution Status");
                    }
                }
            }
        }

        private void scObject_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Keeps the two vertical splitters aligned with a 5 pixel offset: scObject at 195 puts
            // scDataSource at 200. The inverse handler below subtracts the same offset.
            scDataSource.SplitterDistance = scObject.SplitterDistance + 5;
        }

        private void scDataSource_SplitterMoved(object sender, SplitterEventArgs e)
        {
            scObject.SplitterDistance = scDataSource.SplitterDistance - 5;
        }
        private void scDataObject_STPath_Panel2_SizeChanged(object sender, EventArgs e)
        {
            // Resizes during construction are ignored; Load runs AdjustGrid once after it clears
            // IsLoading.
            if (!IsLoading)
            {
                AdjustGrid();
            }
        }

        private void dgPaths_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Skipped while AdjustGrid itself is changing the widths.
            if (bAdjustGrid)
            {
                AdjustGrid();
            }
        }

        private void LoadState(object sender, Microsoft.Win32.RegistryKey key)
        {
            // Each default equals the designer value, so a missing registry entry gives the
            // designed layout.
            scMain.SplitterDistance = (int)key.GetValue("scMainSplitterDistance", 105);
            scDataSource.SplitterDistance = (int)key.GetValue("scSourceSplitterDistance", 205);
            scDataObject_STPath.SplitterDistance = (int)key.GetValue("scObjectSTPathSplitterDistance", 120);
            scObject.SplitterDistance = (int)key.GetValue("scObjectSplitterDistance", 195);
            // The checkbox is checked only when the stored value equals the true flag; it defaults
            // to checked.
            ckShowRestoreConfirmDlg.Checked = ((int)CkShowConfirmationDlg.CKFLAG_TRUE == (int)key.GetValue("ShowRestoreConfirmDlg", (int)CkShowConfirmationDlg.CKFLAG_TRUE)) ? true : false;
            string pathListColWidth = (string)key.GetValue("pathListColumeWidth", "");
            if (pathListColWidth.Length>0)
            {
                string[] colWidth = pathListColWidth.Split(',');
                // SaveState ends the list with a comma, so Split yields one empty element at the
                // end: "250,260," gives three parts and two widths. The count is capped at the
                // grid's column count.
                int colCount = colWidth.Length - 1;
                if (colCount > dgPaths.Columns.Count)
                {
                    colCount = dgPaths.Columns.Count;
                }
                for (int Index = 0; Index < colCount; Index++)
                {
                    dgPaths.Columns[Index].Width = Convert.ToInt32(colWidth[Index]);
                }
            }
        }

        private void SaveState(object sender, Microsoft.Win32.RegistryKey key)
        {
            key.SetValue("scMainSplitterDistance", scMain.SplitterDistance);
            key.SetValue("scSourceSplitterDistance", scDataSource.SplitterDistance);
            key.SetValue("scObjectSTPathSplitterDistance", scDataObject_STPath.SplitterDistance);
            key.SetValue("scObjectSplitterDistance", scObject.SplitterDistance);
            // Unchecked is stored as 0, which LoadState reads as not equal to the true flag.
            key.SetValue("ShowRestoreConfirmDlg", ckShowRestoreConfirmDlg.Checked? (int)CkShowConfirmationDlg.CKFLAG_TRUE:0);
            string pathListColWidth = "";
            foreach (DataGridViewColumn column in dgPaths.Columns)
            {
                // Each width is followed by a comma, giving the trailing empty field that
                // LoadState drops.
                pathListColWidth = pathListColWidth + column.Width.ToString()+",";
            }
            key.SetValue("pathListColumeWidth", pathListColWidth);
        }
        #endregion 
        #region Private Method

        private void AdjustGrid()
        {
            bAdjustGrid = false;
            // Splits the free width evenly between the two columns: grid 510 with columns of 100
            // and 100 gives a gap of 310 and widths of 255 each. A negative gap shrinks both; an
            // odd gap leaves one pixel over.
            int gap = dgPaths.Width - dgPaths.Columns[0].Width - dgPaths.Columns[1].Width;
            dgPaths.Columns[0].Width = dgPaths.Columns[0].Width + gap / 2;
            dgPaths.Columns[1].Width = dgPaths.Columns[1].Width + gap / 2;
            bAdjustGrid = true;
        }

        private void MoveUp()
        {
            // Discards the current listing and shows the one below it without removing it, so it
            // stays the current level. This relies on the stack holding at least two listings,
            // which a ".." row from the double-click provides.
            listBackup.Pop();
            List<DpmcFileInfo> fileInfoList = (List<DpmcFileInfo>)listBackup.Peek();

            lstChildFiles.Items.Clear();
            lstChildFiles.HorizontalExtent = 0;
            foreach (DpmcFileInfo fileInfo in fileInfoList)
            {
                lstChildFiles.Items.Add(fileInfo);
            }
        }

        private bool InitCommandParameters(ref CommandFileMgr commandFileMgr)
        {
            // The first row's source name becomes the operation name, falling back to a fixed name
            // when the grid is empty.
            string name = "BEAMtoRestore";
            if (dgPaths.Rows.Count > 0)
            {
                name = (string)dgPaths.Rows[0].Cells[0].Value;
            }
            commandFileMgr.SetParameter("OperationName", name);
            commandFileMgr.SetParameter("OperationType", "BEAM");
            commandFileMgr.SetParameter("SchemeID", SchemeID.LIC_SCHEME_DPM.GetHashCode().ToString());
            commandFileMgr.SetParameter("LogLevel", "DEBUG");
            commandFileMgr.SetParameter("CheckPairLimit", "NO");
            commandFileMgr.SetParameter("CheckSize", "NO");
            commandFileMgr.SetParameter("CheckSource", "NO");
            commandFileMgr.SetParameter("CopyACL", "YES");
            commandFileMgr.SetParameter("IncludeADS", "NO");
            commandFileMgr.SetParameter("LockSource", "NO");
            commandFileMgr.SetParameterNoDirty("ShowProgressBar", "NO");
            string rootpath="";
            // Sources are taken from the mount, so the mount's root path is needed; parameters set
            // above stay in the manager when this fails.
            ResultCode ret = CppWraper.DmpcGetRootPath(mp_handle, ref rootpath);
            if (ret != ResultCode.DPMC_RC_NO_ERR)
            {
                return false;
            }
            int pairIndex = 0;
            foreach (DataGridViewRow row in dgPaths.Rows)
            {
                // Pairs are numbered from 0 in grid order: source is the mount root plus the
                // server path kept in the row's Tag, target is the possibly edited second column.
                commandFileMgr.SetSourceTargetPair(rootpath+(string)row.Tag, (string)row.Cells[1].Value, pairIndex++);
            }
            return true;
        }

        private bool AddSourceTargetPair(System.Windows.Forms.ListBox.SelectedObjectCollection selectedItems)
        {
            DialogResult result = fbDailog.ShowDialog();
            if (DialogResult.OK == result)
            {
                string path = fbDailog.SelectedPath;
                // A trailing backslash is ensured so the item name can be appended: "E:\out"
                // becomes "E:\out\".
                if (path[path.Length - 1] != '\\')
                {
                    path = path + "\\";
                }
                // A share's leading "\\" stays.
                path = path.Substring(0, 1) + path.Substring(1).Replace("\\\\", "\\");
                // ".." rows are dropped; the result is true whenever a folder was chosen, even if
                // no row was added, and false when the dialog is cancelled.
                foreach (Object item in selectedItems)
                {
                    DpmcFileInfo fileInfo = (DpmcFileInfo)item;
                    if (fileInfo.name != "..")
                    {
                        string[] row = new string[] { fileInfo.name, path + fileInfo.name };
                        int newRowIndex = dgPaths.Rows.Add(row);
                        dgPaths.Rows[newRowIndex].Tag = fileInfo.path;
                    }
                }
                return true;
            }
            return false;
        }

        private bool FillParentPathListbox(DataSourceRefhandleName selectedDS, VersionRefhandleName selectedVersion)
        {
            // Releases the previous mount before mounting the new version, unless a recovery ran
            // against it. mp_handle is zero whenever nothing is held.
            // Tag holds the enumeration position of the previous root listing. It is closed with
            // the mount it belongs to, before that mount is released or replaced; a mount already
            // released took its position with it.
            if (null != lstParentFiles.Tag && IntPtr.Zero != mp_handle)
            {
                CppWraper.DmpcCloseFile(mp_handle, (IntPtr)lstParentFiles.Tag);
            }
            lstParentFiles.Tag = null;
            if (!hasBeam && IntPtr.Zero != mp_handle)
            {
                CppWraper.DmpcUnmountVersion(mp_handle);
                mp_handle = IntPtr.Zero;
            }
            // Cleared so the new mount is released by the next change of version or data source.
            hasBeam = false;
            ResultCode result = CppWraper.DmpcMountVersion(dpmc_handle, selectedDS.handle, selectedVersion.handle, ref mp_handle);

            if (ResultCode.DPMC_RC_NO_ERR == result)
            {
                List<DpmcFileInfo> fileInfoList = new List<DpmcFileInfo>();
                IntPtr pos = IntPtr.Zero;
                result = CppWraper.DmpcFileGetRootChildren(mp_handle, string.Empty, ref fileInfoList, ref pos, false, (DpmcDsType.DPMC_DS_TYPE_FS != dsType));
                if (ResultCode.DPMC_RC_NO_ERR == result)
                {
                    foreach (DpmcFileInfo fileInfo in fileInfoList)
                    {
                        lstParentFiles.Items.Add(fileInfo);
                    }
                    // Child listings of non file-system sources continue from this position.
                    lstParentFiles.Tag = pos;
                    grpObject.Text = selectedVersion.name;
                    // True only when both the mount and its root listing succeed.
                    return true;
                }
                else
                {
                    // The mount whose root could not be listed is released at once, so mp_handle
                    // is zero again.
                    CppWraper.dpmc_unmount_version(mp_handle);
                    mp_handle = IntPtr.Zero;
                }
            }
            else if (ResultCode.DPMC_RC_NOT_CONNECTED_TOSRVR == result)
            {
                btnConnection.Enabled = true;
            }
            return false;
        }

        public Icon getIcon(string ext)
        {
            // Starts from the embedded default icon and replaces it with the registered icon when
            // the map has an entry for the extension.
            System.Drawing.Icon extractedIcon= new System.Drawing.Icon(assmbly.GetManifestResourceStream("dpme.docl.ico"));
            object value = iconsInfo[ext];
            if (value != null)
            {
                extractedIcon.Dispose();
                extractedIcon = RegisteredFileType.ExtractIconFromFile(value.ToString(), false);
            }
            return extractedIcon;
        }

        public string getExtension(string fileName)
        {
            // Takes the text after the last dot: "a.tar.gz" gives ".gz" and "x." gives ".". A name
            // with no dot returns the fixed key ".1213", which goes through the same icon lookup.
            if(fileName.Contains('.')==true)
                return "."+fileName.Split('.').Last();
            else
                return ".1213";
        }

        private void ClearProtectedServers()
        {
            // Each Clear method empties its own level and then calls the one below it, so clearing
            // servers clears everything down to the navigation stack.
            cboProtectedServers.Items.Clear();
            ClearDataSources();
        }

        private void ClearDataSources()
        {
            lstBoxDataSource.Items.Clear();
            ClearVersions();
        }

        private void ClearVersions()
        {
            lstBoxVersions.Items.Clear();
            lblVersions.Text = "Version:   ";
            // Releases the mount unless a recovery ran against it, then clears the flag so the
            // next mount is released normally.
            if (!hasBeam && IntPtr.Zero != mp_handle)
            {
                CppWraper.DmpcUnmountVersion(mp_handle);
                mp_handle = IntPtr.Zero;
            }
            hasBeam = false;
            ClearParentFiles();
        }

        private void ClearParentFiles()
        {
            //clear dgPaths
            dgPaths.Rows.Clear();
            btnDelete.Enabled = false;
            btnBEMToServer.Enabled = false;
            lstParentFiles.Items.Clear();
            lstParentFiles.HorizontalExtent = 0;
            grpObject.Text = "";
            ClearChildFiles();
        }

        private void ClearChildFiles()
        {
            lstChildFiles.Items.Clear();
            lstChildFiles.HorizontalExtent = 0;
            // Empties the navigation stack; the next parent selection pushes a new base listing.
            listBackup.Clear();
        }
        #endregion
    }
}
