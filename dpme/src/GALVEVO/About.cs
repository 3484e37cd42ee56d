/*
 * Builds the About box in code from the OEMConstants strings and the running application's
 * version, with one OK button that closes it. The link label passes its own text to Process.Start
 * when clicked, so that text is what gets opened. A failure to open it is only logged.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DTOEM;

namespace GALVEVO
{
    /// <summary>
    /// Product name, version, copyright and the company link.
    /// </summary>
    public class About : Form
    {
        public About()
        {
            Label lblProduct = new Label();
            Label lblVersion = new Label();
            Label lblCopyright = new Label();
            LinkLabel lnkCompany = new LinkLabel();
            Button btnOK = new Button();

            lblProduct.Text = OEMConstants.VERS_PRODUCTNAME_SHORT_STR;
            lblProduct.Font = new Font(this.Font, FontStyle.Bold);
            lblProduct.Location = new Point(12, 12);
            lblProduct.AutoSize = true;

            lblVersion.Text = "Version " + Application.ProductVersion;
            lblVersion.Location = new Point(12, 37);
            lblVersion.AutoSize = true;

            lblCopyright.Text = OEMConstants.VERS_LEGALCOPYRIGHT_STR;
            lblCopyright.Location = new Point(12, 62);
            lblCopyright.Size = new Size(370, 30);

            lnkCompany.Text = OEMConstants.VERS_COMPANYLINK_STR;
            lnkCompany.Location = new Point(12, 97);
            lnkCompany.AutoSize = true;
            lnkCompany.LinkClicked += delegate
            {
                // Opening the link can fail, for instance when nothing on the machine handles it.
                // The exception is logged and the dialog stays open.
                try
                {
                    Process.Start(OEMConstants.VERS_COMPANYLINK_STR);
                }
                catch (Exception ex)
                {
                    CppWraper.LogException(ex);
                }
            };

            btnOK.Text = "OK";
            // DialogResult on the button closes the modal form without any Click handler. As
            // AcceptButton, it also answers Enter.
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(307, 125);

            this.ClientSize = new Size(394, 160);
            this.Controls.AddRange(new Control[] { lblProduct, lblVersion, lblCopyright, lnkCompany, btnOK });
            this.AcceptButton = btnOK;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About " + OEMConstants.VERS_PRODUCTNAME_SHORT_STR;
        }
    }
}
