/*
 * Shows the subfolders and video files of one folder as large icons in a list view, and lets the
 * user open, rename, delete, cut, copy, paste and drag them. Each listing runs on a background
 * thread started by BindEntriesToListView. Every scan gets a fresh GUID in strThreadFlg, which
 * also becomes the thread's name. Workers and the UI-side add method compare the two and drop the
 * results of any older scan. Items are created on the UI thread through Invoke and registered in
 * the shared SystemInfo.htTableListViewItem, keyed by full path without a trailing backslash,
 * which the rename, delete, drop and paste handlers use to find them. The current selection is
 * mirrored into _FileManager.FilePathList, which the clipboard, rename and paste code reads.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using prinoDor.Utility;
using prinoDor.Entities;
using System.Threading;
using System.Diagnostics;
using Telerik.WinControls.UI;
using prinoDor.prinoDorBLL;
using Telerik.WinControls;
using System.Security.Permissions;
using prinoDor.Libraries;
using prinoDor.Video.Properties;
using global::prinoDorBLL;
using IOPath = System.IO.Path;

namespace prinoDor.Video
{
    /// <summary>
    /// Hosted form whose list view is the only content. The constructor taking a TreeNodObjAttach
    /// prepares the managers, the menu and the add delegate; the parameterless one only builds the
    /// controls.
    /// </summary>
    public class frmVideoViewThumbNails:ShapedForm
    {
        #region Define Events
        //Refresh when add or paste the item in listview
        public delegate void AddNewItemDelgete(prinoDor.Utility.DirectorySource entry, bool IsEdit);
        /// <summary>
        /// Each private delegate below matches one private method of this form, so background
        /// threads can run that method on the UI thread through Control.Invoke.
        /// </summary>
        private delegate void FileTreeListBind();
        private delegate void AddTreeListViewItemDelegate(System.IO.FileInfo entry, string strThreadName);
        private delegate void AfterCutRefresh(string FullPath);
        private delegate ListViewItem GetItemAtDelgete(System.Drawing.Point p);
        private delegate void AfterCopyDelegate(string[] _Drop_files, string fullpath);
        private delegate ListViewItem GetItemByIndexDelgete(int index);
        private delegate void RefreshFileRenameDelegate(string OldFileFullPath, string NewFileFullPath);
        #endregion

        #region Variables
        /// <summary>
        /// Folder received from the tree node in the constructor and listed on Load; several
        /// methods declare a local of the same name that hides it.
        /// </summary>
        private string FilePath = "";

        private string[] _Drop_files;
        System.Drawing.Point _Drop_p;

        private const int SB_HORZ = 0x0;
        private const int SB_VERT = 0x1;
        private const int WM_HSCROLL = 276;
        private const int WM_VSCROLL = 277;
        private const int SB_THUMBPOSITION = 4;

        int min, max, pos, endPos;
        string strFocusChildItemName = string.Empty;

        /// <summary>
        /// Every scan thread and copy-refresh thread is registered here, and FormClosing hands the
        /// registered threads to ClearItems.
        /// </summary>
        ThreadList thrdList = new ThreadList();
        /// <summary>
        /// Id of the current scan, a new GUID string per BindEntriesToListView call. A thread whose
        /// name differs from it stops at its next check, and AddAItemInListView ignores items it
        /// sends.
        /// </summary>
        string strThreadFlg = string.Empty;

        /// <summary>
        /// Supplies the icon list assigned to the list view and, through GetIconIndex, the image
        /// index of each item.
        /// </summary>
        SystemIconsImageList sysIcons = new SystemIconsImageList();

        public static event System.EventHandler upDateTreeview;

        private ListViewManager _ListViewManager;
        private FileManager _FileManager;

        /// <summary>
        /// When false, running workers stop at their next check and AddAItemInListView drops
        /// incoming items.
        /// </summary>
        public bool blnActiveWindow = true;

        /// <summary>
        /// Created only by the TreeNodObjAttach constructor; the worker threads pass it to Invoke
        /// for every item they add.
        /// </summary>
        private AddTreeListViewItemDelegate ALBIDelegate;

        /// <summary>
        /// Entries are compared with FileInfo.Extension lowercased, so they must be lowercase and
        /// include the leading dot (".avi", not "avi") to match.
        /// </summary>
        List<string> ExtensionNamelist = SystemInfo.htVideoExtensionNamelist;

        private FileWatcherManager fwManager;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the controls only; no folder, managers or menu handlers are set up.
        /// </summary>
        public frmVideoViewThumbNails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent must run first, since every later step uses filelistView or
        /// myGridViewMenu.
        /// </summary>
        public frmVideoViewThumbNails(TreeNodObjAttach nodObjAttach, bool isanimation)
        {
            InitializeComponent();

            FilePath = nodObjAttach.FolderFullPath;
            strFocusChildItemName = nodObjAttach.FocusChildItemName;
            filelistView.LargeImageList = sysIcons.MiddleIconsImageList;
            // TreeManager.CurrentFolderPath is static and shared; menu actions, paste and
            // navigation all read it as the folder on screen.
            TreeManager.CurrentFolderPath = FilePath;
            _ListViewManager = new ListViewManager(this.filelistView, this);

            _FileManager = new FileManager(this);
            // Rename results from FileManager come back through this event, so a clash with an
            // existing item can be handled.
            _FileManager.EventFileRename += new FileManager.DelFileRename(_FileManager_EventFileRename);
            InitContentMenu();

            // Replaces the white background set in InitializeComponent.
            filelistView.BackColor = Color.FromArgb(59, 116, 18);
            ALBIDelegate = new AddTreeListViewItemDelegate(AddAItemInListView);
        }
        #endregion

        #region Form Events
        /// <summary>
        /// Runs once the form loads, after the list view handle exists, so the Win32 message below
        /// reaches a real control.
        /// </summary>
        private void UFormViewThumbNails_Load(object sender, EventArgs e)
        {
            // Sets the list view's icon spacing through a raw LVM_SETICONSPACING message, passing
            // the packed spacing value as given.
            Win32API.SendMessage(this.filelistView.Handle, Win32API.LVM_SETICONSPACING, 0, 0x46003C);
            // Reloads the extension list from SystemInfo before the first scan, so the scan uses
            // its current contents.
            ExtensionNamelist = prinoDor.Utility.SystemInfo.htVideoExtensionNamelist;
            BindEntriesToListView(FilePath, "", false);
        }
        #endregion

        /// <summary>
        /// Stores the given flag as is; passing false stops running scans and blocks new items.
        /// </summary>
        public void DeActiveWindow(bool flg)
        {
            blnActiveWindow = flg;
        }
        /// <summary>
        /// A non-empty keyword starts a recursive search under path, while an empty one lists path
        /// one level deep; a null keyword throws on Length.
        /// </summary>
        public void SearchFiles(string path, string keyword)
        {
            if (keyword.Length > 0)
            {
                BindEntriesToListView(path, keyword, true);
            }
            else
            {
                BindEntriesToListView(path, "", false);
            }
        }
        #region List Loading
        /// <summary>
        /// Clearing runs through Invoke from BindEntriesToListView, so it happens on the UI thread.
        /// </summary>
        private void InitFileTreeList()
        {
            this.filelistView.Items.Clear();

        }
        #region File Watching
        /// <summary>
        /// Start FileWatcher
        /// </summary>
        /// <param name="path"></param>
        private void StartFileWatcher(object path)
        {
            try
            {
                string fullpath = System.IO.Path.GetFullPath(path.ToString());
                fwManager = new FileWatcherManager();
                fwManager.FilesListener(fullpath);
                fwManager.OnFileChanged += new FileChanged(OnFileChanged);
            }
            catch
            {
            }

        }
        #endregion
        /// <summary>
        /// Re-scan local hard driver again
        /// </summary>
        public void BindEntriesToListView(string path, string keyword, bool isSearch)
        {
            // Clears the path-to-item table before re-adding. Otherwise Hashtable.Add would throw
            // on a duplicate key in AddAItemInListView after the item was already added, leaving
            // it unregistered.
            SystemInfo.htTableListViewItem.Clear();
            this._FileManager.FilePathList.Clear();
            // A new GUID makes every older worker stale, since their thread names no longer match.
            strThreadFlg = System.Guid.NewGuid().ToString();
            //Get full path of treeview.SelectedNode
            path = System.IO.Path.GetFullPath(path);
            path = path.TrimEnd('\\');
            TreeManager.CurrentFolderPath = path;
            List<DirectorySource> folderList = new List<DirectorySource>();

            try
            {
                // Invoke runs the clear on the UI thread even when this is called elsewhere;
                // failures such as a missing window handle are ignored.
                this.Invoke(new FileTreeListBind(InitFileTreeList));
            }
            catch
            {
            }

            Thread th = null;
            Hashtable ht = new Hashtable();

            // Search walks subfolders recursively, while a plain listing reads only the given
            // folder.
            if (isSearch)
                th = new Thread(SearchFilesByKeyWordFromDirectory);
            else
                th = new Thread(GetOneLevelAllFilesFromDirectory);
            // Keys 0 to 3 are positional arguments that both workers read back in this order:
            // path, keyword, extension list, search flag.
            ht.Add(0, path);
            ht.Add(1, keyword);
            ht.Add(2, ExtensionNamelist);
            ht.Add(3, isSearch);

            th.IsBackground = true;
            // Naming the thread with the scan id lets the worker compare Thread.CurrentThread.Name
            // with strThreadFlg.
            th.Name = strThreadFlg;

            // Registered in thrdList so that closing the form can pass it to ClearItems.
            SearchThread threadSearch = new SearchThread();
            threadSearch.searchdir = path;
            threadSearch.name = th.Name;
            threadSearch.thrd = th;
            threadSearch.state = SearchThreadState.Running;
            thrdList.AddItem(threadSearch);
            th.Start(ht);

        }

        /// <summary>
        /// Recursive worker. Reads the folder's entries, skips hidden ones, and descends into each
        /// subfolder without listing the subfolder itself. Sends each matching video file to the UI
        /// thread.
        /// </summary>
        private void SearchFilesByKeyWordFromDirectory(object htp)
        {
            try
            {
                // The same Hashtable is passed down the recursion with ht[0] overwritten, which is
                // harmless because path has already been copied into a local.
                Hashtable ht = htp as Hashtable;
                string path = ht[0] as string;
                string keyword = ht[1] as string;
                List<string> ExtensionNamelist = ht[2] as List<string>;
                bool isSearch = (bool)ht[3];
                List<DirectorySource> folderList = new List<DirectorySource>();
                System.IO.FileSystemInfo[] entries;

                System.IO.DirectoryInfo di = null;
                try
                {
                    di = new System.IO.DirectoryInfo(path);
                    entries = di.GetFileSystemInfos();
                }
                catch
                {
                    // An unreadable or missing folder yields an empty array, so that branch of the
                    // search is skipped instead of ending the scan.
                    entries = new System.IO.FileSystemInfo[0];
                }

                // Read once; nested calls run on the same thread, so they see the same name.
                string ThreadName = Thread.CurrentThread.Name;

                for (int i = 0; i < entries.Length; i++)
                {
                    // Cancel check per entry. A break in a nested call ends only that level, but
                    // every outer level fails the same check on its next entry and stops too.
                    if (ThreadName != strThreadFlg || !blnActiveWindow)
                    {
                        break;
                    }
                    // A FileInfo is built even for folders, because only Attributes, Extension,
                    // Name and FullName are used.
                    System.IO.FileInfo entry = new System.IO.FileInfo((entries[i]).FullName);
                    //Ignore the file's attribute is hidden
                    if ((entries[i].Attributes & System.IO.FileAttributes.Hidden) == 0)
                    {
                        //IF the current item is a "Directory" attribute 
                        if ((entry.Attributes & System.IO.FileAttributes.Directory) != 0)
                        {
                            // Folders are searched, not shown. For example keyword "cat" finds
                            // "Trips\Cats.mp4" when ".mp4" is listed, since
                            // "cats.mp4".IndexOf("cat") is 0.
                            ht[0] = entry.FullName;
                            SearchFilesByKeyWordFromDirectory(ht);
                        }
                        //Files 
                        else if (ExtensionNamelist.Contains(entry.Extension.ToLower()) && entry.Name.ToLower().IndexOf(keyword.ToLower()) >= 0)
                        {
                            // Reached only for a case-insensitive extension match whose name
                            // contains the keyword; the id is checked again just before touching
                            // the UI.
                            if (ThreadName != strThreadFlg || !blnActiveWindow)
                            {
                                break;
                            }
                            try
                            {
                                // Invoke blocks this worker until the UI thread has added the
                                // item, so items appear in enumeration order.
                                this.Invoke(ALBIDelegate, entry, ThreadName);
                            }
                            catch { }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get  all files from directory
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public void GetOneLevelAllFilesFromDirectory(object htp)
        {
            // One-level worker. Lists every non-hidden subfolder and every non-hidden file with a
            // listed extension. The keyword and search flag are read but not used for filtering.
            try
            {
                Hashtable ht = htp as Hashtable;
                string path = ht[0] as string;
                string keyword = ht[1] as string;
                List<string> ExtensionNamelist = ht[2] as List<string>;
                bool isSearch = (bool)ht[3];

                List<DirectorySource> folderList = new List<DirectorySource>();
                System.IO.FileSystemInfo[] entries;

                System.IO.DirectoryInfo di = null;
                try
                {
                    di = new System.IO.DirectoryInfo(path);
                    entries = di.GetFileSystemInfos();
                }
                catch
                {
                    entries = new System.IO.FileSystemInfo[0];
                }

                string ThreadName = Thread.CurrentThread.Name;

                // Same per-entry cancel check as the search worker, using the thread name captured
                // above.
                for (int i = 0; i < entries.Length; i++)
                {
                    if (ThreadName != strThreadFlg || !blnActiveWindow)
                    {
                        break;
                    }
                    //Ignore the file's attribute is hidden
                    if ((entries[i].Attributes & System.IO.FileAttributes.Hidden) == 0)
                    {
                        // Folders also get a FileInfo; AddAItemInListView reads only Name and
                        // FullName from it.
                        System.IO.FileInfo entry = new System.IO.FileInfo((entries[i]).FullName);



                        //IF the current item is a "Directory" attribute 
                        if ((entries[i].Attributes & System.IO.FileAttributes.Directory) != 0)
                        {
                            // Folders are added whatever their name, and the id is rechecked right
                            // before the Invoke.
                            try
                            {
                                if (ThreadName != strThreadFlg || !blnActiveWindow)
                                {
                                    break;
                                }
                                this.Invoke(ALBIDelegate, entry, ThreadName);
                            }
                            catch { }
                        }
                        //Files 
                        else if (ExtensionNamelist.Contains(entries[i].Extension.ToLower()))
                        {
                            // Files are added only when their lowercased extension is in the list;
                            // the id is rechecked right before the Invoke.
                            try
                            {
                                if (ThreadName != strThreadFlg || !blnActiveWindow)
                                {
                                    break;
                                }

                                this.Invoke(ALBIDelegate, entry, ThreadName);
                            }
                            catch { }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread through ALBIDelegate and adds one entry as a transparent-backed
        /// icon item.
        /// </summary>
        public void AddAItemInListView(System.IO.FileInfo entry, string strThreadName)
        {
            // Drops items from a stale scan or while the window is inactive, since the worker may
            // have passed its own check just before the id changed.
            if (strThreadFlg != strThreadName || !blnActiveWindow)
            {
                return;
            }

            // The item is built completely first; build stays false if any step throws, so a
            // half-built item is never added.
            ListViewItem lvi = null;
            bool build = false;
            try
            {
                lvi = new ListViewItem(entry.Name);
                lvi.ImageIndex = sysIcons.GetIconIndex(entry.FullName);
                // The Tag carries the full path; selection, drag, paste, rename and delete all
                // read it back from TreeViewFolderData.FullPath.
                lvi.Tag = new TreeViewFolderData(entry.FullName, true);
                lvi.ToolTipText = entry.Name;
                lvi.BackColor = Color.Transparent;
                build = true;
            }
            catch
            {
            }
            if (build)
            {
                try
                {
                    // The list view object serves as the lock around the add and the table
                    // registration, released in finally even when Add throws.
                    Monitor.Enter(filelistView);
                    filelistView.Items.Add(lvi);
                    // Registered under the normalized full path; a duplicate key throws here after
                    // the item is already in the list, and that exception is swallowed.
                    SystemInfo.htTableListViewItem.Add(System.IO.Path.GetFullPath(entry.FullName).TrimEnd('\\'), lvi);
                }
                catch
                {
                }
                finally
                {
                    Monitor.Exit(filelistView);
                }
            }
        }

        /// <summary>
        /// Adds one entry, clears the current selection and selects the new item, optionally
        /// starting label editing. Unlike AddAItemInListView it has no scan-id or active-window
        /// check.
        /// </summary>
        public void AddNewItemInListView(DirectorySource entry, bool isEdit)
        {
            ListViewItem lvi = null;
            bool build = false;
            try
            {
                lvi = new ListViewItem(entry.Name);
                lvi.ImageIndex = sysIcons.GetIconIndex(entry.FullName);
                lvi.Tag = new TreeViewFolderData(entry.FullName, true);
                lvi.ToolTipText = entry.Name;
                lvi.BackColor = Color.FromArgb(255, 255, 255);
                // Deselecting the other items first makes the new item the only selection, which
                // the rename and paste code then treat as the target.
                foreach (ListViewItem tmplvi in this.filelistView.SelectedItems)
                {
                    tmplvi.Selected = false;
                }
                lvi.EnsureVisible();
                lvi.Selected = true;
                build = true;
            }
            catch
            {
            }
            if (build)
            {
                try
                {
                    Monitor.Enter(filelistView);
                    filelistView.Items.Add(lvi);
                    SystemInfo.htTableListViewItem.Add(System.IO.Path.GetFullPath(entry.FullName).TrimEnd('\\'), lvi);
                    // When isEdit is true, label editing starts at once, so a new folder can be
                    // named immediately; AfterLabelEdit then performs the rename.
                    if (isEdit)
                        lvi.BeginEdit();
                }
                catch
                {
                }
                finally
                {
                    Monitor.Exit(filelistView);
                }
            }
        }
        /// <summary>
        /// Can be called from any thread with a path. Only folders and listed video files pass the
        /// filter, and the add is marshalled to the list view's thread.
        /// </summary>
        public void AddNewItem(string FullPath)
        {
            FileManager.Waiting(FullPath);
            System.IO.FileInfo entry = new System.IO.FileInfo(FullPath);
            // A file whose extension is not in the list is ignored; folders pass whatever their
            // name.
            if ((entry.Attributes & System.IO.FileAttributes.Directory) == 0 && SystemInfo.htVideoExtensionNamelist.IndexOf(entry.Extension.ToLower()) < 0)
                return;
            try
            {
                DirectorySource ds = new DirectorySource(entry);
                // Added without starting edit mode; exceptions from construction or Invoke are
                // swallowed.
                filelistView.Invoke(new AddNewItemDelgete(AddNewItemInListView), new object[] { ds, false });
            }
            catch
            {
            }
        }
        #endregion

        #region Control Events
        /// <summary>
        /// Reads each menu caption from the shared resource manager for the current culture; it can
        /// be called again after a language change.
        /// </summary>
        public void ChangeLanguageText()
        {
            this.myGridViewMenu.radMenuNewFolder.Text = SystemInfo.MyResManager.GetString("radMenuNewFolder_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRename.Text = SystemInfo.MyResManager.GetString("radMenuRename_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
        }
        /// <summary>
        /// Called once from the constructor; calling it again would attach every Click handler a
        /// second time.
        /// </summary>
        private void InitContentMenu()
        {
            this.myGridViewMenu.radMenuNewFolder.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuNewFolder.Click += new System.EventHandler(radMenuNewFolder_Click);
            this.myGridViewMenu.radMenuRename.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuDelete.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuCut.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuCopy.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuRefresh.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuPaste.Visibility = ElementVisibility.Visible;

            this.myGridViewMenu.radMenuRename.Click += new System.EventHandler(radMenuRename_Click);
            this.myGridViewMenu.radMenuDelete.Click += new System.EventHandler(radMenuDelete_Click);
            this.myGridViewMenu.radMenuCut.Click += new System.EventHandler(radMenuCut_Click);
            this.myGridViewMenu.radMenuCopy.Click += new System.EventHandler(radMenuCopy_Click);
            this.myGridViewMenu.radMenuPaste.Click += new System.EventHandler(radMenuPaste_Click);
            this.myGridViewMenu.radMenuRefresh.Click += new System.EventHandler(radMenuRefresh_Click);
            ChangeLanguageText();
        }

        /// <summary>
        /// Clears the items and rescans the shared current folder without a keyword.
        /// </summary>
        private void radMenuRefresh_Click(object sender, EventArgs e)
        {
            filelistView.Items.Clear();
            BindEntriesToListView(TreeManager.CurrentFolderPath, "", false);
        }


        /// <summary>
        /// Only file-list drags are accepted, and they are shown as copies.
        /// </summary>
        private void filelistView_DragEnter(object sender, DragEventArgs e)
        {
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
        /// Drop coordinates come in screen space, so they are converted to list view client space
        /// here on the UI thread. The file work then runs on a background thread, with this form's
        /// handle passed to the manager.
        /// </summary>
        private void filelistView_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileNames = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            try
            {
                Point p = this.filelistView.PointToClient(new Point(e.X, e.Y));

                Thread th = new Thread(HandleDragDrop);
                th.IsBackground = true;
                Hashtable ht = new Hashtable();
                ht.Add(0, fileNames);
                ht.Add(1, p);
                ht.Add(2, this.Handle);
                th.Start(ht);
            }
            catch { }
            // Perform file drop 
        }

        /// <summary>
        /// Returns null when no item lies under the point; HandleDragDrop calls it through Invoke.
        /// </summary>
        private ListViewItem GetItemAtPoint(Point p)
        {
            return this.filelistView.GetItemAt(p.X, p.Y);
        }
        /// <summary>
        /// Runs on the UI thread after a copy or move into fullpath. Removes any item already shown
        /// for each incoming name, then re-adds from disk. For example "D:\a\clip.mp4" into
        /// "C:\Videos" removes the "C:\Videos\clip.mp4" entry, so the re-add avoids a duplicate
        /// key.
        /// </summary>
        private void AfterCopyProcess(string[] _Drop_files, string fullpath)
        {
            string filename;
            string movefullname;
            foreach (string _Drop_file in _Drop_files)
            {
                filename = System.IO.Path.GetFileName(_Drop_file);
                // The target name keeps only the source's file name, joined to the target folder
                // with one backslash.
                movefullname = fullpath.TrimEnd('\\') + '\\' + filename;
                ListViewItem lvi = SystemInfo.htTableListViewItem[System.IO.Path.GetFullPath(movefullname).TrimEnd('\\')] as ListViewItem;
                if (lvi != null)
                {
                    lvi.Remove();
                    SystemInfo.htTableListViewItem.Remove(System.IO.Path.GetFullPath(movefullname).TrimEnd('\\'));
                }
            }
            try
            {
                CopyItemInListView(_Drop_files, fullpath);
            }
            catch { }
        }
        /// <summary>
        /// Background worker for a drop. A folder item under the pointer receives the files and the
        /// view is not refreshed, because that folder's contents are not shown. A file item, or no
        /// item, sends them to the current folder and then refreshes the view.
        /// </summary>
        private void HandleDragDrop(object ob)
        {
            Hashtable ht = ob as Hashtable;
            string[] fileNames = ht[0] as string[];
            Point p = (Point)ht[1];
            IntPtr Handle = (IntPtr)ht[2];
            if (fileNames == null)
                return;


            try
            {
                GetItemAtDelgete mygetitemat = new GetItemAtDelgete(GetItemAtPoint);
                // Hit-testing touches the control, so it runs on the UI thread through Invoke.
                ListViewItem lvi = filelistView.Invoke(mygetitemat, p) as ListViewItem;
                TreeViewFolderData tvFileData = lvi.Tag as TreeViewFolderData;
                string FilePath = tvFileData.FullPath;
                System.IO.FileInfo entry = new System.IO.FileInfo(FilePath);

                // A file under the pointer is not a valid target, so the current folder is used
                // instead.
                if ((entry.Attributes & System.IO.FileAttributes.Directory) == 0)
                {
                    FilePath = TreeManager.CurrentFolderPath;
                    _ListViewManager.DoDragDropFiles(FilePath, fileNames, Handle);
                    AfterCopyDelegate _AfterCopyDelegate = new AfterCopyDelegate(AfterCopyProcess);
                    try
                    {
                        this.Invoke(_AfterCopyDelegate, fileNames, FilePath);
                    }
                    catch { }
                }
                else
                {
                    _ListViewManager.DoDragDropFiles(FilePath, fileNames, Handle);
                }
            }
            catch
            {
                // Also reached when no item is under the pointer: lvi is null, reading its Tag
                // throws, and the drop goes to the current folder.
                string FilePath = TreeManager.CurrentFolderPath;
                _ListViewManager.DoDragDropFiles(FilePath, fileNames, Handle);
                AfterCopyDelegate _AfterCopyDelegate = new AfterCopyDelegate(AfterCopyProcess);
                try
                {
                    this.Invoke(_AfterCopyDelegate, fileNames, FilePath);
                }
                catch { }
            }
        }

        /// <summary>
        /// Starts a background refresh for files just copied or moved into fullpath and registers
        /// it in thrdList.
        /// </summary>
        private void CopyItemInListView(string[] AllFileList, string fullpath)
        {
            Thread th = new Thread(AddItemInListView);
            th.IsBackground = true;
            // Named with the current scan id, so its items pass the check in AddAItemInListView
            // until the next scan starts.
            th.Name = strThreadFlg;
            Hashtable ht = new Hashtable();
            ht.Add(0, AllFileList);
            ht.Add(1, fullpath);

            SearchThread threadSearch = new SearchThread();
            threadSearch.name = th.Name;
            threadSearch.thrd = th;
            threadSearch.state = SearchThreadState.Running;
            thrdList.AddItem(threadSearch);
            th.Start(ht);
        }

        /// <summary>
        /// For each source path, builds the matching path in the target folder and adds it when it
        /// exists and is a folder or a listed video file.
        /// </summary>
        private void AddItemInListView(object o)
        {
            Hashtable ht = (Hashtable)o;
            string[] AllFileList = (string[])ht[0];
            string fullpath = (string)ht[1];
            string ThreadName = Thread.CurrentThread.Name;
            string filename;
            string newfullname;
            System.IO.FileInfo entry;
            foreach (string file in AllFileList)
            {
                filename = System.IO.Path.GetFileName(file);
                newfullname = fullpath.TrimEnd('\\') + "\\" + filename;
                // Only names that FileManager.FileExists reports at the target are added.
                if (FileManager.FileExists(newfullname))
                {
                    entry = new System.IO.FileInfo(newfullname);
                    if ((entry.Attributes & System.IO.FileAttributes.Directory) != 0 || SystemInfo.htVideoExtensionNamelist.Contains(entry.Extension.ToLower()))
                    {
                        try
                        {
                            this.Invoke(ALBIDelegate, entry, ThreadName);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Item dragging is delegated entirely to ListViewManager.
        /// </summary>
        private void filelistView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            _ListViewManager.DoItemDrag(sender, e);
        }

        /// <summary>
        /// Rebuilds FilePathList from scratch on every selection change, in SelectedItems order.
        /// Rename and paste rely on its count matching SelectedItems.
        /// </summary>
        private void filelistView_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this._FileManager.FilePathList.Clear();
                foreach (ListViewItem lvi in this.filelistView.SelectedItems)
                {
                    TreeViewFolderData tvFileData = lvi.Tag as TreeViewFolderData;
                    string path = tvFileData.FullPath;
                    this._FileManager.FilePathList.Add(path);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Back and Forward function
        //Back FullPath
        public void GoBack()
        {
            // Stays empty when there is no history and the current folder is outside the video
            // root, and an empty path fails the length guard below.
            string path = string.Empty;

            //Load history folder path string
            if (frmVideoViewDetails.uVideoHistoryManager.CanGoBack)
            {
                //Gets that the history record folder path
                path = frmVideoViewDetails.uVideoHistoryManager.Back_Folder();
            }
            else
            {
                //Gets that the history record folder path
                if (TreeManager.CurrentFolderPath.Contains(prinoDor.Utility.Constants.strModuleVideoFullPath))
                {
                    // Without history, the parent of the current folder is used, normalized
                    // without a trailing backslash.
                    path = IOPath.GetDirectoryName(TreeManager.CurrentFolderPath);
                    path = IOPath.GetFullPath(path.TrimEnd('\\'));
                }
            }
            //prohibit Back to video root
            if (IOPath.GetFullPath(prinoDor.Utility.Constants.strModuleVideoFullPath.TrimEnd('\\')).Length <= path.Length)
            {
                // Navigation happens only when the path is at least as long as the video root. For
                // example, with root "C:\Videos" (9 chars), going back from "C:\Videos\Trips" to
                // "C:\Videos" (9) is allowed.
                this.FullPathExecute(path);
            }

        }
        //Front FullPath
        public void GoForward()
        {
            // Only moves when the shared history has a forward entry.
            if (frmVideoViewDetails.uVideoHistoryManager.CanGoForward)
            {
                string path;
                path = frmVideoViewDetails.uVideoHistoryManager.Forward_Folder();
                this.FullPathExecute(path);
            }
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
            this._FileManager.CreateNewFolderFromSelection(defaultname);
            // Lists the last entry of FilePathList after creation, so that list must be non-empty
            // at this point or indexing throws.
            this.BindEntriesToListView(_FileManager.FilePathList[_FileManager.FilePathList.Count - 1], "", false);
        }
        /// <summary>
        /// MyListView ContextMenu:Opration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void radMenuNewFolder_Click(object sender, EventArgs e)
        {
            // The base name comes from the shared htNewFolderName table.
            string newFolderName = SystemInfo.htNewFolderName["NewFolder"] as string;
            // FileManager derives the actual folder name from the base name and the folder's
            // existing contents.
            string folderName = _FileManager.GetLastNameInDirectory(TreeManager.CurrentFolderPath, newFolderName);
            bool isCreatedSuccess = _FileManager.CreateNewFolder(TreeManager.CurrentFolderPath, folderName);
            if (isCreatedSuccess)
            {
                string FolderFullPath = TreeManager.CurrentFolderPath.TrimEnd('\\') + "\\" + folderName;
                System.IO.FileSystemInfo di = null;
                try
                {
                    // Checks that the folder really exists before showing it; a failed check or an
                    // exception leaves the list unchanged.
                    di = new System.IO.DirectoryInfo(FolderFullPath);
                    if (!di.Exists)
                        return;
                }
                catch
                {
                    return;
                }
                if (di != null)
                {
                    DirectorySource ds = new DirectorySource(di);
                    // Added with editing on, so the user can type the new name straight away.
                    AddNewItemInListView(ds, true);
                }
            }
        }
        #region Size Changed
        private void frmVideoViewThumbNails_SizeChanged(object sender, EventArgs e)
        {
            // Above 251 pixels of height one background is used, otherwise the other.
            if (this.Height > 251)
            {
                this.filelistView.BackgroundImage = Resources.Innerbac;
            }
            else
            {
                this.filelistView.BackgroundImage = Resources.bg_Listview;
            }
        }
        #endregion

        /// <summary>
        /// Passes the registered scan and copy threads to thrdList.ClearItems as the form closes.
        /// </summary>
        private void frmVideoViewThumbNails_FormClosing(object sender, FormClosingEventArgs e)
        {
            thrdList.ClearItems();
        }

        /// <summary>
        /// Does nothing without a selection; multi-selection already disables this menu item in
        /// filelistView_ItemSelectionChanged.
        /// </summary>
        private void radMenuRename_Click(object sender, EventArgs e)
        {
            if (_FileManager.FilePathList.Count == 0)
            {
                return;
            }
            // Because FilePathList mirrors the selection, Count - 1 is the last selected item;
            // with one item selected that is index 0.
            this.filelistView.SelectedItems[_FileManager.FilePathList.Count - 1].BeginEdit();
        }

        /// <summary>
        /// Runs after the user finishes typing a label and turns it into a file rename.
        /// </summary>
        private void filelistView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null or empty label means nothing new was entered, so the edit is cancelled and no
            // rename is attempted.
            if (string.IsNullOrEmpty(e.Label))
            {
                e.CancelEdit = true;
                return;
            }
            ListViewItem item = this.filelistView.Items[e.Item];
            if (item != null)
            {
                string NewFileName = e.Label;
                //Full paths are
                TreeViewFolderData tvdData = item.Tag as TreeViewFolderData;

                string OldFileFullPath = tvdData.FullPath;
                // The new path keeps the old folder. For example "C:\V\a.mp4" with label "b" gives
                // "C:\V\b".
                string NewFileFullPath = IOPath.GetDirectoryName(OldFileFullPath.TrimEnd('\\')) + "\\" + NewFileName;
                // FileRename receives the edit args so it can cancel the edit itself; a false
                // result also cancels it.
                if (!_FileManager.FileRename(OldFileFullPath, NewFileFullPath, e))
                {
                    e.CancelEdit = true;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after a rename on disk and updates the item's text, Tag, table key
        /// and the selection list.
        /// </summary>
        private void ExecuteRefresh(string OldFileFullPath, string NewFileFullPath)
        {
            // A case-only or unchanged path needs no update.
            if (OldFileFullPath.ToLower().Equals(NewFileFullPath.ToLower()))
            {
                return;
            }
            //Get file suffix extensions
            string filename = System.IO.Path.GetFileName(NewFileFullPath);
            string extension = (new System.IO.FileInfo(OldFileFullPath)).Extension;
            string new_extension = (new System.IO.FileInfo(NewFileFullPath)).Extension;
            // When the new name has no extension the old one is kept: "b" after "a.mp4" becomes
            // "b.mp4".
            if (new_extension.Length == 0)
            {
                filename += extension;
            }
            //Gets files after modification of the full path
            string NewName = IOPath.GetDirectoryName(OldFileFullPath.TrimEnd('\\')) + "\\" + filename;

            // Looks up the item by the old path; if none is registered, lvi is null and the
            // exception surfaces in RefreshFileRename's catch.
            ListViewItem lvi = SystemInfo.htTableListViewItem[System.IO.Path.GetFullPath(OldFileFullPath).TrimEnd('\\')] as ListViewItem;
            //modified
            lvi.Text = filename;
            lvi.Tag = new TreeViewFolderData(NewName, false);
            _FileManager.FilePathList.Clear();
            _FileManager.FilePathList.Add(NewName);
            SystemInfo.htTableListViewItem.Remove(System.IO.Path.GetFullPath(OldFileFullPath).TrimEnd('\\'));
            // Re-keys the table entry so later lookups find the item under its new path.
            SystemInfo.htTableListViewItem.Add(System.IO.Path.GetFullPath(NewName).TrimEnd('\\'), lvi);
        }

        /// <summary>
        /// Marshals ExecuteRefresh to the list view's thread; any failure there is swallowed.
        /// </summary>
        public void RefreshFileRename(string OldFileFullPath, string NewFileFullPath)
        {
            try
            {
                RefreshFileRenameDelegate myfileRename = new RefreshFileRenameDelegate(ExecuteRefresh);
                filelistView.Invoke(myfileRename, OldFileFullPath, NewFileFullPath);
            }
            catch { }
        }

        /// <summary>
        /// Handles FileManager's rename event. The final name is computed as in ExecuteRefresh.
        /// </summary>
        private void _FileManager_EventFileRename(FileRenameEventArgs e)
        {
            //Get file suffix extensions
            string filename = System.IO.Path.GetFileName(e.NewFileFullPath);
            string extension = (new System.IO.FileInfo(e.OldFileFullPath)).Extension;
            string new_extension = (new System.IO.FileInfo(e.NewFileFullPath)).Extension;
            if (new_extension.Length == 0)
            {
                filename += extension;
            }
            //Gets files after modification of the full path
            string NewName = IOPath.GetDirectoryName(e.OldFileFullPath.TrimEnd('\\')) + "\\" + filename;

            // Looks for an item already shown under the final new path.
            ListViewItem lvia = SystemInfo.htTableListViewItem[System.IO.Path.GetFullPath(NewName).TrimEnd('\\')] as ListViewItem;
            // Requires an existing item at the new path and at least as many selected items as
            // FilePathList entries.
            if ((this.filelistView.SelectedItems != null) && (_FileManager.FilePathList.Count > 0 && this.filelistView.SelectedItems.Count >= _FileManager.FilePathList.Count) && lvia != null)
            {
                // The label edit is cancelled and the last selected item is removed, leaving the
                // existing item for that path. For example renaming "a.mp4" to "b" while "b.mp4"
                // is listed removes the "a.mp4" item.
                e.LEEventArgs.CancelEdit = true;
                ListViewItem lvi = this.filelistView.SelectedItems[_FileManager.FilePathList.Count - 1];
                lvi.Remove();
            }
        }

        /// <summary>
        /// Refuses to edit a label when no valid item index is given.
        /// </summary>
        private void filelistView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (e.Item < 0)
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Opens the first selected item: a folder navigates, a file is started with the shell.
        /// </summary>
        private void filelistView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                return;
            }

            // Resets the shared videoflag on frmVideoViewDetails before opening the item.
            frmVideoViewDetails.videoflag = false;

            if (this.filelistView.SelectedItems.Count == 0)
                return;

            // An item without TreeViewFolderData in its Tag is ignored.
            TreeViewFolderData tvFileData = this.filelistView.SelectedItems[0].Tag as TreeViewFolderData;
            if (tvFileData == null)
                return;
            string FilePath = tvFileData.FullPath;
            FullPathExecute(FilePath);
        }

        /// <summary>
        /// Watcher callback: deletions remove the item and renames update it, both marshalled to
        /// the UI thread; other operation types are ignored.
        /// </summary>
        private void OnFileChanged(global::prinoDorBLL.FileOperationType OperationType, string strFullName, string strOldFullPath)
        {
            switch (OperationType)
            {
                case global::prinoDorBLL.FileOperationType.Deleted:
                    try
                    {
                        RemoveDeletedItems(strFullName);
                    }
                    catch { }
                    break;
                case global::prinoDorBLL.FileOperationType.Renamed:
                    try
                    {
                        RefreshFileRename(strOldFullPath, strFullName);
                    }
                    catch { }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens a path. A folder becomes the current folder and its tree node is selected; a file
        /// is started with its shell association.
        /// </summary>
        private void FullPathExecute(string fullPath)
        {
            // Paths that FileManager.FileExists does not report are ignored.
            if (!FileManager.FileExists(fullPath))
                return;
            System.IO.FileInfo fi = new System.IO.FileInfo(fullPath);
            if ((fi.Attributes & System.IO.FileAttributes.Directory) != 0)
            {
                this._FileManager.FilePathList.Clear();
                TreeManager.CurrentFolderPath = fullPath;
                //Judge whether need to call  have  node  process 
                RadTreeView tview = (RadTreeView)this.Tag;
                string nodestr = SystemInfo.ModulePathToNodeName(fullPath, NavigationItem.Video);
                // Searches the whole tree for nodes named after the path; several may share a
                // name, so each candidate's stored folder path is compared after normalizing both
                // sides.
                RadTreeNode[] nodes = tview.Nodes.Find(nodestr, true);
                if (nodes != null && nodes.Length > 0)
                {
                    foreach (RadTreeNode tNode in nodes)
                    {
                        if (tNode.Tag != null)
                        {
                            TreeNodObjAttach tNodeObjAttach = (TreeNodObjAttach)tNode.Tag;
                            // The first node whose stored folder path matches is selected and
                            // expanded, and the loop stops.
                            if (IOPath.GetFullPath(fullPath).TrimEnd('\\') == IOPath.GetFullPath(tNodeObjAttach.FolderFullPath).TrimEnd('\\'))
                            {
                                tview.SelectedNode = tNode;
                                tview.SelectedNode.Selected = true;
                                tNode.Expand();                                
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Starts the file through the shell association of its path.
                Process p = new Process(); //初始化对象
                p.StartInfo = new ProcessStartInfo(fi.FullName); //设置外部进程属性

                #region If the process start fails, show OpenWith dialog
                try
                {
                    p.Start();//激活进程，执行打开
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // On a Win32Exception, such as a file type with no association, the shell's
                    // Open With dialog is shown instead; a failure there is ignored as well.
                    try { Process.Start("rundll32.exe", @"shell32,OpenAs_RunDLL " + fullPath)?.Dispose(); } catch (System.ComponentModel.Win32Exception) { }
                }
                finally
                {
                    // The Process object is disposed whether starting succeeded or not.
                    p.Dispose();
                }
                #endregion
            }
            return;
        }
        /// <summary>
        /// Marshals CutRefresh to the list view's thread for a path reported as deleted or moved
        /// away.
        /// </summary>
        public void RemoveDeletedItems(string FullPath)
        {
            try
            {
                this.filelistView.Invoke(new AfterCutRefresh(CutRefresh), FullPath);
            }
            catch { }
        }
        /// <summary>
        /// Runs on the UI thread and removes a path's item and table entry.
        /// </summary>
        private void CutRefresh(string FullPath)
        {
            try
            {
                // The item is removed only when the path is really gone, so an entry that still
                // exists stays listed.
                if (!FileManager.FileExists(FullPath))
                {
                    ListViewItem lvi = SystemInfo.htTableListViewItem[System.IO.Path.GetFullPath(FullPath).TrimEnd('\\')] as ListViewItem;
                    if (lvi != null)
                    {
                        lvi.Remove();
                        SystemInfo.htTableListViewItem.Remove(System.IO.Path.GetFullPath(FullPath).TrimEnd('\\'));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Cut hands the current selection in FilePathList to FileManager.
        /// </summary>
        private void radMenuCut_Click(object sender, EventArgs e)
        {
            _FileManager.CutFileToClipboard();
        }

        private void radMenuDelete_Click(object sender, EventArgs e)
        {
            DoDelete();
        }
        /// <summary>
        /// Deletes the selection, used by both the menu and the Delete key.
        /// </summary>
        private void DoDelete()
        {
            try
            {
                // Deletion works on FilePathList, which mirrors the selection.
                _FileManager.DeleteFiles();
                foreach (ListViewItem lvi in this.filelistView.SelectedItems)
                {
                    TreeViewFolderData tvFileData = lvi.Tag as TreeViewFolderData;
                    // Only items whose paths no longer exist are removed, so entries that failed
                    // to delete or were declined stay listed.
                    if (!FileManager.FileExists(tvFileData.FullPath))
                    {
                        lvi.Remove();
                        SystemInfo.htTableListViewItem.Remove(System.IO.Path.GetFullPath(tvFileData.FullPath).TrimEnd('\\'));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads file paths and the paste operation from the clipboard, then pastes on a background
        /// thread.
        /// </summary>
        private void radMenuPaste_Click(object sender, EventArgs e)
        {
            IDataObject ido = Clipboard.GetDataObject() ?? new DataObject();
            if (!ido.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }
            //determine operate flag
            MemoryStream MyStream = (MemoryStream)ido.GetData("Preferred DropEffect", true);
            // The first byte of the clipboard's "Preferred DropEffect" stream is kept as the
            // operation flag and passed on unchanged to PasteFiles.
            int MyFlag = MyStream.ReadByte();
            String[] FilesToMoveList = (string[])ido.GetData(DataFormats.FileDrop);

            try
            {
                // The paste runs off the UI thread; the form handle goes to FileManager together
                // with the list and flag.
                Thread th = new Thread(HandlePaste);
                th.IsBackground = true;
                Hashtable ht = new Hashtable();
                ht.Add(0, FilesToMoveList);
                ht.Add(1, MyFlag);
                ht.Add(2, this.Handle);
                th.Start(ht);

            }
            catch { }
        }
        /// <summary>
        /// Used through Invoke so that a background thread can read a selected item.
        /// </summary>
        private ListViewItem GetItemByIndex(int index)
        {
            return this.filelistView.SelectedItems[index];
        }
        /// <summary>
        /// Background worker for a paste. With a selection, the last selected item is the target: a
        /// folder receives the files without a refresh, and a file sends them to the current folder
        /// with a refresh. With no selection the current folder is the target.
        /// </summary>
        private void HandlePaste(object ob)
        {
            Hashtable ht = ob as Hashtable;
            string[] FilesToMoveList = ht[0] as string[];
            int MyFlag = (int)ht[1];
            IntPtr Handle = (IntPtr)ht[2];
            if (FilesToMoveList == null)
                return;


            try
            {
                if (_FileManager.FilePathList.Count > 0)
                {
                    int itemindex = _FileManager.FilePathList.Count - 1;
                    GetItemByIndexDelgete mygetitembyindex = new GetItemByIndexDelgete(GetItemByIndex);
                    // Reading SelectedItems touches the control, so it is done on the UI thread
                    // through Invoke.
                    TreeViewFolderData tvFileData = (filelistView.Invoke(mygetitembyindex, itemindex) as ListViewItem).Tag as TreeViewFolderData;
                    string FilePath = tvFileData.FullPath;
                    FilePath = IOPath.GetFullPath(FilePath.TrimEnd('\\'));
                    System.IO.FileInfo entry = new System.IO.FileInfo(FilePath);
                    if ((entry.Attributes & System.IO.FileAttributes.Directory) != 0)
                    {
                        _FileManager.PasteFiles(FilePath, FilesToMoveList, MyFlag, Handle);
                    }
                    else
                    {

                        // A selected file is not a valid target, so the current folder is used and
                        // its items are refreshed.
                        FilePath = TreeManager.CurrentFolderPath;
                        _FileManager.PasteFiles(FilePath, FilesToMoveList, MyFlag, Handle);
                        AfterCopyDelegate _AfterCopyDelegate = new AfterCopyDelegate(AfterCopyProcess);
                        try
                        {
                            this.Invoke(_AfterCopyDelegate, FilesToMoveList, FilePath);
                        }
                        catch { }
                    }
                }
                else
                {
                    // With nothing selected the files go to the current folder, followed by the
                    // same refresh.
                    string FilePath = TreeManager.CurrentFolderPath;
                    _FileManager.PasteFiles(FilePath, FilesToMoveList, MyFlag, Handle);
                    AfterCopyDelegate _AfterCopyDelegate = new AfterCopyDelegate(AfterCopyProcess);
                    try
                    {
                        this.Invoke(_AfterCopyDelegate, FilesToMoveList, FilePath);
                    }
                    catch { }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copy hands the current selection in FilePathList to FileManager.
        /// </summary>
        private void radMenuCopy_Click(object sender, EventArgs e)
        {
            _FileManager.CopyFileToClipboard();
        }

        /// <summary>
        /// On a right-click, the menu's enabled state is recomputed before the menu is shown at the
        /// pointer in screen coordinates.
        /// </summary>
        private void filelistView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                SetContentMenu();
                Point ps = (sender as Control).PointToScreen(e.Location);
                this.myGridViewMenu.radGridViewMenu.Show(ps.X, ps.Y);
            }
        }
        /// <summary>
        /// Item commands are enabled only with a selection. Paste is enabled only when the
        /// clipboard holds a file list with a readable drop-effect stream and the target would be a
        /// folder.
        /// </summary>
        private void SetContentMenu()
        {
            // Delete, copy, cut and rename all act on the selection, so they are disabled without
            // one.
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


            // A missing clipboard object is treated as an empty one.
            IDataObject ido = Clipboard.GetDataObject() ?? new DataObject();
            if (!ido.GetDataPresent(DataFormats.FileDrop))
            {
                this.myGridViewMenu.radMenuPaste.Enabled = false;
                return;
            }

            // When the first selected path is a file, paste is disabled; selecting a folder keeps
            // it enabled, since the folder would receive the files.
            if (_FileManager.FilePathList != null && _FileManager.FilePathList.Count > 0)
            {
                System.IO.FileInfo entry = new System.IO.FileInfo(_FileManager.FilePathList[0]);
                // Folder check on the first selected path, which is the one this rule looks at.
                if ((entry.Attributes & System.IO.FileAttributes.Directory) == 0)
                {
                    this.myGridViewMenu.radMenuPaste.Enabled = false;
                    return;
                }
                else
                {
                    this.myGridViewMenu.radMenuPaste.Enabled = true;
                    try
                    {
                        MemoryStream MyStream = (MemoryStream)ido.GetData("Preferred DropEffect", true);
                        MyStream.ReadByte();
                    }
                    catch
                    {
                        this.myGridViewMenu.radMenuPaste.Enabled = false;
                    }
                }
            }
            else if (ido.GetDataPresent(DataFormats.FileDrop))
            {
                // With no selection, paste targets the current folder; it stays enabled only if
                // the drop-effect byte can be read, the same byte radMenuPaste_Click reads.
                this.myGridViewMenu.radMenuPaste.Enabled = true;
                try
                {
                    MemoryStream MyStream = (MemoryStream)ido.GetData("Preferred DropEffect", true);
                    MyStream.ReadByte();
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


        /// <summary>
        /// Rename works on a single item, so it is disabled whenever more than one item is
        /// selected.
        /// </summary>
        private void filelistView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {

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
        /// The Delete key deletes like the menu command, but only when something is selected.
        /// </summary>
        private void filelistView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (this.filelistView.SelectedItems.Count > 0)
                {
                    DoDelete();
                }
            }
        }


        /// <summary>
        /// Disposes the designer components and then the base form; exceptions from either are
        /// swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                    components.Dispose();
                base.Dispose(disposing);
            }
            catch { }
        }

        private System.ComponentModel.IContainer components;
        private Telerik.WinControls.UI.RadPanel palListView;
        private System.Windows.Forms.Timer ScrollTimer;
        private System.Windows.Forms.Timer MoveTimer;
        /// <summary>
        /// The list view is both the target of every Invoke from worker threads and the lock object
        /// in the add methods.
        /// </summary>
        private prinoDor.Libraries.MyListview filelistView;
        private prinoDor.Libraries.MyGridViewMenu myGridViewMenu;

        /// <summary>
        /// Designer layout: a docked panel holds the docked list view, which has label editing and
        /// drops enabled and all list event handlers wired here. The form starts maximized with
        /// opacity 0.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.palListView = new Telerik.WinControls.UI.RadPanel();
            this.filelistView = new prinoDor.Libraries.MyListview();
            this.ScrollTimer = new System.Windows.Forms.Timer(this.components);
            this.MoveTimer = new System.Windows.Forms.Timer(this.components);
            this.myGridViewMenu = new prinoDor.Libraries.MyGridViewMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.palListView)).BeginInit();
            this.palListView.SuspendLayout();
            this.SuspendLayout();
            // 
            // palListView
            // 
            this.palListView.AutoScroll = true;
            this.palListView.BackColor = System.Drawing.Color.Transparent;
            this.palListView.Controls.Add(this.filelistView);
            this.palListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.palListView.Location = new System.Drawing.Point(0, 0);
            this.palListView.Name = "palListView";
            this.palListView.Size = new System.Drawing.Size(518, 249);
            this.palListView.TabIndex = 0;
            this.palListView.ThemeName = "ControlDefault";
            // 
            // filelistView
            // 
            this.filelistView.AllowDrop = true;
            this.filelistView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.filelistView.BackgroundImage = prinoDor.Video.Properties.Resources.bg_Listview;
            this.filelistView.BackgroundImageTiled = true;
            this.filelistView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.filelistView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filelistView.Font = new System.Drawing.Font("Arial", 8.25F);
            this.filelistView.ForeColor = System.Drawing.Color.White;
            this.filelistView.LabelEdit = true;
            this.filelistView.Location = new System.Drawing.Point(0, 0);
            this.filelistView.Name = "filelistView";
            this.filelistView.Size = new System.Drawing.Size(518, 249);
            this.filelistView.TabIndex = 2;
            this.filelistView.UseCompatibleStateImageBehavior = false;
            this.filelistView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.filelistView_MouseDoubleClick);
            this.filelistView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.filelistView_AfterLabelEdit);
            this.filelistView.SelectedIndexChanged += new System.EventHandler(this.filelistView_SelectedIndexChanged);
            this.filelistView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.filelistView_MouseUp);
            this.filelistView.DragDrop += new System.Windows.Forms.DragEventHandler(this.filelistView_DragDrop);
            this.filelistView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.filelistView_ItemSelectionChanged);
            this.filelistView.DragEnter += new System.Windows.Forms.DragEventHandler(this.filelistView_DragEnter);
            this.filelistView.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.filelistView_BeforeLabelEdit);
            this.filelistView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filelistView_KeyDown);
            this.filelistView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.filelistView_ItemDrag);
            // 
            // MoveTimer
            // 
            this.MoveTimer.Interval = 1;
            // 
            // myGridViewMenu
            // 
            this.myGridViewMenu.ThemeName = "Office2007Black";
            // 
            // frmVideoViewThumbNails
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = prinoDor.Video.Properties.Resources.Innerbac;
            this.BorderColor = System.Drawing.Color.Transparent;
            this.ClientSize = new System.Drawing.Size(518, 249);
            this.Controls.Add(this.palListView);
            this.Font = new System.Drawing.Font("Arial", 8.25F);
            this.Name = "frmVideoViewThumbNails";
            this.Opacity = 0D;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.UFormViewThumbNails_Load);
            this.SizeChanged += new System.EventHandler(this.frmVideoViewThumbNails_SizeChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVideoViewThumbNails_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.palListView)).EndInit();
            this.palListView.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
