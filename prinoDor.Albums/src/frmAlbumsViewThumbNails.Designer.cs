namespace prinoDor.Albums
{
    partial class frmAlbumsViewThumbNails
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.palListView = new Telerik.WinControls.UI.RadPanel();
            this.filelistView = new prinoDor.Libraries.MyListview();
            this.ScrollTimer = new System.Windows.Forms.Timer(this.components);
            this.MoveTimer = new System.Windows.Forms.Timer(this.components);
            this.myGridViewMenu = new prinoDor.Libraries.MyGridViewMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.palListView)).BeginInit();
            this.palListView.SuspendLayout();
            this.SuspendLayout();
            // 
            // palListView
            // 
            this.palListView.AutoScroll = true;
            this.palListView.BackColor = System.Drawing.Color.Transparent;
            this.palListView.Controls.Add(this.filelistView);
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
            this.filelistView.BackgroundImage = global::prinoDor.Albums.Properties.Resources.bg_Listview;
            this.filelistView.BackgroundImageTiled = true;
            this.filelistView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.filelistView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filelistView.ForeColor = System.Drawing.Color.White;
            this.filelistView.LabelEdit = true;
            this.filelistView.Location = new System.Drawing.Point(0, 0);
            this.filelistView.Name = "filelistView";
            this.filelistView.Size = new System.Drawing.Size(518, 249);
            this.filelistView.TabIndex = 2;
            this.filelistView.UseCompatibleStateImageBehavior = false;
            this.filelistView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.filelistView_MouseDoubleClick);
            this.filelistView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.filelistView_AfterLabelEdit);
            this.filelistView.SelectedIndexChanged += new System.EventHandler(this.filelistView_SelectedIndexChanged);
            this.filelistView.SizeChanged += new System.EventHandler(this.filelistView_SizeChanged);
            this.filelistView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.filelistView_MouseUp);
            this.filelistView.DragDrop += new System.Windows.Forms.DragEventHandler(this.filelistView_DragDrop);
            this.filelistView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.filelistView_MouseDown);
            this.filelistView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.filelistView_ItemSelectionChanged);
            this.filelistView.DragEnter += new System.Windows.Forms.DragEventHandler(this.filelistView_DragEnter);
            this.filelistView.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.filelistView_BeforeLabelEdit);
            this.filelistView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filelistView_KeyDown);
            this.filelistView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.filelistView_ItemDrag);
            // 
            // MoveTimer
            // 
            this.MoveTimer.Interval = 1;
            // 
            // myGridViewMenu
            // 
            this.myGridViewMenu.ThemeName = "Office2007Black";
            // 
            // frmAlbumsViewThumbNails
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BorderColor = System.Drawing.Color.Transparent;
            this.ClientSize = new System.Drawing.Size(518, 249);
            this.Controls.Add(this.palListView);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "frmAlbumsViewThumbNails";
            this.Opacity = 0D;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.UFormViewThumbNails_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmAlbumsViewThumbNails_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmAlbumsViewThumbNails_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.palListView)).EndInit();
            this.palListView.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Telerik.WinControls.UI.RadPanel palListView;
        private System.Windows.Forms.Timer ScrollTimer;
        private System.Windows.Forms.Timer MoveTimer;
        private prinoDor.Libraries.MyListview filelistView;
        private prinoDor.Libraries.MyGridViewMenu myGridViewMenu;
    }
}
