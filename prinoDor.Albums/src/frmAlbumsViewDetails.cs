/*
 * Shows the folders and photo files under an albums folder in a TreeListView, and lets the user
 * open, rename, delete, cut, copy, paste, drag in and sort them. Listing runs on background
 * threads started by BindEntriesToTreeListView. Each thread gets a fresh GUID that is stored in
 * strThreadFlg and used as its thread name, and every worker, as well as the UI-side
 * AddAItemInTreeListView, compares the two so that a newer listing or a deactivated window stops
 * older work. Workers pass each FileInfo back through Invoke with ALBIDelegate, and each added row
 * is recorded in SystemInfo.htTableTreeListViewItem under its full path without a trailing
 * backslash, which the later delete, rename and paste refreshes use to find rows.
 * _FileManager.FilePathList mirrors the selection in selection order, and several actions act on
 * its last entry, while navigation goes through TreeManager.CurrentFolderPath, the My Albums tree
 * node and the static uAlbumsHistoryManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using System.Drawing;
using System.IO;
using prinoDor.prinoDorBLL;
using System.Threading;
using prinoDor.Entities;
using Telerik.WinControls;
using prinoDor.Utility;
using System.Runtime.InteropServices;
using System.ComponentModel;
using prinoDor.Libraries;
using System.Diagnostics;
using prinoDorBLL;

namespace prinoDor.Albums
{
    public partial class frmAlbumsViewDetails : ShapedForm
    {
        public delegate HistoryManager delefileHistoryManager();
        #region Private variable
        private string[] _Drop_files;
        private Point _Drop_p;
                
        private System.Collections.Generic.List<GridViewColumn> columnsTemplate;
        /// <summary>
        /// Parameter table of the latest three-argument bind; it is replaced on Load and by each
        /// such bind.
        /// </summary>
        Hashtable htParam;

        /// <summary>
        /// Summary file path
        /// </summary>
        private string FilePath = "";

        /// <summary>
        /// if search find item,in view should focus is find item
        /// </summary>
        private string strFocusChildItemName = string.Empty;

        /// <summary>
        /// Raised with a full path when the focused item changes, on Load with the bound folder,
        /// and from LoadPath with the first selected path.
        /// </summary>
        public event OnAblumnsEventHandler MyItemClicked;
        /// <summary>
        /// Raised only through OnMyAblumnsClicked, which checks for subscribers first.
        /// </summary>
        public event OnAblumnsEventHandler MyAblumnsClicked;

        /// <summary>
        /// Each background listing or copy thread is registered here as a SearchThread in READY
        /// state; FormClosing calls ClearItems on it while isInProgress reports work.
        /// </summary>
        ThreadList thrdList = new ThreadList();
        /// <summary>
        /// Current generation token: a GUID that also names the newest worker thread. Any worker
        /// whose own name differs stops at its next check, and its late rows are dropped in
        /// AddAItemInTreeListView.
        /// </summary>
        string strThreadFlg = string.Empty;
        /// <summary>
        /// When set to false through DeActiveWindow, running workers break out of their loops and
        /// AddAItemInTreeListView discards incoming rows.
        /// </summary>
        public bool blnActiveWindow = true;

        private bool IsAnimation;

        /// <summary>
        /// Shared by all rows: each added row appends its icon and takes the last index, so this
        /// list is cleared together with the rows in InitFileTreeList.
        /// </summary>
        private ImageList imagelist;
        /// <summary>
        /// Does the file system work (clipboard, delete, rename, paste, new folder) and keeps
        /// FilePathList, the selected paths in selection order.
        /// </summary>
        private FileManager _FileManager;
        private TreeListViewManager _ListViewManager;
        private TreeNodObjAttach _TreeNodObjAttach;
        /// <summary>
        /// Bound to AddAItemInTreeListView in the constructor; workers pass it to Invoke so rows
        /// are created on the UI thread.
        /// </summary>
        private AddTreeListViewItemDelegate ALBIDelegate;

        #endregion

        /// <summary>
        /// Builds only the designer controls and menu captions; imagelist, _FileManager,
        /// _ListViewManager and ALBIDelegate stay null with this constructor.
        /// </summary>
        public frmAlbumsViewDetails()
        {
            InitializeComponent();
            InitGridViewMenu();
        }

        /// <summary>
        /// Main constructor: takes the folder to show from the tree node attachment and prepares
        /// the image list, the managers and the row delegate before Load triggers the first bind.
        /// </summary>
        public frmAlbumsViewDetails(TreeNodObjAttach nodObjAttach,bool isanimation)
        {
            InitializeComponent();

            FilePath = nodObjAttach.FolderFullPath;

            _TreeNodObjAttach = nodObjAttach;
            strFocusChildItemName = nodObjAttach.FocusChildItemName;
            // CurrentFolderPath is static on TreeManager, so setting it here also changes the
            // folder seen by other users of TreeManager.
            TreeManager.CurrentFolderPath = FilePath;

            imagelist = new ImageList();
            FileTreeListView.SmallImageList = imagelist;
            // The image list is attached before rows are added, since every row's ImageIndex
            // points into it.
            _ListViewManager = new TreeListViewManager(FileTreeListView, this);

            _FileManager = new FileManager(this);
            // The rename notification from FileManager is handled in _FileManager_EventFileRename,
            // which may remove a selected row.
            _FileManager.EventFileRename += new FileManager.DelFileRename(_FileManager_EventFileRename);
            InitGridViewMenu();

            // Clears the static path table that LoadPath fills, so a previous form's paths are not
            // reused.
            PhotoAlbumViewerElement.hashPath.Clear();

            // Assigned last so worker threads started from Load find a ready delegate.
            ALBIDelegate = this.AddAItemInTreeListView;
        }

        private delegate void FileTreeListBind();
        /// <summary>
        /// Runs on the UI thread through Invoke; it empties the rows and their icons and rebuilds
        /// all five columns before a new listing starts.
        /// </summary>
        private void InitFileTreeList()
        {
            FileTreeListView.Items.Clear();
            imagelist.Images.Clear();
            CreateTreeListViewColumns();
        }

        //文件监控器
        private void StartFileWatcher(object path)
        {
            try
            {
                // Resolves the path to absolute form, starts a FileWatcherManager listening there
                // and routes its change notifications to OnFileChanged; any exception leaves the
                // watcher unset without notice.
                string strFullName = Path.GetFullPath(path.ToString());
                fwManager = new FileWatcherManager();
                fwManager.FilesListener(strFullName);
                fwManager.OnFileChanged += new FileChanged(OnFileChanged);
            }
            catch{}
        }

        /// <summary>
        /// Entry point for listing and searching. It resets the view, issues a new token, and then
        /// either lists the album folders or searches the albums root, or else delegates to the
        /// two-argument overload for any other folder. Errors are swallowed, so a failing call
        /// leaves the view empty.
        /// </summary>
        public void BindEntriesToTreeListView(string path, string keyword, bool isSearch)
        {
            try
            {
                // The path map is cleared before the rows so that later lookups cannot find rows
                // from the previous listing. Invoke runs InitFileTreeList on the UI thread and
                // waits for it to finish.
                SystemInfo.htTableTreeListViewItem.Clear();
                FileTreeListView.Invoke(new FileTreeListBind(InitFileTreeList));

                //bg search thread
                strThreadFlg = System.Guid.NewGuid().ToString();

                // Normalizes the path, for example C:\A\Albums\ becomes C:\A\Albums, which is the
                // key form used throughout this class.
                path = Path.GetFullPath(path).TrimEnd('\\');
                TreeManager.CurrentFolderPath = path;

                // The form's Tag is expected to hold the navigation RadTreeView, and the cast
                // throws otherwise, which ends the bind in the catch below.
                RadTreeView treeView = (RadTreeView)this.Tag;
                RadTreeNode parentNode = TreeManager.GetCurrentModuleNodeByName(treeView, "radNodMyAlbums");
                // When the My Albums node exists and the path is not its folder, listing switches
                // to the recursive photo-file overload. Only at the albums root, or when no such
                // node exists, do the folder listing or keyword search below run.
                if (parentNode != null)
                {
                    TreeNodObjAttach objAttach = (TreeNodObjAttach)parentNode.Tag;

                    // Both paths get exactly one trailing backslash, so C:\A\Albums and
                    // C:\A\Albums\ compare equal.
                    var moduleFullPath = Path.GetFullPath(objAttach.FolderFullPath).TrimEnd('\\') + "\\";
                    var TreeFullpath = Path.GetFullPath(path).TrimEnd('\\') + "\\";
                    if (!moduleFullPath.Equals(TreeFullpath))
                    {
                        this.BindEntriesToTreeListView(path, keyword);
                        return;
                    }
                }

                List<DirectorySource> entries = new List<DirectorySource>();
                List<string> exts = SystemInfo.htPhotosExtensionNamelist;

                int ii = 0;
                string strThread = "Thread" + ii.ToString();
                Thread BindThread = null;

                Hashtable htTemp = new Hashtable();

                // A search walks all subfolders for matching photo files, while a plain bind lists
                // only the immediate subfolders.
                if (isSearch)
                {
                    BindThread = new Thread(new ParameterizedThreadStart(GetAllFilesByKeyWordFromDirectory));
                }
                else
                {
                    BindThread = new Thread(new ParameterizedThreadStart(GetOneLevelDirectoryFromDirectory));
                }

                BindThread.Name = strThreadFlg;
                // Parameter slots read by the workers: 0 path, 1 keyword, 2 lower-case extension
                // list, 3 search flag.
                htTemp.Add(0, path);
                htTemp.Add(1, keyword);
                htTemp.Add(2, exts);
                htTemp.Add(3, isSearch);
                
                // Background threads do not keep the process alive after the last window closes.
                BindThread.IsBackground = true;

                SearchThread item = new SearchThread();
                item.searchdir = path;
                item.name = BindThread.Name;
                item.thrd = BindThread;
                item.state = SearchThreadState.READY;

                thrdList.AddItem(item);

                htParam = htTemp;
                // Started last, after registration, so the thread name already equals strThreadFlg
                // when the worker reads it.
                BindThread.Start(htTemp);

            }
            catch { } 
        }

        /// <summary>
        /// Recursively lists the photo files under path whose names contain strKeyWord. It does not
        /// clear the list itself; the three-argument overload clears it before delegating here.
        /// </summary>
        public void BindEntriesToTreeListView(string path, string strKeyWord)
        {
            strThreadFlg = System.Guid.NewGuid().ToString();

            List<DirectorySource> entries = new List<DirectorySource>();
            List<string> exts = SystemInfo.htPhotosExtensionNamelist;

            Thread BindThread = null;
            
            Hashtable htTemp = new Hashtable();

            BindThread = new Thread(new ParameterizedThreadStart(GetAllFiterFilesFromDirectory));

            BindThread.Name = strThreadFlg;
            htTemp.Add(0, path);
            // This overload stores the keyword under the string key KeyWord, not slot 1, and only
            // GetAllFiterFilesFromDirectory reads it that way.
            htTemp.Add("KeyWord", strKeyWord);
            htTemp.Add(2, exts);

            BindThread.IsBackground = true;

            SearchThread item = new SearchThread();
            item.searchdir = path;
            item.name = BindThread.Name;
            item.thrd = BindThread;
            item.state = SearchThreadState.READY;

            thrdList.AddItem(item);
            BindThread.Start(htTemp);
        }

        /// <summary>
        /// Passing false makes running workers stop and blocks new rows from being added; true
        /// allows listing again.
        /// </summary>
        public void DeActiveWindow(bool flg)
        {
            blnActiveWindow = flg;
        }

        /// <summary>
        /// The columns are created in the order that row sub-items are filled: name, date modified,
        /// size, kind, and raw byte length.
        /// </summary>
        public void CreateTreeListViewColumns()
        {
            this.FileTreeListView.Columns.Clear();

            ColumnHeader c_Name = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture), 196, 0);
            this.FileTreeListView.Columns.Add(c_Name);

            ColumnHeader c_dateModified = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_DateModified_Caption", SystemInfo.MyCulture), 116, 1);
            this.FileTreeListView.Columns.Add(c_dateModified);

            ColumnHeader c_Size = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Size_Caption", SystemInfo.MyCulture), 80, 2);
            this.FileTreeListView.Columns.Add(c_Size);

            ColumnHeader c_type = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Kind_Caption", SystemInfo.MyCulture), 105, 3);
            this.FileTreeListView.Columns.Add(c_type);

            // Zero-width column holding the byte count as text; ArrangeBySize sorts on it, and
            // ColumnWidthChanging keeps it at zero width.
            ColumnHeader c_LongSize = CreateTemplateViewColumn("LongSize", 0, 4);
            this.FileTreeListView.Columns.Add(c_LongSize);

        }

        private ColumnHeader CreateTemplateViewColumn(string headerText, int width, int ShowIndex)
        {
            ColumnHeader column = new ColumnHeader();

            column.Text = headerText;
            column.Width = width;
            column.DisplayIndex = ShowIndex;
            return column;
        }

        /// <summary>
        /// Gets entries from source directory
        /// </summary>
        /// <param name="htp">Path</param>
        public void GetOneLevelDirectoryFromDirectory(object htp)
        {
            // Worker for a plain bind: adds each non-hidden immediate subfolder of htp[0] as a row
            // and does not look at files or deeper levels.
            try
            {
                Hashtable htParam = htp as Hashtable;
                string strFullPath = htParam[0] as string;
                object keyword = htParam[1];
                List<string> exts = htParam[2] as List<string>;
                bool issearch = (bool)htParam[3];

                FileSystemInfo[] fileEntries;
                DirectoryInfo root = null;

                // An unreadable or missing folder gives an empty array, so the listing simply
                // stays empty.
                try
                {
                    root = new DirectoryInfo(strFullPath);
                    fileEntries = root.GetDirectories();
                }
                catch
                {
                    fileEntries = new FileSystemInfo[0];
                }

                // The thread name is the token this worker was started with, and it is compared
                // with strThreadFlg before each entry.
                string strThreadName = Thread.CurrentThread.Name;
                for (int i = 0; i < fileEntries.Length; i++)
                {
                    if (strThreadName != strThreadFlg || blnActiveWindow == false)
                        break;

                    FileInfo fileinfo = new FileInfo(fileEntries[i].FullName);

                    // Hidden entries are skipped. FileInfo on a folder path still reports that
                    // folder's attributes.
                    if ((fileinfo.Attributes & FileAttributes.Hidden) != 0)
                        continue;
                    else
                    {
                        if ((fileEntries[i].Attributes & FileAttributes.Directory) != 0)
                        {
                            //添加到Treelistview

                            if (strThreadName != strThreadFlg || blnActiveWindow == false)
                                break;

                            try
                            {
                                // Invoke blocks until the UI thread has added the row, so rows
                                // appear in enumeration order; a failure for one entry, such as a
                                // disposed form, is swallowed and the loop goes on.
                                Invoke(ALBIDelegate, new object[] { fileinfo, strThreadName });

                            }
                            catch
                            { }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Keyword search worker: walks the whole tree below htp[0] depth first and adds every
        /// non-hidden file whose extension is in the list and whose name contains the keyword,
        /// ignoring case.
        /// </summary>
        public void GetAllFilesByKeyWordFromDirectory(object htp)
        {
            try
            {
                Hashtable htParam = htp as Hashtable;
                string strFullPath = htParam[0] as string;

                string keyword = htParam[1] as string;

                List<string> exts = htParam[2] as List<string>;

                bool issearch = (bool)htParam[3];

                FileSystemInfo[] fileEntries;
                DirectoryInfo root = null;

                try
                {
                    root = new DirectoryInfo(strFullPath);
                    // Returns both files and folders; folders are recursed into and files are
                    // tested against the filter.
                    fileEntries = root.GetFileSystemInfos();
                }
                catch
                {
                    fileEntries = new FileSystemInfo[0];
                }

                string strThreadName = Thread.CurrentThread.Name;
                for (int i = 0; i < fileEntries.Length; i++)
                {
                    if (strThreadName != strThreadFlg || blnActiveWindow == false)
                        break;

                    FileInfo fileinfo = new FileInfo(fileEntries[i].FullName);

                    if ((fileEntries[i].Attributes & FileAttributes.Hidden) != 0)
                        continue;
                    else
                    {
                        if ((fileEntries[i].Attributes & FileAttributes.Directory) != 0)
                        {
                            // The same Hashtable is passed down, so slot 0 is overwritten with the
                            // subfolder path. This level already copied its own path into
                            // strFullPath, so its loop is unaffected.
                            htParam[0] = fileinfo.FullName;

                            GetAllFilesByKeyWordFromDirectory(htParam);

                        }

                        else
                        {
                            //复合查询条件
                            try
                            {
                                if (strThreadName != strThreadFlg || blnActiveWindow == false)
                                    break;

                                // Example: keyword Sea and file seaside.JPG give the extension
                                // .jpg and a match at index 0, so the file is added if the list
                                // holds .jpg. List entries must be lower case with a leading dot
                                // to match.
                                if (exts.Contains(fileinfo.Extension.ToLower()) && fileinfo.Name.ToLower().IndexOf(keyword.ToLower()) >= 0)
                                {
                                    Invoke(ALBIDelegate, new object[] { fileinfo, strThreadName });

                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Recursive filter worker used by the two-argument bind. It matches the same way as the
        /// keyword search but reads the keyword from the KeyWord key.
        /// </summary>
        public void GetAllFiterFilesFromDirectory(object htp)
        {
            try
            {
                Hashtable htParam = htp as Hashtable;
                string strFullPath = htParam[0] as string;

                string keyword = htParam["KeyWord"] as string;

                List<string> exts = htParam[2] as List<string>;

                FileSystemInfo[] fileEntries;
                DirectoryInfo root = null;

                try
                {
                    root = new DirectoryInfo(strFullPath);
                    fileEntries = root.GetFileSystemInfos();
                }
                catch
                {
                    fileEntries = new FileSystemInfo[0];
                }

                string strThreadName = Thread.CurrentThread.Name;
                for (int i = 0; i < fileEntries.Length; i++)
                {
                    if (strThreadName != strThreadFlg || blnActiveWindow == false)
                        break;

                    FileInfo fileinfo = new FileInfo(fileEntries[i].FullName);

                    if ((fileinfo.Attributes & FileAttributes.Hidden) != 0)
                        continue;
                    else
                    {
                        if ((fileEntries[i].Attributes & FileAttributes.Directory) != 0)
                        {

                            htParam[0] = fileEntries[i].FullName;

                            GetAllFiterFilesFromDirectory(htParam);

                        }

                        else
                        {
                            //复合查询条件
                            if (strThreadName != strThreadFlg || blnActiveWindow == false)
                                break;

                            // An empty keyword matches every name, because IndexOf of an empty
                            // string returns 0, so a plain bind of an album lists all its photo
                            // files.
                            if (exts.Contains(fileinfo.Extension.ToLower()) && fileinfo.Name.ToLower().IndexOf(keyword.ToLower()) > -1)
                            {
                                Invoke(ALBIDelegate, new object[] { fileinfo, strThreadName });
                            }
                        }
                    }


                }
            }
            catch { }
        }

        public delegate void AddNewItemDelgete(DirectorySource entry, bool IsEdit);
        /// <summary>
        /// Adds one row on the UI thread. It is called through Invoke from AddNewItem and directly
        /// from radMenuNewFolder_Click, and with isEdit true it opens the name for editing.
        /// </summary>
        public void AddNewItemInTreeListView(DirectorySource entry, bool isEdit)
        {
            TreeListViewItem fileLvItem = null;
            bool blcheckExtType = false;

            try
            {
                fileLvItem = new TreeListViewItem(entry.Name, 1);
                imagelist.Images.Add(entry.SmallIcon);
                fileLvItem.ImageIndex = imagelist.Images.Count - 1;

                // Files show their formatted size and byte length, while folders show -- and 0, so
                // folders sort as zero bytes in the hidden size column.
                if (!entry.IsDiretory)
                {
                    fileLvItem.SubItems.Add(new ListViewItem.ListViewSubItem(fileLvItem, entry.DateModified.ToString()));
                    fileLvItem.SubItems.Add(new ListViewItem.ListViewSubItem(fileLvItem, entry.FileSize));
                    fileLvItem.SubItems.Add(new ListViewItem.ListViewSubItem(fileLvItem, entry.Type));
                    fileLvItem.SubItems.Add(new ListViewItem.ListViewSubItem(fileLvItem, new FileInfo(entry.FullName).Length.ToString()));
                }
                else
                {
                    fileLvItem.SubItems.Add(new ListViewItem.ListViewSubItem(fileLvItem, entry.DateModified.ToString()));
                    fileLvItem.SubItems.Add(new ListViewItem.ListViewSubItem(fileLvItem, "--"));
                    fileLvItem.SubItems.Add(new ListViewItem.ListViewSubItem(fileLvItem, entry.Type));
                    fileLvItem.SubItems.Add(new ListViewItem.ListViewSubItem(fileLvItem, "0"));
                }

                // The Tag carries the full path that selection, delete, paste, rename and
                // double-click read back.
                fileLvItem.Tag = new TreeViewFolderData(entry.FullName, true);
                fileLvItem.EnsureVisible();
                blcheckExtType = true;
            }
            catch { }

            // Only a fully built row is added; any exception above leaves the list unchanged.
            if (blcheckExtType)
            {
                try
                {
                    // Locks on the list control, the same lock AddAItemInTreeListView uses, around
                    // the image append and the row add.
                    System.Threading.Monitor.Enter(FileTreeListView);

                    imagelist.Images.Add(entry.SmallIcon);
                    fileLvItem.ImageIndex = imagelist.Images.Count - 1;
                    FileTreeListView.Items.Add(fileLvItem);
                    // Hashtable.Add throws when the path is already mapped; the catch then
                    // swallows it after the row has already been added to Items.
                    SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd('\\'), fileLvItem);

                    // BeginEdit starts label editing, which goes through BeforeLabelEdit and later
                    // AfterLabelEdit to rename on disk.
                    if (isEdit)
                        fileLvItem.BeginEdit();
                }
                catch { }
                finally
                {
                    System.Threading.Monitor.Exit(FileTreeListView);
                }
            }
        }

        private delegate void AddTreeListViewItemDelegate(FileInfo entry, string strThreadName);
        /// <summary>
        /// Adds a row for a path that newly appeared on disk, after the filter checks below.
        /// </summary>
        public void AddNewItem(string FullPath)
        {
             FileManager.Waiting(FullPath);
             FileInfo fileinfo = new FileInfo(FullPath);

            // A folder is shown only when its parent is the albums module root and that root is
            // also the folder currently shown.
            if ((fileinfo.Attributes & FileAttributes.Directory) != 0)
            {
                var FilePath = Path.GetDirectoryName(FullPath);

                if (Constants.strModuleAlbumFullPath.TrimEnd('\\').Equals(FilePath.TrimEnd('\\')) && FilePath.TrimEnd('\\') == TreeManager.CurrentFolderPath.TrimEnd('\\'))
                {
                }
                else
                    return;

            }
            else
            {
                // A file needs a photo extension and a path containing the albums module root;
                // anything else is ignored.
                if(SystemInfo.htPhotosExtensionNamelist.IndexOf(fileinfo.Extension.ToLower()) < 0 || FullPath.IndexOf(Constants.strModuleAlbumFullPath.TrimEnd('\\')) < 0)
                    return;
            }

            try
            {
                DirectorySource entry = new DirectorySource(fileinfo);

                AddNewItemDelgete CreateDel = new AddNewItemDelgete(AddNewItemInTreeListView);
                // Marshalled through Invoke because this method may be called from a non-UI
                // thread; failures are swallowed.
                FileTreeListView.Invoke(CreateDel, new object[] { entry, false });
            }
            catch{ }
        }

        /// <summary>
        /// 添加新插入进来的图片或视频
        /// </summary>
        public void AddAItemInTreeListView(FileInfo fileinfo, string strThreadName)
        {
            // Drops rows from a superseded listing or an inactive window. This runs on the UI
            // thread, so it sees the latest token.
            if (strThreadFlg != strThreadName || blnActiveWindow == false)
                return;

            TreeListViewItem lvItem = null;
            DirectorySource entry = null;
            bool blcheckExtType = false;
            try
            {
                List<object> objects = new List<object>();
                // Per-path cache in SystemInfo.htprinoDorFiles: a list whose first element is the
                // DirectorySource. A cached entry is reused and a new one is stored for later
                // binds.
                if (SystemInfo.htprinoDorFiles[fileinfo.FullName] != null)
                {
                    objects = SystemInfo.htprinoDorFiles[fileinfo.FullName] as List<object>;
                    entry = objects[0] as DirectorySource;
                }
                else
                {
                    entry = new DirectorySource(fileinfo);
                    objects.Add(entry);
                    SystemInfo.htprinoDorFiles[fileinfo.FullName] = objects;
                }

                lvItem = new TreeListViewItem(entry.Name.ToString());

                // Same sub-item layout as AddNewItemInTreeListView so column sorting lines up.
                if ((fileinfo.Attributes & FileAttributes.Directory) == 0)
                {
                    lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(lvItem, entry.DateModified.ToString()));
                    lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(lvItem, entry.FileSize));
                    lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(lvItem, entry.Type));
                    lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(lvItem, fileinfo.Length.ToString()));
                }
                else
                {
                    lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(lvItem, entry.DateModified.ToString()));
                    lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(lvItem, "--"));
                    lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(lvItem, entry.Type));
                    lvItem.SubItems.Add(new ListViewItem.ListViewSubItem(lvItem, "0"));
                }

                lvItem.Tag = new TreeViewFolderData(entry.FullName, true);

                blcheckExtType = true;
            }
            catch { }

            if (blcheckExtType)
            {
                try
                {
                    // The same list-control lock as AddNewItemInTreeListView, held while the icon,
                    // row and path-map entry are added.
                    System.Threading.Monitor.Enter(FileTreeListView);
                    imagelist.Images.Add(entry.SmallIcon);
                    lvItem.ImageIndex = imagelist.Images.Count - 1;

                    FileTreeListView.Items.Add(lvItem);
                    // A duplicate path makes Add throw after the row is already in the list; the
                    // exception is swallowed.
                    SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd('\\'), lvItem);
                }
                catch (System.Exception) { }
                finally
                {
                    System.Threading.Monitor.Exit(FileTreeListView);
                }

            }
        }

        /// <summary>
        /// A non-empty keyword searches from path and remembers it in FilePath, while an empty
        /// keyword re-lists FilePath, so clearing the search returns to the last searched folder.
        /// </summary>
        public void SearchFiles(string path, string keyword)
        {
            if (keyword.Length > 0)
            {
                FilePath = path;
                this.BindEntriesToTreeListView(path, keyword, true);
            }
            else
            {
                this.BindEntriesToTreeListView(FilePath, "", false);
            }
        }

        #region ContextMenu  RightButton

        #region InitGridViewMenu

        /// <summary>
        /// Sets localized captions, makes the menu entries visible and attaches click handlers.
        /// Each call adds another set of handlers, and each constructor calls it once.
        /// </summary>
        public void InitGridViewMenu()
        {
            this.myGridViewMenu.radMenuNewFolder.Text = SystemInfo.MyResManager.GetString("radMenuAddAlbum_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuNewFolder.Click += new EventHandler(radMenuNewFolder_Click);

            this.myGridViewMenu.radMenuArrangeBy.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeBy.Visibility = Telerik.WinControls.ElementVisibility.Visible;

            this.myGridViewMenu.radMenuArrangeByName.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeByName.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByName_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByName.Click += new EventHandler(radMenuArrangeByName_Click);

            this.myGridViewMenu.radMenuArrangeByDateModified.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeByDateModified.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByDateModified_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByDateModified.Click += new EventHandler(radMenuArrangeByDateModified_Click);

            this.myGridViewMenu.radMenuArrangeBySize.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeBySize.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBySize_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeBySize.Click += new EventHandler(radMenuArrangeBySize_Click);

            this.myGridViewMenu.radMenuArrangeByType.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeByType.Text = SystemInfo.MyResManager.GetString("radMenuuArrangeByType_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByType.Click += new EventHandler(radMenuArrangeByType_Click);

            this.myGridViewMenu.radMenuRename.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuRename.Text = SystemInfo.MyResManager.GetString("radMenuRename_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRename.Click += new EventHandler(radMenuRename_Click);

            this.myGridViewMenu.radMenuDelete.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuDelete.Click += new EventHandler(radMenuDelete_Click);

            this.myGridViewMenu.radMenuCut.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuCut.Click += new EventHandler(radMenuCut_Click);

            this.myGridViewMenu.radMenuCopy.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuCopy.Click += new EventHandler(radMenuCopy_Click);

            this.myGridViewMenu.radMenuPaste.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuPaste.Click += new EventHandler(radMenuPaste_Click);

            this.myGridViewMenu.radMenuRefresh.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRefresh.Click += new EventHandler(radMenuRefresh_Click);
        }

        #endregion

        #region FileTreeListView_ItemDrag

        private void FileTreeListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Dragging is blocked while a label edit is open.
            if (IsRenameinProcess)
                return;
                        
            _ListViewManager.DoItemDrag(sender, e);
            
        }

        #endregion

        /// <summary>
        /// Button of the last mouse-up, so DoubleClick can ignore double clicks with the right
        /// button.
        /// </summary>
        private MouseButtons m_MB;

        #region FileTreeListView_MouseUp

        private void FileTreeListView_MouseUp(object sender, MouseEventArgs e)
        {
            m_MB = e.Button;
            // Mouse-ups that belong to a double click do not open the menu.
            if (sender == null || e.Clicks >= 2)
                return;

            // If the Right button was pressed, display the context menu. 
            if (e.Button == MouseButtons.Right)
            {
                this.SetContentMenu();
                try
                { 
                    // Menu coordinates are in screen space, so the client point is converted
                    // relative to the list control.
                    Point pt = (sender as Control).PointToScreen(e.Location);
                    myGridViewMenu.radGridViewMenu.Show(pt.X, pt.Y);
                }
                catch { }
            }
        }

        /// <summary>
        ///  set rightbutton menu event handler
        /// </summary>
        private void SetContentMenu()
        {
            // Delete, copy, cut and rename need at least one selected row.
            if (FileTreeListView.Items.Count == 0 || FileTreeListView.SelectedItems.Count == 0)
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

            // Clipboard.GetDataObject can return null when the clipboard is empty, so an empty
            // DataObject stands in and its checks all return false.
            IDataObject iData = Clipboard.GetDataObject() ?? new DataObject();

            if (!iData.GetDataPresent(DataFormats.FileDrop))
            {
                this.myGridViewMenu.radMenuPaste.Enabled = false;
            }
            else if (_FileManager.FilePathList != null && _FileManager.FilePathList.Count > 0)
            {
                // FilePathList[0] is the first selected path; paste is enabled only when that is a
                // folder, which becomes the paste target in HandlePaste's directory branch.
                FileInfo fileinfo = new FileInfo(_FileManager.FilePathList[0].ToString());
                this.myGridViewMenu.radMenuDelete.Enabled = true;

                if ((fileinfo.Attributes & FileAttributes.Directory) == 0)
                {
                    this.myGridViewMenu.radMenuPaste.Enabled = false;
                }
                else
                {
                    this.myGridViewMenu.radMenuPaste.Enabled = true;

                    try
                    {
                        // Reading the first byte of Preferred DropEffect fails when that format is
                        // absent (the cast gives null), which disables paste.
                        MemoryStream dropEffect = (MemoryStream)iData.GetData("Preferred DropEffect", true);
                        dropEffect.ReadByte();
                    }
                    catch
                    {
                        this.myGridViewMenu.radMenuPaste.Enabled = false;
                    }
                }
            }
            else if(iData.GetDataPresent(DataFormats.FileDrop))
            {
                this.myGridViewMenu.radMenuPaste.Enabled = true;

                try
                {
                    MemoryStream dropEffect = (MemoryStream)iData.GetData("Preferred DropEffect", true);
                    dropEffect.ReadByte();
                }
                catch
                {
                    this.myGridViewMenu.radMenuPaste.Enabled = false;
                }
            }
            else
                this.myGridViewMenu.radMenuPaste.Enabled = false;


            // With more than one selected row, rename, arrange and new album are disabled; rename
            // is not re-enabled in the else branch, so it keeps the value set above.
            if (FileTreeListView.SelectedItems != null && FileTreeListView.SelectedItems.Count > 1)
            {
                this.myGridViewMenu.radMenuRename.Enabled = false;
                this.myGridViewMenu.radMenuArrangeBy.Enabled = false;
                this.myGridViewMenu.radMenuNewFolder.Enabled = false;
            }
            else
            {
                this.myGridViewMenu.radMenuArrangeBy.Enabled = true;
                this.myGridViewMenu.radMenuNewFolder.Enabled = true;
            }

            #region new album only at the My Albums root

            // The new-album entry is shown only when the current folder is the My Albums root
            // folder.
            RadTreeView treeView = (RadTreeView)this.Tag;
            RadTreeNode parentNode = TreeManager.GetCurrentModuleNodeByName(treeView, "radNodMyAlbums");
            if (parentNode != null)
            {
                TreeNodObjAttach objAttach = (TreeNodObjAttach)parentNode.Tag;
                if (Path.GetFullPath(objAttach.FolderFullPath).TrimEnd('\\') == Path.GetFullPath(TreeManager.CurrentFolderPath.TrimEnd('\\')))
                    this.myGridViewMenu.radMenuNewFolder.Visibility = Telerik.WinControls.ElementVisibility.Visible;
                else
                    this.myGridViewMenu.radMenuNewFolder.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
            }

            #endregion
        }

        #endregion

        private void radMenuRefresh_Click(object sender, EventArgs e)
        {
            // Re-lists the current folder without a keyword.
            BindEntriesToTreeListView(TreeManager.CurrentFolderPath, "", false);
        }

        #region radMenuPaste_Click

        public void radMenuPaste_Click(object sender, EventArgs e)
        {
            string strDestinationFullPath = string.Empty;
            IDataObject iData = Clipboard.GetDataObject() ?? new DataObject();
            if (!iData.GetDataPresent(DataFormats.FileDrop))
                return;

            // Clipboard data is read here on the UI thread, since Clipboard calls need a
            // single-threaded apartment; only plain values go to the worker. The first byte of
            // Preferred DropEffect is the shell's copy or move flag.
            MemoryStream dropEffect = (MemoryStream)iData.GetData("Preferred DropEffect", true);
            int DE_Value = dropEffect.ReadByte();

            string[] AllFileList = (string[])iData.GetData(DataFormats.FileDrop);

            try
            {
                Thread PasteThread = new Thread(new ParameterizedThreadStart(HandlePaste));
                PasteThread.IsBackground = true;
                Hashtable htPara = new Hashtable();
                htPara.Add(0, AllFileList);
                htPara.Add(1, DE_Value);
                // The window handle is passed so FileManager.PasteFiles can use it from the
                // background thread.
                htPara.Add(2, this.Handle);
                PasteThread.Start(htPara);

            }
            catch { }
        }

        #endregion

        private delegate ListViewItem GetItemByIndexDelgete(int index);

        /// <summary>
        /// Must run on the UI thread; HandlePaste calls it through Invoke.
        /// </summary>
        private ListViewItem GetItemByIndex(int index)
        {
            return FileTreeListView.SelectedItems[index];
        }

        /// <summary>
        /// Background paste: picks the target folder, pastes through FileManager, and refreshes the
        /// rows only when pasting into the folder being shown.
        /// </summary>
        private void HandlePaste(object ob)
        {
            string fileOrDreFullPath = String.Empty;
            Hashtable htParams = ob as Hashtable;
            string[] AllFileList = htParams[0] as string[];
            int DE_Value = (int)htParams[1];
            IntPtr cmdHandle = (IntPtr)htParams[2];
            if (AllFileList == null) return;

            try
            {
                if (_FileManager.FilePathList.Count > 0)
                {
                    // Uses the last selected row. For example, with the selection a.jpg then Trip,
                    // index 1 gives Trip, and the files go into that folder.
                    int index = _FileManager.FilePathList.Count - 1;
                    GetItemByIndexDelgete GetItemByIndexdel = new GetItemByIndexDelgete(this.GetItemByIndex);
                    TreeViewFolderData folderData = ((ListViewItem)FileTreeListView.Invoke(GetItemByIndexdel, new object[] { index })).Tag as TreeViewFolderData;

                    fileOrDreFullPath = Path.GetFullPath(folderData.FullPath.TrimEnd('\\'));

                    FileInfo info = new FileInfo(fileOrDreFullPath);
                    // Pasting into a selected subfolder adds no rows, because that folder's
                    // contents are not shown here.
                    if ((info.Attributes & FileAttributes.Directory) != 0)
                    {
                        _FileManager.PasteFiles(fileOrDreFullPath, AllFileList, DE_Value, cmdHandle);
                    }
                    else
                    {
                        // A selected file as target means pasting into the shown folder, after
                        // which AfterCopyProcess adds the new rows on the UI thread.
                        fileOrDreFullPath = TreeManager.CurrentFolderPath;
                        _FileManager.PasteFiles(fileOrDreFullPath, AllFileList, DE_Value, cmdHandle);

                        AfterCopyDelegate CopyDel = new AfterCopyDelegate(AfterCopyProcess);
                        try
                        {
                            Invoke(CopyDel, new object[] { AllFileList, fileOrDreFullPath });

                        }
                        catch { }

                    }
                }
                else
                {
                    // With nothing selected, files go into the shown folder and the rows are
                    // refreshed the same way.
                    fileOrDreFullPath = TreeManager.CurrentFolderPath;
                    _FileManager.PasteFiles(fileOrDreFullPath, AllFileList, DE_Value, cmdHandle);

                    AfterCopyDelegate CopyDel = new AfterCopyDelegate(AfterCopyProcess);
                    try
                    {
                        Invoke(CopyDel, new object[] { AllFileList, fileOrDreFullPath });

                    }
                    catch { }
                }
            }
            catch
            { }

        }

        #region CopyItemInListBox
        /// <summary>
        /// ListBox copy items,use background thread
        /// </summary>
        private delegate void AfterCopyDelegate(string[] _Drop_files, string fullpath);
        /// <summary>
        /// Starts a new token, which stops any running listing, and adds rows for the given paths
        /// on a background thread.
        /// </summary>
        private void CopyItemInListView(string[] AllFileList,string fullpath)
        {
            strThreadFlg = System.Guid.NewGuid().ToString();

            Thread CopyThread = new Thread(new ParameterizedThreadStart(AddItemInListView));
            CopyThread.IsBackground = true;
            CopyThread.Name = strThreadFlg;

            Hashtable htParams = new Hashtable();
            htParams.Add(0, AllFileList);
            htParams.Add(1, fullpath);

            SearchThread item = new SearchThread();
            item.name = CopyThread.Name;
            item.thrd = CopyThread;
            item.state = SearchThreadState.READY;

            thrdList.AddItem(item);

            CopyThread.Start(htParams);
        }

        /// <summary>
        /// copy item add to listbox
        /// </summary>
        /// <param name="o"></param>
        private void AddItemInListView(object o)
        {
            // Worker that adds one row per path still on disk, each through Invoke with
            // ALBIDelegate under this thread's token.
            Hashtable htParams = (Hashtable)o;
            string[] AllFileList = (string[])htParams[0];
            string fullpath = (string)htParams[1];

            string strThreadName = Thread.CurrentThread.Name;
            foreach (string file in AllFileList)
            {
                // Paths that do not exist, for example after a failed copy, are skipped.
                if (FileManager.FileExists(file))
                {
                    try
                    {
                        FileInfo fileinfo = new FileInfo(file);

                        Invoke(ALBIDelegate, new object[] { fileinfo, strThreadName });
                    }
                    catch { }
                }
            }
        }

        #endregion

        #region treeListView radMenuCopy
        /// <summary>
        /// Copies the paths in FilePathList to the clipboard through FileManager.
        /// </summary>
        public void radMenuCopy_Click(object sender, EventArgs e)
        {
            this._FileManager.CopyFileToClipboard();
        }
        #endregion

        /// <summary>
        /// Called from OnFileChanged on a delete notification; the row removal is marshalled to the
        /// list control's thread.
        /// </summary>
        public void RemoveDeletedItems(string FullPath)
        {
            try
            {
                FileTreeListView.Invoke(new AfterCutRefresh(CutRefresh), new object[] { FullPath });
            }
            catch { }
        }

        private delegate void AfterCutRefresh(string FullPath);
        /// <summary>
        /// Removes the row only if the path is really gone, using the path map; unknown paths are
        /// ignored.
        /// </summary>
        private void CutRefresh(string FullPath)
        {
            if (!FileManager.FileExists(FullPath))
            {
                TreeListViewItem removeItems = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(FullPath).TrimEnd('\\')] as TreeListViewItem;
                if (removeItems != null)
                {
                    removeItems.Remove();
                    SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(FullPath).TrimEnd('\\'));
                }
            }
        }

        #region EventhandlercutToolStripMenuItemClick

        /// <summary>
        /// Puts the selected paths on the clipboard for a move through FileManager.
        /// </summary>
        public void radMenuCut_Click(object sender, EventArgs e)
        {
            this._FileManager.CutFileToClipboard();
        }

        #endregion

        #region EventhandlerdeleteToolStripMenuItemClick
        public void radMenuDelete_Click(object sender, EventArgs e)
        {
            DoDelete();
        }

        /// <summary>
        /// Deletes through FileManager and then removes only the selected rows whose paths no
        /// longer exist, so a cancelled or failed delete leaves rows in place.
        /// </summary>
        private void DoDelete()
        {
            try
            {
                _FileManager.DeleteFiles();

                foreach (TreeListViewItem item in FileTreeListView.SelectedItems)
                {
                    TreeViewFolderData folderData = (TreeViewFolderData)item.Tag;

                    if (!FileManager.FileExists(folderData.FullPath))
                    {
                        item.Remove();
                        // Keeps the path map in step with the rows so later refreshes do not find
                        // removed items.
                        SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(folderData.FullPath).TrimEnd('\\'));
                    }

                            
                }
            }
            catch { }
        }
        #endregion

        #region EventhandlerarrangeByTypeItemClick
        /// <summary>
        /// Column 3 is Kind.
        /// </summary>
        private void radMenuArrangeByType_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs arg = new ColumnClickEventArgs(3);

            FileTreeListView.ExecuteOrder(arg);
        }

        #endregion

        #region EventhandlerarrangeByNameToolStripMenuItemClick

        /// <summary>
        /// Column 0 is Name.
        /// </summary>
        public void radMenuArrangeByName_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs arg = new ColumnClickEventArgs(0);

            FileTreeListView.ExecuteOrder(arg);
        }
        #endregion

        #region Sort namelist

        #region EventhandlertreeListViewColumnClick

        /// <summary>
        /// Clicking a header sorts by that column through the control's ExecuteOrder.
        /// </summary>
        private void FileTreeListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            FileTreeListView.ExecuteOrder(e);
        }
        #endregion

        #region EventhandlerarrangeByDateModifiedItemClick
        /// <summary>
        /// Column 1 is Date modified.
        /// </summary>
        public void radMenuArrangeByDateModified_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs arg = new ColumnClickEventArgs(1);

            FileTreeListView.ExecuteOrder(arg);
        }

        #endregion

        #region EventhandlerarrangeBySizeItemClick
        /// <summary>
        /// Sorts by column 4, the zero-width column holding the byte count, rather than column 2's
        /// formatted size text.
        /// </summary>
        public void radMenuArrangeBySize_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs arg = new ColumnClickEventArgs(4);

            FileTreeListView.ExecuteOrder(arg);
        }

        #endregion

        #endregion

        #endregion

        #region GoBack  GoForward
        /// <summary>
        /// Moves back through the shared history or, without history, to the parent of the current
        /// folder, but never above the albums root.
        /// </summary>
        public void GoBack()
        {
            string fileFullPath = string.Empty;

            if (uAlbumsHistoryManager.CanGoBack)
            {
                fileFullPath = uAlbumsHistoryManager.Back_Folder();
            }
            else if (TreeManager.CurrentFolderPath.Contains(Constants.strModuleAlbumFullPath))
            {
                string fullpath = System.IO.Path.GetDirectoryName(TreeManager.CurrentFolderPath);
                fileFullPath = Path.GetFullPath(fullpath.TrimEnd('\\'));
            }
            // Length guard: with root C:\A\Albums (11 characters), a parent C:\A (4) is ignored.
            // An empty path, when neither branch applied, is also ignored.
            if (Path.GetFullPath(Constants.strModuleAlbumFullPath.TrimEnd('\\')).Length <= fileFullPath.Length)
                FullPathExecute(fileFullPath);
        }

        /// <summary>
        /// Navigates forward only when the history manager allows it.
        /// </summary>
        public void GoForward()
        {
            if (uAlbumsHistoryManager.CanGoForward)
            {
                string fileFullPath = uAlbumsHistoryManager.Forward_Folder();

                FullPathExecute(fileFullPath);
            }
        }

        #endregion

        #region Drag && Drop function

        #region FileTreeListView_DragEnter

        /// <summary>
        /// Only file drops are accepted, as a copy; during a rename the effect is left unchanged.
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

        #endregion

        /// <summary>
        /// Runs on the UI thread after a paste or drop into the shown folder. It works out which
        /// new paths should appear, removes any old rows for them, and starts CopyItemInListView to
        /// add fresh ones.
        /// </summary>
        private void AfterCopyProcess(string[] _Drop_files, string fullpath)
        {
            List<string> NewFilePathList = new List<string>();

            string strModulePath = Constants.strModuleAlbumFullPath.TrimEnd('\\').ToLower();

            foreach (string Selectpath in _Drop_files)
            {

                string fileName = Path.GetFileName(Selectpath);

                // Each dropped source is mapped to its name inside the destination, for example
                // D:\x\a.jpg dropped into C:\A\Trip gives C:\A\Trip\a.jpg.
                string FullPath = fullpath.TrimEnd('\\') + "\\" + fileName;

                string fileFullPath = Path.GetDirectoryName(FullPath).TrimEnd('\\').ToLower();

                FileInfo fileInfo = new FileInfo(FullPath);

                // At the albums root only folders (albums) are listed; elsewhere photo files are
                // listed, and folders are expanded into their matching files.
                if (strModulePath.Equals(fileFullPath))
                {
                    if ((fileInfo.Attributes & FileAttributes.Directory) != 0)
                    {
                        NewFilePathList.Add(FullPath);
                    }
                }
                else if ((fileInfo.Attributes & FileAttributes.Directory) == 0)
                {
                    if (SystemInfo.htPhotosExtensionNamelist.Contains(fileInfo.Extension.ToLower()))
                        NewFilePathList.Add(FullPath);
                }
                else
                {
                    // A dropped folder inside an album is searched through FileManager, which adds
                    // its photo files to NewFilePathList.
                    _FileManager.GetAllFiterFilesFromDirectory(FullPath, SystemInfo.htPhotosExtensionNamelist, NewFilePathList);
                }
            }

            // Existing rows for these paths are removed first, so an overwritten file appears
            // once.
            foreach (string item in NewFilePathList)
            {
                TreeListViewItem removeItems = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(item).TrimEnd('\\')] as TreeListViewItem;
                
                if (removeItems != null)
                {
                    removeItems.Remove();
                    SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(item).TrimEnd('\\'));
                }
            }

            try
            {
                // Starts a new token, so a listing that is still running stops before the copied
                // rows are added.
                CopyItemInListView(NewFilePathList.ToArray(), fullpath);
            }
            catch { }
        }

        #region FileTreeListView_DragDrop


        /// <summary>
        /// Blocked during a rename. The drop point is converted on the UI thread, and the copy runs
        /// on a background thread.
        /// </summary>
        private void FileTreeListView_DragDrop(object sender, DragEventArgs e)
        {
            if (IsRenameinProcess) return;

            string[] dropFiles = e.Data.GetData(DataFormats.FileDrop, false) as string[];

            try
            {
                // The drop event gives screen coordinates, while GetItemAt needs client
                // coordinates.
                Point clientPoint = FileTreeListView.PointToClient(new Point(e.X, e.Y));

                Thread DropThread = new Thread(new ParameterizedThreadStart(HandleDragDrop));
                DropThread.IsBackground = true;
                Hashtable htParams = new Hashtable();
                htParams.Add(0, dropFiles);
                htParams.Add(1, clientPoint);
                htParams.Add(2, this.Handle);
                DropThread.Start(htParams);

            }
            catch { }
        }
        #endregion

        private delegate TreeListViewItem GetItemAtDelgete(Point p);
        /// <summary>
        /// Must run on the UI thread; HandleDragDrop calls it through Invoke.
        /// </summary>
        private TreeListViewItem GetItemAtPoint(Point p)
        {
            return FileTreeListView.GetItemAt(p.X, p.Y);
        }

        /// <summary>
        /// Background drop: copies into the folder row under the drop point, otherwise into the
        /// shown folder followed by a row refresh.
        /// </summary>
        private void HandleDragDrop(object ob)
        {
            Hashtable htParams = ob as Hashtable;
            string[] AllFileList = htParams[0] as string[];
            Point clientpoint = (Point)htParams[1];
            IntPtr cmdHandle = (IntPtr)htParams[2];

            if (AllFileList == null) return;
            try
            {
                GetItemAtDelgete GetItemAtdel = new GetItemAtDelgete(this.GetItemAtPoint);
                // With no row under the point, item is null, reading its Tag throws, and the catch
                // block drops into the shown folder.
                TreeListViewItem item = (TreeListViewItem)FileTreeListView.Invoke(GetItemAtdel, new object[] { clientpoint });

                TreeViewFolderData folderData = (TreeViewFolderData)item.Tag;
                string strDestinationFullPath = folderData.FullPath;
                FileInfo info = new FileInfo(strDestinationFullPath);
                // Dropping onto a file row targets the shown folder, so new rows are added through
                // AfterCopyProcess.
                if ((info.Attributes & FileAttributes.Directory) == 0)
                {
                    strDestinationFullPath = TreeManager.CurrentFolderPath;
                    _ListViewManager.DoDragDropFiles(strDestinationFullPath, AllFileList, cmdHandle);

                    AfterCopyDelegate CopyDel = new AfterCopyDelegate(AfterCopyProcess);
                    try
                    {
                        Invoke(CopyDel, new object[] { AllFileList, strDestinationFullPath });

                    }
                    catch { }
                    return;
                }

                // Dropping onto a folder row copies into that folder without adding rows, since
                // its contents are not shown here.
                _ListViewManager.DoDragDropFiles(strDestinationFullPath, AllFileList, cmdHandle);
            }
            catch
            {
                string strDestinationFullPath = TreeManager.CurrentFolderPath;
                _ListViewManager.DoDragDropFiles(strDestinationFullPath, AllFileList, cmdHandle);

                AfterCopyDelegate CopyDel = new AfterCopyDelegate(AfterCopyProcess);
                try
                {
                    Invoke(CopyDel, new object[] { AllFileList, strDestinationFullPath });

                }
                catch { }
            }
            finally
            {
                AllFileList = null;
            }

        }


        #endregion

        #region FileTreeListView_SelectedIndexChanged
        /// <summary>
        /// Reports the focused path to the slideshow and subscribers, then rebuilds FilePathList
        /// from the selection in order; rename, paste and new-folder-from-selection rely on its
        /// last entry.
        /// </summary>
        private void FileTreeListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (FileTreeListView.FocusedItem != null)
            {
                TreeViewFolderData folderData = FileTreeListView.FocusedItem.Tag as TreeViewFolderData;
                frmSildeShowMain.strRecordpath = folderData.FullPath;

                MyItemClicked(folderData.FullPath);
            }

            this._FileManager.FilePathList.Clear();

            foreach (ListViewItem item in FileTreeListView.SelectedItems)
            {
                TreeViewFolderData fileData = (TreeViewFolderData)item.Tag;
                string strFullName = fileData.FullPath;
                this._FileManager.FilePathList.Add(strFullName);
            }
        }

        #endregion

        #region EventdoubleClickListView

        /// <summary>
        /// Opens a path: a folder becomes the current folder and is selected in the navigation
        /// tree, while a file is opened with its shell handler. Missing paths are ignored.
        /// </summary>
        private void FullPathExecute(string fullPath)
        {
            if (!FileManager.FileExists(fullPath))
                return;

            FileInfo fileinfo = new FileInfo(fullPath);
            if ((fileinfo.Attributes & FileAttributes.Directory) != 0)
            {
                _FileManager.FilePathList.Clear();
                TreeManager.CurrentFolderPath = fullPath;
                RadTreeView treeView = (RadTreeView)this.Tag;

                // Parent paths from the albums root down to fullPath. The loop selects and expands
                // the node at each level, so the deepest match ends up selected.
                List<string> dirlist = FileManager.GetAllParentFullPath(Constants.strModuleAlbumFullPath, fullPath);

                foreach (string item in dirlist)
                {
                    var FullPath = SystemInfo.ModulePathToNodeName(item, NavigationItem.SUBCHILDNODE);

                    RadTreeNode[] findnodes = treeView.Nodes.Find(FullPath, true);
                    if (findnodes != null && findnodes.Length > 0)
                    {
                        foreach (RadTreeNode node in findnodes)
                        {
                            if (node.Tag != null)
                            {
                                TreeNodObjAttach objAttach = (TreeNodObjAttach)node.Tag;
                                // Several nodes can share a name, so the node's own folder path
                                // decides the match.
                                if (Path.GetFullPath(item).TrimEnd('\\') == Path.GetFullPath(objAttach.FolderFullPath).TrimEnd('\\'))
                                {
                                    treeView.SelectedNode = node;
                                    treeView.SelectedNode.Selected = true;
                                    node.Expand();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Starting a process on a file path uses the shell's default handler for that file
                // type.
                Process process = new Process();

                process.StartInfo = new ProcessStartInfo(fileinfo.FullName);
                try
                {
                    process.Start();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // When no handler is registered, the Windows Open With dialog is shown
                    // instead; a failure there is ignored.
                    try { Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + fullPath); } catch (System.ComponentModel.Win32Exception) { }
                }
                process.Dispose();
            }
        }
        #endregion

        protected virtual void OnMyAblumnsClicked(string strFullPath)
        {
            if (MyAblumnsClicked != null)
                MyAblumnsClicked(strFullPath);
        }

        /// <summary>
        /// The first bind lists FilePath from the constructor and then reports that folder to
        /// subscribers.
        /// </summary>
        private void frmAlbumsViewDetails_Load(object sender, EventArgs e)
        {
            htParam = new Hashtable();
            
            this.BindEntriesToTreeListView(FilePath, "", false);

            if (MyItemClicked != null)
                MyItemClicked(FilePath);
        }

        /// <summary>
        /// Clears the registered threads when any are still running and then forces a garbage
        /// collection; errors are swallowed so closing always goes on.
        /// </summary>
        private void frmAlbumsViewDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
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

        /// <summary>
        /// Needs at least one selected path. It makes the last selected path the current folder,
        /// creates an untitled album there, then asks TreeManager to add the matching tree node.
        /// </summary>
        public void radMenuNewFolderFromSelection_Click(object sender, EventArgs e)
        {
            RadTreeView rtv = this.Tag as RadTreeView;

            TreeManager treeManger = new TreeManager();

            string strSelectFront = _FileManager.FilePathList[_FileManager.FilePathList.Count - 1];

            TreeManager.CurrentFolderPath = strSelectFront;

            this.radMenuNewFolder_Click(null, null);

            treeManger.CreateNewFolderAndChild(rtv, strSelectFront, false);
        }

        #region EventhandlernewFolderToolStripMenuItemClick
        /// <summary>
        /// Creates a folder with a free untitled name in the current folder, adds its row and opens
        /// the name for editing so the user can rename it at once.
        /// </summary>
        public void radMenuNewFolder_Click(object sender, EventArgs e)
        {
            string strUntitleName = _FileManager.GetLastNameInDirectory(TreeManager.CurrentFolderPath, SystemInfo.htNewFolderName["UntitledAlbum"] as string);
            _FileManager.CreateNewFolder(TreeManager.CurrentFolderPath, strUntitleName);


            // Rebuilt here from the same folder and name used to create it; if DirectoryInfo
            // throws, no row is added.
            string strFullPath = TreeManager.CurrentFolderPath.TrimEnd('\\') + "\\" + strUntitleName;
            FileSystemInfo fileInfo = null;
            try
            {
                fileInfo = new DirectoryInfo(strFullPath);
            }
            catch
            { }
            if (fileInfo == null)
                return;

            DirectorySource entry = new DirectorySource(fileInfo);

            AddNewItemInTreeListView(entry, true);
        }

        #endregion
        #region EventhandlerrenameToolStripMenuItemClick
        /// <summary>
        /// Edits the selected row at FilePathList.Count - 1, which works because FilePathList is
        /// rebuilt from SelectedItems in the same order.
        /// </summary>
        public void radMenuRename_Click(object sender, EventArgs e)
        {
            if ((this._FileManager.FilePathList.Count == 0))
                return;

            if (FileTreeListView.SelectedItems != null && FileTreeListView.SelectedItems.Count > 0)
            {
                FileTreeListView.SelectedItems[_FileManager.FilePathList.Count - 1].BeginEdit(0);
            }

        }
        #endregion

        /// <summary>
        /// True from BeforeLabelEdit until AfterLabelEdit, leaving the list or a left mouse press;
        /// drag and drop are ignored while set.
        /// </summary>
        private bool IsRenameinProcess = false;

        #region FileTreeListView_BeforeLabelEdit
        /// <summary>
        /// Edits with no item are cancelled, but the flag is set either way.
        /// </summary>
        private void FileTreeListView_BeforeLabelEdit(object sender, TreeListViewBeforeLabelEditEventArgs e)
        {
            if (e.Item == null)
            {
                e.Cancel = true;
            }
            IsRenameinProcess = true;
        }

        #endregion

        /// <summary>
        /// Renames on disk after the label edit. A null label means the edit was abandoned, and a
        /// name that differs only in case or surrounding spaces is treated as unchanged.
        /// </summary>
        private void FileTreeListView_AfterLabelEdit(object sender, TreeListViewLabelEditEventArgs e)
        {
            IsRenameinProcess = false;

            if (e.Item == null || e.Label == null)
            {
                return;
            }

            TreeListViewItem lvItem = e.Item;

            if (e.Label.ToLower().Trim() == lvItem.Text.ToLower().Trim())
                return;

            if (_FileManager.FilePathList != null && _FileManager.FilePathList.Count > 0)
            {
                var path = Path.GetDirectoryName(_FileManager.FilePathList[_FileManager.FilePathList.Count - 1]);
            }

            //2.Rename Edit  
            if (lvItem != null)
            {
                string newFileName = e.Label;

                TreeViewFolderData folderData = (TreeViewFolderData)lvItem.Tag;
                string oldFolderFullPath = folderData.FullPath;
                // The new name stays in the same folder, for example C:\A\Trip with label Sea
                // becomes C:\A\Sea.
                string NewfolderFullPath = Path.GetDirectoryName(oldFolderFullPath).TrimEnd('\\') + "\\" + newFileName;

                // A failed rename cancels the edit so the row keeps its old text.
                if (!_FileManager.FileRename(oldFolderFullPath, NewfolderFullPath, null))
                {
                    e.Cancel = true;
                }
            }
        }

        private delegate void RefreshFileRenameDelegate(string OldFileFullPath,string NewFileFullPath);
        /// <summary>
        /// Updates a row after a rename seen by the file watcher. It keeps the old extension when
        /// the new name has none, re-keys the path map and makes the renamed path the only entry in
        /// FilePathList.
        /// </summary>
        private void ExecuteRefresh(string OldFileFullPath, string NewFileFullPath)
        {
            if (OldFileFullPath.ToLower().Equals(NewFileFullPath.ToLower())) return;

            string fileName = Path.GetFileName(NewFileFullPath);
            string oldExt = new FileInfo(OldFileFullPath).Extension;
            string NewExt = new FileInfo(NewFileFullPath).Extension;
            // Example: old C:\A\x.jpg and new C:\A\y give the name y.jpg and the path C:\A\y.jpg.
            if (NewExt.Length == 0) fileName += oldExt;

            string NewFileFullPathstr = Path.GetDirectoryName(OldFileFullPath.TrimEnd('\\')) + "\\" + fileName;

            // If the old path is not mapped, updateItems is null, and the exception ends in
            // RefreshFileRename's catch.
            TreeListViewItem updateItems = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(OldFileFullPath).TrimEnd('\\')] as TreeListViewItem;
            updateItems.Text = fileName;
            updateItems.Tag = new TreeViewFolderData(NewFileFullPathstr, false);

            _FileManager.FilePathList.Clear();
            _FileManager.FilePathList.Add(NewFileFullPathstr);

            // Old key out, new key in, so later delete or rename notifications for the new path
            // find this row.
            SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(OldFileFullPath).TrimEnd('\\'));
            SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(NewFileFullPathstr).TrimEnd('\\'), updateItems);

        }
        /// <summary>
        /// Marshals ExecuteRefresh to the list control's thread; failures are swallowed.
        /// </summary>
        public void RefreshFileRename(string OldFileFullPath,string NewFileFullPath)
        {
            try
            {
                RefreshFileRenameDelegate RefreshDel = new RefreshFileRenameDelegate(ExecuteRefresh);
                FileTreeListView.Invoke(RefreshDel, new object[] { OldFileFullPath,NewFileFullPath });
            }
            catch { }
        }

        /// <summary>
        /// Handles FileManager's rename notification: computes the resulting path like
        /// ExecuteRefresh, and when the path map already holds a row for it, removes the selected
        /// row at FilePathList.Count - 1.
        /// </summary>
        private void _FileManager_EventFileRename(FileRenameEventArgs e)
        {
            string fileName = Path.GetFileName(e.NewFileFullPath);
            string oldExt = new FileInfo(e.OldFileFullPath).Extension;
            string NewExt = new FileInfo(e.NewFileFullPath).Extension;
            if (NewExt.Length == 0) fileName += oldExt;

            string NewFileFullPath = Path.GetDirectoryName(e.OldFileFullPath.TrimEnd('\\')) + "\\" + fileName;
            // This lookup uses the composed path as is, without the GetFullPath step used when
            // keys are stored.
            TreeListViewItem findlvItem = (TreeListViewItem)SystemInfo.htTableTreeListViewItem[NewFileFullPath];
            // The selected row is touched only when the selection holds at least as many rows as
            // FilePathList, so index Count - 1 exists.
            if ((FileTreeListView.SelectedItems != null && _FileManager.FilePathList.Count > 0 && FileTreeListView.SelectedItems.Count >= _FileManager.FilePathList.Count) && findlvItem != null)
            {
                TreeListViewItem lvItem = FileTreeListView.SelectedItems[_FileManager.FilePathList.Count - 1];
                lvItem.Remove();
            }
        }

        /// <summary>
        /// Publishes all listed paths to PhotoAlbumViewerElement.hashPath, keyed 0, 1, 2 and so on
        /// in row order, and reports the first selected path; an empty list leaves the old table in
        /// place.
        /// </summary>
        private void LoadPath()
        {
            Hashtable htPath = new Hashtable();

            foreach (TreeListViewItem item in FileTreeListView.Items)
            {
                htPath.Add(htPath.Count, ((TreeViewFolderData)item.Tag).FullPath);
            }

            if (htPath.Count > 0)
            {
                PhotoAlbumViewerElement.hashPath = htPath;

                if (MyItemClicked != null && FileTreeListView.SelectedItems.Count > 0)
                {
                    MyItemClicked(((TreeViewFolderData)FileTreeListView.SelectedItems[0].Tag).FullPath);
                }
            }
        }

        public void PhotoLoadPath_Click(object sender, EventArgs e)
        {
            this.LoadPath();
        }

        private void FileTreeListView_DoubleClick(object sender, EventArgs e)
        {
            // A double click with the right button does nothing.
            if (m_MB == MouseButtons.Right)
                return;

            if (FileTreeListView.SelectedItems == null || FileTreeListView.SelectedItems.Count == 0)
                return;

			// Only the first selected row is opened.
			TreeViewFolderData folderData = (TreeViewFolderData)FileTreeListView.SelectedItems[0].Tag;

			string fullPath = folderData.FullPath;

			FullPathExecute(fullPath);
        }

        /// <summary>
        /// Rows are cleared when the form closes; the path map in SystemInfo is cleared by the next
        /// bind.
        /// </summary>
        private void frmAlbumsViewDetails_FormClosed(object sender, FormClosedEventArgs e)
        {
            FileTreeListView.Items.Clear();
        }

        private void FileTreeListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {

        }

        #region file watcher

        private FileWatcherManager fwManager;
        /// <summary>
        /// Called by FileWatcherManager: deletes remove rows and renames update them, both through
        /// Invoke-based helpers, and other operation types are ignored.
        /// </summary>
        private void OnFileChanged(FileOperationType OperationType, string strFullName, string strOldFullPath)
        {
            switch (OperationType)
            { 
                case FileOperationType.FILE_DELETE:
                    try
                    {
                        this.RemoveDeletedItems(strFullName);
                    }
                    catch { }
                break;

                case FileOperationType.FILE_RENAME:
                    try
                    {
                        this.RefreshFileRename(strOldFullPath, strFullName);
                    }
                    catch { }
                break;
            
                default:
                break;
            }
        }

        #endregion

        #region history manager

        /// <summary>
        /// Static, so every instance of this form shares one history for GoBack and GoForward.
        /// </summary>
        public static HistoryManager uAlbumsHistoryManager;
        #endregion

        /// <summary>
        /// The hidden byte-length column cannot be resized, so it stays at zero width.
        /// </summary>
        private void FileTreeListView_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            if (e.ColumnIndex == 4)
            {
                e.NewWidth = 0;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Leaving the list ends the rename guard, so drag and drop work again.
        /// </summary>
        private void FileTreeListView_Leave(object sender, EventArgs e)
        {
            IsRenameinProcess = false;
        }

        private void FileTreeListView_MouseMove(object sender, MouseEventArgs e)
        {
            this.FileTreeListView.Cursor = Cursors.Default;
        }

        /// <summary>
        ///update albums multi language
        /// </summary>
        public void ChangeLanguageText()
        {
            
            // Column 4 (LongSize) has no localized caption and keeps its text.
            foreach (ColumnHeader col in this.FileTreeListView.Columns)
            {
                switch (col.Index)
                {
                    case 0:
                        col.Text = SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture); break;
                    case 1:
                        col.Text = SystemInfo.MyResManager.GetString("GridHeader_DateModified_Caption", SystemInfo.MyCulture); break;
                    case 2:
                        col.Text = SystemInfo.MyResManager.GetString("GridHeader_Size_Caption", SystemInfo.MyCulture); break;
                    case 3:
                        col.Text = SystemInfo.MyResManager.GetString("GridHeader_Kind_Caption", SystemInfo.MyCulture); break;
                    default:
                        break;
                }
            }

            // Re-reads the menu captions with the same keys as InitGridViewMenu, without adding
            // handlers again.
            this.myGridViewMenu.radMenuNewFolder.Text = SystemInfo.MyResManager.GetString("radMenuAddAlbum_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuArrangeBy.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuArrangeByName.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByName_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuArrangeByDateModified.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByDateModified_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuArrangeBySize.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBySize_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuArrangeByType.Text = SystemInfo.MyResManager.GetString("radMenuuArrangeByType_Text", SystemInfo.MyCulture);
          
            this.myGridViewMenu.radMenuRename.Text = SystemInfo.MyResManager.GetString("radMenuRename_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);

            this.myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
        }

        /// <summary>
        /// The Delete key takes the same path as the context-menu delete, but only when a row is
        /// selected.
        /// </summary>
        private void FileTreeListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && FileTreeListView.SelectedItems.Count > 0)
            {
                this.DoDelete();
            }
        }

        private void FileTreeListView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A left press clears the rename guard, so a stray flag from an abandoned edit
                // cannot block dragging for good.
                IsRenameinProcess = false;
            }
        }
    }
}
