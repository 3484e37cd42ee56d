namespace DPME
{
    partial class FrmDPME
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDPME));
            this.lblProtectedServers = new System.Windows.Forms.Label();
            this.cboProtectedServers = new System.Windows.Forms.ComboBox();
            this.btnBEMToServer = new System.Windows.Forms.Button();
            this.fbDailog = new System.Windows.Forms.FolderBrowserDialog();
            this.panelMain = new System.Windows.Forms.Panel();
            this.ckShowRestoreConfirmDlg = new System.Windows.Forms.CheckBox();
            this.grpMain = new System.Windows.Forms.GroupBox();
            this.scMain = new System.Windows.Forms.SplitContainer();
            this.scDataSource = new System.Windows.Forms.SplitContainer();
            this.lblDataSources = new System.Windows.Forms.Label();
            this.lstBoxDataSource = new System.Windows.Forms.ListBox();
            this.lstBoxVersions = new System.Windows.Forms.ListBox();
            this.lblVersions = new System.Windows.Forms.Label();
            this.scDataObject_STPath = new System.Windows.Forms.SplitContainer();
            this.grpObject = new System.Windows.Forms.GroupBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.scObject = new System.Windows.Forms.SplitContainer();
            this.lstParentFiles = new System.Windows.Forms.ListBox();
            this.lstChildFiles = new System.Windows.Forms.ListBox();
            this.dgPaths = new System.Windows.Forms.DataGridView();
            this.colSourcePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTargetPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnDelete = new System.Windows.Forms.Button();
            this.lblDpmServer = new System.Windows.Forms.Label();
            this.btnConnection = new System.Windows.Forms.Button();
            this.txtDMPServer = new System.Windows.Forms.TextBox();
            this.panelMain.SuspendLayout();
            this.grpMain.SuspendLayout();
            this.scMain.Panel1.SuspendLayout();
            this.scMain.Panel2.SuspendLayout();
            this.scMain.SuspendLayout();
            this.scDataSource.Panel1.SuspendLayout();
            this.scDataSource.Panel2.SuspendLayout();
            this.scDataSource.SuspendLayout();
            this.scDataObject_STPath.Panel1.SuspendLayout();
            this.scDataObject_STPath.Panel2.SuspendLayout();
            this.scDataObject_STPath.SuspendLayout();
            this.grpObject.SuspendLayout();
            this.scObject.Panel1.SuspendLayout();
            this.scObject.Panel2.SuspendLayout();
            this.scObject.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgPaths)).BeginInit();
            this.SuspendLayout();
            // 
            // lblProtectedServers
            // 
            this.lblProtectedServers.AutoSize = true;
            this.lblProtectedServers.Location = new System.Drawing.Point(379, 17);
            this.lblProtectedServers.Name = "lblProtectedServers";
            this.lblProtectedServers.Size = new System.Drawing.Size(95, 13);
            this.lblProtectedServers.TabIndex = 4;
            this.lblProtectedServers.Text = "Protected Servers:";
            // 
            // cboProtectedServers
            // 
            this.cboProtectedServers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cboProtectedServers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboProtectedServers.FormattingEnabled = true;
            this.cboProtectedServers.Location = new System.Drawing.Point(471, 13);
            this.cboProtectedServers.Name = "cboProtectedServers";
            this.cboProtectedServers.Size = new System.Drawing.Size(80, 21);
            this.cboProtectedServers.TabIndex = 3;
            this.cboProtectedServers.SelectionChangeCommitted += new System.EventHandler(this.cboProtectedServers_SelectionChangeCommitted);
            // 
            // btnBEMToServer
            // 
            this.btnBEMToServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBEMToServer.Enabled = false;
            this.btnBEMToServer.Location = new System.Drawing.Point(445, 370);
            this.btnBEMToServer.Name = "btnBEMToServer";
            this.btnBEMToServer.Size = new System.Drawing.Size(107, 23);
            this.btnBEMToServer.TabIndex = 11;
            this.btnBEMToServer.Text = "BEAM To Recover";
            this.btnBEMToServer.UseVisualStyleBackColor = true;
            this.btnBEMToServer.Click += new System.EventHandler(this.btnBEMToServer_Click);
            // 
            // fbDailog
            // 
            this.fbDailog.Description = "Choose a directory:";
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.ckShowRestoreConfirmDlg);
            this.panelMain.Controls.Add(this.grpMain);
            this.panelMain.Controls.Add(this.btnDelete);
            this.panelMain.Controls.Add(this.lblDpmServer);
            this.panelMain.Controls.Add(this.cboProtectedServers);
            this.panelMain.Controls.Add(this.btnConnection);
            this.panelMain.Controls.Add(this.lblProtectedServers);
            this.panelMain.Controls.Add(this.txtDMPServer);
            this.panelMain.Controls.Add(this.btnBEMToServer);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(571, 402);
            this.panelMain.TabIndex = 21;
            // 
            // ckShowRestoreConfirmDlg
            // 
            this.ckShowRestoreConfirmDlg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ckShowRestoreConfirmDlg.AutoSize = true;
            this.ckShowRestoreConfirmDlg.Checked = true;
            this.ckShowRestoreConfirmDlg.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckShowRestoreConfirmDlg.Location = new System.Drawing.Point(249, 373);
            this.ckShowRestoreConfirmDlg.Name = "ckShowRestoreConfirmDlg";
            this.ckShowRestoreConfirmDlg.Size = new System.Drawing.Size(185, 17);
            this.ckShowRestoreConfirmDlg.TabIndex = 32;
            this.ckShowRestoreConfirmDlg.Text = "Show confirm recovery dialog box";
            this.ckShowRestoreConfirmDlg.UseVisualStyleBackColor = true;
            // 
            // grpMain
            // 
            this.grpMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpMain.Controls.Add(this.scMain);
            this.grpMain.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.grpMain.Location = new System.Drawing.Point(14, 40);
            this.grpMain.Name = "grpMain";
            this.grpMain.Padding = new System.Windows.Forms.Padding(10, 3, 10, 10);
            this.grpMain.Size = new System.Drawing.Size(540, 318);
            this.grpMain.TabIndex = 23;
            this.grpMain.TabStop = false;
            // 
            // scMain
            // 
            this.scMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scMain.Location = new System.Drawing.Point(10, 16);
            this.scMain.Name = "scMain";
            this.scMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scMain.Panel1
            // 
            this.scMain.Panel1.Controls.Add(this.scDataSource);
            this.scMain.Panel1MinSize = 0;
            // 
            // scMain.Panel2
            // 
            this.scMain.Panel2.Controls.Add(this.scDataObject_STPath);
            this.scMain.Panel2MinSize = 0;
            this.scMain.Size = new System.Drawing.Size(520, 292);
            this.scMain.SplitterDistance = 105;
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
            this.scDataSource.Panel1.Controls.Add(this.lblDataSources);
            this.scDataSource.Panel1.Controls.Add(this.lstBoxDataSource);
            this.scDataSource.Panel1MinSize = 0;
            // 
            // scDataSource.Panel2
            // 
            this.scDataSource.Panel2.Controls.Add(this.lstBoxVersions);
            this.scDataSource.Panel2.Controls.Add(this.lblVersions);
            this.scDataSource.Panel2MinSize = 0;
            this.scDataSource.Size = new System.Drawing.Size(520, 105);
            this.scDataSource.SplitterDistance = 205;
            this.scDataSource.TabIndex = 0;
            this.scDataSource.TabStop = false;
            this.scDataSource.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.scDataSource_SplitterMoved);
            // 
            // lblDataSources
            // 
            this.lblDataSources.AutoSize = true;
            this.lblDataSources.Location = new System.Drawing.Point(6, 3);
            this.lblDataSources.Name = "lblDataSources";
            this.lblDataSources.Size = new System.Drawing.Size(72, 13);
            this.lblDataSources.TabIndex = 22;
            this.lblDataSources.Text = "Data Sources";
            // 
            // lstBoxDataSource
            // 
            this.lstBoxDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstBoxDataSource.FormattingEnabled = true;
            this.lstBoxDataSource.HorizontalScrollbar = true;
            this.lstBoxDataSource.Location = new System.Drawing.Point(8, 20);
            this.lstBoxDataSource.Name = "lstBoxDataSource";
            this.lstBoxDataSource.Size = new System.Drawing.Size(196, 69);
            this.lstBoxDataSource.TabIndex = 4;
            this.lstBoxDataSource.SelectedValueChanged += new System.EventHandler(this.lstBoxDataSource_SelectedValueChanged);
            // 
            // lstBoxVersions
            // 
            this.lstBoxVersions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstBoxVersions.FormattingEnabled = true;
            this.lstBoxVersions.HorizontalScrollbar = true;
            this.lstBoxVersions.Location = new System.Drawing.Point(0, 20);
            this.lstBoxVersions.Name = "lstBoxVersions";
            this.lstBoxVersions.Size = new System.Drawing.Size(304, 69);
            this.lstBoxVersions.TabIndex = 5;
            this.lstBoxVersions.SelectedValueChanged += new System.EventHandler(this.lstBoxVersions_SelectedValueChanged);
            // 
            // lblVersions
            // 
            this.lblVersions.AutoSize = true;
            this.lblVersions.Location = new System.Drawing.Point(3, 3);
            this.lblVersions.Name = "lblVersions";
            this.lblVersions.Size = new System.Drawing.Size(50, 13);
            this.lblVersions.TabIndex = 12;
            this.lblVersions.Text = "Versions:";
            // 
            // scDataObject_STPath
            // 
            this.scDataObject_STPath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scDataObject_STPath.Location = new System.Drawing.Point(0, 0);
            this.scDataObject_STPath.Name = "scDataObject_STPath";
            this.scDataObject_STPath.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // scDataObject_STPath.Panel1
            // 
            this.scDataObject_STPath.Panel1.Controls.Add(this.grpObject);
            this.scDataObject_STPath.Panel1MinSize = 0;
            // 
            // scDataObject_STPath.Panel2
            // 
            this.scDataObject_STPath.Panel2.Controls.Add(this.dgPaths);
            this.scDataObject_STPath.Panel2.SizeChanged += new System.EventHandler(this.scDataObject_STPath_Panel2_SizeChanged);
            this.scDataObject_STPath.Panel2MinSize = 0;
            this.scDataObject_STPath.Size = new System.Drawing.Size(520, 183);
            this.scDataObject_STPath.SplitterDistance = 120;
            this.scDataObject_STPath.TabIndex = 0;
            this.scDataObject_STPath.TabStop = false;
            // 
            // grpObject
            // 
            this.grpObject.Controls.Add(this.btnAdd);
            this.grpObject.Controls.Add(this.scObject);
            this.grpObject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpObject.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.grpObject.Location = new System.Drawing.Point(0, 0);
            this.grpObject.Name = "grpObject";
            this.grpObject.Padding = new System.Windows.Forms.Padding(10, 5, 5, 10);
            this.grpObject.Size = new System.Drawing.Size(520, 120);
            this.grpObject.TabIndex = 24;
            this.grpObject.TabStop = false;
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAdd.Location = new System.Drawing.Point(14, 83);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 8;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // scObject
            // 
            this.scObject.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scObject.Location = new System.Drawing.Point(7, 21);
            this.scObject.Name = "scObject";
            // 
            // scObject.Panel1
            // 
            this.scObject.Panel1.Controls.Add(this.lstParentFiles);
            this.scObject.Panel1MinSize = 0;
            // 
            // scObject.Panel2
            // 
            this.scObject.Panel2.Controls.Add(this.lstChildFiles);
            this.scObject.Panel2MinSize = 0;
            this.scObject.Size = new System.Drawing.Size(505, 51);
            this.scObject.SplitterDistance = 195;
            this.scObject.TabIndex = 0;
            this.scObject.TabStop = false;
            this.scObject.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.scObject_SplitterMoved);
            // 
            // lstParentFiles
            // 
            this.lstParentFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstParentFiles.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lstParentFiles.FormattingEnabled = true;
            this.lstParentFiles.HorizontalScrollbar = true;
            this.lstParentFiles.Location = new System.Drawing.Point(0, 0);
            this.lstParentFiles.Name = "lstParentFiles";
            this.lstParentFiles.Size = new System.Drawing.Size(195, 51);
            this.lstParentFiles.TabIndex = 6;
            this.lstParentFiles.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstParentFiles_DrawItem);
            this.lstParentFiles.SelectedValueChanged += new System.EventHandler(this.lstParentFiles_SelectedValueChanged);
            // 
            // lstChildFiles
            // 
            this.lstChildFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstChildFiles.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lstChildFiles.FormattingEnabled = true;
            this.lstChildFiles.HorizontalScrollbar = true;
            this.lstChildFiles.Location = new System.Drawing.Point(0, 0);
            this.lstChildFiles.Name = "lstChildFiles";
            this.lstChildFiles.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.lstChildFiles.Size = new System.Drawing.Size(306, 51);
            this.lstChildFiles.TabIndex = 7;
            this.lstChildFiles.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstChildFiles_DrawItem);
            this.lstChildFiles.DoubleClick += new System.EventHandler(this.lstChildFiles_DoubleClick);
            this.lstChildFiles.SelectedValueChanged += new System.EventHandler(this.lstChildFiles_SelectedValueChanged);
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
            this.dgPaths.Location = new System.Drawing.Point(7, 3);
            this.dgPaths.Name = "dgPaths";
            this.dgPaths.RowHeadersVisible = false;
            this.dgPaths.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgPaths.Size = new System.Drawing.Size(510, 58);
            this.dgPaths.TabIndex = 9;
            this.dgPaths.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgPaths_CellDoubleClick);
            this.dgPaths.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dgPaths_ColumnWidthChanged);
            // 
            // colSourcePath
            // 
            this.colSourcePath.HeaderText = "SourcePath";
            this.colSourcePath.Name = "colSourcePath";
            // 
            // colTargetPath
            // 
            this.colTargetPath.HeaderText = "TargetPath";
            this.colTargetPath.Name = "colTargetPath";
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDelete.Location = new System.Drawing.Point(21, 370);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 10;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lblDpmServer
            // 
            this.lblDpmServer.AutoSize = true;
            this.lblDpmServer.Location = new System.Drawing.Point(20, 12);
            this.lblDpmServer.Name = "lblDpmServer";
            this.lblDpmServer.Size = new System.Drawing.Size(68, 13);
            this.lblDpmServer.TabIndex = 10;
            this.lblDpmServer.Text = "DPM Server:";
            // 
            // btnConnection
            // 
            this.btnConnection.Location = new System.Drawing.Point(303, 10);
            this.btnConnection.Name = "btnConnection";
            this.btnConnection.Size = new System.Drawing.Size(67, 23);
            this.btnConnection.TabIndex = 2;
            this.btnConnection.Text = "Connect";
            this.btnConnection.UseVisualStyleBackColor = true;
            this.btnConnection.Click += new System.EventHandler(this.btnConnection_Click);
            // 
            // txtDMPServer
            // 
            this.txtDMPServer.Location = new System.Drawing.Point(98, 12);
            this.txtDMPServer.Name = "txtDMPServer";
            this.txtDMPServer.Size = new System.Drawing.Size(198, 20);
            this.txtDMPServer.TabIndex = 1;
            this.txtDMPServer.TextChanged += new System.EventHandler(this.txtDMPServer_TextChanged);
            // 
            // FrmDPME
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(571, 402);
            this.Controls.Add(this.panelMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(580, 440);
            this.Name = "FrmDPME";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Product Explorer";
            this.Load += new System.EventHandler(this.FrmDPME_Load);
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.grpMain.ResumeLayout(false);
            this.scMain.Panel1.ResumeLayout(false);
            this.scMain.Panel2.ResumeLayout(false);
            this.scMain.ResumeLayout(false);
            this.scDataSource.Panel1.ResumeLayout(false);
            this.scDataSource.Panel1.PerformLayout();
            this.scDataSource.Panel2.ResumeLayout(false);
            this.scDataSource.Panel2.PerformLayout();
            this.scDataSource.ResumeLayout(false);
            this.scDataObject_STPath.Panel1.ResumeLayout(false);
            this.scDataObject_STPath.Panel2.ResumeLayout(false);
            this.scDataObject_STPath.ResumeLayout(false);
            this.grpObject.ResumeLayout(false);
            this.scObject.Panel1.ResumeLayout(false);
            this.scObject.Panel2.ResumeLayout(false);
            this.scObject.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgPaths)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblProtectedServers;
        private System.Windows.Forms.ComboBox cboProtectedServers;
        private System.Windows.Forms.Button btnBEMToServer;
        private System.Windows.Forms.FolderBrowserDialog fbDailog;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.SplitContainer scMain;
        private System.Windows.Forms.Label lblDpmServer;
        private System.Windows.Forms.Button btnConnection;
        private System.Windows.Forms.TextBox txtDMPServer;
        private System.Windows.Forms.SplitContainer scDataSource;
        private System.Windows.Forms.SplitContainer scDataObject_STPath;
        private System.Windows.Forms.Label lblDataSources;
        private System.Windows.Forms.ListBox lstBoxDataSource;
        private System.Windows.Forms.ListBox lstBoxVersions;
        private System.Windows.Forms.Label lblVersions;
        private System.Windows.Forms.DataGridView dgPaths;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.SplitContainer scObject;
        private System.Windows.Forms.ListBox lstParentFiles;
        private System.Windows.Forms.ListBox lstChildFiles;
        private System.Windows.Forms.GroupBox grpObject;
        private System.Windows.Forms.GroupBox grpMain;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSourcePath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTargetPath;
        private System.Windows.Forms.CheckBox ckShowRestoreConfirmDlg;
    }
}
