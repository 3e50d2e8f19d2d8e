/*
 * The uninstaller's message dialog: shows MSGContent above an OK button that closes it.
 */
namespace prinoDor.unInstall2
{
    using System.Drawing;
    using System.Windows.Forms;

    public class frmSysQuestion : Form
    {
        private Label lblContent;
        private Button btnOK;

        public frmSysQuestion()
        {
            this.lblContent = new Label();
            this.btnOK = new Button();
            this.lblContent.Location = new Point(12, 12);
            this.lblContent.Size = new Size(296, 48);
            this.lblContent.TextAlign = ContentAlignment.MiddleCenter;
            this.btnOK.Location = new Point(122, 68);
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            this.btnOK.DialogResult = DialogResult.OK;
            base.ClientSize = new Size(320, 100);
            base.Controls.Add(this.lblContent);
            base.Controls.Add(this.btnOK);
            base.AcceptButton = this.btnOK;
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.ShowInTaskbar = false;
            this.Text = "prinoDor";
        }

        public string MSGContent
        {
            get { return this.lblContent.Text; }
            set { this.lblContent.Text = value; }
        }
    }
}
