/*
 * Shows the image files found under one folder as thumbnails in a list view and lets the user
 * open, copy, cut, paste, drag, delete and rename them. Directory walks run on background threads
 * and hand each matching file back to the UI thread through Invoke. Every new listing stamps a
 * fresh GUID into strThreadFlg and names its worker with it, so older workers stop once their name
 * no longer matches, or once blnActiveWindow turns false. The shared table
 * SystemInfo.htTableListViewItem maps normalized full paths to list items, and the copy, paste,
 * delete, cut and rename paths use it to find, remove or re-key items. Menu, keyboard and mouse
 * actions act on FileManager.FilePathList, which is rebuilt from the selection, and MyItemClicked
 * reports the focused path to listeners.
 */
namespace prinoDor.Albums
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;
    using Telerik.WinControls;
    using Telerik.WinControls.UI;
    using prinoDor.Entities;
    using prinoDor.Libraries;
    using prinoDor.prinoDorBLL;
    using prinoDor.Utility;
    using prinoDor.Albums.Properties;
    using System.Resources;


    /// <summary>
    /// 
    /// </summary>
    public class frmPhotosViewThumbNails : ShapedForm
    {
        /// <summary>
        /// Matches AddNewItemInListView; AddNewItem uses it to send a new entry to the UI thread
        /// through the list view's Invoke.
        /// </summary>
        public delegate void AddNewItemDelgete(DirectorySource entry, bool isEdit);
        private delegate void AddNewListViewItemDelegate(DirectorySource entry, bool IsEdit);
        /// <summary>
        /// Matches AddAItemInListView; the worker's thread name travels with each file so the UI
        /// thread can drop files sent by a listing that has since been replaced.
        /// </summary>
        private delegate void AddTreeListViewItemDelegate(FileInfo entry, string strThreadName);
        /// <summary>
        /// Matches AfterCopyProcess, which drag-drop and paste workers invoke on the UI thread once
        /// their copy has finished.
        /// </summary>
        private delegate void AfterCopyDelegate(string[] _Drop_files, string fullpath);
        private delegate void AfterCutRefresh(string FullPath);
        private delegate void FileTreeListBind();
        private delegate ListViewItem GetItemAtDelgete(Point p);
        private delegate void RefreshFileRenameDelegate(string OldFileFullPath, string NewFileFullPath);
        private const int SB_HORZ = 0;
        private const int SB_VERT = 1;
        private const int SB_THUMBPOSITION = 4;
        private const int WM_HSCROLL = 276;
        private const int WM_VSCROLL = 277;
        private IContainer components;
        /// <summary>
        /// Root folder of this view, taken from the constructor. SearchFiles replaces it when the
        /// keyword is not empty, and an empty keyword lists it again.
        /// </summary>
        private string FilePath = "";
        private bool IsAnimation;
        private MyListview filelistView;
        private ImageList imagelist;
        private FileManager _FileManager;
        private ListViewManager _ListViewManager;
        /// <summary>
        /// Bound to AddAItemInListView in Load before the first listing starts, because every
        /// worker calls it through Invoke.
        /// </summary>
        private AddTreeListViewItemDelegate ALBIDelegate;
        private AddNewListViewItemDelegate AddLVelegate;
        private MyGridViewMenu myGridViewMenu;
        private System.Windows.Forms.Timer MoveTimer;
        /// <summary>
        /// While false, workers leave their loops at the next check and AddAItemInListView ignores
        /// whatever reaches it; DeActiveWindow sets it.
        /// </summary>
        public bool blnActiveWindow = true;
        /// <summary>
        /// Created by StartFileWatcher; its OnFileChanged event sends delete and rename
        /// notifications to OnFileChanged.
        /// </summary>
        private global::prinoDorBLL.FileWatcherManager fwManager;
        private System.Windows.Forms.Timer _DragDropTimer;
        private System.Windows.Forms.Timer ScrollTimer;
        /// <summary>
        /// 线程集合
        /// </summary>
        private ThreadList thrdList = new ThreadList();
        //线程标志
        private string strThreadFlg = string.Empty;
        /// <summary>
        /// Child item name taken from the constructor argument.
        /// </summary>
        private string strFocusChildItemName = string.Empty;

        /// <summary>
        /// Failures during disposal are caught and ignored, so closing the form never raises from
        /// here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }
                base.Dispose(disposing);
            }
            catch { }
        }

        /// <summary>
        /// Designer layout: the list view fills the form, accepts file drops, and allows label
        /// editing for renames. The form starts maximized with Opacity set to 0.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ScrollTimer = new System.Windows.Forms.Timer(this.components);
            this.MoveTimer = new System.Windows.Forms.Timer(this.components);
            this.myGridViewMenu = new MyGridViewMenu(this.components);
            this.filelistView = new MyListview();
            this.SuspendLayout();
            // 
            // MoveTimer
            // 
            this.MoveTimer.Interval = 1;
            // 
            // myGridViewMenu
            // 
            this.myGridViewMenu.ThemeName = "Office2007Black";
            // 
            // filelistView
            // 
            this.filelistView.AllowDrop = true;
            this.filelistView.BackColor = Color.DarkGreen;
            this.filelistView.BackgroundImage = Resources.bg_Listview;
            this.filelistView.BackgroundImageTiled = true;
            this.filelistView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.filelistView.Dock = DockStyle.Fill;
            this.filelistView.ForeColor = Color.Transparent;
            this.filelistView.LabelEdit = true;
            this.filelistView.Location = new Point(0, 0);
            this.filelistView.Name = "filelistView";
            this.filelistView.Size = new Size(518, 249);
            this.filelistView.TabIndex = 2;
            this.filelistView.UseCompatibleStateImageBehavior = false;
            this.filelistView.MouseDoubleClick += new MouseEventHandler(this.filelistView_MouseDoubleClick);
            this.filelistView.AfterLabelEdit += new LabelEditEventHandler(this.filelistView_AfterLabelEdit);
            this.filelistView.SelectedIndexChanged += new EventHandler(this.filelistView_SelectedIndexChanged);
            this.filelistView.SizeChanged += new EventHandler(this.filelistView_SizeChanged);
            this.filelistView.MouseUp += new MouseEventHandler(this.filelistView_MouseUp);
            this.filelistView.DragDrop += new DragEventHandler(this.filelistView_DragDrop);
            this.filelistView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.filelistView_ItemSelectionChanged);
            this.filelistView.DragEnter += new DragEventHandler(this.filelistView_DragEnter);
            this.filelistView.BeforeLabelEdit += new LabelEditEventHandler(this.filelistView_BeforeLabelEdit);
            this.filelistView.KeyDown += new KeyEventHandler(this.filelistView_KeyDown);
            this.filelistView.ItemDrag += new ItemDragEventHandler(this.filelistView_ItemDrag);
            // 
            // frmPhotosViewThumbNails
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.BorderColor = Color.Transparent;
            this.ClientSize = new Size(518, 249);
            this.Controls.Add(this.filelistView);
            this.DoubleBuffered = true;
            this.Font = new Font("Arial", 8.25F);
            this.Name = "frmPhotosViewThumbNails";
            this.Opacity = 0D;
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.UFormViewThumbNails_Load);
            this.FormClosed += new FormClosedEventHandler(this.frmPhotosViewThumbNails_FormClosed);
            this.FormClosing += new FormClosingEventHandler(this.frmPhotosViewThumbNails_FormClosing);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 
        /// </summary>
        public frmPhotosViewThumbNails()
        {
            // Builds only the controls. The image list, the folder path and the list's
            // LargeImageList stay unset; the other constructor supplies them.
            this.InitializeComponent();
        }


        /// <summary>
        /// 文件列表浏览
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="isanimation">是否动画效果</param>
        public frmPhotosViewThumbNails(TreeNodObjAttach nodObjAttach, bool isanimation)
        {
           
            
            // The controls have to exist before filelistView is configured below.
            this.InitializeComponent();
            FilePath = nodObjAttach.FolderFullPath;
            strFocusChildItemName = nodObjAttach.FocusChildItemName;
            this.IsAnimation = isanimation;
            // Thumbnails are 50x50 at 32-bit colour. The list uses this ImageList, so every
            // ImageIndex is a position in it.
            this.imagelist = new ImageList();
            this.imagelist.ColorDepth = ColorDepth.Depth32Bit;
            this.imagelist.ImageSize = new Size(50, 50);
            filelistView.LargeImageList = this.imagelist;

         
        }

        /// <summary>
        /// load operation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UFormViewThumbNails_Load(object sender, EventArgs e)
        {

            // Sends the list-view icon-spacing message to the native handle. It runs in Load,
            // where the handle already exists.
            Win32API.SendMessage(filelistView.Handle, Win32API.LVM_SETICONSPACING, 0, 5242979);
            // Publishes this folder as the shared current folder. Drag-drop, paste and refresh
            // later read it as their destination.
            TreeManager.CurrentFolderPath = this.FilePath;


            // Both managers take the form as an argument, so they are created here rather than in
            // the constructor.
            _ListViewManager = new ListViewManager(filelistView, this);
            _FileManager = new FileManager(this);
            
            
            // Lets this form react when a rename produces a name that is already listed.
            _FileManager.EventFileRename += new FileManager.DelFileRename(_FileManager_EventFileRename);
            // Subscribes the menu handlers. It runs once per Load, because every call adds another
            // set of click handlers.
            this.InitContentMenu();
            // Both delegates must be assigned before BindEntriesToListView starts a worker that
            // invokes ALBIDelegate.
            this.ALBIDelegate = new AddTreeListViewItemDelegate(this.AddAItemInListView);
            this.AddLVelegate = new AddNewListViewItemDelegate(this.AddNewItemInListView);
            this.filelistView.BackColor = Color.FromArgb(59, 116, 18);
            // The first listing covers every image file under the folder, recursively, with no
            // keyword.
            this.BindEntriesToListView(TreeManager.CurrentFolderPath, "", false);

            // Tells listeners which folder is shown, but only when somebody has subscribed.
            if (MyItemClicked != null)
            {
                MyItemClicked(FilePath);
            }
       
        }

        /// <summary>
        /// 搜索文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="keyword"></param>
        public void SearchFiles(string path, string keyword)
        {
            // A non-empty keyword searches the given path and its subfolders for file names that
            // contain it, ignoring case: "Cat" matches "mycat.jpg". An empty keyword lists
            // FilePath again.
            if (keyword.Length > 0)
            {
                // Storing the search root means a later call with an empty keyword lists this
                // folder rather than the previous one.
                FilePath = path;
                this.BindEntriesToListView(path, keyword, true);
            }
            else
            {
                this.BindEntriesToListView(FilePath, keyword, false);
            }
        }

        /// <summary>
        /// 表示此窗体已经不起作用了
        /// </summary>
        public void DeActiveWindow(bool flg)
        {
            // Setting false stops running workers at their next check and makes AddAItemInListView
            // ignore their items.
            blnActiveWindow = flg;
        }
        /// <summary>
        /// 
        /// </summary>
        private void InitFileTreeList()
        {
            // Items and images are cleared together, so the ImageIndex of each new item
            // (Images.Count - 1 at the time it is added) matches its image's position.
            this.filelistView.Items.Clear();
            this.imagelist.Images.Clear();
        }

        /// <summary>
        /// 监听文件
        /// </summary>
        /// <param name="path"></param>
        private void StartFileWatcher(object path)
        {
          
              
                try
                {
                    // The path is normalized before watching. Any failure is caught, which leaves
                    // fwManager without a subscription.
                    String strPath = System.IO.Path.GetFullPath(path.ToString());
                    fwManager = new global::prinoDorBLL.FileWatcherManager();
                    fwManager.FilesListener(strPath);
                    // The watcher raises this off the UI thread; the handlers it reaches send
                    // their work to the UI thread through Invoke.
                    fwManager.OnFileChanged += new global::prinoDorBLL.FileChanged(OnFileChanged);
                }
                catch { }
        }

        /// <summary>
        /// 对文件进行搜素
        /// </summary>
        /// <param name="path"></param>
        /// <param name="keyword"></param>
        public void BindEntriesToListView(string path, string keyword, bool isSearch)
        {

            // Starts a new listing or search. Clearing the path table and the selection list first
            // means no later lookup finds items from the previous listing.
            try
            {
                //清空显示列表缓存
                SystemInfo.htTableListViewItem.Clear();
                //清空
                _FileManager.FilePathList.Clear();
                
                
                // The new GUID retires every running worker: their thread names no longer equal
                // strThreadFlg, so they stop at their next check and AddAItemInListView turns
                // their items away.
                strThreadFlg = Guid.NewGuid().ToString();
                //初始化窗体数据
                this.filelistView.Invoke(new FileTreeListBind(InitFileTreeList));
                 // Normalizes the root and removes the trailing backslash, e.g. "C:\Photos\"
                 // becomes "C:\Photos", the same form the path table uses for its keys.
                 path = System.IO.Path.GetFullPath(path).TrimEnd(new char[] {'\\'});
                // Workers test fi.Extension.ToLower() against this list, so an entry only matches
                // when written in lower case with its leading dot, e.g. ".jpg".
                System.Collections.Generic.List<string> FilterExtension = SystemInfo.htPhotosExtensionNamelist;
                
                     //获取需要显示的文件
                if (isSearch)
                {
                    // Search branch: keeps only files whose names contain the keyword.
                    Thread thrd = new Thread(new ParameterizedThreadStart(this.SearchFilesByKeyWordFromDirectory));
                    //设置线程名称,用于遍历完每个文件失去焦点并退出
                    thrd.IsBackground = true;
                    thrd.Name = strThreadFlg;
                    // Workers read the arguments by position: 0 is the path, 1 the keyword, 2 the
                    // extension list, 3 the search flag.
                    Hashtable tt = new Hashtable();
                    tt.Add(0, path);
                    tt.Add(1, keyword);
                    tt.Add(2, FilterExtension);
                    tt.Add(3, isSearch);
                    // The registration record ties the thread to its name and folder so thrdList
                    // can report and clear it.
                    SearchThread SearchThreadOb = new SearchThread();
                    SearchThreadOb.searchdir = path;
                    SearchThreadOb.name = thrd.Name;
                    SearchThreadOb.thrd = thrd;
                    SearchThreadOb.state = SearchThreadState.Containing;
                    thrdList.AddItem(SearchThreadOb);
                    // Started only after registration, so FormClosing can already see it.
                    thrd.Start(tt);
                }
                else
                {
                    //获取当前文件夹中的所有文件
                    Thread thrd = new Thread(new ParameterizedThreadStart(this.GetAllFilesByKeyWordFromDirectory));
                    //设置线程名称,用于遍历完每个文件失去焦点并退出
                    thrd.IsBackground = true;
                    // The thread name is the generation stamp that the worker and
                    // AddAItemInListView compare with strThreadFlg.
                    thrd.Name = strThreadFlg;
                    Hashtable tt = new Hashtable();
                    tt.Add(0, path);
                    tt.Add(1, keyword);
                    tt.Add(2, FilterExtension);
                    tt.Add(3, isSearch);
                    SearchThread SearchThreadOb = new SearchThread();
                    SearchThreadOb.searchdir = path;
                    SearchThreadOb.name = thrd.Name;
                    SearchThreadOb.thrd = thrd;
                    SearchThreadOb.state = SearchThreadState.Containing;
                    thrdList.AddItem(SearchThreadOb);
                    thrd.Start(tt);
                    
                }

            }
            catch { }
        }
        /// <summary>
        /// 搜素当前文件夹中的指定文件
        /// </summary>
        /// <param name="htp"></param>
        private void SearchFilesByKeyWordFromDirectory(object htp)
        {
            // Worker body. It walks the tree depth-first, reusing the same Hashtable for every
            // level, and sends each match to the UI thread.
            try
            {
                Hashtable ht = htp as Hashtable;
                String path = ht[0] as String;
                String keyword = ht[1] as String;
                System.Collections.Generic.List<string> FilterExtension = ht[2] as System.Collections.Generic.List<string>;
                bool isSearch = (Boolean)ht[3];

                FileSystemInfo[] objects;
                DirectoryInfo df = null;
                // A directory that cannot be read yields an empty array, so this level adds
                // nothing and the caller's loop continues.
                try
                {
                    df = new DirectoryInfo(path);
                    objects = df.GetFileSystemInfos();
                }
                catch
                {
                    objects = new FileSystemInfo[0];

                }


                //看看看当前线程是否已经失去焦点和当前页面不可见
                String strThreadName = Thread.CurrentThread.Name;



                // The generation stamp and the active flag are checked before each entry, so an
                // abandoned search stops soon after a new listing begins.
                for (int i = 0; i < objects.Length; i++)
                {
                    if (strThreadName != strThreadFlg || !blnActiveWindow)
                    {
                        break;
                    }
                    try
                    {

                        // FileInfo is built for directories too; the attribute tests below read
                        // the original FileSystemInfo entry.
                        FileInfo fi = new FileInfo(objects[i].FullName);

                        //文件是否被隐藏
                        if ((objects[i].Attributes & FileAttributes.Hidden) == 0)
                        {
                            // 递归操作
                            if ((objects[i].Attributes & FileAttributes.Directory) != 0)
                            {
                                //递归遍历子文件
                                ht[0] = fi.FullName;
                                // Recursion overwrites ht[0]. That does not disturb this level,
                                // because it already read its own path and holds its own objects
                                // array.
                                SearchFilesByKeyWordFromDirectory(ht);
                            }
                            else
                            {
                                //筛选出文件
                                if (FilterExtension.Contains(fi.Extension.ToLower()) && fi.Name.ToLower().IndexOf(keyword.ToLower()) >= 0)
                                {

                                    //看看看当前线程是否已经失去焦点和当前页面不可见
                                    if (strThreadName != strThreadFlg || !blnActiveWindow)
                                    {
                                        // Leaves only this level's loop; the caller's loop checks
                                        // the same condition before its next entry.
                                        break;
                                    }

                                    //添加列表项
                                    this.Invoke(ALBIDelegate, new object[] { fi, strThreadName});
                                }
                            }
                        }
                    }
                    catch
                    {
                        // An entry that throws, such as a file removed during the walk, is skipped
                        // and the next entry is tried.
                        continue;
                    }
                }

            }
            catch { }
        }

        /// <summary>
        /// 获取当前目录下的所有文件和目录递归进行添加
        /// </summary>
        /// <param name="htp"></param>
        public void GetAllFilesByKeyWordFromDirectory(object htp)
        {

            // Same depth-first walk as the search, without the name filter. Only the outer try
            // surrounds the loop here, so an exception on one entry ends the walk at that
            // directory level.
            try
            {
                Hashtable ht = htp as Hashtable;
                String path = ht[0] as String;
                String extension = ht[1] as String;
                System.Collections.Generic.List<string> FilterExtension = ht[2] as System.Collections.Generic.List<string>;
                bool isSearch = (Boolean)ht[3];
                FileSystemInfo[] objects;
                DirectoryInfo df;
                try
                {
                    // A directory that cannot be read yields an empty array, and this level adds
                    // nothing.
                    df = new DirectoryInfo(path);
                    objects = df.GetFileSystemInfos();
                }
                catch
                {
                    objects = new FileSystemInfo[0];

                }


                // The thread name holds the generation stamp this worker was started with.
                String strThreadName = Thread.CurrentThread.Name;
                for (int i = 0; i < objects.Length; i++)
                {
                    if (strThreadName != strThreadFlg || !blnActiveWindow)
                    {
                        break;
                    }

                    FileInfo fi = new FileInfo(objects[i].FullName);
                    // Hidden entries, files and folders alike, are skipped along with everything
                    // beneath them.
                    if ((fi.Attributes & FileAttributes.Hidden) == 0)
                    {
                        // IF DIRECTORY
                        if ((objects[i].Attributes & FileAttributes.Directory) != 0)
                        {

                            // The shared argument table is rewritten with the child path for the
                            // recursive call.
                            ht[0] = objects[i].FullName;
                            //递归
                            this.GetAllFilesByKeyWordFromDirectory(ht);
                        }
                        else
                        {
                            //看看看当前线程是否已经失去焦点和当前页面不可见
                            if (strThreadName != strThreadFlg || !blnActiveWindow)
                            {
                                // Checked again right before sending a file, so a stale worker
                                // stops without invoking the UI thread.
                                break;
                            }
                            //筛选出文件
                            if (FilterExtension.Contains(fi.Extension.ToLower()))
                            {
                                // Blocks until the UI thread has run AddAItemInListView for this
                                // file.
                                this.Invoke(ALBIDelegate, new object[] { fi, strThreadName });

                            }
                           

                        }



                    }
                }
               

            }
            catch
            { }


        }

        /// <summary>
        /// 添加新的XP风格列表项
        /// add a new List
        /// </summary>
        /// <param name="entry"></param>
        public void AddAItemInListView(FileInfo fileinfo, string strThreadName)
        {
            // Runs on the UI thread. Files from a replaced listing, or those arriving while the
            // window is inactive, are dropped here, which covers any that were already queued when
            // the stamp changed.
            if (strThreadFlg != strThreadName || !blnActiveWindow)
                return;
            ListViewItem li = null;
            DirectorySource entry = null;

            bool blnNew = false;


            try
            {
                //get shell big icon

                List<Object> list = new List<Object>();

                // htprinoDorFiles caches, per full path, a list whose first element is the
                // DirectorySource, so reopening a folder reuses the earlier entry instead of
                // building a new one.
                if (SystemInfo.htprinoDorFiles[fileinfo.FullName] != null)
                {
                    list = SystemInfo.htprinoDorFiles[fileinfo.FullName] as List<Object>;
                    entry = list[0] as DirectorySource;
                }
                else
                {

                    entry = new DirectorySource(fileinfo);
                    list.Add(entry);
                    SystemInfo.htprinoDorFiles[fileinfo.FullName] = list;
                }


                // The Tag keeps the full path; selection, delete, double-click and rename all read
                // it back from here.
                li = new ListViewItem(entry.Name);
                li.Tag = new TreeViewFolderData(entry.FullName, true);
                li.ToolTipText = entry.Name;

                li.BackColor = Color.FromArgb(255, 255, 255);
                // Set only after every step above has succeeded; if any step throws, the item is
                // never added.
                blnNew = true;


            }
            catch
            { }


            if (blnNew)
            {

                try
                {
                    // The list view is the lock object that AddNewItemInListView also takes around
                    // the same sequence.
                    Monitor.Enter(filelistView);
                    // The new image goes at the end, so its index is Count - 1. This holds because
                    // InitFileTreeList empties images and items together.
                    imagelist.Images.Add(entry.MiddleIcon);
                    //index in imagelist
                    li.ImageIndex = this.imagelist.Images.Count - 1;


                    this.filelistView.Items.Add(li);
                    // The key must use the same GetFullPath plus TrimEnd form as the lookups in
                    // copy, cut, delete and rename, or they will not find the item.
                    SystemInfo.htTableListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd(new char[] { '\\' }), li);

                }
                catch { }
                finally
                {
                    Monitor.Exit(filelistView);
                }
                
            }

        }






        /// <summary>
        /// Copies the image onto a new bitmap of the same size that was first cleared to red, so
        /// the source's transparent pixels come out red. The caller owns the returned bitmap.
        /// </summary>
        public Bitmap DroImg(Image img)
        {


            Bitmap bitmap = new Bitmap(img.Width, img.Height);

            // The Graphics object is disposed once the image has been drawn; only the bitmap
            // outlives this method.
            Graphics g = Graphics.FromImage(bitmap);

            //使用新建的ARGB位图以及透明色color_Red创建一个graphics对象。  
            g.Clear(Color.Red);

            //绘制（拷贝）图片到(0,0)的位置  
            g.DrawImage(img, new Point(0, 0));
            g.Dispose();
            return bitmap;

        }
        /// <summary>
        /// 添加新的XP风格列表项
        /// add a new List
        /// </summary>
        /// <param name="entry"></param>
        public void AddNewItemInListView(DirectorySource entry, bool IsEdit)
        {

            // Builds an item for one entry and can open its label for editing. Unlike
            // AddAItemInListView it checks neither the generation nor the active flag, and it does
            // not touch the file cache.
            bool blnNew = false;
            ListViewItem li = null;


            //Rename正直执行,重命名
            try
            {

                // Any failure from here on leaves blnNew false, so nothing is added.
                li = new ListViewItem(entry.Name);




                if (entry.MiddleIcon != null)
                {
                    imagelist.Images.Add(entry.MiddleIcon);
                    //index in imagelist
                    li.ImageIndex = imagelist.Images.Count - 1;
                }
                // The Tag carries the full path, just as for items added by the listing workers.
                li.Tag = new TreeViewFolderData(entry.FullName, true);
                li.ToolTipText = entry.Name;
                li.BackColor = Color.FromArgb(255, 255, 255);

                blnNew = true;


            }
            catch
            { }


            if (blnNew)
            {
                try
                {
                    // Takes the same list-view lock as AddAItemInListView before changing images,
                    // items and the path table.
                    Monitor.Enter(filelistView);
                    this.imagelist.Images.Add(entry.MiddleIcon);
                    //index in imagelist
                    li.ImageIndex = this.imagelist.Images.Count - 1;

                    this.filelistView.Items.Add(li);
                    // The key is normalized in the same way the lookups normalize their paths.
                    SystemInfo.htTableListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd(new char[] { '\\' }), li);
                    // With IsEdit true the new item opens in rename mode; AddNewItem always passes
                    // false.
                    if (IsEdit)
                        li.BeginEdit();
                }
                catch { }
                finally { Monitor.Exit(filelistView); }
            }
        }




        /// <summary>
        /// 添加数项让后自动编辑
        /// </summary>
        /// <param name="FullPath"></param>
        public void AddNewItem(string FullPath)
        {

            // Adds a file only if it is not a directory, its path contains
            // Constants.strModuleAlbumFullPath (ignoring case), and its extension is in the shared
            // image list.
            try
            {
                FileManager.Waiting(FullPath);
                FileInfo fileInfo = new FileInfo(FullPath);

                if ((fileInfo.Attributes & FileAttributes.Directory) == 0 && FullPath.ToLower().IndexOf(Constants.strModuleAlbumFullPath.ToLower()) >= 0 && SystemInfo.htPhotosExtensionNamelist.Contains(fileInfo.Extension.ToLower()))
                {
                    DirectorySource entry = new DirectorySource(fileInfo);

                    AddNewItemDelgete ansyItemadd = AddNewItemInListView;

                    // Invoke on the list view, so the item is created and added on the UI thread.
                    this.filelistView.Invoke(ansyItemadd, new object[] { entry, false });


                }
            }
            catch
            { }

        }

        /// <summary>
        /// 允许拖动
        /// Setting drop effect
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_DragEnter(object sender, DragEventArgs e)
        {
            // Only dropped files are accepted, and always as a copy; anything else shows the
            // no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// 检查当前坐标有没有列表项
        /// Finding item by location
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private ListViewItem GetItemAtPoint(Point p)
        {
            // Hit-tests in the list view's client coordinates and returns null when no item is
            // under the point.
            return this.filelistView.GetItemAt(p.X, p.Y);
        }

        /// <summary>
        /// 拷贝成功后进行回调，刷新源数据	 
        /// </summary>
        private void AfterCopyProcess(string[] _Drop_files, string fullpath)
        {
            //拷贝目录时，会重复调用此函数，则需要清除重复数据


            //引入所有可以过滤的图片，用于截图操作
            System.Collections.Generic.List<string> FilterExtension = new System.Collections.Generic.List<string>();
            // A fixed extension list of its own, separate from
            // SystemInfo.htPhotosExtensionNamelist, used to choose which copied files are listed
            // again.
            FilterExtension.Add(".jpeg");
            FilterExtension.Add(".jpg");
            FilterExtension.Add(".bmp");
            FilterExtension.Add(".gif");
            FilterExtension.Add(".cdr");
            FilterExtension.Add(".psd");
            FilterExtension.Add(".png");


            System.Collections.Generic.List<string> AllFileList = new System.Collections.Generic.List<string>();
            // Each dropped source is mapped to its copy in the destination, e.g. "D:\in\a.jpg"
            // dropped on "C:\Photos\" becomes "C:\Photos\a.jpg".
            foreach (string strSrc in _Drop_files)
            {

                FileInfo tInfo = new FileInfo(fullpath.TrimEnd(new char[] { '\\' }) + "\\" + Path.GetFileName(strSrc));
                // Attributes are read from the destination path, which therefore has to exist
                // after the copy.
                if ((tInfo.Attributes & FileAttributes.Directory) != 0)
                {

                    string strParentPath = Path.GetDirectoryName(strSrc);
                    // For a folder, the source's parent is replaced by the destination:
                    // "D:\in\trip" with parent "D:\in" and destination "C:\Photos" becomes
                    // "C:\Photos\trip". Replace substitutes every occurrence of the parent text.
                    string strDelPath = strSrc.Replace(strParentPath, fullpath);
                    // Collects every file under the copied folder whose extension is in the list
                    // above.
                    _FileManager.GetAllFiterFilesFromDirectory(strDelPath, FilterExtension, AllFileList);

                }
                else
                {

                    string fname = fullpath.TrimEnd(new char[] { '\\' }) + "\\" + Path.GetFileName(strSrc);
                    if (FilterExtension.Contains(tInfo.Extension.ToLower()))
                    {
                        AllFileList.Add(fname);
                    }
                }
            }



            //删除老项目
            foreach (string strFile in AllFileList)
            {
                // Old items for the same paths are removed first, so overwritten files do not
                // appear twice and their keys can be added again.
                ListViewItem lit = SystemInfo.htTableListViewItem[Path.GetFullPath(strFile).TrimEnd(new char[] { '\\' })] as ListViewItem;
                if (lit != null)
                {
                    lit.Remove();
                    SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(strFile).TrimEnd(new char[] { '\\' }));
                }
            }


            //添加新的项目
            try
            {
                // The collected files are added again by a new worker generation.
                this.CopyItemInListView(AllFileList, fullpath);

            }
            catch { }


        }

        /// <summary>
        /// 处理文件拖放操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_DragDrop(object sender, DragEventArgs e)
        {
            // The data object is read here, in the drop handler, and only the plain path array is
            // passed to the worker.
            string[] _Drop_files = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            try
            {

                // Converts the drop position from screen to list-view client coordinates.
                Point pos = this.filelistView.PointToClient(new Point(e.X, e.Y));


                //处理文件拖动事件
                Thread thrd = new Thread(new ParameterizedThreadStart(this.HandleDragDrop));
                thrd.IsBackground = true;
                Hashtable tt = new Hashtable();
                tt.Add(0, _Drop_files);
                tt.Add(1, pos);
                
                 // The form handle is taken on the UI thread and passed on for the copy operation.
                 tt.Add(2, this.Handle);
                // The copy runs on a background thread so the drop handler returns at once.
                thrd.Start(tt);


            }
            catch { }



        }
        //处理拖动放子进程
        private void HandleDragDrop(Object ob)
        {
            // Keys 0 to 2 come from filelistView_DragDrop: the file list, the drop point and the
            // form handle.
            Hashtable ht = ob as Hashtable;
            String[] _Drop_files = ht[0] as String[];
            Point pos = (Point)ht[1];
            IntPtr despHd = (IntPtr)ht[2];
            if (_Drop_files == null)
            {
                return;
            }
            try
            {
                //拖放后复制目标目录
                string dsptFile = string.Empty;
                try
                {
                    // The destination is the shared current folder; it stays empty if reading it
                    // fails.
                    dsptFile = TreeManager.CurrentFolderPath;
                }
                catch { }
                

                // The copy runs first; only after it returns is the view refreshed through
                // AfterCopyProcess on the UI thread.
                _ListViewManager.DoDragDropFiles(dsptFile, _Drop_files, despHd);
                AfterCopyDelegate ansyAfterCopy = AfterCopyProcess;
                //拷贝成功后刷新
                try
                {
                        this.Invoke(ansyAfterCopy, new object[] { _Drop_files, dsptFile });

                }
                catch
                { }
                
            }
            catch { }

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="AllFileList"></param>
        private void CopyItemInListView(System.Collections.Generic.List<string> AllFileList, String fullpath)
        {

            // A new stamp retires any listing worker still running, so the view shows only the
            // copied files from this point on.
            strThreadFlg = Guid.NewGuid().ToString();
            Thread thrd = new Thread(new ParameterizedThreadStart(AddItemInListView));
            thrd.IsBackground = true;
            // The worker carries the new stamp as its name, so its items pass the check in
            // AddAItemInListView.
            thrd.Name = strThreadFlg;
            Hashtable tt = new Hashtable();
            tt.Add(0, AllFileList);
            tt.Add(1, fullpath);
            SearchThread SearchThreadOb = new SearchThread();
            SearchThreadOb.name = thrd.Name;
            SearchThreadOb.thrd = thrd;
            SearchThreadOb.state = SearchThreadState.Containing;
            thrdList.AddItem(SearchThreadOb);
            thrd.Start(tt);

        }
        /// <summary>
        /// 考虑到复制时与当前文件监视触发命令会产生重复数据
        /// </summary>
        /// <param name="entry"></param>

        private void AddItemInListView(Object o)
        {
            // Worker body. Keys 0 and 1 hold the file list and the destination folder set by
            // CopyItemInListView.
            Hashtable ht = (Hashtable)o;
            System.Collections.Generic.List<string> AllFileList = (System.Collections.Generic.List<string>)ht[0];
            string fullpath = (string)ht[1];
            String strThreadNam = Thread.CurrentThread.Name;
      
            foreach (string NewFileFullPath in AllFileList)
            {
                // Only paths that still exist are sent; the stale-generation check happens on the
                // UI thread in AddAItemInListView.
                if (FileManager.FileExists(NewFileFullPath))
                {
                    // Add The New item
                    try
                    {
                        FileInfo fileinfo = new FileInfo(NewFileFullPath);

                        AddTreeListViewItemDelegate ansyItemadd = ALBIDelegate;
                        // Invoke blocks until the item has been added, keeping the list order.
                        this.Invoke(ansyItemadd, new object[] { fileinfo, strThreadNam });
                    }
                    catch
                    { }


                }
            }
        }

           
       

        /// <summary>
        /// 开始拖动
        /// Dragging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Starting a drag from the selected items is left to ListViewManager.
            _ListViewManager.DoItemDrag(sender, e);
        }

        /// <summary>
        /// 文件的全路径执行
        /// </summary>
        /// <param name="fullPath"></param>
        private void FullPathExecute(String fullPath)
        {
            // A path that no longer exists is ignored.
            if (!FileManager.FileExists(fullPath))
            {
                return;
            }
            FileInfo fileinfo = new FileInfo(fullPath);

            // A folder is opened in the owning tree, which is read from this form's Tag, and
            // becomes the shared current folder; a file is opened with its associated program.
            if ((fileinfo.Attributes & FileAttributes.Directory) != 0)
            {
                this._FileManager.FilePathList.Clear();
                RadTreeView treeview = this.Tag as RadTreeView;
                TreeManager tvm = new TreeManager();
                tvm.CreateNewFolderAndChild(treeview, fullPath, false);
                TreeManager.CurrentFolderPath = fullPath;
            }
            else
            {
                Process exep = new Process();
                exep.StartInfo = new System.Diagnostics.ProcessStartInfo(fileinfo.FullName);
                try
                {
                    exep.Start();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // When the start fails with Win32Exception, the Windows "Open with" dialog is
                    // shown for the file instead; if that fails too, the error is ignored.
                    try { System.Diagnostics.Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + fullPath); } catch (System.ComponentModel.Win32Exception) { }
                }
                // Disposing the Process object releases only this handle; the started program
                // keeps running.
                exep.Dispose();

            }
        }



        /// <summary>
        /// 进行进行图片预览并
        /// For preview Images
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_SelectedIndexChanged(object sender, EventArgs e)
        {

            try
            {
                // With a focused item, its path is stored for the slide show and reported to
                // listeners; with none, the folder path is reported.
                if (this.filelistView.FocusedItem != null)
                {
                    TreeViewFolderData folderData = this.filelistView.FocusedItem.Tag as TreeViewFolderData;
                    frmSildeShowMain.strRecordpath = folderData.FullPath;
                    MyItemClicked(folderData.FullPath);
                }
                else
                {
                    MyItemClicked(FilePath);
                }

                // FilePathList is rebuilt from the current selection, in selection order. Copy,
                // cut, delete, rename and the paste check all act on it.
                _FileManager.FilePathList.Clear();
                foreach (ListViewItem dv in this.filelistView.SelectedItems)
                {

                    TreeViewFolderData fileinfo = (TreeViewFolderData)dv.Tag;
                    string strFileFullPath = fileinfo.FullPath;
                    this._FileManager.FilePathList.Add(strFileFullPath);
                }
            }
            catch { }




        }

        /// <summary>
        /// 初始化菜单
        /// Initializing contextmenu
        /// </summary>
        public void InitContentMenu()
        {
            //重命名
            myGridViewMenu.radMenuRename.Visibility = ElementVisibility.Visible;
            // Menu texts come from the shared resource manager in the current culture;
            // ChangeLanguageText reloads them later.
            myGridViewMenu.radMenuRename.Text = SystemInfo.MyResManager.GetString("radMenuRename_Text", SystemInfo.MyCulture);
            //删除
            myGridViewMenu.radMenuDelete.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            //剪切
            myGridViewMenu.radMenuCut.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            //拷贝
            myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCopy.Visibility = ElementVisibility.Visible;
            //粘贴
            myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuPaste.Visibility = ElementVisibility.Visible;

            //刷新
            myGridViewMenu.radMenuRefresh.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);


            // Click handlers are attached here; calling this method a second time would attach
            // each one again.
            myGridViewMenu.radMenuRename.Click += new System.EventHandler(this.radMenuRename_Click);
            myGridViewMenu.radMenuDelete.Click += new System.EventHandler(this.radMenuDelete_Click);
            myGridViewMenu.radMenuCut.Click += new System.EventHandler(this.radMenuCut_Click);
            myGridViewMenu.radMenuCopy.Click += new System.EventHandler(this.radMenuCopy_Click);
            myGridViewMenu.radMenuPaste.Click += new System.EventHandler(this.radMenuPaste_Click);
            myGridViewMenu.radMenuRefresh.Click += new System.EventHandler(this.radMenuRefresh_Click);
            
        }


        /// <summary>
        /// 刷新
        /// Refresh
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radMenuRefresh_Click(object sender, EventArgs e)
        {
            // Lists the shared current folder again with no keyword, which starts a new
            // generation.
            this.BindEntriesToListView(TreeManager.CurrentFolderPath, "", false);
        }

        //处理粘贴处理子进程
        private void HandlePaste(Object ob)
        {

            // Worker body. Keys 0 to 2 come from radMenuPaste_Click: the file list, the
            // drop-effect value and the form handle.
            String dsptFile = string.Empty;
            Hashtable ht = ob as Hashtable;
            String[] _Drop_files = ht[0] as String[];
            int msPreferredDropEffect = (Int32)ht[1];
            IntPtr despHd = (IntPtr)ht[2];


            // Without a file list on the clipboard there is nothing to paste.
            if (_Drop_files == null)
            {
                return;
            }

            try
            {
                // The destination is the shared current folder; it stays empty if reading it
                // fails.
                dsptFile = TreeManager.CurrentFolderPath;

            }
            catch { }

            //引入父窗体传过来的句柄
            _FileManager.PasteFiles(dsptFile, _Drop_files, msPreferredDropEffect, despHd);

            // After the paste, the same refresh as for a drop runs on the UI thread.
            AfterCopyDelegate ansyAfterCopy = AfterCopyProcess;
            try
            {
                this.Invoke(ansyAfterCopy, new object[] { _Drop_files, dsptFile });
            }
            catch
            {

            }
        }


        /// <summary>
        /// 菜单粘贴文件
        /// Paste
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radMenuPaste_Click(object sender, EventArgs e)
        {

            // An empty DataObject stands in when the clipboard has none, so the FileDrop test
            // below simply fails.
            IDataObject iData = Clipboard.GetDataObject() ?? new DataObject();
            if (iData.GetDataPresent(DataFormats.FileDrop))
            {

                //获取拷贝文件的样式,复制或者移动
                MemoryStream memo = (MemoryStream)iData.GetData("Preferred DropEffect", true);
                // The first byte of the "Preferred DropEffect" stream is passed to PasteFiles as
                // the copy-or-move choice.
                int msPreferredDropEffect = memo.ReadByte();
                // The file paths that were placed on the clipboard by copy or cut.
                string[] _Drop_files = (string[])iData.GetData(DataFormats.FileDrop);

                try
                {
                    //启动子进程处理拷贝
                    Thread thrd = new Thread(new ParameterizedThreadStart(this.HandlePaste));
                    thrd.IsBackground = true;
                    Hashtable tt = new Hashtable();
                    tt.Add(0, _Drop_files);
                    tt.Add(1, msPreferredDropEffect);
                    // The form handle is taken on the UI thread and passed to the paste worker.
                    tt.Add(2, this.Handle);
                    thrd.Start(tt);

                }
                catch
                { }

            }
        }


        /// <summary>
        /// 菜单开始复制操作
        /// Copy
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radMenuCopy_Click(object sender, EventArgs e)
        {
            // Puts the paths in FilePathList on the clipboard for copying.
            _FileManager.CopyFileToClipboard();
        }

        /// <summary>
        /// 菜单剪切文件
        /// Cut
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radMenuCut_Click(object sender, EventArgs e)
        {
            // Puts the paths in FilePathList on the clipboard for moving.
            this._FileManager.CutFileToClipboard();
        }

        /// <summary>
        /// 当笔者直接在文件浏览器进行剪切文件操作后进行视图视象
        /// 视图数据在剪切操作后的刷新操作，
        /// Remove Deleted Items From ViewList
        /// </summary>
        /// <param name="FullPath"></param>
        public void RemoveDeletedItems(string FullPath)
        {
            // Can be called from the watcher thread; the removal itself runs on the UI thread
            // through Invoke.
            try
            {
                AfterCutRefresh delfileItems = CutRefresh;
                this.filelistView.Invoke(delfileItems, new object[] { FullPath });
            }
            catch { }


        }

        private void CutRefresh(string FullPath)
        {

            // The item is removed only when the file is really gone, so a path that exists again
            // keeps its thumbnail.
            if (!FileManager.FileExists(FullPath))
            {
                // The lookup uses the same normalized key that the adding code used.
                ListViewItem lit = SystemInfo.htTableListViewItem[Path.GetFullPath(FullPath).TrimEnd(new char[] { '\\' })] as ListViewItem;
                if (lit != null)
                {
                    lit.Remove();
                    SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(FullPath).TrimEnd(new char[] { '\\' }));
                }
            }
        }


        /// <summary>
        /// 菜单执行删除文件操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radMenuDelete_Click(object sender, EventArgs e)
        {
            DoDelete();
        }


        /// <summary>
        /// 执行文件删除
        /// Execute Delete
        /// </summary>
        private void DoDelete()
        {
            try
            {
                // FileManager deletes the paths in FilePathList. Afterwards only selected items
                // whose files no longer exist are removed, so a cancelled or failed delete keeps
                // its items.
                this._FileManager.DeleteFiles();
               
                foreach (ListViewItem dv in this.filelistView.SelectedItems)
                {
                    TreeViewFolderData fileinfo = (TreeViewFolderData)dv.Tag;
                    if (!FileManager.FileExists(fileinfo.FullPath))
                    {
                        dv.Remove();
                        // The path-table entry goes together with the item, so later lookups do
                        // not return a removed item.
                        SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(fileinfo.FullPath).TrimEnd(new char[] { '\\' }));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 鼠标右键显示菜单
        /// Mouse Right-key click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Menu states are refreshed from the current selection and clipboard just before
                // the menu is shown.
                this.SetContentMenu();
                Point pp = (sender as Control).PointToScreen(e.Location);
                this.myGridViewMenu.radGridViewMenu.Show(pp.X, pp.Y);

            }
        }

        /// <summary>
        /// 菜单属性设置
        /// Select ContextMenu Properties
        /// </summary>
        private void SetContentMenu()
        {
            // Delete, copy, cut and rename all need at least one selected item.
            if (this.filelistView.Items.Count == 0 || this.filelistView.SelectedItems.Count == 0)
            {
                this.myGridViewMenu.radMenuDelete.Enabled = false;
                this.myGridViewMenu.radMenuCopy.Enabled = false;
                this.myGridViewMenu.radMenuCut.Enabled = false;
                this.myGridViewMenu.radMenuRename.Enabled = false;
            }
            else
            {
                this.myGridViewMenu.radMenuDelete.Enabled = true;
                this.myGridViewMenu.radMenuCopy.Enabled = true;
                this.myGridViewMenu.radMenuCut.Enabled = true;
                this.myGridViewMenu.radMenuRename.Enabled = true;
            }

            //Paste
            IDataObject iData = Clipboard.GetDataObject() ?? new DataObject();
            if (iData.GetDataPresent(DataFormats.FileDrop))
            {
                    //if they have access to selected directory than paste option is available
                    if (_FileManager.FilePathList != null && _FileManager.FilePathList.Count > 0)
                    {
                        // Only the first selected path decides: a selected file disables paste, a
                        // selected folder allows it.
                        FileInfo fInfo = new FileInfo(_FileManager.FilePathList[0].ToString());
                        if ((fInfo.Attributes & FileAttributes.Directory) == 0)
                        {

                            this.myGridViewMenu.radMenuPaste.Enabled = false;
                            return;
                        }
                        else
                        {
                            this.myGridViewMenu.radMenuPaste.Enabled = true;
                            try
                            {
                                // Reading one byte checks that "Preferred DropEffect" is present
                                // and readable; if this throws, paste is disabled.
                                MemoryStream memo = (MemoryStream)iData.GetData("Preferred DropEffect", true);
                                memo.ReadByte();
                            }
                            catch
                            {
                                this.myGridViewMenu.radMenuPaste.Enabled = false;
                            }
                        }
                    }
                    else if (iData.GetDataPresent(DataFormats.FileDrop))
                    {
                        // With nothing selected, paste depends only on the clipboard's drop-effect
                        // data being readable.
                        this.myGridViewMenu.radMenuPaste.Enabled = true;
                        try
                        {
                            MemoryStream memo = (MemoryStream)iData.GetData("Preferred DropEffect", true);
                            memo.ReadByte();
                        }
                        catch
                        {
                            this.myGridViewMenu.radMenuPaste.Enabled = false;
                        }
                    }
                    else
                    {
                        this.myGridViewMenu.radMenuPaste.Enabled = false;
                    }
            }
            else
            {
                this.myGridViewMenu.radMenuPaste.Enabled = false;
            }
        }

        /// <summary>
        /// 控制线程生命的开始与结束
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmPhotosViewThumbNails_FormClosing(object sender, FormClosingEventArgs e)
        {

            try
            {
                // Registered threads are cleared only while at least one is still in progress.
                if (thrdList.isInProgress())
                {
                    thrdList.ClearItems();

                }
                GC.Collect();
            }
            catch { }
        }

        /// <summary>
        /// 判断是否显示垂直滚动条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_SizeChanged(object sender, EventArgs e)
        {
            // The background follows the form's height: above 251 pixels the other image is used;
            // the designer height is 249.
            if (this.Height > 251)
            {
                this.filelistView.BackgroundImage = Resources.Innerbac;
            }
            else
            {
                this.filelistView.BackgroundImage = Resources.bg_Listview;
            }
        }


        /// <summary>
        /// 菜单执行修改文件操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radMenuRename_Click(object sender, EventArgs e)
        {
            // With nothing in FilePathList there is nothing to rename.
            if (this._FileManager.FilePathList.Count == 0)
            {
                return;
            }
            // Index Count - 1 into the selection is 0 when one item is selected;
            // ItemSelectionChanged disables rename whenever more than one is selected.
            this.filelistView.SelectedItems[this._FileManager.FilePathList.Count - 1].BeginEdit();
        }

        /// <summary>
        /// 列标签编辑完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null label means the edit was cancelled or left unchanged, so nothing is renamed.
            if (e.Label == null)
            {
                return;
            }
            // e.Item is the index of the edited item in the list.
            ListViewItem lvi = this.filelistView.Items[e.Item];
            if (lvi != null)
            {
                string absoluteName = e.Label;
                TreeViewFolderData lvTag = (TreeViewFolderData)lvi.Tag;
                string OldFileFullPath = lvTag.FullPath;

                string filePath = Path.GetDirectoryName(lvTag.FullPath);
                // The new path is the old folder plus the typed label, e.g. "C:\Photos\a.jpg"
                // renamed to "b" gives "C:\Photos\b"; the missing extension is added by the
                // refresh code.
                string NewFileFullPath = filePath.TrimEnd(new char[] { '\\' }) + "\\" + absoluteName;
  
                // When FileRename reports failure the edit is cancelled and the label goes back to
                // the old name.
                if (!_FileManager.FileRename(OldFileFullPath, NewFileFullPath, e))
                {
                    e.CancelEdit = true;
                }
            }
        }


        /// <summary>
        /// Refresh About File Rename
        /// </summary>
        /// <param name="OldFileFullPath"></param>
        /// <param name="NewFileFullPath"></param>
        private void ExecuteRefresh(string OldFileFullPath, string NewFileFullPath)
        {
            try
            {
                // A change of case only, compared without regard to case, leaves the item as it
                // is.
                if (OldFileFullPath.ToLower().Equals(NewFileFullPath.ToLower()))
                    return;
                string newFileName = Path.GetFileName(NewFileFullPath);
                string oldExtension = new FileInfo(OldFileFullPath).Extension;
                string newExtension = new FileInfo(NewFileFullPath).Extension;
                // A new name without an extension keeps the old one, e.g. "a.jpg" renamed to "b"
                // is shown as "b.jpg".
                if (newExtension.Length == 0)
                {
                    newFileName += oldExtension;
                }

                string newpath = Path.GetDirectoryName(OldFileFullPath.TrimEnd(new char[] { '\\' })) + "\\" + newFileName;
                // Finds the item by its old normalized path. If it is not in the table, the next
                // line throws and the catch leaves the list unchanged.
                ListViewItem lvi = SystemInfo.htTableListViewItem[Path.GetFullPath(OldFileFullPath).TrimEnd(new char[] { '\\' })] as ListViewItem;

                // The label and the Tag are updated in place, so the item keeps its thumbnail and
                // position.
                lvi.Text = newFileName;
                lvi.Tag = new TreeViewFolderData(newpath, false);
                // The selection list is reset to the new path alone, so later menu actions use the
                // renamed file.
                this._FileManager.FilePathList.Clear();
                this._FileManager.FilePathList.Add(newpath);
                // The table is re-keyed from the old path to the new one, so later lookups find
                // the item.
                SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(OldFileFullPath).TrimEnd(new char[] { '\\' }));
                SystemInfo.htTableListViewItem.Add(Path.GetFullPath(newpath).TrimEnd(new char[] { '\\' }), lvi);
            }
            catch { }

        }
        public void RefreshFileRename(string OldFileFullPath, string NewFileFullPath)
        {
            try
            {
                // Can be called from the watcher thread; ExecuteRefresh runs on the UI thread
                // through Invoke.
                RefreshFileRenameDelegate refreshDelegate = new RefreshFileRenameDelegate(ExecuteRefresh);

                this.filelistView.Invoke(refreshDelegate, new object[] { OldFileFullPath, NewFileFullPath });
            }
            catch { }

        }


        private void _FileManager_EventFileRename(FileRenameEventArgs e)
        {
            // Works out the final new path with the same extension rule as ExecuteRefresh.
            string newFileName = Path.GetFileName(e.NewFileFullPath);
            string oldExtension = new FileInfo(e.OldFileFullPath).Extension;
            string newExtension = new FileInfo(e.NewFileFullPath).Extension;
            if (newExtension.Length == 0)
            {
                newFileName += oldExtension;
            }
            string newpath = Path.GetDirectoryName(e.OldFileFullPath.TrimEnd(new char[] { '\\' })) + "\\" + newFileName;


            //判断命名是否存在
            ListViewItem NewItem = SystemInfo.htTableListViewItem[newpath] as ListViewItem;
            // If an item is already listed under the new path, the edit is cancelled and the item
            // being renamed, the last one in FilePathList order, is removed, unless it is that
            // same item.
            if (this.filelistView.SelectedItems != null && this._FileManager.FilePathList.Count > 0 && this.filelistView.SelectedItems.Count >= this._FileManager.FilePathList.Count && NewItem != null)
            {
                // Cancelling through the original label-edit arguments puts the old label back on
                // screen.
                e.LEEventArgs.CancelEdit = true;
                ListViewItem lvi = this.filelistView.SelectedItems[this._FileManager.FilePathList.Count - 1];
                if (lvi != NewItem)
                {
                    lvi.Remove();
                    SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(e.OldFileFullPath).TrimEnd(new char[] { '\\' }));
                }
            }

        }

        private void filelistView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A negative item index means there is no real item to edit, so editing is refused.
            if (e.Item < 0)
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// 将列表中所有图片路径交给相册浏览
        /// </summary>
        private void LoadPath()
        {
            // Collects every listed path, keyed 0 to n-1 in list order; with three items the keys
            // are 0, 1 and 2.
            Hashtable htPath = new Hashtable();
            foreach (ListViewItem item in this.filelistView.Items)
            {
                htPath.Add(htPath.Count, ((TreeViewFolderData)item.Tag).FullPath);
            }
            // The album viewer's shared path table is replaced only when the list is not empty.
            if (htPath.Count > 0)
            {
                PhotoAlbumViewerElement.hashPath = htPath;
                // The first selected item is reported so the viewer can start from it.
                if (MyItemClicked != null && this.filelistView.SelectedItems.Count > 0)
                {
                    MyItemClicked(((TreeViewFolderData)this.filelistView.SelectedItems[0].Tag).FullPath);
                }
            }
        }

        public void PhotoLoadPath_Click(object sender, EventArgs e)
        {
            // Passes the current list to the album viewer.
            LoadPath();
        }


        /// <summary>
        /// 如果是单击图片显示当前图片的路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click with the right button does nothing.
            if (e.Button == MouseButtons.Right)
            {
                return;
            }

            if (this.filelistView.SelectedItems.Count == 0)
                return;
           // Only the first selected item is opened; without a path in its Tag nothing happens.
           TreeViewFolderData fileinfo = this.filelistView.SelectedItems[0].Tag as TreeViewFolderData;
            if (fileinfo == null)
                return;
            FullPathExecute(fileinfo.FullPath);
            
            
            
        }

        /// <summary>
        /// Raised with the focused item's path, or with the folder path when nothing is focused.
        /// </summary>
        public event OnAblumnsEventHandler MyItemClicked;
       
        public event OnAblumnsEventHandler MyAblumnsClicked;
        
        /// <summary>
        /// Same folder-or-file handling as FullPathExecute, but without first checking that the
        /// path exists.
        /// </summary>
        protected virtual void OnMyAblumnsClicked(string strFullPath)
        {
            string fileName = strFullPath;
            FileInfo fileinfo = new FileInfo(fileName);
            if ((fileinfo.Attributes & FileAttributes.Directory) != 0)
            {

                RadTreeView ownerTreeView = this.Tag as RadTreeView;
                TreeManager tvm = new TreeManager();
                // A folder is opened in the owning tree, read from this form's Tag, and becomes
                // the shared current folder.
                tvm.CreateNewFolderAndChild(ownerTreeView, fileName, false);
                TreeManager.CurrentFolderPath = fileName;

            }
            else
            {
                Process exep = new Process();
                exep.StartInfo = new System.Diagnostics.ProcessStartInfo(fileinfo.FullName);
                try
                {
                    exep.Start();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // When the start fails, the Windows "Open with" dialog is shown for the file.
                    try { System.Diagnostics.Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + fileName); } catch (System.ComponentModel.Win32Exception) { }
                }
                exep.Dispose();

            }

        }

        private void frmPhotosViewThumbNails_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Items are cleared once the form has closed.
            this.filelistView.Items.Clear();
        }

        /// <summary>
        /// 当单击此时停止视见回复的触发事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            //超过一个视图其重命令必须是第一个，否则报错
            //重命名就只能对一个进行操作
            try
            {
                
                    // Rename is enabled only when at most one item is selected, since the rename
                    // code edits a single item.
                    if (this.filelistView.SelectedItems.Count > 1)
                    {
                        this.myGridViewMenu.radMenuRename.Enabled = false;
                    }
                    else
                    {
                        this.myGridViewMenu.radMenuRename.Enabled = true;
                    
                        
                    }
            }
            catch { }
       
        }

        /// <summary>
        /// 文件变化进行回调，刷新文件显示
        /// </summary>
        /// <param name="OperationType"></param>
        /// <param name="strFullName"></param>
        /// <param name="strOldFullPath"></param>
        private void OnFileChanged(global::prinoDorBLL.FileOperationType OperationType, string strFullName, string strOldFullPath)
        {

            // Called on the watcher's thread. Only deletes and renames are handled, and each
            // handler sends its work to the UI thread; all other operation types are ignored.
            switch (OperationType)
            {
                case global::prinoDorBLL.FileOperationType.FileDelete:
                    try
                    {
                        // Removes the item only if the file no longer exists.
                        this.RemoveDeletedItems(strFullName);
                    }
                    catch { }
                    break;
                case global::prinoDorBLL.FileOperationType.FileRename:
                    try
                    {
                        // Re-points the item from the old path to the new one.
                        this.RefreshFileRename(strOldFullPath, strFullName);
                    }
                    catch { }
                    break;



            }


        }


        private void filelistView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
        }

        /// <summary>
        /// 改变语言适应界面
        /// </summary>
        public void ChangeLanguageText()
        {
            //重命名
            this.myGridViewMenu.radMenuRename.Text = SystemInfo.MyResManager.GetString("radMenuRename_Text", SystemInfo.MyCulture);
            //删除
            this.myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            //剪切
            this.myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            //拷贝
            this.myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            //粘贴
            this.myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);

            //刷新
            this.myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
        }



        /// <summary>
        /// delete当选中时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filelistView_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key, with at least one item selected, does the same as the Delete menu
            // entry.
            if (e.KeyCode == Keys.Delete && this.filelistView.SelectedItems.Count > 0)
            {

                this.DoDelete();
            }
        }

    }
}
