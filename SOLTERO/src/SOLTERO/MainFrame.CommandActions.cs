/*
 * Validates a grid of source/target path pairs, then runs the loaded command through
 * commandFileMgr and reports the result in message boxes; the click handlers route to Execute,
 * New, Open, Save and SaveAs. Execute first scans the grid to count complete rows and remember the
 * first source path. For file-type objects it then rejects any source that is an existing
 * directory. When no OperationName parameter is set, a temporary name is built from the first
 * source path for the run and cleared afterwards. The Execute toolbar button stays disabled while
 * the command runs.
 */
using System;
using System.IO;
using System.Windows.Forms;

using GALVEVO;
using DTOEM;

namespace SOLTERO
{
    public partial class MainFrame : Form
    {
		/// <summary>
		/// Each validation failure shows a message, focuses the grid and returns before any
		/// parameter is touched or the command runs.
		/// </summary>
		private void Execute()
		{
			// check inputed project and count of elements
			int usedCount = 0;
			string firstSrcPath = "";
			foreach (DataGridViewRow row in dgvSourceTargetPaires.Rows)
			{
				// check empty line
				string srcPath = (string)row.Cells[0].Value ?? "";
				string tgtPath = (string)row.Cells[2].Value ?? "";
				srcPath = srcPath.Trim();
				tgtPath = tgtPath.Trim();
				// A row counts as blank only when both cells trim to empty, and blank rows are
				// skipped rather than counted; a row with just one side filled is rejected.
				if (srcPath.Length == 0 && tgtPath.Length == 0)
				{
					continue;	// skip empty line
				}
				// line not empty, check avail
				if (srcPath.Length <= 0 || tgtPath.Length <= 0)
				{
					MessageBox.Show(CppWraper.RcmgrGetstring("GUI_ERR_SOURCE_TARGET_CANNOT_EMPTY"),
						OEMConstants.VERS_PRODUCTNAME_SHORT_STR,
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					dgvSourceTargetPaires.Focus();
					return;
				}
				else
				{
					// firstSrcPath keeps the trimmed source of the first complete row, which later
					// seeds the temporary operation name.
					if (usedCount == 0)
						firstSrcPath = srcPath;
					usedCount++;
				}
			}
			if (0 == usedCount)
			{
				MessageBox.Show(CppWraper.RcmgrGetstring("GUI_ERR_SOURCE_TARGET_CANNOT_EMPTY"),
					OEMConstants.VERS_PRODUCTNAME_SHORT_STR,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				dgvSourceTargetPaires.Focus();
				return;
			}

			// Example: three complete rows against a limit of 2 gives 3 > 2, so the run is refused
			// and the message shows the limit of 2.
			if (usedCount > numMaxSTPairs.Value)
			{
				MessageBox.Show(string.Format(CppWraper.RcmgrGetstring("GUI_ERR_ST_COUNT_BIG"), numMaxSTPairs.Value), OEMConstants.VERS_PRODUCTNAME_SHORT_STR,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				dgvSourceTargetPaires.Focus();
				return;
			}

			// In file mode each non-empty source is checked with Directory.Exists, and the first
			// one that names a directory stops the run.
			if (objectType == ObjectType.OBJ_TYPE_FILE)
			{
				foreach (DataGridViewRow row in dgvSourceTargetPaires.Rows)
				{
					// check directory
					string srcPath = (string)row.Cells[0].Value ?? "";
					srcPath = srcPath.Trim();
					if (srcPath.Length > 0 && Directory.Exists(srcPath))
					{
						MessageBox.Show(
							string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_TRIAL_VERSION_INFO"),
							OEMConstants.VERS_COMPANYNAME_STR, OEMConstants.VERS_COMPANYLINK_STR),
							OEMConstants.VERS_PRODUCTNAME_SHORT_STR,
							MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						dgvSourceTargetPaires.Focus();
						return;
					}
				}
			}

			// operation started
			tsbCommand_Execute.Enabled = false;
			String strErrMsg = "";
			commandFileMgr.SetParameterNoDirty("ShowProgressBar", "NO");

			string operationName = commandFileMgr.GetParameter("OperationName", "");
			bool tempOpName = false;
			if (operationName.Length == 0)
			{
				// user does not specify operationName, we generate a temporary operationName from the
				// first filled row
				operationName = "[BEAM]" + firstSrcPath;
				commandFileMgr.SetParameterNoDirty("OperationName", operationName);
				tempOpName = true;
			}

			// running command
			int rev = commandFileMgr.Execute(ref strErrMsg);

			// operation finished, check result
			if (tempOpName)
			{
				// restore "OperationName"
				commandFileMgr.SetParameterNoDirty("OperationName", "");
			}

			// A return value of 0 means success; any other value shows the failure message with
			// strErrMsg, which the Execute call filled.
			if (rev == 0)
			{
				MessageBox.Show(CppWraper.RcmgrGetstring("GUI", "STR_GUI_COMMAND_SUCCESS"), OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
			}
			else
			{
				MessageBox.Show(string.Format(CppWraper.RcmgrGetstring("GUI", "STR_GUI_COMMAND_FAILED"), strErrMsg), OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
			}

			// operation finish, enabled the button
			tsbCommand_Execute.Enabled = true;
		}

		private void tsbCommand_Open_Click(object sender, EventArgs e)
		{
			Open();
		}

		private void tsbCommand_New_Click(object sender, EventArgs e)
		{
			New();
		}

		private void tsbCommand_Save_Click(object sender, EventArgs e)
		{
			Save();
		}

		private void tsbCommand_SaveAs_Click(object sender, EventArgs e)
		{
			SaveAs();
		}

		private void tsbCommand_Execute_Click(object sender, EventArgs e)
		{
			Execute();
		}

		private void btnNew_Click(object sender, EventArgs e)
		{
			New();
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			Save();
		}

		private void btnSaveAs_Click(object sender, EventArgs e)
		{
			SaveAs();
		}

		private void btnExecute_Click(object sender, EventArgs e)
		{
			Execute();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Adds two fixed sample rows with the source in column 0 and the target in column 2, the
		/// cells Execute reads, and "..." in columns 1 and 3.
		/// </summary>
		private void PopulateDataGridView()
		{
			string[] row0 = { "c:\\sqldb\\log", "...", "d:\\sqldb\\log", "..." };
			dgvSourceTargetPaires.Rows.Add(row0);

			string[] row1 = { "c:\\sqldb\\bin", "...", "e:\\sqldb\\bin", "..." };
			dgvSourceTargetPaires.Rows.Add(row1);
		}

		/// <summary>
		/// Disposes the designer component container only during explicit disposal, then lets Form
		/// release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
    }
}
