namespace prinoDor.Video
{
    partial class frmVideoViewDetails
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
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            this.office2007BlackTheme1 = new Telerik.WinControls.Themes.Office2007BlackTheme();
            this.MoveTimer = new System.Windows.Forms.Timer(this.components);
            this.myGridViewMenu = new prinoDor.Libraries.MyGridViewMenu(this.components);
            this.FileTreeListView = new System.Windows.Forms.TreeListView();
            this.SuspendLayout();
            // 
            // MoveTimer
            // 
            this.MoveTimer.Interval = 1000;
            // 
            // myGridViewMenu
            // 
            this.myGridViewMenu.ThemeName = "Office2007Black";
            // 
            // FileTreeListView
            // 
            this.FileTreeListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.FileTreeListView.AllowDrop = true;
            this.FileTreeListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.None;
            this.FileTreeListView.Comparer = treeListViewItemCollectionComparer1;
            this.FileTreeListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FileTreeListView.Font = new System.Drawing.Font("Arial", 8.25F);
            this.FileTreeListView.FullRowSelect = false;
            this.FileTreeListView.HideSelection = false;
            this.FileTreeListView.LabelEdit = true;
            this.FileTreeListView.Location = new System.Drawing.Point(0, 0);
            this.FileTreeListView.Name = "FileTreeListView";
            this.FileTreeListView.ShowItemToolTips = true;
            this.FileTreeListView.Size = new System.Drawing.Size(518, 269);
            this.FileTreeListView.Sorting = System.Windows.Forms.SortOrder.None;
            this.FileTreeListView.TabIndex = 1;
            this.FileTreeListView.UseCompatibleStateImageBehavior = false;
            this.FileTreeListView.AfterLabelEdit += new System.Windows.Forms.TreeListViewLabelEditEventHandler(this.FileTreeListView_AfterLabelEdit);
            this.FileTreeListView.SelectedIndexChanged += new System.EventHandler(this.FileTreeListView_SelectedIndexChanged);
            this.FileTreeListView.DoubleClick += new System.EventHandler(this.FileTreeListView_DoubleClick);
            this.FileTreeListView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FileTreeListView_MouseUp);
            this.FileTreeListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.FileTreeListView_DragDrop);
            this.FileTreeListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.FileTreeListView_ColumnClick);
            this.FileTreeListView.Leave += new System.EventHandler(this.FileTreeListView_Leave);
            this.FileTreeListView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FileTreeListView_MouseMove);
            this.FileTreeListView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.fileGridControl_MouseDown);
            this.FileTreeListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.FileTreeListView_ItemSelectionChanged);
            this.FileTreeListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.FileTreeListView_DragEnter);
            this.FileTreeListView.BeforeLabelEdit += new System.Windows.Forms.TreeListViewBeforeLabelEditEventHandler(this.FileTreeListView_BeforeLabelEdit);
            this.FileTreeListView.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.FileTreeListView_ColumnWidthChanging);
            this.FileTreeListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FileTreeListView_KeyDown);
            this.FileTreeListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.FileTreeListView_ItemDrag);
            // 
            // frmVideoViewDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(518, 269);
            this.Controls.Add(this.FileTreeListView);
            this.Font = new System.Drawing.Font("Arial", 8.25F);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "frmVideoViewDetails";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.frmVideoViewDetails_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVideoViewDetails_FormClosing);
            this.ResumeLayout(false);

        }

        #endregion

        private Telerik.WinControls.Themes.Office2007BlackTheme office2007BlackTheme1;
        private System.Windows.Forms.Timer MoveTimer;
        private prinoDor.Libraries.MyGridViewMenu myGridViewMenu;
        private System.Windows.Forms.TreeListView FileTreeListView;
    }
}
