namespace prinoDor.Albums
{
    partial class frmSildeShowMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ChangeNowPhoto -= new deleChangeNowPhoto(NowPhoto);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.picbackimage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picbackimage)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 3000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // picbackimage
            // 
            this.picbackimage.BackColor = System.Drawing.Color.Transparent;
            this.picbackimage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picbackimage.Location = new System.Drawing.Point(0, 0);
            this.picbackimage.Name = "picbackimage";
            this.picbackimage.Size = new System.Drawing.Size(497, 249);
            this.picbackimage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picbackimage.TabIndex = 1;
            this.picbackimage.TabStop = false;
            // 
            // frmSildeShowMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.ClientSize = new System.Drawing.Size(497, 249);
            this.Controls.Add(this.picbackimage);
            this.Font = new System.Drawing.Font("Arial", 8.25F);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "frmSildeShowMain";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.frmSildeShowMain_Load);
            this.SizeChanged += new System.EventHandler(this.frmSildeShowMain_SizeChanged);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmSildeShowMain_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.picbackimage)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox picbackimage;
        private System.Windows.Forms.Timer timer1;
    }
}
