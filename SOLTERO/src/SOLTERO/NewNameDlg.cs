/*
 * Builds a small fixed dialog in code with a label, a text box and OK and Cancel buttons. The
 * caller shows it modally and reads NewName once DialogResult is OK. Cancel and Escape close it
 * through CancelButton. OK and Enter go through btnOK_Click, which sets DialogResult only after
 * the name passes its check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GALVEVO;
using DTOEM;

namespace SOLTERO
{
    /// <summary>
    /// Asks for the name of a new script folder (isFolder) or script. OK is refused for an empty
    /// name or one holding a character a file name cannot hold.
    /// </summary>
    public class NewNameDlg : Form
    {
        private TextBox textName = new TextBox();

        public NewNameDlg(bool isFolder)
        {
            Label label = new Label();
            Button btnOK = new Button();
            Button btnCancel = new Button();

            label.Text = isFolder ? "Folder name:" : "Script name:";
            label.Location = new Point(12, 15);
            label.AutoSize = true;
            textName.Location = new Point(12, 35);
            textName.Size = new Size(300, 20);
            btnOK.Text = "OK";
            btnOK.Location = new Point(156, 70);
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(237, 70);

            this.ClientSize = new Size(324, 105);
            this.Controls.AddRange(new Control[] { label, textName, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = isFolder ? "New Folder" : "New Script";
        }

        public string NewName
        {
            // Leading and trailing spaces are dropped here, so both the check and the caller see
            // the trimmed name. A name made only of spaces counts as empty.
            get { return textName.Text.Trim(); }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The set holds backslash, slash, colon, star, question mark, double quote, both angle
            // brackets and bar. For example, "a:b" is refused while "a.b" passes.
            if (NewName.Length == 0 || NewName.IndexOfAny("\\/:*?\"<>|".ToCharArray()) > -1)
            {
                MessageBox.Show(CppWraper.RcmgrGetstring("GUI_ERR_INVALID_TREE_NODE_LABEL"), OEMConstants.VERS_PRODUCTNAME_SHORT_STR);
                // Returning without setting DialogResult keeps the dialog open so the name can be
                // corrected.
                return;
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
