/*
 * Attaches one click handler to the toolbar's picture-box buttons, which reads each box's Tag to
 * decide what to do, raises the matching events for the host, and keeps the play button's Tag and
 * icon in step with the static isPlay flag. picPlay's Tag holds its state: "Play" means the next
 * click starts playback, and "Stop" means it stops it. The handlers are attached in the Load
 * handler, so clicks do nothing before the control has loaded. Reload clears the control's own Tag
 * and returns the play button to its play face.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace prinoDor.Albums
{
    public partial class USlideShowControlerLeft : UserControl
    {
        #region 自定义事件
        /// <summary>
        /// Each event is raised from ct_Click; the Pre, Next, Play and Stop branches change the
        /// play button's state only when their event has a subscriber.
        /// </summary>
        public event EventHandler MyMaxButtonClicked;
        public event EventHandler MyPreButtonClicked;
        public event EventHandler MyNextButtonClicked; 
        public event EventHandler MyPlayButtonClicked;
        public event EventHandler MyStopButtonClicked;
        public event EventHandler MyPhotoLoadClicked;
        #endregion 

        #region 播放状态
        /// <summary>
        /// 是否播放
        /// </summary>
        public static bool isPlay = false;
        #endregion

        /// <summary>
        /// 播放
        /// </summary>
        public bool blnPlay
        {
            // True while the play button shows its stop face, meaning a slideshow is running as
            // far as this control's button state tells.
            get { return this.picPlay.Tag.ToString() == "Stop"; }          
        }

        public USlideShowControlerLeft()
        {
            InitializeComponent();
        }

        #region 加载
        private void USlideShowControlerLeft_Load(object sender, EventArgs e)
        {
            // Only PictureBox children of radPanel1 get the hover cursor and click handler, and
            // that includes the one-pixel separator box.
            foreach (System.Windows.Forms.Control ct in this.radPanel1.Controls)
            {
                if (ct is PictureBox)
                {
                    ct.MouseEnter += new EventHandler(ct_MouseEnter);
                    ct.MouseLeave += new EventHandler(ct_MouseLeave);
                    ct.Click += new EventHandler(ct_Click);
                }
            }
        }
        #endregion

        #region Image控件Click事件.
        /// <summary>
        /// Image Click事件.
        /// </summary>
        /// <param name="sender">控件实例</param>
        /// <param name="e">参数</param>
        void ct_Click(object sender, EventArgs e)
        {
            // Clicks are dispatched on the clicked box's Tag string; a Tag that matches no case
            // falls to default and does nothing.
            PictureBox pct = sender as PictureBox;
            if (pct == null)
                return;

            switch (pct.Tag.ToString())
            {
                case "Max":                 
                    //加载
                    if (MyPhotoLoadClicked != null)
                        this.MyPhotoLoadClicked(sender, e);

                    //加载图片
                    if (string.IsNullOrEmpty(this.Tag.ToString().Trim()) && Telerik.WinControls.UI.PhotoAlbumViewerElement.hashPath.Count > 0)
                    {
                        // An empty control Tag is seeded with the first entry of
                        // PhotoAlbumViewerElement.hashPath, so after Reload the next Max click
                        // picks the first path again.
                        this.Tag = Telerik.WinControls.UI.PhotoAlbumViewerElement.hashPath[0].ToString();
                    }

                    // On the radNodMyAlbums node the branch stops after the load event, so no
                    // maximize, play or stop event is raised.
                    if (frmSildeShowMain.strCurrNodeText == "radNodMyAlbums")
                        return; 

                    if (MyMaxButtonClicked != null)
                        this.MyMaxButtonClicked(sender, e);

                    //判断播放
                    if (isPlay)
                    {
                        // After maximizing, the host is told to restore the state held in isPlay:
                        // when playing, the stop face is shown and the play event is raised again;
                        // otherwise the play face is shown and the stop event is raised.
                        this.picPlay.Image = global::prinoDor.Albums.Properties.Resources.Icon_stop;
                        picPlay.Tag = "Stop";
                        //播放
                        this.MyPlayButtonClicked(sender, e);                        

                        return;
                    }

                    //非播放
                    this.picPlay.Image = global::prinoDor.Albums.Properties.Resources.Icons_play2;
                    picPlay.Tag = "Play";
                    //播放停止
                    this.MyStopButtonClicked(sender, e);

                    break;
                case "Pre":
                    // The box stays disabled while the handlers run, so a repeated click cannot
                    // enter again; the Pre button raises MyNextButtonClicked, and the Next button
                    // below raises MyPreButtonClicked.
                    pct.Enabled = false;

                    if (this.MyNextButtonClicked != null)
                    {
                        this.MyNextButtonClicked(sender, e);

                        //按钮
                        picPlay.Image = global::prinoDor.Albums.Properties.Resources.Icons_play2;
                        picPlay.Tag = "Play";
                        // Stepping always ends playback: the flag is cleared, and the stop event
                        // is raised after the step event.
                        isPlay = false;
                        //播放停止
                        this.MyStopButtonClicked(sender, e);
                    }

                    pct.Enabled = true;
                    break;
                case "Next":
                    pct.Enabled = false;

                    if (this.MyPreButtonClicked != null)
                    {                        
                        this.MyPreButtonClicked(sender, e);

                        //按钮
                        picPlay.Image = global::prinoDor.Albums.Properties.Resources.Icons_play2;
                        picPlay.Tag = "Play";
                        isPlay = false;
                        //播放停止
                        this.MyStopButtonClicked(sender, e);
                    }

                    pct.Enabled = true;
                    break;
                case "Play":
                    //加载
                    if (this.MyPhotoLoadClicked != null)
                        this.MyPhotoLoadClicked(sender, e);

                    if (frmSildeShowMain.strCurrNodeText == "radNodMyAlbums")
                        return; 

                    if (this.MyPlayButtonClicked != null)
                    {
                        //按钮
                        pct.Image = global::prinoDor.Albums.Properties.Resources.Icon_stop1;                       
                        // With the Tag set to Stop, the next click on this box goes to the Stop
                        // case.
                        pct.Tag = "Stop";
                        isPlay = true;
                        //播放
                        this.MyPlayButtonClicked(sender, e);
                    }

                    break;
                case "Stop":
                    if (this.MyStopButtonClicked != null)
                    {
                        //按钮
                        pct.Image = global::prinoDor.Albums.Properties.Resources.Icons_play2;
                        pct.Tag = "Play";
                        // isPlay is static, so clearing it here also changes what a Max click does
                        // on every other instance.
                        isPlay = false;
                        //播放停止
                        this.MyStopButtonClicked(sender, e);
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Image控件鼠标移动出去.
        /// <summary>
        /// Restores the cursor that ct_MouseEnter set to Hand.
        /// </summary>
        void ct_MouseLeave(object sender, EventArgs e)
        {
            ((PictureBox)sender).Cursor = Cursors.Default;
        }
        #endregion

        #region Image控件鼠标移动进去.
        void ct_MouseEnter(object sender, EventArgs e)
        {
            ((PictureBox)sender).Cursor = Cursors.Hand;
        }
        #endregion

        #region 重新加载
        /// <summary>
        /// 重新加载对象
        /// </summary>
        public void Reload()
        {
            // Clearing the Tag makes the next Max click seed it again from hashPath; isPlay keeps
            // its value, so only the button face is reset.
            this.Tag = string.Empty;
            picPlay.Tag = "Play"; 
            picPlay.Image = global::prinoDor.Albums.Properties.Resources.Icons_play2;
        }
        #endregion     
   }
}
