/*
 * Declares the flag value used for the kept confirm choices and builds the cancel-confirmation
 * dialog in code. The caller shows it modally, reads OK or Cancel from the result, then asks
 * PopupDialog whether the box should appear next time. Both buttons close it through their
 * DialogResult, and Escape maps to Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALVEVO
{
    /// <summary>
    /// Values of the kept "show cancel/restore confirm dialog box" choices.
    /// </summary>
    public enum CkShowConfirmationDlg
    {
        /// <summary>
        /// This is the only member, so any other stored value has no name in this enum.
        /// </summary>
        CKFLAG_TRUE = 1
    }

    /// <summary>
    /// Asks before a task is cancelled. OK goes ahead; PopupDialog() tells whether to ask again
    /// next time.
    /// </summary>
    public class CancelConfirmDlg : Form
    {
        private Label lblMessage;
        private CheckBox ckDontAsk;
        private Button btnOK;
        private Button btnCancel;

        public CancelConfirmDlg()
        {
            this.lblMessage = new Label();
            this.ckDontAsk = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();

            this.lblMessage.Text = "Are you sure you want to cancel this task?";
            this.lblMessage.Location = new Point(12, 15);
            this.lblMessage.Size = new Size(300, 30);

            this.ckDontAsk.Text = "Don't ask me again";
            this.ckDontAsk.Location = new Point(12, 50);
            this.ckDontAsk.AutoSize = true;

            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(156, 80);

            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(237, 80);

            this.ClientSize = new Size(324, 115);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.ckDontAsk);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Cancel Task";
        }

        public bool PopupDialog()
        {
            // The check box is read whatever button closed the dialog. Ticking it and then
            // pressing Cancel still returns false, while unticked returns true, meaning ask again.
            return !ckDontAsk.Checked;
        }
    }
}
