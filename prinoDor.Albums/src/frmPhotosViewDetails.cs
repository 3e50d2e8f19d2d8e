/*
 * Shows the image files under an album folder in a multi-column tree list, and lets the user open,
 * drag in, copy, cut, paste, delete, rename and sort them. Loading and keyword search run on
 * background threads that walk the folder recursively and use Invoke to hand each matching file
 * back to the UI thread, where AddAItemInTreeListView builds the row. A GUID kept in strThreadFlg
 * is copied into each worker's thread name and acts as a generation token. Starting a new listing
 * or copy replaces it, so older workers stop and their late rows are dropped. Every row is also
 * indexed by its normalized full path in SystemInfo.htTableTreeListViewItem, which the copy, cut,
 * delete and rename code use to find and replace rows, and the current selection is mirrored into
 * _FileManager.FilePathList for the rename and menu-state logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Diagnostics;

using Telerik.WinControls.UI;
using Telerik.WinControls;

using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using prinoDor.Entities;
using prinoDor.Libraries;


namespace prinoDor.Albums
{
    /// <summary>
    /// FrmPhotosViewDetails
    /// 相册详细浏览
    /// </summary>
    public partial class frmPhotosViewDetails : ShapedForm
    {
        /// <summary>
        /// 自定义事件1
        /// 向其他窗体发送传入路径,传出路径下所有图片地址集合
        /// </summary>
        public event OnAblumnsEventHandler MyItemClicked;

        /// <summary>
        /// 自定义事件2
        /// 通知其他窗体，返回按钮被单击激活
        /// </summary>
        public event OnAblumnsEventHandler MyAblumnsClicked;

        /// <summary>
        /// 自定义事件3
        /// </summary>
        public static event EventHandler upDateTreeview; 

        #region 变量逻辑

        #region 变量控件

        /// <summary>
        /// 相册路径
        /// </summary>
        private string FilePath = "";

        private List<GridViewColumn> columnsTemplate;

        private bool IsAnimation = false;

        //显示目录下的文件 配合gridView的数据源
        private ImageList imagelist;
        //读取文件 配合gridView 和 TreeView 添加、删除、修改文件

        private FileManager _FileManager;

        /// <summary>
        /// Built over FileTreeListView and this form; dragging rows out and copying dropped files
        /// into the folder both go through it.
        /// </summary>
        private TreeListViewManager _ListViewManager;

        private string strFocusChildItemName = string.Empty;

        //打包用来面向gridview的委托

        private AddTreeListViewItemDelegate ALBIDelegate;

        private AddNewListViewItemDelegate AddLVelegate;

        //线程管理字典 
        //线程管理器
        ThreadList thrdList = new ThreadList();

        //线程标志符
        private string strThreadFlg = string.Empty;

        //窗体是否在活动状态
        public bool blnActiveWindow = true;

        //是否正在重命名
        private bool IsRenameinProcess = false;

        //鼠标点击动作
        private MouseButtons m_MB;

        //幻灯片展示控制
        private USlideShowControlerLeft slide;

        private global::prinoDorBLL.FileWatcherManager fwManager;

        #endregion

        #region 构造函数

        /// <summary>
        /// Builds only the designer controls. imagelist, the managers and the delegates stay unset,
        /// and the listing code needs them; only the other constructor sets them.
        /// </summary>
        public frmPhotosViewDetails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The node's FolderFullPath becomes the album root held in FilePath, which Load lists and
        /// which SelectedIndexChanged reports when nothing has focus.
        /// </summary>
        public frmPhotosViewDetails(TreeNodObjAttach nodObjAttach,bool isanimation)
        {
            InitializeComponent();
            this.FilePath = nodObjAttach.FolderFullPath;
            this.strFocusChildItemName = nodObjAttach.FocusChildItemName;

            // The image list is attached to the control before any row is added, because each
            // row's ImageIndex points into this list.
            imagelist = new ImageList();
            FileTreeListView.SmallImageList = imagelist;

            // This static current folder, not FilePath, is the target that drag-drop, paste and
            // Refresh use, so it is set here before any of them can run.
            TreeManager.CurrentFolderPath = FilePath;

            _ListViewManager = new TreeListViewManager(FileTreeListView, this);
            _FileManager = new FileManager(this);

            // Rename notifications from the file manager go to _FileManager_EventFileRename, which
            // may drop a duplicate row after a rename.
            _FileManager.EventFileRename += new FileManager.DelFileRename(_FileManager_EventFileRename);

            // Created once and reused by every worker thread's Invoke call; its signature matches
            // AddAItemInTreeListView (FileInfo, thread name).
            ALBIDelegate = new AddTreeListViewItemDelegate(AddAItemInTreeListView);
            AddLVelegate = new AddNewListViewItemDelegate(AddNewItemInTreeListView);

            // Runs once here, because each call attaches the menu click handlers again.
            InitGridViewMenu();
        }

        #endregion

        #endregion

        #region 窗体是否在活动内

        /// <summary>
        /// 窗体是否在活动内
        /// </summary>
        /// <param name="flg">活动状态标识符</param>
        public void DeActiveWindow(bool flg)
        {
            // Passing false makes the listing workers and AddAItemInTreeListView stop at their
            // next check, so no more rows arrive. Passing true does not resume a stopped load; a
            // new BindEntriesToTreeListView call is needed for that.
            blnActiveWindow = flg;
        }

        #endregion

        /// <summary>
        /// 加载时、添加Gridview的相关列
        /// 传出初始化的图片路径集合
        /// 调用函数，读取路径下的文件集合，填充Gridview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UFormViewDetails_Load(object sender, System.EventArgs e)
        {
            // Empties the static path table left over from an earlier album; LoadPath is what
            // fills it again from this list's rows.
            PhotoAlbumViewerElement.hashPath.Clear();
            if (MyItemClicked != null)
            {
                // Subscribers first receive the folder path itself, before any file row exists.
                MyItemClicked(this.FilePath);
            }


            // An empty keyword in non-search mode lists every non-hidden file under the folder, at
            // any depth, whose extension is in the photo extension list.
            BindEntriesToTreeListView(this.FilePath, "", false);

        }

        /// <summary>
        /// 相册批量查找
        /// </summary>
        /// <param name="path">查找目录</param>
        /// <param name="keyword">关键字</param>
        public void SearchFiles(string path, string keyword)
        {
            // With a non-empty keyword, path becomes the new FilePath and a name search runs under
            // it. With an empty keyword, the stored FilePath is listed again and the path argument
            // plays no part.
            if (keyword.Length > 0)
            {
                FilePath = path;
                this.BindEntriesToTreeListView(FilePath, keyword, true);
            }
            else
            {
                this.BindEntriesToTreeListView(FilePath, "", false);
            }
        }

        #region 刷新 ListView

        /// <summary>
        /// 刷新相册视图
        /// </summary>
        private void InitFileTreeList()
        {
            // Items and icons are cleared together, so the ImageIndex = Images.Count - 1 numbering
            // in AddAItemInTreeListView starts again at 0 and stays paired with the rows.
            FileTreeListView.Items.Clear();
            imagelist.Images.Clear();
            // Columns are rebuilt on every listing, which also resets their captions and widths.
            CreateTreeListViewColumns();
        }

        #endregion
        #region windows下文件监控

        /// <summary>
        /// 开启windowws下文件监控
        /// 根据交换动作刷新相册列表
        /// </summary>
        /// <param name="path">activ文件夹路径</param>
        private void StartFileWatcher(object path)
        {
            try
            {
                string pth = Path.GetFullPath(path.ToString());
                fwManager = new global::prinoDorBLL.FileWatcherManager();
                fwManager.FilesListener(pth);
                fwManager.OnFileChanged += new global::prinoDorBLL.FileChanged(OnFileChanged);
            }
            catch
            {
            }
        }

        #endregion

        #region 相册模块
        /// <summary>
        /// 将符合条件的相册文件添加到列表里 “1.返回相册文件夹 2.相册查找”
        /// </summary>
        /// <param name="path">相册路径</param>
        /// <param name="keyword">关键词</param>
        /// <param name="isSearch">相册查找标识符</param>
        public void BindEntriesToTreeListView(string path, string keyword, bool isSearch)
        {
            try
            {
                // The path-to-row index is emptied together with the list, so later lookups by
                // path cannot reach rows that are about to be cleared.
                SystemInfo.htTableTreeListViewItem.Clear();
                // The token is replaced first. Running workers compare their own thread name with
                // this field, so they stop at their next check, and any rows they have queued are
                // rejected in AddAItemInTreeListView.
                this.strThreadFlg = Guid.NewGuid().ToString();
                // InitFileTreeList touches the control, so it runs on the UI thread; when the
                // caller is already on that thread, Invoke runs it directly.
                this.FileTreeListView.Invoke(new FileTreeListBind(InitFileTreeList));
                // Normalized the same way as the index keys, e.g. "C:\Photos\Trip\" becomes
                // "C:\Photos\Trip".
                path = Path.GetFullPath(path).TrimEnd('\\');
                List<DirectorySource> AllEntries = new List<DirectorySource>();
                // File extensions are lowercased before they are looked up in this list, so it has
                // to hold lowercase entries with the leading dot, such as ".jpg".
                List<string> strExtensionNamelist = SystemInfo.htPhotosExtensionNamelist;

                // Positional argument bag read by the worker: key 0 is the folder, 1 the keyword,
                // 2 the extension list and 3 the search flag.
                Hashtable htp = new Hashtable();
                if (isSearch == true)
                {
                    Thread findFileThread = new Thread(new ParameterizedThreadStart(SearchFilesByKeyWordFromDirectory));
                    htp.Add(0, path);
                    htp.Add(1, keyword);
                    htp.Add(2, strExtensionNamelist);
                    htp.Add(3, isSearch);

                    // A background thread does not keep the process alive after the form closes.
                    // The thread's name is the token that the worker compares against
                    // strThreadFlg.
                    findFileThread.IsBackground = true;
                    findFileThread.Name = strThreadFlg;

                    // Registering the worker lets FormClosing see that a load is still in progress
                    // and clear it.
                    SearchThread st = new SearchThread();
                    st.searchdir = path;
                    st.name = findFileThread.Name;
                    st.thrd = findFileThread;
                    st.state = SearchThreadState.Running;

                    thrdList.AddItem(st);

                    findFileThread.Start(htp);
                }
                else
                {
                    // This branch differs from the search branch only in the worker method: every
                    // matching file is listed, and no name test is applied.
                    Thread findFileThread = new Thread(new ParameterizedThreadStart(GetAllFilesByKeyWordFromDirectory));
                    htp.Add(0, path);
                    htp.Add(1, keyword);
                    htp.Add(2, strExtensionNamelist);
                    htp.Add(3, isSearch);
                    findFileThread.IsBackground = true;
                    findFileThread.Name = strThreadFlg;

                    SearchThread st = new SearchThread();
                    st.searchdir = path;
                    st.name = findFileThread.Name;
                    st.thrd = findFileThread;
                    st.state = SearchThreadState.Running;

                    thrdList.AddItem(st);

                    findFileThread.Start(htp);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 由线程管理SearchThreadState加载
        /// 将符合条件的相册文件添加到列表里 “相册查找”
        /// </summary>
        /// <param name="htp"></param>
        public void GetAllFilesByKeyWordFromDirectory(Object htp)
        {
            try
            {
                // The same Hashtable instance is passed down the recursion, so only key 0 changes
                // from one level to the next.
                Hashtable ht = htp as Hashtable;
                string path = ht[0] as string;
                string keyword = ht[1] as string;
                List<string> strExtensionNamelist = ht[2] as List<string>;
                bool isSearch = (bool)ht[3];
                FileSystemInfo[] enties;

                // A folder that cannot be read, for example because access is denied or it has
                // vanished, counts as empty, so the walk goes on with its siblings.
                try
                {
                    DirectoryInfo dirinfo = new DirectoryInfo(path);
                    enties = dirinfo.GetFileSystemInfos();
                }
                catch
                {
                    enties = new FileSystemInfo[0];
                }
                // Captured once. Every check below compares it against the current token, so a
                // newer listing ends this walk at the next entry.
                string strThreadName = Thread.CurrentThread.Name;

                for (int i = 0; i < enties.Length; i++)
                {
                    if (strThreadName != this.strThreadFlg)
                    {
                        break;
                    }
                    if (blnActiveWindow == false)
                    {
                        break;
                    }

                    // A FileInfo is built even for folders, only to read their attributes. A
                    // hidden folder is skipped together with its whole subtree.
                    FileInfo fi = new FileInfo(enties[i].FullName);
                    if ((fi.Attributes & FileAttributes.Hidden) == 0)
                    {
                        if ((enties[i].Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            // Overwriting key 0 does not disturb this loop, because the current
                            // folder is already held in the local path variable. The recursion
                            // goes as deep as the folder tree.
                            ht[0] = enties[i].FullName;
                            GetAllFilesByKeyWordFromDirectory(ht);
                        }
                        else
                        {
                            if (strThreadName != this.strThreadFlg)
                            {
                                break;
                            }
                            if (blnActiveWindow == false)
                            {
                                break;
                            }

                            // Only the extension is tested here, e.g. "Beach.JPG" gives ".jpg",
                            // which matches when ".jpg" is in the list.
                            if (strExtensionNamelist.Contains(fi.Extension.ToLower()))
                            {
                                // Invoke blocks this worker until the UI thread has handled the
                                // row. The thread name travels with it, so a row from an outdated
                                // walk is discarded on the UI side.
                                this.Invoke(new AddTreeListViewItemDelegate(ALBIDelegate), fi, strThreadName);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        #region 相册查找
        /// <summary>
        /// 通过名称关键词来检索文件
        /// 将符合条件的相册文件添加到列表里 “相册查找”
        /// </summary>
        /// <param name="htp"></param>
        private void SearchFilesByKeyWordFromDirectory(Object htp)
        {
            try
            {

                // Same argument bag, recursion and cancellation checks as
                // GetAllFilesByKeyWordFromDirectory, with an added file-name test.
                Hashtable ht = htp as Hashtable;
                string path = ht[0] as string;
                string keyword = ht[1] as string;
                List<string> strExtensionNamelist = ht[2] as List<string>;
                bool isSearch = (bool)ht[3];

                List<DirectorySource> entries = new List<DirectorySource>();
                FileSystemInfo[] infos;

                try
                {
                    DirectoryInfo info = new DirectoryInfo(path);
                    infos = info.GetFileSystemInfos();
                }
                catch
                {
                    infos = new FileSystemInfo[0];
                }
                string strThreadName = Thread.CurrentThread.Name;
                for (int i = 0; i < infos.Length; i++)
                {
                    if (strThreadName != this.strThreadFlg)
                    {
                        break;
                    }
                    if (blnActiveWindow == false)
                    {
                        break;
                    }

                    // Attributes are read from the enumerated entry itself, so hidden folders and
                    // hidden files are skipped alike.
                    if ((infos[i].Attributes & FileAttributes.Hidden) == 0)
                    {
                        if ((infos[i].Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            ht[0] = infos[i].FullName;
                            SearchFilesByKeyWordFromDirectory(ht);
                        }
                        else
                        {
                            // A case-insensitive substring test: the keyword "sea" matches
                            // "Seaside.PNG" and "overseas.jpg". An empty keyword would match every
                            // name, but SearchFiles routes that case to the non-search walk.
                            if (strExtensionNamelist.Contains(infos[i].Extension.ToLower()) == true
                            && infos[i].Name.ToLower().IndexOf(keyword.ToLower()) >= 0)
                            {
                                // Checked again right before the UI call, so a search that was
                                // replaced while it was matching adds nothing more.
                                if (strThreadName != this.strThreadFlg)
                                {
                                    break;
                                }
                                if (blnActiveWindow == false)
                                {
                                    break;
                                }

                                // A file that fails here is skipped alone; the rest of the walk
                                // continues.
                                try
                                {
                                    FileInfo fi = new FileInfo(infos[i].FullName);
                                    this.Invoke(new AddTreeListViewItemDelegate(ALBIDelegate), fi, strThreadName);
                                }
                                catch
                                {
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
        #endregion
        #endregion

        #region 选快捷菜单修改相册属性
        /// <summary>
        /// 创建相册视图列头
        /// </summary>
        public void CreateTreeListViewColumns()
        {
            // Five columns in a fixed order that the row sub-items follow: name, modified date,
            // size text, type and a zero-width LongSize column. That last column holds the raw
            // byte count used when sorting by size.
            this.FileTreeListView.Columns.Clear();

            System.Windows.Forms.ColumnHeader c_Name = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture), 196, 0);
            this.FileTreeListView.Columns.Add(c_Name);
            System.Windows.Forms.ColumnHeader c_dateModified = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_DateModified_Caption", SystemInfo.MyCulture), 116, 1);
            this.FileTreeListView.Columns.Add(c_dateModified);
            System.Windows.Forms.ColumnHeader c_Size = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Size_Caption", SystemInfo.MyCulture), 80, 2);
            this.FileTreeListView.Columns.Add(c_Size);
            System.Windows.Forms.ColumnHeader c_type = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Kind_Caption", SystemInfo.MyCulture), 105, 3);
            this.FileTreeListView.Columns.Add(c_type);
            // Width 0 hides this column; FileTreeListView_ColumnWidthChanging keeps it hidden by
            // refusing to resize it.
            System.Windows.Forms.ColumnHeader c_LongSize = CreateTemplateViewColumn("LongSize", 0, 4);
            this.FileTreeListView.Columns.Add(c_LongSize);
        }

        /// <summary>
        /// DisplayIndex is set to the column's position, so the on-screen order matches the order
        /// of the sub-items.
        /// </summary>
        private System.Windows.Forms.ColumnHeader CreateTemplateViewColumn(string headerText, int width, int ShowIndex)
        {
            System.Windows.Forms.ColumnHeader colheadT = new System.Windows.Forms.ColumnHeader();

            colheadT.Text = headerText;
            colheadT.Width = width;
            colheadT.DisplayIndex = ShowIndex;

            return colheadT;
        }

        #endregion

        #region 载入文件列表到列表中

        /// <summary>
        /// 增加文件
        /// 在相册列表中增加一条新文件记录
        /// 保证线程的状态、及资源释放
        /// </summary>
        /// <param name="fileinfo">新文件对象</param>
        /// <param name="strThreadName">线程状态</param>
        public void AddAItemInTreeListView(FileInfo fileinfo, string strThreadName)
        {
            // Rows from an outdated thread are dropped. For example, if Refresh is clicked during
            // a load, the old worker's queued calls carry the old GUID and return here without
            // adding anything.
            if (strThreadFlg != strThreadName)
            {
                return;
            }
            if (blnActiveWindow == false)
            {
                return;
            }
            System.Windows.Forms.TreeListViewItem lvItem = null;
            DirectorySource entry = null;
            bool IsSuccess = false;
            try
            {
                // SystemInfo.htprinoDorFiles is a cache keyed by the file's full path, holding a
                // list whose element 0 is the DirectorySource. A file seen before reuses that
                // entry; a new file gets one built and stored.
                List<object> lst = new List<object>();
                if (SystemInfo.htprinoDorFiles[fileinfo.FullName] != null)
                {
                    lst = SystemInfo.htprinoDorFiles[fileinfo.FullName] as List<object>;
                    entry = lst[0] as DirectorySource;
                }
                else
                {
                    entry = new DirectorySource(fileinfo);

                    lst.Add(entry);
                    SystemInfo.htprinoDorFiles[fileinfo.FullName] = lst;
                }

                // Sub-items are added in column order: date, formatted size, type, then raw
                // length. A change here has to match CreateTreeListViewColumns and the sort
                // indexes used by the menu.
                lvItem = new System.Windows.Forms.TreeListViewItem(entry.Name, 1);

                lvItem.SubItems.Add(new System.Windows.Forms.ListViewItem.ListViewSubItem(lvItem, entry.DateModified.ToString()));
                lvItem.SubItems.Add(new System.Windows.Forms.ListViewItem.ListViewSubItem(lvItem, entry.FileSize));

                lvItem.SubItems.Add(new System.Windows.Forms.ListViewItem.ListViewSubItem(lvItem, entry.Type));



                // Fills the hidden LongSize column with the byte count, which is what
                // radMenuArrangeBySize_Click sorts on.
                lvItem.SubItems.Add(new System.Windows.Forms.ListViewItem.ListViewSubItem(lvItem, fileinfo.Length.ToString()));
                // The Tag carries the full path that selection, rename, delete and double-click
                // all read back.
                lvItem.Tag = new TreeViewFolderData(entry.FullName, true);
                IsSuccess = true;
            }
            catch
            {
            }

            // Nothing is added to the control unless the row was built in full.
            if (IsSuccess == true)
            {
                try
                {
                    try
                    {
                        // The icon, the row and the index entry are added under one lock on the
                        // list control, so an icon slot and its row are not split by another add.
                        Monitor.Enter(FileTreeListView);
                        imagelist.Images.Add(entry.SmallIcon);

                        // The new icon is the last slot: with 3 icons already present, the new one
                        // is at index 3 and the row gets ImageIndex 3.
                        lvItem.ImageIndex = imagelist.Images.Count - 1;
                        this.FileTreeListView.Items.Add(lvItem);
                        // Keyed by the normalized path; CutRefresh, AfterCopyProcess, DoDelete and
                        // ExecuteRefresh look rows up with the same GetFullPath and TrimEnd form.
                        SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(fileinfo.FullName).TrimEnd('\\'), lvItem);
                    }
                    catch
                    {
                    }

                }
                finally
                {
                    Monitor.Exit(FileTreeListView);
                }
            }
        }
        #endregion

        #region 重命名添加新项目
        /// <summary>
        /// 重命名添加新项目
        /// 增加文件列表记录
        /// </summary>
        /// <param name="entry">新文件对象</param>
        /// <param name="strThreadName">线程状态</param>
        public void AddNewItemInTreeListView(DirectorySource entry, string strThreadName)
        {
            try
            {

                System.Windows.Forms.TreeListViewItem lvItem = _ListViewManager.FindItemByPath(entry.FullName);


            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a row with the same layout as AddAItemInTreeListView, but without the thread
        /// token or the file cache, reading the byte length fresh from disk. With isEdit true, the
        /// label opens for editing, which starts the Before and AfterLabelEdit rename flow.
        /// </summary>
        public void AddNewItemInTreeListView(DirectorySource entry, bool isEdit)
        {
            System.Windows.Forms.TreeListViewItem lvItem = null;
            bool IsSuccess = false;
            try
            {
                lvItem = new System.Windows.Forms.TreeListViewItem(entry.Name, 1);

                // The icon is added before the lock here, and the row is added inside it.
                imagelist.Images.Add(entry.SmallIcon);
                lvItem.ImageIndex = imagelist.Images.Count - 1;

                lvItem.SubItems.Add(new System.Windows.Forms.ListViewItem.ListViewSubItem(lvItem, entry.DateModified.ToString()));
                lvItem.SubItems.Add(new System.Windows.Forms.ListViewItem.ListViewSubItem(lvItem, entry.FileSize));

                lvItem.SubItems.Add(new System.Windows.Forms.ListViewItem.ListViewSubItem(lvItem, entry.Type));



                // The raw length for the hidden size column is read from disk when the row is
                // built.
                lvItem.SubItems.Add(new System.Windows.Forms.ListViewItem.ListViewSubItem(lvItem, new FileInfo(entry.FullName).Length.ToString()));
                lvItem.Tag = new TreeViewFolderData(entry.FullName, true);
                IsSuccess = true;
            }
            catch
            {
            }
            if (IsSuccess == true)
            {
                try
                {
                    try
                    {
                        Monitor.Enter(FileTreeListView);
                        this.FileTreeListView.Items.Add(lvItem);
                        SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd('\\'), lvItem);

                        if (isEdit)
                        {
                            lvItem.BeginEdit();
                        }
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    Monitor.Exit(FileTreeListView);
                }
            }
        }
        /// <summary>
        /// 增加新文件添，添加文件列表记录
        /// </summary>
        /// <param name="FullPath">新文件对象</param>
        public void AddNewItem(string FullPath)
        {
            //正在写文件、等待写入完毕
            FileManager.Waiting(FullPath);

            // The filters run in order: folders, paths outside the album module root, then
            // extensions not in the photo list. Only a file that passes all three gets a row.
            FileInfo fileInfo = new FileInfo(FullPath);
            if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
            {
                return;
            }
            // A case-insensitive substring test, not a prefix test: the module root has to appear
            // somewhere in the path.
            if (FullPath.ToLower().IndexOf(Constants.strModuleAlbumFullPath.ToLower()) < 0)
            {
                return;
            }

            if (!SystemInfo.htPhotosExtensionNamelist.Contains(fileInfo.Extension.ToLower()))
            {
                return;
            }

            try
            {
                // The entry is built on the calling thread, and the row is added on the UI thread
                // with label editing off.
                DirectorySource entry = new DirectorySource(fileInfo);
                AddNewItemDelgete addNewItemDelgete = new AddNewItemDelgete(AddNewItemInTreeListView);
                this.Invoke(addNewItemDelgete, entry, false);
            }
            catch
            {
            }
        }

        #endregion





        #region 加载相册文件完毕、自定义事件
        /// <summary>
        /// 通知其他窗体，从线程中得到所有图片
        /// 返回按钮被单击时,自定义事件开启
        /// 初始化列表路径，清除 相册站点及正在加载的相册窗体的 图片
        /// </summary>
        /// <param name="strFullPath">相册getall</param>
        protected virtual void OnMyAblumnsClicked(string strFullPath)
        {
            // Raised with whatever path the caller passes; it is virtual, so a derived form can
            // change how the event is raised.
            if (MyAblumnsClicked != null)
            {
                MyAblumnsClicked(strFullPath);
            }
        }

        /// <summary>
        /// 返回按钮单击后，自定义事件开启
        /// 初始化列表路径，清除 相册站点及正在加载的相册窗体的 图片
        /// </summary>
        private void Execute()
        {
            OnMyAblumnsClicked("");
        }


        #endregion

        #region 执行全路径文件夹或文件 “打开”


        /// <summary>
        /// 针对文件夹和文件的命令
        /// </summary>
        /// <param name="fullPath">全路径</param>
        private void FullPathExecute(string fullPath,GridViewDataRowInfo row)
        {
            // Checked through the file manager first, and then again through FileInfo.Exists.
            if (prinoDor.prinoDorBLL.FileManager.FileExists(fullPath) == false)
            {
                return;
            }
            System.IO.FileInfo info = new System.IO.FileInfo(fullPath);
            if (!info.Exists)
            {
                return;
            }
            if ((info.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
            {
                //对文件夹操作
                _FileManager.FilePathList.Clear();
                RadTreeView tree = this.Tag as RadTreeView;
                TreeManager treemanager = new TreeManager();
                treemanager.CreateNewFolderAndChild(tree,fullPath, false);
                TreeManager.CurrentFolderPath = fullPath;
                return;
            }
            //文件打开
            Process process = new Process();
            // With default start info under the .NET Framework, the shell opens the file in the
            // program associated with its type.
            process.StartInfo = new ProcessStartInfo(info.FullName);

            try
            {
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // A Win32Exception here means the shell could not start the file, for example when
                // no program is associated with it. The fallback shows the shell "Open with"
                // dialog through rundll32, and a second failure is ignored.
                try { System.Diagnostics.Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + fullPath); } catch (System.ComponentModel.Win32Exception) { }
            }
            // Releases only this Process object; a program that has already started keeps running.
            process.Dispose();
        }

        #endregion

        #region 拖动操作
        /// <summary>
        /// 拖拽文件到相册列表
        /// 根据具体按键 加载不同的拖拽事件 CreateDataObjectItems(false);
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeListView_DragDrop(object sender, DragEventArgs e)
        {
            // Drops are ignored while a label edit is open; the rename handlers set and clear
            // IsRenameinProcess.
            if (IsRenameinProcess == true)
            {
                return;
            }

            // Null when the drop does not carry file paths; HandleDragDrop returns at once in that
            // case.
            string[] _Drop_files = e.Data.GetData(DataFormats.FileDrop, false) as string[];

            try
            {
                // The drop arrives in screen coordinates and is converted to the list's client
                // coordinates.
                Point p = FileTreeListView.PointToClient(new Point(e.X, e.Y));

                Thread workThread = new Thread(new ParameterizedThreadStart(HandleDragDrop));
                workThread.IsBackground = true;

                Hashtable htp = new Hashtable();
                htp.Add(0, _Drop_files);
                htp.Add(1, p);
                // The window handle is read here on the UI thread and passed as a plain IntPtr,
                // because the worker reading Handle itself would be a cross-thread control access.
                htp.Add(2, this.Handle);

                // The copy runs on a background thread, so the window stays responsive while large
                // drops are copied.
                workThread.Start(htp);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 用传入的位置值来返回具体的记录
        /// </summary>
        /// <param name="p"></param>
        /// <returns>传回具体的行记录</returns>
        private TreeListViewItem GetItemAtPoint(Point p)
        {
            return FileTreeListView.GetItemAt(p.X, p.Y);
        }

        /// <summary>
        /// 具体处理拖拽动作后的动作
        /// 将指定的文件列表加载到新的文件路径下 
        /// </summary>
        /// <param name="_Drop_files">文件列表</param>
        /// <param name="fullpath">对应的文件全路径</param>
        private void AfterCopyProcess(string[] _Drop_files,string fullpath)
        {
            // A local list of seven extensions, separate from
            // SystemInfo.htPhotosExtensionNamelist, decides which copied files get rows.
            List<string> strExtensionNamelist = new List<string>();
            strExtensionNamelist.Add(".jpeg");

            strExtensionNamelist.Add(".jpg");

            strExtensionNamelist.Add(".bmp");

            strExtensionNamelist.Add(".gif");
            strExtensionNamelist.Add(".cdr");
            strExtensionNamelist.Add(".psd");
            strExtensionNamelist.Add(".png");

            List<string> AllFileList = new List<string>();
            foreach (string item in _Drop_files)
            {
                // Each dropped item is mapped to its copy in the target folder: dropping
                // "D:\cam\a.JPG" on "C:\Albums\" gives "C:\Albums\a.JPG", whose ".jpg" extension
                // matches.
                FileInfo tInfo = new FileInfo(fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(item));
                if ((tInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    //如果为目录查找所有目录下的符的文件

                    string strParent = Path.GetDirectoryName(item);
                    // A dropped folder is mapped into the target by text replacement: item
                    // "D:\cam\trip" with parent "D:\cam" and target "C:\Albums" gives
                    // "C:\Albums\trip". Replace rewrites every occurrence of the parent text in
                    // the item path.
                    string strTempPath = item.Replace(strParent, fullpath);

                    // The copied folder is scanned through the file manager, with the extension
                    // list and AllFileList passed in to gather its matching files.
                    _FileManager.GetAllFiterFilesFromDirectory(strTempPath, strExtensionNamelist, AllFileList);
                }
                else
                {
                    string strNewFileFullName = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(item);
                    //判断是否为特殊格式，添加到集合文件中
                    if (strExtensionNamelist.Contains(tInfo.Extension.ToLower()))
                    {
                        AllFileList.Add(strNewFileFullName);
                    }
                }
            }

            //将已经拖入到当前显示的列表如果包含此文件
            //将其删掉，这是因为有一种情况下欸，当你原始文件列表为空
            //进入相册后，有新文件添加进来
            //退出相册，再进入，刷新 GridView
            //文件列表中会出现拷贝进来的文件，而通过监控方式拷贝进来的文件
            //在目录中因某些特殊原因，找不到相应的路径。所以造成了
            //鼠标拖入的文件仍存在于列表中，而同名文件又加载进列表中
            //形成重复
            foreach (string strFile in AllFileList)
            {
                TreeListViewItem TreeItem = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(strFile).TrimEnd('\\')] as TreeListViewItem;
                if (TreeItem != null)
                {
                    TreeItem.Remove();
                    SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(strFile).TrimEnd('\\'));
                }
            }

            try
            {
                // Rows are added on a new worker, so this UI call returns without waiting for
                // every row.
                CopyItemInListView(AllFileList, fullpath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 线程拖拽动作
        /// 向目录拖入文件列表
        /// </summary>
        /// <param name="ob"></param>
        private void HandleDragDrop(object ob)
        {
            // Unpacks the bag that FileTreeListView_DragDrop built: key 0 holds the paths, 1 the
            // client point and 2 the window handle.
            Hashtable htp = ob as Hashtable;
            string[] _Drop_files = htp[0] as string[];
            Point p = (Point)htp[1];
            IntPtr ip = (IntPtr)htp[2];




            if (_Drop_files == null)
                return;

            try
            {
                string fullpath = string.Empty;
                try
                {
                    // The target is the shared current folder, the same one that paste and Refresh
                    // use.
                    fullpath = TreeManager.CurrentFolderPath;
                }
                catch { }
                // The copy itself happens here, on this worker thread, through the list manager.
                _ListViewManager.DoDragDropFiles(fullpath, _Drop_files, ip);

                AfterCopyDelegate afterCopyDelegate = new AfterCopyDelegate(AfterCopyProcess);
                try
                {
                    // Row updates must run on the UI thread, so AfterCopyProcess is marshalled
                    // there once the copy call has returned.
                    this.Invoke(afterCopyDelegate, _Drop_files, fullpath);
                }
                catch { }
            }
            catch
            {
            }


        }

        /// <summary>
        /// 复制时，在列表中增加相应的记录
        /// </summary>
        /// <param name="AllFileList">文件列表</param>
        /// <param name="fullpath">具体的目录全路径地址</param>
        private void CopyItemInListView(List<string> AllFileList, string fullpath)
        {
            // A new token here also retires any listing worker that is still running, so a folder
            // load in progress stops when a drop or paste finishes and rows come only from this
            // thread.
            this.strThreadFlg = Guid.NewGuid().ToString();
            Thread workThread = new Thread(new ParameterizedThreadStart(AddItemInListView));
            workThread.IsBackground = true;
            workThread.Name = strThreadFlg;


            Hashtable htp = new Hashtable();
            htp.Add(0, AllFileList);
            htp.Add(1, fullpath);

            // Registered like the listing workers so closing the form can clear it; no search
            // folder is recorded for it.
            SearchThread st = new SearchThread();
            st.name = workThread.Name;
            st.thrd = workThread;
            st.state = SearchThreadState.Running;


            thrdList.AddItem(st);


            workThread.Start(htp);
        }

        /// <summary>
        /// 线程增加新文件
        /// 得到拖拽选中的文件 在相册列表中增加相应的记录
        /// </summary>
        /// <param name="o">参数行参</param>
        private void AddItemInListView(object o)
        {
            // Reads the bag from CopyItemInListView: key 0 is the file list and key 1 the target
            // folder.
            Hashtable htp = (Hashtable)o;
            List<string> AllFileList = (List<string>)htp[0];
            string fullpath = (string)htp[1];
            string strThreadName = Thread.CurrentThread.Name;
            foreach (string NewFileFullPath in AllFileList)
            {
                // Only paths that exist at this moment get a row. There is no loop-level token
                // check here, but AddAItemInTreeListView still drops rows once the token has
                // changed.
                if (prinoDor.prinoDorBLL.FileManager.FileExists(NewFileFullPath) == true)
                {
                    FileInfo NewFileInfo = new FileInfo(NewFileFullPath);
                    try
                    {
                        this.Invoke(new AddTreeListViewItemDelegate(ALBIDelegate), NewFileInfo, strThreadName);
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// 拖拽时相册列表显示文件图标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeListView_DragEnter(object sender, DragEventArgs e)
        {
            if (IsRenameinProcess == true)
            {
                return;
            }

            // Only file drops show the copy cursor; anything else is refused, so DragDrop is not
            // raised for it.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) == true)
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// 拖拽时 相册列表托出文件
        /// 线拖动的动作全部交给ListViewReLoad处理
        /// 各种动作在那进行控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeListView_ItemDrag(object sender,System.Windows.Forms.ItemDragEventArgs e)
        {
            // Dragging rows out of the list is handled entirely by the list manager.
            _ListViewManager.DoItemDrag(sender, e);
        }


        #endregion

        #region 相册文件夹打开、文件“播放”
        /// <summary>
        /// 执行打开文件
        /// </summary>
        /// <param name="fullPath">具体文件路径</param>
        private void FullPathExecute(string fullPath)
        {
            if (prinoDor.prinoDorBLL.FileManager.FileExists(fullPath) == false)
            {
                return;
            }
            _FileManager.FilePathList.Clear();
            FileInfo info = new FileInfo(fullPath);
            if (!info.Exists)
            {
                return;
            }
            if ((info.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
            {
                //对文件夹操作
                RadTreeView tree = this.Tag as RadTreeView;
                TreeManager treeManger = new TreeManager();
                treeManger.CreateNewFolderAndChild(tree,fullPath, false);
                TreeManager.CurrentFolderPath = fullPath;
                return;
            }
            //文件打开
            Process process = new Process();
            process.StartInfo = new ProcessStartInfo(info.FullName);

            try
            {
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }
        #endregion

        #region 菜单功能

        /// <summary>
        /// 菜单导航初始化
        /// </summary>
        public void InitGridViewMenu()
        {
            // Each entry is made visible and gets its click handler attached. A second call would
            // attach every handler again, so each click would run twice.
            myGridViewMenu.radMenuArrangeBy.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuArrangeByName.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuArrangeByName.Click += new EventHandler(radMenuArrangeByName_Click);

            myGridViewMenu.radMenuArrangeByDateModified.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuArrangeByDateModified.Click += new EventHandler(radMenuArrangeByDateModified_Click);

            myGridViewMenu.radMenuArrangeBySize.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuArrangeBySize.Click += new EventHandler(radMenuArrangeBySize_Click);

            myGridViewMenu.radMenuArrangeByType.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuArrangeByType.Click += new EventHandler(radMenuArrangeByType_Click);

            myGridViewMenu.radMenuRename.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuRename.Click += new EventHandler(radMenuRename_Click);

            myGridViewMenu.radMenuDelete.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuDelete.Click += new EventHandler(radMenuDelete_Click);

            myGridViewMenu.radMenuCut.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuCut.Click += new EventHandler(radMenuCut_Click);

            myGridViewMenu.radMenuCopy.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuCopy.Click += new EventHandler(radMenuCopy_Click);

            myGridViewMenu.radMenuPaste.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuPaste.Click += new EventHandler(radMenuPaste_Click);

            myGridViewMenu.radMenuRefresh.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuRefresh.Click += new EventHandler(radMenuRefresh_Click);

            // Localizes the column captions and the menu texts once the handlers are attached.
            this.ChangeLanguageText();
        }

        private TreeListViewItem GetItemByIndex(int index)
        {
            return FileTreeListView.SelectedItems[index];
        }
        #region 粘贴
        /// <summary>
        /// 粘贴线程处理
        /// </summary>
        /// <param name="ob">粘贴行参</param>
        private void HandlePaste(object ob)
        {
            // Runs on the background thread that radMenuPaste_Click starts, with the clipboard
            // paths, the drop effect and the window handle in keys 0 to 2.
            string toPath = string.Empty;
            Hashtable htp = ob as Hashtable;
            string[] _Drop_files = htp[0] as string[];
            int pasteEffect = (int)htp[1];
            IntPtr ip = (IntPtr)htp[2];

            if (_Drop_files == null)
                return;

            try
            {
                toPath = TreeManager.CurrentFolderPath;
            }
            catch { }

            List<string> strExtensionNamelist = new List<string>();
            strExtensionNamelist.Add(".jpeg");

            strExtensionNamelist.Add(".jpg");

            strExtensionNamelist.Add(".bmp");

            strExtensionNamelist.Add(".gif");
            strExtensionNamelist.Add(".cdr");
            strExtensionNamelist.Add(".psd");
            strExtensionNamelist.Add(".png");


            List<string> AllFileList = new List<string>();
            // The paste into the current folder is done by the file manager on this worker, using
            // the effect read from the clipboard.
            _FileManager.PasteFiles(toPath, _Drop_files, pasteEffect, ip);






            AfterCopyDelegate afterCopyDelegate = new AfterCopyDelegate(AfterCopyProcess);
            try
            {
                // The same follow-up as a drop: matching files in the target folder get fresh rows
                // on the UI thread.
                this.Invoke(afterCopyDelegate, _Drop_files, toPath);
            }
            catch { }
        }

        /// <summary>
        /// 粘贴按钮动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuPaste_Click(object sender, EventArgs e)
        {
            string toPath = string.Empty;
            // A missing clipboard object is replaced by an empty one, so the FileDrop test below
            // simply returns.
            IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
            if (!data.GetDataPresent(DataFormats.FileDrop))
                return;

            // "Preferred DropEffect" is the Windows shell clipboard format carrying a DROPEFFECT
            // value, and its first byte is the low byte of that value. A cut from Explorer gives 2
            // (move); a copy gives 1 or 5.
            MemoryStream memo = (MemoryStream)data.GetData("Preferred DropEffect", true);
            int pasteEffect = memo.ReadByte();
            string[] _Drop_files = (string[])data.GetData(DataFormats.FileDrop);


            try
            {
                // The paste runs off the UI thread; the window handle is read here, on the UI
                // thread.
                Thread workThread = new Thread(new ParameterizedThreadStart(HandlePaste));
                workThread.IsBackground = true;
                Hashtable htp = new Hashtable();
                htp.Add(0, _Drop_files);
                htp.Add(1, pasteEffect);
                htp.Add(2, this.Handle);
                workThread.Start(htp);
            }
            catch
            {
            }

           
        }

        #endregion

        #region 同步文件列表到相册

        /// <summary>
        /// 刷新相册列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radMenuRefresh_Click(object sender, EventArgs e)
        {
            // Lists the shared current folder rather than FilePath, so after navigating, Refresh
            // shows the folder on screen.
            BindEntriesToTreeListView(TreeManager.CurrentFolderPath, "", false);
        }

        #endregion


        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuCopy_Click(object sender, EventArgs e)
        {
            // Works on the file manager's own state; FilePathList is kept equal to the selection
            // by FileTreeListView_SelectedIndexChanged.
            _FileManager.CopyFileToClipboard();
        }


        /// <summary>
        /// 剪切
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuCut_Click(object sender, EventArgs e)
        {
            _FileManager.CutFileToClipboard();
        }


        #region 通知相册所有项目集，删除剪贴的物理文件
        /// <summary>
        /// 从相册文件集合中，删除当前剪切的文件
        /// </summary>
        /// <param name="FullPath">文件全路径</param>
        public void RemoveDeletedItems(string FullPath)
        {
            try
            {
                // Can be called from a non-UI thread, such as a file-change notification; Invoke
                // moves the row removal onto the control's thread.
                FileTreeListView.Invoke(new AfterCutRefresh(CutRefresh), FullPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 剪切操作后，相册列表剔除相应的图片
        /// </summary>
        /// <param name="FullPath">相应的文件路径</param>
        private void CutRefresh(string FullPath)
        {
            // A row is removed only when its file is really gone from disk, so a notification for
            // a file that exists again leaves its row in place.
            if (prinoDor.prinoDorBLL.FileManager.FileExists(FullPath) == false)
            {
                TreeListViewItem lvItem = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(FullPath).TrimEnd('\\')] as TreeListViewItem;
                if (lvItem != null)
                {
                    lvItem.Remove();
                    SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(FullPath).TrimEnd('\\'));
                }
            }
        }
        #endregion

        #region 删除列表中的借点项目
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuDelete_Click(object sender, EventArgs e)
        {
            this.DoDelete();
        }

        /// <summary>
        /// 删除列表中被选中的项目
        /// </summary>
        private void DoDelete()
        {
            try
            {
                // The file manager deletes first. Only rows whose file is then missing from disk
                // are removed, so a file whose deletion was declined or failed stays listed.
                _FileManager.DeleteFiles();
                foreach (TreeListViewItem lvItem in FileTreeListView.SelectedItems)
                {
                    TreeViewFolderData tData = (TreeViewFolderData)lvItem.Tag;
                    if (prinoDor.prinoDorBLL.FileManager.FileExists(tData.FullPath) == false)
                    {
                        lvItem.Remove();
                        SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(tData.FullPath).TrimEnd('\\'));
                    }
                }
            }
            catch
            {
            }
        }

        #endregion


        /// <summary>
        /// 新文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuNewFolderFromSelection_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// 新建文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuNewFolder_Click(object sender, EventArgs e)
        {
            
        }



        #region 列表重命名控件
        /// <summary>
        /// 按类型排序列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radMenuArrangeByType_Click(object sender, EventArgs e)
        {
            // The argument is the column index to sort by; column 3 is the type.
            ColumnClickEventArgs clickMenu 
            = new ColumnClickEventArgs(3);
            FileTreeListView.ExecuteOrder(clickMenu);
        }

        /// <summary>
        ///按名字排序列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuArrangeByName_Click(object sender, EventArgs e)
        {
            // Column 0 holds the file name.
            ColumnClickEventArgs clickMenu = new ColumnClickEventArgs(0);
            FileTreeListView.ExecuteOrder(clickMenu);
        }

        private void FileTreeListView_ColumnClick(object sender, 
            ColumnClickEventArgs e)
        {
            // A header click passes its own column index, so it sorts the same way as the matching
            // menu entry.
            FileTreeListView.ExecuteOrder(e);
        }

        /// <summary>
        ///按修改日期排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuArrangeByDateModified_Click(object sender, EventArgs e)
        {
            // Column 1 holds the modified-date text.
            ColumnClickEventArgs clickMenu = new ColumnClickEventArgs(1);
            FileTreeListView.ExecuteOrder(clickMenu);
        }

        /// <summary>
        ///按大小排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuArrangeBySize_Click(object sender, EventArgs e)
        {        
            // Sorts on the hidden column 4, which holds the raw byte count, rather than the
            // formatted size text in column 2.
            ColumnClickEventArgs clickMenu = new ColumnClickEventArgs(4);
            FileTreeListView.ExecuteOrder(clickMenu);
        }

        /// <summary>
        ///文件重命名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuRename_Click(object sender, EventArgs e)
        {

            //列表文件重命名
            if (_FileManager.FilePathList.Count == 0)
            {
                // No rename when nothing is selected; FilePathList mirrors the selection.
                return;
            }
            if (FileTreeListView.SelectedItems != null && FileTreeListView.SelectedItems.Count > 0)
            {
                // Edits the selected row at FilePathList.Count - 1. With one selected file this is
                // index 0; multi-select disables Rename in FileTreeListView_ItemSelectionChanged.
                FileTreeListView.SelectedItems[_FileManager.FilePathList.Count - 1].BeginEdit(0);
            }
            
        }

        /// <summary>
        /// 重命名预处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeListView_BeforeLabelEdit(object sender, TreeListViewBeforeLabelEditEventArgs e)
        {
            // The flag stays set until AfterLabelEdit, and while it is set, drag enter and drop
            // are ignored.
            if (e.Item == null)
            {
                e.Cancel = true;
            }
            IsRenameinProcess = true;
        }

        /// <summary>
        /// 相册重命名验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeListView_AfterLabelEdit(object sender, TreeListViewLabelEditEventArgs e)
        {
            // Cleared first, so every return below unblocks dragging again.
            IsRenameinProcess = false;

            if (FileTreeListView.SelectedItems == null || FileTreeListView.SelectedItems.Count == 0)
                return;

            TreeListViewItem lvItem = e.Item;

            // A null label means no new text was committed, so no rename is attempted.
            if (e.Label == null)
            {
                IsRenameinProcess = false;
                return;
            }

            // Case-insensitive and trimmed, so changing "photo.jpg" to "Photo.JPG" renames
            // nothing.
            if (e.Label.ToLower().Trim() == lvItem.Text.ToLower().Trim())
                return;


            if (lvItem != null)
            {
                string strNewFileName = e.Label;
                TreeViewFolderData tData = (TreeViewFolderData)lvItem.Tag;
                string strOldFileFullPath = tData.FullPath;
                // The new path keeps the old folder: "C:\A\x.jpg" with the label "y.jpg" becomes
                // "C:\A\y.jpg".
                string strNewFileFullPath = Path.GetDirectoryName(tData.FullPath).TrimEnd('\\') + "\\" + strNewFileName;
                // A failed rename cancels the edit, so the label returns to the old name.
                if (_FileManager.FileRename(strOldFileFullPath, strNewFileFullPath, null) == false)
                {
                    e.Cancel = true;
                }
            }
            IsRenameinProcess = false;
        }

        #endregion

        #region 异步刷新相册文件列表
        /// <summary>
        /// 重命名时刷新文件媒体集
        /// </summary>
        /// <param name="OldFileFullPath">修改前的文件路径</param>
        /// <param name="NewFileFullPath">修改后的文件路径</param>
        private void ExecuteRefresh(string OldFileFullPath, string NewFileFullPath)
        {
            // Paths that differ only in letter case count as the same file, so nothing changes.
            if (OldFileFullPath.ToLower().Equals(NewFileFullPath.ToLower()))
            {
                return;
            }
            string name = Path.GetFileName(NewFileFullPath);
            string strOldExtension = (new FileInfo(OldFileFullPath)).Extension;
            string strNewExtension = (new FileInfo(NewFileFullPath)).Extension;
            // When the new name has no extension, the old one is kept: old "C:\A\x.jpg" and new
            // "C:\A\y" give the name "y.jpg" and the path "C:\A\y.jpg".
            if (strNewExtension.Length == 0)
            {
                name += strOldExtension;
            }
            string newpath = Path.GetDirectoryName(OldFileFullPath.TrimEnd('\\')) + "\\" + name;

            // The row is found under its old normalized key, then renamed and re-keyed under the
            // new path.
            TreeListViewItem lvItem = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(OldFileFullPath).TrimEnd('\\')] as TreeListViewItem;
            lvItem.Text = name;
            lvItem.Tag = new TreeViewFolderData(newpath, false);
            _FileManager.FilePathList.Clear();
            // FilePathList is reset to just the renamed file, so a rename or copy that follows
            // acts on the new path.
            _FileManager.FilePathList.Add(newpath);
            SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(OldFileFullPath).TrimEnd('\\'));
            SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(newpath).TrimEnd('\\'), lvItem);
        }

        /// <summary>
        /// 向窗体参数传递人文件名
        /// </summary>
        /// <param name="OldFileFullPath"></param>
        /// <param name="NewFileFullPath"></param>
        public void RefreshFileRename(string OldFileFullPath, string NewFileFullPath)
        {
            try
            {
                // File-change callbacks can arrive off the UI thread, so the row update is
                // marshalled onto the list control's thread.
                FileTreeListView.Invoke(new RefreshFileRenameDelegate(ExecuteRefresh),
                    OldFileFullPath,
                    NewFileFullPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 调用具体的文件刷新集合
        /// </summary>
        /// <param name="e">具体的文件参数</param>
        private void _FileManager_EventFileRename(FileRenameEventArgs e)
        {
            // Derives the final name and path the same way ExecuteRefresh does, keeping the old
            // extension when the new name has none.
            string name = Path.GetFileName(e.NewFileFullPath);
            string strOldExtension = (new FileInfo(e.OldFileFullPath)).Extension;
            string strNewExtension = (new FileInfo(e.NewFileFullPath)).Extension;
            if (strNewExtension.Length == 0)
            {
                name += strOldExtension;
            }
            string newpath = Path.GetDirectoryName(e.OldFileFullPath.TrimEnd('\\')) + "\\" + name;


            // Looked up with the derived path as it stands, not passed through GetFullPath, so it
            // only finds a row whose key has exactly that form.
            TreeListViewItem lvOldItem = SystemInfo.htTableTreeListViewItem[newpath] as TreeListViewItem;
            if(FileTreeListView.SelectedItems != null)
            {
                // When a row already exists for the new path, the selected row at
                // FilePathList.Count - 1 is removed, so the file is not listed twice. This is the
                // same index radMenuRename_Click edits.
                if (_FileManager.FilePathList.Count > 0 && FileTreeListView.SelectedItems.Count >= _FileManager.FilePathList.Count)
                {
                    if (lvOldItem != null)
                    {
                        TreeListViewItem lvNewItem = FileTreeListView.SelectedItems[_FileManager.FilePathList.Count - 1];
                        lvNewItem.Remove();
                    }

                }
            }
            
        }


        #endregion

        #region 右键菜单控制监听事件
        /// <summary>
        /// 设置菜单如何显示
        /// </summary>
        private void SetContentMenu()
        {

            // Delete, Copy, Cut and Rename need at least one selected row.
            if (FileTreeListView.Items.Count == 0 || FileTreeListView.SelectedItems.Count == 0)
            {
                myGridViewMenu.radMenuDelete.Enabled = false;
                myGridViewMenu.radMenuCopy.Enabled = false;
                myGridViewMenu.radMenuCut.Enabled = false;
                myGridViewMenu.radMenuRename.Enabled = false;
            }
            else
            {
                myGridViewMenu.radMenuDelete.Enabled = true;
                myGridViewMenu.radMenuCopy.Enabled = true;
                myGridViewMenu.radMenuCut.Enabled = true;
                myGridViewMenu.radMenuRename.Enabled = true;
            }
            // Paste needs file paths on the clipboard at all.
            IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
            if (!data.GetDataPresent(DataFormats.FileDrop))
            {
                myGridViewMenu.radMenuPaste.Enabled = false;
                return;
            }
            else if (_FileManager.FilePathList != null && _FileManager.FilePathList.Count > 0)
            {
                // With a selection, Paste is enabled only when the first selected path is a
                // folder.
                FileInfo fInfo = new FileInfo(_FileManager.FilePathList[0].ToString());
                if ((fInfo.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                {
                    myGridViewMenu.radMenuPaste.Enabled = false;
                    return;
                }
                else
                {
                    myGridViewMenu.radMenuPaste.Enabled = true;
                    try
                    {
                        // A trial read of the drop effect: if it throws, for example because the
                        // format is missing, Paste is disabled, since radMenuPaste_Click reads the
                        // same value.
                        MemoryStream memo = (MemoryStream)data.GetData("Preferred DropEffect", true);
                        int pasteEffect = memo.ReadByte();
                    }
                    catch
                    {
                        myGridViewMenu.radMenuPaste.Enabled = false;
                    }
                }
            }
            else if (data.GetDataPresent(DataFormats.FileDrop))
            {
                // With no selection and files on the clipboard, Paste follows the same drop-effect
                // test.
                myGridViewMenu.radMenuPaste.Enabled = true;
                try
                {
                    MemoryStream memo = (MemoryStream)data.GetData("Preferred DropEffect", true);
                    int pasteEffect = memo.ReadByte();
                }
                catch
                {
                    myGridViewMenu.radMenuPaste.Enabled = false;
                }
            }
            else
            {
                myGridViewMenu.radMenuPaste.Enabled = false;
            }
        }


        #region 监听和文件列表之间的鼠标动作
        /// <summary>
        /// 右键弹起时显示快捷菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeListView_MouseUp(object sender, MouseEventArgs e)
        {
            // Remembered for DoubleClick, which ignores a double-click made with the right button.
            this.m_MB = e.Button;
            if (sender == null)
            {
                return;
            }
            // Double-clicks are left to FileTreeListView_DoubleClick.
            if (e.Clicks >= 2)
            {
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                // Menu states are recomputed from the current selection and clipboard before every
                // showing.
                this.SetContentMenu();
                try
                {
                    // The menu takes screen coordinates, so the client point is converted first.
                    Point loction = (sender as Control).PointToScreen(e.Location);
                    myGridViewMenu.radGridViewMenu.Show(loction.X, loction.Y);
                }
                catch
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// 监听列表之间的选中动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The focused row's path goes to the slide show's static record path and to
                // MyItemClicked subscribers.
                if (FileTreeListView.FocusedItem != null)
                {
                    TreeViewFolderData data = FileTreeListView.FocusedItem.Tag as TreeViewFolderData;
                    frmSildeShowMain.strRecordpath = data.FullPath;
                    MyItemClicked(data.FullPath);
                }
                else
                {
                    // With no focused row, subscribers get the album folder instead.
                    MyItemClicked(FilePath);
                }
                 
                // FilePathList is rebuilt from the selection on every change; rename, paste state
                // and the rename event handler read it.
                _FileManager.FilePathList.Clear();
                foreach (ListViewItem lvItem in FileTreeListView.SelectedItems)
                {
                    TreeViewFolderData tData = (TreeViewFolderData)lvItem.Tag;
                    string strFileFullPath = tData.FullPath;
                    _FileManager.FilePathList.Add(strFileFullPath);
                }
            }
            catch
            {
            }
            
        }

        /// <summary>
        /// 同伴右键菜单
        /// </summary>
        private void LoadPath()
        {

            // Keys run 0, 1, 2 and so on in the list's current row order, each mapping to that
            // row's full path.
            Hashtable htp = new Hashtable();
            foreach (TreeListViewItem lvItem in FileTreeListView.Items)
            {

                htp.Add(htp.Count, ((TreeViewFolderData)lvItem.Tag).FullPath);

            }
            // An empty list leaves the previous static table in place and raises nothing.
            if (htp.Count > 0)
            {
                PhotoAlbumViewerElement.hashPath = htp;
                if (this.MyItemClicked != null && FileTreeListView.SelectedItems.Count>0)
                {

                    // Subscribers get the first selected row's path.
                    MyItemClicked(((TreeViewFolderData)
                            FileTreeListView.SelectedItems[0].Tag).FullPath);

                }
            }
        }
        
        private void frmPhotosViewDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Running listing and copy workers registered in thrdList are cleared before the
                // form goes away.
                if (thrdList.isInProgress())
                {
                    thrdList.ClearItems();
                }
                GC.Collect();
            }
            catch
            {
            }
        }

        public void PhotoLoadPath_Click(object sender, EventArgs e)
        {
            LoadPath();
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeListView_DoubleClick(object sender, EventArgs e)
        {
            // A right-button double-click opens nothing.
            if (m_MB == MouseButtons.Right)
            {
                return;
            }
            if (FileTreeListView.SelectedItems == null || FileTreeListView.SelectedItems.Count == 0)
            {
                return;
            }
            // Only the first selected row is opened.
            TreeViewFolderData tData = (TreeViewFolderData)FileTreeListView.SelectedItems[0].Tag;

            string fullPath = tData.FullPath.Trim();

            // The row argument is not read, so null is passed.
            FullPathExecute(fullPath, null);

        }

        private void frmPhotosViewDetails_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Rows are cleared once the form has closed.
            FileTreeListView.Items.Clear();
        }

        private void FileTreeListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // With more than one row selected, Rename and Arrange By are disabled; they come back
            // when one row or none is selected.
            if (FileTreeListView.SelectedItems.Count > 1)
            {
                myGridViewMenu.radMenuRename.Enabled = false;
                myGridViewMenu.radMenuArrangeBy.Enabled = false;
            }
            else
            {
                myGridViewMenu.radMenuRename.Enabled = true;
                myGridViewMenu.radMenuArrangeBy.Enabled = true;
            }
        }

        #endregion

        #region 文件交换动作
        private void OnFileChanged(global::prinoDorBLL.FileOperationType OperationType, string strFullName, string strOldFullPath)
        {
            // Dispatches file-system notifications: deletions remove rows and renames re-key them,
            // while Error and Updated cause no change.
            switch (OperationType)
            {
                case global::prinoDorBLL.FileOperationType.Deleted:
                    //列表刷新删除文件
                    try
                    {
                        RemoveDeletedItems(strFullName);
                    }
                    catch
                    { }
                    break;

                case global::prinoDorBLL.FileOperationType.Renamed:
                    //列表刷新修改文件
                    try
                    {
                        // The handler gets the new name first, but RefreshFileRename takes the old
                        // path first, hence the swapped order.
                        RefreshFileRename(strOldFullPath, strFullName);
                    }
                    catch
                    { }

                    break;

                case global::prinoDorBLL.FileOperationType.Error:
                    break;

                case global::prinoDorBLL.FileOperationType.Updated:
                    break;
            }
        }
        #endregion






        private void FileTreeListView_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // Keeps the hidden LongSize column at zero width by refusing any resize of column 4.
            if (e.ColumnIndex == 4)
            {
                e.NewWidth = 0;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 鼠标移动时恢复默认光标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeListView_MouseMove(object sender, MouseEventArgs e)
        {
            // Every mouse move over the list resets its cursor to the default arrow.
            FileTreeListView.Cursor = Cursors.Default;
        }

        public void ChangeLanguageText()
        {
            // Column's title...
            foreach (ColumnHeader col in this.FileTreeListView.Columns)
            {
                // Captions are matched by column index 0 to 3; column 4 keeps its fixed "LongSize"
                // text. CreateTreeListViewColumns also sets these captions whenever the list is
                // rebuilt.
                switch (col.Index)
                {
                    case 0:
                        col.Text = SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture);
                        break;
                    case 1:
                        col.Text = SystemInfo.MyResManager.GetString("GridHeader_DateModified_Caption", SystemInfo.MyCulture);
                        break;
                    case 2:
                        col.Text = SystemInfo.MyResManager.GetString("GridHeader_Size_Caption", SystemInfo.MyCulture);
                        break;
                    case 3:
                        col.Text = SystemInfo.MyResManager.GetString("GridHeader_Kind_Caption", SystemInfo.MyCulture);
                        break;
                }
            }

            // Context Menu Items ...
            this.myGridViewMenu.radMenuArrangeBy.Text = 
                SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeBy.Text = 
                SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByName.Text =
                SystemInfo.MyResManager.GetString("radMenuArrangeByName_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByDateModified.Text =
                SystemInfo.MyResManager.GetString("radMenuArrangeByDateModified_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeBySize.Text =
                SystemInfo.MyResManager.GetString("radMenuArrangeBySize_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByType.Text =
                SystemInfo.MyResManager.GetString("radMenuuArrangeByType_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRename.Text =
               SystemInfo.MyResManager.GetString("radMenuRename_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuDelete.Text =
                SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuCut.Text =
                SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuCopy.Text =
                SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuPaste.Text =
                SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRefresh.Text =
                SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
        }

        private void FileTreeListView_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key behaves like the menu's Delete, but only when something is selected.
            if (e.KeyCode == Keys.Delete)
            {
                if (FileTreeListView.SelectedItems.Count > 0)
                {
                    this.DoDelete();
                }
            }
        }

        #region 释放资源
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The designer container holds the timer and the context menu and is disposed with
                // the form.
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

        #endregion


        #region 直接创建组建设计器

        private System.ComponentModel.IContainer components;
        private Telerik.WinControls.Themes.Office2007BlackTheme office2007BlackTheme1;

        private global::prinoDor.Libraries.MyGridViewMenu
            myGridViewMenu;

        private System.Windows.Forms.Timer MoveTimer;

        /// <summary>
        /// The list control also serves as the lock object that keeps icon, row and index additions
        /// together.
        /// </summary>
        private System.Windows.Forms.TreeListView FileTreeListView;

        #endregion

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            this.office2007BlackTheme1 = new Telerik.WinControls.Themes.Office2007BlackTheme();
            this.MoveTimer = new System.Windows.Forms.Timer(this.components);
            this.FileTreeListView = new System.Windows.Forms.TreeListView();
            this.myGridViewMenu = new global::prinoDor.Libraries.MyGridViewMenu(this.components);
            this.SuspendLayout();
            // 
            // FileTreeListView
            // 
            this.FileTreeListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.FileTreeListView.AllowDrop = true;
            this.FileTreeListView.BackgroundImageTiled = true;
            this.FileTreeListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.FileTreeListView.Comparer = ((System.Windows.Forms.ITreeListViewItemComparer)(treeListViewItemCollectionComparer1));
            this.FileTreeListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FileTreeListView.Font = new System.Drawing.Font("Arial", 8.25F);
            this.FileTreeListView.FullRowSelect = false;
            this.FileTreeListView.HideSelection = false;
            this.FileTreeListView.LabelEdit = true;
            this.FileTreeListView.Location = new System.Drawing.Point(0, 0);
            this.FileTreeListView.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.FileTreeListView.Name = "FileTreeListView";
            this.FileTreeListView.ShowItemToolTips = true;
            this.FileTreeListView.Size = new System.Drawing.Size(518, 269);
            this.FileTreeListView.TabIndex = 2;
            this.FileTreeListView.UseCompatibleStateImageBehavior = false;
            this.FileTreeListView.BeforeLabelEdit += new System.Windows.Forms.TreeListViewBeforeLabelEditEventHandler(this.FileTreeListView_BeforeLabelEdit);
            this.FileTreeListView.AfterLabelEdit += new System.Windows.Forms.TreeListViewLabelEditEventHandler(this.FileTreeListView_AfterLabelEdit);
            this.FileTreeListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.FileTreeListView_ItemDrag);
            this.FileTreeListView.SelectedIndexChanged += new System.EventHandler(this.FileTreeListView_SelectedIndexChanged);
            this.FileTreeListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.FileTreeListView_DragDrop);
            this.FileTreeListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.FileTreeListView_DragEnter);
            this.FileTreeListView.DoubleClick += new System.EventHandler(this.FileTreeListView_DoubleClick);
            this.FileTreeListView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FileTreeListView_MouseUp);
            this.FileTreeListView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FileTreeListView_MouseMove);
            this.FileTreeListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.FileTreeListView_ColumnClick);
            this.FileTreeListView.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.FileTreeListView_ColumnWidthChanging);
            this.FileTreeListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.FileTreeListView_ItemSelectionChanged);
            this.FileTreeListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FileTreeListView_KeyDown);
            // 
            // myGridViewMenu
            // 
            this.myGridViewMenu.ThemeName = "Office2007Black";
            // 
            // frmPhotosViewDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(518, 269);
            this.Controls.Add(this.FileTreeListView);
            this.Font = new System.Drawing.Font("Arial", 8.25F);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "frmPhotosViewDetails";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.UFormViewDetails_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPhotosViewDetails_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmPhotosViewDetails_FormClosed);
            this.ResumeLayout(false);

        }
        #endregion

        #region 定义委托


        //定义添加列表选项的委托
        private delegate void AddNewListViewItemDelegate(DirectorySource entry, string strThreadName);
        //定义添加列表选项的委托
        private delegate void AddTreeListViewItemDelegate(FileInfo entry, string strThreadName);

        /// <summary>
        /// Used by AddNewItem to marshal a prepared entry, together with its edit flag, onto the UI
        /// thread.
        /// </summary>
        public delegate void AddNewItemDelgete(DirectorySource entry, bool isEdit);
        //定义设置列表中的文件夹显示和快捷菜单命令的委托
        private delegate System.Windows.Forms.TreeListViewItem GetItemAtDelgete(Point p);
        //定义设置列表中的文件夹显示和快捷菜单命令的委托
        private delegate System.Windows.Forms.TreeListViewItem GetItemByIndexDelgete(int index);
        //定义拷贝目录下的文件集后的委托
        private delegate void AfterCopyDelegate(string[] _Drop_files, string fullpath);
        //定义删除文件时刷新列表的委托
        private delegate void AfterCutRefresh(string FullPath);
        //定义初始化文件列表的委托
        private delegate void FileTreeListBind();
        //定义重命名后刷新列表的委托
        private delegate void RefreshFileRenameDelegate(string OldFileFullPath, string NewFileFullPath);

        #endregion
    }
}
