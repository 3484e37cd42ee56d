/*
 * Runs the main window of a tabbed monitor and command tool, with pages for command scripts,
 * operations, events, setup, license and help. The constructor wires window-state persistence to
 * the registry and sets up the list sorters. It also derives file paths under the product data
 * folder, loads settings into solteroConfig and initializes the command and setup pages. When the
 * form is shown it loads operation, event and license data, and the license result decides whether
 * the Command tab stays. Two timers poll operations and events, faster for the tab on screen, and
 * WndProc turns native cancel and resume messages into button updates.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using GALVEVO;
using DTOEM;

namespace SOLTERO
{
  public partial class MainFrame : Form
  {
    #region Properties

    #region GalvevoFields

    private const string REG_IOPAGESIZE = "dtIOPageSize";
    /// <summary>
    /// Subkey path built from the OEM short company and product names, giving
    /// Software\&lt;company&gt;\&lt;product&gt;; the window-state path set in the constructor has
    /// the same shape plus a SOLTERO level.
    /// </summary>
    private string REG_DATATRANSPORTER = "Software\\"
      + OEMConstants.VERS_COMPANYNAME_SHORT_STR
      + "\\" + OEMConstants.VERS_PRODUCTNAME_SHORT_STR;

    private string REG_DTIOF_PARAMETER = "SYSTEM\\CurrentControlSet\\services\\dtiof\\Parameters";

    private const string REG_CACHE_LOCATION = "dBeamerCache";

    /// <summary>
    /// Created in the constructor from the config file path and this form; UpdateDcttConfig reads
    /// the script root and the auto-check flags through it.
    /// </summary>
    ConfigFileMgr configFileMgr;
    /// <summary>
    /// In-memory settings; its intervals are in seconds and are multiplied by 1000 when the timers
    /// are set.
    /// </summary>
    GalvevoConfig solteroConfig = new GalvevoConfig();
    string helpFilePath = "";    

    /// <summary>
    /// Its load and save events hand a RegistryKey to LoadState and SaveState, which keep the list
    /// column widths and the cancel-confirmation checkbox.
    /// </summary>
    WindowStateSaver m_windowState;

    ListViewColumnSorter lvwEventColumnSorter;


    const int folderImageIndex = 4;
    const int fileImageIndex = 6;

    XmlFileMgr xmlFilter;

    bool bApplyed = false;
    bool bCBTaskIDInProgrssing = false;
    bool bcbComponentsInProgrssing = false;
    /// <summary>
    /// While set, lvOperation_DoubleClick refuses to jump to the Events tab and shows a message
    /// instead.
    /// </summary>
    bool bEventsInProgrssing = false;
    /// <summary>
    /// lvOperation_DoubleClick sets this to the matching event row, together with an indexDelta of
    /// zero.
    /// </summary>
    ListViewItem selectedEventItem;    
    int indexDelta;

    /// <summary>
    /// Fallback captions; LoadConstantString overwrites all five from the resource manager during
    /// construction.
    /// </summary>
    string strTaskID = "Task ID";
    string strComponentName = "Component Name";
    string strDebugLevel = "Debug Level";
    string strEnterTime = "Enter Time";
    string strMessage = "Message";
    /// <summary>
    /// lvOperation_DoubleClick clears this around its tab switch, so UpdateRetrieveDataInterval
    /// only sets the event timer interval and skips the immediate event fetch.
    /// </summary>
    bool bCallEventTimeTick = true;
    string eventFilter = "";
    int eventBlockSize = 100;
    List<ListViewItem> eventItems = new List<ListViewItem>();
    bool bSetupPageInit = false;
    /// <summary>
    /// Replaced in LoadConstantString by a resource format string filled with the company link
    /// constant.
    /// </summary>
    string strLogonAcctHelp = "Connect to your user account at portal.example where you can look for technical information, download software, report problems and check problem status.";

    #endregion
    #region DcccFields
    
    /// <summary>
    /// Starts as a bare folder name; the constructor prefixes it with the product data path, and
    /// the result becomes the default script root and the fallback that UpdateDcttConfig reads.
    /// </summary>
    string DefaultScriptRootPath = "CommandScript";
    CommandFileMgr commandFileMgr;
    /// <summary>
    /// While false, UpdateScriptRootPath builds a new CommandFileMgr and points it and the open
    /// dialog at the script root.
    /// </summary>
    bool bCommandPageInit = false;

    #region CommandPage

    /// <summary>
    /// Filled in the constructor with the absolute script root and event log paths.
    /// </summary>
    Parameters defaultData = new Parameters();
    Parameters backupData = new Parameters();

    #endregion

    /// <summary>
    /// Must refer to a tree node whenever cmsFolder opens, because cmsFolder_Opening reads its
    /// Text.
    /// </summary>
    TreeNode rightClickedScriptTreeNode;

    /// <summary>
    /// Text of the top script node; cmsFolder_Opening disables folder deletion for any node with
    /// this text.
    /// </summary>
    string rootScriptFolderName = "root";
    string selectedNodePath = "";

    private string lastSelectedPath = "";

    List<FileInfo> scriptPathes = new List<FileInfo>();

    #endregion

    #region LicenseFields

    private uint uiExpirationDate;
    private ObjectType objectType = ObjectType.OBJ_TYPE_ALL;
    private string contractID = string.Empty;
    /// <summary>
    /// Starts as invalid, so CheckLicenseAndUpdate shows the invalid-license message until the
    /// license data says otherwise.
    /// </summary>
    private LicStatus licenseStatus = LicStatus.LIC_INVALID;
    /// <summary>
    /// CheckLicenseAndUpdate computes the days left from this field, not from the value
    /// CppWraper.ExpirationDate returns.
    /// </summary>
    private DateTime expirationDate = DateTime.Today;

    #endregion

    #region OperationFields

    private bool lvOperationInProcess;
    private ListViewColumnSorter lvwOperationColumnSorter;
    private ListViewItem selectedOperationItem;
    private int operationIndexDelta;
    private ListViewItem findOperationItem;
    private int cancelRef;
    private string operationFilter = "";
    private int operationBlockSize = 100;
    private List<ListViewItem> addedOperationItems = new List<ListViewItem>();
    private List<ListViewItem> updatedOperationItems = new List<ListViewItem>();
    private string findTaskID = "";
    private int oldFrontInterval = 1;
    private string pauseTip = "";
    private PauseMessageBox pauseMsgDlg = new PauseMessageBox();
    private string taskNameList = "";

    #endregion

    #region Controls

    private IContainer components;
    private TabControl tabControl1;
    private TabPage tabCommand;
    private TabPage tabOperations;
    private TabPage tabEvents;
    private TabPage tabSetup;
    private TabPage tabLicense;
    private TabPage tabHelp;
    private ToolStrip toolStripCommand;
    private ToolStripButton tsbCommand_Open;
    private ToolStripButton tsbCommand_New;
    private ToolStripButton tsbCommand_Save;
    private ToolStripButton tsbCommand_SaveAs;
    private ToolStripButton tsbCommand_Execute;
    private Label labOperationName;
    private TreeView tvScript;
    private Label labLogLevel;
    private Label labReplayLog;
    private Label labLogPath;
    private Label labOperationType;
    private ComboBox cbOperationType;
    private TextBox textOperationName;
    private ComboBox cbCommandLogLevel;
    private Button btnReplayLogPath;
    private TextBox textReplayLogPath;
    private Button btnTransactionLogPath;
    private TextBox textTransactionLogPath;
    private CheckBox ckbCheckSize;
    private DataGridView dgvSourceTargetPaires;
    private FolderBrowserDialog folderBrowserDlg;
    private ImageList imageListScript;
    private OpenFileDialog openFileDlg;
    private ContextMenuStrip cmsFolder;
    private ContextMenuStrip cmsScript;
    private ToolStripButton tsbCommand_Help;
    private ToolStripMenuItem tsmiOpen;
    private ToolStripMenuItem tsmiDelete;
    private ToolStrip toolStrip2;
    private ToolStripButton toolStripButton7;
    private RichTextBox richTextDetail;
    private ListViewEx lvOperation;
    private ColumnHeader colHOpTaskID;
    private ColumnHeader colHOpName;
    private ColumnHeader colHOpType;
    private ColumnHeader colHOpStartTime;
    private ColumnHeader colHOpEndTime;
    private ColumnHeader colHOpUser;
    private ColumnHeader colHOpStatus;
    private ColumnHeader colHOpCancel;
    private Timer timerOperation;
    private GroupBox groupEventFilter;
    private Label lblFilterLevel;
    private Label lblFilterComponents;
    private Label lblFilterTaskID;
    private ComboBox cbDebugLevel;
    private CheckBoxComboBox cbComponents;
    private CheckBoxComboBox cbTaskID;
    private Button btnApplyFilter;
    private RichTextBox richTextEventDetail;
    private ListView lvEventList;
    private Label label8;
    private Label lblEvents;
    private ColumnHeader colHTaskID;
    private ColumnHeader colHComponent;
    private ColumnHeader colHLevel;
    private ColumnHeader colHEnterTime;
    private GroupBox groupEventMonitor;
    private Label lblEventLogLevel;
    private Label lblEventLogSize;
    private Label lblEventLogPath;
    private TextBox textRecipientEmail;
    private ComboBox cbLogLevel;
    private Button btnEventLogPath;
    private TextBox textEventLogPath;
    private GroupBox groupSendLogs;
    private TextBox textSendLogsHelp;
    private Button btnSend;
    private TextBox textReferenceNum;
    private ColumnHeader colHMessage;
    private Button btnAdd;
    private Button btnDelete;
    private OpenFileDialog fileBrowserDialog;
    private GroupBox groupCommandButtons;
    private Button btnNew;
    private Button btnSave;
    private Button btnSaveAs;
    private Button btnExecute;
    private ToolStripMenuItem tsmiDeleteFolder;
    private GroupBox grpScript;
    private ToolStripMenuItem newToolStripMenuItem;
    private ToolStripMenuItem tsmiNewFolder;
    private ToolStripMenuItem tsmiNewScript;
    private Button btnClose;
    private ToolStripMenuItem tsmiRenameFolder;
    private ToolStripMenuItem tsmiRename;
    private CheckBox ckbIncludeADS;
    private Timer timerEvent;
    private Label lblEventNum;
    private GroupBox groupSOLTERO;
    private Button btnScriptRootBrowser;
    private TextBox textScriptRootPath;
    private Label lblScriptRootPath;
    private Label lblFrontInterval;
    private Label lblBackInterval;
    private Label lblMaxSTPairs;
    private Label lblMaxTaskNum;
    private Label lblMaxPathLength;
    private Button btnSaveSetup;
    private GroupBox groupDataTransport;
    private CheckBox ckAutoCheckLicense;
    private CheckBox ckAutoCheckSoftware;
    private StatusStrip statusStripMain;
    private ToolStripStatusLabel tssMessage;
    private Panel panelLicenseInformation;
    private Panel panelContract;
    private Label lblLicenseStatus;
    private Panel panelWebLink;
    private Label labelLicenseWarning;
    private Label lblLicenseKey;
    private Label lblExpirationDate;
    private Panel pnlSplit;
    private Label lblKeyDash1;
    private Label lblKeyDash2;
    private Label lblKeyDash3;
    private TextBox txtSplit4;
    private TextBox txtSplit3;
    private TextBox txtSplit2;
    private TextBox txtSplit1;
    private Label lblActivateAdminNote;
    private ToolTip tp;
    private GroupBox grpWebLink;
    private Button btnLogonAcctHelp;
    private LinkLabel lklblLogonMyAcct;
    private Label label29;
    private Label lblAccountInfo;
    private Label lblLicenseKeyHint;
    private NumericUpDown numMaxSTPairs;
    private NumericUpDown numMaxTaskNum;
    private NumericUpDown numMaxPathLength;
    private NumericUpDown numBackInterval;
    private NumericUpDown numEvenyLogSize;
    private NumericUpDown numFrontInterval;
    private GroupBox groupEmail;
    private Label lblSMTPServer;
    private Label lblSMTPPort;
    private TextBox textSMTPServer;
    private Label lblRecipientEmail;
    private Button btnReset;
    private NumericUpDown numSMTPPort;
    private Button btnCancel;
    private LinkLabel linkLabelHelp;
    private CheckBox cbFiltering;
    private Label label30;
    private SplitContainer splitOperationContainer;
    private SplitContainer splitEventContainer;
    private DataGridViewTextBoxColumn Source;
    private DataGridViewButtonColumn SourceBrowser;
    private DataGridViewTextBoxColumn Target;
    private DataGridViewButtonColumn TargetBrowser;
    private ToolStripStatusLabel tssMessage_Info;
    private Button btnAbout;
    private Label labelEmailID;
    private Label labelPassword;
    private TextBox textEmailID;
    private TextBox textPassword;
    private Button btnTest;
    private CheckBox ckSSL;
    private CheckBox ckShowCancelConfirmDlg;
    private Button btnRefreshLicense;
    private Label label20;
    private CheckBox ckbRestoreACL;
    private ToolTip tipPause;
    private ColumnHeader colHOpResume;
    private Button btnCacheLocation;
    private TextBox textCacheLocation;
    private Label lblCacheLocation;

    #endregion

    #endregion

    #region GalvevoMethods

    /// <summary>
    /// Builds the form in a fixed order: controls, localized strings, registry state, sorters,
    /// derived paths, settings and then the page initializers.
    /// </summary>
    public MainFrame()
    {
      // Must come first, because every later step touches designer-created controls such as
      // lvOperation, lvEventList and openFileDlg.
      InitializeComponent();

      LoadConstantString();

      CppWraper.SetSchemeID(1);

      m_windowState = new WindowStateSaver();
      m_windowState.Parent = this;
      // The window state is kept under Software\<company>\<product>\SOLTERO.
      m_windowState.RegistryPath = string.Format("Software\\{0}\\{1}\\SOLTERO",
        DTOEM.OEMConstants.VERS_COMPANYNAME_SHORT_STR,
        DTOEM.OEMConstants.VERS_PRODUCTNAME_SHORT_STR); ;
      m_windowState.LoadStateEvent += new WindowStateSaver.WindowStateDelegate(LoadState);
      m_windowState.SaveStateEvent += new WindowStateSaver.WindowStateDelegate(SaveState);

      this.lvwOperationColumnSorter = new ListViewColumnSorter();
      this.lvOperation.ListViewItemSorter = this.lvwOperationColumnSorter;

      this.lvwEventColumnSorter = new ListViewColumnSorter();
      this.lvEventList.ListViewItemSorter = this.lvwEventColumnSorter;
      // The event list starts sorted by column index 3, descending, the same sort
      // lvOperation_DoubleClick restores.
      this.lvwEventColumnSorter.SortColumn = 3;
      this.lvwEventColumnSorter.Order=SortOrder.Descending;
      ListViewExtensions.SetSortIcon(lvEventList, this.lvwEventColumnSorter.SortColumn, this.lvwEventColumnSorter.Order);

      // Paths are built by plain concatenation, so ProductDataPath has to end with a directory
      // separator; for example <data>\ plus the script folder name gives <data>\CommandScript.
      string dataPath = Helpers.ProductDataPath;
      string eventLogPath = dataPath + GalvevoConstants.LogFileName;
      this.DefaultScriptRootPath = dataPath + DefaultScriptRootPath;
      this.helpFilePath = dataPath + GalvevoConstants.HelpFileName;

      // From here on dataPath holds the config file path, so the event log, script root and help
      // paths above must be built before this append.
      dataPath += GalvevoConstants.ConfigFileName;
      this.defaultData.ScriptRootPath = this.DefaultScriptRootPath;
      this.defaultData.EventLogPath = eventLogPath;

      this.configFileMgr = new ConfigFileMgr(dataPath, this);
      // Runs before CommandPageInit, so the stored script root and intervals are already in
      // solteroConfig when the pages are set up.
      UpdateDcttConfig();

      CommandPageInit();
      SetupPageInit();
    }

    /// <summary>
    /// Data and license loading happen here rather than in the constructor, once the window is on
    /// screen.
    /// </summary>
    private void MainFrame_Shown(object sender, EventArgs e)
    {
      LoadOperationData();
      LoadEventData();

      LoadLicenseData();
      // Runs before the start tab is chosen, because it may remove the Command tab and shift every
      // tab index.
      CheckLicenseAndUpdate();
      // Select tab page
      {
        bool bFirstAgr = true;
        // The first element of GetCommandLineArgs is the program itself, so the flag skips it and
        // only the next argument is read.
        foreach (string arg in Environment.GetCommandLineArgs())
        {
          if (bFirstAgr)
          {
            bFirstAgr = false;
            continue;
          }

          // The argument must be an integer tab index; Convert.ToInt32 throws on any other text.
          int page = Convert.ToInt32(arg);
          // The index counts the tabs in TabOrder, so it moves down by one when the Command tab
          // has been removed (1 still opens Operations).
          if (page > 0 && !this.tabControl1.Controls.Contains(this.tabCommand)) page--;
          // An index at or past TabCount is ignored and the current tab stays selected.
          if (page < this.tabControl1.TabCount)
          {
            this.tabControl1.SelectTab(page);
          }

          // Reached only when an argument exists; it applies the fast interval to the chosen tab,
          // and the break stops at the first argument.
          UpdateRetrieveDataInterval();
          break;
        }
      }

      this.TopMost=false;

      // Swaps the placeholder word Product in the captions for the OEM short product name.
      this.Text = this.Text.Replace("Product", OEMConstants.VERS_PRODUCTNAME_SHORT_STR);

      this.groupSOLTERO.Text = this.groupSOLTERO.Text.Replace("Product", OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
      this.groupDataTransport.Text = this.groupDataTransport.Text.Replace("Product", OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
    }

    /// <summary>
    /// Handles two native notifications whose WParam carries an identifier. Zero WParam values are
    /// ignored, and failures are logged rather than thrown so the message loop keeps running.
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    protected override void WndProc(ref Message message)
    // interrupt messages are window messages sent from C libraries to GUI
    {
      if (message.Msg == CppWraper.RF_CANCEL_CLICK)
      {
        // A zero WParam carries no identifier, so the message is passed on unchanged.
        if (message.WParam != IntPtr.Zero)
        {
          try
          {
            // The IntPtr-to-int cast sits inside the try, so an out-of-range value is logged like
            // any other failure.
            DisableCancelBtn((int)message.WParam);
          }
          catch (Exception exc)
          {
            CppWraper.LogException(exc);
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
          catch (Exception exc)
          {
            CppWraper.LogException(exc);
          }
        }
      }
      // Every message, handled or not, still reaches the base handler.
      base.WndProc(ref message);
    }

    /// <summary>
    /// Each string comes from the GUI section of the resource manager, keyed by its resource ID.
    /// </summary>
    private void LoadConstantString()
    {
      strTaskID = CppWraper.RcmgrGetstring("GUI", "STR_GUI_TASKID");
      strComponentName = CppWraper.RcmgrGetstring("GUI", "STR_GUI_COMPONENT_NAME");
      strDebugLevel = CppWraper.RcmgrGetstring("GUI", "STR_GUI_DEBUG_LEVEL");
      strEnterTime = CppWraper.RcmgrGetstring("GUI", "STR_GUI_ENTER_TIME");
      strMessage = CppWraper.RcmgrGetstring("GUI", "STR_GUI_MESSAGE");
      // The resource text is a format string whose {0} receives the company link constant.
      strLogonAcctHelp = string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_LOGON_ACCT_HELP"), OEMConstants.VERS_COMPANYLINK_STR);
    }

    /// <summary>
    /// Copies persisted settings into solteroConfig and applies them: script root, then timer
    /// intervals, then the auto-check flags.
    /// </summary>
    private void UpdateDcttConfig()
    {
      //CommandPage
      string tempScriptrootPath = configFileMgr.GetSolteroSettings("ScriptRootPath", DefaultScriptRootPath);
      // The comparison ignores case, so a stored root differing only in letter case does not
      // rebuild the script tree.
      if (string.Compare(tempScriptrootPath, solteroConfig.scriptRootPath, true) != 0)
      {
        solteroConfig.scriptRootPath = tempScriptrootPath;
        UpdateScriptRootPath();
      }

      //EventMonitor
      {
        // Both intervals are whole seconds; UpdateRetrieveDataInterval turns them into timer
        // milliseconds right away.
        solteroConfig.frontInterval = (int)GetFrontInterval();
        solteroConfig.backInterval = (int)GetBackInterval();
        UpdateRetrieveDataInterval();
      }

      // Setup
      {        
        // Both flags default to false when no setting is stored.
        solteroConfig.bAutoCheckSoftware=configFileMgr.GetOtherSettings("AutoCheckSoftware", false);

        solteroConfig.bAutoCheckLicense=configFileMgr.GetOtherSettings("AutoCheckLicense", false);
      }
    }

    /// <summary>
    /// Points script handling at solteroConfig.scriptRootPath and rebuilds the script tree; the
    /// manager and dialog are replaced only before the command page is initialized.
    /// </summary>
    private void UpdateScriptRootPath()
    {
      if (!bCommandPageInit)
      {
        // The manager starts with an empty name; only its initial directory is tied to the script
        // root.
        commandFileMgr = new CommandFileMgr("");
        commandFileMgr.InitialDirectory = solteroConfig.scriptRootPath;
        this.openFileDlg.InitialDirectory = solteroConfig.scriptRootPath;
      }

      // Runs even after initialization, so a changed root always refreshes the tree.
      InitCommandScriptTreeView();
    }

    /// <summary>
    /// Gives the timer of the visible tab the front interval and the other the back interval. With
    /// front 1 and back 10 on the Operations tab, timerOperation fires every 1000 ms and timerEvent
    /// every 10000 ms. A Windows Forms timer rejects intervals below 1 ms, so both values must be
    /// at least 1.
    /// </summary>
    private void UpdateRetrieveDataInterval()
    {
      if (this.tabControl1.SelectedTab != this.tabOperations)
      {
        timerOperation.Interval = solteroConfig.backInterval * 1000;
      }
      else
      {
        // The visible Operations tab is refreshed at once instead of waiting for the next tick.
        timerOperation_Tick(null, null);
        timerOperation.Interval = solteroConfig.frontInterval * 1000;
      }
      if (this.tabControl1.SelectedTab != this.tabEvents)
      {
        timerEvent.Interval = solteroConfig.backInterval * 1000;
      }
      else
      {
        // Skipped when lvOperation_DoubleClick switches tabs, because it sorts or filters the
        // events itself.
        if (bCallEventTimeTick)
        {
          timerEvent_Tick(null, null);
        }
        timerEvent.Interval = solteroConfig.frontInterval * 1000;
      }


      // The info label is only shown on the two polling tabs.
      if (this.tabControl1.SelectedTab == this.tabOperations
        || this.tabControl1.SelectedTab == this.tabEvents)
      {
        this.tssMessage_Info.Visible = true;
      }
      else
      {
        this.tssMessage_Info.Visible = false;
      }
    }

    /// <summary>
    /// Sets the status bar text and tag from licenseStatus. It removes the Command tab unless the
    /// license passed with a nonzero expiration, and restores it otherwise. It also caps the
    /// source-target pair count and reads the licensed object type.
    /// </summary>
    private void CheckLicenseAndUpdate()
    {
      tssMessage.Visible = true;
      bool bLicFine = true;
      switch (licenseStatus)
      {
        case LicStatus.LIC_INVALID:
          this.tssMessage.Text = CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_INVALID_BAR");
          this.tssMessage.Tag = StatusbarMessageType.SBMT_LICENSE_INVALID;
          break;
        case LicStatus.LIC_EXPIRED:
          this.tssMessage.Text = CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_EXPIRED_BAR");
          this.tssMessage.Tag = StatusbarMessageType.SBMT_LICENSE_EXPIRED;
          break;
        case LicStatus.LIC_PASSED:
          {
            // A zero expiration from native code is shown as expired.
            uint expDate = CppWraper.ExpirationDate();
            if (expDate == 0)
            {
              this.tssMessage.Text = CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_EXPIRED_BAR");
              this.tssMessage.Tag = StatusbarMessageType.SBMT_LICENSE_EXPIRED;
            }
            else
            {
              // A license that is OK with a nonzero expiration keeps the Command tab. Every other
              // status, including LIC_PASSED with a zero expiration, falls through to the branch that
              // removes it.
              bLicFine = false;
              DateTime now = DateTime.Now;
              // Every year is counted as 365 days. With the expiration on day 10 of next year and
              // today on day 350 of a non-leap year, leftDay = 365 + 10 - 350 = 25, which triggers
              // the expiring message.
              int leftDay = expirationDate.Year * 365 + expirationDate.DayOfYear
                - now.Year * 365 - now.DayOfYear;
              // Zero and negative counts also take this branch.
              if (leftDay < 30)
              {
                this.tssMessage.Text = string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_EXPIRING_BAR"), leftDay);
                this.tssMessage.Tag = StatusbarMessageType.SBMT_LICENSE_EXPIRING_IN;
              }
              else
              {
                this.tssMessage.Tag = StatusbarMessageType.SBMT_SUCCESS;
                // The SBMT_SUCCESS tag also makes tssMessage_Click ignore clicks.
                this.tssMessage.Visible = false;
              }
            }
          }
          break;
      }

      if (bLicFine)
      {
        // Only the text changes here; the tag set by the switch stays.
        if (Helpers.IsdBeamerDPMInstalled())
        {
          this.tssMessage.Text = CppWraper.RcmgrGetstring("GUI", "STR_GUI_LICENSE_DEPENDS_ON_DBEAMERDPM");
        }

        // With the Command tab removed, every later tab moves down by one. tssMessage_Click,
        // RefreshData and the start tab adjust for that shift.
        if (this.tabControl1.Controls.Contains(this.tabCommand))
        {
          // Mono shows no page when the selected tab is removed, so the selection moves first.
          if (this.tabControl1.SelectedTab == this.tabCommand) this.tabControl1.SelectTab(this.tabOperations);
          this.tabControl1.Controls.Remove(this.tabCommand);
        }
      }
      else
      {
        if (!this.tabControl1.Controls.Contains(this.tabCommand))
        {
          // The tabs are rebuilt in their fixed order so that TabOrder values and the hard-coded
          // license index 4 match the tab positions again.
          // Clearing first avoids adding a tab twice.
          this.tabControl1.Controls.Clear();
          this.tabControl1.Controls.Add(this.tabCommand);
          this.tabControl1.Controls.Add(this.tabOperations);
          this.tabControl1.Controls.Add(this.tabEvents);
          this.tabControl1.Controls.Add(this.tabSetup);
          this.tabControl1.Controls.Add(this.tabLicense);
          this.tabControl1.Controls.Add(this.tabHelp);
          this.tabControl1.SelectTab(4);
        }
      }

      // A value of -1, or any non-positive value, leaves the designer maximum in place.
      int maxSTPairs = CppWraper.LicenseValueInt((int)LIC_VALUE_ID.LIC_VALUE_OBJ_COUNT);
      if (maxSTPairs != -1)
      {
        if (maxSTPairs > 0)
        {
          // If the current value is above the new maximum, NumericUpDown lowers the value to it.
          this.numMaxSTPairs.Maximum = maxSTPairs;
        }
      }

      // The raw license integer is cast to ObjectType without a range check.
      objectType = (ObjectType)CppWraper.LicenseValueInt((int)LIC_VALUE_ID.LIC_VALUE_OBJ_TYPE);
    }

    /// <summary>
    /// Refreshes the page on screen when F5 is pressed. When the Command tab is gone, 1 is added to
    /// SelectedIndex so that Operations, now at position 0, still maps to its TabOrder value; other
    /// tabs do nothing.
    /// </summary>
    private void RefreshData()
    {
      switch (tabControl1.SelectedIndex + (tabControl1.Controls.Contains(tabCommand) ? 0 : 1))
      {
        case (int)TabOrder.TO_COMMAND:
          {
            CommandPageRfresh();
          }
          break;
        case (int)TabOrder.TO_OPERATION:
          {
            timerOperation_Tick(null, null);
          }
          break;
        case (int)TabOrder.TO_EVENT:
          {
            timerEvent_Tick(null, null);
          }
          break;
      }
    }

    /// <summary>
    /// Returns an empty string when the dialog is cancelled, so callers must treat an empty result
    /// as no selection.
    /// </summary>
    private string GetPath()
    {
      string path = "";
      DialogResult result = this.folderBrowserDlg.ShowDialog();
      if (result == DialogResult.OK)
      {
        path = folderBrowserDlg.SelectedPath;
      }
      return path;
    }

    private string GetFile()
    {
      string path = "";
      DialogResult result = this.fileBrowserDialog.ShowDialog();
      if (result == DialogResult.OK)
      {
        path = fileBrowserDialog.FileName;
      }
      return path;
    }

    /// <summary>
    /// Returns the first row, in current display order, whose first column equals taskID, ignoring
    /// case, or null when none matches.
    /// </summary>
    private ListViewItem FindListViewItem(ListView listView, string taskID)
    {
      ListViewItem findItem = null;
      // An empty ID returns null without scanning; taskID itself must not be null.
      if (taskID.Length < 1)
      {
        return findItem;
      }
      foreach (ListViewItem item in listView.Items)
      {
        // SubItems[0] is the item's own text, that is, the task ID column.
        if (String.Compare(taskID, item.SubItems[0].Text, true) == 0)
        {
          findItem = item;
          break;
        }
      }
      return findItem;
    }

    /// <summary>
    /// TabIndexChanged follows changes to the control's TabIndex property, not page selection; both
    /// handlers apply the same interval update.
    /// </summary>
    private void tabControl1_TabIndexChanged(object sender, EventArgs e)
    {
      UpdateRetrieveDataInterval();
    }

    private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateRetrieveDataInterval();
    }

    /// <summary>
    /// Jumps to the License tab when the status bar shows a license problem, stepping the index
    /// back by one when the Command tab is removed.
    /// </summary>
    private void tssMessage_Click(object sender, EventArgs e)
    {
      int tabIndex = (int)TabOrder.TO_LICENSE;
      if (!this.tabControl1.Controls.Contains(this.tabCommand))
      {
        tabIndex--;
      }
      // The tag must already hold a StatusbarMessageType, which CheckLicenseAndUpdate sets for
      // each status it handles.
      if ((StatusbarMessageType)this.tssMessage.Tag
        != StatusbarMessageType.SBMT_SUCCESS)
      {
        this.tabControl1.SelectTab(tabIndex);
      }
    }

    private void MainFrame_KeyUp(object sender, KeyEventArgs e)
    {
      switch (e.KeyCode)
      {
        case Keys.F5:
          {
            RefreshData();
          }
          break;
      }      
    }

    /// <summary>
    /// Restores column widths from comma lists written by SaveState and the cancel-confirmation
    /// checkbox. Any parse or registry error is logged, and the rest of the restore is skipped.
    /// </summary>
    void LoadState(object sender, RegistryKey key)
    {
      try
      {
        string op_LVWColumeWidth = (string)key.GetValue("operationListColumeWidth", "");
        if (op_LVWColumeWidth.Length > 0)
        {
          string[] widths = op_LVWColumeWidth.Split(',');
          // SaveState ends each list with a comma, so the split has an empty last entry. For
          // example, "80,120," gives three parts and len 2, and len is capped at the column count.
          int len = widths.Length - 1;
          if (len > this.lvOperation.Columns.Count) len = this.lvOperation.Columns.Count;
          for (int i = 0; i < len; i++)
            this.lvOperation.Columns[i].Width = System.Convert.ToInt32(widths[i]);
        }

        string event_LVWColumeWidth = (string)key.GetValue("eventListColumeWidth", "");
        if (event_LVWColumeWidth.Length > 0)
        {
          string[] widths = event_LVWColumeWidth.Split(',');
          int len = widths.Length - 1;
          if (len > this.lvEventList.Columns.Count) len = this.lvEventList.Columns.Count;
          for (int i = 0; i < len; i++)
            this.lvEventList.Columns[i].Width = System.Convert.ToInt32(widths[i]);
        }

        // With no stored value, the checkbox defaults to checked.
        int bShowCancelConfirmDlg = (int)key.GetValue("ShowCancelConfirmDlg", (int)CkShowConfirmationDlg.CKFLAG_TRUE);
        ckShowCancelConfirmDlg.Checked = (bShowCancelConfirmDlg == (int)CkShowConfirmationDlg.CKFLAG_TRUE);
      }
      catch (Exception e)
      {
        CppWraper.LogException(e);
      }
    }

    /// <summary>
    /// Writes each list's column widths as a comma-terminated string and the checkbox as 1 or 0.
    /// </summary>
    void SaveState(object sender, RegistryKey key)
    {
      try
      {
        string op_LVWColumeWidth = "";
        // Two columns of width 80 and 120 produce "80,120,".
        foreach (ColumnHeader ci in this.lvOperation.Columns)
          op_LVWColumeWidth = op_LVWColumeWidth + ci.Width.ToString() + ",";
        key.SetValue("operationListColumeWidth", op_LVWColumeWidth);

        string event_LVWColumeWidth = "";
        foreach (ColumnHeader ci in this.lvEventList.Columns)
          event_LVWColumeWidth = event_LVWColumeWidth + ci.Width.ToString() + ",";
        key.SetValue("eventListColumeWidth", event_LVWColumeWidth);

        key.SetValue("ShowCancelConfirmDlg", Convert.ToInt32(ckShowCancelConfirmDlg.Checked));
      }
      catch (Exception e)
      {
        CppWraper.LogException(e);
      }
    }

    /// <summary>
    /// Enables Delete Folder for every node except the one whose text equals rootScriptFolderName.
    /// </summary>
    private void cmsFolder_Opening(object sender, CancelEventArgs e)
    {
      if (this.rightClickedScriptTreeNode.Text == this.rootScriptFolderName)
      {
        this.tsmiDeleteFolder.Enabled = false;
      }
      else
      {
        this.tsmiDeleteFolder.Enabled = true;
      }
    }

    #region GUIMonitor

    /// <summary>
    /// Opens the Events tab for the double-clicked operation. If the task already has a row, that
    /// row is selected; otherwise the event filter is set to that task and applied. Focus always
    /// ends on the event list.
    /// </summary>
    private void lvOperation_DoubleClick(object sender, EventArgs e)
    {
      // Jumping is refused while events are being fetched.
      if (bEventsInProgrssing)
      {
        MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_FETCH_EVENT_INPROGRESS"));
        return;
      }
      // SelectedItems[0] throws when nothing is selected instead of returning null.
      if (this.lvOperation.SelectedItems.Count == 0) return;
      ListViewItem selectedOprItem = this.lvOperation.SelectedItems[0];
      if (selectedOprItem == null) return;
      try
      {
        OperationData oprData = (OperationData)selectedOprItem.Tag;
        // The whole task ID is matched, so task 12 never selects the rows of task 123.
        ListViewItem item = FindListViewItem(this.lvEventList, oprData.taskID.ToString());
        // The flag is cleared only for the tab switch, so the selection handler sets the event
        // timer interval without fetching.
        this.bCallEventTimeTick = false;
        // Events is the tab directly after Operations, whether or not the Command tab is present.
        this.tabControl1.SelectTab(this.tabControl1.SelectedIndex + 1);
        this.bCallEventTimeTick = true;
        lvwEventColumnSorter.SortColumn = 3;
        lvwEventColumnSorter.Order = SortOrder.Descending;
        ListViewExtensions.SetSortIcon(lvEventList, this.lvwEventColumnSorter.SortColumn, this.lvwEventColumnSorter.Order);

        // With no row for the task, the filter is used instead, but only when the task ID appears
        // in cbTaskID; otherwise only the tab switch happens.
        if (item == null)
        {
          int index = this.cbTaskID.FindStringExact(oprData.taskID.ToString());
          if(index>-1)
          {
            this.cbTaskID.ClearSelection();
            this.cbTaskID.CheckBoxItems[index].Checked=true;
            this.cbTaskID.Text=oprData.taskID.ToString();

            this.cbComponents.ClearSelection();
            // Checks the component entry at index 1 and shows ALL; cbComponents must hold at least
            // two entries.
            this.cbComponents.CheckBoxItems[1].Checked=true;
            this.cbComponents.Text="ALL";

            this.cbDebugLevel.Text="info";  

            // Called with null arguments to run the same filter path as the Apply button.
            this.btnApplyFilter_Click(null,null);
          }          
        }
        else
        {
          // Sorting first puts the row in its place under the restored sort before it is scrolled
          // into view.
          this.lvEventList.Sort();

          this.selectedEventItem = item;
          this.lvEventList.TopItem = item;
          this.indexDelta = 0;
          item.Selected = true;
          item.Focused = true;
          item.EnsureVisible();
        }
      }
      catch (Exception ex)
      {
        CppWraper.LogException(ex);
      }
      // Runs even after a logged exception.
      this.lvEventList.Focus();
    }

    #endregion

    #endregion

    #region SolteroMethods

    #region ScriptPage

    /// <summary>
    /// Deselection events are ignored, so the detail pane keeps the last selected operation.
    /// </summary>
    private void lvOperation_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
    {
      if (e.IsSelected)
      {
        DisplayDetail(e.Item);
      }
    }

    private void lvOperation_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      // Determine if clicked column is already the column that is being sorted.
      if (e.Column == lvwOperationColumnSorter.SortColumn)
      {
        // Reverse the current sort direction for this column.
        if (lvwOperationColumnSorter.Order == SortOrder.Ascending)
        {
          lvwOperationColumnSorter.Order = SortOrder.Descending;
        }
        else
        {
          lvwOperationColumnSorter.Order = SortOrder.Ascending;
        }
      }
      else
      {
        // Set the column number that is to be sorted; default to ascending.
        lvwOperationColumnSorter.SortColumn = e.Column;
        lvwOperationColumnSorter.Order = SortOrder.Ascending;
      }
      // Perform the sort with these new sort options.
      this.lvOperation.Sort();
      // The icon goes on the clicked column, which is now the sort column in either branch.
      ListViewExtensions.SetSortIcon(lvOperation, e.Column, this.lvwOperationColumnSorter.Order);
    }

    #endregion

    #region CommandPage

    #endregion

    #endregion
  }
}
