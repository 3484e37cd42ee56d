/*
 * Shows one row per task (name label, progress bar, Cancel and Resume buttons, and a status label)
 * built from OperationData records fetched through CppWraper with an XML filter. On load, a
 * thread-pool worker pulls records in blocks, AddItem builds row panels into list and panelList,
 * and RefreshOperationData, run on the UI thread through Invoke, puts those panels into
 * panelTasks. The refresh timer, F5 and the Refresh button queue an update worker that adds rows
 * for new tasks or passes each known task to UpdateOperationData through the shared updatedItem
 * field. The lvOperationInProcess flag keeps a load and an update from running at once. Cancel and
 * Resume clicks call the native task functions and send window messages that WndProc turns back
 * into disabled buttons.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using GALVEVO;
using DTOEM;

namespace DTPROG
{
    public class MainFrame : Form
    {
        /// <summary>
        /// Pixel spacing and control sizes used only by AddItem to lay out each 45-pixel row.
        /// </summary>
        const int delta_x = 5;
        const int delta_y1 = 2;
        const int start_x = 10;
        const int start_y = 10;

        const int labelHeight = 15;
        const int progressHeight = 18;
        const int buttonHeight = 20;
        const int buttonWidth = 55;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timerRefresh;
        private System.Windows.Forms.Panel panelTasks;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnSOLTERO;
        private System.Windows.Forms.Label labelDemo;
        private System.Windows.Forms.ProgressBar progressBarDemo;
        private System.Windows.Forms.Button buttonDemo;
        private CheckBox ckAutoPopup;
        private Button btnRefresh;
        private CheckBox ckShowCancelConfirmDlg;
        private ToolTip tipPause;
        public ConfigFileMgr configFileMgr;

        /// <summary>
        /// Set while a load or update worker runs; the timer tick and the update worker check it
        /// and skip their work while it is true.
        /// </summary>
        private bool lvOperationInProcess = false;
        /// <summary>
        /// Row that the update worker hands to UpdateOperationData; it is written just before each
        /// synchronous Invoke, so the UI thread reads the value meant for it.
        /// </summary>
        private ProgressGrup updatedItem;
        /// <summary>
        /// XML string built in the constructor and passed unchanged to every GetOperationDatas
        /// call.
        /// </summary>
        private string filter = "";
        /// <summary>
        /// One ProgressGrup per row in creation order; it is also the lock object shared by
        /// FindItem, AddItem and the update worker.
        /// </summary>
        private List<ProgressGrup> list = new List<ProgressGrup>();
        /// <summary>
        /// Row panels in the same order as list; RefreshOperationData copies them into panelTasks.
        /// </summary>
        private List<System.Windows.Forms.Panel> panelList = new List<System.Windows.Forms.Panel>();
        /// <summary>
        /// Task ids that FindItem reports as found with an empty ProgressGrup, so no row is built
        /// for them.
        /// </summary>
        private List<UInt32> cancellList = new List<UInt32>();
        /// <summary>
        /// Records requested per call during the first load; a full block means another call
        /// follows.
        /// </summary>
        private int operationBlockSize = 100;
        private WindowStateSaver m_windowState;
        /// <summary>
        /// Auto Pop-up state as read at start, compared in CloseMainFrame so the config file is
        /// written only when the user changed it.
        /// </summary>
        private bool bAutoPopup;
        /// <summary>
        /// Text loaded in MainFrame_Load and used as a format string whose argument is a task name
        /// or a list of names.
        /// </summary>
        private string pauseTip = "";
        /// <summary>
        /// Single pause dialog reused for every notice; ShowPauseMessageBox replaces it once it has
        /// been disposed.
        /// </summary>
        private PauseMessageBox pauseMsgDlg = new PauseMessageBox();
        /// <summary>
        /// Newline-separated names of paused tasks gathered by a worker and shown together by
        /// ShowPauseMessageBox.
        /// </summary>
        private string taskNameList = "";

        #region "Initialization and termination"

        /// <summary>
        /// Wires registry-backed window state to LoadState and SaveState under a path built from
        /// the OEM company and product names, reads the auto-popup setting, and builds the filter.
        /// The setting defaults to "YES" and is compared without regard to case, so "yes", "Yes"
        /// and "YES" all check the box and any other text clears it.
        /// </summary>
        public MainFrame()
        {
            InitializeComponent();

            // Initialize the WindowStateSaver
            this.m_windowState = new WindowStateSaver();
            this.m_windowState.Parent = this;
            this.m_windowState.RegistryPath = String.Format(@"Software\{0}\{1}\DTPROG", 
                                                            OEMConstants.VERS_COMPANYNAME_SHORT_STR,
                                                            OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
            this.m_windowState.LoadStateEvent += new WindowStateSaver.WindowStateDelegate(this.LoadState);
            this.m_windowState.SaveStateEvent += new WindowStateSaver.WindowStateDelegate(this.SaveState);

            String sFullPath = Helpers.ProductDataPath + GalvevoConstants.ConfigFileName;
            this.configFileMgr = new ConfigFileMgr(sFullPath, this);

            String szAutoDtprogPopup = this.configFileMgr.GetOtherSettings(GalvevoConstants.strAutoDtprogPopup, "YES");
            this.ckAutoPopup.Checked = (String.Compare(szAutoDtprogPopup, "yes", true) == 0) ;
            this.bAutoPopup = this.ckAutoPopup.Checked;

            // The filter XML carries the current Windows user name and the console name "dtprog";
            // its string form is what the native query receives.
            XmlFileMgr xmlMgr = new XmlFileMgr();
            xmlMgr.RootName = "filter";
            xmlMgr.LoadXml();

            xmlMgr.SetValue("UserName", System.Windows.Forms.SystemInformation.UserName);
            xmlMgr.SetValue("ConsoleName", "dtprog");
            filter = xmlMgr.GetXmlString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is enabled here with its default interval, which MainFrame_Load replaces. The
        /// hidden demo label, bar and button inside panelTasks stay only until the first
        /// RefreshOperationData clears panelTasks.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrame));
            this.timerRefresh = new System.Windows.Forms.Timer(this.components);
            this.panelTasks = new System.Windows.Forms.Panel();
            this.labelDemo = new System.Windows.Forms.Label();
            this.progressBarDemo = new System.Windows.Forms.ProgressBar();
            this.buttonDemo = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnSOLTERO = new System.Windows.Forms.Button();
            this.ckAutoPopup = new System.Windows.Forms.CheckBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.ckShowCancelConfirmDlg = new System.Windows.Forms.CheckBox();
            this.tipPause = new System.Windows.Forms.ToolTip(this.components);
            this.panelTasks.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerRefresh
            // 
            this.timerRefresh.Enabled = true;
            this.timerRefresh.Tick += new System.EventHandler(this.timerRefresh_Tick);
            // 
            // panelTasks
            // 
            this.panelTasks.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelTasks.AutoScroll = true;
            this.panelTasks.Controls.Add(this.labelDemo);
            this.panelTasks.Controls.Add(this.progressBarDemo);
            this.panelTasks.Controls.Add(this.buttonDemo);
            this.panelTasks.Location = new System.Drawing.Point(5, 3);
            this.panelTasks.Name = "panelTasks";
            this.panelTasks.Size = new System.Drawing.Size(422, 189);
            this.panelTasks.TabIndex = 3;
            // 
            // labelDemo
            // 
            this.labelDemo.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelDemo.BackColor = System.Drawing.Color.White;
            this.labelDemo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelDemo.Location = new System.Drawing.Point(64, 29);
            this.labelDemo.Name = "labelDemo";
            this.labelDemo.Size = new System.Drawing.Size(143, labelHeight);
            this.labelDemo.TabIndex = 2;
            this.labelDemo.Text = "labelDemo";
            this.labelDemo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelDemo.Visible = false;
            // 
            // progressBarDemo
            // 
            this.progressBarDemo.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBarDemo.ForeColor = System.Drawing.SystemColors.InactiveCaption;
            this.progressBarDemo.Location = new System.Drawing.Point(67, 68);
            this.progressBarDemo.Name = "progressBarDemo";
            this.progressBarDemo.Size = new System.Drawing.Size(164, 23);
            this.progressBarDemo.TabIndex = 1;
            this.progressBarDemo.Visible = false;
            // 
            // buttonDemo
            // 
            this.buttonDemo.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Right;
            this.buttonDemo.Location = new System.Drawing.Point(237, 68);
            this.buttonDemo.Name = "buttonDemo";
            this.buttonDemo.Size = new System.Drawing.Size(75, 23);
            this.buttonDemo.TabIndex = 0;
            this.buttonDemo.Text = "button1";
            this.buttonDemo.UseVisualStyleBackColor = true;
            this.buttonDemo.Visible = false;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.Location = new System.Drawing.Point(343, 217);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnSOLTERO
            // 
            this.btnSOLTERO.Anchor = System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSOLTERO.Location = new System.Drawing.Point(247, 217);
            this.btnSOLTERO.Name = "btnSOLTERO";
            this.btnSOLTERO.Size = new System.Drawing.Size(84, 23);
            this.btnSOLTERO.TabIndex = 1;
            this.btnSOLTERO.Text = "&Open Console";
            this.btnSOLTERO.UseVisualStyleBackColor = true;
            this.btnSOLTERO.Click += new System.EventHandler(this.btnSOLTERO_Click);
            // 
            // ckAutoPopup
            // 
            this.ckAutoPopup.Anchor = System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Left;
            this.ckAutoPopup.AutoSize = true;
            this.ckAutoPopup.Checked = true;
            this.ckAutoPopup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckAutoPopup.Location = new System.Drawing.Point(12, 221);
            this.ckAutoPopup.Name = "ckAutoPopup";
            this.ckAutoPopup.Size = new System.Drawing.Size(85, 17);
            this.ckAutoPopup.TabIndex = 4;
            this.ckAutoPopup.Text = "Auto Pop-up";
            this.ckAutoPopup.UseVisualStyleBackColor = true;
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnRefresh.Location = new System.Drawing.Point(160, 217);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 5;
            this.btnRefresh.Text = "&Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // ckShowCancelConfirmDlg
            // 
            this.ckShowCancelConfirmDlg.Anchor = System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Left;
            this.ckShowCancelConfirmDlg.AutoSize = true;
            this.ckShowCancelConfirmDlg.Checked = true;
            this.ckShowCancelConfirmDlg.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckShowCancelConfirmDlg.Location = new System.Drawing.Point(12, 198);
            this.ckShowCancelConfirmDlg.Name = "ckShowCancelConfirmDlg";
            this.ckShowCancelConfirmDlg.Size = new System.Drawing.Size(177, 17);
            this.ckShowCancelConfirmDlg.TabIndex = 31;
            this.ckShowCancelConfirmDlg.Text = "Show Cancel confirm dialog box";
            this.ckShowCancelConfirmDlg.UseVisualStyleBackColor = true;
            // 
            // tipPause
            // 
            this.tipPause.IsBalloon = true;
            // 
            // MainFrame
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(431, 249);
            this.Controls.Add(this.ckShowCancelConfirmDlg);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.ckAutoPopup);
            this.Controls.Add(this.panelTasks);
            this.Controls.Add(this.btnSOLTERO);
            this.Controls.Add(this.btnClose);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(380, 38);
            this.Name = "MainFrame";
            this.Text = "Product Progress Meter";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MainFrame_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainFrame_KeyUp);
            this.panelTasks.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// RF_CANCEL_CLICK and RF_RESUME_CLICK carry a task id in WParam; a zero id is ignored.
        /// These are the same messages the Cancel and Resume handlers send, so a click disables the
        /// matching button here as well.
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            if (message.Msg == CppWraper.RF_CANCEL_CLICK)
            {
                if (message.WParam != IntPtr.Zero)
                {
                    try
                    {
                        // Casting IntPtr to int throws OverflowException in a 64-bit process when
                        // the value is out of int range; the catch logs it and the message still
                        // reaches base.WndProc.
                        DisableCancelBtn((int)message.WParam);
                    }
                    catch (Exception ie)
                    {
                        CppWraper.LogException(ie);
                    }
                } 
            }
            else if (message.Msg == CppWraper.RF_RESUME_CLICK)
            {                
                if (message.WParam != IntPtr.Zero)
                {
                    try
                    {
                        DisableResumeBtn((int)message.WParam);
                    }
                    catch (Exception ie)
                    {
                        CppWraper.LogException(ie);
                    }
                } 
            }
            base.WndProc(ref message);
        }

        /// <summary>
        /// Writes "yes" or "no" to the config file and saves it only when the checkbox differs from
        /// its value at start; otherwise the file is left untouched.
        /// </summary>
        public void CloseMainFrame()
        {
            if (bAutoPopup != this.ckAutoPopup.Checked)
            {
                if (this.ckAutoPopup.Checked)
                {
                    this.configFileMgr.SetOtherSettings(GalvevoConstants.strAutoDtprogPopup, "yes");
                }
                else
                {
                    this.configFileMgr.SetOtherSettings(GalvevoConstants.strAutoDtprogPopup, "no");
                }
                this.configFileMgr.SaveXml();
            }
        }

        private void MainFrame_Load(object sender, EventArgs e)
        {
            // The setting is in seconds, default 1, so 1 gives a 1000 ms tick and 3 gives 3000 ms.
            timerRefresh.Interval = 1000 * configFileMgr.GetSolteroSettings(GalvevoConstants.strProgressInterval, 1);

            try
            {
                // Get the tip of pause operation.
                this.pauseTip = CppWraper.RcmgrGetstring("GUI", "STR_GUI_START_BEAM_PAUSE_TIP");

                // Get the product icon;
                this.pauseMsgDlg.Icon = this.Icon;

                // The first load runs on a thread-pool thread so the form can show before the
                // native query returns.
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadOperationDataThreadProcSafe));
            }
            catch (Exception err)
            {
                CppWraper.LogException(err);
            }

            // TopMost set by InitializeComponent is cleared here, so it holds only while the form
            // first opens.
            TopMost = false;

            //Modify the window title for OEM.
            this.Text = this.Text.Replace("Product", OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
        }

        #endregion

        /// <summary>
        /// Also called directly with null arguments by F5 and the Refresh button. The flag is read
        /// here without the lock; the worker tests it again under the lock before doing any work.
        /// </summary>
        private void timerRefresh_Tick(object sender, EventArgs e)
        {
            if (lvOperationInProcess)
            {
                return;
            }

            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateOperationDataThreadProcSafe));
            }
            catch (Exception err)
            {
                CppWraper.LogException(err);
            }
        }

        #region "UI Operation"

        /// <summary>
        /// Linear search of list under its lock for the row with this task id. If none matches, an
        /// id in cancellList yields a new empty ProgressGrup with no controls or data, and any
        /// other id yields null, which the update worker reads as a task that needs a new row.
        /// </summary>
        private ProgressGrup FindItem(UInt32 taskID)
        {
            ProgressGrup item = null;

            lock (list)
            {
                foreach (ProgressGrup node in list)
                {
                    if (node.data.taskID == taskID)
                    {
                        return node;
                    }
                }
            }

            foreach (UInt32 id in cancellList)
            {
                if (id == taskID)
                {
                    return new ProgressGrup();
                }
            }

            return item;
        }

        /// <summary>
        /// Runs on the worker thread and builds one row, adding it to list and panelList. A task
        /// that is neither in progress nor paused is added only when sec is nonzero and it ended at
        /// most 10 seconds earlier: with sec 1000 and endTime 995 the delay is 5 and the row is
        /// added, while endTime 980 gives 20 and it is skipped. The update worker passes 0, so
        /// finished tasks first seen there never get a row.
        /// </summary>
        private void AddItem(OperationData data, UInt32 sec)
        {
            if (data == null)
            {
                return;
            }

            // Rows of operation type VIEW are never created, and UpdateOperationData ignores them
            // too.
            if (data.operationType == (int)operation_type_t.OPERATION_TYPE_VIEW)
            {
                return;
            }

            if (data.taskStatus != (UInt32)task_status_t.ELOG_TASK_IN_PROGRESS && data.taskStatus != (UInt32)task_status_t.ELOG_TASK_PAUSE)
            {
                if (sec == 0)
                {
                    return;
                }

                // UInt32 arithmetic: an endTime later than sec wraps to a huge value, which is
                // greater than 10, so the record is skipped.
                UInt32 tmpDelay = sec - data.endTime;
                if (tmpDelay > 10 || tmpDelay < 0)
                {
                    return;
                }
            }

            // Two tab stops per row, taken from the row count before this row is added; the fourth
            // row (count 3) gets 6 for Resume and 7 for Cancel.
            int tabIndex = this.list.Count * 2;

            ProgressGrup newItem = new ProgressGrup();

            newItem.name = new System.Windows.Forms.Label();
            newItem.bar = new System.Windows.Forms.ProgressBar();
            newItem.action = new System.Windows.Forms.Button();
            newItem.resume = new System.Windows.Forms.Button();
            newItem.status = new System.Windows.Forms.Label();
            newItem.data = new OperationData();

            // Tag lets the click handlers get from the button back to its row and task data.
            newItem.action.Tag = newItem;
            newItem.resume.Tag = newItem;

            // FindItem reads the list on the UI thread while a worker adds rows.
            lock (list)
            {
                list.Add(newItem);
            }

            // Each row is a 45-pixel panel docked to the top, so rows stack in the order they are
            // added.
            int itemHeight = 45;

            System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
            panel.Dock = System.Windows.Forms.DockStyle.Top;
            panel.Size = new System.Drawing.Size(200, itemHeight);
            // The row panel is kept in panelList and reaches the screen only when
            // RefreshOperationData copies panelList into panelTasks.
            panelList.Add(panel);
            newItem.panel = panel;

            int tmpX = start_x;
            int tmpY = start_y;

            ///
            /// Name Label
            /// 
            tmpX = start_x;
            int width = panel.Width - buttonHeight;

            newItem.name.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            newItem.name.AutoSize = true;
            newItem.name.Location = new System.Drawing.Point(tmpX, tmpY);
            newItem.name.Name = String.Format("label{0}", tabIndex);
            newItem.name.Size = new System.Drawing.Size(width, labelHeight);
            newItem.name.Text = data.operationName;
            newItem.name.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            /// 
            /// Resume Button
            /// 
            tmpX = panel.Width - start_x - buttonWidth;
            // Buttons and bar share a second line placed just below the name label.
            tmpY += newItem.name.Height + delta_y1;

            newItem.resume.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Right;
            newItem.resume.Location = new System.Drawing.Point(tmpX, tmpY - 1);
            newItem.resume.Name = String.Format("resumeButton{0}", tabIndex);
            newItem.resume.Size = new System.Drawing.Size(buttonWidth, buttonHeight);
            // Post-increment gives Resume the even index and leaves the odd one for Cancel and for
            // the bar and status names.
            newItem.resume.TabIndex = tabIndex++;
            newItem.resume.Text = "Resume";
            newItem.resume.UseVisualStyleBackColor = true;
            newItem.resume.Click += new System.EventHandler(this.resumeBtn_Click);


            /// 
            /// Action Button
            /// 
            tmpX = tmpX - delta_x - buttonWidth;

            newItem.action.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Right;
            newItem.action.Location = new System.Drawing.Point(tmpX, tmpY - 1);
            newItem.action.Name = String.Format("cancelButton{0}", tabIndex);
            newItem.action.Size = new System.Drawing.Size(buttonWidth, buttonHeight);
            newItem.action.TabIndex = tabIndex;
            newItem.action.Text = "Cancel";
            newItem.action.UseVisualStyleBackColor = true;
            newItem.action.Click += new System.EventHandler(this.actionBtn_Click);

            /// 
            /// Progress Bar
            /// 
            tmpX = start_x;
            // 200 - 20 - 110 - 10 = 60 pixels wide at creation; the Left and Right anchors stretch
            // the bar with the panel.
            width = panel.Width - buttonHeight - 2 * buttonWidth - start_x;
            newItem.bar.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            newItem.bar.Location = new System.Drawing.Point(start_x, tmpY);
            newItem.bar.Name = String.Format("progressBar{0}", tabIndex);
            newItem.bar.Size = new System.Drawing.Size(width, progressHeight);
            newItem.bar.Value = data.progress;

            if (data.operationType == (int)operation_type_t.OPERATION_TYPE_VIEW)
            {
                SetAsProjectStyle(ref newItem);
            }

            /// 
            /// Status Label
            /// 
            newItem.status.AutoSize = false;
            newItem.status.Anchor = System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            newItem.status.BackColor = System.Drawing.Color.White;
            newItem.status.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            // The status label sits exactly over the bar, and each status below shows one or the
            // other.
            newItem.status.Location = newItem.bar.Location;
            newItem.status.Name = String.Format("status{0}", tabIndex);
            newItem.status.Size = newItem.bar.Size;
            newItem.status.Text = "Canceled";
            newItem.status.Visible = false;
            newItem.status.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            newItem.status.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            newItem.data = data;

            /// 
            /// Save the data in the node
            /// 
            if (data.operationType != (int)operation_type_t.OPERATION_TYPE_VIEW)
            {
                // In progress shows the bar and Cancel. Paused shows the status, Cancel, Resume
                // and a pause tooltip. Any other status shows only the status label.
                switch ((task_status_t)data.taskStatus)
                {
                    case task_status_t.ELOG_TASK_IN_PROGRESS:
                        newItem.bar.Visible = true;
                        newItem.action.Visible = true;
                        newItem.resume.Visible = false;
                        newItem.status.Visible = false;
                        break;
                    case task_status_t.ELOG_TASK_PAUSE:
                        newItem.bar.Visible = false;
                        newItem.action.Visible = true;
                        newItem.resume.Visible = true;
                        newItem.status.Visible = true;
                        this.tipPause.SetToolTip(newItem.status, String.Format(this.pauseTip, newItem.name.Text));
                        break;
                    default:
                        newItem.bar.Visible = false;
                        newItem.action.Visible = false;
                        newItem.resume.Visible = false;
                        newItem.status.Visible = true;
                        break;
                }

                newItem.status.BackColor = Helpers.GetTaskStatusColor(data.taskStatus);
                newItem.status.Text = Helpers.GetTaskStatusString(data.taskStatus);
            }

            panel.Controls.Add(newItem.name);
            panel.Controls.Add(newItem.bar);
            panel.Controls.Add(newItem.action);
            panel.Controls.Add(newItem.resume);
            panel.Controls.Add(newItem.status);
        }

        /// <summary>
        /// Runs on the UI thread through Invoke and reads the row the worker stored in updatedItem.
        /// Paused and other statuses fall through to the common tail, which hides the bar and shows
        /// a colored status label.
        /// </summary>
        private void UpdateOperationData()
        {
            if (this.updatedItem == null || this.updatedItem.data == null)
            {
                return;
            }

            if (this.updatedItem.data.operationType == (int)operation_type_t.OPERATION_TYPE_VIEW)
            {
                return;
            }

            System.Windows.Forms.ProgressBar bar = this.updatedItem.bar;

            /// 
            /// Save the data in the node
            /// 
            if (updatedItem.data.taskStatus == (UInt32)task_status_t.ELOG_TASK_IN_PROGRESS)
            {
                this.tipPause.SetToolTip(this.updatedItem.status, "");

                if (bar != null)
                {
                    // Restores the block style and green color, which replaces the marquee
                    // SetAsProjectStyle set after a Cancel or Resume click.
                    bar.Value = updatedItem.data.progress;
                    bar.Visible = true;
                    bar.ForeColor = System.Drawing.Color.Green;
                    bar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                }

                updatedItem.action.Visible = true;
                updatedItem.action.Enabled = true;
                updatedItem.resume.Visible = false;

                return;
            }
            else if (updatedItem.data.taskStatus == (UInt32)task_status_t.ELOG_TASK_PAUSE)
            {
                // Only the first tick after a task pauses re-enables the buttons, so a Resume
                // click that disabled them is not undone by later ticks while the task stays
                // paused.
                if (!updatedItem.resume.Visible)
                {
                    this.tipPause.SetToolTip(this.updatedItem.status, String.Format(this.pauseTip, this.updatedItem.name.Text));

                    updatedItem.action.Visible = true;
                    updatedItem.resume.Visible = true;

                    updatedItem.action.Enabled = true;
                    updatedItem.resume.Enabled = true;
                }
            }
            else
            {
                this.tipPause.SetToolTip(this.updatedItem.status, "");

                updatedItem.action.Visible = false;
                updatedItem.resume.Visible = false;
            }

            updatedItem.bar.Visible = false;
            updatedItem.status.Visible = true;
            updatedItem.status.BackColor = Helpers.GetTaskStatusColor(updatedItem.data.taskStatus);
            updatedItem.status.Text = Helpers.GetTaskStatusString(updatedItem.data.taskStatus);
        }

        #endregion

        #region "Operation"
        /// <summary>
        /// Asks for confirmation only while the checkbox is checked; otherwise confirmResult stays
        /// OK and the task is cancelled at once. PopupDialog's result is written back to the
        /// checkbox, so the dialog can turn off later prompts.
        /// </summary>
        private void actionBtn_Click(object sender, EventArgs e)
        {
            try
            {
                CancelConfirmDlg confirmDlg = new CancelConfirmDlg();
                DialogResult confirmResult = DialogResult.OK;
                if (this.ckShowCancelConfirmDlg.Checked)
                {
                    confirmResult = confirmDlg.ShowDialog();
                    this.ckShowCancelConfirmDlg.Checked = confirmDlg.PopupDialog();
                }
                confirmDlg.Dispose();

                if (confirmResult == DialogResult.OK)
                {
                    System.Windows.Forms.Button btn = sender as System.Windows.Forms.Button;
                    ProgressGrup selItem = (ProgressGrup)btn.Tag;

                    int status = 0;
                    String retStr = "";
                    String taskID = selItem.data.taskID.ToString();

                    // KillTask reports its outcome through status; retStr is the text shown when
                    // that status is not success.
                    retStr = CppWraper.KillTask(taskID, ref status);
                    if (status != (int)rslt_code_t.RSLT_SUCCESS)
                    {
                        String info = String.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_CANCEL_FAILED"), retStr);

                        System.Windows.Forms.MessageBox.Show(info, "Execution Status");
                        return;
                    }

                    // Both buttons are disabled and the bar switches to a marquee until the next
                    // update shows the task's real state.
                    selItem.action.Enabled = false;
                    selItem.resume.Enabled = false;

                    SetAsProjectStyle(ref selItem);

                    // Both messages carry the task id, the form WndProc reads, so every row for
                    // this task disables Cancel and Resume.
                    CppWraper.SendMessage("SOLTERO", CppWraper.RF_CANCEL_CLICK, (int)selItem.data.taskID, IntPtr.Zero);
                    CppWraper.SendMessage("SOLTERO", CppWraper.RF_RESUME_CLICK, (int)selItem.data.taskID, IntPtr.Zero);
                }
            }
            catch (Exception ie)
            {
                CppWraper.LogException(ie);
                String info = String.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_CANCEL_FAILED"), ie.Message);

                System.Windows.Forms.MessageBox.Show(info, "Execution Status");
            }
        }

        /// <summary>
        /// Same sequence as Cancel but calls ResumeTask and has no confirmation step; on success it
        /// sends the same two messages.
        /// </summary>
        private void resumeBtn_Click(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.Button btn = sender as System.Windows.Forms.Button;
                ProgressGrup selItem = (ProgressGrup)btn.Tag;

                int status = 0;
                String retStr = "";
                String taskID = selItem.data.taskID.ToString();
                retStr = CppWraper.ResumeTask(taskID, ref status);

                if (status != (int)rslt_code_t.RSLT_SUCCESS)
                {
                    String info = String.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_RESUME_FAILED"), retStr);

                    System.Windows.Forms.MessageBox.Show(info, "Execution Status");
                    return;
                }

                selItem.action.Enabled = false;
                selItem.resume.Enabled = false;

                SetAsProjectStyle(ref selItem);

                CppWraper.SendMessage("SOLTERO", CppWraper.RF_CANCEL_CLICK, (int)selItem.data.taskID, IntPtr.Zero);
                CppWraper.SendMessage("SOLTERO", CppWraper.RF_RESUME_CLICK, (int)selItem.data.taskID, IntPtr.Zero);
            }
            catch (Exception ie)
            {
                CppWraper.LogException(ie);
                String info = String.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_RESUME_FAILED"), ie.Message);

                System.Windows.Forms.MessageBox.Show(info, "Execution Status");
            }
        }

        /// <summary>
        /// Acts only while Cancel is still enabled, so a message caused by this form's own click
        /// changes nothing further. A missing row or an empty ProgressGrup leads to no change or a
        /// logged exception.
        /// </summary>
        private void DisableCancelBtn(int taskID)
        {
            try
            {
                ProgressGrup item = FindItem((UInt32)taskID);
                if (item != null && item.action.Enabled)
                {
                    item.action.Enabled = false;
                    SetAsProjectStyle(ref item);
                }
            }
            catch (Exception ie)
            {
                CppWraper.LogException(ie);
            }
        }

        /// <summary>
        /// Resume counterpart of DisableCancelBtn with the same enabled check and logging.
        /// </summary>
        private void DisableResumeBtn(int taskID)
        {
            try
            {
                ProgressGrup item = FindItem((UInt32)taskID);
                if (item != null && item.resume.Enabled)
                {
                    item.resume.Enabled = false;
                    SetAsProjectStyle(ref item);
                }
            }
            catch (Exception ie)
            {
                CppWraper.LogException(ie);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnSOLTERO_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts soltero from the executable folder and passes the operation tab's
                // TabOrder value as its only argument.
                String path = Helpers.ExecutablePath + @"\soltero";
                // A failed launch of the console is logged and its message shown.
                System.Diagnostics.Process.Start(path, ((int)TabOrder.TO_OPERATION).ToString());                    
            }
            catch(Exception err)
            {
                CppWraper.LogException(err);
                System.Windows.Forms.MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// A marquee bar stands for progress that is not yet known; the update path restores blocks
        /// when the task reports in-progress data again.
        /// </summary>
        private void SetAsProjectStyle(ref ProgressGrup item)
        {
            item.bar.Visible = true;
            item.bar.MarqueeAnimationSpeed = 30;
            item.bar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            item.bar.ForeColor = System.Drawing.Color.Blue;
        }
        #endregion

        /// <summary>
        /// KeyPreview is set, so F5 reaches this handler even when a child control has focus.
        /// </summary>
        private void MainFrame_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F5:
                    timerRefresh_Tick(null, null);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Parameterless delegate types used only to marshal calls onto the UI thread with Invoke.
        /// </summary>
        private delegate void Callback();

        private delegate void LoadDataCallback();

        #region "Thread proc"

        /// <summary>
        /// Fetches records in blocks of operationBlockSize, adding rows for each block and showing
        /// them before the next call. The loop stops on a short block: 250 tasks take calls
        /// returning 100, 100 and 50, while exactly 100 takes a second call that returns none.
        /// Names of paused tasks from all blocks are shown in one message after the loop.
        /// </summary>
        private void LoadOperationDataThreadProcSafe(Object threadContext)
        {
            try
            {
                this.lvOperationInProcess = true;

                List<OperationData> list = new List<OperationData>();
                bool bIsFirstLoad = true;
                this.taskNameList = "";

                do
                {
                    list.Clear();

                    // Current Unix time in whole seconds, recomputed per block and passed to
                    // AddItem for its 10-second check on finished tasks.
                    DateTime utcTime = new DateTime(1970, 1, 1);
                    DateTime curTime = DateTime.Now;
                    curTime = curTime.ToUniversalTime();
                    UInt32 timeVal = (UInt32)(curTime - utcTime).TotalSeconds;

                    CppWraper.GetOperationDatas(filter, ref list, operationBlockSize, bIsFirstLoad);

                    foreach (OperationData data in list)
                    {
                        if (data.taskStatus == (UInt32)task_status_t.ELOG_TASK_PAUSE)
                        {
                            this.taskNameList += data.operationName + "\n";
                        }

                        AddItem(data, timeVal);
                    }

                    if (bIsFirstLoad) bIsFirstLoad = false;

                    // Invoke on a disposed form throws, so the worker stops here and clears the
                    // flag itself.
                    if (this.IsDisposed || this.Disposing)
                    {
                        this.lvOperationInProcess = false;
                        return;
                    }
                    
                    // Invoke blocks until the UI thread has put this block's panels on screen.
                    this.Invoke(new LoadDataCallback(this.RefreshOperationData));

                } while (list.Count == operationBlockSize);

                if (this.taskNameList.Length > 0)
                {
                    this.Invoke(new Callback(this.ShowPauseMessageBox));
                }
            }
            catch (Exception err)
            {
                CppWraper.LogException(err);
            }

            this.lvOperationInProcess = false;
        }

        private void UpdateOperationDataThreadProcSafe(Object threadContext)
        {
            try
            {
                // Tested and set under one lock, so two queued updates never run together.
                lock (this.list)
                {
                    if (this.lvOperationInProcess)
                    {
                        // Returning here skips the flag reset at the end, which belongs to the
                        // worker that set it.
                        return;
                    }

                    this.lvOperationInProcess = true;
                }

                List<OperationData> list = new List<OperationData>();

                // One call with block size -1 and the first-load flag off, instead of the block
                // loop used at load.
                CppWraper.GetOperationDatas(filter, ref list, -1, false);

                int oldPanelNum = this.panelList.Count;
                this.taskNameList = "";

                foreach (OperationData data in list)
                {
                    ProgressGrup item = FindItem(data.taskID);

                    if (item == null)
                    {
                        if (data.taskStatus == (UInt32)task_status_t.ELOG_TASK_PAUSE)
                        {
                            this.taskNameList += data.operationName + "\n";
                        }

                        // Passing 0 means a finished task with no row gets none; only in-progress
                        // and paused tasks are added here.
                        AddItem(data, 0);
                    }
                    else
                    {
                        // Compares with the stored status before it is replaced below, so a task's
                        // name is queued only on the tick it becomes paused.
                        if (data.taskStatus == (UInt32)task_status_t.ELOG_TASK_PAUSE && 
                            item.data.taskStatus != (UInt32)task_status_t.ELOG_TASK_PAUSE)
                        {
                            this.taskNameList += data.operationName + "\n";
                        }

                        this.updatedItem = item;
                        this.updatedItem.data = data;

                        if (this.IsDisposed || this.Disposing)
                        {
                            this.lvOperationInProcess = false;
                            return;
                        }

                        // Invoke is synchronous, so updatedItem cannot change before
                        // UpdateOperationData has read it.
                        this.Invoke(new LoadDataCallback(this.UpdateOperationData));
                    }
                }

                // panelTasks is rebuilt only when AddItem created new row panels. Existing rows are
                // updated in place.
                if (oldPanelNum != this.panelList.Count)
                {
                    if (this.IsDisposed || this.Disposing)
                    {
                        this.lvOperationInProcess = false;
                        return;
                    }

                    this.Invoke(new LoadDataCallback(this.RefreshOperationData));
                }

                // One pause message lists every task that became paused or first appeared paused
                // on this pass.
                if (this.taskNameList.Length > 0)
                {
                    this.Invoke(new Callback(this.ShowPauseMessageBox));
                }
            }
            catch (Exception err)
            {
                CppWraper.LogException(err);
            }

            this.lvOperationInProcess = false;
        }

        /// <summary>
        /// Runs on the UI thread; the first call also removes the hidden demo controls.
        /// </summary>
        private void RefreshOperationData()
        {
            try
            {
                // panelTasks is emptied and refilled from panelList, so panelList decides which rows
                // show and in what order.
                this.panelTasks.Controls.Clear();
                this.panelTasks.Controls.AddRange(panelList.ToArray());
            }
            catch (Exception err)
            {
                CppWraper.LogException(err);
            }
        }

        private void ShowPauseMessageBox()
        {
            try
            {
                // A modeless form is disposed when closed, so a fresh dialog is made for each
                // notice after the user closes one.
                if (this.pauseMsgDlg.IsDisposed)
                {
                    this.pauseMsgDlg = new PauseMessageBox();
                }

                // A blank first line is put before the names so the list starts below the message
                // text.
                this.taskNameList = "   \n" + this.taskNameList;

                this.pauseMsgDlg.Message = String.Format(this.pauseTip, this.taskNameList);
                
                // Show is modeless, so the worker waiting in Invoke continues without the user
                // closing the dialog.
                this.pauseMsgDlg.Show();
            }
            catch (Exception err)
            {
                CppWraper.LogException(err);
            }
        }

        /// <summary>
        /// Clears the pause tooltip on the status label of updatedItem.
        /// </summary>
        private void UpdatePauseTip()
        {
            try
            {
                this.tipPause.SetToolTip(this.updatedItem.status, "");
            }
            catch (Exception err)
            {
                CppWraper.LogException(err);
            }
        }

        #endregion

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            timerRefresh_Tick(null, null);
        }

        // Handle the window operation state save and restore
        private void LoadState(object sender, Microsoft.Win32.RegistryKey key)
        {
            // A missing value defaults to CKFLAG_TRUE, so the box starts checked; any other stored
            // value clears it.
            this.ckShowCancelConfirmDlg.Checked = (((int)key.GetValue("ShowCancelConfirmDlg", (int)CkShowConfirmationDlg.CKFLAG_TRUE)) == (int)CkShowConfirmationDlg.CKFLAG_TRUE) ? true : false; ;
        }

        /// <summary>
        /// Stores CKFLAG_TRUE when checked and 0 otherwise, the pair LoadState reads back.
        /// </summary>
        private void SaveState(object sender, Microsoft.Win32.RegistryKey key)
        {
            key.SetValue("ShowCancelConfirmDlg", this.ckShowCancelConfirmDlg.Checked ? (int)CkShowConfirmationDlg.CKFLAG_TRUE : 0);
        }
    }
}
