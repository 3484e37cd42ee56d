using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALVEVO;
using DTOEM;
namespace SOLTERO {    
    public partial class MainFrame : Form {
        #region GUI Fileds and Their Attributes

        private class Parameters
        {
            public bool SSL = false;
            public bool AutoCheckSoftware = false;
            public bool AutoCheckLicense = false;
            public string _ScriptRootPath = "c:\\" + DTOEM.OEMConstants.VERS_PRODUCTNAME_SHORT_STR;
            public String ScriptRootPath
            {
                get { return _ScriptRootPath; }
                set { _ScriptRootPath = value; }
            }

            public int FrontInterval = 30;
            public int BackInterval = 300;
            public string _EventLogPath = ".";
            public String EventLogPath
            {
                get { return _EventLogPath; }
                set { _EventLogPath = value; }
            }
            public int EventLogSize = 8;
            public string DebugLevel = "Info";
            public string SMTPServer = "";
            public int SMTPPort = 25;
            public string EmailID = "";
            public string Password = "";
            public string RecipientEmail = "";
            public int MaxTaskNum = 5;
            public int MaxSourceTargetPairs = 10000;
            public int MaxPathLength = 1024;
            public string CacheLocation = "";
        }

        class FileInfo
        {
            public string path;
            public Boolean bFolder;

            public FileInfo(string path, Boolean bFolder)
            {
                this.path = path;
                this.bFolder = bFolder;
            }
            public FileInfo()
            {
                this.path = "";
                bFolder = false;
            }
        }
        #endregion

        #region GUI Logon

        private void LoadLicenseData()
        {
            SetForm();
            SetToolTips();
        }

        private void SetForm()
        {
            ClearKey();
            GetLicenseInfo();
            ResetForm();
            EnableLink(contractID);
        }

        private void ClearKey()
        {
            this.txtSplit1.Text = string.Empty;
            this.txtSplit2.Text = string.Empty;
            this.txtSplit3.Text = string.Empty;
            this.txtSplit4.Text = string.Empty;
            contractID = string.Empty;
        }

        private void GetLicenseInfo()
        {
            licenseStatus = GALVEVO.CppWraper.ValidateKey();
            if (licenseStatus == GALVEVO.LicStatus.LIC_PASSED)
            {
                uiExpirationDate = GALVEVO.CppWraper.ExpirationDate();
                expirationDate = new DateTime(1970, 1, 1);
                expirationDate = expirationDate.Add(new System.TimeSpan(0, 0, (int)uiExpirationDate));
            }
        }

        private void ResetForm()
        {
            try
            {
                if (string.IsNullOrEmpty(contractID) == false)
                {
                    this.txtSplit1.Text = contractID;
                }

                Boolean bExpired = true;
                if (licenseStatus == GALVEVO.LicStatus.LIC_INVALID)
                {
                    lblExpirationDate.Visible = false;
                    labelLicenseWarning.Visible = true;
                    labelLicenseWarning.Text = GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_INVALID");
                }
                else if (licenseStatus == GALVEVO.LicStatus.LIC_EXPIRED)
                {
                    lblExpirationDate.Visible = false;
                    labelLicenseWarning.Visible = true;
                    labelLicenseWarning.Text = GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_EXPIRED");
                }
                else if (licenseStatus == GALVEVO.LicStatus.LIC_PASSED)
                {
                    if (uiExpirationDate == 0)
                    {
                        lblExpirationDate.Visible = false;
                        labelLicenseWarning.Visible = true;
                        labelLicenseWarning.Text = GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_INVALID");
                    }
                    else
                    {
                        bExpired = false;
                        lblExpirationDate.Visible = true;
                        labelLicenseWarning.Visible = false;
                        lblExpirationDate.Text = string.Format(GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_EXPIRING"), expirationDate.ToShortDateString());
                    }
                }
                if (bExpired && GALVEVO.Helpers.IsdBeamerDPMInstalled())
                {
                    labelLicenseWarning.Text = GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_DEPENDS_ON_DBEAMERDPM");
                }
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
        }

        private void EnableLink(string stKey)
        {
            if (licenseStatus == GALVEVO.LicStatus.LIC_PASSED)
            {
                btnRefreshLicense.Enabled = true;
            }
            else
            {
                btnRefreshLicense.Enabled = true;
            }
        }

        private void SetToolTips()
        {
            tp.SetToolTip(lklblLogonMyAcct, strLogonAcctHelp);
        }

        #region GUI Event Handlers

        private void txtSplit_TextChanged(object sender, System.EventArgs e)
        {
            TextBox txtBox = (TextBox)sender;
            int selectStart = txtBox.SelectionStart;
            txtBox.Text = txtBox.Text.ToUpper();
            txtBox.SelectionStart = selectStart;

            UpdateContractID();
            txtSplit_TextChanged();
        }
        private void UpdateContractID()
        {
            contractID = txtSplit1.Text;

            if (string.IsNullOrEmpty(txtSplit2.Text) == false)
            {
                contractID = contractID + "-" + txtSplit2.Text;
            }
            if (string.IsNullOrEmpty(txtSplit3.Text) == false)
            {
                contractID = contractID + "-" + txtSplit3.Text;
            }
            if (string.IsNullOrEmpty(txtSplit4.Text) == false)
            {
                contractID = contractID + "-" + txtSplit4.Text;
            }
        }

        #endregion

        private void txtSplit_TextChanged()
        {
            string tmpstr = string.Empty;

            if (this.txtSplit1.Text.Length > 5)
            {
                tmpstr = StripHyphens(this.txtSplit1.Text);
                this.txtSplit1.Text = tmpstr.Substring(0, 5);
                this.txtSplit2.Text = tmpstr.Substring(5) + this.txtSplit2.Text;
            }

            if (this.txtSplit2.Text.Length > 5)
            {
                tmpstr = StripHyphens(this.txtSplit2.Text);
                this.txtSplit2.Text = tmpstr.Substring(0, 5);
                this.txtSplit3.Text = tmpstr.Substring(5) + this.txtSplit3.Text;
            }
            if (this.txtSplit3.Text.Length > 5)
            {
                tmpstr = StripHyphens(this.txtSplit3.Text);
                this.txtSplit3.Text = tmpstr.Substring(0, 5);
                this.txtSplit4.Text = tmpstr.Substring(5) + this.txtSplit4.Text;
            }

            if (this.txtSplit4.Text.Length > 5)
            {
                tmpstr = StripHyphens(this.txtSplit4.Text);
                this.txtSplit4.Text = tmpstr.Substring(0, 5);
            }
        }

        private void txtSplit1_KeyUp(object sender, KeyEventArgs e)
        {
            if (this.txtSplit1.SelectionStart == 5)
            {
                this.txtSplit2.Focus();
                this.txtSplit2.SelectionLength = 0;
                this.txtSplit2.SelectionStart = 0;
            }
        }

        private void txtSplit2_KeyUp(object sender, KeyEventArgs e)
        {
            Keys keys = (Keys)e.KeyValue;

            if (keys == Keys.Left)
            {
                if (this.txtSplit2.SelectionStart == 0)
                {
                    this.txtSplit1.Focus();
                    this.txtSplit1.SelectionLength = 0;
                    this.txtSplit1.SelectionStart = 5;
                }
            }
            else
            {
                if (this.txtSplit2.SelectionStart == 5)
                {
                    this.txtSplit3.Focus();
                    this.txtSplit3.SelectionLength = 0;
                    this.txtSplit3.SelectionStart = 0;
                }
            }
        }

        private void txtSplit3_KeyUp(object sender, KeyEventArgs e)
        {
            Keys keys = (Keys)e.KeyValue;

            if (keys == Keys.Left)
            {
                if (this.txtSplit3.SelectionStart == 0)
                {
                    this.txtSplit2.Focus();
                    this.txtSplit2.SelectionLength = 0;
                    this.txtSplit2.SelectionStart = 5;
                }
            }
            else
            {
                if (this.txtSplit3.SelectionStart == 5)
                {
                    this.txtSplit4.Focus();
                    this.txtSplit4.SelectionLength = 0;
                    this.txtSplit4.SelectionStart = 0;
                }
            }
        }

        private void txtSplit4_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 37)
            {
                if (this.txtSplit4.SelectionStart == 0)
                {
                    this.txtSplit3.Focus();
                    this.txtSplit3.SelectionLength = 0;
                    this.txtSplit3.SelectionStart = 5;
                }
            }
        }

        private void OpenWebsite(string strWebURL)
        {
            try
            {
                System.Diagnostics.Process.Start(strWebURL);
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
        }

        private string StripHyphens(string strString)
        {
            string strNewString = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(strString) == false)
                {
                    strNewString = strString.Replace("-", "");
                }
            }
            catch (System.Exception ex)
            {
                strNewString = strString;
                GALVEVO.CppWraper.LogException(ex);
            }

            return strNewString;
        }

        private void ShowLicenseErrorDlg(GALVEVO.rslt_code_t errorCode)
        {
            string strErrMsg = "";
            switch (errorCode)
            {
                case GALVEVO.rslt_code_t.DTLIC_LICENSE_INVALID_KEY:
                    strErrMsg = "Cannot activate the license key for this server.";
                    break;
                case GALVEVO.rslt_code_t.DTLIC_LICENSE_INVALID_PACKAGE:
                    strErrMsg = "Cannot fatch machine information.";
                    break;
                case GALVEVO.rslt_code_t.DTLIC_LICENSE_CANNOT_SAVE:
                    strErrMsg = DTOEM.OEMConstants.VERS_PRODUCTNAME_SHORT_STR + " is unable to save the activation key, please make sure that you have administrator privilege to activate the license.";
                    break;
                default:
                    strErrMsg = "Unknown license error.";
                    break;
            }
            MessageBox.Show(strErrMsg);
        }
        #endregion

        #region Operation List

        #region Operation Task

        private const uint TaskStatusPaused = (uint)task_status_t.ELOG_TASK_PAUSE;
        private const uint TaskStatusProcessing = (uint)task_status_t.ELOG_TASK_IN_PROGRESS;
        private const int OperationTypeBatch = 1;
        private const int ProgressColumnIndex = 6;
        private const int CancelColumnIndex = 7;
        private const int ResumeColumnIndex = 8;

        /// <summary>
        /// load operation data in blocks
        /// </summary>
        private void LoadOperationDataThreadProcSafe(object threadContext)
        {
            try
            {
                lvOperationInProcess = true;
                List<GALVEVO.OperationData> operationDatas = new List<GALVEVO.OperationData>();
                bool showDialog = true;
                taskNameList = "";
                do
                {
                    operationDatas.Clear();
                    GALVEVO.CppWraper.GetOperationDatas(operationFilter, ref operationDatas, operationBlockSize, showDialog);
                    addedOperationItems.Clear();

                    foreach (GALVEVO.OperationData item in operationDatas)
                    {
                        if (item.taskStatus == TaskStatusPaused)
                        {
                            taskNameList += item.operationName + "\n";
                        }
                        AddListViewItem(item);
                    }
                    if (showDialog == true)
                        showDialog = false;

                    LoadDataCallback delegateLoadDataCallback = new LoadDataCallback(InsertOperationData);
                    if (this.IsDisposed || this.Disposing)
                    {
                        lvOperationInProcess = false;
                        return;
                    }
                    this.Invoke(delegateLoadDataCallback);
                }
                while (operationDatas.Count == operationBlockSize);

                LoadDataCallback delegateLoadDataCallback2 = new LoadDataCallback(SetOperationListViewFocuse);
                if (this.IsDisposed || this.Disposing)
                {
                    lvOperationInProcess = false;
                    return;
                }
                this.Invoke(delegateLoadDataCallback2);
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
            lvOperationInProcess = false;
        }

        private void UpdateOperationDataThreadProcSafe(object threadContext)
        {
            try
            {
                if (lvOperationInProcess == true)
                    return;
                lvOperationInProcess = true;
                List<GALVEVO.OperationData> operationDatas = new List<GALVEVO.OperationData>();
                GALVEVO.CppWraper.GetOperationDatas(operationFilter, ref operationDatas, -1, false);

                addedOperationItems.Clear();
                updatedOperationItems.Clear();
                taskNameList = "";
                foreach (GALVEVO.OperationData item in operationDatas)
                {
                    if (this.IsDisposed || this.Disposing)
                    {
                        lvOperationInProcess = false;
                        return;
                    }
                    findTaskID = item.taskID.ToString();
                    this.Invoke(new LoadDataCallback(FindOperationData));
                    if (findOperationItem == null)
                    {
                        if (item.taskStatus == TaskStatusPaused)
                        {
                            taskNameList += item.operationName + "\n";
                        }
                        AddListViewItem(item);
                    }
                    else
                    {
                        GALVEVO.OperationData lastData = (GALVEVO.OperationData)findOperationItem.Tag;

                        if (lastData != null)
                        {
                            if (item.taskStatus == TaskStatusPaused && lastData.taskStatus != TaskStatusPaused)
                            {
                                taskNameList += item.operationName + "\n";
                            }
                        }
                        findOperationItem.Tag = item;
                        updatedOperationItems.Add(findOperationItem);
                    }
                }

                if ((this.IsDisposed || this.Disposing))
                {
                    lvOperationInProcess = false;
                    return;
                }

                {
                    this.Invoke(new LoadDataCallback(UpdateOperationData));
                    this.Invoke(new LoadDataCallback(InsertOperationData));
                    this.Invoke(new LoadDataCallback(SetOperationListViewFocuse));

                    if (taskNameList.Length > 0)
                    {
                        this.Invoke(new Callback(ShowPauseMessageBox));
                    }
                }
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
            lvOperationInProcess = false;
        }

        private void FindOperationData()
        {
            findOperationItem = null;
            if (findTaskID.Length < 1)
            {
                return;
            }
            foreach (ListViewItem item in lvOperation.Items)
            {
                if (string.Compare(findTaskID, item.SubItems[0].Text, true) == 0)
                {
                    findOperationItem = item;
                    return;
                }
            }
        }

        private void InsertOperationData()
        {
            lvOperation.BeginUpdate();
            try
            {
                foreach (ListViewItem item in addedOperationItems)
                {
                    GALVEVO.OperationData operationData = (GALVEVO.OperationData)item.Tag;
                    ListViewItem insertedItem = lvOperation.Items.Insert(0, item);
                    insertedItem.UseItemStyleForSubItems = false;
                    if (operationData.operationType != OperationTypeBatch)
                    {
                        if (operationData.taskStatus == TaskStatusProcessing)
                        {
                            AddProgressBar(operationData.progress, insertedItem);
                        }
                        else
                        {
                            insertedItem.SubItems[6].BackColor = GALVEVO.Helpers.GetTaskStatusColor(operationData.taskStatus);
                        }
                        if (operationData.taskStatus == TaskStatusProcessing || operationData.taskStatus == TaskStatusPaused)
                        {
                            AddCancelButton(item);
                        }
                        if (operationData.taskStatus == TaskStatusPaused)
                        {
                            AddResumeButton(item);
                        }
                        int index = 2;
                        for (; index < cbTaskID.Items.Count; index++)
                        {
                            if (operationData.taskID < Convert.ToUInt32(cbTaskID.Items[index]))
                            {
                                break;
                            }
                        }
                        cbTaskID.Items.Insert(index, operationData.taskID.ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }

            lvOperation.EndUpdate();
        }

        private void UpdateOperationData()
        {
            try
            {
                foreach (ListViewItem item in updatedOperationItems)
                {
                    GALVEVO.OperationData operationData = (GALVEVO.OperationData)item.Tag;
                    if (operationData.taskStatus == TaskStatusProcessing)
                    {
                        AddProgressBar(operationData.progress, item);
                    }
                    else
                    {
                        RemoveProgressBar(item);
                    }

                    if (operationData.taskStatus == TaskStatusProcessing || operationData.taskStatus == TaskStatusPaused)
                    {
                        AddCancelButton(item);
                    }
                    else
                    {
                        RemoveCancelButton(item);
                    }

                    if (operationData.taskStatus == TaskStatusPaused)
                    {
                        AddResumeButton(item);
                    }
                    else
                    {
                        RemoveResumeButton(item);
                    }

                    if (operationData.taskStatus != TaskStatusProcessing)
                    {
                        item.SubItems[4].Text = GALVEVO.Helpers.GetTimeString(operationData.endTime);
                        item.SubItems[6].BackColor = GALVEVO.Helpers.GetTaskStatusColor(operationData.taskStatus);
                        item.SubItems[6].Text = GALVEVO.Helpers.GetTaskStatusString(operationData.taskStatus);
                    }
                }
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
        }

        private void SetOperationListViewFocuse()
        {
            try
            {
                if (selectedOperationItem == null)
                {
                    if (lvOperation.TopItem != null)
                    {
                        lvOperation.TopItem.Selected = true;
                        lvOperation.TopItem.Focused = true;
                        DisplayDetail(lvOperation.TopItem);
                    }
                }
                else
                {
                    if (operationIndexDelta == 0)
                    {
                        lvOperation.TopItem = selectedOperationItem;
                    }
                    else
                    {
                        lvOperation.TopItem = lvOperation.Items[selectedOperationItem.Index - operationIndexDelta];
                    }

                    selectedOperationItem.Selected = true;
                    selectedOperationItem.Focused = true;
                }
                lvOperation.Focus();
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
        }

        private void LoadOperationData()
        {
            try
            {
                lvOperationInProcess = true;

                richTextDetail.Clear();
                cbTaskID.Items.Clear();

                cbTaskID.Items.Add("ALL");
                cbTaskID.Items.Add("0");

                lvOperation.Items.Clear();
                pauseTip = GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_START_BEAM_PAUSE_TIP");

                pauseMsgDlg.Icon = this.Icon;

                selectedOperationItem = null;
                operationIndexDelta = 0;

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(LoadOperationDataThreadProcSafe));
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
        }

        private void timerOperation_Tick(object source, EventArgs e)
        {
            if (lvOperationInProcess == true)
                return;
            try
            {
                if (lvOperation.SelectedItems.Count > 0)
                {
                    selectedOperationItem = lvOperation.SelectedItems[0];

                    if (lvOperation.TopItem != null)
                    {
                        operationIndexDelta = selectedOperationItem.Index - lvOperation.TopItem.Index;
                    }
                    else
                    {
                        operationIndexDelta = 0;
                    }
                }
                else
                {
                    selectedOperationItem = null;
                    operationIndexDelta = 0;
                }

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(UpdateOperationDataThreadProcSafe));
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
        }
        /// <summary>
        /// add list view item
        /// </summary>
        private void AddListViewItem(GALVEVO.OperationData data)
        {
            ListViewItem item = new ListViewItem(
                new string[] { data.taskID.ToString(),
                               data.operationName, GALVEVO.Helpers.GetOperationTypeString(data.operationType),
                               GALVEVO.Helpers.GetTimeString(data.startTime),
                               GALVEVO.Helpers.GetTimeString(data.endTime),
                               data.userName,GALVEVO.Helpers.GetTaskStatusString(data.taskStatus),
                               "","" }, -1);

            item.Tag = data;
            item.SubItems[0].Tag = data.taskID;
            item.SubItems[3].Tag = data.startTime;
            if (data.endTime == 0)
            {
                item.SubItems[4].Tag = uint.MaxValue;
            }
            else
            {
                item.SubItems[4].Tag = data.endTime;
            }

            addedOperationItems.Add(item);
        }

        private void DisplayDetail(ListViewItem item)
        {
            GALVEVO.OperationData data = (GALVEVO.OperationData)item.Tag;

            String detail = "";

            detail += "Task ID = " + item.SubItems[0].Text + "\n";
            detail += "Operation Name = " + item.SubItems[1].Text + "\n";
            detail += "Operation Type = " + item.SubItems[2].Text + "\n";
            detail += "Start Time = " + item.SubItems[3].Text + "\n";
            detail += "End Time = " + item.SubItems[4].Text + "\n";
            detail += "User = " + item.SubItems[5].Text + "\n";
            detail += "Status = " + item.SubItems[6].Text + "\n";
            if (data != null)
            {
                detail += "Process ID = " + data.processID.ToString() + "\n";
                detail += "Message:\n\t";
                detail += data.message + "\n";
            }
            if (data.taskStatus == TaskStatusPaused)
            {
                detail += string.Format(pauseTip, data.operationName) + "\n";
            }

            richTextDetail.Text = detail;
        }

        private void AddProgressBar(int progress, ListViewItem item)
        {
            ProgressBar progressBar = lvOperation.GetEmbeddedControl(ProgressColumnIndex, item.Index) as ProgressBar;
            if (progressBar == null)
            {
                progressBar = new ProgressBar();
                progressBar.Maximum = 100;
                progressBar.Minimum = 0;
                progressBar.Value = progress;
                lvOperation.AddEmbeddedControl(progressBar, ProgressColumnIndex, item.Index);
            }
            else
            {
                progressBar.Value = progress;
            }
            progressBar.ForeColor = Color.Green;
            progressBar.Style = ProgressBarStyle.Blocks;
        }

        private void RemoveProgressBar(ListViewItem item)
        {
            ProgressBar progressBar = lvOperation.GetEmbeddedControl(ProgressColumnIndex, item.Index) as ProgressBar;
            if (progressBar != null)
            {
                lvOperation.RemoveEmbeddedControl(progressBar);
            }
        }

        private void AddCancelButton(ListViewItem item)
        {
            Button cancelBtn = lvOperation.GetEmbeddedControl(CancelColumnIndex, item.Index) as Button;
            if (cancelBtn == null)
            {
                cancelBtn = new Button();
                cancelBtn.Text = "Cancel";
                cancelBtn.BackColor = SystemColors.Control;
                cancelBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                cancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
                cancelBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                cancelBtn.Tag = item.Index;
                lvOperation.AddEmbeddedControl(cancelBtn, CancelColumnIndex, item.Index);

                cancelBtn.Click += new System.EventHandler(actionBtn_Click);
            }
            else
            {
                cancelBtn.Visible = true;
                cancelBtn.Enabled = true;
            }
        }

        private void RemoveCancelButton(ListViewItem item)
        {
            Button btn = lvOperation.GetEmbeddedControl(CancelColumnIndex, item.Index) as Button;
            if (btn != null)
            {
                if (btn.Enabled == false)
                {
                    cancelRef--;
                    if (cancelRef == 0)
                    {
                        solteroConfig.frontInterval = oldFrontInterval;
                        timerOperation.Interval = solteroConfig.frontInterval * 1000;
                    }
                }
                lvOperation.RemoveEmbeddedControl(btn);
            }
        }

        private void AddResumeButton(ListViewItem item)
        {
            Button resumeBtn = lvOperation.GetEmbeddedControl(ResumeColumnIndex, item.Index) as Button;
            if (resumeBtn == null)
            {
                resumeBtn = new Button();
                resumeBtn.Text = "Resume";
                resumeBtn.BackColor = SystemColors.Control;
                resumeBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                resumeBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
                resumeBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

                resumeBtn.Tag = item.Index;
                lvOperation.AddEmbeddedControl(resumeBtn, ResumeColumnIndex, item.Index);
                resumeBtn.Click += new System.EventHandler(resumeBtn_Click);
            }
        }

        private void RemoveResumeButton(ListViewItem item)
        {
            Button btn = lvOperation.GetEmbeddedControl(ResumeColumnIndex, item.Index) as Button;
            if (btn != null)
            {
                item.ToolTipText = "";
                lvOperation.RemoveEmbeddedControl(btn);
            }
        }

        private void SetAsProjectStyle(ListViewItem item)
        {
            ProgressBar progressBar = lvOperation.GetEmbeddedControl(ProgressColumnIndex, item.Index) as ProgressBar;
            if (progressBar == null)
            {
                progressBar = new ProgressBar();
                lvOperation.AddEmbeddedControl(progressBar, ProgressColumnIndex, item.Index);
            }
            progressBar.MarqueeAnimationSpeed = 30;
            progressBar.Style = ProgressBarStyle.Marquee;
            progressBar.ForeColor = Color.Blue;

            if (cancelRef == 0)
            {
                oldFrontInterval = solteroConfig.frontInterval;
                solteroConfig.frontInterval = configFileMgr.GetSolteroSettings(GALVEVO.GalvevoConstants.strProgressInterval, 1);
                timerOperation.Interval = solteroConfig.frontInterval * 1000;
            }
            cancelRef++;
        }

        private void ShowPauseMessageBox()
        {
            try
            {

                if (pauseMsgDlg.IsDisposed)
                {
                    pauseMsgDlg = new PauseMessageBox();
                }

                taskNameList = "   \n" + taskNameList;
                pauseMsgDlg.Message = string.Format(pauseTip, taskNameList);

                pauseMsgDlg.Show();
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
        }

        private void actionBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                GALVEVO.CancelConfirmDlg dlg = new GALVEVO.CancelConfirmDlg();
                DialogResult result = DialogResult.OK;
                if (ckShowCancelConfirmDlg.Checked)
                {
                    result = dlg.ShowDialog();
                    ckShowCancelConfirmDlg.Checked = dlg.PopupDialog();
                }
                dlg.Dispose();

                if (result == DialogResult.OK)
                {
                    Button cancelBtn = sender as Button;
                    ListViewItem item = lvOperation.SelectedItems[0];
                    int errorCode = 0;
                    string resultMsg = "";
                    string taskID = ((GALVEVO.OperationData)item.Tag).taskID.ToString();

                    resultMsg = GALVEVO.CppWraper.KillTask(taskID, ref errorCode);

                    if (errorCode != (int)rslt_code_t.RSLT_SUCCESS)
                    {
                        string strErrMsg = string.Format(GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_CANCEL_FAILED"), resultMsg);
                        MessageBox.Show(strErrMsg, DTOEM.OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
                    }
                    else
                    {
                        cancelBtn.Enabled = false;

                        Button resumeBtn = lvOperation.GetEmbeddedControl(ResumeColumnIndex, item.Index) as Button;
                        if (resumeBtn != null)
                        {
                            resumeBtn.Enabled = false;
                        }

                        GALVEVO.OperationData operationData = (GALVEVO.OperationData)item.Tag;
                        SetAsProjectStyle(item);

                        GALVEVO.CppWraper.SendMessage("DTPROG", GALVEVO.CppWraper.RF_CANCEL_CLICK, (int)operationData.taskID, IntPtr.Zero);
                        GALVEVO.CppWraper.SendMessage("DTPROG", GALVEVO.CppWraper.RF_RESUME_CLICK, (int)operationData.taskID, IntPtr.Zero);
                    }
                }
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
                string strErrMsg = string.Format(GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_CANCEL_FAILED"), ex.Message);
                MessageBox.Show(strErrMsg, DTOEM.OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
            }
        }

        private void resumeBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                Button resumeBtn = sender as Button;
                ListViewItem item = lvOperation.SelectedItems[0];
                int errorCode = 0;
                string resultMsg = "";
                string taskID = ((GALVEVO.OperationData)item.Tag).taskID.ToString();


                resultMsg = GALVEVO.CppWraper.ResumeTask(taskID, ref errorCode);

                if (errorCode != (int)rslt_code_t.RSLT_SUCCESS)
                {
                    string strErrMsg = string.Format(GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_RESUME_FAILED"), resultMsg);
                    MessageBox.Show(strErrMsg, DTOEM.OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
                }
                else
                {
                    Button cancelBtn = lvOperation.GetEmbeddedControl(CancelColumnIndex, item.Index) as Button;
                    if (cancelBtn != null)
                    {
                        cancelBtn.Enabled = false;
                    }
                    resumeBtn.Enabled = false;

                    GALVEVO.OperationData operationData = (GALVEVO.OperationData)item.Tag;
                    SetAsProjectStyle(item);

                    GALVEVO.CppWraper.SendMessage("DTPROG", GALVEVO.CppWraper.RF_CANCEL_CLICK, (int)operationData.taskID, IntPtr.Zero);
                    GALVEVO.CppWraper.SendMessage("DTPROG", GALVEVO.CppWraper.RF_RESUME_CLICK, (int)operationData.taskID, IntPtr.Zero);

                }
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
                string strErrMsg = string.Format(GALVEVO.CppWraper.RcmgrGetstring("GUI", "STR_GUI_RESUME_FAILED"), ex.Message);
                MessageBox.Show(strErrMsg, DTOEM.OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
            }
        }

        private void DisableCancelBtn(int taskID)
        {
            try
            {
                ListViewItem item = FindListViewItem(lvOperation, taskID.ToString());
                if (item != null)
                {
                    Button cancelBtn = lvOperation.GetEmbeddedControl(CancelColumnIndex, item.Index) as Button;
                    if (cancelBtn == null)
                    {
                        return;
                    }
                    if (cancelBtn.Enabled == false)
                    {
                        return;
                    }
                    cancelBtn.Enabled = false;

                    SetAsProjectStyle(item);
                }
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
        }

        private void DisableResumeBtn(int taskID)
        {
            try
            {
                ListViewItem item = FindListViewItem(lvOperation, taskID.ToString());
                if (item != null)
                {
                    Button resumeBtn = lvOperation.GetEmbeddedControl(ResumeColumnIndex, item.Index) as Button;
                    if (resumeBtn == null)
                    {
                        return;
                    }
                    if (resumeBtn.Enabled == false)
                    {
                        return;
                    }
                    resumeBtn.Enabled = false;

                    SetAsProjectStyle(item);
                }
            }
            catch (System.Exception ex)
            {
                GALVEVO.CppWraper.LogException(ex);
            }
        }

        private void lvOperation_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                ListViewItem item = lvOperation.GetItemAt(e.X, e.Y);
                if (item != null && item.Tag != null)
                {
                    GALVEVO.OperationData operationData = (GALVEVO.OperationData)item.Tag;
                    if (operationData.taskStatus == TaskStatusPaused)
                    {
                        if (tipPause.Tag == null || (uint)tipPause.Tag != operationData.taskID)
                        {
                            tipPause.SetToolTip(lvOperation, string.Format(pauseTip, operationData.operationName));
                            tipPause.Tag = operationData.taskID;
                        }
                    }
                    else
                    {
                        tipPause.SetToolTip(lvOperation, "");
                        tipPause.Tag = null;
                    }
                }
                else
                {
                    tipPause.SetToolTip(lvOperation, "");
                    tipPause.Tag = null;
                }
            }
            catch
            {

            }
        }

        #endregion

        #region Thread

        private delegate void LoadDataCallback();
        private delegate void Callback();

        #endregion

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds every control of the six tabs in TabOrder, with the ranges, items and event
        /// wiring the code relies on. Containers get their design size before their children, so
        /// anchors hold when the form is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();

            // Shared parts.
            this.timerOperation = new Timer(this.components) { Enabled = true };
            this.timerEvent = new Timer(this.components) { Enabled = true };
            this.tp = new ToolTip(this.components);
            this.tipPause = new ToolTip(this.components);
            this.imageListScript = new ImageList(this.components);
            // Blank placeholders: the script tree tells folders (4) from scripts (6) by index.
            for (int i = 0; i < 7; i++)
                this.imageListScript.Images.Add(new Bitmap(16, 16));
            this.folderBrowserDlg = new FolderBrowserDialog();
            this.openFileDlg = new OpenFileDialog { Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*" };
            this.fileBrowserDialog = new OpenFileDialog();
            this.tsmiNewFolder = new ToolStripMenuItem("Folder");
            this.tsmiNewScript = new ToolStripMenuItem("Script");
            this.newToolStripMenuItem = new ToolStripMenuItem("New");
            this.newToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.tsmiNewFolder, this.tsmiNewScript });
            this.tsmiRenameFolder = new ToolStripMenuItem("Rename");
            this.tsmiDeleteFolder = new ToolStripMenuItem("Delete");
            this.cmsFolder = new ContextMenuStrip(this.components);
            this.cmsFolder.Items.AddRange(new ToolStripItem[] { this.newToolStripMenuItem, this.tsmiRenameFolder, this.tsmiDeleteFolder });
            this.tsmiOpen = new ToolStripMenuItem("Open");
            this.tsmiRename = new ToolStripMenuItem("Rename");
            this.tsmiDelete = new ToolStripMenuItem("Delete");
            this.cmsScript = new ContextMenuStrip(this.components);
            this.cmsScript.Items.AddRange(new ToolStripItem[] { this.tsmiOpen, this.tsmiRename, this.tsmiDelete });
            this.tssMessage = new ToolStripStatusLabel { IsLink = true, Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            this.tssMessage_Info = new ToolStripStatusLabel { Text = "F5: Refresh", Visible = false };
            this.statusStripMain = new StatusStrip();
            this.statusStripMain.Items.AddRange(new ToolStripItem[] { this.tssMessage, this.tssMessage_Info });
            this.tabCommand = new TabPage { Text = "Command", Size = new Size(892, 572) };
            this.tabOperations = new TabPage { Text = "Operations", Size = new Size(892, 572) };
            this.tabEvents = new TabPage { Text = "Events", Size = new Size(892, 572) };
            this.tabSetup = new TabPage { Text = "Setup", Size = new Size(892, 572) };
            this.tabLicense = new TabPage { Text = "License", Size = new Size(892, 572) };
            this.tabHelp = new TabPage { Text = "Help", Size = new Size(892, 572) };
            this.tabControl1 = new TabControl { Dock = DockStyle.Fill, Size = new Size(900, 598) };
            this.tabControl1.Controls.AddRange(new Control[] { this.tabCommand, this.tabOperations, this.tabEvents, this.tabSetup, this.tabLicense, this.tabHelp });

            // Command tab.
            this.tsbCommand_Open = new ToolStripButton("Open");
            this.tsbCommand_New = new ToolStripButton("New");
            this.tsbCommand_Save = new ToolStripButton("Save");
            this.tsbCommand_SaveAs = new ToolStripButton("Save As");
            this.tsbCommand_Execute = new ToolStripButton("Execute");
            this.tsbCommand_Help = new ToolStripButton("Help");
            this.toolStripCommand = new ToolStrip();
            this.toolStripCommand.Items.AddRange(new ToolStripItem[] { this.tsbCommand_Open, this.tsbCommand_New, this.tsbCommand_Save, this.tsbCommand_SaveAs, this.tsbCommand_Execute, this.tsbCommand_Help });
            this.tvScript = new TreeView { Dock = DockStyle.Left, Width = 220, ImageList = this.imageListScript, HideSelection = false };
            this.labOperationName = new Label { Text = "Operation name:", Location = new Point(10, 25), AutoSize = true };
            this.textOperationName = new TextBox { Location = new Point(130, 22), Width = 300 };
            this.labOperationType = new Label { Text = "Operation type:", Location = new Point(10, 55), AutoSize = true };
            this.cbOperationType = new ComboBox { Location = new Point(130, 52), Width = 150, DropDownStyle = ComboBoxStyle.DropDownList };
            this.cbOperationType.Items.Add("BEAM");
            this.labLogLevel = new Label { Text = "Log level:", Location = new Point(10, 85), AutoSize = true };
            this.cbCommandLogLevel = new ComboBox { Location = new Point(130, 82), Width = 150, DropDownStyle = ComboBoxStyle.DropDownList };
            this.cbCommandLogLevel.Items.AddRange(new object[] { "Fatal", "Error", "Warning", "Info", "Debug", "Debug_Loud", "Off" });
            this.ckbCheckSize = new CheckBox { Text = "Check size", Location = new Point(130, 112), AutoSize = true };
            this.ckbIncludeADS = new CheckBox { Text = "Include ADS", Location = new Point(260, 112), AutoSize = true };
            this.ckbRestoreACL = new CheckBox { Text = "Restore ACL", Location = new Point(390, 112), AutoSize = true };
            this.labLogPath = new Label { Text = "Transaction log:", Location = new Point(10, 145), AutoSize = true };
            this.textTransactionLogPath = new TextBox { Location = new Point(130, 142), Width = 420 };
            this.btnTransactionLogPath = new Button { Text = "...", Location = new Point(556, 141), Width = 30 };
            this.labReplayLog = new Label { Text = "Replay log:", Location = new Point(10, 175), AutoSize = true };
            this.textReplayLogPath = new TextBox { Location = new Point(130, 172), Width = 420 };
            this.btnReplayLogPath = new Button { Text = "...", Location = new Point(556, 171), Width = 30 };
            this.Source = new DataGridViewTextBoxColumn { HeaderText = "Source", Width = 260 };
            this.SourceBrowser = new DataGridViewButtonColumn { HeaderText = "", Width = 30 };
            this.Target = new DataGridViewTextBoxColumn { HeaderText = "Target", Width = 260 };
            this.TargetBrowser = new DataGridViewButtonColumn { HeaderText = "", Width = 30 };
            this.dgvSourceTargetPaires = new DataGridView { Location = new Point(10, 205), Size = new Size(640, 240), AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
            this.dgvSourceTargetPaires.Columns.AddRange(new DataGridViewColumn[] { this.Source, this.SourceBrowser, this.Target, this.TargetBrowser });
            this.btnAdd = new Button { Text = "Add", Location = new Point(10, 455), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            this.btnDelete = new Button { Text = "Delete", Location = new Point(95, 455), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            this.grpScript = new GroupBox { Text = "Script", Dock = DockStyle.Fill, Size = new Size(662, 490) };
            this.grpScript.Controls.AddRange(new Control[] { this.labOperationName, this.textOperationName, this.labOperationType, this.cbOperationType, this.labLogLevel, this.cbCommandLogLevel, this.ckbCheckSize, this.ckbIncludeADS, this.ckbRestoreACL, this.labLogPath, this.textTransactionLogPath, this.btnTransactionLogPath, this.labReplayLog, this.textReplayLogPath, this.btnReplayLogPath, this.dgvSourceTargetPaires, this.btnAdd, this.btnDelete });
            this.btnNew = new Button { Text = "New", Location = new Point(10, 17) };
            this.btnSave = new Button { Text = "Save", Location = new Point(95, 17) };
            this.btnSaveAs = new Button { Text = "Save As", Location = new Point(180, 17) };
            this.btnExecute = new Button { Text = "Execute", Location = new Point(265, 17) };
            this.btnClose = new Button { Text = "Close", Location = new Point(350, 17) };
            this.groupCommandButtons = new GroupBox { Dock = DockStyle.Bottom, Height = 50 };
            this.groupCommandButtons.Controls.AddRange(new Control[] { this.btnNew, this.btnSave, this.btnSaveAs, this.btnExecute, this.btnClose });
            this.tabCommand.Controls.AddRange(new Control[] { this.grpScript, this.groupCommandButtons, this.tvScript, this.toolStripCommand });

            // Operations tab: the embedded progress bar, Cancel and Resume take columns 6, 7 and 8.
            this.colHOpTaskID = new ColumnHeader { Text = "Task ID", Width = 60 };
            this.colHOpName = new ColumnHeader { Text = "Operation Name", Width = 180 };
            this.colHOpType = new ColumnHeader { Text = "Operation Type", Width = 100 };
            this.colHOpStartTime = new ColumnHeader { Text = "Start Time", Width = 130 };
            this.colHOpEndTime = new ColumnHeader { Text = "End Time", Width = 130 };
            this.colHOpUser = new ColumnHeader { Text = "User", Width = 80 };
            this.colHOpStatus = new ColumnHeader { Text = "Status", Width = 100 };
            this.colHOpCancel = new ColumnHeader { Text = "Cancel", Width = 60 };
            this.colHOpResume = new ColumnHeader { Text = "Resume", Width = 60 };
            this.lvOperation = new ListViewEx { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            this.lvOperation.Columns.AddRange(new ColumnHeader[] { this.colHOpTaskID, this.colHOpName, this.colHOpType, this.colHOpStartTime, this.colHOpEndTime, this.colHOpUser, this.colHOpStatus, this.colHOpCancel, this.colHOpResume });
            this.richTextDetail = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };
            this.splitOperationContainer = new SplitContainer { Orientation = Orientation.Horizontal, Location = new Point(3, 3), Size = new Size(886, 540), SplitterDistance = 360, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
            this.splitOperationContainer.Panel1.Controls.Add(this.lvOperation);
            this.splitOperationContainer.Panel2.Controls.Add(this.richTextDetail);
            this.ckShowCancelConfirmDlg = new CheckBox { Text = "Ask before cancelling a task", Checked = true, Location = new Point(6, 548), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            this.toolStripButton7 = new ToolStripButton();
            this.toolStrip2 = new ToolStrip { Visible = false };
            this.toolStrip2.Items.Add(this.toolStripButton7);
            this.label20 = new Label { Location = new Point(300, 550), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            this.tabOperations.Controls.AddRange(new Control[] { this.splitOperationContainer, this.ckShowCancelConfirmDlg, this.toolStrip2, this.label20 });

            // Events tab: the check boxes' hidden item 0 makes "ALL" index 1; "Info" is level 3.
            this.lblFilterTaskID = new Label { Text = "Task ID:", Location = new Point(10, 22), AutoSize = true };
            this.cbTaskID = new CheckBoxComboBox { Location = new Point(70, 19), Width = 150 };
            this.lblFilterComponents = new Label { Text = "Components:", Location = new Point(240, 22), AutoSize = true };
            this.cbComponents = new CheckBoxComboBox { Location = new Point(330, 19), Width = 180 };
            this.cbComponents.Items.AddRange(new object[] { "ALL", "RSLT", "SYST", "UTIL", "ELOG", "NPIPE", "MSDF", "SOLTERO", "DTCMD", "DTEE", "DTXML", "DTMGR", "DTTASK", "DTMON", "DTSDK", "DTIOF", "DTLIC", "DTSRCM" });
            this.lblFilterLevel = new Label { Text = "Level:", Location = new Point(530, 22), AutoSize = true };
            this.cbDebugLevel = new ComboBox { Location = new Point(580, 19), Width = 110, DropDownStyle = ComboBoxStyle.DropDownList };
            this.cbDebugLevel.Items.AddRange(new object[] { "Fatal", "Error", "Warning", "Info", "Debug", "Debug_Loud" });
            this.btnApplyFilter = new Button { Text = "Apply", Location = new Point(710, 18) };
            this.cbFiltering = new CheckBox { Visible = false };
            this.label30 = new Label { Visible = false };
            this.groupEventFilter = new GroupBox { Text = "Filter", Dock = DockStyle.Top, Height = 52 };
            this.groupEventFilter.Controls.AddRange(new Control[] { this.lblFilterTaskID, this.cbTaskID, this.lblFilterComponents, this.cbComponents, this.lblFilterLevel, this.cbDebugLevel, this.btnApplyFilter, this.cbFiltering, this.label30 });
            this.colHTaskID = new ColumnHeader { Text = "Task ID", Width = 60 };
            this.colHComponent = new ColumnHeader { Text = "Component", Width = 90 };
            this.colHLevel = new ColumnHeader { Text = "Level", Width = 70 };
            this.colHEnterTime = new ColumnHeader { Text = "Enter Time", Width = 130 };
            this.colHMessage = new ColumnHeader { Text = "Message", Width = 500 };
            this.lvEventList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            this.lvEventList.Columns.AddRange(new ColumnHeader[] { this.colHTaskID, this.colHComponent, this.colHLevel, this.colHEnterTime, this.colHMessage });
            this.richTextEventDetail = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true };
            this.splitEventContainer = new SplitContainer { Orientation = Orientation.Horizontal, Location = new Point(3, 55), Size = new Size(886, 490), SplitterDistance = 320, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
            this.splitEventContainer.Panel1.Controls.Add(this.lvEventList);
            this.splitEventContainer.Panel2.Controls.Add(this.richTextEventDetail);
            this.lblEvents = new Label { Text = "Events:", Location = new Point(6, 550), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            this.lblEventNum = new Label { Text = "0", Location = new Point(60, 550), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            this.label8 = new Label { Location = new Point(120, 550), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
            this.tabEvents.Controls.AddRange(new Control[] { this.splitEventContainer, this.groupEventFilter, this.lblEvents, this.lblEventNum, this.label8 });

            // Setup tab: the ranges hold the defaults (30 s, 300 s, 8 MB, port 465 for SSL, 5 tasks, 10000 pairs, 1024).
            this.lblScriptRootPath = new Label { Text = "Script root path:", Location = new Point(10, 25), AutoSize = true };
            this.textScriptRootPath = new TextBox { Location = new Point(170, 22), Width = 200 };
            this.btnScriptRootBrowser = new Button { Text = "...", Location = new Point(376, 21), Width = 30 };
            this.lblFrontInterval = new Label { Text = "Refresh interval (s):", Location = new Point(10, 55), AutoSize = true };
            this.numFrontInterval = new NumericUpDown { Location = new Point(170, 52), Width = 80, Maximum = 3600, Minimum = 1 };
            this.lblBackInterval = new Label { Text = "Background interval (s):", Location = new Point(10, 85), AutoSize = true };
            this.numBackInterval = new NumericUpDown { Location = new Point(170, 82), Width = 80, Maximum = 3600, Minimum = 1 };
            this.groupSOLTERO = new GroupBox { Text = "Product Console", Location = new Point(10, 10), Size = new Size(420, 115) };
            this.groupSOLTERO.Controls.AddRange(new Control[] { this.lblScriptRootPath, this.textScriptRootPath, this.btnScriptRootBrowser, this.lblFrontInterval, this.numFrontInterval, this.lblBackInterval, this.numBackInterval });
            this.lblSMTPServer = new Label { Text = "SMTP server:", Location = new Point(10, 25), AutoSize = true };
            this.textSMTPServer = new TextBox { Location = new Point(150, 22), Width = 150 };
            this.lblSMTPPort = new Label { Text = "Port:", Location = new Point(10, 55), AutoSize = true };
            this.numSMTPPort = new NumericUpDown { Location = new Point(150, 52), Width = 80, Maximum = 65535, Minimum = 1 };
            this.ckSSL = new CheckBox { Text = "SSL", Location = new Point(250, 53), AutoSize = true };
            this.labelEmailID = new Label { Text = "User name:", Location = new Point(10, 85), AutoSize = true };
            this.textEmailID = new TextBox { Location = new Point(150, 82), Width = 150 };
            this.labelPassword = new Label { Text = "Password:", Location = new Point(10, 115), AutoSize = true };
            this.textPassword = new TextBox { Location = new Point(150, 112), Width = 150, PasswordChar = '*' };
            this.lblRecipientEmail = new Label { Text = "Recipient e-mail:", Location = new Point(10, 145), AutoSize = true };
            this.textRecipientEmail = new TextBox { Location = new Point(150, 142), Width = 150 };
            this.btnTest = new Button { Text = "Test", Location = new Point(310, 141) };
            this.groupEmail = new GroupBox { Text = "E-mail", Location = new Point(10, 110), Size = new Size(400, 180) };
            this.groupEmail.Controls.AddRange(new Control[] { this.lblSMTPServer, this.textSMTPServer, this.lblSMTPPort, this.numSMTPPort, this.ckSSL, this.labelEmailID, this.textEmailID, this.labelPassword, this.textPassword, this.lblRecipientEmail, this.textRecipientEmail, this.btnTest });
            this.lblEventLogPath = new Label { Text = "Event log path:", Location = new Point(10, 25), AutoSize = true };
            this.textEventLogPath = new TextBox { Location = new Point(170, 22), Width = 200 };
            this.btnEventLogPath = new Button { Text = "...", Location = new Point(376, 21), Width = 30 };
            this.lblEventLogSize = new Label { Text = "Event log size (MB):", Location = new Point(10, 55), AutoSize = true };
            this.numEvenyLogSize = new NumericUpDown { Location = new Point(170, 52), Width = 80, Maximum = 4096, Minimum = 1 };
            this.lblEventLogLevel = new Label { Text = "Log level:", Location = new Point(10, 85), AutoSize = true };
            this.cbLogLevel = new ComboBox { Location = new Point(170, 82), Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
            this.cbLogLevel.Items.AddRange(new object[] { "Fatal", "Error", "Warning", "Info", "Debug", "Debug_Loud", "Off" });
            this.groupEventMonitor = new GroupBox { Text = "Event Monitor", Location = new Point(10, 135), Size = new Size(420, 300) };
            this.groupEventMonitor.Controls.AddRange(new Control[] { this.lblEventLogPath, this.textEventLogPath, this.btnEventLogPath, this.lblEventLogSize, this.numEvenyLogSize, this.lblEventLogLevel, this.cbLogLevel, this.groupEmail });
            this.lblMaxTaskNum = new Label { Text = "Maximum tasks:", Location = new Point(10, 25), AutoSize = true };
            this.numMaxTaskNum = new NumericUpDown { Location = new Point(200, 22), Width = 80, Maximum = 100, Minimum = 1 };
            this.lblMaxSTPairs = new Label { Text = "Maximum source/target pairs:", Location = new Point(10, 55), AutoSize = true };
            this.numMaxSTPairs = new NumericUpDown { Location = new Point(200, 52), Width = 80, Maximum = 100000, Minimum = 1 };
            this.lblMaxPathLength = new Label { Text = "Maximum path length:", Location = new Point(10, 85), AutoSize = true };
            this.numMaxPathLength = new NumericUpDown { Location = new Point(200, 82), Width = 80, Maximum = 32767, Minimum = 1 };
            this.lblCacheLocation = new Label { Text = "Cache location:", Location = new Point(10, 115), AutoSize = true };
            this.textCacheLocation = new TextBox { Location = new Point(200, 112), Width = 170 };
            this.btnCacheLocation = new Button { Text = "...", Location = new Point(376, 111), Width = 30 };
            this.groupDataTransport = new GroupBox { Text = "Product Data Transport", Location = new Point(440, 10), Size = new Size(420, 145) };
            this.groupDataTransport.Controls.AddRange(new Control[] { this.lblMaxTaskNum, this.numMaxTaskNum, this.lblMaxSTPairs, this.numMaxSTPairs, this.lblMaxPathLength, this.numMaxPathLength, this.lblCacheLocation, this.textCacheLocation, this.btnCacheLocation });
            this.ckAutoCheckSoftware = new CheckBox { Text = "Check for software updates automatically", Location = new Point(450, 170), AutoSize = true };
            this.ckAutoCheckLicense = new CheckBox { Text = "Check the license automatically", Location = new Point(450, 195), AutoSize = true };
            this.btnSaveSetup = new Button { Text = "Save", Location = new Point(620, 410) };
            this.btnReset = new Button { Text = "Reset", Location = new Point(700, 410) };
            this.btnCancel = new Button { Text = "Cancel", Location = new Point(780, 410) };
            this.tabSetup.Controls.AddRange(new Control[] { this.groupSOLTERO, this.groupEventMonitor, this.groupDataTransport, this.ckAutoCheckSoftware, this.ckAutoCheckLicense, this.btnSaveSetup, this.btnReset, this.btnCancel });

            // License tab: four key boxes of five characters; longer text is spread by txtSplit_TextChanged.
            this.lblLicenseStatus = new Label { Text = "License status", Location = new Point(10, 10), AutoSize = true, Font = new Font(this.Font, FontStyle.Bold) };
            this.labelLicenseWarning = new Label { Location = new Point(10, 35), Size = new Size(840, 40), ForeColor = Color.DarkRed };
            this.lblExpirationDate = new Label { Location = new Point(10, 35), Size = new Size(840, 40) };
            this.panelLicenseInformation = new Panel { Dock = DockStyle.Top, Height = 85 };
            this.panelLicenseInformation.Controls.AddRange(new Control[] { this.lblLicenseStatus, this.labelLicenseWarning, this.lblExpirationDate });
            this.txtSplit1 = new TextBox { Location = new Point(0, 3), Width = 60 };
            this.lblKeyDash1 = new Label { Text = "-", Location = new Point(62, 6), Width = 10 };
            this.txtSplit2 = new TextBox { Location = new Point(74, 3), Width = 60 };
            this.lblKeyDash2 = new Label { Text = "-", Location = new Point(136, 6), Width = 10 };
            this.txtSplit3 = new TextBox { Location = new Point(148, 3), Width = 60 };
            this.lblKeyDash3 = new Label { Text = "-", Location = new Point(210, 6), Width = 10 };
            this.txtSplit4 = new TextBox { Location = new Point(222, 3), Width = 60 };
            this.pnlSplit = new Panel { Location = new Point(10, 55), Size = new Size(290, 28) };
            this.pnlSplit.Controls.AddRange(new Control[] { this.txtSplit1, this.lblKeyDash1, this.txtSplit2, this.lblKeyDash2, this.txtSplit3, this.lblKeyDash3, this.txtSplit4 });
            this.lblLicenseKey = new Label { Text = "License key", Location = new Point(10, 5), AutoSize = true, Font = new Font(this.Font, FontStyle.Bold) };
            this.lblLicenseKeyHint = new Label { Text = "Enter the license key you received, then click Activate.", Location = new Point(10, 30), AutoSize = true };
            this.btnRefreshLicense = new Button { Text = "Activate", Location = new Point(310, 56) };
            this.lblActivateAdminNote = new Label { Text = "Activating needs administrator rights.", Location = new Point(10, 92), AutoSize = true };
            this.panelContract = new Panel { Dock = DockStyle.Top, Height = 120 };
            this.panelContract.Controls.AddRange(new Control[] { this.lblLicenseKey, this.lblLicenseKeyHint, this.pnlSplit, this.btnRefreshLicense, this.lblActivateAdminNote });
            this.lblAccountInfo = new Label { Text = "Manage your licenses and downloads in your account:", Location = new Point(10, 25), AutoSize = true };
            this.lklblLogonMyAcct = new LinkLabel { Text = "My account", Location = new Point(10, 50), AutoSize = true };
            this.btnLogonAcctHelp = new Button { Text = "?", Location = new Point(110, 45), Width = 25 };
            this.label29 = new Label { Location = new Point(150, 50), AutoSize = true };
            this.grpWebLink = new GroupBox { Text = "Account", Location = new Point(10, 5), Size = new Size(500, 85) };
            this.grpWebLink.Controls.AddRange(new Control[] { this.lblAccountInfo, this.lklblLogonMyAcct, this.btnLogonAcctHelp, this.label29 });
            this.panelWebLink = new Panel { Dock = DockStyle.Top, Height = 100 };
            this.panelWebLink.Controls.Add(this.grpWebLink);
            this.tabLicense.Controls.AddRange(new Control[] { this.panelWebLink, this.panelContract, this.panelLicenseInformation });

            // Help tab: Send stays disabled until a reference number is entered.
            this.linkLabelHelp = new LinkLabel { Text = "User guide", Location = new Point(20, 20), AutoSize = true };
            this.textSendLogsHelp = new TextBox { Text = "Enter the reference number you were given by support, then click Send to send the logs.", Location = new Point(10, 20), Size = new Size(480, 40), Multiline = true, ReadOnly = true, BorderStyle = BorderStyle.None };
            this.textReferenceNum = new TextBox { Location = new Point(10, 70), Width = 200 };
            this.btnSend = new Button { Text = "Send", Location = new Point(220, 68), Enabled = false };
            this.groupSendLogs = new GroupBox { Text = "Send logs", Location = new Point(20, 55), Size = new Size(500, 110) };
            this.groupSendLogs.Controls.AddRange(new Control[] { this.textSendLogsHelp, this.textReferenceNum, this.btnSend });
            this.btnAbout = new Button { Text = "About...", Location = new Point(20, 185) };
            this.tabHelp.Controls.AddRange(new Control[] { this.linkLabelHelp, this.groupSendLogs, this.btnAbout });

            // Event wiring.
            // Mono runs an Invoke made during Load on the calling thread (the window has no handle
            // yet), so the start-up loads, whose workers Invoke, begin once the form is shown.
            this.Shown += new EventHandler(this.MainFrame_Shown);
            this.KeyUp += new KeyEventHandler(this.MainFrame_KeyUp);
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            this.tabControl1.TabIndexChanged += new EventHandler(this.tabControl1_TabIndexChanged);
            this.tssMessage.Click += new EventHandler(this.tssMessage_Click);
            this.timerOperation.Tick += new EventHandler(this.timerOperation_Tick);
            this.timerEvent.Tick += new EventHandler(this.timerEvent_Tick);
            this.cmsFolder.Opening += new System.ComponentModel.CancelEventHandler(this.cmsFolder_Opening);
            this.tsmiNewFolder.Click += new EventHandler(this.tsmiNewFolder_Click);
            this.tsmiNewScript.Click += new EventHandler(this.tsmiNewScript_Click);
            this.tsmiRenameFolder.Click += new EventHandler(this.Rename_Click);
            this.tsmiDeleteFolder.Click += new EventHandler(this.tsmiDeleteFolder_Click);
            this.tsmiOpen.Click += new EventHandler(this.tsmiOpen_Click);
            this.tsmiRename.Click += new EventHandler(this.Rename_Click);
            this.tsmiDelete.Click += new EventHandler(this.tsmiDelete_Click);
            this.tsbCommand_Open.Click += new EventHandler(this.tsbCommand_Open_Click);
            this.tsbCommand_New.Click += new EventHandler(this.tsbCommand_New_Click);
            this.tsbCommand_Save.Click += new EventHandler(this.tsbCommand_Save_Click);
            this.tsbCommand_SaveAs.Click += new EventHandler(this.tsbCommand_SaveAs_Click);
            this.tsbCommand_Execute.Click += new EventHandler(this.tsbCommand_Execute_Click);
            this.tvScript.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.tvScript_NodeMouseClick);
            this.tvScript.AfterLabelEdit += new NodeLabelEditEventHandler(this.tvScript_AfterLabelEdit);
            this.textOperationName.TextChanged += new EventHandler(this.textOperationName_TextChanged);
            // A choice from a DropDownList's list raises no TextChanged on Mono: SelectedIndexChanged takes it to the same handler.
            this.cbOperationType.TextChanged += new EventHandler(this.cbOperationType_TextChanged);
            this.cbOperationType.SelectedIndexChanged += new EventHandler(this.cbOperationType_TextChanged);
            this.cbOperationType.SelectedIndexChanged += new EventHandler(this.cbOperationType_SelectedIndexChanged);
            this.cbCommandLogLevel.TextChanged += new EventHandler(this.cbCommandLogLevel_TextChanged);
            this.cbCommandLogLevel.SelectedIndexChanged += new EventHandler(this.cbCommandLogLevel_TextChanged);
            this.ckbCheckSize.CheckedChanged += new EventHandler(this.ckbCheckSize_CheckedChanged);
            this.ckbIncludeADS.CheckedChanged += new EventHandler(this.ckbIncludeADS_CheckedChanged);
            this.ckbRestoreACL.CheckedChanged += new EventHandler(this.ckbRestoreACL_CheckedChanged);
            this.textTransactionLogPath.TextChanged += new EventHandler(this.textTransactionLogPath_TextChanged);
            this.btnTransactionLogPath.Click += new EventHandler(this.btnTransactionLogPath_Click);
            this.textReplayLogPath.TextChanged += new EventHandler(this.textReplayLogPath_TextChanged);
            this.btnReplayLogPath.Click += new EventHandler(this.btnReplayLogPath_Click);
            this.dgvSourceTargetPaires.CellClick += new DataGridViewCellEventHandler(this.dgvSourceTargetPaires_CellClick);
            this.dgvSourceTargetPaires.CellValueChanged += new DataGridViewCellEventHandler(this.dgvSourceTargetPaires_CellValueChanged);
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnNew.Click += new EventHandler(this.btnNew_Click);
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.btnSaveAs.Click += new EventHandler(this.btnSaveAs_Click);
            this.btnExecute.Click += new EventHandler(this.btnExecute_Click);
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.lvOperation.DoubleClick += new EventHandler(this.lvOperation_DoubleClick);
            this.lvOperation.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.lvOperation_ItemSelectionChanged);
            this.lvOperation.ColumnClick += new ColumnClickEventHandler(this.lvOperation_ColumnClick);
            this.lvOperation.MouseMove += new MouseEventHandler(this.lvOperation_MouseMove);
            this.cbTaskID.CheckBoxCheckedChanged += new EventHandler(this.cbTaskID_CheckBoxCheckedChanged);
            this.cbComponents.CheckBoxCheckedChanged += new EventHandler(this.cbComponents_CheckBoxCheckedChanged);
            this.cbDebugLevel.SelectedIndexChanged += new EventHandler(this.cbDebugLevel_SelectedIndexChanged);
            this.btnApplyFilter.Click += new EventHandler(this.btnApplyFilter_Click);
            this.lvEventList.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.lvEventList_ItemSelectionChanged);
            this.lvEventList.ColumnClick += new ColumnClickEventHandler(this.lvEventList_ColumnClick);
            this.textScriptRootPath.TextChanged += new EventHandler(this.textScriptRootPath_TextChanged);
            this.btnScriptRootBrowser.Click += new EventHandler(this.btnScriptRootBrowser_Click);
            this.numFrontInterval.ValueChanged += new EventHandler(this.numFrontInterval_ValueChanged);
            this.numBackInterval.ValueChanged += new EventHandler(this.numBackInterval_ValueChanged);
            this.textEventLogPath.TextChanged += new EventHandler(this.textEventLogPath_TextChanged);
            this.btnEventLogPath.Click += new EventHandler(this.btnEventLogPath_Click);
            this.numEvenyLogSize.ValueChanged += new EventHandler(this.numEvenyLogSize_ValueChanged);
            this.cbLogLevel.TextChanged += new EventHandler(this.cbLogLevel_TextChanged);
            this.cbLogLevel.SelectedIndexChanged += new EventHandler(this.cbLogLevel_TextChanged);
            this.textSMTPServer.TextChanged += new EventHandler(this.textSMTPServer_TextChanged);
            this.numSMTPPort.ValueChanged += new EventHandler(this.numSMTPPort_ValueChanged);
            this.ckSSL.CheckedChanged += new EventHandler(this.ckSSL_CheckedChanged);
            this.textEmailID.TextChanged += new EventHandler(this.textEmailID_TextChanged);
            this.textPassword.TextChanged += new EventHandler(this.textPassword_TextChanged);
            this.textRecipientEmail.TextChanged += new EventHandler(this.textRecipientEmail_TextChanged);
            this.btnTest.Click += new EventHandler(this.btnTest_Click);
            this.numMaxTaskNum.ValueChanged += new EventHandler(this.numMaxTaskNum_ValueChanged);
            this.numMaxSTPairs.ValueChanged += new EventHandler(this.numMaxSTPairs_ValueChanged);
            this.numMaxPathLength.ValueChanged += new EventHandler(this.numMaxPathLength_ValueChanged);
            this.btnCacheLocation.Click += new EventHandler(this.btnCacheLocation_Click);
            this.ckAutoCheckSoftware.CheckedChanged += new EventHandler(this.ckAutoCheckSoftware_CheckedChanged);
            this.ckAutoCheckLicense.CheckedChanged += new EventHandler(this.ckAutoCheckLicense_CheckedChanged);
            this.btnSaveSetup.Click += new EventHandler(this.btnSaveSetup_Click);
            this.btnReset.Click += new EventHandler(this.btnReset_Click);
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.txtSplit1.TextChanged += new EventHandler(this.txtSplit_TextChanged);
            this.txtSplit2.TextChanged += new EventHandler(this.txtSplit_TextChanged);
            this.txtSplit3.TextChanged += new EventHandler(this.txtSplit_TextChanged);
            this.txtSplit4.TextChanged += new EventHandler(this.txtSplit_TextChanged);
            this.txtSplit1.KeyUp += new KeyEventHandler(this.txtSplit1_KeyUp);
            this.txtSplit2.KeyUp += new KeyEventHandler(this.txtSplit2_KeyUp);
            this.txtSplit3.KeyUp += new KeyEventHandler(this.txtSplit3_KeyUp);
            this.txtSplit4.KeyUp += new KeyEventHandler(this.txtSplit4_KeyUp);
            this.btnRefreshLicense.Click += new EventHandler(this.btnRefreshLicense_Click);
            this.lklblLogonMyAcct.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lklblLogonMyAcct_LinkClicked);
            this.btnLogonAcctHelp.Click += new EventHandler(this.btnLogonAcctHelp_Click);
            this.linkLabelHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelHelp_LinkClicked);
            this.textReferenceNum.TextChanged += new EventHandler(this.textReferenceNum_TextChanged);
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            this.btnAbout.Click += new EventHandler(this.btnAbout_Click);

            // Form.
            this.ClientSize = new Size(900, 620);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.statusStripMain);
            this.KeyPreview = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Product Console";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
