/*
 * Builds a resizable, always-on-top tool window holding a read-only scrolling text box and an OK
 * button. The owner shows it without waiting and may replace Message while it is open. OK or Enter
 * closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALVEVO
{
    /// <summary>
    /// Modeless warning that tasks are paused. Message may be set again while it shows; closing
    /// disposes it.
    /// </summary>
    public class PauseMessageBox : Form
    {
        private TextBox txtMessage;
        private Button btnOK;

        public PauseMessageBox()
        {
            this.txtMessage = new TextBox();
            this.btnOK = new Button();

            this.txtMessage.Multiline = true;
            this.txtMessage.ReadOnly = true;
            this.txtMessage.ScrollBars = ScrollBars.Vertical;
            this.txtMessage.Location = new Point(12, 12);
            this.txtMessage.Size = new Size(360, 110);
            this.txtMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.btnOK.Text = "OK";
            this.btnOK.Location = new Point(297, 130);
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // Close on a form shown modelessly also disposes it, so this instance cannot be shown
            // again after OK.
            this.btnOK.Click += delegate { Close(); };

            this.ClientSize = new Size(384, 165);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.btnOK);
            this.AcceptButton = this.btnOK;
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Text = "Warning";
        }

        public string Message
        {
            set
            {
                // Line ends are first folded to \n and then widened, so "a\r\nb" and "a\nb" both
                // show as two lines. A null value throws here.
                txtMessage.Text = value.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            }
        }
    }
}
