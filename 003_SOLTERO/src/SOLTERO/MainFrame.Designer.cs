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
            if (licenseStatus == GALVEVO.LicStatus.LIC_VALID)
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
                else if (licenseStatus == GALVEVO.LicStatus.LIC_VALID)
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
            if (licenseStatus == GALVEVO.LicStatus.LIC_VALID)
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

        private const uint TaskStatusPaused = 3;
        private const uint TaskStatusProcessing = 4;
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
                    LoadDataCallback delegateFindOperationData = new LoadDataCallback(FindOperationData);
                    this.Invoke(delegateFindOperationData);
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
                    LoadDataCallback delegateUpdateOperationData = new LoadDataCallback(UpdateOperationData);
                    this.Invoke(delegateUpdateOperationData);
                    LoadDataCallback delegateLoadDataCallback = new LoadDataCallback(InsertOperationData);
                    this.Invoke(delegateLoadDataCallback);
                    LoadDataCallback delegateLoadDataCallback2 = new LoadDataCallback(SetOperationListViewFocuse);
                    this.Invoke(delegateLoadDataCallback2);

                    if (taskNameList.Length > 0)
                    {
                        Callback delegateShowMsgBox = new Callback(ShowPauseMessageBox);
                        this.Invoke(delegateShowMsgBox);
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
                    ListViewItem temp = lvOperation.Items.Insert(0, item);
                    temp.UseItemStyleForSubItems = false;
                    if (operationData.operationType != OperationTypeBatch)
                    {
                        if (operationData.taskStatus == TaskStatusProcessing)
                        {
                            AddProgressBar(operationData.progress, temp);
                        }
                        else
                        {
                            temp.SubItems[6].BackColor = GALVEVO.Helpers.GetTaskStatusColor(operationData.taskStatus);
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
                        timerOperation.Interval = (int)solteroConfig.frontInterval * 1000;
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
                timerOperation.Interval = (int)solteroConfig.frontInterval * 1000;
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

                if (result == DialogResult.OK)
                {
                    Button cancelBtn = sender as Button;
                    ListViewItem item = lvOperation.SelectedItems[0];
                    int errorCode = 0;
                    string resultMsg = "";
                    string taskID = ((GALVEVO.OperationData)item.Tag).taskID.ToString();

                    resultMsg = GALVEVO.CppWraper.KillTask(taskID, ref errorCode);

                    if (errorCode != 0)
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

                if (errorCode != 0)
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
    }
}
