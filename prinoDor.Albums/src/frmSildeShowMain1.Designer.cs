using System;
using System.Windows.Forms;

namespace prinoDor.Albums
{
        partial class frmSildeShowMain1
        {
            /// <summary>
            /// 必需的设计器变量。
            /// </summary>
            private System.ComponentModel.IContainer components = null;
            private System.Windows.Forms.PictureBox picBack;
            private System.Windows.Forms.PictureBox picbackimage;
            private System.Windows.Forms.PictureBox picNext;
            private System.Windows.Forms.PictureBox piceffect;
            private System.Windows.Forms.PictureBox picClose;
            private System.Windows.Forms.PictureBox picline1;
            private System.Windows.Forms.PictureBox picPlay;
            private System.Windows.Forms.PictureBox picForward;
            private System.Windows.Forms.PictureBox picLine2;
            private System.Windows.Forms.Timer timer1;
            private System.Windows.Forms.PictureBox picStop;
            private System.Windows.Forms.Panel groupBox2;
            private System.Windows.Forms.Timer timer2;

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

            #region Windows 窗体设计器生成的代码

            /// <summary>
            /// 设计器支持所需的方法 - 不要
            /// 使用代码编辑器修改此方法的内容。
            /// </summary>
            private void InitializeComponent()
            {
                this.components = new System.ComponentModel.Container();
                this.timer1 = new System.Windows.Forms.Timer(this.components);
                this.groupBox2 = new System.Windows.Forms.Panel();
                this.timer2 = new System.Windows.Forms.Timer(this.components);
                this.picPlay = new System.Windows.Forms.PictureBox();
                this.picStop = new System.Windows.Forms.PictureBox();
                this.picNext = new System.Windows.Forms.PictureBox();
                this.piceffect = new System.Windows.Forms.PictureBox();
                this.picline1 = new System.Windows.Forms.PictureBox();
                this.picForward = new System.Windows.Forms.PictureBox();
                this.picLine2 = new System.Windows.Forms.PictureBox();
                this.picClose = new System.Windows.Forms.PictureBox();
                this.picBack = new System.Windows.Forms.PictureBox();
                this.picbackimage = new System.Windows.Forms.PictureBox();
                this.groupBox2.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.picPlay)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.picStop)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.picNext)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.piceffect)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.picline1)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.picForward)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.picLine2)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.picBack)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(this.picbackimage)).BeginInit();
                this.SuspendLayout();
                // 
                // timer1
                // 
                this.timer1.Enabled = true;
                this.timer1.Interval = 2000;
                this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
                // 
                // groupBox2
                // 
                this.groupBox2.BackColor = System.Drawing.Color.Transparent;
                this.groupBox2.Controls.Add(this.picPlay);
                this.groupBox2.Controls.Add(this.picStop);
                this.groupBox2.Controls.Add(this.picNext);
                this.groupBox2.Controls.Add(this.piceffect);
                this.groupBox2.Controls.Add(this.picline1);
                this.groupBox2.Controls.Add(this.picForward);
                this.groupBox2.Controls.Add(this.picLine2);
                this.groupBox2.Controls.Add(this.picClose);
                this.groupBox2.Controls.Add(this.picBack);
                this.groupBox2.Location = new System.Drawing.Point(305, 508);
                this.groupBox2.Name = "groupBox2";
                this.groupBox2.Size = new System.Drawing.Size(210, 49);
                this.groupBox2.TabIndex = 11;
                //自动隐藏按钮时间间隔
                this.timer2.Enabled = true;
                this.timer2.Interval = 1000;
                this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
                
                // 
                // picPlay
                // 
                this.picPlay.BackColor = System.Drawing.Color.Black;
                this.picPlay.BackgroundImage = global::prinoDor.Albums.Properties.Resources.bgimage;
                this.picPlay.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                this.picPlay.Image = global::prinoDor.Albums.Properties.Resources.viewplay1;
                this.picPlay.Location = new System.Drawing.Point(83, 12);
                this.picPlay.Name = "picPlay";
                this.picPlay.Size = new System.Drawing.Size(36, 28);
                this.picPlay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.picPlay.TabIndex = 6;
                this.picPlay.TabStop = false;
                this.picPlay.Click += new System.EventHandler(this.picPlay_Click);
                // 
                // picStop
                // 
                this.picStop.BackColor = System.Drawing.Color.Black;
                this.picStop.BackgroundImage = global::prinoDor.Albums.Properties.Resources.bgimage;
                this.picStop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                this.picStop.Cursor = System.Windows.Forms.Cursors.@Hand;
                this.picStop.Image = global::prinoDor.Albums.Properties.Resources.viewstop1;
                this.picStop.Location = new System.Drawing.Point(83, 12);
                this.picStop.Name = "picStop";
                this.picStop.Size = new System.Drawing.Size(36, 28);
                this.picStop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.picStop.TabIndex = 9;
                this.picStop.TabStop = false;
                this.picStop.Visible = false;
                this.picStop.Click += new System.EventHandler(this.picStop_Click);
                // 
                // picNext
                // 
                this.picNext.BackColor = System.Drawing.Color.Black;
                this.picNext.BackgroundImage = global::prinoDor.Albums.Properties.Resources.bgimage;
                this.picNext.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                this.picNext.Cursor = System.Windows.Forms.Cursors.Hand;
                this.picNext.Image = global::prinoDor.Albums.Properties.Resources.viewpre1;
                this.picNext.Location = new System.Drawing.Point(53, 12);
                this.picNext.Name = "picNext";
                this.picNext.Size = new System.Drawing.Size(24, 28);
                this.picNext.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.picNext.TabIndex = 2;
                this.picNext.TabStop = false;
                this.picNext.Click += new System.EventHandler(this.picNext_Click);
                // 
                // piceffect
                // 
                this.piceffect.BackColor = System.Drawing.Color.Black;
                this.piceffect.BackgroundImage = global::prinoDor.Albums.Properties.Resources.bgimage;
                this.piceffect.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                this.piceffect.Cursor = System.Windows.Forms.Cursors.Hand;
                this.piceffect.Image = global::prinoDor.Albums.Properties.Resources.viewchange2;
                this.piceffect.Location = new System.Drawing.Point(5, 12);
                this.piceffect.Name = "piceffect";
                this.piceffect.Size = new System.Drawing.Size(36, 28);
                this.piceffect.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.piceffect.TabIndex = 3;
                this.piceffect.TabStop = false;
                this.piceffect.Click += new System.EventHandler(this.piceffect_Click);
                // 
                // picline1
                // 
                this.picline1.BackColor = System.Drawing.Color.Black;
                this.picline1.Image = global::prinoDor.Albums.Properties.Resources.viewjg1;
                this.picline1.Location = new System.Drawing.Point(45, 6);
                this.picline1.Name = "picline1";
                this.picline1.Size = new System.Drawing.Size(3, 38);
                this.picline1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
                this.picline1.TabIndex = 5;
                this.picline1.TabStop = false;
                // 
                // picForward
                // 
                this.picForward.BackColor = System.Drawing.Color.Black;
                this.picForward.BackgroundImage = global::prinoDor.Albums.Properties.Resources.bgimage;
                this.picForward.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
                this.picForward.Cursor = System.Windows.Forms.Cursors.Hand;
                this.picForward.Image = global::prinoDor.Albums.Properties.Resources.viewnext1;
                this.picForward.Location = new System.Drawing.Point(122, 12);
                this.picForward.Name = "picForward";
                this.picForward.Size = new System.Drawing.Size(27, 28);
                this.picForward.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.picForward.TabIndex = 7;
                this.picForward.TabStop = false;
                this.picForward.Click += new System.EventHandler(this.picForward_Click);
                // 
                // picLine2
                // 
                this.picLine2.BackColor = System.Drawing.Color.Black;
                this.picLine2.Image = global::prinoDor.Albums.Properties.Resources.viewjg1;
                this.picLine2.Location = new System.Drawing.Point(154, 6);
                this.picLine2.Name = "picLine2";
                this.picLine2.Size = new System.Drawing.Size(3, 38);
                this.picLine2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
                this.picLine2.TabIndex = 8;
                this.picLine2.TabStop = false;
                // 
                // picClose
                // 
                this.picClose.BackColor = System.Drawing.Color.Black;
                this.picClose.BackgroundImage = global::prinoDor.Albums.Properties.Resources.bgimage;
                this.picClose.Cursor = System.Windows.Forms.Cursors.Hand;
                this.picClose.Image = global::prinoDor.Albums.Properties.Resources.viewclose1;
                this.picClose.Location = new System.Drawing.Point(162, 12);
                this.picClose.Name = "picClose";
                this.picClose.Size = new System.Drawing.Size(35, 28);
                this.picClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.picClose.TabIndex = 4;
                this.picClose.TabStop = false;
                this.picClose.Click += new System.EventHandler(this.picClose_Click);
                // 
                // picBack
                // 
                this.picBack.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
                this.picBack.BackColor = System.Drawing.Color.Transparent;
                this.picBack.Image = global::prinoDor.Albums.Properties.Resources.viewbg1;
                this.picBack.Location = new System.Drawing.Point(-3, 0);
                this.picBack.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                this.picBack.Name = "picBack";
                this.picBack.Size = new System.Drawing.Size(210, 49);
                this.picBack.TabIndex = 0;
                this.picBack.TabStop = false;
                // 
                // picbackimage
                // 
                this.picbackimage.BackColor = System.Drawing.Color.Transparent;
                this.picbackimage.Dock = System.Windows.Forms.DockStyle.Fill;
                this.picbackimage.Location = new System.Drawing.Point(0, 0);
                this.picbackimage.Name = "picbackimage";
                this.picbackimage.Size = new System.Drawing.Size(797, 598);
                this.picbackimage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
                this.picbackimage.TabIndex = 1;
                this.picbackimage.TabStop = false;
                this.picbackimage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picbackimage_MouseMove);
                // 
                // frmSildeShowMain1
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.BackColor = System.Drawing.Color.Black;
                this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
                this.ClientSize = new System.Drawing.Size(797, 598);
                this.Controls.Add(this.groupBox2);
                this.Controls.Add(this.picbackimage);
                this.Font = new System.Drawing.Font("Arial", 8.25F);
                this.FormBorderStyle = FormBorderStyle.None;
                this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
                this.Name = "frmSildeShowMain1";
                this.ShowInTaskbar = false;
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                this.Load += new System.EventHandler(this.frmSildeShowMain_Load);
                this.MouseEnter += new System.EventHandler(this.frmSildeShowMain_MouseEnter);
                this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(frmSildeShowMain1_FormClosed);
                this.KeyPress += new KeyPressEventHandler(frmSildeShowMain1_KeyPress);
                this.MouseLeave += new System.EventHandler(this.frmSildeShowMain_MouseLeave);
                this.MouseHover += new System.EventHandler(this.frmSildeShowMain_MouseHover);
                this.groupBox2.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)(this.picPlay)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.picStop)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.picNext)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.piceffect)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.picline1)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.picForward)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.picLine2)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.picBack)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this.picbackimage)).EndInit();
                this.ResumeLayout(false);

            }

            #endregion
        }
    }
