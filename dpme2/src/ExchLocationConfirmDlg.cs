/*
 * Builds a two-choice dialog in code. Its two radio buttons share one container, so checking one
 * unchecks the other, and the original location starts checked. The caller shows it modally and,
 * after OK, reads IsOriginal. Cancel and Escape close it with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DPME
{
    /// <summary>
    /// Asks whether the selected items go back to their original location or to another folder.
    /// </summary>
    public class ExchLocationConfirmDlg : Form
    {
        private RadioButton rbOriginal;
        private RadioButton rbAlternate;

        public ExchLocationConfirmDlg()
        {
            Label lblMessage = new Label();
            Button btnOK = new Button();
            Button btnCancel = new Button();
            this.rbOriginal = new RadioButton();
            this.rbAlternate = new RadioButton();

            lblMessage.Text = "Where do you want to recover the selected items?";
            lblMessage.Location = new Point(12, 12);
            lblMessage.AutoSize = true;

            this.rbOriginal.Text = "Recover to the original location";
            // Starting checked makes the original location the answer when the user just presses
            // OK or Enter.
            this.rbOriginal.Checked = true;
            this.rbOriginal.Location = new Point(24, 40);
            this.rbOriginal.AutoSize = true;

            this.rbAlternate.Text = "Recover to an alternate location";
            this.rbAlternate.Location = new Point(24, 65);
            this.rbAlternate.AutoSize = true;

            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(156, 100);

            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(237, 100);

            this.ClientSize = new Size(324, 135);
            this.Controls.AddRange(new Control[] { lblMessage, this.rbOriginal, this.rbAlternate, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Recovery Location";
        }

        public bool IsOriginal()
        {
            // Only one of the two can be checked, so false here means the alternate location was
            // chosen. The value reads the same whichever button closed the dialog.
            return rbOriginal.Checked;
        }
    }
}
