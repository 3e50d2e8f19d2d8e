/*
 * Runs a borderless, maximized slideshow over a set of picture paths held in hashlist, which uses
 * int keys from 0 upward and points to the current entry through _index. Load builds the list with
 * bind and AddFilepath, places the control panel and draws the entry at _index with
 * AddSiglePicture. It then resumes playing if the shared USlideShowControlerLeft.isPlay flag is
 * set. timer1 steps through the list, the buttons pause and step by hand, and timer2 counts idle
 * seconds to hide the panel. On close, the drawn bitmap goes back through
 * frmSildeShowMain.ChangeNowPhoto.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using prinoDor.Utility;
using prinoDor.prinoDorBLL;
using Telerik.WinControls.UI;

namespace prinoDor.Albums
{
    public partial class frmSildeShowMain1 : Form
    {
        /// <summary>
        /// Path of either one picture or a folder; bind builds the list from it and then looks it
        /// up again to pick the starting entry.
        /// </summary>
        private string _Filepath = string.Empty;
        /// <summary>
        /// The entry on screen; the timer and the step buttons move first and then draw.
        /// </summary>
        private int _index = 0;
        public frmSildeShowMain1()
        {
            InitializeComponent();
        }
        public frmSildeShowMain1(string filepath)
        {
            InitializeComponent();
            // A non-empty shared frmSildeShowMain.strRecordpath takes precedence over the path
            // passed in.
            if (!string.IsNullOrEmpty(frmSildeShowMain.strRecordpath))
            {
                this.Filepath = frmSildeShowMain.strRecordpath;
            }
            else
            {
                this.Filepath = filepath;
            }
        }

        //是否特效循环
        private bool _effect = false;
        /// <summary>
        /// When AddFilepath assigns PhotoAlbumViewerElement.hashPath here, both names refer to one
        /// table, so any later Clear through hashlist also empties that shared table.
        /// </summary>
        private System.Collections.Hashtable hashlist = new System.Collections.Hashtable();
        /// <summary>
        /// Starts at 8 and drops by one on each mouse move over the picture; the third move (8, 7,
        /// 6, then 5) passes below 6 and resets the idle count so timer2 shows the panel again.
        /// </summary>
        private int record = 8;

        private void frmSildeShowMain_Load(object sender, EventArgs e)
        {
            // The panel is clipped and the timer is stopped before anything is drawn; the designer
            // creates timer1 already enabled, so without the Stop it would start advancing on its
            // own.
            OnControlPaly();
            this.hashlist.Clear();
            this.timer1.Stop();
            this.Location = new System.Drawing.Point(0, 0);
            this.bind();
            // This must run after the move to (0, 0) because it reads the form's current Width and
            // Height.
            this.ControlSize();
            this.picStop.Visible = false;
            this.picPlay.Visible = true;
            if (this.hashlist.Count > 0)
            {
                this.AddSiglePicture(this.hashlist[this._index].ToString());
            }
            if (USlideShowControlerLeft.isPlay)
            {
                // Play starts timer1; its first tick, one interval later, steps past the entry at
                // _index and draws the next one.
                this.picPlay_Click(sender, e);
            }
        }

        /// <summary>
        /// Idle seconds counted by timer2; mouse moves and the step buttons reset it to 0.
        /// </summary>
        private int _timerIndex = 0;
        private void timer1_Tick(object sender, EventArgs e)
        {
            // With 3 entries and _index 2, this raises _index to 3, wraps it to 0 and draws entry
            // 0.
            if (hashlist.Count > 0 && _index < hashlist.Count)
            {
                _index++;
                if (_index >= hashlist.Count)
                {
                    this._index = 0;
                }
                string strVal = hashlist[this._index].ToString();
                this.AddSiglePicture(strVal);
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ShowCursor", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern void ShowCursor(int status); //true显示鼠标，False隐藏
        private string Filepath
        {
            get { return _Filepath; }
            set { _Filepath = value; }
        }
        //将文件夹下面所有的图片路径添加到集合中
        private void bind()
        {
            // Any exception is swallowed, leaving whatever entries were collected before it.
            try
            {
                hashlist.Clear();
                if (!string.IsNullOrEmpty(this.Filepath))
                {
                    string strpath = this.Filepath.Trim().ToLower();
                    if (strpath.ToLower().EndsWith(".png") || strpath.ToLower().EndsWith(".gif") || strpath.ToLower().EndsWith(".jpg") || strpath.ToLower().EndsWith(".jpeg") || strpath.ToLower().EndsWith(".bmp") || strpath.ToLower().EndsWith(".cdr") || strpath.ToLower().EndsWith(".psd"))
                    {
                        // "D:\Pics\a.jpg" gives "D:\Pics\"; the trailing separator is kept.
                        string filepath = this.Filepath.Substring(0, this.Filepath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        if (frmSildeShowMain.strCurrNodeText == "My Photos" && Filepath.Contains("Photos\\"))
                        {
                            // With that node selected, "D:\App\Photos\Trip\a.jpg" becomes
                            // "D:\App\Photos\", so the whole Photos folder is listed.
                            filepath = this.Filepath.Substring(0, this.Filepath.LastIndexOf("Photos\\")) + "Photos\\";
                        }
                        DirectoryInfo info = new DirectoryInfo(filepath);
                        if (info.Exists)
                        {
                            AddFilepath(filepath);
                        }
                    }
                    else
                    {
                        DirectoryInfo info = new DirectoryInfo(this.Filepath);
                        if (info.Exists)
                        {
                            AddFilepath(this.Filepath);
                        }
                    }
                    foreach (DictionaryEntry de in hashlist)
                    {
                        // The comparison ignores case and surrounding spaces. If nothing matches,
                        // _index keeps its value, which is 0 on a new form.
                        if (this.Filepath.ToLower().Trim() == de.Value.ToString().ToLower().Trim())
                        {
                            this._index = (int)de.Key;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        //遍历文件添集合
        private void AddFilepath(string Filepath)
        {
            // Chooses among three sources. A non-empty shared table is used as it is and the
            // argument is ignored. A png, gif, jpg or jpeg path is appended under the next int
            // key. Any other path is treated as a folder.
            try
            {
                if (PhotoAlbumViewerElement.hashPath.Count > 0)
                {
                    hashlist = PhotoAlbumViewerElement.hashPath;
                }
                else
                {
                    string filepath = Filepath.Trim().ToLower();
                    if (filepath.EndsWith(".png") || filepath.EndsWith(".gif") || filepath.EndsWith(".jpg") || filepath.EndsWith(".jpeg"))
                    {
                        hashlist.Add(hashlist.Count, Filepath);
                    }
                    else
                    {
                        DirectoryInfo info = new DirectoryInfo(Filepath);
                        // A folder is read whatever other attributes it has.
                        if ((info.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            // Only files directly in this folder are read; subfolders are not
                            // visited.
                            foreach (FileInfo file in info.GetFiles())
                            {
                                string lowerPath = file.FullName.ToLower();
                                if (lowerPath.EndsWith(".png") || lowerPath.EndsWith(".gif") || lowerPath.EndsWith(".jpg") || lowerPath.EndsWith(".jpeg"))
                                {
                                    // The recursive call lands in the single-picture branch, so
                                    // the path is stored as the folder lists it.
                                    AddFilepath(file.FullName);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>给定大小，图形要缩放的区域大小,输入nowWidth和nowHeight.为原图根据要缩放的区域输出大小Size
        /// 输入:oldWidth,oldHeight,resizeWidth(要限制的宽度),resizeHeight(要限制的长度);
        /// 输出:现在的宽度和长度调整得到的大小，nowWidth,nowHeight</summary>
        private void getWidthandHeight(out double nowWidth, double oldWidth, out double nowHeight, double oldHeight, double resizeWidth, double resizeHeight)
        {
            // Fits the size inside the box while keeping its ratio, and never enlarges it. For
            // example, 4000×3000 into 1920×1080 gives ox 1.33 and rx 1.78, so the height becomes
            // 1080 and the width 4000·1080/3000 = 1440.
            double ox = oldWidth / oldHeight;
            double rx = resizeWidth / resizeHeight;
            nowWidth = oldWidth;
            nowHeight = oldHeight;
            if (oldWidth <= resizeWidth && oldHeight <= resizeHeight)
            {
                return;
            }
            if (ox > rx)
            {
                nowWidth = resizeWidth;
                nowHeight = (oldHeight * resizeWidth) / oldWidth;
            }
            else
            {
                nowHeight = resizeHeight;
                nowWidth = (oldWidth * resizeHeight) / oldHeight;
            }
        }

        public System.Drawing.Size SetSize(System.Drawing.Image img)
        {
            double imgWidth = System.Convert.ToDouble(img.Width);
            double imgHeight = System.Convert.ToDouble(img.Height);
            int defaultWidth = 0;
            int defaultHeight = 0;
            double bilv = 0;
            if (imgWidth > imgHeight)
            {
                bilv = this.Width / imgWidth;
                defaultWidth = this.Width;
                defaultHeight = System.Convert.ToInt32(bilv * imgHeight);
            }
            else if (imgWidth < imgHeight)
            {
                // Portrait branch: a 600×800 image on a 1920×1080 form gives bilv 1.35, height
                // 1080 and width 810.
                bilv = this.Height / imgHeight;
                defaultHeight = this.Height;
                defaultWidth = System.Convert.ToInt32(bilv * imgWidth);
            }
            else
            {
                defaultHeight = this.Height;
                defaultWidth = this.Width;
            }
            return new System.Drawing.Size(defaultWidth, defaultHeight);
        }
        /// <summary>
        /// 添加图片到画布中
        /// </summary>
        /// <param name="filepath"></param>
        public void AddSiglePicture(string filepath)
        {
            try
            {
                Image img = null;
                FileStream fs = null;
                try
                {
                    fs = new FileStream(filepath, FileMode.Open, FileAccess.Read);
                    // Image.FromStream needs its stream open while the image is read, so the
                    // stream is disposed only after the picture has been drawn into the separate
                    // bitmap.
                    img = Image.FromStream(fs, true, false);
                }
                catch
                {
                    try
                    {
                        if (fs != null)
                        {
                            fs.Dispose();
                        }
                        // A file that cannot be opened or decoded is skipped; the slideshow goes on.
                    }
                    catch
                    {

                    }
                    return;
                }

                //declare
                float snowHeight = this.Height;   //扫描图的长度
                float snowWidth = this.Width;      //扫描图的宽度
                float nowHeight = img.Height;    //图片的调整后的长度
                float nowWidth = img.Width;        //图片调整后的宽度
                // The smaller of the two ratios is used for both sides, so the picture fills the
                // screen on one axis and small pictures are enlarged. For example, 4000×3000 on
                // 1920×1080 gives scaleH 0.36 and scaleW 0.48, so 0.36 is used and the result is
                // 1440×1080.
                float scaleH = snowHeight / nowHeight;    //调整倍数
                float scaleW = snowWidth / nowWidth;
                double h = 0;
                double w = 0;
                if (scaleH > scaleW)  //采用 x轴倍数进行缩放  纵向-----------！
                {
                    h = System.Convert.ToInt32(nowHeight * scaleW);
                    w = System.Convert.ToInt32(nowWidth * scaleW);
                }
                else
                {
                    h = System.Convert.ToInt32(nowHeight * scaleH);
                    w = System.Convert.ToInt32(nowWidth * scaleH);
                }
                Bitmap userImage = new Bitmap((int)w, (int)h);
                try
                {
                    Graphics gra = Graphics.FromImage(userImage);
                    gra.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                    gra.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    gra.DrawImage(img, new Rectangle(0, 0, (int)w, (int)h), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                    gra.Dispose();
                    // The designer centers the form's background image, so this scaled copy is
                    // what appears on screen.
                    Image oldImage = this.BackgroundImage;
                    this.BackgroundImage = userImage;
                    if (oldImage != null)
                        oldImage.Dispose();
                }
                catch
                {

                }
                finally
                {
                    img.Dispose();
                    fs.Dispose();
                }
            }
            catch (Exception)
            {
                bool blnTrun = false;
                while (!blnTrun)
                {
                    try
                    {
                        // When scaling or drawing throws, the index moves one step, wrapping from
                        // the last entry to 0, and that entry is tried instead.
                        if (hashlist.Count > 0 && _index + 1 <= hashlist.Count)
                        {
                            _index++;
                            if (_index >= hashlist.Count)
                            {
                                this._index = 0;
                            }
                            string strPath = hashlist[this._index].ToString();
                            this.AddSiglePicture(strPath);
                            blnTrun = true;
                            break;
                        }
                    }
                    catch
                    {
                        blnTrun = false;
                    }
                }
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        private void picPlay_Click(object sender, EventArgs e)
        {
            // The flag is static, so the next slideshow opened starts playing in Load.
            USlideShowControlerLeft.isPlay = true;
            // Play and Stop sit at the same spot in the panel, so swapping their visibility turns
            // one button into the other.
            picPlay.Visible = false;
            picStop.Visible = true;
            timer1.Start();
        }

        /// <summary>
        ///暂停
        /// </summary>
        private void picStop_Click(object sender, EventArgs e)
        {
            USlideShowControlerLeft.isPlay = false;
            picStop.Visible = false;
            picPlay.Visible = true;
            timer1.Stop();
        }
        /// <summary>
        ///显示下方区域
        /// </summary>
        private void hide(bool flag)
        {
            // true shows the control panel and false hides it.
            groupBox2.Visible = flag;
        }

        private void picClose_Click(object sender, EventArgs e)
        {
            this.timer1.Stop();
            // Closing raises FormClosed, which hands the shown picture back.
            this.Close();
        }
        private void frmSildeShowMain_MouseLeave(object sender, EventArgs e)
        {
            hide(false);
        }

        private void frmSildeShowMain_MouseHover(object sender, EventArgs e)
        {
            hide(true);
        }

        /// <summary>
        ///向前
        /// </summary>
        private void picForward_Click(object sender, EventArgs e)
        {
            this.picForward.Enabled = false;
            // Stepping pauses playback and resets the idle count so the panel stays visible.
            this.picStop_Click(sender, e);
            this._timerIndex = 0;
            if (hashlist.Count > 0 && _index + 1 <= hashlist.Count)
            {
                // With 5 entries, _index 4 becomes 5 and wraps to 0.
                this._index++;
                if (this._index >= hashlist.Count)
                {
                    this._index = 0;
                }
                string str = hashlist[this._index].ToString();
                this.AddSiglePicture(str);
            }
            this.picForward.Enabled = true;
        }
        /// <summary>
        ///向后
        /// </summary>
        private void picNext_Click(object sender, EventArgs e)
        {
            this.picNext.Enabled = false;
            this.picStop_Click(sender, e);
            this._timerIndex = 0;
            if (hashlist.Count > 0)
            {
                // _index 0 becomes -1 and wraps to the last entry, Count - 1.
                this._index--;
                if (this._index <= -1)
                {
                    this._index = hashlist.Count - 1;
                }
                string str = hashlist[this._index].ToString();
                this.AddSiglePicture(str);
            }
            this.picNext.Enabled = true;
        }

        private void piceffect_Click(object sender, EventArgs e)
        {
            // Ends the slideshow by stopping both timers and disposing the form.
            this.timer1.Stop();
            this.timer2.Stop();
            this.Dispose();
        }
        private void frmSildeShowMain_MouseEnter(object sender, EventArgs e)
        {
            hide(true);
        }
        //设置按钮位置
        private void ControlSize()
        {
            // The panel sits 80 px above the bottom edge and starts 110 px left of center, roughly
            // centering its 210 px width; on a 1920×1080 form it goes to (850, 1000).
            int top = this.Height - 80;
            int left = (this.Width / 2) - 110;
            groupBox2.Location = new System.Drawing.Point(left, top);
        }
        //mousemove影响record
        private void picbackimage_MouseMove(object sender, MouseEventArgs e)
        {
            this.record--;
            if (this.record < 6)
            {
                _timerIndex = 0;
            }
        }
        private void timer2_Tick(object sender, EventArgs e)
        {
            // Runs once a second. Counts 0 to 2 keep the panel shown; at 3 it hides, and the count
            // is set to 7 and then 8, so it stays hidden until a reset. The record counter goes
            // back to 8, so three mouse moves are needed to bring the panel back.
            if (this._timerIndex >= 3)
            {
                hide(false);
                this._timerIndex = 7;
                this.record = 8;
            }
            else
            {
                hide(true);
            }
            this._timerIndex++;
        }

        private void frmSildeShowMain1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 27 is the Escape character.
            if (e.KeyChar == 27)
            {
                Close();
            }
        }
        private void frmSildeShowMain1_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // What goes back is the scaled bitmap drawn on screen, not the original file; any
                // failure here is swallowed.
                frmSildeShowMain.ChangeNowPhoto((Bitmap)this.BackgroundImage);
                this.timer1.Stop();
                this.timer2.Stop();
                this.Dispose();
            }
            catch
            {
            }
        }


        private void OnControlPaly()
        {
            try
            {
                // The panel is 210 px wide, but the rounded path is 206 px wide with radius 20, so
                // the region also trims the panel's right 4 px.
                System.Drawing.Drawing2D.GraphicsPath gp = SystemInfo.CreateRoundedRectanglePath(new Rectangle(0, 0, 206, this.groupBox2.Height), 20);
                this.groupBox2.Region = new Region(gp);
            }
            catch
            {
            }
        }
    }
}
