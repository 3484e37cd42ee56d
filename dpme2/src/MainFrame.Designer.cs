namespace DPME
{
    partial class MainFrame
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("DPM Repository");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrame));
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("08/31/2020 9:00 PM");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("08/31/2010 9:00 PM", new System.Windows.Forms.TreeNode[] {
            treeNode2});
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("9/1/2010 8:30 PM");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("9/1/2010 9:00 PM", new System.Windows.Forms.TreeNode[] {
            treeNode4});
            this.panelMain = new System.Windows.Forms.Panel();
            this.cmsMain = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiShowRestoreConfirmDlg = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.btnEatimate = new System.Windows.Forms.Button();
            this.btnDeleteAll = new System.Windows.Forms.Button();
            this.scMain = new System.Windows.Forms.SplitContainer();
            this.scDataSource = new System.Windows.Forms.SplitContainer();
            this.tvDataSource = new System.Windows.Forms.TreeView();
            this.imageListNodes = new System.Windows.Forms.ImageList(this.components);
            this.tvItems = new System.Windows.Forms.TreeView();
            this.tvVersions = new System.Windows.Forms.TreeView();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lblRecoveryList = new System.Windows.Forms.Label();
            this.dgPaths = new System.Windows.Forms.DataGridView();
            this.colSourcePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTargetPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblItems = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblSourceServer = new System.Windows.Forms.Label();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.lblLatestTime = new System.Windows.Forms.Label();
            this.lblRecoverToServer = new System.Windows.Forms.Label();
            this.txtReciverServer = new System.Windows.Forms.TextBox();
            this.btnDelete = new System.Windows.Forms.Button();
            this.lblDpmServer = new System.Windows.Forms.Label();
            this.txtDMPServer = new System.Windows.Forms.TextBox();
            this.btnBEMToServer = new System.Windows.Forms.Button();
            this.fbDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.panelMain.SuspendLayout();
            this.cmsMain.SuspendLayout();
            this.scMain.Panel1.SuspendLayout();
            this.scMain.Panel2.SuspendLayout();
            this.scMain.SuspendLayout();
            this.scDataSource.Panel1.SuspendLayout();
            this.scDataSource.Panel2.SuspendLayout();
            this.scDataSource.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgPaths)).BeginInit();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.ContextMenuStrip = this.cmsMain;
            this.panelMain.Controls.Add(this.btnEatimate);
            this.panelMain.Controls.Add(this.btnDeleteAll);
            this.panelMain.Controls.Add(this.scMain);
            this.panelMain.Controls.Add(this.lblItems);
            this.panelMain.Controls.Add(this.lblVersion);
            this.panelMain.Controls.Add(this.lblSourceServer);
            this.panelMain.Controls.Add(this.btnRefresh);
            this.panelMain.Controls.Add(this.lblLatestTime);
            this.panelMain.Controls.Add(this.lblRecoverToServer);
            this.panelMain.Controls.Add(this.txtReciverServer);
            this.panelMain.Controls.Add(this.btnDelete);
            this.panelMain.Controls.Add(this.lblDpmServer);
            this.panelMain.Controls.Add(this.txtDMPServer);
            this.panelMain.Controls.Add(this.btnBEMToServer);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(686, 462);
            this.panelMain.TabIndex = 22;
            // 
            // cmsMain
            // 
            this.cmsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiConnect,
            this.tsmiShowRestoreConfirmDlg,
            this.toolStripSeparator1,
            this.tsmiHelp,
            this.tsmiAbout,
            this.toolStripSeparator2,
            this.tsmiExit});
            this.cmsMain.Name = "cmsMain";
            this.cmsMain.Size = new System.Drawing.Size(258, 126);
            // 
            // tsmiConnect
            // 
            this.tsmiConnect.Name = "tsmiConnect";
            this.tsmiConnect.Size = new System.Drawing.Size(257, 22);
            this.tsmiConnect.Text = "Connect";
            this.tsmiConnect.Click += new System.EventHandler(this.tsmiConnect_Click);
            // 
            // tsmiShowRestoreConfirmDlg
            // 
            this.tsmiShowRestoreConfirmDlg.Checked = true;
            this.tsmiShowRestoreConfirmDlg.CheckOnClick = true;
            this.tsmiShowRestoreConfirmDlg.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsmiShowRestoreConfirmDlg.Name = "tsmiShowRestoreConfirmDlg";
            this.tsmiShowRestoreConfirmDlg.Size = new System.Drawing.Size(257, 22);
            this.tsmiShowRestoreConfirmDlg.Text = "Show Confirm Recovery DialogBox";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(254, 6);
            // 
            // tsmiHelp
            // 
            this.tsmiHelp.Name = "tsmiHelp";
            this.tsmiHelp.Size = new System.Drawing.Size(257, 22);
            this.tsmiHelp.Text = "View Help";
            this.tsmiHelp.Click += new System.EventHandler(this.tsmiHelp_Click);
            // 
            // tsmiAbout
            // 
            this.tsmiAbout.Name = "tsmiAbout";
            this.tsmiAbout.Size = new System.Drawing.Size(257, 22);
            this.tsmiAbout.Text = "About dBeamerDPM";
            this.tsmiAbout.Click += new System.EventHandler(this.tsmiAbout_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(254, 6);
            // 
            // tsmiExit
            // 
            this.tsmiExit.Name = "tsmiExit";
            this.tsmiExit.Size = new System.Drawing.Size(257, 22);
            this.tsmiExit.Text = "Exit";
            this.tsmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
            // 
            // btnEatimate
            // 
            this.btnEatimate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEatimate.Enabled = false;
            this.btnEatimate.Location = new System.Drawing.Point(184, 430);
            this.btnEatimate.Name = "btnEatimate";
            this.btnEatimate.Size = new System.Drawing.Size(144, 23);
            this.btnEatimate.TabIndex = 41;
            this.btnEatimate.Text = "&Estimate RAM requirement";
            this.btnEatimate.UseVisualStyleBackColor = true;
            this.btnEatimate.Click += new System.EventHandler(this.btnEatimate_Click);
            // 
            // btnDeleteAll
            // 
            this.btnDeleteAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDeleteAll.Enabled = false;
            this.btnDeleteAll.Location = new System.Drawing.Point(103, 430);
            this.btnDeleteAll.Name = "btnDeleteAll";
            this.btnDeleteAll.Size = new System.Drawing.Size(75, 23);
            this.btnDeleteAll.TabIndex = 40;
            this.btnDeleteAll.Text = "De&lete All";
            this.btnDeleteAll.UseVisualStyleBackColor = true;
            this.btnDeleteAll.Click += new System.EventHandler(this.btnDeleteAll_Click);
            // 
            // scMain
            // 
            this.scMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scMain.Location = new System.Drawing.Point(15, 77);
            this.scMain.Name = "scMain";
            this.scMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scMain.Panel1
            // 
            this.scMain.Panel1.Controls.Add(this.scDataSource);
            this.scMain.Panel1MinSize = 100;
            // 
            // scMain.Panel2
            // 
            this.scMain.Panel2.Controls.Add(this.btnAdd);
            this.scMain.Panel2.Controls.Add(this.lblRecoveryList);
            this.scMain.Panel2.Controls.Add(this.dgPaths);
            this.scMain.Panel2MinSize = 100;
            this.scMain.Size = new System.Drawing.Size(659, 347);
            this.scMain.SplitterDistance = 239;
            this.scMain.TabIndex = 12;
            this.scMain.TabStop = false;
            // 
            // scDataSource
            // 
            this.scDataSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scDataSource.Location = new System.Drawing.Point(0, 0);
            this.scDataSource.Name = "scDataSource";
            // 
            // scDataSource.Panel1
            // 
            this.scDataSource.Panel1.Controls.Add(this.tvDataSource);
            this.scDataSource.Panel1MinSize = 0;
            // 
            // scDataSource.Panel2
            // 
            this.scDataSource.Panel2.Controls.Add(this.tvItems);
            this.scDataSource.Panel2.Controls.Add(this.tvVersions);
            this.scDataSource.Size = new System.Drawing.Size(659, 239);
            this.scDataSource.SplitterDistance = 259;
            this.scDataSource.TabIndex = 0;
            this.scDataSource.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.scDataSource_SplitterMoved);
            // 
            // tvDataSource
            // 
            this.tvDataSource.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvDataSource.HideSelection = false;
            this.tvDataSource.HotTracking = true;
            this.tvDataSource.ImageIndex = 0;
            this.tvDataSource.ImageList = this.imageListNodes;
            this.tvDataSource.Location = new System.Drawing.Point(0, 0);
            this.tvDataSource.Name = "tvDataSource";
            treeNode1.Name = "Node0";
            treeNode1.Text = "DPM Repository";
            this.tvDataSource.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.tvDataSource.SelectedImageIndex = 0;
            this.tvDataSource.ShowRootLines = false;
            this.tvDataSource.Size = new System.Drawing.Size(259, 239);
            this.tvDataSource.TabIndex = 0;
            this.tvDataSource.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
            this.tvDataSource.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeCollapse);
            this.tvDataSource.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            // 
            // imageListNodes
            // 
            for (int i = 0; i < 15; i++) this.imageListNodes.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.imageListNodes.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListNodes.Images.SetKeyName(0, "icon-repository.gif");
            this.imageListNodes.Images.SetKeyName(1, "icon-server.gif");
            this.imageListNodes.Images.SetKeyName(2, "icon-datatype-fs.gif");
            this.imageListNodes.Images.SetKeyName(3, "icon-datatype-exch.gif");
            this.imageListNodes.Images.SetKeyName(4, "icon-datatype-sql.gif");
            this.imageListNodes.Images.SetKeyName(5, "icon-datagroup-fs.gif");
            this.imageListNodes.Images.SetKeyName(6, "icon-datagroup-exch.gif");
            this.imageListNodes.Images.SetKeyName(7, "icon-datagroup-sql.gif");
            this.imageListNodes.Images.SetKeyName(8, "icon-volume.gif");
            this.imageListNodes.Images.SetKeyName(9, "icon-datasource-exch.gif");
            this.imageListNodes.Images.SetKeyName(10, "icon-database.gif");
            this.imageListNodes.Images.SetKeyName(11, "icon-folder.gif");
            this.imageListNodes.Images.SetKeyName(12, "icon-file.gif");
            this.imageListNodes.Images.SetKeyName(13, "icon-trashcan.gif");
            this.imageListNodes.Images.SetKeyName(14, "1.ico");
            // 
            // tvItems
            // 
            this.tvItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvItems.FullRowSelect = true;
            this.tvItems.HideSelection = false;
            this.tvItems.HotTracking = true;
            this.tvItems.ImageIndex = 0;
            this.tvItems.ImageList = this.imageListNodes;
            this.tvItems.Location = new System.Drawing.Point(174, 0);
            this.tvItems.Name = "tvItems";
            this.tvItems.SelectedImageIndex = 0;
            this.tvItems.Size = new System.Drawing.Size(220, 239);
            this.tvItems.TabIndex = 0;
            this.tvItems.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
            this.tvItems.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            // 
            // tvVersions
            // 
            this.tvVersions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tvVersions.HideSelection = false;
            this.tvVersions.HotTracking = true;
            this.tvVersions.Location = new System.Drawing.Point(0, 0);
            this.tvVersions.Name = "tvVersions";
            treeNode2.Name = "Node2";
            treeNode2.Text = "08/31/2020 9:00 PM";
            treeNode3.Name = "Node0";
            treeNode3.Text = "08/31/2010 9:00 PM";
            treeNode4.Name = "Node3";
            treeNode4.Text = "9/1/2010 8:30 PM";
            treeNode5.Name = "Node1";
            treeNode5.Text = "9/1/2010 9:00 PM";
            this.tvVersions.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode3,
            treeNode5});
            this.tvVersions.ShowNodeToolTips = true;
            this.tvVersions.Size = new System.Drawing.Size(170, 239);
            this.tvVersions.TabIndex = 0;
            this.tvVersions.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
            this.tvVersions.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseClick);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.Enabled = false;
            this.btnAdd.Location = new System.Drawing.Point(540, 5);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(119, 23);
            this.btnAdd.TabIndex = 11;
            this.btnAdd.Text = "&Add To Recovery List";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lblRecoveryList
            // 
            this.lblRecoveryList.AutoSize = true;
            this.lblRecoveryList.Location = new System.Drawing.Point(2, 28);
            this.lblRecoveryList.Name = "lblRecoveryList";
            this.lblRecoveryList.Size = new System.Drawing.Size(228, 13);
            this.lblRecoveryList.TabIndex = 10;
            this.lblRecoveryList.Text = "Recovery List: for Destination Server localhost:";
            // 
            // dgPaths
            // 
            this.dgPaths.AllowUserToAddRows = false;
            this.dgPaths.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgPaths.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgPaths.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colSourcePath,
            this.colTargetPath});
            this.dgPaths.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dgPaths.GridColor = System.Drawing.SystemColors.ActiveBorder;
            this.dgPaths.Location = new System.Drawing.Point(0, 44);
            this.dgPaths.Name = "dgPaths";
            this.dgPaths.RowHeadersVisible = false;
            this.dgPaths.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgPaths.Size = new System.Drawing.Size(661, 58);
            this.dgPaths.TabIndex = 9;
            this.dgPaths.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgPaths_CellDoubleClick);
            this.dgPaths.SizeChanged += new System.EventHandler(this.dgPaths_SizeChanged);
            this.dgPaths.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dgPaths_ColumnWidthChanged);
            this.dgPaths.SelectionChanged += new System.EventHandler(this.dgPaths_SelectionChanged);
            // 
            // colSourcePath
            // 
            this.colSourcePath.HeaderText = "Source Path";
            this.colSourcePath.Name = "colSourcePath";
            // 
            // colTargetPath
            // 
            this.colTargetPath.HeaderText = "Target Path";
            this.colTargetPath.Name = "colTargetPath";
            // 
            // lblItems
            // 
            this.lblItems.AutoSize = true;
            this.lblItems.Location = new System.Drawing.Point(442, 61);
            this.lblItems.Name = "lblItems";
            this.lblItems.Size = new System.Drawing.Size(99, 13);
            this.lblItems.TabIndex = 39;
            this.lblItems.Text = "Recoverable Items:";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(267, 61);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(114, 13);
            this.lblVersion.TabIndex = 38;
            this.lblVersion.Text = "Recoverable Versions:";
            // 
            // lblSourceServer
            // 
            this.lblSourceServer.AutoSize = true;
            this.lblSourceServer.Location = new System.Drawing.Point(17, 61);
            this.lblSourceServer.Name = "lblSourceServer";
            this.lblSourceServer.Size = new System.Drawing.Size(135, 13);
            this.lblSourceServer.TabIndex = 37;
            this.lblSourceServer.Text = "Contents of Source Server:";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefresh.Location = new System.Drawing.Point(596, 25);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 36;
            this.btnRefresh.Text = "&Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // lblLatestTime
            // 
            this.lblLatestTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLatestTime.AutoSize = true;
            this.lblLatestTime.Location = new System.Drawing.Point(395, 30);
            this.lblLatestTime.Name = "lblLatestTime";
            this.lblLatestTime.Size = new System.Drawing.Size(166, 13);
            this.lblLatestTime.TabIndex = 35;
            this.lblLatestTime.Text = "Last refreshed 4:50 PM 10/01/10";
            // 
            // lblRecoverToServer
            // 
            this.lblRecoverToServer.AutoSize = true;
            this.lblRecoverToServer.Location = new System.Drawing.Point(198, 12);
            this.lblRecoverToServer.Name = "lblRecoverToServer";
            this.lblRecoverToServer.Size = new System.Drawing.Size(104, 13);
            this.lblRecoverToServer.TabIndex = 34;
            this.lblRecoverToServer.Text = "Server to recover to:";
            // 
            // txtReciverServer
            // 
            this.txtReciverServer.AcceptsReturn = true;
            this.txtReciverServer.Location = new System.Drawing.Point(199, 28);
            this.txtReciverServer.Name = "txtReciverServer";
            this.txtReciverServer.ReadOnly = true;
            this.txtReciverServer.Size = new System.Drawing.Size(163, 20);
            this.txtReciverServer.TabIndex = 33;
            this.txtReciverServer.Text = "localhost";
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDelete.Enabled = false;
            this.btnDelete.Location = new System.Drawing.Point(21, 430);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 10;
            this.btnDelete.Text = "&Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lblDpmServer
            // 
            this.lblDpmServer.AutoSize = true;
            this.lblDpmServer.Location = new System.Drawing.Point(14, 12);
            this.lblDpmServer.Name = "lblDpmServer";
            this.lblDpmServer.Size = new System.Drawing.Size(142, 13);
            this.lblDpmServer.TabIndex = 10;
            this.lblDpmServer.Text = "DPM Server to recover from:";
            // 
            // txtDMPServer
            // 
            this.txtDMPServer.Location = new System.Drawing.Point(15, 28);
            this.txtDMPServer.Name = "txtDMPServer";
            this.txtDMPServer.Size = new System.Drawing.Size(163, 20);
            this.txtDMPServer.TabIndex = 1;
            this.txtDMPServer.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtDMPServer_KeyUp);
            // 
            // btnBEMToServer
            // 
            this.btnBEMToServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBEMToServer.Enabled = false;
            this.btnBEMToServer.Location = new System.Drawing.Point(566, 430);
            this.btnBEMToServer.Name = "btnBEMToServer";
            this.btnBEMToServer.Size = new System.Drawing.Size(107, 23);
            this.btnBEMToServer.TabIndex = 11;
            this.btnBEMToServer.Text = "&BEAM To Recover";
            this.btnBEMToServer.UseVisualStyleBackColor = true;
            this.btnBEMToServer.Click += new System.EventHandler(this.btnBEMToServer_Click);
            // 
            // fbDialog
            // 
            this.fbDialog.Description = "Choose a directory:";
            // 
            // MainFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(686, 462);
            this.ContextMenuStrip = this.cmsMain;
            this.Controls.Add(this.panelMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(700, 500);
            this.Name = "MainFrame";
            this.Text = "Product Explorer";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MainFrame_Load);
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.cmsMain.ResumeLayout(false);
            this.scMain.Panel1.ResumeLayout(false);
            this.scMain.Panel2.ResumeLayout(false);
            this.scMain.Panel2.PerformLayout();
            this.scMain.ResumeLayout(false);
            this.scDataSource.Panel1.ResumeLayout(false);
            this.scDataSource.Panel2.ResumeLayout(false);
            this.scDataSource.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgPaths)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.SplitContainer scMain;
        private System.Windows.Forms.SplitContainer scDataSource;
        private System.Windows.Forms.DataGridView dgPaths;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Label lblDpmServer;
        private System.Windows.Forms.TextBox txtDMPServer;
        private System.Windows.Forms.Button btnBEMToServer;
        private System.Windows.Forms.Label lblRecoverToServer;
        private System.Windows.Forms.TextBox txtReciverServer;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Label lblLatestTime;
        private System.Windows.Forms.Label lblSourceServer;
        private System.Windows.Forms.Label lblItems;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Button btnDeleteAll;
        private System.Windows.Forms.Label lblRecoveryList;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.TreeView tvDataSource;
        private System.Windows.Forms.TreeView tvVersions;
        private System.Windows.Forms.TreeView tvItems;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSourcePath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTargetPath;
        private System.Windows.Forms.ImageList imageListNodes;
        private System.Windows.Forms.FolderBrowserDialog fbDialog;
        private System.Windows.Forms.ContextMenuStrip cmsMain;
        private System.Windows.Forms.ToolStripMenuItem tsmiShowRestoreConfirmDlg;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsmiExit;
        private System.Windows.Forms.ToolStripMenuItem tsmiConnect;
        private System.Windows.Forms.ToolStripMenuItem tsmiHelp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem tsmiAbout;
        private System.Windows.Forms.Button btnEatimate;
    }
}
