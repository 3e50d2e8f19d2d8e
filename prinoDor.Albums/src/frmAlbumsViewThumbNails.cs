/*
 * Shows the albums folder tree's current folder as a thumbnail list and keeps that list in step
 * with copies, pastes, drops, deletes, renames and watcher events. BindEntriesToListView chooses a
 * listing: at the album root it shows subfolders only, or all matching photos when searching;
 * below the root it walks the whole subtree for photos whose names contain the keyword. Each
 * listing runs on a background thread whose name is a fresh GUID stored in strThreadFlg, so
 * starting a new listing makes older threads stop adding items. Items are created on the UI thread
 * through ALBIDelegate, and SystemInfo.htTableListViewItem maps each item's normalized full path
 * to its ListViewItem. The delete, rename and refresh code looks items up in that table.
 * Context-menu, drag-drop and clipboard actions hand the file work to FileManager and
 * ListViewManager, then re-add or remove the affected items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using prinoDor.Entities;
using prinoDor.Libraries;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using prinoDorBLL;
using Telerik.WinControls.UI;

namespace prinoDor.Albums
{
    public partial class frmAlbumsViewThumbNails : ShapedForm
    {
        private const int SB_HORZ = 0;

        private const int SB_VERT = 1;

        private const int WM_HSCROLL = 276;

        private const int WM_VSCROLL = 277;

        private const int SB_THUMBPOSITION = 4;

        private string[] _Drop_files;

        private Point _Drop_p;

        /// <summary>
        /// Folder the form was opened on. It is replaced only by a keyword search, and it is
        /// reported through MyItemClicked when no item has focus.
        /// </summary>
        private string FilePath = "";

        private string strFocusChildItemName = string.Empty;

        /// <summary>
        /// Token that identifies the current listing. Each new bind or copy refresh stores a new
        /// GUID here and gives the worker thread that name. Workers and AddAItemInListView compare
        /// their thread name with it and stop or drop items once it has changed.
        /// </summary>
        private string strThreadFlg = string.Empty;

        private bool IsAnimation;

        /// <summary>
        /// Every worker thread is registered here as a SearchThread, so FormClosing can clear the
        /// ones that are still running.
        /// </summary>
        private prinoDor.prinoDorBLL.ThreadList thrdList = new ThreadList();

        /// <summary>
        /// When false, running workers stop at their next check and AddAItemInListView ignores
        /// items still queued. DeActiveWindow sets it.
        /// </summary>
        public bool blnActiveWindow = true;

        /// <summary>
        /// Raised by OnMyAblumnsClicked with a folder path, but only when there are subscribers.
        /// </summary>
        public event OnAblumnsEventHandler MyAblumnsClicked;

        /// <summary>
        /// Raised with the path of the focused or selected item, or with FilePath. Some callers
        /// check it for null first, but SelectedIndexChanged does not.
        /// </summary>
        public event OnAblumnsEventHandler MyItemClicked;

        private ListViewManager _ListViewManager;

        private FileManager _FileManager;

        /// <summary>
        /// While this is true, DragEnter and DragDrop return at once, so nothing can be dropped
        /// during a rename.
        /// </summary>
        private bool IsRenameinProcess;

        /// <summary>
        /// Bound to AddAItemInListView in the full constructor. Worker threads pass it to Invoke so
        /// that list items and images are created on the UI thread.
        /// </summary>
        private AddTreeListViewItemDelegate ALBIDelegate;

        /// <summary>
        /// Thumbnails are appended here in the same order the items are added. Each item's
        /// ImageIndex is the image count minus one at the moment it is added, so clearing the list
        /// without also clearing this would leave the indexes out of step.
        /// </summary>
        private ImageList imagelist;

        /// <summary>
        /// Created by StartFileWatcher. Its OnFileChanged event is routed to OnFileChanged, which
        /// handles deletes and renames.
        /// </summary>
        private global::prinoDorBLL.FileWatcherManager fwManager;

        private List<string> FilePathList;

        /// <summary>
        /// Builds only the designer controls. The image list, the managers and the rename handler
        /// are set up by the other constructor, so the listing, menu and file members depend on
        /// that constructor having been used.
        /// </summary>
        public frmAlbumsViewThumbNails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks for subscribers first, so raising the event with none attached does nothing.
        /// </summary>
        protected virtual void OnMyAblumnsClicked(string strFullPath)
        {
            if (this.MyAblumnsClicked != null)
            {
                this.MyAblumnsClicked(strFullPath);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="frmAlbumsViewThumbNails"/> class.
        /// </summary>
        /// <param name="nodObjAttach">The node obj attach.</param>
        /// <param name="isanimation">if set to <c>true</c> [isanimation].</param>
        public frmAlbumsViewThumbNails(TreeNodObjAttach nodObjAttach, bool isanimation)
        {
            // Fields must be set in this order. InitializeComponent creates filelistView before
            // the image list is attached to it and before the managers are handed the control.
            InitializeComponent();
            FilePath = nodObjAttach.FolderFullPath;
            strFocusChildItemName = nodObjAttach.FocusChildItemName;
            IsAnimation = isanimation;
            imagelist = new ImageList();
            imagelist.ColorDepth = ColorDepth.Depth32Bit;
            // Every thumbnail is scaled to 50 by 50 pixels in 32-bit colour, whatever size
            // DirectorySource.MiddleIcon has.
            imagelist.ImageSize = new Size(50, 50);
            filelistView.LargeImageList = imagelist;
            _ListViewManager = new ListViewManager(filelistView, this);
            _FileManager = new FileManager(this);
            // FileManager raises this during a label-edit rename, before the list item has been
            // rekeyed.
            _FileManager.EventFileRename += new FileManager.DelFileRename(_FileManager_EventFileRename);
            // Other code, including paste, drop fallback, GoBack and SetContentMenu, treats
            // TreeManager.CurrentFolderPath as the folder being shown, so it is set before any
            // listing.
            TreeManager.CurrentFolderPath = FilePath;
            // Subscribes the menu Click handlers. It is called once here, and calling it again
            // would attach each handler a second time.
            InitContentMenu();
            // Overrides the white background colour set in the designer.
            filelistView.BackColor = Color.FromArgb(59, 116, 18);
            ALBIDelegate = AddAItemInListView;
        }

        /// <summary>
        /// Handles the Load event of the UFormViewThumbNails control.
        /// </summary>
        private void UFormViewThumbNails_Load(object sender, EventArgs e)
        {
            // Empties the shared path table that LoadPath fills, so a viewer cannot get paths from
            // a previous form.
            PhotoAlbumViewerElement.hashPath.Clear();
            // Sets the list view's icon spacing through a window message. This happens in Load
            // because the control needs a handle, and it happens before the first items are added.
            Win32API.SendMessage(filelistView.Handle, Win32API.LVM_SETICONSPACING, 0, 5242978);
            // The first listing has an empty keyword and is not a search. BindEntriesToListView
            // still decides between the root and subtree walkers.
            BindEntriesToListView(FilePath, "", false);
            if (MyItemClicked != null)
            {
                MyItemClicked(FilePath);
            }
        }

        /// <summary>
        /// Inits the file tree list.
        /// </summary>
        private void InitFileTreeList()
        {
            // Runs through Invoke from BindEntriesToListView, so the items are cleared on the UI
            // thread.
            filelistView.Items.Clear();
        }

        /// <summary>
        /// Starts the file watcher.
        /// </summary>
        /// <param name="path">The path.</param>
        private void StartFileWatcher(object path)
        {
            // Accepts an object so it can serve as a thread start. Any failure is swallowed and
            // fwManager keeps its previous value. The OnFileChanged handler is attached only after
            // FilesListener has been called on the new manager.
            try
            {
                string strfilepath = Path.GetFullPath(path.ToString());
                fwManager = new global::prinoDorBLL.FileWatcherManager();
                fwManager.FilesListener(strfilepath);
                fwManager.OnFileChanged += new global::prinoDorBLL.FileChanged(OnFileChanged);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Binds the entries to list view.
        /// </summary>
        /// <param name="path">The path.</param>
        public void BindEntriesToListView(string path, string keyword, bool isSearch)
        {
            // Resets the shared map, the selection list, the items and the images, starts a new
            // token, and then launches a worker. It returns before the worker finishes. Any
            // exception is swallowed, which can leave the list empty.
            try
            {
                // The path-to-item map is shared through SystemInfo. Clearing it keeps stale keys
                // from pointing at items that are about to be removed.
                SystemInfo.htTableListViewItem.Clear();
                _FileManager.FilePathList.Clear();
                // Invoke runs InitFileTreeList on the UI thread. It runs immediately when this is
                // already the UI thread, and it blocks until done when called from a worker.
                filelistView.Invoke(new FileTreeListBind(InitFileTreeList));
                // A new GUID here makes every running worker fail its thrdName == strThreadFlg
                // check, so they stop adding items from the old listing.
                strThreadFlg = Guid.NewGuid().ToString();
                // Normalizes the path, so "D:\Albums\" and "D:\Albums" both become "D:\Albums"
                // before the comparison below.
                path = Path.GetFullPath(path).TrimEnd('\\');
                TreeManager.CurrentFolderPath = path;
                // The caller must put the navigation RadTreeView into Tag before this runs,
                // because the cast fails otherwise and the catch abandons the listing.
                RadTreeView radTreeView = (RadTreeView)base.Tag;
                RadTreeNode albumsTreeNode = TreeManager.GetCurrentModuleNodeByName(radTreeView, "radNodMyAlbums");
                // The images are cleared together with the items, so the first new item gets
                // ImageIndex 0.
                imagelist.Images.Clear();
                if (albumsTreeNode != null)
                {
                    TreeNodObjAttach nodObjAttach = (TreeNodObjAttach)albumsTreeNode.Tag;
                    // Both sides get exactly one trailing backslash, so trailing slashes cannot
                    // make equal folders compare unequal. The comparison is ordinal and
                    // case-sensitive.
                    string strUserPath = Path.GetFullPath(nodObjAttach.FolderFullPath).TrimEnd('\\') + "\\";
                    string strFolderPath = Path.GetFullPath(path).TrimEnd('\\') + "\\";
                    // Any folder other than the album root, such as "D:\Albums\Trip", is listed
                    // recursively. The keyword goes along, but isSearch does not.
                    if (!strUserPath.Equals(strFolderPath))
                    {
                        BindEntriesToTreeListView(path, keyword);
                        return;
                    }
                }
                List<DirectorySource> lstinput = new List<DirectorySource>();
                // Shared list of photo extensions. The file walkers compare lowercased
                // FileInfo.Extension values, such as ".jpg", against it.
                List<string> list = SystemInfo.htPhotosExtensionNamelist;
                Thread thrd = null;
                Hashtable ht = new Hashtable();
                // At the root, or when no albums node is found, a search walks every file under
                // the path. Otherwise only the immediate subfolders are shown.
                if (isSearch)
                {
                    thrd = new Thread(GetAllFilesByKeyWordFromDirectory);
                }
                else
                {
                    thrd = new Thread(GetOneLevelDirectoryFromDirectory);
                }
                // The token is the thread name, and the workers compare that name with
                // strThreadFlg to know whether they are still current.
                thrd.Name = strThreadFlg;
                // Worker parameters are keyed by position: 0 is the path, 1 the keyword, 2 the
                // extension list and 3 the isSearch flag.
                ht.Add(0, path);
                ht.Add(1, keyword);
                ht.Add(2, list);
                ht.Add(3, isSearch);
                // A background thread does not keep the process alive after the forms close.
                thrd.IsBackground = true;
                SearchThread pt = new SearchThread();
                pt.searchdir = path;
                pt.name = thrd.Name;
                pt.thrd = thrd;
                pt.state = SearchThreadState._Executing;
                // Registering the thread lets FormClosing find it through thrdList.
                thrdList.AddItem(pt);
                thrd.Start(ht);
            }
            catch
            {
            }
        }

        /// 递归显示所有文件夹和搜索
        /// <summary>
        /// Binds the entries to TreeList view.
        /// </summary>
        /// <param name="path">The path.</param>
        public void BindEntriesToTreeListView(string path, string strKey)
        {
            // Starts a new token, which stops any older worker. Unlike BindEntriesToListView, it
            // does not clear the items or images itself and relies on its caller to have done so.
            strThreadFlg = Guid.NewGuid().ToString();
            List<DirectorySource> lstinput = new List<DirectorySource>();
            List<string> list = SystemInfo.htPhotosExtensionNamelist;
            Thread thrd = null;
            Hashtable ht = new Hashtable();
            thrd = new Thread(GetDirctoryAndFiterFilesFromDirectory);
            ht.Add(0, path);
            // This worker reads the keyword under the string key "KeyWord" rather than 1, and it
            // has no key 3, so the table has a different layout from the other walkers.
            ht.Add("KeyWord", strKey);
            ht.Add(2, list);
            thrd.IsBackground = true;
            thrd.Name = strThreadFlg;
            SearchThread pt = new SearchThread();
            pt.searchdir = path;
            pt.name = thrd.Name;
            pt.thrd = thrd;
            pt.state = SearchThreadState._Executing;
            thrdList.AddItem(pt);
            thrd.Start(ht);
        }

        /// <summary>
        /// Sets blnActiveWindow to flg. Passing false stops the current listing from adding more
        /// items, and passing true lets later listings add again.
        /// </summary>
        public void DeActiveWindow(bool flg)
        {
            blnActiveWindow = flg;
        }

        /// <summary>
        /// keyword must not be null. A non-empty keyword makes the search the form's folder and
        /// starts a search listing. An empty keyword relists the path and leaves FilePath
        /// unchanged.
        /// </summary>
        public void SearchFiles(string path, string keyword)
        {
            if (keyword.Length > 0)
            {
                FilePath = path;
                BindEntriesToListView(path, keyword, true);
            }
            else
            {
                BindEntriesToListView(path, keyword, false);
            }
        }

        /// 最多显示一级目录
        /// <summary>
        /// Gets the one level directory from directory.
        /// </summary>
        /// <param name="htp">The parameters.</param>
        public void GetOneLevelDirectoryFromDirectory(object htp)
        {
            // Lists only the direct subfolders of ht[0], skipping hidden ones, and never lists
            // files. Each folder is added on the UI thread, one Invoke per folder.
            try
            {
                Hashtable ht = htp as Hashtable;
                string strDirectoryPath = ht[0] as string;
                List<string> filterList = ht[2] as List<string>;
                bool isContainSubDir = (bool)ht[3];
                FileSystemInfo[] fileInfos;
                DirectoryInfo dirinfo = null;
                try
                {
                    // An unreadable or missing folder yields an empty array, so the listing simply
                    // stays empty.
                    dirinfo = new DirectoryInfo(strDirectoryPath);
                    fileInfos = dirinfo.GetDirectories();
                }
                catch
                {
                    fileInfos = new FileSystemInfo[0];
                }
                // The name is read once. Comparing it with strThreadFlg before every entry lets a
                // newer listing stop this one partway.
                string thrdName = Thread.CurrentThread.Name;
                for (int i = 0; i < fileInfos.Length; i++)
                {
                    if (thrdName != strThreadFlg || !blnActiveWindow)
                    {
                        break;
                    }
                    FileInfo loInfo = new FileInfo(fileInfos[i].FullName);
                    // A FileInfo built on a folder path still reports the folder's attributes, so
                    // hidden folders are skipped here.
                    if ((loInfo.Attributes & FileAttributes.Hidden) == 0)
                    {
                        if ((fileInfos[i].Attributes & FileAttributes.Directory) != 0)
                        {
                            try //添加异常捕获
                            {
                                // Checked again just before the Invoke, because strThreadFlg may
                                // have changed while the attributes were being read.
                                if (thrdName != strThreadFlg || !blnActiveWindow)
                                {
                                    break;
                                }
                                // Invoke blocks until AddAItemInListView has finished on the UI
                                // thread. Errors from a single entry, including a disposed form,
                                // are caught, so the loop goes on to the next entry.
                                base.Invoke(this.ALBIDelegate, new object[] { loInfo, thrdName });
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets all files by key word from directory.
        /// </summary>
        /// <param name="htp">The parameters.</param>
        public void GetAllFilesByKeyWordFromDirectory(object htp)
        {
            // Recursively walks ht[0] and adds every non-hidden file that has a listed extension
            // and contains the keyword. Folders themselves are never added.
            try
            {
                Hashtable ht = htp as Hashtable;
                string strDirectoryPath = ht[0] as string;
                string strKeyWord = ht[1] as string;
                List<string> filterList = ht[2] as List<string>;
                bool isContainSubDir = (bool)ht[3];
                FileSystemInfo[] fileInfos;
                DirectoryInfo dirinfo = null;
                try
                {
                    dirinfo = new DirectoryInfo(strDirectoryPath);
                    fileInfos = dirinfo.GetFileSystemInfos();
                }
                catch
                {
                    fileInfos = new FileSystemInfo[0];
                }
                // Each recursive call reads the same thread name, so every level stops as soon as
                // the token changes.
                string thrdName = Thread.CurrentThread.Name;
                for (int i = 0; i < fileInfos.Length; i++)
                {
                    if (thrdName != strThreadFlg || !blnActiveWindow)
                    {
                        break;
                    }
                    FileInfo loInfo = new FileInfo(fileInfos[i].FullName);
                    // Entries are skipped when they are hidden, and a hidden folder's whole
                    // subtree is skipped with it.
                    if ((fileInfos[i].Attributes & FileAttributes.Hidden) == 0)
                    {
                        if ((fileInfos[i].Attributes & FileAttributes.Directory) != 0)
                        {
                            // ht is shared by all recursion levels. Overwriting ht[0] is harmless
                            // because each call copied its own path into strDirectoryPath on
                            // entry.
                            ht[0] = loInfo.FullName;
                            GetAllFilesByKeyWordFromDirectory(ht);
                        }
                        else
                        {
                            try //添加异常捕获
                            {
                                if (thrdName != strThreadFlg || !blnActiveWindow)
                                {
                                    // A break inside this try leaves the for loop, so this level
                                    // stops. The parent level then stops at its own next check.
                                    break;
                                }
                                // The extension is lowercased, so "Beach.JPG" matches a ".jpg"
                                // entry. The list entries must therefore be lowercase and include
                                // the dot.
                                if (filterList.Contains(loInfo.Extension.ToLower()))
                                {
                                    // The name match is a case-insensitive substring test. The
                                    // keyword "sea" matches "Seaside.jpg" at index 0, and an empty
                                    // keyword matches every name.
                                    if (loInfo.Name.ToLower().IndexOf(strKeyWord.ToLower()) >= 0)
                                    {
                                        base.Invoke(this.ALBIDelegate, new object[] { loInfo, thrdName });
                                    }
                                }
                            }

                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// 显示所有子级目录和符合条件的\搜索的文件
        /// <summary>
        /// Gets the dirctory and filer files from directory.
        /// 获取子级目录和文件
        /// </summary>
        /// <param name="htp">The parameters.</param>
        public void GetDirctoryAndFiterFilesFromDirectory(object htp)
        {
            // Walks the whole subtree of ht[0] and adds matching photo files from every level, but
            // never folders. It is used for every folder below the album root.
            try
            {
                Hashtable ht = htp as Hashtable;
                string strDirectoryPath = ht[0] as string;
                string strKeyWord = ht["KeyWord"] as string;
                List<string> fileExtensions = ht[2] as List<string>;
                FileSystemInfo[] fileInfos;
                DirectoryInfo dirinfo = null;
                try
                {
                    dirinfo = new DirectoryInfo(strDirectoryPath);
                    fileInfos = dirinfo.GetFileSystemInfos();
                }
                catch
                {
                    fileInfos = new FileSystemInfo[0];
                }
                // The name is captured once and compared with the token for every entry, here and
                // again before each add.
                string thrdName = Thread.CurrentThread.Name;
                for (int i = 0; i < fileInfos.Length; i++)
                {
                    // A stale token does not break the loop. The remaining entries are still
                    // enumerated but none of them is read or added.
                    if (thrdName == strThreadFlg && blnActiveWindow)
                    {
                        FileInfo loInfo = new FileInfo(fileInfos[i].FullName);
                        if ((loInfo.Attributes & FileAttributes.Hidden) == 0)
                        {
                            if ((fileInfos[i].Attributes & FileAttributes.Directory) != 0)
                            {
                                // Overwriting the shared ht[0] is safe because each call read its
                                // own path at entry.
                                ht[0] = fileInfos[i].FullName;
                                GetDirctoryAndFiterFilesFromDirectory(ht);
                            }
                            else
                            {
                                // Same lowercase-extension rule as the keyword walker.
                                if (thrdName == strThreadFlg && blnActiveWindow && fileExtensions.Contains(loInfo.Extension.ToLower()))
                                {
                                    // Comparing with > -1 is the same as >= 0. An empty keyword
                                    // matches every name.
                                    if (loInfo.Name.ToLower().IndexOf(strKeyWord.ToLower()) > -1)
                                    {
                                        base.Invoke(this.ALBIDelegate, new object[] { loInfo, thrdName });
                                    }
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

        /// <summary>
        /// Adds the A item in list view.
        /// 显示子级目录和文件的处理方法
        /// </summary>
        /// <param name="fileinfo">The file info.</param>
        /// <param name="strThreadName">Name of the string thread.</param>
        public void AddAItemInListView(FileInfo fileinfo, string strThreadName)
        {
            //如果不是同一个线程，或者窗口类不激活时，不再插入文件
            if (strThreadName != strThreadFlg || !blnActiveWindow)
            {
                // An item queued by an older listing, or one that arrives after the window was
                // made inactive, is dropped here on the UI thread. That covers items that were
                // already waiting in Invoke when the token changed.
                return;
            }
            DirectorySource entry = null;
            bool IsSuccess = false;
            ListViewItem entryLstvItem = null;
            try
            {
                //带有缓存的检查文件
                #region
                if (SystemInfo.htprinoDorFiles[fileinfo.FullName] != null)
                {
                    List<object> list = new List<object>();
                    list = SystemInfo.htprinoDorFiles[fileinfo.FullName] as List<object>;
                    entry = list[0] as DirectorySource;
                }
                else
                {
                    entry = new DirectorySource(fileinfo);
                    List<object> list = new List<object>();
                    list.Add(entry);
                    SystemInfo.htprinoDorFiles[fileinfo.FullName] = list;
                }
                #endregion
                entryLstvItem = new ListViewItem(entry.Name);
                // The image index equals the image count minus one after the add. For example, the
                // third image gives index 2, so the images and items must be added in the same
                // order.
                imagelist.Images.Add(entry.MiddleIcon);                          
                entryLstvItem.ImageIndex = imagelist.Images.Count - 1;

                // Tag always holds a TreeViewFolderData. The rest of this class casts Tag to it to
                // get the item's full path.
                entryLstvItem.Tag = new TreeViewFolderData(entry.FullName, true);
                entryLstvItem.ToolTipText = entry.Name;
                entryLstvItem.BackColor = Color.FromArgb(255, 255, 255);
                IsSuccess = true;
            }
            catch
            {
            }

            // An item is added only after its entry and icon have been built, so a failed entry
            // never leaves a half-made item.
            if (IsSuccess)
            {
                try
                {
                    // The lock is taken on the list view itself. Every add in this class already
                    // runs on the UI thread through Invoke.
                    Monitor.Enter(filelistView);   //进入thisy锁定状态
                    filelistView.Items.Add(entryLstvItem);
                    // The key is the normalized path. If that key already exists, Add throws after
                    // the item has been added to the list. The exception is swallowed and the map
                    // keeps the earlier item.
                    SystemInfo.htTableListViewItem.Add(Path.GetFullPath(fileinfo.FullName).TrimEnd('\\'), entryLstvItem);
                }
                catch
                {
                }
                finally
                {
                    // The lock is released in finally, so an exception from the add or the map
                    // does not leave the list view locked.
                    Monitor.Exit(filelistView);  //解除thisy锁定状态。
                }
            }
        }

        /// <summary>
        /// Adds the new item in list view.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="IsEdit">if set to <c>true</c> [is edit].</param>
        public void AddNewItemInListView(DirectorySource entry, bool IsEdit)
        {
            #region
            // Adds one entry made by the caller, clears any existing selection, and selects the
            // new item. Unlike AddAItemInListView, it does no token or active-window check.
            bool IsSuccess = false;
            ListViewItem entryLstvItem = null;
            {
                try
                {
                    entryLstvItem = new ListViewItem(entry.Name);
                    if (entry.IsDiretory)
                    {
                        imagelist.Images.Add(entry.MiddleIcon);
                    }
                    else
                    {
                        imagelist.Images.Add(entry.MiddleIcon);
                    }
                    entryLstvItem.ImageIndex = imagelist.Images.Count - 1;
                    entryLstvItem.Tag = new TreeViewFolderData(entry.FullName, true);
                    entryLstvItem.ToolTipText = entry.Name;
                    entryLstvItem.BackColor = Color.FromArgb(255, 255, 255);
                    #region 选中新建文件夹
                    // Deselects the other items first, so the new item is the only selection and
                    // Rename and Paste act on it.
                    foreach (ListViewItem lvitem in filelistView.SelectedItems)
                    {
                        lvitem.Selected = false;//先前的项取消选中
                    }
                    entryLstvItem.Selected = true;
                    entryLstvItem.EnsureVisible();
                    #endregion
                    IsSuccess = true;
                }
                catch
                {
                }
            }

            if (IsSuccess)
            {
                try
                {
                    Monitor.Enter(filelistView);   //进入thisy锁定状态
                    filelistView.Items.Add(entryLstvItem);
                    // The path is normalized the same way as in AddAItemInListView, so later
                    // lookups by delete or rename find this item.
                    SystemInfo.htTableListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd('\\'), entryLstvItem);
                    // radMenuNewFolder_Click passes true, so the new album's label opens for
                    // typing. Committing the edit goes through filelistView_AfterLabelEdit.
                    if (IsEdit)
                    {
                        entryLstvItem.BeginEdit();
                    }
                }
                catch
                {
                }
                finally
                {
                    Monitor.Exit(filelistView);  //解除thisy锁定状态。
                }
            }
            #endregion
        }

        /// <summary>
        /// Adds the new item.
        /// </summary>
        /// <param name="FullPath">The full path.</param>
        public void AddNewItem(string FullPath)
        {
            // Calls FileManager.Waiting on the path before the attributes are read.
            prinoDorBLL.FileManager.Waiting(FullPath);
            FileInfo fipath = new FileInfo(FullPath);
            // A new folder is listed only when it sits directly under the album root and the root
            // is the folder being shown. For example, with root "D:\Albums", "D:\Albums\Trip" is
            // added while the root is open, but "D:\Albums\Trip\Day1" is not.
            if (((fipath.Attributes & FileAttributes.Directory) != 0))   //文件夹
            {
                string folderPath = Path.GetDirectoryName(FullPath);
                if (!Constants.strModuleAlbumFullPath.TrimEnd('\\').Equals(folderPath.TrimEnd('\\')))
                {
                    return;
                }
                if (!folderPath.TrimEnd('\\').Equals(TreeManager.CurrentFolderPath.TrimEnd('\\')))
                {
                    return;
                }
            }
            else
            {
                //文件类型
                if (FullPath.IndexOf(Constants.strModuleAlbumFullPath.TrimEnd('\\')) < 0)
                {
                    return;
                }
                else
                {
                    if (SystemInfo.htPhotosExtensionNamelist.IndexOf(fipath.Extension.ToLower()) < 0)
                    {
                        return;
                    }
                }
            }
            DirectorySource entry = new DirectorySource(fipath);
            AddNewItemDelgete AddDelgete = new AddNewItemDelgete(AddNewItemInListView);
            try
            {
                // Marshals the add onto the UI thread with IsEdit false, so no label edit starts.
                // Errors, such as a disposed form, are swallowed.
                filelistView.Invoke(AddDelgete, new object[] { entry, false });
            }
            catch
            {
            }
        }

        #region
        /// <summary>
        /// Handles the DragEnter event of the filelistView control.
        /// </summary>
        private void filelistView_DragEnter(object sender, DragEventArgs e)
        {
            if (IsRenameinProcess)
            {
                return;
            }
            // Only file drops are accepted, and they always show the Copy effect.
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
        /// Handles the DragDrop event of the filelistView control.
        /// </summary>
        private void filelistView_DragDrop(object sender, DragEventArgs e)
        {
            if (IsRenameinProcess)
            {
                return;
            }
            // The file list is read here, on the UI thread, while the event's data object is still
            // valid. The copy itself then runs on a worker thread.
            string[] _Drop_files = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            try
            {
                // Screen coordinates are turned into client coordinates, because GetItemAt expects
                // client points.
                Point cp = filelistView.PointToClient(new Point(e.X, e.Y));
                Thread thrd = new Thread(new ParameterizedThreadStart(this.HandleDragDrop));
                thrd.IsBackground = true;
                Hashtable ht = new Hashtable();
                ht.Add(0, _Drop_files);
                ht.Add(1, cp);
                // The window handle goes to DoDragDropFiles on the worker thread, so the worker
                // does not have to read this.Handle itself.
                ht.Add(2, this.Handle);
                thrd.Start(ht);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null when no item is at the point. HandleDragDrop relies on that to reach its
        /// fallback.
        /// </summary>
        private ListViewItem GetItemAtPoint(Point p)
        {
            return filelistView.GetItemAt(p.X, p.Y);
        }

        /// <summary>
        /// Lets the drop worker ask the UI thread for the item under the drop point.
        /// </summary>
        private delegate ListViewItem GetItemAtDelgete(Point p);

        /// <summary>
        /// Lets worker threads run AfterCopyProcess on the UI thread.
        /// </summary>
        private delegate void AfterCopyDelegate(string[] _Drop_files, string fullpath);

        /// <summary>
        /// Runs on the UI thread after a copy into the folder being shown. It works out which new
        /// paths should appear, removes any existing items for them, and re-adds them through a
        /// worker.
        /// </summary>
        private void AfterCopyProcess(string[] _Drop_files, string fullpath)
        {
            List<string> AllFileList = new List<string>();
            string strAlbumFullPath = Constants.strModuleAlbumFullPath.TrimEnd('\\').ToLower();
            foreach (string oldfile in _Drop_files)
            {
                string FolderName = Path.GetFileName(oldfile);
                // Builds the destination path. For example, dropping "E:\Pics\Beach" into
                // "D:\Albums" gives "D:\Albums\Beach".
                string strNewPath = fullpath.TrimEnd('\\') + "\\" + FolderName;

                string strDic = Path.GetDirectoryName(strNewPath).TrimEnd('\\').ToLower();
                FileInfo info = new FileInfo(strNewPath);
                // At the album root only copied folders are listed, because the root shows albums.
                // Copied files are left out of the list there.
                if (strAlbumFullPath.Equals(strDic))
                {
                    //列表图片拷贝
                    if ((info.Attributes & FileAttributes.Directory) != 0)
                    {
                        AllFileList.Add(strNewPath);
                    }
                }
                else
                {
                    //单文件拷贝
                    if ((info.Attributes & FileAttributes.Directory) == 0)
                    {
                        //单图片拷贝
                        if (SystemInfo.htPhotosExtensionNamelist.Contains(info.Extension.ToLower()))
                        {
                            AllFileList.Add(strNewPath);
                        }
                    }
                    else
                    {
                        // A copied folder below the root is expanded: FileManager collects the
                        // matching photo files inside it into AllFileList.
                        _FileManager.GetAllFiterFilesFromDirectory(strNewPath, SystemInfo.htPhotosExtensionNamelist, AllFileList);
                    }
                }

            }
            // Removes items whose paths were just copied over, so items re-added for overwritten
            // files do not appear twice.
            foreach (string strCopyForPathName in AllFileList)
            {
                ListViewItem lvitem = SystemInfo.htTableListViewItem[Path.GetFullPath(strCopyForPathName).TrimEnd('\\')] as ListViewItem;
                if (lvitem != null)
                {
                    lvitem.Remove();
                    SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(strCopyForPathName).TrimEnd('\\'));
                }
            }
            try
            {
                // Re-adding happens on a new worker thread, which also starts a new token.
                CopyItemInListView(AllFileList.ToArray(), fullpath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the drag drop.
        /// </summary>
        /// <param name="ob">The ob.</param>
        private void HandleDragDrop(object ob)
        {
            // Runs on a worker thread. It copies the dropped files into the folder under the drop
            // point, or into the folder being shown, and refreshes the list only in the second
            // case.
            Hashtable ht = ob as Hashtable;
            string[] _Drop_files = ht[0] as string[];
            Point _Drop_p = (Point)ht[1];
            IntPtr Hwd = ((IntPtr)ht[2]);
            if (_Drop_files == null)
            {
                return;
            }
            try
            {
                GetItemAtDelgete GetDelgete = new GetItemAtDelgete(GetItemAtPoint);
                // GetItemAt must run on the UI thread, so the lookup goes through Invoke.
                ListViewItem item = (ListViewItem)filelistView.Invoke(GetDelgete, new object[] { _Drop_p });
                // A drop on empty space gives a null item, and this cast throws. The catch below
                // then copies into the folder being shown.
                TreeViewFolderData tvFolderData = (TreeViewFolderData)item.Tag;
                string targetPath = tvFolderData.FullPath;
                FileInfo finfo = new FileInfo(targetPath);
                // A drop onto a file copies into the folder being shown and then refreshes the
                // list, because the new files belong to the listed folder.
                if ((finfo.Attributes & FileAttributes.Directory) == 0)  //非文件夹
                {
                    targetPath = TreeManager.CurrentFolderPath;
                    _ListViewManager.DoDragDropFiles(targetPath, _Drop_files, Hwd);
                    AfterCopyDelegate CopyDelgete = new AfterCopyDelegate(AfterCopyProcess);
                    try
                    {
                        Invoke(CopyDelgete, new object[] { _Drop_files, targetPath });
                    }
                    catch
                    {
                    }
                    return;
                }
                // A drop onto a folder item copies into that folder. The current list is left
                // unchanged because the folder's item is already shown.
                _ListViewManager.DoDragDropFiles(targetPath, _Drop_files, Hwd);
            }
            catch
            {
                // Fallback for a drop on empty space or any other failure: the files are copied
                // into TreeManager.CurrentFolderPath and the list is refreshed.
                string targetPath = TreeManager.CurrentFolderPath;
                _ListViewManager.DoDragDropFiles(targetPath, _Drop_files, Hwd);
                AfterCopyDelegate CopyDelgete = new AfterCopyDelegate(AfterCopyProcess);
                try
                {
                    Invoke(CopyDelgete, new object[] { _Drop_files, targetPath });
                }
                catch
                {
                }
            }
            finally
            {
                // This clears only the local copy of the array, not the field with the same name.
                _Drop_files = null;
            }
        }
        #endregion

        #region

        /// <summary>
        /// Copies the item in list view.
        /// </summary>
        /// <param name="AllFileList">All file list.</param>
        /// <param name="fullpath">The fullpath.</param>
        private void CopyItemInListView(string[] AllFileList, string fullpath)
        {
            // A new token also stops any listing or search that is still running. Its remaining
            // items are dropped in favour of the copied ones.
            strThreadFlg = Guid.NewGuid().ToString();
            Thread thrd = new Thread(AddItemInListView);
            thrd.IsBackground = true;
            thrd.Name = strThreadFlg;
            Hashtable ht = new Hashtable();
            ht.Add(0, AllFileList);
            ht.Add(1, fullpath);
            SearchThread pt = new SearchThread();
            pt.name = thrd.Name;
            pt.thrd = thrd;
            pt.state = SearchThreadState._Executing;
            thrdList.AddItem(pt);
            thrd.Start(ht);
        }

        /// <summary>
        /// Adds the item in list view.
        /// </summary>
        /// <param name="o">The o.</param>
        private void AddItemInListView(object o)
        {
            // Adds each copied path that still exists, one Invoke per file. Paths that have
            // disappeared are skipped.
            Hashtable ht = (Hashtable)o;
            string[] AllFileList = (string[])ht[0];
            string fullpath = (string)ht[1];
            // The thread's name is the current token, so AddAItemInListView accepts these items
            // unless another listing starts first.
            string thrdName = Thread.CurrentThread.Name;
            foreach (string tempFile in AllFileList)
            {
                if (FileManager.FileExists(tempFile))
                {
                    try
                    {
                        FileInfo loInfo = new FileInfo(tempFile);
                        base.Invoke(this.ALBIDelegate, new object[] { loInfo, thrdName });
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// Handles the ItemDrag event of the filelistView control.
        /// </summary>
        private void filelistView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Only left-button drags are passed to ListViewManager to start a drag.
            if (e.Button == MouseButtons.Left)
            {
                _ListViewManager.DoItemDrag(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Removes the deleted items.
        /// </summary>
        public void RemoveDeletedItems(string FullPath)
        {
            // Called by the file watcher when a file is deleted. It runs CutRefresh on the UI
            // thread, and a failing Invoke is swallowed.
            try
            {
                AfterCutRefresh DelFile = new AfterCutRefresh(this.CutRefresh);
                this.filelistView.Invoke(DelFile, new object[] { FullPath });
            }
            catch
            {
            }
        }
        /// <summary>
        /// Lets worker threads run CutRefresh on the UI thread.
        /// </summary>
        private delegate void AfterCutRefresh(string FullPath);
        private void CutRefresh(string FullPath)
        {
            // The item is removed only when the path no longer exists, so a delete event for a
            // path that has been created again leaves its item in place.
            if (!FileManager.FileExists(FullPath))
            {
                // The lookup uses the same normalized key as the adds. For example,
                // "D:\Albums\a.jpg\" becomes "D:\Albums\a.jpg".
                ListViewItem item = SystemInfo.htTableListViewItem[Path.GetFullPath(FullPath).TrimEnd('\\')] as ListViewItem;
                if (item != null)
                {
                    item.Remove();
                    SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(FullPath).TrimEnd('\\'));
                }
            }
        }

        /// <summary>
        /// Fulls the path execute.
        /// </summary>
        private void FullPathExecute(string fullPath)
        {
            #region //额外操作, 虚拟不实际存在的文件的不执行
            // Paths that do not exist on disk are ignored.
            if (!FileManager.FileExists(fullPath))
            {
                return;
            }
            #endregion
            FileInfo info = new FileInfo(fullPath);
            // For a folder, the shared current path is set and the matching tree node is selected
            // and expanded. The list is not rebound here, only the tree selection changes.
            if ((info.Attributes & FileAttributes.Directory) != 0)
            {
                _FileManager.FilePathList.Clear();
                TreeManager.CurrentFolderPath = fullPath;
                RadTreeView radTreeView = (RadTreeView)base.Tag;
                // Gets the ancestor paths from the album root down to fullPath and selects the
                // node of each one in turn, so the last match found becomes the tree's selection.
                List<string> lstPaths = FileManager.GetAllParentFullPath(Constants.strModuleAlbumFullPath, fullPath);
                foreach (string tempPath in lstPaths)
                {
                    string strNodName = SystemInfo.ModulePathToNodeName(tempPath, NavigationItem._MyAlbums);
                    // Node names are built from the path with ModulePathToNodeName and searched
                    // through the whole tree. A node is accepted only if its attached folder
                    // equals the path after normalization.
                    RadTreeNode[] nodes = radTreeView.Nodes.Find(strNodName, true);
                    if (nodes != null && nodes.Length > 0)
                    {
                        foreach (RadTreeNode tempTreeNode in nodes)
                        {
                            if (tempTreeNode.Tag != null)
                            {
                                TreeNodObjAttach nodObjAttach = (TreeNodObjAttach)tempTreeNode.Tag;
                                if (Path.GetFullPath(tempPath).TrimEnd('\\') == Path.GetFullPath(nodObjAttach.FolderFullPath).TrimEnd('\\'))
                                {
                                    radTreeView.SelectedNode = tempTreeNode;
                                    radTreeView.SelectedNode.Selected = true;
                                    tempTreeNode.Expand();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //打开图片文件
                Process p = new Process();
                // Opens the file with its shell association. A Win32Exception, for example one
                // thrown when no program is associated, shows the Open With dialog through
                // rundll32 instead, and a second failure is ignored.
                p.StartInfo = new ProcessStartInfo(info.FullName);
                try
                {
                    p.Start();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    try { System.Diagnostics.Process.Start("rundll32.exe", "shell32,OpenAs_RunDLL " + fullPath); } catch (System.ComponentModel.Win32Exception) { }
                }
                // Disposing the Process object frees only its handle and does not close the
                // program that was started.
                p.Dispose();
            }
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the filelistView control.
        /// </summary>
        private void filelistView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Records the focused item's path for the slide show and reports it through
            // MyItemClicked, or reports FilePath when nothing has focus. It then rebuilds
            // FileManager's path list from the selection.
            try
            {
                if (filelistView.FocusedItem != null)
                {
                    TreeViewFolderData tvFolderData = filelistView.FocusedItem.Tag as TreeViewFolderData;
                    frmSildeShowMain.strRecordpath = tvFolderData.FullPath;
                    MyItemClicked(tvFolderData.FullPath);
                }
                if (filelistView.FocusedItem != null)
                {
                    TreeViewFolderData tvFolderData = filelistView.FocusedItem.Tag as TreeViewFolderData;
                    MyItemClicked(tvFolderData.FullPath);
                }
                else
                {
                    MyItemClicked(FilePath);
                }
                // _FileManager.FilePathList follows SelectedItems in order. Rename, paste and
                // new-folder code use its count as an index into SelectedItems, so the two must
                // stay in step.
                _FileManager.FilePathList.Clear();
                foreach (ListViewItem item in filelistView.SelectedItems)
                {

                    TreeViewFolderData tvFolderData = (TreeViewFolderData)item.Tag;
                    string targetPath = tvFolderData.FullPath;
                    _FileManager.FilePathList.Add(targetPath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the SizeChanged event of the filelistView control.
        /// </summary>
        private void filelistView_SizeChanged(object sender, EventArgs e)
        {
            // The designer sizes the form 249 pixels high. Anything taller than 251 pixels
            // switches to the inner background, and anything else uses the list background.
            if (this.Height > 251)
            {
                filelistView.BackgroundImage = global::prinoDor.Albums.Properties.Resources.Innerbac;
            }
            else
            {
                filelistView.BackgroundImage = global::prinoDor.Albums.Properties.Resources.bg_Listview;
            }
        }

        /// <summary>
        /// Inits the content menu.
        /// </summary>
        public void InitContentMenu()
        {
            // Called once from the constructor. The texts come from the resource manager for the
            // current culture, and each Click handler is attached here.
            myGridViewMenu.radMenuNewFolder.Text = SystemInfo.MyResManager.GetString("radMenuAddAlbum_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuNewFolder.Click += new EventHandler(radMenuNewFolder_Click);
            myGridViewMenu.radMenuRename.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            myGridViewMenu.radMenuRename.Text = SystemInfo.MyResManager.GetString("radMenuRename_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuDelete.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCut.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCopy.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuPaste.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            myGridViewMenu.radMenuRename.Click += new EventHandler(radMenuRename_Click);
            myGridViewMenu.radMenuDelete.Click += new EventHandler(radMenuDelete_Click);
            myGridViewMenu.radMenuCut.Click += new EventHandler(radMenuCut_Click);
            myGridViewMenu.radMenuCopy.Click += new EventHandler(radMenuCopy_Click);
            myGridViewMenu.radMenuPaste.Click += new EventHandler(radMenuPaste_Click);
            myGridViewMenu.radMenuRefresh.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuRefresh.Click += new EventHandler(radMenuRefresh_Click);
        }

        /// <summary>
        /// Handles the Click event of the radMenuPaste control.
        /// </summary>
        private void radMenuPaste_Click(object sender, EventArgs e)
        {
            string fullpath = string.Empty;
            // An empty clipboard returns null, so a blank DataObject stands in for it and the
            // FileDrop test fails.
            IDataObject iData = Clipboard.GetDataObject() ?? new DataObject();
            if (iData.GetDataPresent(DataFormats.FileDrop))
            {
                // The shell clipboard format "Preferred DropEffect" is read as a stream, and its
                // first byte is passed to PasteFiles as the drop effect of the earlier copy or
                // cut.
                MemoryStream dropEffects = (MemoryStream)iData.GetData("Preferred DropEffect", true);
                int dropEffect = dropEffects.ReadByte();
                string[] files = (string[])iData.GetData(DataFormats.FileDrop);
                #region
                try
                {
                    // The paste runs on a worker thread with the files, the effect and the window
                    // handle, so the menu click returns at once.
                    Thread thrd = new Thread(new ParameterizedThreadStart(this.HandlePaste));
                    thrd.IsBackground = true;
                    Hashtable ht = new Hashtable();
                    ht.Add(0, files);
                    ht.Add(1, dropEffect);
                    ht.Add(2, this.Handle);
                    thrd.Start(ht);
                }
                catch
                {
                }
                #endregion
            }

        }

        private delegate ListViewItem GetItemByIndexDelgete(int index);

        /// <summary>
        /// Runs on the UI thread through Invoke. The index comes from FileManager's path list,
        /// which mirrors the selection.
        /// </summary>
        private ListViewItem GetItemByIndex(int index)
        {
            return filelistView.SelectedItems[index];
        }

        /// <summary>
        /// Handles the paste.
        /// </summary>
        /// <param name="ob">The ob.</param>
        private void HandlePaste(object ob)
        {
            // Runs on a worker thread. It pastes into the last selected item when that item is a
            // folder, or into the folder being shown otherwise, and refreshes the list only in the
            // second case.
            string targetPath = string.Empty;
            Hashtable ht = ob as Hashtable;
            string[] copyFromPath = ht[0] as string[];
            int intDropEffect = (int)ht[1];
            IntPtr Hwd = ((IntPtr)ht[2]);
            if (copyFromPath == null)
            {
                return;
            }
            try
            {
                #region
                // With three selected items the index is 2, so the target is SelectedItems[2], the
                // last one selected.
                if (_FileManager.FilePathList.Count > 0)
                {
                    int index = _FileManager.FilePathList.Count - 1;
                    GetItemByIndexDelgete GetDelgete = new GetItemByIndexDelgete(GetItemByIndex);
                    TreeViewFolderData tvFolderData = (TreeViewFolderData)(filelistView.Invoke(GetDelgete, new object[] { index }) as ListViewItem).Tag;
                    targetPath = tvFolderData.FullPath;
                    targetPath = Path.GetFullPath(targetPath.TrimEnd('\\'));
                    FileInfo finfo = new FileInfo(targetPath);
                    // When pasting into a selected folder, the list is not refreshed, because that
                    // folder's item is already shown.
                    if ((finfo.Attributes & FileAttributes.Directory) != 0)  //文件夹
                    {
                        _FileManager.PasteFiles(targetPath, copyFromPath, intDropEffect, Hwd);
                    }
                    else
                    {
                        //非文件夹，必须是选中文件夹时才可以再文件中粘贴文件
                        targetPath = TreeManager.CurrentFolderPath;
                        // A file selected as the target falls back to the folder being shown. The
                        // pasted items are then re-added through AfterCopyProcess.
                        _FileManager.PasteFiles(targetPath, copyFromPath, intDropEffect, Hwd);
                        AfterCopyDelegate CopyDelgete = new AfterCopyDelegate(AfterCopyProcess);
                        try
                        {
                            Invoke(CopyDelgete, new object[] { copyFromPath, targetPath });
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // With nothing selected, the paste goes into the folder being shown and the
                    // list is refreshed the same way.
                    targetPath = TreeManager.CurrentFolderPath;
                    _FileManager.PasteFiles(targetPath, copyFromPath, intDropEffect, Hwd);
                    AfterCopyDelegate CopyDelgete = new AfterCopyDelegate(AfterCopyProcess);
                    try
                    {
                        Invoke(CopyDelgete, new object[] { copyFromPath, targetPath });
                    }
                    catch
                    {
                    }
                }
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the Click event of the radMenuRefresh control.
        /// </summary>
        private void radMenuRefresh_Click(object sender, EventArgs e)
        {
            // Relists the folder being shown with no keyword, which also starts a new token.
            BindEntriesToListView(TreeManager.CurrentFolderPath, "", false);
        }

        /// <summary>
        /// Handles the Click event of the radMenuCopy control.
        /// </summary>
        private void radMenuCopy_Click(object sender, EventArgs e)
        {
            // FileManager copies the paths in its FilePathList, which this form fills from the
            // selection.
            _FileManager.CopyFileToClipboard();
        }

        /// <summary>
        /// Handles the Click event of the radMenuCut control.
        /// </summary>
        private void radMenuCut_Click(object sender, EventArgs e)
        {
            // Cuts the paths in FileManager's FilePathList, the same list the copy uses.
            _FileManager.CutFileToClipboard();
        }

        /// <summary>
        /// Handles the Click event of the radMenuDelete control.
        /// </summary>
        private void radMenuDelete_Click(object sender, EventArgs e)
        {
            // Uses the same delete as the Delete key.
            DoDelete();
        }

        /// <summary>
        /// Does the delete.
        /// </summary>
        private void DoDelete()
        {
            try
            {
                // FileManager deletes the paths in its list. Afterwards, only the selected items
                // whose files are really gone are removed from the list and the map, so items
                // whose delete failed or was cancelled stay.
                _FileManager.DeleteFiles();
                foreach (ListViewItem item in filelistView.SelectedItems)
                {
                    TreeViewFolderData tvFolderData = (TreeViewFolderData)item.Tag;
                    string targetPath = tvFolderData.FullPath;
                    if (!FileManager.FileExists(targetPath))
                    {
                        item.Remove();
                        SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(targetPath).TrimEnd('\\'));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles the MouseUp event of the filelistView control.
        /// </summary>
        private void filelistView_MouseUp(object sender, MouseEventArgs e)
        {
            // On right-button release the menu state is refreshed first and the menu is then shown
            // at the screen point of the click.
            if (e.Button == MouseButtons.Right)
            {
                SetContentMenu();
                Point p = (sender as Control).PointToScreen(e.Location);
                myGridViewMenu.radGridViewMenu.Show(p.X, p.Y);
            }
        }

        /// <summary>
        /// Sets the content menu.
        /// </summary>
        private void SetContentMenu()
        {
            // Delete, Copy, Cut and Rename need at least one selected item.
            if (filelistView.Items.Count == 0 || filelistView.SelectedItems.Count == 0)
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

            // Paste is disabled when the clipboard holds no file list.
            IDataObject iData = Clipboard.GetDataObject() ?? new DataObject();
            if (!(iData.GetDataPresent(DataFormats.FileDrop)))
            {//剪切板为空时
                myGridViewMenu.radMenuPaste.Enabled = false;
            }
            else
            {
                #region
                // This is the form's own FilePathList field, not _FileManager.FilePathList. When
                // its first path is a file, Paste is disabled.
                if (FilePathList != null && FilePathList.Count > 0)
                {//判断文件是否为文件夹
                    FileInfo fileinfo = new FileInfo(FilePathList[0].ToString());
                    if ((fileinfo.Attributes & FileAttributes.Directory) == 0)
                    {
                        myGridViewMenu.radMenuPaste.Enabled = false;
                    }
                    else
                    {
                        myGridViewMenu.radMenuPaste.Enabled = true;
                        try
                        {
                            MemoryStream dropEffects = (MemoryStream)iData.GetData("Preferred DropEffect", true);
                            int dropEffect = dropEffects.ReadByte();
                        }
                        catch
                        {
                            myGridViewMenu.radMenuPaste.Enabled = false;
                        }
                    }
                }
                else if (iData.GetDataPresent(DataFormats.FileDrop))
                {
                    myGridViewMenu.radMenuPaste.Enabled = true;
                    // Paste stays enabled only if the "Preferred DropEffect" stream can be read,
                    // which radMenuPaste_Click also needs. File lists without that format disable
                    // it.
                    try
                    {
                        MemoryStream dropEffects = (MemoryStream)iData.GetData("Preferred DropEffect", true);
                        int dropEffect = dropEffects.ReadByte();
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
                #endregion
            }

            // The New Album item is shown only when the folder being shown is the album root,
            // matching AddNewItem's rule that new folders are listed only there.
            RadTreeView radTreeView = (RadTreeView)base.Tag;
            RadTreeNode albumsTreeNode = TreeManager.GetCurrentModuleNodeByName(radTreeView, "radNodMyAlbums");
            if (albumsTreeNode != null)
            {
                TreeNodObjAttach nodObjAttach = (TreeNodObjAttach)albumsTreeNode.Tag;
                string strUserPath = Path.GetFullPath(nodObjAttach.FolderFullPath).TrimEnd('\\');
                if (strUserPath.Equals(Path.GetFullPath(TreeManager.CurrentFolderPath.TrimEnd('\\'))))
                {
                    myGridViewMenu.radMenuNewFolder.Visibility = Telerik.WinControls.ElementVisibility.Visible;
                }
                else
                {
                    myGridViewMenu.radMenuNewFolder.Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
                }
            }
        }

        //后退
        public void GoBack()
        {
            // Uses the shared history when it can go back. Otherwise it uses the parent of the
            // current folder, as long as the current folder contains the album root path.
            string fileFullPath = string.Empty;
            if (frmAlbumsViewDetails.uAlbumsHistoryManager.CanGoBack)
            {
                fileFullPath = frmAlbumsViewDetails.uAlbumsHistoryManager.Back_Folder();
            }
            else if (TreeManager.CurrentFolderPath.Contains(Constants.strModuleAlbumFullPath))
            {
                fileFullPath = Path.GetFullPath(Path.GetDirectoryName(TreeManager.CurrentFolderPath).TrimEnd('\\'));
            }
            // Navigates only if the target is at least as long as the normalized root. For
            // example, with root "D:\Albums" (9 characters), going back from "D:\Albums\Trip"
            // gives "D:\Albums" (9) and is allowed. An empty target has length 0 and is refused.
            if (Path.GetFullPath(Constants.strModuleAlbumFullPath.TrimEnd('\\')).Length <= fileFullPath.Length)
            {
                FullPathExecute(fileFullPath);
            }
        }

        //前进
        public void GoForward()
        {
            // Moves forward only when the shared history allows it, and opens the returned path
            // through FullPathExecute.
            if (frmAlbumsViewDetails.uAlbumsHistoryManager.CanGoForward)
            {
                string fileFullPath = frmAlbumsViewDetails.uAlbumsHistoryManager.Forward_Folder();
                FullPathExecute(fileFullPath);
            }
        }

        public void radMenuNewFolderFromSelection_Click(object sender, EventArgs e)
        {
            // After the new folder is created, the list is bound to the last entry of
            // FileManager's path list. That list must not be empty, or the indexer throws.
            _FileManager.CreateNewFolderFromSelection(SystemInfo.htNewFolderName["UntitledAlbum"] as string);
            BindEntriesToListView(_FileManager.FilePathList[_FileManager.FilePathList.Count - 1].ToString(), "", false);
        }

        public void radMenuNewFolder_Click(object sender, EventArgs e)
        {
            // GetLastNameInDirectory gets the folder's name from the current folder and the
            // "UntitledAlbum" entry of htNewFolderName.
            string strNewDirName = _FileManager.GetLastNameInDirectory(TreeManager.CurrentFolderPath, SystemInfo.htNewFolderName["UntitledAlbum"] as string);
            _FileManager.CreateNewFolder(TreeManager.CurrentFolderPath, strNewDirName);

            string FullPath = TreeManager.CurrentFolderPath.TrimEnd('\\') + "\\" + strNewDirName;
            FileSystemInfo fileinfo = null;
            try
            {
                // DirectoryInfo does not check that the folder exists. The catch covers only an
                // invalid path, which leaves fileinfo null and ends the method.
                fileinfo = new DirectoryInfo(FullPath);
            }
            catch
            {
 
            }

            if (fileinfo == null)
            {
                return;
            }
            DirectorySource entry = new DirectorySource(fileinfo);

            // Adds the item directly, with the label open for naming, instead of relisting the
            // folder.
            AddNewItemInListView(entry, true);
        }

        private void frmAlbumsViewThumbNails_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Running workers are cleared only while some are in progress. Any error during
                // closing is swallowed.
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

        #region
        /// 右键---重命名
        /// <summary>
        /// Handles the Click event of the radMenuRename control.
        /// </summary>
        private void radMenuRename_Click(object sender, EventArgs e)
        {
            // Edits the last selected item. Its index comes from FileManager's path list, which
            // mirrors SelectedItems.
            if (_FileManager.FilePathList.Count == 0)
            {
                return;
            }
            filelistView.SelectedItems[_FileManager.FilePathList.Count - 1].BeginEdit();
        }

        /// <summary>
        /// Handles the AfterLabelEdit event of the filelistView control.
        /// </summary>
        private void filelistView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null label means the edit ended without a new name. A null or empty label cancels
            // the edit, so an item cannot be given an empty name.
            if (string.IsNullOrEmpty(e.Label))
            {
                e.CancelEdit = true;
                return;
            }
            ListViewItem item = filelistView.Items[e.Item];
            if (item != null)
            {
                string newFileName = e.Label;
                TreeViewFolderData tvFolderData = (TreeViewFolderData)item.Tag;
                string oldFileFullPath = tvFolderData.FullPath;
                // Builds the new path from the old folder and the typed name. For example,
                // "D:\Albums\a.jpg" renamed to "b" gives "D:\Albums\b". Adding the old extension
                // is left to the rename handlers.
                string newFileFullPath = Path.GetDirectoryName(oldFileFullPath).TrimEnd('\\') + "\\" + newFileName;
                // FileRename also receives the event arguments. A false result cancels the edit,
                // so the label returns to the old name.
                if (!_FileManager.FileRename(oldFileFullPath, newFileFullPath, e))
                {
                    e.CancelEdit = true;
                }
            }
        }

        private void ExecuteRefresh(string OldFileFullPath, string NewFileFullPath)
        {
            // Paths that differ only in case count as unchanged, so nothing is updated.
            if (OldFileFullPath.ToLower().Equals(NewFileFullPath.ToLower()))
            {
                return;
            }
            string newFileName = Path.GetFileName(NewFileFullPath); //新文件名
            string oldExt = new FileInfo(OldFileFullPath).Extension; //旧文件扩展名
            string newExt = new FileInfo(NewFileFullPath).Extension; //新文件扩展名
            // A new name without an extension keeps the old one. For example, renaming "a.jpg" to
            // "b" gives "b.jpg".
            if (newExt.Length == 0)
            {
                newFileName = newFileName + oldExt;
            }
            string newFilePath = Path.GetDirectoryName(OldFileFullPath.TrimEnd('\\')) + "\\" + newFileName;
            //更新
            ListViewItem lvitem = SystemInfo.htTableListViewItem[Path.GetFullPath(OldFileFullPath).TrimEnd('\\')] as ListViewItem;
            lvitem.Text = newFileName;
            lvitem.Tag = new TreeViewFolderData(newFilePath, false);
            // After a rename, FileManager's list holds only the renamed path.
            _FileManager.FilePathList.Clear();
            _FileManager.FilePathList.Add(newFilePath);
            // The map is rekeyed from the old normalized path to the new one, so later lookups by
            // the new path find this item.
            SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(OldFileFullPath).TrimEnd('\\'));
            SystemInfo.htTableListViewItem.Add(Path.GetFullPath(newFilePath).TrimEnd('\\'), lvitem);
        }

        private delegate void RefreshFileRenameDelegate(string OldFileFullPath, string NewFileFullPath);
        /// <summary>
        /// Called by the file watcher with the old and new paths. It runs ExecuteRefresh on the UI
        /// thread and swallows any failure.
        /// </summary>
        public void RefreshFileRename(string OldFileFullPath, string NewFileFullPath)
        {
            try
            {
                RefreshFileRenameDelegate RefreshDelegate = new RefreshFileRenameDelegate(ExecuteRefresh);
                this.filelistView.Invoke(RefreshDelegate, new object[] { OldFileFullPath, NewFileFullPath });
            }
            catch
            {
 
            }
        }

        /// <summary>
        /// Handles the EventFileRename event of the _FileManager control.
        /// </summary>
        /// <param name="e">The <see cref="prinoDor.prinoDorBLL.FileRenameEventArgs"/> instance containing the event data.</param>
        private void _FileManager_EventFileRename(FileRenameEventArgs e)
        {
            // Works out the final path the same way ExecuteRefresh does, adding the old extension
            // when the typed name has none.
            string newFileName = Path.GetFileName(e.NewFileFullPath); //新文件名
            string oldExt = new FileInfo(e.OldFileFullPath).Extension; //旧文件扩展名
            string newExt = new FileInfo(e.NewFileFullPath).Extension; //新文件扩展名
            if (newExt.Length == 0)
            {
                newFileName = newFileName + oldExt;
            }
            string newFilePath = Path.GetDirectoryName(e.OldFileFullPath.TrimEnd('\\')) + "\\" + newFileName;
            // If the map already holds an item for the final path, the list already has one for
            // the renamed file. The label edit is then cancelled and the selected item being
            // edited is removed, so only one item shows that path.
            ListViewItem lvitem = SystemInfo.htTableListViewItem[Path.GetFullPath(newFilePath).TrimEnd('\\')] as ListViewItem;
            // The selection count must cover FileManager's count before that count can index
            // SelectedItems.
            if ((filelistView.SelectedItems != null) && (_FileManager.FilePathList.Count > 0 && filelistView.SelectedItems.Count >= _FileManager.FilePathList.Count) && (lvitem != null))
            {
                e.LEEventArgs.CancelEdit = true;
                ListViewItem Lvitemp = filelistView.SelectedItems[_FileManager.FilePathList.Count - 1];
                Lvitemp.Remove();
            }
        }
        /// <summary>
        /// Handles the BeforeLabelEdit event of the filelistView control.
        /// </summary>
        private void filelistView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A negative item index cancels the edit before it starts.
            if (e.Item < 0)
            {
                e.CancelEdit = true;
            }
        }
        #endregion

        private void LoadPath()
        {
            // Collects the path of every item, keyed 0, 1, 2 and so on in list order.
            Hashtable htRecive = new Hashtable();
            foreach (ListViewItem item in this.filelistView.Items)
            {
                htRecive.Add(htRecive.Count, ((TreeViewFolderData)item.Tag).FullPath);
            }
            // The shared table is replaced only when the list has items, and the first selected
            // item is reported to subscribers.
            if (htRecive.Count > 0)
            {
                PhotoAlbumViewerElement.hashPath = htRecive;
                if (MyItemClicked != null)
                {
                    if (filelistView.SelectedItems.Count > 0)
                    {
                        MyItemClicked(((TreeViewFolderData)filelistView.SelectedItems[0].Tag).FullPath);
                    }
                }
            }
        }

        public void PhotoLoadPath_Click(object sender, EventArgs e)
        {
            LoadPath();
        }

        private void filelistView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A right-button double click does nothing. Otherwise the first selected item is
            // opened, which is either a folder to navigate to or a file to launch.
            if (e.Button == MouseButtons.Right)
            {
                return;
            }
            if (filelistView.SelectedItems.Count == 0)
            {
                return;
            }
            TreeViewFolderData tvFolderData = filelistView.SelectedItems[0].Tag as TreeViewFolderData;
            if (tvFolderData == null)
            {
                return;
            }
            FullPathExecute(tvFolderData.FullPath);
        }

        private void frmAlbumsViewThumbNails_FormClosed(object sender, FormClosedEventArgs e)
        {
            //清除listview中的图片信息
            filelistView.Items.Clear();
        }

        private void filelistView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                // Rename is turned off for multiple selections, because it edits a single label.
                // SetContentMenu also turns it off when nothing is selected.
                if (filelistView.SelectedItems.Count > 1)
                {
                    myGridViewMenu.radMenuRename.Enabled = false;
                }
                else 
                {
                    myGridViewMenu.radMenuRename.Enabled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handles file watcher events: deletes remove items and renames rekey them. Every other
        /// operation type is ignored here.
        /// </summary>
        private void OnFileChanged(FileOperationType OperationType, string strFullName, string strOldFullPath)
        {
            switch (OperationType)
            {
                case FileOperationType.Delete:
                    try
                    {
                        RemoveDeletedItems(strFullName);
                    }
                    catch
                    {

                    }
                    break;
                case FileOperationType.Rename:
                    try
                    {
                        // The watcher passes the old path as strOldFullPath and the new path as
                        // strFullName, so the arguments change order here.
                        RefreshFileRename(strOldFullPath, strFullName);
                    }
                    catch
                    {

                    }
                    break;
                default:
                    break;

            }
        }

        private void filelistView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // On right-button press, Delete is enabled whenever the list has items.
                // SetContentMenu then sets it again from the selection on release.
                myGridViewMenu.radMenuDelete.Enabled = filelistView.Items != null && filelistView.Items.Count > 0;
            }
        }

        public void ChangeLanguageText()
        {
            // Reloads only the menu texts for the current culture and attaches no handlers, so it
            // can be called on every language change.
            myGridViewMenu.radMenuNewFolder.Text = SystemInfo.MyResManager.GetString("radMenuAddAlbum_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuRename.Text = SystemInfo.MyResManager.GetString("radMenuRename_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
        }

        private void filelistView_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete runs only when something is selected, and uses the same path as the menu
            // item.
            if (e.KeyCode == Keys.Delete)
            {
                if (filelistView.SelectedItems.Count > 0)
                {
                    DoDelete();
                }
            }
        }

        /// <summary>
        /// Used by AddNewItem to run AddNewItemInListView on the UI thread.
        /// </summary>
        public delegate void AddNewItemDelgete(DirectorySource entry, bool IsEdit);

        /// <summary>
        /// Matches AddAItemInListView, so worker threads can pass a file and their token through
        /// Invoke.
        /// </summary>
        private delegate void AddTreeListViewItemDelegate(FileInfo entry, string strThreadName);

        /// <summary>
        /// Lets BindEntriesToListView clear the items through Invoke.
        /// </summary>
        private delegate void FileTreeListBind();

    }
}
