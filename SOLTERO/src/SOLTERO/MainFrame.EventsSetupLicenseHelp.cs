/*
 * Runs the main form's event log, setup, licence and help pages. The event list is filled by
 * thread pool workers that fetch EventData through CppWraper.GetEventDatas, turn it into
 * ListViewItems in the shared eventItems list, and hand that list to the UI thread with
 * Invoke(InsertEventData) and Invoke(SetFocuse). The apply button and the timer both start these
 * workers; bEventsInProgrssing lets one run at a time, and bApplyed keeps the timer idle until the
 * first full load ends. Setup controls write each change into configFileMgr once bSetupPageInit is
 * true. SetupPageInit reloads the controls from the config and copies them into backupData, which
 * Cancel writes back; Save, Test, Reset and Cancel each finish with SaveXml and UpdateDcttConfig.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using GALVEVO;
using DTOEM;
using SOLTERO;

namespace SOLTERO
{
    public partial class MainFrame : Form
    {
        #region LogFrame Events
        /// <summary>
        /// Keeps "ALL" apart from the other task IDs. Checking ALL clears every selection and then
        /// checks item 1. Checking any other item unchecks item 1. Unchecking an item changes
        /// nothing.
        /// </summary>
        private void cbTaskID_CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // Setting Checked below raises this event again for the changed item. The flag makes
            // those nested calls return at once, so they cannot undo the selection being built.
            if (bCBTaskIDInProgrssing)
                return;

            bCBTaskIDInProgrssing = true;

            CheckBoxComboBoxItem target = (CheckBoxComboBoxItem)sender;
            if (target.Checked)
            {
                // The compare is exact and case-sensitive, so only an item whose text is exactly
                // "ALL" takes this branch.
                if (target.Text == "ALL")
                {
                    cbTaskID.ClearSelection();

                    // After ClearSelection, item 1 is checked again if it is unchecked, so the box
                    // ends with that one item checked.
                    if (!cbTaskID.CheckBoxItems[1].Checked)
                        cbTaskID.CheckBoxItems[1].Checked = true;
                }
                else
                {
                    if (cbTaskID.CheckBoxItems[1].Checked)
                        cbTaskID.CheckBoxItems[1].Checked = false;
                }
            }

            bCBTaskIDInProgrssing = false;
        }

        /// <summary>
        /// Applies the same rule as the task ID handler, to the component box. Here item 1's
        /// Checked is assigned without first being tested, so the assignment also runs when the
        /// value is already the same.
        /// </summary>
        private void cbComponents_CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            if (bcbComponentsInProgrssing)
                return;

            // Guards against the nested events that the Checked assignments below raise.
            bcbComponentsInProgrssing = true;

            CheckBoxComboBoxItem target = (CheckBoxComboBoxItem)sender;
            if (target.Checked)
            {
                if (target.Text == "ALL")
                {
                    cbComponents.ClearSelection();

                    cbComponents.CheckBoxItems[1].Checked = true;
                }
                else
                {
                    cbComponents.CheckBoxItems[1].Checked = false;
                }
            }
            bcbComponentsInProgrssing = false;
        }

        /// <summary>
        /// Only the event for the newly selected item fills the detail pane. The deselect event for
        /// the previous item is ignored, so the pane keeps its text until another item is selected.
        /// </summary>
        private void lvEventList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected)
                DisplayEventDetail(e.Item);
        }

        /// <summary>
        /// Clicking the column already being sorted flips between ascending and descending.
        /// Clicking another column makes it the sort column, in ascending order. For example,
        /// clicking column 2 twice sorts it ascending, then descending.
        /// </summary>
        private void lvEventList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.

            if (e.Column == lvwEventColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwEventColumnSorter.Order == SortOrder.Ascending)
                {
                    lvwEventColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    lvwEventColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwEventColumnSorter.SortColumn = e.Column;
                lvwEventColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            lvEventList.Sort();

            // Runs after Sort, so the header marker shows the order that was just applied.
            lvEventList.SetSortIcon(e.Column, lvwEventColumnSorter.Order);
        }

        /// <summary>
        /// Changing the level only reveals the apply button. The list is not reloaded until that
        /// button is clicked.
        /// </summary>
        private void cbDebugLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnApplyFilter.Visible = true;
        }

        /// <summary>
        /// Rebuilds the XML filter from the three boxes and queues a full reload. A click while a
        /// fetch is running only shows a message.
        /// </summary>
        private void btnApplyFilter_Click(object sender, EventArgs e)
        {
            if (bEventsInProgrssing)
            {
                MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_FETCH_EVENT_INPROGRESS"));
                return;
            }

            try
            {
                // The list, the detail pane and the count are cleared before the worker starts,
                // because the worker appends its rows and would otherwise add them after the old
                // ones.
                lvEventList.Items.Clear();
                richTextEventDetail.Clear();
                lblEventNum.Text = "0";

                string taskid = cbTaskID.Text;
                // Spaces are removed, so a text such as "3, 5" is stored as "3,5".
                taskid = taskid.Replace(" ", "");
                xmlFilter.SetValue("taskid", taskid);
                // The component text is upper-cased and stripped of spaces. The debug level is
                // only upper-cased.
                string component = cbComponents.Text.ToUpper();
                component = component.Replace(" ", "");
                xmlFilter.SetValue("component", component);
                xmlFilter.SetValue("debugLevel", cbDebugLevel.Text.ToUpper());

                // The worker reads eventFilter, so it must be set before the work item is queued.
                eventFilter = xmlFilter.GetXmlString();

                // With no saved selection and a zero offset, SetFocuse selects the top row of the
                // new list instead of restoring an earlier position.
                selectedEventItem = null;
                indexDelta = 0;

                // The worker runs on the thread pool, so this method returns before any rows
                // arrive.
                ThreadPool.QueueUserWorkItem(new WaitCallback(LoadEventDataThreadProcSafe));
            }
            catch (Exception ex)
            {
                CppWraper.LogException(ex);
            }

            if (lvEventList.Items.Count > 0)
            {
                if (lvEventList.SelectedItems.Count > 0)
                    DisplayEventDetail(lvEventList.SelectedItems[0]);
                else
                    DisplayEventDetail(lvEventList.Items[0]);
            }
        }
        #endregion

        #region Setup Events
        /// <summary>
        /// The folder dialog opens at the folder taken from the current text when that folder is
        /// not empty. An empty result from GetPath leaves the text as it was.
        /// </summary>
        private void btnScriptRootBrowser_Click(object sender, EventArgs e)
        {
            String defaltPath = Helpers.GetFolder(textScriptRootPath.Text);
            if (defaltPath.Length > 0)
                folderBrowserDlg.SelectedPath = defaltPath;

            String path = GetPath();
            if (path.Length > 0)
                textScriptRootPath.Text = path;
        }

        private void textScriptRootPath_TextChanged(object sender, EventArgs e)
        {
            // bSetupPageInit is false while SetupPageInit fills the controls, so loading values
            // does not write them straight back, nor lets the SSL box replace the stored port.
            if (bSetupPageInit)
                configFileMgr.SetSolteroSettings(GalvevoConstants.strScriptRootPath, textScriptRootPath.Text);
        }

        private void numFrontInterval_ValueChanged(object sender, EventArgs e)
        {
            // The decimal value is cast to int, which drops any fraction before it is stored.
            if (bSetupPageInit)
                configFileMgr.SetSolteroSettings(GalvevoConstants.strFrontInterval, (int)numFrontInterval.Value);
        }

        private void numBackInterval_ValueChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetSolteroSettings(GalvevoConstants.strBackInterval, (int)numBackInterval.Value);
        }

        private void btnEventLogPath_Click(object sender, EventArgs e)
        {
            // Same browse pattern as the script root, for the event log folder.
            String defaltPath = Helpers.GetFolder(textEventLogPath.Text);
            if (defaltPath.Length > 0)
                folderBrowserDlg.SelectedPath = defaltPath;

            String path = GetPath();
            if (path.Length > 0)
                textEventLogPath.Text = path;
        }

        private void textEventLogPath_TextChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetEventLogSettings(GalvevoConstants.strEventLogPath, textEventLogPath.Text);
        }

        private void numEvenyLogSize_ValueChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetEventLogSettings(GalvevoConstants.strEventLogSize, (int)numEvenyLogSize.Value);
        }

        private void cbLogLevel_TextChanged(object sender, EventArgs e)
        {
            // TextChanged fires for both picking and typing, so the level is stored as its
            // displayed text.
            if (bSetupPageInit)
                configFileMgr.SetEventLogSettings(GalvevoConstants.strDebugLevel, cbLogLevel.Text);
        }

        private void textSMTPServer_TextChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetEventLogSettings(GalvevoConstants.strSMTPServer, textSMTPServer.Text);
        }

        private void numSMTPPort_ValueChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetEventLogSettings(GalvevoConstants.strSMTPPort, (int)numSMTPPort.Value);
        }

        /// <summary>
        /// Stores the SSL flag, then sets the port to 465 when checked or 25 when unchecked. That
        /// assignment raises numSMTPPort_ValueChanged, which stores the new port too, because the
        /// flag is still true.
        /// </summary>
        private void ckSSL_CheckedChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
            {
                configFileMgr.SetEventLogSettings(GalvevoConstants.strSSL, ckSSL.Checked);
                if (ckSSL.Checked)
                    numSMTPPort.Value = 465;
                else
                    numSMTPPort.Value = 25;
            }
        }

        /// <summary>
        /// Saves the config, runs UpdateDcttConfig and calls SaveParameters before sending, so the
        /// test mail uses the settings now on screen and those settings become the point Cancel
        /// returns to.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                configFileMgr.SaveXml();
                UpdateDcttConfig();
                SaveParameters();

                int rs = CppWraper.SendEmail("Test Mail", "This is for testing SMTP mail setting");
                // A return of 0 counts as sent. Any other value shows the failure text. An
                // exception shows the error text with its message.
                if (rs == 0)
                {
                    MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_SEND_MAIL_SUCCESS"));
                }
                else
                {
                    MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_SEND_MAIL_FAILED"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_SEND_MAIL_ERROR"), ex.Message));
            }
        }

        private void textEmailID_TextChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetEventLogSettings(GalvevoConstants.strEmailID, textEmailID.Text);
        }

        private void textPassword_TextChanged(object sender, EventArgs e)
        {
            // The password goes through the encrypting setter. SetupPageInit reads it back with
            // GetEventLogDecriptSettings.
            if (bSetupPageInit)
                configFileMgr.SetEventLogEncriptSettings(GalvevoConstants.strPassword, textPassword.Text);
        }

        private void textRecipientEmail_TextChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetEventLogSettings(GalvevoConstants.strRecipientEmail, textRecipientEmail.Text);
        }

        private void numMaxTaskNum_ValueChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetDataTransportSettings(GalvevoConstants.strMaxTaskNum, (int)numMaxTaskNum.Value);
        }

        private void numMaxSTPairs_ValueChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetDataTransportSettings(GalvevoConstants.strMaxSourceTargetPairs, (int)numMaxSTPairs.Value);
        }

        private void numMaxPathLength_ValueChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetDataTransportSettings(GalvevoConstants.strMaxPathLength, (int)numMaxPathLength.Value);
        }

        private void btnCacheLocation_Click(object sender, EventArgs e)
        {
            // Same browse pattern as the other folders. Only the text changes here; the registry
            // and config get the value when Save runs.
            String defaltPath = Helpers.GetFolder(textCacheLocation.Text);
            if (defaltPath.Length > 0)
                folderBrowserDlg.SelectedPath = defaltPath;

            String path = GetPath();
            if (path.Length > 0)
                textCacheLocation.Text = path;
        }

        private void numPageSize_ValueChanged(object sender, EventArgs e)
        {
        }

        private void ckAutoCheckSoftware_CheckedChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetOtherSettings(GalvevoConstants.strAutoCheckSoftware, ckAutoCheckSoftware.Checked);
        }

        private void ckAutoCheckLicense_CheckedChanged(object sender, EventArgs e)
        {
            if (bSetupPageInit)
                configFileMgr.SetOtherSettings(GalvevoConstants.strAutoCheckLicense, ckAutoCheckLicense.Checked);
        }

        /// <summary>
        /// Requires administrative rights and an existing script root folder. It then writes the
        /// cache location to the registry and the config, saves, runs UpdateDcttConfig, and calls
        /// SaveParameters so the saved values become the Cancel point.
        /// </summary>
        private void btnSaveSetup_Click(object sender, EventArgs e)
        {
            if (!Helpers.HasAdministrativeRight())
            {
                String strAppName = OEMConstants.VERS_PRODUCTNAME_SHORT_STR;
                MessageBox.Show(String.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_ADMINISTRATOR_PRIVILEGE_SETUP"), strAppName, strAppName), strAppName);
                return;
            }

            // Only the script root folder is checked for existence. The other paths are saved as
            // typed.
            if (!Directory.Exists(textScriptRootPath.Text))
            {
                MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_NO_SCRIPT_ROOT"));
                return;
            }

            // SetCacheLocation writes under Registry.LocalMachine, and also creates the key when
            // it is absent.
            SetCacheLocation(textCacheLocation.Text);
            configFileMgr.SetDataTransportSettings(GalvevoConstants.strCacheLocation, textCacheLocation.Text);

            configFileMgr.SaveXml();
            UpdateDcttConfig();

            SaveParameters();
        }

        /// <summary>
        /// After the admin check and a Yes answer, writes defaultData into the config, reloads the
        /// controls from it, and saves.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {
            if (!Helpers.HasAdministrativeRight())
            {
                String strAppName = OEMConstants.VERS_PRODUCTNAME_SHORT_STR;
                MessageBox.Show(String.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_ADMINISTRATOR_PRIVILEGE_SETUP"), strAppName, strAppName), strAppName);
                return;
            }

            if (DialogResult.Yes == MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_RESET_SETTING_WARNING"),
                        OEMConstants.VERS_PRODUCTNAME_SHORT_STR, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
            {
                // Reset must run first. SetupPageInit reads the controls back from the config, so
                // this order makes the form show the defaults, and SaveParameters inside it makes
                // them the new Cancel point.
                Reset();
                SetupPageInit();

                configFileMgr.SaveXml();
                UpdateDcttConfig();
            }
        }

        /// <summary>
        /// Writes backupData back into the config, reloads the controls and saves. backupData is
        /// the snapshot taken by the last SetupPageInit, Save or Test.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // RestoreParameters also writes the saved cache location to the registry.
            RestoreParameters(ref this.backupData);
            SetupPageInit();

            configFileMgr.SaveXml();
            UpdateDcttConfig();
        }
        #endregion

        #region License Events
        private void lklblLogonMyAcct_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenWebsite(OEMConstants.VERS_COMPANYLINK_STR);
        }

        /// <summary>
        /// Needs admin rights. On any result other than RSLT_SUCCESS a dialog is shown and the form is
        /// left unchanged. On success it refreshes the licence info, the form and the links.
        /// </summary>
        private void btnRefreshLicense_Click(object sender, EventArgs e)
        {
            if (!Helpers.HasAdministrativeRight())
            {
                String strAppName = OEMConstants.VERS_PRODUCTNAME_SHORT_STR;
                String msg = String.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_ADMINISTRATOR_PRIVILEGE_LICENSE"), strAppName, strAppName);
                MessageBox.Show(msg, strAppName);
                return;
            }

            // The integer returned by MakeActiveKey is cast to rslt_code_t. That same code is
            // compared with RSLT_SUCCESS and, on failure, passed to ShowLicenseErrorDlg.
            rslt_code_t rslt = (rslt_code_t)CppWraper.MakeActiveKey(contractID);
            if (rslt != rslt_code_t.RSLT_SUCCESS)
            {
                ShowLicenseErrorDlg(rslt);
                return;
            }

            // Licence info is reloaded first. ResetForm, EnableLink and CheckLicenseAndUpdate then
            // run in that order.
            GetLicenseInfo();

            ResetForm();
            EnableLink(contractID);

            CheckLicenseAndUpdate();
        }

        private void btnLogonAcctHelp_Click(object sender, EventArgs e)
        {
            MessageBox.Show(strLogonAcctHelp, OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
        }
        #endregion

        #region Main Events
        /// <summary>
        /// Opens the local help file when it exists. Otherwise it opens the company link.
        /// </summary>
        private void linkLabelHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (File.Exists(helpFilePath))
            {
                Help.ShowHelp(this, helpFilePath);
            }
            else
            {
                OpenWebsite(OEMConstants.VERS_COMPANYLINK_STR);
            }
        }

        /// <summary>
        /// Send is enabled whenever the reference text is not empty. A text of only spaces also
        /// counts, so " " enables it.
        /// </summary>
        private void textReferenceNum_TextChanged(object sender, EventArgs e)
        {
            if (textReferenceNum.Text.Length > 0)
            {
                btnSend.Enabled = true;
            }
            else
            {
                btnSend.Enabled = false;
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                // Uses the same rule as the test mail: 0 is success, any other value is failure,
                // and an exception shows its message.
                int rs = CppWraper.SendHome(textReferenceNum.Text);
                if (rs == 0)
                {
                    MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_SEND_HOME_SUCCESS"));
                }
                else
                {
                    MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_SEND_HOME_FAILED"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_SEND_HOME_ERROR"), ex.Message));
            }
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            // ShowDialog is modal, so the main form waits until the About box is closed.
            new About().ShowDialog();
        }
        #endregion

        #region Data
        /// <summary>
        /// Sets up the initial filter state. A new XML filter is created with taskid ALL, component
        /// ALL and debugLevel INFO. The list is cleared, item 1 is checked in both boxes, and level
        /// index 3 is chosen.
        /// </summary>
        private void LoadEventData()
        {
            xmlFilter = new XmlFileMgr();
            xmlFilter.RootName = "filter";
            xmlFilter.LoadXml();
            xmlFilter.SetValue("taskid", "ALL");
            xmlFilter.SetValue("component", "ALL");
            xmlFilter.SetValue("debugLevel", "INFO");

            lvEventList.Items.Clear();
            richTextEventDetail.Clear();
            // These assignments raise the CheckBoxCheckedChanged handlers above.
            cbTaskID.CheckBoxItems[1].Checked = true;
            cbComponents.CheckBoxItems[1].Checked = true;
            // Index 3 is selected only when there are at least four levels. Otherwise the
            // selection is left as it is. Selecting raises cbDebugLevel_SelectedIndexChanged,
            // which shows the apply button.
            if (cbDebugLevel.Items.Count > 3)
                cbDebugLevel.SelectedIndex = 3;

            // The default is "NO" and the compare ignores case, so "yes", "Yes" and "YES" all keep
            // the debug entries.
            string generateDebugLog = configFileMgr.GetHiddenSettings(GalvevoConstants.strGenerateDebugLog, "NO");
            if (string.Compare(generateDebugLog, "yes", true) != 0)
            {
                // FindString returns the first item whose text starts with the given string,
                // ignoring case. A result of -1 means no match, and nothing is removed.
                int index = cbDebugLevel.FindString("Debug");
                if (index > -1)
                    cbDebugLevel.Items.RemoveAt(index);
                index = cbDebugLevel.FindString("Debug_loud");
                if (index > -1)
                    cbDebugLevel.Items.RemoveAt(index);
            }
        }

        /// <summary>
        /// Loads every event matching eventFilter in blocks. Each block refills eventItems on this
        /// thread and is appended to the list by InsertEventData on the UI thread. SetFocuse runs
        /// at the end. On exit it sets bApplyed, which lets the timer start its updates.
        /// </summary>
        void LoadEventDataThreadProcSafe(object threadContext)
        {
            try
            {
                // The apply button and the timer both start workers, so this flag keeps a single
                // fetch running at a time; it is tested and set under one lock. An early return
                // here leaves the flag alone because another worker owns it.
                lock (eventItems)
                {
                    if (bEventsInProgrssing)
                        return;

                    bEventsInProgrssing = true;
                }
                // GetEventDatas gets true for the first block of a load and false for every later
                // block.
                bool first = true;
                List<EventData> eventsData = new List<EventData>();
                // The loop continues while a block comes back full. For example, with
                // eventBlockSize 500 and 1200 events, the calls return 500, 500 and 200, and the
                // loop stops after the third.
                do
                {
                    eventsData.Clear();
                    CppWraper.GetEventDatas(eventFilter, ref eventsData, eventBlockSize, first);
                    // Clearing here cannot overlap InsertEventData reading the list. Invoke blocks
                    // until the UI thread finishes, so the previous block has already been added.
                    eventItems.Clear();
                    foreach (EventData data in eventsData)
                    {
                        AddListViewItem(data);
                    }

                    if (first)
                        first = false;

                    LoadDataCallback d = new LoadDataCallback(InsertEventData);
                    // If the form is closing, the worker sets the same flags as on a normal finish
                    // and stops without calling Invoke.
                    if (this.IsDisposed || this.Disposing)
                    {
                        bApplyed = true;
                        bEventsInProgrssing = false;
                        return;
                    }
                    this.Invoke(d);
                } while (eventsData.Count == eventBlockSize);

                LoadDataCallback d1 = new LoadDataCallback(SetFocuse);
                if (this.IsDisposed || this.Disposing)
                {
                    bApplyed = true;
                    bEventsInProgrssing = false;
                    return;
                }
                this.Invoke(d1);
            }
            catch (Exception ex)
            {
                CppWraper.LogException(ex);
            }

            // Reached after a normal finish or after an exception has been logged. Either way the
            // flag is released and the timer may start updating.
            bApplyed = true;
            bEventsInProgrssing = false;
        }

        /// <summary>
        /// Worker queued by the timer. It makes a single GetEventDatas call with block size -1 and
        /// first set to false. InsertEventData appends with AddRange, so whatever this call returns
        /// is added after the rows already shown.
        /// </summary>
        void UpdateEventDataThreadProcSafe(object threadContext)
        {
            try
            {
                // Uses the same lock and flag as the full load, so a timer update is skipped while
                // a load or another update is running.
                lock (eventItems)
                {
                    if (bEventsInProgrssing)
                        return;

                    bEventsInProgrssing = true;
                }
                List<EventData> eventsData = new List<EventData>();
                CppWraper.GetEventDatas(eventFilter, ref eventsData, -1, false);
                eventItems.Clear();
                foreach (EventData data in eventsData)
                {
                    AddListViewItem(data);
                }

                if (this.IsDisposed || this.Disposing)
                {
                    bEventsInProgrssing = false;
                    return;
                }

                // Both Invoke calls block this worker until the UI thread has handled each one.
                this.Invoke(new LoadDataCallback(InsertEventData));

                this.Invoke(new LoadDataCallback(SetFocuse));
            }
            catch (Exception ex)
            {
                CppWraper.LogException(ex);
            }
            // Released after success or after a logged exception. The early return inside the lock
            // leaves the flag to the worker that owns it.
            bEventsInProgrssing = false;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. BeginUpdate holds off redrawing while the rows are
        /// added. The exception is caught, so EndUpdate still runs if AddRange fails.
        /// </summary>
        private void InsertEventData()
        {
            lvEventList.BeginUpdate();

            try
            {
                lvEventList.Items.AddRange(eventItems.ToArray());
            }
            catch (Exception ex)
            {
                CppWraper.LogException(ex);
            }

            lvEventList.EndUpdate();
            // Update repaints the label at once, so the count grows while later blocks are still
            // loading.
            lblEventNum.Text = lvEventList.Items.Count.ToString();
            lblEventNum.Update();
        }

        /// <summary>
        /// With no saved selection, this selects and focuses the top row and shows its details.
        /// Otherwise it restores the scroll position and the selection recorded by timerEvent_Tick.
        /// </summary>
        private void SetFocuse()
        {
            try
            {
                // Ensure the first item is selected and focused when
                // the list is first populated
                if (selectedEventItem == null)
                {
                    if (lvEventList.TopItem != null)
                    {
                        lvEventList.TopItem.Selected = true;
                        lvEventList.TopItem.Focused = true;
                        DisplayEventDetail(lvEventList.TopItem);
                    }
                }
                else
                {
                    if (indexDelta == 0)
                    {
                        lvEventList.TopItem = selectedEventItem;
                    }
                    else
                    {
                        // indexDelta is the selected row's distance from the top row. For example,
                        // selected index 40 with top index 35 gives a delta of 5, so item 35
                        // becomes the top row again.
                        lvEventList.TopItem = lvEventList.Items[selectedEventItem.Index - indexDelta];
                    }
                    selectedEventItem.Selected = true;
                    selectedEventItem.Focused = true;
                }
                // Gives the list keyboard focus, so the restored selection is what the arrow keys
                // move from.
                lvEventList.Focus();
            }
            catch (Exception ex)
            {
                CppWraper.LogException(ex);
            }
        }

        /// <summary>
        /// Does nothing until a full load has finished. After that, it records the selected row and
        /// its offset from the top row on the UI thread, then queues the update worker.
        /// </summary>
        private void timerEvent_Tick(object sender, EventArgs e)
        {
            if (!bApplyed)
                return;

            try
            {
                if (lvEventList.SelectedItems.Count > 0)
                {
                    selectedEventItem = lvEventList.SelectedItems[0];
                    if (lvEventList.TopItem != null)
                    {
                        indexDelta = selectedEventItem.Index - lvEventList.TopItem.Index;
                    }
                    else
                    {
                        indexDelta = 0;
                    }
                }
                else
                {
                    selectedEventItem = null;
                    indexDelta = 0;
                }

                ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateEventDataThreadProcSafe));
            }
            catch (Exception ex)
            {
                CppWraper.LogException(ex);
            }
        }

        /// <summary>
        /// Builds one row with five columns: task ID, component text, severity text, time text and
        /// message. Tag holds the whole EventData. Subitems 0 and 3 keep the raw task ID and entry
        /// time next to their display text. A failed conversion is logged and the row is skipped.
        /// </summary>
        private void AddListViewItem(EventData data)
        {
            try
            {
                ListViewItem item = new ListViewItem(new string[] { data.taskID.ToString(),
                                                               Helpers.GetComponentString(data.componentID),
                                                               Helpers.GetServerityString(data.serverity),
                                                               Helpers.GetTimeString(data.enterTime),
                                                               data.message}, -1);
                item.Tag = data;
                item.SubItems[0].Tag = data.taskID;
                item.SubItems[3].Tag = data.enterTime;

                eventItems.Add(item);
            }
            catch (Exception ex)
            {
                CppWraper.LogException(ex);
            }
        }

        /// <summary>
        /// Formats the row's five displayed columns for the detail pane, one "label = value" line
        /// each. The message comes last, on its own line after a tab.
        /// </summary>
        private void DisplayEventDetail(ListViewItem item)
        {
            EventData data = (EventData)item.Tag;

            String strDetail = "";
            strDetail += strTaskID + " = " + item.SubItems[0].Text + "\n";
            strDetail += strComponentName + " = " + item.SubItems[1].Text + "\n";
            strDetail += strDebugLevel + " = " + item.SubItems[2].Text + "\n";
            strDetail += strEnterTime + " = " + item.SubItems[3].Text + "\n";
            strDetail += strMessage + ":\n\t";
            strDetail += item.SubItems[4].Text + "\n";

            richTextEventDetail.Text = strDetail;
        }

        /// <summary>
        /// Writes the defaults into the config only. The controls change when SetupPageInit reads
        /// the config back.
        /// </summary>
        private void Reset()
        {
            RestoreParameters(ref this.defaultData);
        }

        /// <summary>
        /// Fills every setup control from the config, using defaultData wherever a setting is
        /// missing. Intervals and log size are clamped to their controls' ranges. Finally it copies
        /// the screen into backupData and turns the change handlers back on.
        /// </summary>
        private void SetupPageInit()
        {
            bSetupPageInit = false;
            textScriptRootPath.Text = configFileMgr.GetSolteroSettings(GalvevoConstants.strScriptRootPath, defaultData.ScriptRootPath);
            numFrontInterval.Value = GetFrontInterval();
            numBackInterval.Value = GetBackInterval();

            textEventLogPath.Text = configFileMgr.GetEventLogSettings(GalvevoConstants.strEventLogPath, defaultData.EventLogPath);
            numEvenyLogSize.Value = GetEvenyLogSize();
            // The stored level text is converted to a severity ID, so it can be raised below
            // before it is turned back into display text.
            uint logLevel = Helpers.GetServerityID(configFileMgr.GetEventLogSettings(GalvevoConstants.strDebugLevel, defaultData.DebugLevel));
            cbLogLevel.SelectedIndex = 0;
            //remove hidden settings
            string generateDebugLog = configFileMgr.GetHiddenSettings(GalvevoConstants.strGenerateDebugLog, "NO");
            if (string.Compare(generateDebugLog, "yes", true) != 0)
            {
                int index = cbLogLevel.FindString("Debug");
                if (index > -1)
                    cbLogLevel.Items.RemoveAt(index);
                index = cbLogLevel.FindString("Debug_loud");
                if (index > -1)
                    cbLogLevel.Items.RemoveAt(index);

                // When the debug entries are hidden, any stored level whose ID is below ELOG_INFO
                // is shown as ELOG_INFO's name.
                if (logLevel < (uint)elog_serverity_t.ELOG_INFO)
                    logLevel = (uint)elog_serverity_t.ELOG_INFO;
            }
            cbLogLevel.Text = Helpers.GetServerityString(logLevel);
            textSMTPServer.Text = configFileMgr.GetEventLogSettings(GalvevoConstants.strSMTPServer, defaultData.SMTPServer);
            numSMTPPort.Value = configFileMgr.GetEventLogSettings(GalvevoConstants.strSMTPPort, defaultData.SMTPPort);
            ckSSL.Checked = configFileMgr.GetEventLogSettings(GalvevoConstants.strSSL, defaultData.SSL);
            textEmailID.Text = configFileMgr.GetEventLogSettings(GalvevoConstants.strEmailID, defaultData.EmailID);
            textPassword.Text = configFileMgr.GetEventLogDecriptSettings(GalvevoConstants.strPassword, defaultData.Password);
            textRecipientEmail.Text = configFileMgr.GetEventLogSettings(GalvevoConstants.strRecipientEmail, defaultData.RecipientEmail);

            numMaxTaskNum.Value = GetMaxTaskNum();
            numMaxSTPairs.Value = GetMaxSTPairs();
            numMaxPathLength.Value = GetMaxPathLength();
            textCacheLocation.Text = configFileMgr.GetDataTransportSettings(GalvevoConstants.strCacheLocation, defaultData.CacheLocation);

            ckAutoCheckSoftware.Checked = configFileMgr.GetOtherSettings(GalvevoConstants.strAutoCheckSoftware, defaultData.AutoCheckSoftware);
            ckAutoCheckLicense.Checked = configFileMgr.GetOtherSettings(GalvevoConstants.strAutoCheckLicense, defaultData.AutoCheckLicense);

            // Called before the flag is set to true, so backupData matches the values just loaded.
            SaveParameters();
            bSetupPageInit = true;
        }

        /// <summary>
        /// Copies the screen values into backupData, the snapshot that Cancel restores. Numeric
        /// values are cast to int.
        /// </summary>
        private void SaveParameters()
        {
            this.backupData.ScriptRootPath = textScriptRootPath.Text;
            this.backupData.FrontInterval = (int)numFrontInterval.Value;
            this.backupData.BackInterval = (int)numBackInterval.Value;
            this.backupData.EventLogPath = textEventLogPath.Text;
            this.backupData.EventLogSize = (int)numEvenyLogSize.Value;
            this.backupData.DebugLevel = cbLogLevel.Text;
            this.backupData.SMTPServer = textSMTPServer.Text;
            this.backupData.SMTPPort = (int)numSMTPPort.Value;
            this.backupData.SSL = ckSSL.Checked;
            this.backupData.EmailID = textEmailID.Text;
            this.backupData.Password = textPassword.Text;
            this.backupData.RecipientEmail = textRecipientEmail.Text;
            this.backupData.MaxTaskNum = (int)numMaxTaskNum.Value;
            this.backupData.MaxSourceTargetPairs = (int)numMaxSTPairs.Value;
            this.backupData.MaxPathLength = (int)numMaxPathLength.Value;
            this.backupData.CacheLocation = textCacheLocation.Text;
            this.backupData.AutoCheckSoftware = ckAutoCheckSoftware.Checked;
            this.backupData.AutoCheckLicense = ckAutoCheckLicense.Checked;
        }

        /// <summary>
        /// Writes every field of the given Parameters into configFileMgr and writes the cache
        /// location to the registry. No control is changed; SetupPageInit does that afterwards.
        /// </summary>
        private void RestoreParameters(ref Parameters paramers)
        {
            configFileMgr.SetSolteroSettings(GalvevoConstants.strScriptRootPath, paramers.ScriptRootPath);
            configFileMgr.SetSolteroSettings(GalvevoConstants.strFrontInterval, paramers.FrontInterval);
            configFileMgr.SetSolteroSettings(GalvevoConstants.strBackInterval, paramers.BackInterval);
            configFileMgr.SetEventLogSettings(GalvevoConstants.strEventLogPath, paramers.EventLogPath);
            configFileMgr.SetEventLogSettings(GalvevoConstants.strEventLogSize, paramers.EventLogSize);
            configFileMgr.SetEventLogSettings(GalvevoConstants.strDebugLevel, paramers.DebugLevel);
            configFileMgr.SetEventLogSettings(GalvevoConstants.strSMTPServer, paramers.SMTPServer);
            configFileMgr.SetEventLogSettings(GalvevoConstants.strSMTPPort, paramers.SMTPPort);
            configFileMgr.SetEventLogSettings(GalvevoConstants.strSSL, paramers.SSL);
            configFileMgr.SetEventLogSettings(GalvevoConstants.strEmailID, paramers.EmailID);
            configFileMgr.SetEventLogEncriptSettings(GalvevoConstants.strPassword, paramers.Password);
            configFileMgr.SetEventLogSettings(GalvevoConstants.strRecipientEmail, paramers.RecipientEmail);
            configFileMgr.SetDataTransportSettings(GalvevoConstants.strMaxTaskNum, paramers.MaxTaskNum);
            configFileMgr.SetDataTransportSettings(GalvevoConstants.strMaxSourceTargetPairs, paramers.MaxSourceTargetPairs);
            configFileMgr.SetDataTransportSettings(GalvevoConstants.strMaxPathLength, paramers.MaxPathLength);
            configFileMgr.SetDataTransportSettings(GalvevoConstants.strCacheLocation, paramers.CacheLocation);
            SetCacheLocation(paramers.CacheLocation);
            configFileMgr.SetOtherSettings(GalvevoConstants.strAutoCheckSoftware, paramers.AutoCheckSoftware);
            configFileMgr.SetOtherSettings(GalvevoConstants.strAutoCheckLicense, paramers.AutoCheckLicense);
        }

        /// <summary>
        /// Reads the page size from the current user's registry key. It returns 0x40 only when the
        /// key itself is absent.
        /// </summary>
        private int GetPageSize()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_DATATRANSPORTER, true);
            if (key != null)
                return (int)key.GetValue(REG_IOPAGESIZE);
            else
                return 0x40;
        }

        private void SetPageSize(int value)
        {
            // Creates the key when it is absent, so SetValue always has a key to write to.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_DATATRANSPORTER, true);
            if (key == null)
                key = Registry.CurrentUser.CreateSubKey(REG_DATATRANSPORTER);
            key.SetValue(REG_IOPAGESIZE, value);
        }

        /// <summary>
        /// Reads the cache location from the local machine key. If that key is absent, it returns
        /// the default location.
        /// </summary>
        private string GetCacheLocation()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_DTIOF_PARAMETER, true);
            if (key != null)
                return (String)key.GetValue(REG_CACHE_LOCATION);
            else
                return defaultData.CacheLocation;
        }

        /// <summary>
        /// Creates the local machine key when it is absent, writes the value and closes the key.
        /// </summary>
        private void SetCacheLocation(string value)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_DTIOF_PARAMETER, true);
            if (key == null)
                key = Registry.LocalMachine.CreateSubKey(REG_DTIOF_PARAMETER);
            key.SetValue(REG_CACHE_LOCATION, value);
            key.Close();
        }

        /// <summary>
        /// Clamps the stored value into the control's range, because setting a NumericUpDown Value
        /// outside Minimum to Maximum throws ArgumentOutOfRangeException. For example, with a
        /// Minimum of 1, a stored 0 would load as 1.
        /// </summary>
        private decimal GetFrontInterval()
        {
            decimal value = configFileMgr.GetSolteroSettings(GalvevoConstants.strFrontInterval, defaultData.FrontInterval);
            if (value < numFrontInterval.Minimum)
                value = numFrontInterval.Minimum;
            if (value > numFrontInterval.Maximum)
                value = numFrontInterval.Maximum;
            return value;
        }

        /// <summary>
        /// Same clamping as the front interval, against numBackInterval's range.
        /// </summary>
        private decimal GetBackInterval()
        {
            decimal value = configFileMgr.GetSolteroSettings(GalvevoConstants.strBackInterval, defaultData.BackInterval);
            if (value < numBackInterval.Minimum)
                value = numBackInterval.Minimum;
            if (value > numBackInterval.Maximum)
                value = numBackInterval.Maximum;
            return value;
        }

        /// <summary>
        /// Same clamping, against numEvenyLogSize's range.
        /// </summary>
        private decimal GetEvenyLogSize()
        {
            decimal value = configFileMgr.GetEventLogSettings(GalvevoConstants.strEventLogSize, defaultData.EventLogSize);
            if (value < numEvenyLogSize.Minimum)
                value = numEvenyLogSize.Minimum;
            if (value > numEvenyLogSize.Maximum)
                value = numEvenyLogSize.Maximum;
            return value;
        }
        #endregion
    }
}
