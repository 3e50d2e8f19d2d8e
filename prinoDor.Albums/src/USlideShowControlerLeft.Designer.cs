namespace prinoDor.Albums
{
    partial class USlideShowControlerLeft
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.radPanel1 = new Telerik.WinControls.UI.RadPanel();
            this.picNext = new System.Windows.Forms.PictureBox();
            this.picPlay = new System.Windows.Forms.PictureBox();
            this.picPre = new System.Windows.Forms.PictureBox();
            this.picSplite = new System.Windows.Forms.PictureBox();
            this.picMax = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).BeginInit();
            this.radPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPlay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPre)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSplite)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMax)).BeginInit();
            this.SuspendLayout();
            // 
            // radPanel1
            // 
            this.radPanel1.BackgroundImage = global::prinoDor.Albums.Properties.Resources.play_bg1;
            this.radPanel1.Controls.Add(this.picNext);
            this.radPanel1.Controls.Add(this.picPlay);
            this.radPanel1.Controls.Add(this.picPre);
            this.radPanel1.Controls.Add(this.picSplite);
            this.radPanel1.Controls.Add(this.picMax);
            this.radPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radPanel1.Location = new System.Drawing.Point(0, 0);
            this.radPanel1.Name = "radPanel1";
            this.radPanel1.Size = new System.Drawing.Size(132, 30);
            this.radPanel1.TabIndex = 0;
            // 
            // picNext
            // 
            this.picNext.BackgroundImage = global::prinoDor.Albums.Properties.Resources.Icons_rplay;
            this.picNext.Image = global::prinoDor.Albums.Properties.Resources.Icons_rplay1;
            this.picNext.Location = new System.Drawing.Point(102, 6);
            this.picNext.Name = "picNext";
            this.picNext.Size = new System.Drawing.Size(19, 17);
            this.picNext.TabIndex = 4;
            this.picNext.TabStop = false;
            this.picNext.Tag = "Next";
            // 
            // picPlay
            // 
            this.picPlay.BackgroundImage = global::prinoDor.Albums.Properties.Resources.Icons_play;
            this.picPlay.Image = global::prinoDor.Albums.Properties.Resources.Icon_stop1;
            this.picPlay.Location = new System.Drawing.Point(62, 4);
            this.picPlay.Name = "picPlay";
            this.picPlay.Size = new System.Drawing.Size(36, 22);
            this.picPlay.TabIndex = 3;
            this.picPlay.TabStop = false;
            this.picPlay.Tag = "Play";
            // 
            // picPre
            // 
            this.picPre.Image = global::prinoDor.Albums.Properties.Resources.Icons_lplay2;
            this.picPre.Location = new System.Drawing.Point(40, 6);
            this.picPre.Name = "picPre";
            this.picPre.Size = new System.Drawing.Size(19, 17);
            this.picPre.TabIndex = 2;
            this.picPre.TabStop = false;
            this.picPre.Tag = "Pre";
            // 
            // picSplite
            // 
            this.picSplite.BackgroundImage = global::prinoDor.Albums.Properties.Resources.viewjg;
            this.picSplite.Location = new System.Drawing.Point(36, 5);
            this.picSplite.Name = "picSplite";
            this.picSplite.Size = new System.Drawing.Size(1, 21);
            this.picSplite.TabIndex = 1;
            this.picSplite.TabStop = false;
            // 
            // picMax
            // 
            this.picMax.BackgroundImage = global::prinoDor.Albums.Properties.Resources.Icons_lr;
            this.picMax.Image = global::prinoDor.Albums.Properties.Resources.Icons_lr1;
            this.picMax.Location = new System.Drawing.Point(10, 5);
            this.picMax.Name = "picMax";
            this.picMax.Size = new System.Drawing.Size(24, 21);
            this.picMax.TabIndex = 0;
            this.picMax.TabStop = false;
            this.picMax.Tag = "Max";
            // 
            // USlideShowControlerLeft
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.radPanel1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "USlideShowControlerLeft";
            this.Size = new System.Drawing.Size(132, 30);
            this.Load += new System.EventHandler(this.USlideShowControlerLeft_Load);
            ((System.ComponentModel.ISupportInitialize)(this.radPanel1)).EndInit();
            this.radPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPlay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPre)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSplite)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMax)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Telerik.WinControls.UI.RadPanel radPanel1;
        private System.Windows.Forms.PictureBox picMax;
        private System.Windows.Forms.PictureBox picSplite;
        private System.Windows.Forms.PictureBox picPre;
        private System.Windows.Forms.PictureBox picPlay;
        private System.Windows.Forms.PictureBox picNext;
    }
}
