/*
 * Shows pictures one at a time in a PictureBox, scaled to fit the box. A Hashtable maps
 * consecutive int keys from 0 to full file paths, and _index points into it. Load calls bind,
 * which fills the table from the starting file's folder or from a folder path and shows the first
 * picture. After that, timer ticks and the Forward methods all read the shared
 * PhotoAlbumViewerElement.hashPath, move _index with wrap-around and hand a path to
 * AddSiglePicture. AddSiglePicture decodes the file, scales it and records it as the current path.
 * SizeChang redraws that same path whenever the window changes; NowPhoto shows the picture the
 * full-screen slideshow hands back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using prinoDor.Utility;
using Telerik.WinControls.UI;

namespace prinoDor.Albums
{
    public partial class frmSildeShowMain : ShapedForm
    {
        /// <summary>
        /// Position of the picture shown in hashlist, valid from 0 to Count-1; every step that moves
        /// it wraps it back into that range.
        /// </summary>
        int _index = 0;

        /// <summary>
        /// Read only in Load to choose between running the timer and showing one picture.
        /// </summary>
        bool _blnPlay;

        /// <summary>
        /// The picture or folder being shown; AddSiglePicture overwrites it, so SizeChang always
        /// reloads the latest path.
        /// </summary>
        string _Filepath = string.Empty;

        /// <summary>
        /// Filled in Load, so bind, which checks extensions against it, works only after Load has
        /// run.
        /// </summary>
        List<String> ExtensionNamelist;

        //图片文件列表
        Hashtable hashlist = new Hashtable();

        /// <summary>
        /// Raised by picClose_Click after the form has already been closed.
        /// </summary>
        public event EventHandler MyACloseClicked;

        /// <summary>
        /// Static, so invoking it reaches every instance whose Load has subscribed NowPhoto and
        /// that is not yet disposed.
        /// </summary>
        public static deleChangeNowPhoto ChangeNowPhoto;

        public frmSildeShowMain()
        {
            InitializeComponent();

            // Leaves the path empty and _blnPlay false, so Load stops the timer and bind finds
            // nothing to list.
            this.Filepath = this._Filepath;
        }

        /// <summary>
        /// The path passed to the constructor; kept apart from Filepath, which changes with every
        /// picture shown.
        /// </summary>
        string strFullPath = string.Empty;

        /// <summary>
        /// filepath may be a picture file or a folder; blnPlay decides whether the show starts at
        /// Load.
        /// </summary>
        public frmSildeShowMain(string filepath, bool blnPlay)
        {
            strFullPath = filepath;
            InitializeComponent();
            
            this.Filepath = filepath;
            this._blnPlay = blnPlay;
        }

        /// <summary>
        /// Set in Load so that the first tick moves _index to the starting picture before it
        /// advances.
        /// </summary>
        bool blnFirst = false;

        /// <summary>
        /// 当前的节点名称
        /// </summary>
        public static string strCurrNodeText = string.Empty;

        /// <summary>
        /// 当前图片路径
        /// </summary>
        public static string strRecordpath = string.Empty;

        private void frmSildeShowMain_Load(object sender, EventArgs e)
        {
            this.ExtensionNamelist = new List<String>();
            this.ExtensionNamelist.Add(".jpeg");
            this.ExtensionNamelist.Add(".jpg");
            this.ExtensionNamelist.Add(".bmp");
            this.ExtensionNamelist.Add(".gif");
            this.ExtensionNamelist.Add(".cdr");
            this.ExtensionNamelist.Add(".psd");
            this.ExtensionNamelist.Add(".png");

            blnFirst = true;

            this.bind();

            // The designer enables timer1, so it is already running at this point; the else branch
            // must stop it explicitly.
            if (this._blnPlay)
            {
                this.timer1.Start();
            }
            else
            {
                this.timer1.Stop();
                // Redraws the constructor's path when it is a file; a folder keeps what bind showed.
                if (File.Exists(strFullPath))
                    this.AddSiglePicture(strFullPath);
            }

            ChangeNowPhoto += new deleChangeNowPhoto(NowPhoto);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                // The list is re-read on every tick, so changes made through
                // PhotoAlbumViewerElement.hashPath show up in the running show.
                hashlist = PhotoAlbumViewerElement.hashPath;

                // If the list has shrunk below _index, the tick does nothing.
                if (hashlist.Count > 0 && _index < hashlist.Count)
                {
                    string strPath = string.Empty;

                    if (blnFirst)
                    { 
                        if (File.Exists(Filepath))
                        {
                            foreach (DictionaryEntry dic in hashlist)
                            {
                                if (dic.Value == (object)Filepath)
                                {
                                    _index = Convert.ToInt32(dic.Key);

                                    break;
                                }
                            }
                        }
                    }

                    // Example: with 3 pictures and _index 2, _index wraps to 0 and the first
                    // picture is shown, so _index stays on the picture on screen.
                    _index++;
                    if (_index >= hashlist.Count)
                    {
                        _index = 0;
                    }

                    // Indexing by _index depends on the keys being the ints 0 to Count-1.
                    strPath = hashlist[_index].ToString();

                    this.AddSiglePicture(strPath);

                    blnFirst = false;
                }
            }
            catch
            { }
        }


        private string Filepath
        {
            get
            {
                return this._Filepath;
            }
            set
            {
                this._Filepath = value;
            }
        }

        private void bind()
        {
            try
            {
                this.hashlist.Clear();
                // An empty path leaves the table cleared and shows nothing.
                if (!string.IsNullOrEmpty(this.Filepath))
                {
                    string strpath = this.Filepath.Trim().ToLower();
                    // A path with a known picture extension stands for its containing folder; any
                    // other path is treated as a folder.
                    if (this.ExtensionNamelist.Contains(Path.GetExtension(strpath)))
                    {         
                        //明细列表
                        string strfilePath = Path.GetDirectoryName(Filepath);

                        // When this static node text equals "radNodMyPhoto", the album folder from
                        // Constants is listed instead of the picture's own folder.
                        if (strCurrNodeText == "radNodMyPhoto")
                        {
                            strfilePath = Constants.strModuleAlbumFullPath;
                        }
                       
                        DirectoryInfo di = new DirectoryInfo(strfilePath);
                        if (di.Exists)
                        {
                            this.AddFilepath(strfilePath);
                        }
                    }
                    else
                    {
                        DirectoryInfo di = new DirectoryInfo(this.Filepath);
                        if (di.Exists)
                        {
                            //左边树
                            this.AddFilepath(this.Filepath);
                        }
                    }
                    // Finds the table key whose path equals the trimmed current path; if several
                    // entries match, the last one wins.
                    foreach (DictionaryEntry dic in hashlist)
                    {
                        if (Filepath.Trim() == dic.Value.ToString())
                        {
                            this._index = (int)dic.Key;
                        }
                    }

                    // An existing file is shown at its matched index; otherwise, for example when
                    // a folder was given, the first entry is shown.
                    if (hashlist.Count > 0)
                    {
                        if (File.Exists(Filepath))
                        {
                            this.AddSiglePicture(hashlist[_index].ToString());
                        }
                        else
                        {
                            this.AddSiglePicture(hashlist[0].ToString());
                        }
                    }
                }
            }
            catch
            { }
        }

        private void AddFilepath(string Filepath)
        {
            try
            {
                // When the shared table already holds paths, it is adopted as the whole list and
                // nothing is scanned.
                if (PhotoAlbumViewerElement.hashPath.Count > 0)
                {
                    hashlist = PhotoAlbumViewerElement.hashPath;
                }
                else
                {
                    string strpath = Filepath.Trim().ToLower();
                    if (this.ExtensionNamelist.Contains(Path.GetExtension(strpath)))
                    {
                        // Uses the current count as the key, which keeps keys consecutive from 0.
                        this.hashlist.Add(hashlist.Count, Filepath);
                    }
                    else
                    {
                        DirectoryInfo di = new DirectoryInfo(Filepath);
                        // A folder is walked whatever other attributes it has.
                        if ((di.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            FileInfo[] files = di.GetFiles();
                            foreach (FileInfo file in files)
                            {
                                // Direct files are filtered by only four extensions, a narrower
                                // set than ExtensionNamelist. Each match recurses and lands in the
                                // add branch above.
                                if (file.FullName.ToLower().EndsWith(".png") || file.FullName.ToLower().EndsWith(".gif") || file.FullName.ToLower().EndsWith(".jpg") || file.FullName.ToLower().EndsWith(".jpeg"))
                                {
                                    this.AddFilepath(file.FullName);
                                }
                            }
                            // Subfolders are walked after the folder's own files, so the list
                            // holds depth-first order.
                            DirectoryInfo[] tsubDirectorys = di.GetDirectories();
                            foreach (DirectoryInfo tsub in tsubDirectorys)
                            {
                                this.AddFilepath(tsub.FullName);
                            }
                        }
                    }
                }
            }
            catch
            { }
        }

        private void AddSiglePicture(string filepath)
        {
            try
            {
                this._Filepath = filepath;
                FileStream fs = null;
                Image img = null;
                try
                {
                    fs = new FileStream(filepath, FileMode.Open, FileAccess.Read);
                    // The arguments turn on the embedded colour profile and skip GDI+ data
                    // validation when decoding.
                    img = System.Drawing.Image.FromStream(fs, true, false);
                }
                catch
                {
                    try
                    {
                        // Any failure to open or decode skips this file and returns without
                        // touching the picture.
                        if (fs != null)
                            fs.Dispose();
                    }
                    catch
                    { }
                    return;
                }

                float newHeight = this.picbackimage.Height;
                float newWidth = this.picbackimage.Width;
                float oldHeight = img.Height;
                float oldWidth = img.Width;

                //当图片的宽度大于显示图片控件的宽度时
                float heightPercent = newHeight / oldHeight;
                float widthPercent = newWidth / oldWidth;
                double expHeight = 0;
                double expWidth = 0;

                // Uses the smaller of the two ratios so the whole image fits, enlarging small
                // images too. Example: box 497x249 and image 2000x400 give ratios 0.6225 and
                // 0.2485, so the result is 497x99.
                if (heightPercent > widthPercent)
                {
                    expHeight = Convert.ToInt32(oldHeight * widthPercent);
                    expWidth = Convert.ToInt32(oldWidth * widthPercent);
                }
                else
                {
                    expHeight = Convert.ToInt32(oldHeight * heightPercent);
                    expWidth = Convert.ToInt32(oldWidth * heightPercent);
                }

                Graphics g;
                // A fresh bitmap of the exact fitted size; the box's CenterImage mode then centres
                // it.
                Bitmap bmp = new Bitmap((int)expWidth, (int)expHeight);
                //重新绘制图片
                try
                {
                    g = Graphics.FromImage(bmp);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.DrawImage(img, new Rectangle(0, 0, (int)expWidth, (int)expHeight),
                               new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                    g.Dispose();
                    
                    Image oldImage = this.picbackimage.Image;
                    this.picbackimage.Image = bmp;
                    if (oldImage != null)
                        oldImage.Dispose();

                    strRecordpath = filepath;
                }
                catch { }
                finally
                {
                    // The stream is closed only after the image has been copied into bmp, because
                    // an Image from FromStream reads from its stream.
                    img.Dispose();
                    fs.Dispose();
                }
            }
            catch
            {
                // On an error outside the decode step, tries the next entry with wrap-around,
                // once; that call handles its own errors.
                bool blnTrun = false;

                while (!blnTrun)
                {
                    try
                    {
                        if (hashlist.Count > 0 && _index + 1 <= hashlist.Count)
                        {
                            _index++;
                            if (_index >= hashlist.Count)
                            {
                                _index = 0;
                            }

                            string strPath = hashlist[_index].ToString();

                            this.AddSiglePicture(strPath);

                            blnTrun = true;

                            break;
                        }
                        else
                        {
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
        /// 计算图片的宽度和高度
        /// nowWidth：新宽度
        /// oldWidth：原始宽度
        /// nowHeight：新高度
        /// oldHeight：原始高度
        /// resizeWidth 缩小之后的宽度
        /// resizeHeight 缩小之后的高度
        /// </summary>
        private void getWidthandHeight(out double nowWidth, double oldWidth, out double nowHeight, double oldHeight, double resizeWidth, double resizeHeight)
        {
            // Aspect ratios of the source and of the target box decide which side is pinned.
            double nowPerson = oldWidth / oldHeight;//原始宽高比
            double resizePerson = resizeWidth / resizeHeight;//想要转化成的宽高比

            nowWidth = oldWidth;
            nowHeight = oldHeight;
            // Only shrinks: an image that already fits in both directions comes back unchanged.
            if (oldWidth <= resizeWidth && oldHeight <= resizeHeight)
            {//图片宽高都小于无图片框宽高时，图片原样输出
                return;
            }
            else if (nowPerson > resizePerson)
            {
                // Example: 800x600 into 400x400 has ratio 1.33 > 1, so the width is pinned at 400
                // and the height becomes 300.
                nowWidth = resizeWidth;
                nowHeight = oldHeight * resizeWidth / oldWidth;
            }
            else
            {
                nowHeight = resizeHeight;
                nowWidth = oldWidth * resizeHeight / oldHeight;
            }
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void picClose_Click(object sender, EventArgs e)
        {
            this.timer1.Stop();
            this.Close();
            // The event passes on the click's own sender and arguments.
            if(this.MyACloseClicked != null)
                this.MyACloseClicked(sender, e);
        }

        /// <summary>
        /// 停止自动播放
        /// </summary>
        public void StopSlideShow()
        {
            this.timer1.Stop();
        }

        /// <summary>
        /// 开始自动播放
        /// </summary>
        public void StartSlideShow()
        {
            this.timer1.Start();
        }

        /// <summary>
        /// 前一幅图片
        /// </summary>
        public void ForwardPreImg()
        {
            // Moves forward to the next entry, wrapping from the last to 0.
            hashlist = PhotoAlbumViewerElement.hashPath;
            if (hashlist.Count > 0 && _index + 1 <= hashlist.Count)
            {
                _index++;
                if (_index >= hashlist.Count)
                {
                    _index = 0;
                }
                string strPath = hashlist[_index].ToString();
                this.AddSiglePicture(strPath);
            }
        }

        /// <summary>
        /// 后一幅图片
        /// </summary>
        public void ForwardNextImg()
        {
            // Moves back one entry, wrapping from 0 to the last.
            hashlist = PhotoAlbumViewerElement.hashPath;
            if (hashlist.Count > 0)
            {
                _index--;
                if (_index <= -1)
                {
                    _index = hashlist.Count - 1;
                }
                string strPath = hashlist[_index].ToString();
                this.AddSiglePicture(strPath);
            }
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            // Opens the modal larger view with the constructor's path, not the picture now on
            // screen.
            frmSildeShowMain1 slideShowMain = new frmSildeShowMain1(strFullPath);

            slideShowMain.ShowDialog();
        }

        private void frmSildeShowMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            timer1.Stop();
            // Clears the static play flag on that class, so it sees the show as stopped.
            USlideShowControlerLeft.isPlay = false;
        }

        private void frmSildeShowMain_SizeChanged(object sender, EventArgs e)
        {
            SizeChang();
        }

        private void SizeChang()
        {
            // Sets the box's top to half the height left over between form and box, keeping X.
            // Example: form 300 and box 249 give a top of 25.
            int height = (this.Height - picbackimage.Height) / 2;

            this.picbackimage.Location = new System.Drawing.Point(picbackimage.Location.X, height);

            FileStream fs = null;
            try
            {
                // Reloads the current path from disk and fits it again to the box's new size; any
                // failure keeps the current image.
                fs  = new FileStream(_Filepath, FileMode.Open, FileAccess.Read);
                using (Image img = System.Drawing.Image.FromStream(fs, true, false))
                    FitPicture(img);
            }
            catch
            { }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }
        }

        /// <summary>
        /// Shows the picture scaled to fit the box.
        /// </summary>
        private void FitPicture(Image img)
        {
            float newHeight = this.picbackimage.Height;
            float newWidth = this.picbackimage.Width;
            float oldHeight = img.Height;
            float oldWidth = img.Width;

            //当图片的宽度大于显示图片控件的宽度时
            float heightPercent = newHeight / oldHeight;
            float widthPercent = newWidth / oldWidth;
            double expHeight = 0;
            double expWidth = 0;

            if (heightPercent > widthPercent)
            {
                expHeight = Convert.ToInt32(oldHeight * widthPercent);
                expWidth = Convert.ToInt32(oldWidth * widthPercent);
            }
            else
            {
                expHeight = Convert.ToInt32(oldHeight * heightPercent);
                expWidth = Convert.ToInt32(oldWidth * heightPercent);
            }

            Bitmap bmp = new Bitmap((int)expWidth, (int)expHeight);

            Graphics g = Graphics.FromImage(bmp);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.DrawImage(img, new Rectangle(0, 0, (int)expWidth, (int)expHeight),
                       new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            g.Dispose();

            Image oldImage = this.picbackimage.Image;
            this.picbackimage.Image = bmp;
            if (oldImage != null)
                oldImage.Dispose();
        }

        /// <summary>
        /// 代理窗体
        /// </summary>
        /// <param name="bitmap"></param>
        public delegate void deleChangeNowPhoto(Bitmap bitmap);

        private void NowPhoto(Bitmap bitmap)
        {
            try
            {
                FitPicture(bitmap);
            }
            catch
            { }
        }
    }
}
