/*
 * Lists the video files and subfolders of one folder in a tree-list view, and handles refresh,
 * keyword search, drag and drop, clipboard copy, cut and paste, delete, rename, new folder,
 * sorting and back/forward navigation. Listing runs on a background thread that reads directory
 * entries and marshals each row onto the UI thread through ALBIDelegate into AddAItemInListView; a
 * fresh GUID stored in strThreadFlg and used as the thread name lets every newer listing make
 * older threads stop and have their late rows dropped. Rows are indexed by normalized full path in
 * the shared SystemInfo.htTableTreeListViewItem, which the add, remove and rename steps keep in
 * step with the view. Each row's Tag holds a TreeViewFolderData with its full path, and
 * SelectedIndexChanged copies the selection into _FileManager.FilePathList, which the menu actions
 * read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.UI;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using global::prinoDorBLL;
using prinoDor.Utility;
using prinoDor.prinoDorBLL;
using prinoDor.Libraries;
using prinoDor.Entities;

namespace prinoDor.Video
{
    public partial class frmVideoViewDetails : ShapedForm
    {
        #region Property 
        /// <summary>
        /// 因为该属性不涉及到数据库操作相关,所以放到界面层
        /// </summary>
        public static bool videoflag = true;
        /// <summary>
        /// Read by GoBack and GoForward; it starts out null, so it has to be assigned before either
        /// is called, or reading CanGoBack or CanGoForward throws a NullReferenceException.
        /// </summary>
        public static HistoryManager uVideoHistoryManager = null;
        /// <summary>
        /// Folder the view was opened on; set by the parameterized constructor and by a keyword
        /// search, and used by SearchFiles to return to a plain listing when the keyword is
        /// cleared.
        /// </summary>
        private string   FilePath = "";
        private string[] _Drop_files;
        private Point    _Drop_p;

        /// <summary>
        /// Created only by the parameterized constructor, so the parameterless one leaves it null
        /// and any listing, selection or menu action that touches it would fail until the other
        /// constructor is used.
        /// </summary>
        private FileManager      _FileManager;
        /// <summary>
        /// Handles item drags started in the list and the copy step of files dropped onto it.
        /// </summary>
        private TreeListViewManager     _ListViewManager;

        /// <summary>
        /// These delegate types let background threads run control work through Control.Invoke,
        /// which executes on the thread that owns the control's handle, blocks the caller until
        /// done and hands back the return value for the typed ones.
        /// </summary>
        private delegate ListViewItem GetItemByIndexDelgete(int index);
        public delegate void AddNewItemDelgete(DirectorySource entry, bool IsEdit);
        private delegate void AddItemChildDelegate(DirectorySource entry, TreeListViewItem parentitem);
        private delegate void AddTreeListViewItemDelegate(FileInfo entry, string strThreadName); // 创建一个和方法签名一致的委托
        /// <summary>
        /// Bound once in the constructor to AddAItemInListView and shared by the folder listing,
        /// the keyword search and the thread that re-adds rows after a copy or paste.
        /// </summary>
        private AddTreeListViewItemDelegate ALBIDelegate;
        private delegate void FileTreeListBind();
        private delegate void RefreshFileRenameDelegate(string OldFileFullPath, string NewFileFullPath);

        delegate TreeListViewItem GetItemAtDelgete(Point p);
        delegate void AfterCopyDelegate(string[] _Drop_files, string fullpath);
        delegate void AfterCutRefresh(string FullPath);
               
        /// <summary>
        /// Set when a label edit begins and cleared when it ends, on any non-right mouse press, or
        /// when the list loses focus; while it is set, item drag, drag enter and drop all return at
        /// once.
        /// </summary>
        private bool IsRenameinProcess = false;
        /// <summary>
        /// Assigned only by StartFileWatcher; its change events arrive in OnFileChanged.
        /// </summary>
        private FileWatcherManager fwManager;

        /// <summary>
        /// Copied from the navigation node attachment when the form is built.
        /// </summary>
        string strFocusChildItemName = string.Empty;
        #endregion

        #region Construct Method

        /// <summary>
        /// Builds only the controls and the context menu; no FileManager, list manager or row
        /// delegate is created here.
        /// </summary>
        public frmVideoViewDetails()
        {
            InitializeComponent();
            InitGridViewMenu();
        }

        /// <summary>
        /// Takes the folder from the navigation node's attachment and records it as TreeManager's
        /// current folder, which Load later lists. The icon list is attached before any row can be
        /// added so that image indexes handed out by _sysIcons resolve in the view; _sysIcons
        /// already exists here because field initializers run before the constructor body.
        /// </summary>
        public frmVideoViewDetails(TreeNodObjAttach nodObjAttach,bool isanimation)
        {
            InitializeComponent();

            FilePath = nodObjAttach.FolderFullPath;
            strFocusChildItemName = nodObjAttach.FocusChildItemName;
            TreeManager.CurrentFolderPath = FilePath;

            this.FileTreeListView.SmallImageList = _sysIcons.SmallIconsImageList;
            TreeManager.CurrentFolderPath = FilePath;
            _ListViewManager = new TreeListViewManager(this.FileTreeListView, this);
            _FileManager = new FileManager(this);
            // Lets a rename reported by the FileManager drop the old row when a row for the new
            // name is already indexed.
            _FileManager.EventFileRename +=new FileManager.DelFileRename(_FileManager_EventFileRename);
            // Must exist before the first listing thread starts, since every worker calls it
            // through Invoke; listing starts in Load, after construction.
            this.ALBIDelegate = new AddTreeListViewItemDelegate(this.AddAItemInListView);
            InitGridViewMenu();
        }

     

        #endregion

        #region init Method

        /// <summary>
        /// 初始化TreeList
        /// </summary>
        private void InitFileTreeList()
        {
            // Runs on the UI thread through Invoke from BindEntriesToTreeListView; it clears rows
            // and columns but not the path index, which the caller clears itself before this runs.
            this.FileTreeListView.Items.Clear();

            CreateTreeListViewColumns();           
        }

        //开启文件监视器
        private void StartFileWatcher(object path)
        {
            // Takes an object so it can serve as a ParameterizedThreadStart; the path is
            // normalized first, and any failure is swallowed, which leaves fwManager unset or
            // unsubscribed.
            try
            {
                string folderPath = Path.GetFullPath(path.ToString());

                fwManager = new FileWatcherManager();
                fwManager.FilesListener(folderPath);
                // Routes each reported delete or rename to OnFileChanged, which updates rows
                // through Invoke.
                fwManager.OnFileChanged += new FileChanged(OnFileChanged);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cleared through DeActiveWindow(false) to make every listing loop, and AddAItemInListView
        /// itself, stop taking rows; setting it true again lets later listings fill the view.
        /// </summary>
        public bool blnActiveWindow = true;
        public void DeActiveWindow(bool flg)
        {
            blnActiveWindow = flg;
        }

        /// <summary>
        /// Starts a fresh listing. The path index and selection list are cleared, then a new GUID
        /// becomes the current flag, so any thread started earlier sees its name no longer matches
        /// and stops, and rows it already queued are rejected. The view is reset on the UI thread,
        /// then a background thread either searches recursively or lists one level.
        /// </summary>
        public void BindEntriesToTreeListView(string path, string keyword, bool isSearch)
        {
            SystemInfo.htTableTreeListViewItem.Clear();
            _FileManager.FilePathList.Clear();
            strThreadFlg = Guid.NewGuid().ToString();

            // Normalizes the path so it matches the keys used elsewhere, for example "C:\Videos\"
            // becomes "C:\Videos".
            path = Path.GetFullPath(path).TrimEnd(new char[] { '\\' });

            TreeManager.CurrentFolderPath = path;
            List<DirectorySource> entrylist = new List<DirectorySource>();
            List<string> Extensionlist = SystemInfo.htVideoExtensionNamelist;

            try
            {
                // Invoke blocks until columns are rebuilt, so no row can be added before the five
                // columns exist; if it throws, for example before the handle exists, the listing
                // still starts.
                this.FileTreeListView.Invoke(new FileTreeListBind(InitFileTreeList));
            }
            catch
            {

            }
            Thread searchThread = null;
            // Arguments travel by integer key: 0 folder path, 1 keyword, 2 extension list, 3
            // search flag; both worker methods read the same keys.
            Hashtable htp = new Hashtable();
            if (isSearch)
            {
                searchThread = new Thread(new ParameterizedThreadStart(SearchFilesByKeyWordFromDirectory));
            }
            else
            {
                searchThread = new Thread(new ParameterizedThreadStart(this.GetOneLevelAllFilesFromDirectory));
            }
            htp.Add(0, path);
            htp.Add(1, keyword);
            htp.Add(2, Extensionlist);
            htp.Add(3, isSearch);


            // A background thread does not keep the process alive once the forms close.
            searchThread.IsBackground = true;
            // The worker compares this name with strThreadFlg on every step, so naming the thread
            // after the current flag is what lets a later listing cancel it.
            searchThread.Name = strThreadFlg;
            SearchThread sthrd = new SearchThread();
            sthrd.searchdir = path;
            sthrd.name =searchThread.Name;
            sthrd.thrd = searchThread;
            sthrd.state = SearchThreadState.Open;
            // Registered so FormClosing can clear all listing threads together through thrdList.
            thrdList.AddItem(sthrd);
            searchThread.Start(htp);
        }




        /// <summary>
        /// Written on the UI thread by each new listing and read by worker threads and
        /// AddAItemInListView; any change makes running listings stop at their next check.
        /// </summary>
        string strThreadFlg = string.Empty;
        ThreadList thrdList = new ThreadList();

        /// <summary>
        /// Supplies the small icons and the image index for each path.
        /// </summary>
        private SystemIconsImageList _sysIcons = new SystemIconsImageList();


        /// <summary>
        /// 根据关键词在当前文件夹内查找文件填充TreeList
        /// </summary>
        private void SearchFilesByKeyWordFromDirectory(object htp)
        {
            // Walks the folder tree depth first. Hidden entries are skipped, subdirectories are
            // searched recursively, and a file matches when its lowercased extension is in the
            // list and its name contains the keyword in any case, for example keyword "trip"
            // matches "Summer_TRIP.mp4" when ".mp4" is listed. The same Hashtable is passed down,
            // with key 0 overwritten by the subfolder path.
            try
            {
                Hashtable hashTable = htp as Hashtable;
                string path = hashTable[0] as string;
                string keyword = hashTable[1] as string;
                List<string> Extensionlist = hashTable[2] as List<string>;
                bool isSearch = (bool)hashTable[3];
                List<DirectorySource> entrylist = new List<DirectorySource>();


                DirectoryInfo dir = null;
                FileSystemInfo[] fsinfolist;
                try
                {
                    // An unreadable or missing directory yields an empty array, so that level adds
                    // nothing and the walk carries on with its siblings.
                    dir = new DirectoryInfo(path);
                    fsinfolist = dir.GetFileSystemInfos();
                }
                catch
                {
                    fsinfolist = new FileSystemInfo[0];
                }
                // Captured once; compared with the shared flag at each entry so a newer listing
                // stops this one.
                string thrdnm = Thread.CurrentThread.Name;
                for (int i = 0; i < fsinfolist.Length; ++i)
                {
                    // A break leaves only the current recursion level; each parent level makes the
                    // same check at its next entry and stops too.
                    if (thrdnm != strThreadFlg || !blnActiveWindow)
                    {
                        break;
                    }
                    FileInfo entry = new FileInfo(fsinfolist[i].FullName);
                    if ((fsinfolist[i].Attributes & FileAttributes.Hidden) == 0)
                    {
                        if ((fsinfolist[i].Attributes & FileAttributes.Directory) != 0)
                        {
                            // Safe to overwrite because this level already read its own path into
                            // a local before the loop.
                            hashTable[0] = entry.FullName;
                            SearchFilesByKeyWordFromDirectory(hashTable);
                        }
                        else if (Extensionlist.Contains(entry.Extension.ToLower()) && entry.Name.ToLower().IndexOf(keyword.ToLower()) >= 0)
                        {
                            if (thrdnm != strThreadFlg || !blnActiveWindow)
                            {
                                break;
                            }
                            try
                            {
                                // Invoke blocks this worker until the row is added; a failure,
                                // such as the form being disposed, is swallowed for that entry
                                // only.
                                this.Invoke(this.ALBIDelegate, entry, thrdnm);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }



        public void ChangeLanguageText()
        {
            // Columns are relabelled by position 0 to 3; column 4, the hidden raw-size column,
            // keeps its text.
            foreach (ColumnHeader column in FileTreeListView.Columns)
            {
                switch (column.Index)
                {
                    case 0:
                        column.Text = SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture);
                        break;
                    case 1:
                        column.Text = SystemInfo.MyResManager.GetString("GridHeader_DateModified_Caption", SystemInfo.MyCulture);
                        break;
                    case 2:
                        column.Text = SystemInfo.MyResManager.GetString("GridHeader_Size_Caption", SystemInfo.MyCulture);
                        break;
                    case 3:
                        column.Text = SystemInfo.MyResManager.GetString("GridHeader_Kind_Caption", SystemInfo.MyCulture);
                        break;
                }
            }
            // Menu captions come from the same resource manager and culture; InitGridViewMenu
            // calls this after hooking the menu items.
            myGridViewMenu.radMenuArrangeBy.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuNewFolder.Text = SystemInfo.MyResManager.GetString("radMenuNewFolder_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeBy.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeByName.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByName_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeByDateModified.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByDateModified_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeBySize.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBySize_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeByType.Text = SystemInfo.MyResManager.GetString("radMenuuArrangeByType_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuRename.Text = SystemInfo.MyResManager.GetString("radMenuRename_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
        }

        /// <summary>
        /// 绑定TreeList
        /// </summary>
        public void CreateTreeListViewColumns()
        {
            // Builds five columns in the order the rows fill them: name, date modified, formatted
            // size, type, and a zero-width "LongSize" column holding the raw byte count. Arrange
            // by size sorts on column 4 rather than the formatted text in column 2, and
            // ColumnWidthChanging keeps column 4 at width 0.
            FileTreeListView.Columns.Clear();

            ColumnHeader fileNameColumn = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture), 196, 0);
            FileTreeListView.Columns.Add(fileNameColumn);
            ColumnHeader dateModifiedColumn = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_DateModified_Caption", SystemInfo.MyCulture), 116, 1);
            FileTreeListView.Columns.Add(dateModifiedColumn);
            ColumnHeader sizeColumn = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Size_Caption", SystemInfo.MyCulture), 80, 2);
            FileTreeListView.Columns.Add(sizeColumn);
            ColumnHeader kindColumn = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Kind_Caption", SystemInfo.MyCulture), 105, 3);
            FileTreeListView.Columns.Add(kindColumn);
            ColumnHeader longSizeColumn = CreateTemplateViewColumn("LongSize", 0, 4);
            FileTreeListView.Columns.Add(longSizeColumn);
        }

        private ColumnHeader CreateTemplateViewColumn(string headerText, int width, int ShowIndex)
        {
            ColumnHeader column = new ColumnHeader();
            column.Text = headerText;
            column.Width = width;
            // DisplayIndex matches the insert position here, so display order equals data order.
            column.DisplayIndex = ShowIndex;
            return column;
        }

        public void GetOneLevelAllFilesFromDirectory(object htp)
        {

            // Lists only the folder's direct entries: every non-hidden subdirectory, and
            // non-hidden files whose lowercased extension is in the list. The keyword is carried
            // in the Hashtable but does not filter here.
            try
            {
                Hashtable hashTable = htp as Hashtable;
                string path = hashTable[0] as string;
                string keyword = hashTable[1] as string;
                List<string> Extensionlist = hashTable[2] as List<string>;
                bool isSearch = (bool)hashTable[3];
                List<DirectorySource> entrylist = new List<DirectorySource>();



                DirectoryInfo dir = null;
                FileSystemInfo[] fsinfolist;
                try
                {
                    dir = new DirectoryInfo(path);
                    fsinfolist = dir.GetFileSystemInfos();
                }
                catch
                {
                    // A folder that cannot be read gives an empty listing instead of an exception.
                    fsinfolist = new FileSystemInfo[0];
                }
                string thrdnm = Thread.CurrentThread.Name;
                for (int i = 0; i < fsinfolist.Length; ++i)
                {
                    if (thrdnm != strThreadFlg || !blnActiveWindow)
                    {
                        break;
                    }
                    if ((fsinfolist[i].Attributes & FileAttributes.Hidden) == 0)
                    {
                        FileInfo oentry = new FileInfo(fsinfolist[i].FullName);
                        // Subdirectories are added regardless of extension so the user can open
                        // them; continue skips the file check below.
                        if ((fsinfolist[i].Attributes & FileAttributes.Directory) != 0)
                        {
                            try
                            {
                                if (thrdnm != strThreadFlg || !blnActiveWindow)
                                {
                                    break;
                                }
                                // Adds the row on the UI thread and waits; on failure the folder
                                // is skipped and the loop moves on.
                                this.Invoke(this.ALBIDelegate, oentry, thrdnm);
                                continue;
                            }
                            catch
                            {
                                continue;
                            }

                        }
                        else if (Extensionlist.Contains(fsinfolist[i].Extension.ToLower()))
                        {
                            try
                            {
                                if (thrdnm != strThreadFlg || !blnActiveWindow)
                                {
                                    break;
                                }
                                this.Invoke(this.ALBIDelegate, oentry, thrdnm);

                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
            #endregion

        #region Listview Method
        /// <summary>
        /// Filled in Load from the shared extension list.
        /// </summary>
        List<string> ExtensionNamelist = null;
        /// <summary>
        /// Runs on the UI thread through ALBIDelegate. A row from a thread whose name is no longer
        /// the current flag, or arriving while the window is inactive, is dropped. Subitems are
        /// added in column order: date, formatted size or "--" for a folder, type name, then raw
        /// length or "0" for a folder; the Tag keeps the full path that menu actions and lookups
        /// use.
        /// </summary>
        public void AddAItemInListView(FileInfo entry, string strThreadName)
        {
            if (strThreadFlg != strThreadName || !blnActiveWindow)
            {
                return;
            }


            TreeListViewItem item = null;
            bool bAdded = false;
            try
            {
                item = new TreeListViewItem(entry.Name, 1);
                // Overrides the index given to the constructor with the system icon for this path.
                item.ImageIndex = _sysIcons.GetIconIndex(entry.FullName);
                item.SubItems.Add(entry.LastWriteTime.ToString());

                if ((entry.Attributes & FileAttributes.Directory) != 0)
                {
                    item.SubItems.Add("--");
                }
                else
                {
                    item.SubItems.Add(FileManager.GetFileFactSize(entry.Length));
                }
                item.SubItems.Add(Win32API.GetTypeName(entry.FullName));
                if ((entry.Attributes & FileAttributes.Directory) != 0)
                {
                    item.SubItems.Add("0");
                }
                else
                {
                    item.SubItems.Add(entry.Length.ToString());
                }

                item.Tag = new TreeViewFolderData(entry.FullName, true);
                
                item.BackColor = Color.Transparent;
                // Reached only when every subitem was built; a failure such as the file vanishing
                // before its length is read leaves the row out.
                bAdded = true;
            }
            catch
            {

            }

            if (bAdded)
            {

                try
                {
                    // Both add methods lock on the list control, so their Items.Add and index
                    // updates do not interleave.
                    Monitor.Enter(FileTreeListView);
                    FileTreeListView.Items.Add(item);
                    // Keys are always GetFullPath with trailing backslashes trimmed. If the path
                    // is already indexed, Hashtable.Add throws and the exception is swallowed; the
                    // new row stays in the view while the index keeps the earlier row.
                    SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd(new char[] { '\\' }), item);
                }
                catch
                {

                }
                finally
                {
                    Monitor.Exit(FileTreeListView);
                }
            }

        }

        /// <param name="entry"></param>
        /// <param name="isEdit"></param>
        public void AddNewItemInTreeListView(DirectorySource entry, bool isEdit)
        {
            // Adds a row from a DirectorySource instead of a FileInfo and skips the stale-listing
            // check, so it suits calls made from the UI thread or marshalled by AddNewItem. With
            // isEdit true the label editor opens at once, which is how a new folder gets its name.
            TreeListViewItem item = null;
            bool bAdded = false;
            try
            {
                item = new TreeListViewItem(entry.Name);
                item.ImageIndex = _sysIcons.GetIconIndex(entry.FullName);
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.DateModified.ToString()));

                if (entry.IsDiretory)
                {
                    item.SubItems.Add("--");
                }
                else
                {
                    // File size is read again from disk here, so a file removed in the meantime
                    // makes the row fail and not be added.
                    item.SubItems.Add(FileManager.GetFileFactSize(new FileInfo(entry.FullName).Length));
                }
                item.SubItems.Add(Win32API.GetTypeName(entry.FullName));
                if (entry.IsDiretory)
                {
                    item.SubItems.Add("0");
                }
                else
                {
                    item.SubItems.Add(new FileInfo(entry.FullName).Length.ToString());
                }

                item.Tag = new TreeViewFolderData(entry.FullName, true);
                item.EnsureVisible();
                bAdded = true;
            }
            catch
            {
            }

            if (bAdded)
            {
                try
                {
                    Monitor.Enter(this.FileTreeListView);

                    FileTreeListView.Items.Add(item);
                    SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd(new char[] { '\\' }), item);
                    if (isEdit)
                    {
                        // Starting the edit raises BeforeLabelEdit, which sets IsRenameinProcess
                        // until the edit ends.
                        item.BeginEdit();
                    }
                }
                catch
                {

                }
                finally
                {
                    Monitor.Exit(this.FileTreeListView);
                }
            }
        }

        #endregion


        public void AddNewItem(string FullPath)
        {
            // Called with the path before the entry is read.
            FileManager.Waiting(FullPath);
            FileInfo entry = new FileInfo(FullPath);

            // Directories always pass; a file is ignored unless its lowercased extension is in the
            // video list (IndexOf returns -1 when absent).
            if (((entry.Attributes & FileAttributes.Directory) == 0) && SystemInfo.htVideoExtensionNamelist.IndexOf(entry.Extension.ToLower()) < 0)
            {
                return;
            }
            try
            {
                DirectorySource dirSource = new DirectorySource(entry);

                AddNewItemDelgete d = new AddNewItemDelgete(this.AddNewItemInTreeListView);
                // Marshalled to the list's thread, so this method can be called from any thread;
                // the row is added without opening the label editor.
                this.FileTreeListView.Invoke(d, new object[]{dirSource,false});
            }
            catch
            {

            }
        }


        /// <summary>
        /// A non-empty keyword searches recursively under path and remembers it in FilePath; an
        /// empty keyword ignores path and lists FilePath one level deep. For example
        /// SearchFiles("D:\V", "clip") then SearchFiles("X:\", "") lists D:\V again. A null keyword
        /// throws at Length.
        /// </summary>
        public void SearchFiles(string path, string keyword)
        {
            if (keyword.Length > 0)
            {
                FilePath = path;
                BindEntriesToTreeListView(path, keyword, true);
            }
            else
            {
                BindEntriesToTreeListView(FilePath, keyword, false);
            }
        }

        private void FileTreeListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // An item drag is not started while a label edit is open.
            if (IsRenameinProcess )
                return;
            _ListViewManager.DoItemDrag(sender, e);
        }
        /// <summary>
        /// Last released mouse button; DoubleClick reads it to ignore double clicks made with the
        /// right button.
        /// </summary>
        private MouseButtons m_MB;
        /// <summary>
        /// On a single right-click release, SetContentMenu sets each item's enabled state from the
        /// selection and clipboard before the menu is shown at the cursor; the wired MouseDown
        /// handler has already shown it once on the press.
        /// </summary>
        private void FileTreeListView_MouseUp(object sender, MouseEventArgs e)
        {
            m_MB = e.Button;
            if (sender == null)
                return;
            if (e.Clicks < 2)
            {
                if (e.Button == MouseButtons.Right)
                {
                    SetContentMenu();
                    try
                    {
                        Point screenPointer = (sender as Control).PointToScreen(e.Location);
                        myGridViewMenu.radGridViewMenu.Show(screenPointer.X, screenPointer.Y);
                    }
                    catch
                    {
                        
                    }

                }
            }
        }

        private void FileTreeListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // The same ExecuteOrder call is used by the Arrange By menu items with a fixed column
            // index.
            FileTreeListView.ExecuteOrder(e);
        }
        /// <summary>
        /// A path that does not exist is ignored. A folder is opened by selecting its node in the
        /// navigation tree held in the form's Tag, which must be a RadTreeView; a file is started
        /// through the shell, with the Open With dialog as fallback.
        /// </summary>
        private void FullPathExecute(string fullPath)
        {
            if (!FileManager.FileExists(fullPath))
                return;
            FileInfo fInfo = new FileInfo(fullPath);
            if ((fInfo.Attributes & FileAttributes.Directory) != 0)
            {
                this._FileManager.FilePathList.Clear();
                TreeManager.CurrentFolderPath = fullPath;
                RadTreeView tree = (RadTreeView)this.Tag;

                // Find with true searches every level, and several nodes may share a name, so each
                // match is checked against its attached folder path.
                string strNodeName = SystemInfo.ModulePathToNodeName(fullPath, NavigationItem.video);
                RadTreeNode[] nodes = tree.Nodes.Find(strNodeName, true);

                if (nodes != null && nodes.Length > 0)
                {


                    foreach (RadTreeNode node in nodes)
                    {
                        if (node.Tag != null)
                        {
                            TreeNodObjAttach nodObjAttach = (TreeNodObjAttach)node.Tag;
                            // Both sides are normalized the same way, e.g. "C:\V\a\" and "C:\V\a"
                            // both become "C:\V\a"; the comparison is case-sensitive.
                            if (Path.GetFullPath(fullPath).TrimEnd(new char[] { '\\' }) == Path.GetFullPath(nodObjAttach.FolderFullPath).TrimEnd(new char[] { '\\' }))
                            {
                                tree.SelectedNode = node;
                                tree.SelectedNode.Selected = true;
                                node.Expand();
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                Process p = new Process();
                // Starting the file path itself asks the system to open the file with its
                // associated program.
                p.StartInfo = new System.Diagnostics.ProcessStartInfo(fInfo.FullName);
                try
                {
                    p.Start();
                    
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // A Win32Exception, such as no program being registered for the type, falls
                    // back to the shell's Open With dialog; a second failure is ignored.
                    try { System.Diagnostics.Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + fullPath)?.Dispose(); } catch (System.ComponentModel.Win32Exception) { }
                }
                finally
                {
                    p.Dispose();
                }
            }
        }

        private void CopyItemInListView(string[] AllFileList, string fullpath)
        {
            // Re-adds rows for copied or pasted files on a background thread named with the
            // current flag, so a listing started later makes AddAItemInListView drop these rows.
            Thread searchThread = new Thread(new ParameterizedThreadStart(this.AddItemInListView));
            searchThread.IsBackground = true;
            searchThread.Name = strThreadFlg;
            Hashtable htp = new Hashtable();
            htp.Add(0, AllFileList);
            htp.Add(1, fullpath);
            SearchThread sthrd = new SearchThread();
            sthrd.name = searchThread.Name;
            sthrd.thrd = searchThread;
            sthrd.state = SearchThreadState.Open;
            // Registered with the listing threads so FormClosing clears it too.
            thrdList.AddItem(sthrd);
            searchThread.Start(htp);
        }

        private void AddItemInListView(object o)
        {
            // Key 0 holds the source paths and key 1 the destination folder, as set by
            // CopyItemInListView.
            Hashtable hashtb = (Hashtable)o;
            string[] AllFileList = (string[])hashtb[0];
            string fullpath = (string)hashtb[1];

            string thrdnm = Thread.CurrentThread.Name;

            // Each source is mapped to its copy by file name, e.g. "E:\clips\a.mp4" into
            // "D:\Videos\" gives "D:\Videos\a.mp4"; a row is added only if that target exists and
            // is a folder or has a video extension.
            foreach (string each in AllFileList)
            {
                string strFileName = Path.GetFileName(each);
                // Trimming first keeps exactly one separator whether or not the folder ends in a
                // backslash.
                string newFile = fullpath.TrimEnd(new char[] { '\\' }) + "\\" + strFileName;


                if (FileManager.FileExists(newFile))
                {
                    FileInfo fi = new FileInfo(newFile);

                    if ((fi.Attributes & FileAttributes.Directory) != 0 || SystemInfo.htVideoExtensionNamelist.Contains(fi.Extension.ToLower()))
                    {
                        try
                        {
                            // The thread name is passed so a listing started since then rejects
                            // the row.
                            this.Invoke(this.ALBIDelegate, fi, thrdnm);
                        }
                        catch
                        {

                        }
                    }
                }

            }

        }


        private void FileTreeListView_DragDrop(object sender, DragEventArgs e)
        {
            if (IsRenameinProcess)
                return;

            // Null when the drag carries no file list; HandleDragDrop then returns without doing
            // anything.
            string[] files = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            try
            {
                // Drop coordinates arrive in screen space and are converted to list coordinates
                // for the hit test done later.
                Point p = this.FileTreeListView.PointToClient(new Point(e.X, e.Y));

                Thread Thrd = new Thread(new ParameterizedThreadStart(HandleDragDrop));
                Thrd.IsBackground = true;
                Hashtable htable = new Hashtable();
                htable.Add(0, files);
                htable.Add(1, p);
                // The form handle is read here, on the UI thread, and passed to the worker so the
                // copy can run without blocking the UI.
                htable.Add(2, this.Handle);
                Thrd.Start(htable);
            }
            catch
            {

            }


        }

        private TreeListViewItem GetItemAtPoint(Point p)
        {
            // GetItemAt returns null when no row lies under the point.
            return FileTreeListView.GetItemAt(p.X, p.Y) as TreeListViewItem;
        }

        /// <summary>
        /// Chooses the drop target from the row under the point. On a folder row the files are
        /// copied into that folder and this view is left as it is. On a file row, or on empty
        /// space, they go into the current folder and AfterCopyProcess then refreshes their rows on
        /// the UI thread.
        /// </summary>
        private void HandleDragDrop(object ob)
        {
            Hashtable htable = ob as Hashtable;

            string[] _Drop_files = htable[0] as string[];
            Point _Drop_p = (Point)htable[1];
            IntPtr handle = (IntPtr)htable[2];
            if (_Drop_files == null)
                return;
            try
            {
                try
                {
                    GetItemAtDelgete d = new GetItemAtDelgete(GetItemAtPoint);
                    // The hit test runs on the UI thread through Invoke and returns the row, or
                    // null.
                    TreeListViewItem item = (TreeListViewItem)this.FileTreeListView.Invoke(d, new object[1] { _Drop_p });
                    TreeViewFolderData folderdata = (TreeViewFolderData)item.Tag;
                    string fullPath = folderdata.FullPath;
                    FileInfo file = new FileInfo(fullPath);
                    // A file row cannot take files, so the current folder becomes the target.
                    if ((file.Attributes & FileAttributes.Directory) == 0)
                    {
                        fullPath = TreeManager.CurrentFolderPath;
                        _ListViewManager.DoDragDropFiles(fullPath, _Drop_files, handle);
                        AfterCopyDelegate a = new AfterCopyDelegate(AfterCopyProcess);
                        try
                        {
                            this.Invoke(a, new object[2] { _Drop_files, fullPath });
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        _ListViewManager.DoDragDropFiles(fullPath, _Drop_files, handle);
                    }

                }
                catch
                {
                    // Reached when no row is under the drop point, because reading Tag from null
                    // throws, and on any other failure above; the files then go into the current
                    // folder.
                    string fullPath = TreeManager.CurrentFolderPath;
                    _ListViewManager.DoDragDropFiles(fullPath, _Drop_files, handle);
                    AfterCopyDelegate a = new AfterCopyDelegate(AfterCopyProcess);
                    try
                    {
                        this.Invoke(a, new object[2] { _Drop_files, fullPath });
                    }
                    catch
                    {

                    }

                }
            }
            finally
            {
                _Drop_files = null;
            }
        }

        /// <summary>
        /// Runs on the UI thread after files are copied into fullpath. Rows already shown for the
        /// target names, such as a file that was overwritten, are removed from the view and the
        /// index, then all targets are re-added by a background thread so sizes and dates come from
        /// disk.
        /// </summary>
        private void AfterCopyProcess(string[] _Drop_files, string fullpath)
        {
            foreach (string each in _Drop_files)
            {
                string strFileName = Path.GetFileName(each);
                string newFile = fullpath.TrimEnd(new char[] { '\\' }) + "\\" + strFileName;
                // The Hashtable indexer returns null for a missing key, so only names already in
                // the view are removed.
                TreeListViewItem item = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(newFile).TrimEnd(new char[] { '\\' })] as TreeListViewItem;
                if (item != null)
                {
                    item.Remove();
                    SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(newFile).TrimEnd(new char[] { '\\' }));
                }

            }
            try
            {
                CopyItemInListView(_Drop_files, fullpath);
            }
            catch
            {

            }
        }


        /// <summary>
        /// Only a file list is accepted, as a copy; during a label edit the handler returns without
        /// setting the effect.
        /// </summary>
        private void FileTreeListView_DragEnter(object sender, DragEventArgs e)
        {
            if (IsRenameinProcess)
                return;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Rebuilds FilePathList from the current selection each time it changes; copy, cut,
        /// delete, paste target and rename all read that list. A row whose Tag is not a
        /// TreeViewFolderData throws, and the list stays as filled up to that row.
        /// </summary>
        private void FileTreeListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {

                this._FileManager.FilePathList.Clear();
                
                foreach (ListViewItem item in this.FileTreeListView.SelectedItems)
                {
                    TreeViewFolderData data = (TreeViewFolderData)item.Tag;
                    string fullPath = data.FullPath;
                    this._FileManager.FilePathList.Add(fullPath);
                }
            }
            catch
            {
                
            }
            
        }

        /// <summary>
        /// Delete, copy, cut and rename are enabled only when a row is selected. Paste is enabled
        /// only when the clipboard holds a file list with a readable "Preferred DropEffect" stream
        /// and, if a selection exists, its first entry is a folder to paste into.
        /// </summary>
        private void SetContentMenu()
        {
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


            // GetDataObject can return null; an empty DataObject then reports no file list, which
            // disables paste.
            IDataObject idata = Clipboard.GetDataObject() ?? new DataObject();
            if (idata.GetDataPresent(DataFormats.FileDrop))
            {

                if (_FileManager.FilePathList != null && _FileManager.FilePathList.Count > 0)
                {

                    FileInfo fInfo = new FileInfo(_FileManager.FilePathList[0]);
                    if ((fInfo.Attributes & FileAttributes.Directory) == 0)
                    {
                        myGridViewMenu.radMenuPaste.Enabled = false;

                    }
                    else
                    {
                        myGridViewMenu.radMenuPaste.Enabled = true;
                        try
                        {
                            // Used as a probe: a missing format gives null and throws at ReadByte,
                            // a different stream type fails the cast, and either disables paste.
                            MemoryStream stream = (MemoryStream)idata.GetData("Preferred DropEffect", true);
                            stream.ReadByte();
                        }
                        catch
                        {
                            myGridViewMenu.radMenuPaste.Enabled = false;
                        }

                    }
                }
                else if (idata.GetDataPresent(DataFormats.FileDrop))
                {
                    // With nothing selected the paste target is the current folder, checked by the
                    // same probe.
                    myGridViewMenu.radMenuPaste.Enabled = true;
                    try
                    {
                        MemoryStream stream = (MemoryStream)idata.GetData("Preferred DropEffect", true);
                        stream.ReadByte();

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
            else
            {
                myGridViewMenu.radMenuPaste.Enabled = false;
            }
        }

        #region Menu Event
        private void InitGridViewMenu()
        {
            // Makes each menu item visible and hooks its click handler; both constructors call
            // this once, and calling it again would subscribe every handler a second time.
            myGridViewMenu.radMenuArrangeBy.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuNewFolder.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuNewFolder.Click += new System.EventHandler(radMenuNewFolder_Click);

            myGridViewMenu.radMenuArrangeByName.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuArrangeByName.Click += new System.EventHandler(radMenuArrangeByName_Click);
            myGridViewMenu.radMenuArrangeByDateModified.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuArrangeByDateModified.Click += new System.EventHandler(radMenuArrangeByDateModified_Click);
            myGridViewMenu.radMenuArrangeBySize.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuArrangeBySize.Click += new System.EventHandler(radMenuArrangeBySize_Click);

            myGridViewMenu.radMenuArrangeByType.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuArrangeByType.Click += new System.EventHandler(radMenuArrangeByType_Click);

            myGridViewMenu.radMenuRename.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuRename.Click += new System.EventHandler(radMenuRename_Click);
            myGridViewMenu.radMenuDelete.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuDelete.Click += new System.EventHandler(radMenuDelete_Click);
            myGridViewMenu.radMenuCut.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuCut.Click += new System.EventHandler(radMenuCut_Click);
            myGridViewMenu.radMenuCopy.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuCopy.Click += new System.EventHandler(radMenuCopy_Click);
            myGridViewMenu.radMenuPaste.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuPaste.Click += new System.EventHandler(radMenuPaste_Click);

            myGridViewMenu.radMenuRefresh.Visibility = ElementVisibility.Visible;
            myGridViewMenu.radMenuRefresh.Click += new System.EventHandler(radMenuRefresh_Click);

            // Sets captions only after the items are configured.
            ChangeLanguageText();
        }

        private void radMenuRefresh_Click(object sender, EventArgs e)
        {
            // Always a one-level listing of the current folder, so refreshing after a search
            // returns to the plain view.
            BindEntriesToTreeListView(TreeManager.CurrentFolderPath, "", false);
        }
        /// <summary>
        /// Requires a file list on the clipboard. The first byte of the "Preferred DropEffect"
        /// stream is passed on as the flag, or -1 if the stream is empty, together with the files
        /// and the form handle, to HandlePaste on a background thread.
        /// </summary>
        public void radMenuPaste_Click(object sender, EventArgs e)
        {
            IDataObject idata = Clipboard.GetDataObject() ?? new DataObject();
            if (!idata.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }

            MemoryStream stream = (MemoryStream)idata.GetData("Preferred DropEffect", true);
            int flag = stream.ReadByte();

            string[] files = (string[])idata.GetData(DataFormats.FileDrop);

            try
            {

                Thread Thrd = new Thread(new ParameterizedThreadStart(HandlePaste));
                Thrd.IsBackground = true;
                Hashtable htable = new Hashtable();
                htable.Add (0 , files);
                htable.Add(1, flag);
                htable.Add (2 ,  this.Handle);

                Thrd.Start(htable);
            }
            catch
            {

            }


        }

        private ListViewItem GetItemByIndex( int index )
        {
            // Must run on the UI thread; HandlePaste calls it through Invoke.
            return FileTreeListView.SelectedItems[index];
        }

        /// <summary>
        /// Picks the paste target: with a selection, the last selected row, found at index
        /// FilePathList.Count - 1 of SelectedItems since SelectedIndexChanged builds one from the
        /// other; a folder row receives the files with no refresh here, while a file row sends them
        /// to the current folder and AfterCopyProcess refreshes their rows. With no selection the
        /// current folder is used.
        /// </summary>
        private void HandlePaste(object ob)
        {
            string fullPath = string.Empty;


            Hashtable htable = ob as Hashtable;

            string[] files = htable[0] as string[];
            
            // Unboxes the int stored by radMenuPaste_Click.
            int flag = (int)htable[1] ;
            IntPtr handle = (IntPtr)htable[2];
            if( files == null)
                return;
            try
            {

                if (this._FileManager.FilePathList.Count > 0)
                {
                    int index = this._FileManager.FilePathList.Count - 1;
                    GetItemByIndexDelgete d = new GetItemByIndexDelgete(GetItemByIndex);
                    ListViewItem item = (ListViewItem)this.FileTreeListView.Invoke(d, new object[1] { index });
                    TreeViewFolderData folderData = (TreeViewFolderData)item.Tag;
                    // Trailing backslashes are trimmed before normalizing, e.g. "D:\V\Sub\"
                    // becomes "D:\V\Sub".
                    fullPath = Path.GetFullPath(folderData.FullPath.TrimEnd(new char[] { '\\' }));
                    FileInfo fInfo = new FileInfo(fullPath);
                    if ((fInfo.Attributes & FileAttributes.Directory) != 0)
                    {
                        _FileManager.PasteFiles(fullPath, files, flag, handle);
                    }
                    else
                    {
                        fullPath = TreeManager.CurrentFolderPath;
                        _FileManager.PasteFiles(fullPath, files, flag, handle);
                        AfterCopyDelegate a = new AfterCopyDelegate(AfterCopyProcess);
                        try
                        {
                            this.Invoke(a, new object[2] { files, fullPath });
                        }
                        catch
                        {

                        }
                    }
                }
                else
                {
                    fullPath = TreeManager.CurrentFolderPath;
                    _FileManager.PasteFiles(fullPath, files, flag, handle);
                    AfterCopyDelegate a = new AfterCopyDelegate(AfterCopyProcess);
                    try
                    {
                        this.Invoke(a, new object[2] { files, fullPath });
                    }
                    catch
                    {

                    }

                }
            }
            catch
            {

            }
        }

        public void radMenuCopy_Click(object sender, EventArgs e)
        {
            _FileManager.CopyFileToClipboard();

        }

        /// <summary>
        /// 剪切之后移除元素
        /// </summary>
        public void RemoveDeletedItems(string FullPath)
        {
            // Marshals to CutRefresh on the list's thread so it can be called from the file
            // watcher or any other thread; failures are swallowed.
            try
            {
                AfterCutRefresh d = new AfterCutRefresh(this.CutRefresh);
                this.FileTreeListView.Invoke(d, new object[] { FullPath });
            }
            catch
            {

            }
        }

        /// <summary>
        /// Removes the row only when the path is really gone, so a report for a path that still
        /// exists leaves the view unchanged; the lookup key is normalized like every other.
        /// </summary>
        private void CutRefresh(string FullPath)
        {
            if (FileManager.FileExists(FullPath))
                return;
            TreeListViewItem item = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(FullPath).TrimEnd(new char[] { '\\' })] as TreeListViewItem;
            if (item != null)
            {
                item.Remove();
                SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(FullPath).TrimEnd(new char[] { '\\' }));
            }
        }

        public void radMenuCut_Click(object sender, EventArgs e)
        {
            _FileManager.CutFileToClipboard();
        }

        public void radMenuArrangeByName_Click(object sender, EventArgs e)
        {
            // Column indexes used by Arrange By: name 0, date 1, size 4 (the raw byte column, not
            // formatted column 2), type 3.
            ColumnClickEventArgs a = new ColumnClickEventArgs(0);

            FileTreeListView.ExecuteOrder(a);

        }

        public void radMenuArrangeByDateModified_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs a = new ColumnClickEventArgs(1);

            FileTreeListView.ExecuteOrder(a);
        }

        public void radMenuArrangeBySize_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs a = new ColumnClickEventArgs(4);

            FileTreeListView.ExecuteOrder(a);

        }

        private void radMenuArrangeByType_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs a = new ColumnClickEventArgs(3);

            FileTreeListView.ExecuteOrder(a);
        }

        public void radMenuDelete_Click(object sender, EventArgs e)
        {
            DoDelete();
        }
        /// <summary>
        /// Asks the FileManager to delete the selection, then removes only rows whose path no
        /// longer exists on disk, so a delete that was cancelled or failed keeps its rows; errors
        /// are swallowed.
        /// </summary>
        private void DoDelete()
        {
            try
            {
                _FileManager.DeleteFiles();

                foreach (TreeListViewItem item in this.FileTreeListView.SelectedItems)
                {
                    TreeViewFolderData data = (TreeViewFolderData)item.Tag;

                    if (!FileManager.FileExists(data.FullPath))
                    {
                        item.Remove();
                        SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(data.FullPath).TrimEnd(new char[] { '\\' }));
                    }
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Wired as the list's MouseDown. A right press disables rename, move and delete and shows
        /// the menu at the cursor; the following MouseUp sets those states again from the
        /// selection. Any other button ends the rename flag.
        /// </summary>
        private void fileGridControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                myGridViewMenu.radMenuRename.Enabled = false;
                myGridViewMenu.radMenuMove.Enabled = false;
                myGridViewMenu.radMenuDelete.Enabled = false;

                Point screenPointer = (sender as Control).PointToScreen(e.Location);
                myGridViewMenu.radGridViewMenu.Show(screenPointer.X, screenPointer.Y);
            }
            else
                this.IsRenameinProcess = false;
        }

        #region 后退
        /// <summary>
        /// Takes the previous folder from history if there is one; otherwise the parent of the
        /// current folder when the current path contains the module root. Navigation only happens
        /// if the result is at least as long as the root, e.g. root "D:\Media\Video": from
        /// "D:\Media\Video\Trips" the parent "D:\Media\Video" passes, from the root itself
        /// "D:\Media" is shorter and is refused; an empty result never passes.
        /// </summary>
        public void GoBack()
        {
            string backTreeNodePath = string.Empty;
            if( uVideoHistoryManager.CanGoBack )
            {
                backTreeNodePath = uVideoHistoryManager.Back_Folder();
            }
            else if (TreeManager.CurrentFolderPath.Contains(Constants.strModuleVideoFullPath))
            {
                backTreeNodePath = Path.GetFullPath( Path.GetDirectoryName(TreeManager.CurrentFolderPath).TrimEnd(new char[]{'\\'}));
            }

            if (Path.GetFullPath(Constants.strModuleVideoFullPath.TrimEnd(new char[] { '\\' })).Length <= backTreeNodePath.Length)
                FullPathExecute(backTreeNodePath);
        }


        #endregion
        public void radMenuNewFolderFromSelection_Click(object sender, EventArgs e)
        {
           // Falls back to "New Folder" when the resource has no text for the current culture.
           string defaultname = SystemInfo.MyResManager.GetString("NewFolder_Text", SystemInfo.MyCulture);
            if (string.IsNullOrEmpty(defaultname))
            {
                defaultname = "New Folder";
            }
            _FileManager.CreateNewFolderFromSelection(defaultname);
        }

        /// <summary>
        /// The base name comes from the shared new-folder table and GetLastNameInDirectory picks
        /// the name to use in the current folder. After creation the folder must exist on disk; its
        /// row is then added with the label editor open so the user can rename it straight away.
        /// </summary>
        public void radMenuNewFolder_Click(object sender, EventArgs e)
        {
            string newFolderName = SystemInfo.htNewFolderName["NewFolder"] as string;
            string folderName = _FileManager.GetLastNameInDirectory(TreeManager.CurrentFolderPath, newFolderName);
            if (_FileManager.CreateNewFolder(TreeManager.CurrentFolderPath, folderName))
            {

                string path = TreeManager.CurrentFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + folderName;
                DirectoryInfo dInfo = null;
                try
                {
                    dInfo = new DirectoryInfo(path);
                    if (!dInfo.Exists)
                        return;

                }
                catch
                {
                    return;
                }

                if (dInfo == null)
                    return;

                DirectorySource dirSource = new DirectorySource(dInfo);

                this.AddNewItemInTreeListView(dirSource, true);
            }
        }

        private void frmVideoViewDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clears the listing and copy threads recorded in thrdList when the form closes.
            thrdList.ClearItems();
        }

        private void frmVideoViewDetails_Load(object sender, EventArgs e)
        {
            // Lists the folder the constructor recorded as current; the extension list is taken
            // afterwards for ExtensionNamelist.
            BindEntriesToTreeListView(TreeManager.CurrentFolderPath, "", false);

            ExtensionNamelist = SystemInfo.htVideoExtensionNamelist;
        }

        /// <summary>
        /// Opens the name editor on the last selected row, the same row HandlePaste treats as
        /// target; BeginEdit(0) edits the name column.
        /// </summary>
        public void radMenuRename_Click(object sender, EventArgs e)
        {
            if (_FileManager.FilePathList.Count == 0)
                return;


            if (FileTreeListView.SelectedItems != null && FileTreeListView.SelectedItems.Count > 0)
            {
                FileTreeListView.SelectedItems[_FileManager.FilePathList.Count - 1].BeginEdit(0);
            }
        }
        /// <summary>
        /// With no item the edit is cancelled, but the rename flag is still set and is cleared
        /// again when the edit ends or on the next mouse press.
        /// </summary>
        private void FileTreeListView_BeforeLabelEdit(object sender, TreeListViewBeforeLabelEditEventArgs e)
        {
            if (e.Item == null)
            {
                e.Cancel = true;
            }
            IsRenameinProcess = true;
        }

        /// <summary>
        /// An empty label cancels the edit. A label equal to the old text ignoring case and
        /// surrounding spaces is treated as no change, e.g. "Clip.mp4" to "clip.mp4 ". Otherwise
        /// the file is renamed within its folder; if FileRename returns false the edit is cancelled
        /// and the old label returns.
        /// </summary>
        private void FileTreeListView_AfterLabelEdit(object sender, TreeListViewLabelEditEventArgs e)
        {
            this.IsRenameinProcess = false;
            if (e.Item == null)
            {
                return;
            }


            TreeListViewItem item = e.Item;
            if (string.IsNullOrEmpty(e.Label))
            {
                e.Cancel = true;
                return;
            }

            if (e.Label.ToLower().Trim() == item.Text.ToLower().Trim())
            {
                return;
            }

            string oldFile = "";

            if (_FileManager.FilePathList != null && _FileManager.FilePathList.Count > 0)
            {
                oldFile = Path.GetDirectoryName(_FileManager.FilePathList[_FileManager.FilePathList.Count - 1]);
            }

            if (item != null)
            {
                string newFileName = e.Label;
                TreeViewFolderData data = (TreeViewFolderData)item.Tag;
                string fullPath = data.FullPath;
                // The new path stays in the same folder, e.g. "D:\V\a.mp4" renamed to "b.mp4"
                // gives "D:\V\b.mp4".
                string newFile = Path.GetDirectoryName(fullPath.TrimEnd(new char[] { '\\' })) + "\\" + newFileName;
                if (!_FileManager.FileRename(fullPath, newFile, null))
                {
                    e.Cancel = true;
                }

            }
        }


        /// <summary>
        /// Runs on the UI thread. A case-insensitive identical path does nothing. If the new name
        /// has no extension the old one is appended, e.g. old "D:\V\a.mp4", new "D:\V\b" gives
        /// "b.mp4". The row found by the old path gets the new text and Tag, becomes the only entry
        /// in FilePathList, and is re-keyed in the index.
        /// </summary>
        private void ExecuteRefresh(string OldFileFullPath, string NewFileFullPath)
        {


            if (OldFileFullPath.ToLower().Equals(NewFileFullPath.ToLower()))
                return;

            string name = Path.GetFileName(NewFileFullPath);

            string extension = new FileInfo(OldFileFullPath).Extension;
            string newExtension = new FileInfo(NewFileFullPath).Extension;

            if (newExtension.Length == 0)
            {
                name += extension;
            }

            string strFullPath = Path.GetDirectoryName(OldFileFullPath.TrimEnd(new char[] { '\\' })) + "\\" + name;

            // If the old path is not indexed this is null and the next line throws; Invoke passes
            // that back to RefreshFileRename, which swallows it.
            TreeListViewItem item = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(OldFileFullPath).TrimEnd(new char[] { '\\' })] as TreeListViewItem;

            item.Text = name;
            item.Tag = new TreeViewFolderData(strFullPath, false);

            _FileManager.FilePathList.Clear();
            _FileManager.FilePathList.Add(strFullPath);



            SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(OldFileFullPath).TrimEnd(new char[] { '\\' }));
            SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(strFullPath).TrimEnd(new char[] { '\\' }), item);
        }

        /// <summary>
        /// Marshals the rename update to the list's thread; called for rename reports from the file
        /// watcher.
        /// </summary>
        public void RefreshFileRename(string OldFileFullPath, string NewFileFullPath)
        {
            try
            {
                RefreshFileRenameDelegate d = new RefreshFileRenameDelegate(this.ExecuteRefresh);
                FileTreeListView.Invoke(d, OldFileFullPath, NewFileFullPath);
            }
            catch
            {

            }
        }


        /// <summary>
        /// Builds the new path with the same extension rule as ExecuteRefresh and looks it up as
        /// is, without normalizing. When a row for the new path is already indexed and the
        /// selection covers FilePathList, the last selected row, the one being renamed, is removed
        /// so only the row keyed at the new path remains.
        /// </summary>
        private void _FileManager_EventFileRename(FileRenameEventArgs e)
        {
            string name = Path.GetFileName(e.NewFileFullPath);

            string extension = new FileInfo(e.OldFileFullPath).Extension;
            string newExtension = new FileInfo(e.NewFileFullPath).Extension;

            if (newExtension.Length == 0)
            {
                name += extension;
            }

            string strFullPath = string.Empty;

            strFullPath = Path.GetDirectoryName(e.OldFileFullPath.TrimEnd(new char[] { '\\' })) + "\\" + name;
            TreeListViewItem item = SystemInfo.htTableTreeListViewItem[strFullPath] as TreeListViewItem;

            if (FileTreeListView.SelectedItems != null && _FileManager.FilePathList.Count > 0 && FileTreeListView.SelectedItems.Count >= _FileManager.FilePathList.Count && item != null)
            {
                TreeListViewItem oldItem = FileTreeListView.SelectedItems[_FileManager.FilePathList.Count - 1];
                oldItem.Remove();

            }
        }

        #endregion

        private void FileTreeListView_DoubleClick(object sender, EventArgs e)
        {
            // A double click made with the right button is ignored.
            if (m_MB == MouseButtons.Right)
            {
                return;
            }

            frmVideoViewDetails.videoflag = false;
            if (FileTreeListView.SelectedItems.Count == 0)
                return;

            // Only the first selected row is opened: a folder selects its navigation node, a file
            // is launched.
            TreeViewFolderData data = FileTreeListView.SelectedItems[0].Tag as TreeViewFolderData;
            if (data == null)
            {
                return;
            }
            string fullPath = data.FullPath;
            this.FullPathExecute(fullPath);
            this.FileTreeListView.Invalidate();

        }



        /// <summary>
        /// Delete reports remove the row and rename reports re-key it; both go through Invoke, so
        /// this can be raised on any thread. Other operation types are ignored.
        /// </summary>
        private void OnFileChanged(FileOperationType OperationType, string strFullName, string strOldFullPath)
        {
            switch (OperationType)
            {
                case FileOperationType.Delete:
                    {
                        try
                        {
                            this.RemoveDeletedItems(strFullName);
                        }
                        catch
                        {

                        }
                        break;
                    }
                case FileOperationType.Rename:
                    {
                        try
                        {
                            this.RefreshFileRename(strOldFullPath, strFullName);
                        }
                        catch
                        {

                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        private void FileTreeListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {

                // With more than one row selected, rename, arrange by and new folder are disabled;
                // with zero or one they are enabled.
                if (this.FileTreeListView.SelectedItems.Count > 1)
                {
                    myGridViewMenu.radMenuRename.Enabled = false;

                    myGridViewMenu.radMenuArrangeBy.Enabled = false;
                    myGridViewMenu.radMenuNewFolder.Enabled = false;
                }
                else
                {
                    myGridViewMenu.radMenuRename.Enabled = true;
                    myGridViewMenu.radMenuArrangeBy.Enabled = true;
                    myGridViewMenu.radMenuNewFolder.Enabled = true;
                }
            }
            catch
            {

            }
        }

        private void FileTreeListView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // On a right press delete is enabled whenever the list has rows, whether or not
                // any is selected.
                myGridViewMenu.radMenuDelete.Enabled = (this.FileTreeListView.Items != null && this.FileTreeListView.Items.Count > 0);

            }
            else
            {
                this.IsRenameinProcess = false;
            }
        }
        /// <summary>
        /// Moves forward only when history has a forward entry; unlike GoBack there is no check
        /// against the module root.
        /// </summary>
        public void GoForward()
        {
            if (uVideoHistoryManager.CanGoForward)
            {
                string forwardTreeNodePath = uVideoHistoryManager.Forward_Folder();

                FullPathExecute(forwardTreeNodePath);
            }
        }

        private void FileTreeListView_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // Keeps the raw-size column at zero width so it stays hidden but sortable.
            if (e.ColumnIndex == 4)
            {
                e.NewWidth = 0;
                e.Cancel = true;
            }
        }

        private void FileTreeListView_Leave(object sender, EventArgs e)
        {
            // Losing focus ends the rename state so drag and drop work again.
            this.IsRenameinProcess = false;
        }

        private void FileTreeListView_MouseMove(object sender, MouseEventArgs e)
        {
            // The cursor is reset to the default arrow on every mouse move over the list.
            this.FileTreeListView.Cursor = Cursors.Default;
        }

        private void FileTreeListView_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key takes the same path as the Delete menu item, and only when a row is
            // selected.
            if ((e.KeyCode == Keys.Delete) && FileTreeListView.SelectedItems.Count > 0)
            {
                this.DoDelete();
            }
        }
    }
}
