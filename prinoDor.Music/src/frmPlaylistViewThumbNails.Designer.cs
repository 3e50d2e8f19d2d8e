namespace prinoDor.Music
{
    partial class frmPlaylistViewThumbNails
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch
            {
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPlaylistViewThumbNails));
            this.palListView = new Telerik.WinControls.UI.RadPanel();
            this.filelistView = new prinoDor.Libraries.MyListview();
            this.radVScrollBar = new Telerik.WinControls.UI.RadVScrollBar();
            this.ScrollTimer = new System.Windows.Forms.Timer(this.components);
            this.MoveTimer = new System.Windows.Forms.Timer(this.components);
            this.myGridViewMenu = new prinoDor.Libraries.MyGridViewMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.palListView)).BeginInit();
            this.palListView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radVScrollBar)).BeginInit();
            this.SuspendLayout();
            // 
            // palListView
            // 
            this.palListView.AutoScroll = true;
            this.palListView.BackColor = System.Drawing.Color.Transparent;
            this.palListView.Controls.Add(this.filelistView);
            this.palListView.Controls.Add(this.radVScrollBar);
            this.palListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.palListView.Location = new System.Drawing.Point(0, 0);
            this.palListView.Name = "palListView";
            this.palListView.Size = new System.Drawing.Size(518, 249);
            this.palListView.TabIndex = 0;
            this.palListView.ThemeName = "ControlDefault";
            // 
            // filelistView
            // 
            this.filelistView.AllowDrop = true;
            this.filelistView.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.filelistView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("filelistView.BackgroundImage")));
            this.filelistView.BackgroundImageTiled = true;
            this.filelistView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.filelistView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filelistView.ForeColor = System.Drawing.Color.White;
            this.filelistView.HideSelection = false;
            this.filelistView.Location = new System.Drawing.Point(0, 0);
            this.filelistView.Name = "filelistView";
            this.filelistView.Size = new System.Drawing.Size(501, 249);
            this.filelistView.TabIndex = 2;
            this.filelistView.UseCompatibleStateImageBehavior = false;
            this.filelistView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.filelistView_MouseDoubleClick);
            this.filelistView.SizeChanged += new System.EventHandler(this.filelistView_SizeChanged);
            this.filelistView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.filelistView_MouseUp);
            this.filelistView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filelistView_KeyDown);
            // 
            // radVScrollBar
            // 
            this.radVScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.radVScrollBar.ForeColor = System.Drawing.Color.Transparent;
            this.radVScrollBar.Location = new System.Drawing.Point(501, 0);
            this.radVScrollBar.Name = "radVScrollBar";
            this.radVScrollBar.RootElement.ForeColor = System.Drawing.Color.Transparent;
            this.radVScrollBar.Size = new System.Drawing.Size(17, 249);
            this.radVScrollBar.TabIndex = 1;
            this.radVScrollBar.Text = "radVScrollBar";
            this.radVScrollBar.ThemeName = "ControlDefault";
            this.radVScrollBar.Visible = false;
            // 
            // MoveTimer
            // 
            this.MoveTimer.Interval = 1;
            // 
            // myGridViewMenu
            // 
            this.myGridViewMenu.ThemeName = "Office2007Black";
            // 
            // frmPlaylistViewThumbNails
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BorderColor = System.Drawing.Color.Transparent;
            this.ClientSize = new System.Drawing.Size(518, 249);
            this.Controls.Add(this.palListView);
            this.Font = new System.Drawing.Font("Arial", 8.25F);
            this.Name = "frmPlaylistViewThumbNails";
            this.Opacity = 0D;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.UFormViewThumbNails_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPlaylistViewThumbNails_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.palListView)).EndInit();
            this.palListView.ResumeLayout(false);
            this.palListView.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.radVScrollBar)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Telerik.WinControls.UI.RadPanel palListView;
        private Telerik.WinControls.UI.RadVScrollBar radVScrollBar;
        private prinoDor.Libraries.MyListview filelistView;
        private prinoDor.Libraries.MyGridViewMenu myGridViewMenu;
    }
}
