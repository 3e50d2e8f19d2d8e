/*
 * Shows one playlist's tracks as large-icon items and can swap them for search results from the
 * music folder. BindEntriesToListView stamps a fresh GUID into strThreadFlg and clears the view.
 * It then starts a named background thread that either reads the playlist entries or walks the
 * music folder matching the keyword. Each worker passes its files through Invoke to
 * AddItemToFileList, which drops any result whose thread name no longer matches the stamp, so the
 * newest load always wins. Double-click, delete and the worker's end call LoadMusicHash, which
 * republishes the view's index-to-path table in SystemInfo for the player.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Data;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.Styles;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Data;
using Telerik.WinControls.RenderOptimization;
using Telerik.WinControls.Paint;
using System.Threading;
using prinoDor.Libraries;
using prinoDor.Entities;
using prinoDor.Utility;
using prinoDor.prinoDorBLL;
using Telerik.WinControls.GridView;
using System.IO;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.Themes;
using Telerik.WinControls.Themes.Design;
namespace prinoDor.Music
{
    public partial class frmPlaylistViewThumbNails : ShapedForm
    {
        #region Api declarations
        private const int SB_HORZ = 0;
        private const int SB_VERT = 1;
        private const int WM_HSCROLL = 0x0114;
        private const int WM_VSCROLL = 0x0115;
        private const int SB_THUMBPOSITION = 4;
        #endregion

        #region 变量定义
        /// <summary>
        /// Raised with the full path of a double-clicked file that exists and is not a directory.
        /// </summary>
        public event OnMp3PlayerEventHandler MyMusicItemDoubleClicked;
        /// <summary>
        /// Index and name are refreshed from the tree's selected node on every bind, so delete acts
        /// on the playlist last loaded.
        /// </summary>
        private PlayListItem _PlayListItem;
        private string strFocusChildItemName = string.Empty;
        /// <summary>
        /// Used with Invoke so worker threads hand each found file to AddItemToFileList on the UI
        /// thread, tagged with the worker's thread name.
        /// </summary>
        private delegate void AddTreeListViewItemDelegate(MusicFileInfoObject entry,string strTheadName);
        private AddTreeListViewItemDelegate ALID;
        /// <summary>
        /// Gets one image per added item, and the item's ImageIndex is Count - 1, so it must be
        /// cleared together with the list's items.
        /// </summary>
        private ImageList imagelist;
        /// <summary>
        /// Tracks started workers; cleared on every rebind and when the form closes.
        /// </summary>
        private prinoDor.prinoDorBLL.ThreadList thrdList = new prinoDor.prinoDorBLL.ThreadList();
        /// <summary>
        /// Stamp of the current load. A worker whose thread name differs stops at its next check,
        /// and its pending items are ignored.
        /// </summary>
        private string strThreadFlg = string.Empty;
        /// <summary>
        /// When false, workers stop at their next check and AddItemToFileList drops items; set
        /// through DeActiveWindow.
        /// </summary>
        public Boolean blnActiveWindow = true;
        string ext = "5EEB255733234c4dBECF9A128E896A1EA";
        #endregion

        #region 构造函数
        /// <summary>
        /// Exceptions from InitializeComponent are reported with the localized "ExceptionInfo"
        /// message instead of being thrown.
        /// </summary>
        public frmPlaylistViewThumbNails()
        {
            try
            {
                InitializeComponent();
            }
            catch
            {
                SystemInfo.SysInformation(SystemInfo.MyResManager.GetString("ExceptionInfo", SystemInfo.MyCulture));
            }
        }
        /// <summary>
        /// Copies the playlist index and folder path from the node attachment and publishes the
        /// path to TreeManager. It then builds the Invoke delegate and a 32x32 image list used as
        /// the large-icon list.
        /// </summary>
        public frmPlaylistViewThumbNails(TreeNodObjAttach nodObjAttach, bool isanimation)
        {
            try
            {
                InitializeComponent();

                this._PlayListItem = new PlayListItem();
                _PlayListItem.PlayListIndex = nodObjAttach.PlayListIndex;
                _PlayListItem.PlayListName = nodObjAttach.FolderFullPath;

                strFocusChildItemName = nodObjAttach.FocusChildItemName;
                TreeManager.CurrentFolderPath = this._PlayListItem.PlayListName;

                ALID = new AddTreeListViewItemDelegate(this.AddItemToFileList);
                this.imagelist = new ImageList();
                this.imagelist.ImageSize = new Size(32, 32);
                this.filelistView.LargeImageList = imagelist;
            }
            catch
            {
                SystemInfo.SysInformation(SystemInfo.MyResManager.GetString("ExceptionInfo", SystemInfo.MyCulture));
            }
        }
        /// <summary>
        /// Passing false makes running loads stop and ignore further results.
        /// </summary>
        public void DeActiveWindow(bool flg)
        {
            this.blnActiveWindow = flg;

        }
        #endregion

        #region 加载事
        /// <summary>
        /// Needs Tag set to a RadTreeView with a selected node before the form loads, because the
        /// first bind reads it.
        /// </summary>
        private void UFormViewThumbNails_Load(object sender, EventArgs e)
        {
            Control.CheckForIllegalCrossThreadCalls = false;
            Win32API.SendMessage(this.filelistView.Handle, Win32API.LVM_SETICONSPACING, 0, 4587578); //控制Item的大小
            // Empty keyword with isSearch false loads the playlist's own entries.
            BindEntriesToListView("", "", false);
            // Must run once only, since it attaches the menu click handlers.
            InitGridViewMenu();
            filelistView.BackColor = Color.FromArgb(59, 116, 18);
        }
        #endregion;

        #region 按照输入的查找参数查找
        /// <summary>
        /// A non-empty keyword starts the recursive folder search; an empty one reloads the
        /// playlist. The search root comes from Constants.strModuleMusicFullPath, not from path.
        /// </summary>
        public void SearchFiles(string path, string keyword)
        {
            if (keyword.Length > 0)
            {
                BindEntriesToListView(path, keyword, true);
            }
            else
            {
                BindEntriesToListView(path, keyword ,false);
            }
        }
        #endregion;

        #region 读音乐列表,并当前列表显示

        public void BindEntriesToListView(string path, string keyword, bool isSearch)
        {
            // A new stamp on each call supersedes any worker still running from an earlier call.
            strThreadFlg = System.Guid.NewGuid().ToString();
            List<string> musicExts = new List<string>();
            musicExts.Add(".mp3");
            // Throws if Tag is not a tree with a selected node whose Tag is a TreeNodObjAttach;
            // nothing here catches it.
            RadTreeView treeview = this.Tag as RadTreeView;
            TreeNodObjAttach nodObjAttach = (TreeNodObjAttach)treeview.SelectedNode.Tag;
            _PlayListItem.PlayListIndex = nodObjAttach.PlayListIndex;
            _PlayListItem.PlayListName = nodObjAttach.FolderFullPath;
            // Images and items are cleared together so every later ImageIndex of Count - 1 matches
            // its item.
            imagelist.Images.Clear();
            thrdList.ClearItems();
            
            this.filelistView.Items.Clear();

            Thread t;
            if (isSearch)
            {
                t = new Thread(new ParameterizedThreadStart(SearchAllMusicInPlayLists));
            }
            else
            {
                t = new Thread(new ParameterizedThreadStart(GetAllMusicFromPlayList));
            }
            // Both workers read their inputs by these keys: 0 playlist, 1 keyword, 2 allowed
            // extensions, 3 search root.
            Hashtable htBegin = new Hashtable();
            htBegin.Add(0, _PlayListItem);
            htBegin.Add(1, keyword);
            htBegin.Add(2, musicExts);
            htBegin.Add(3, Constants.strModuleMusicFullPath);

            t.IsBackground = true;
            // The worker compares this name with strThreadFlg to know whether it is still current.
            t.Name = this.strThreadFlg;
            prinoDor.prinoDorBLL.SearchThread thread = new prinoDor.prinoDorBLL.SearchThread();
            thread.name = t.Name;
            thread.thrd = t;
            thread.state = prinoDor.prinoDorBLL.SearchThreadState.IN_PROGRESS;
            this.thrdList.AddItem(thread);
            t.Start(htBegin);
        }
        /// <summary>
        /// Resolves each playlist entry to a file by joining the music root, without its trailing
        /// backslash, to the entry's stored path. For example "C:\Music\" and "\x\a.mp3" give
        /// "C:\Music\x\a.mp3". Missing files are skipped. When the loop ends, LoadMusicHash runs on
        /// the UI thread if this load is still the current one.
        /// </summary>
        private void GetAllMusicFromPlayList(object htp)
        {
            try
            {

                Hashtable htBegin = (Hashtable)htp;
                PlayListItem playListItem = (PlayListItem)htBegin[0]; 
                List<string> musicExts = (List<string>)htBegin[2];

                List<MusicItem> musicEntryList = PlayListManager.GetMusicEntryFromPlayList(playListItem);

                for (int i = 0; i < musicEntryList.Count; i++)
                {
                    string CurrThreadName = System.Threading.Thread.CurrentThread.Name;
                    // Checked on each entry so a superseded or deactivated load stops early.
                    if (CurrThreadName != this.strThreadFlg || blnActiveWindow == false) { break; }

                    List<object> fileList = null;
                    MusicFileInfoObject objfileinfo = null;

                    String sKey = Constants.strModuleMusicFullPath.TrimEnd('\\') + musicEntryList[i].FullPath;

                    if (System.IO.File.Exists(sKey))
                    {
                        // Normalized so the shared cache is keyed by the same full path form every
                        // time.
                        sKey = System.IO.Path.GetFullPath(sKey);
                        // The shared cache maps a full path to a list whose first element is that
                        // file's MusicFileInfoObject; a hit skips building a new one.
                        if (prinoDor.Utility.SystemInfo.htprinoDorFiles != null && prinoDor.Utility.SystemInfo.htprinoDorFiles[sKey] != null)
                        {
                            fileList = prinoDor.Utility.SystemInfo.htprinoDorFiles[sKey] as List<object>;
                            if (fileList != null && fileList.Count > 0) { objfileinfo = fileList[0] as MusicFileInfoObject; }
                        }

                        try
                        {
                            // Cache miss: the object is built and cached only when its extension
                            // is in the allowed list.
                            if (objfileinfo == null)
                            {
                                FileInfo fi = new FileInfo(sKey);
                                objfileinfo = new MusicFileInfoObject(fi);

                                if (musicExts.Contains(objfileinfo.ExtensionName.ToLower()))
                                {
                                    fileList = fileList == null ? new List<object>() : fileList;
                                    // An existing list is reused and emptied so the cache entry
                                    // holds exactly one object.
                                    fileList.Clear();
                                    fileList.Add(objfileinfo);

                                    CurrThreadName = System.Threading.Thread.CurrentThread.Name;
                                    // Checked again right before Invoke, because building the
                                    // object can take a while and a newer load may have started
                                    // meanwhile.
                                    if (CurrThreadName != this.strThreadFlg || blnActiveWindow == false) { break; }
                                    try
                                    {
                                        // Invoke blocks until the UI thread has added the item.
                                        // Failures, such as a closed form, are swallowed so the
                                        // loop continues.
                                        this.Invoke(this.ALID, new object[] { objfileinfo, CurrThreadName });
                                    }
                                    catch
                                    {
                                    }
                                    // The cache entry is written only after the item was handed to
                                    // the view.
                                    prinoDor.Utility.SystemInfo.htprinoDorFiles[sKey] = fileList;
                                }
                            }
                            else
                            {
                                // Cache hit: the extension filter still applies.
                                if (musicExts.Contains(objfileinfo.ExtensionName.ToLower()))
                                {

                                    CurrThreadName = System.Threading.Thread.CurrentThread.Name;
                                    if (CurrThreadName != this.strThreadFlg || blnActiveWindow == false) { break; }
                                    try
                                    {
                                        this.Invoke(this.ALID, new object[] { objfileinfo, CurrThreadName });
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                // Published on the UI thread, and only while this load is still the current one.
                string strLoadName = System.Threading.Thread.CurrentThread.Name;
                this.Invoke(new MethodInvoker(delegate { if (strLoadName == this.strThreadFlg && blnActiveWindow) { LoadMusicHash(); } }));
            }
            catch 
            {
            }
        }
        /// <summary>
        /// Recursively lists the folder in key 3, skips hidden entries and descends into
        /// directories. It adds allowed-extension files whose album, artist or name contains the
        /// keyword, ignoring case. For example, keyword "ab" matches a file named "Cab".
        /// </summary>
        private void SearchAllMusicInPlayLists(object  htp)
        {
            try
            {
                Hashtable forFindhtb = htp as Hashtable;
                string fullpath = (string)forFindhtb[3];
                string keyword = forFindhtb[1] as string;
                List<string> musicExts = forFindhtb[2] as List<string>;
                
                FileSystemInfo[] fs;
                try
                {
                    DirectoryInfo lstdir = new DirectoryInfo(fullpath);
                    // An unreadable or missing directory yields an empty listing, so that branch
                    // adds nothing.
                    fs = lstdir.GetFileSystemInfos();
                }
                catch
                {
                    fs = new FileSystemInfo[0];
                }
                
                // Recursive calls run on the same thread, so the name read here stays valid for
                // the whole walk.
                string CurrThreadName = System.Threading.Thread.CurrentThread.Name;
                for (int i = 0; i < fs.Length; i++)
                {
                    // A break only ends the current directory level; each parent level checks the
                    // stamp again on its next entry.
                    if (CurrThreadName != this.strThreadFlg || blnActiveWindow == false) { break; }

                    string extension = fs[i].Extension.ToLower();
                    MusicFileInfoObject fi = new MusicFileInfoObject(fs[i]);
                    FileInfo _fi = new FileInfo(fs[i].FullName);
                    if ((_fi.Attributes & FileAttributes.Hidden) == 0)
                    {
                        if ((_fi.Attributes & FileAttributes.Directory) != 0)
                        {
                            // Key 3 is overwritten and not restored. The parent already holds its
                            // own listing, so it is not affected.
                            forFindhtb[3] = fs[i].FullName;
                            SearchAllMusicInPlayLists(forFindhtb);
                        }
                        else
                        {
                            if (musicExts.Contains(extension)
                                && PlayListManager.GetMusicEntryFromPlayList((PlayListItem)forFindhtb[0]).Exists(m => string.Equals(Path.GetFullPath(Constants.strModuleMusicFullPath.TrimEnd('\\') + m.FullPath), fs[i].FullName, StringComparison.OrdinalIgnoreCase)))
                            {
                                // A null album, artist or name simply fails its part of the test.
                                if ((fi.Album != null && fi.Album.ToLower().IndexOf(keyword.ToLower()) > -1) || (fi.Artist != null && fi.Artist.ToLower().IndexOf(keyword.ToLower()) > -1) || (fi.Name != null && fi.Name.ToLower().IndexOf(keyword.ToLower()) > -1))
                                {
                                    CurrThreadName = System.Threading.Thread.CurrentThread.Name;
                                    if (CurrThreadName != this.strThreadFlg || blnActiveWindow == false) { break; }
                                    try
                                    {
                                        this.Invoke(this.ALID, new object[] { fi, CurrThreadName });
                                    }
                                    catch
                                    {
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
        /// Runs on the UI thread through Invoke. It builds an item with name, track, artist, album
        /// and genre columns and a Tag holding the full path. Delete, double-click, LoadMusicHash
        /// and new-playlist code all read that path.
        /// </summary>
        public void AddItemToFileList(MusicFileInfoObject entry, string strThreadName)
        {
            if (this.strThreadFlg != strThreadName || blnActiveWindow == false)//解决查找下快速点击自动刷新的问题
            {
                return;
            }

            ListViewItem item = null;
            bool blnSuccess = false;
            try
            {
                item = new ListViewItem(entry.Name);
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Track));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Artist));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Album));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Genre));
                item.Tag = new TreeViewFolderData(entry.FullName, true);

                blnSuccess = true;
            }
            catch
            {
            }
            // An item whose fields could not be read is never added, so no image is left without
            // an item.
            if (blnSuccess)
            {
                try
                {
                    // The lock keeps the image add and the item add paired, so Count - 1 is the
                    // index of this item's image.
                    System.Threading.Monitor.Enter(filelistView);
                    this.imagelist.Images.Add(entry.MiddleIcon);
                    item.ImageIndex = imagelist.Images.Count - 1;
                    this.filelistView.Items.Add(item);
                }
                catch
                {
                }
                finally
                {
                    System.Threading.Monitor.Exit(filelistView);
                }
            }
        }
        #endregion;

        #region 当鼠标经过或离开控件边框后比较灵敏的滚动处理隐藏
        /// <summary>
        /// 需启动的滚动定时器
        /// </summary>
        private System.Windows.Forms.Timer ScrollTimer;
        /// <summary>
        /// 需启动的移动定时器
        /// </summary>
        private System.Windows.Forms.Timer MoveTimer;
        #endregion

        #region 动态响应当前文件视图的缩放比例
        /// <summary>
        /// Picks the background from the form's height. At the designer height of 249 it uses
        /// bg_Listview; at 300 it uses Innerbac.
        /// </summary>
        private void filelistView_SizeChanged(object sender, EventArgs e)
        {
            if (this.Height > 251)
            {
                this.filelistView.BackgroundImage = Properties.Resources.Innerbac;
            }
            else 
            {
                this.filelistView.BackgroundImage = Properties.Resources.bg_Listview;
            }
        }
        #endregion

        #region 双击时调用播放
        /// <summary>
        /// Does nothing for a missing path, and raises the event only for files, not directories.
        /// </summary>
        private void FullPathExecute(string fullPath)
        {
            if (!FileManager.FileExists(fullPath)) return;

            FileInfo file = new FileInfo(fullPath);
            if ((file.Attributes & FileAttributes.Directory) == 0)
            {
                OnMyListviewItemDoubleClicked(fullPath);
            }
  
        }

        protected virtual void OnMyListviewItemDoubleClicked(string strFullPath)
        {
            if (MyMusicItemDoubleClicked != null)
            {
                MyMusicItemDoubleClicked(strFullPath);
            }
        }
        #endregion

        #region 创建新文件夹型
        /// <summary>
        /// Creates an empty playlist with the next free "UntitledPlaylist" name and index, reloads
        /// the tree's playlist node and selects its last visible node, which is expected to be the
        /// new entry.
        /// </summary>
        public void radMenuNewFolder_Click(object sender, EventArgs e)
        {
            PlayListItem newItem = new PlayListItem();
            newItem.PlayListName = PlayListManager.GetLastNameInDirectory(SystemInfo.htNewFolderName["UntitledPlaylist"] as string);
            newItem.PlayListIndex = PlayListManager.GetMaxPlayListIndex();
            PlayListManager.AddPlayList(newItem);
            RadTreeView tree = this.Tag as RadTreeView;
            TreeManager.LoadPlayList(tree, "radNodMyPlayList");

            if (tree.LastVisibleNode != null) { tree.LastVisibleNode.Selected = true; }
        }

        /// <summary>
        /// Like radMenuNewFolder_Click, but also copies the selected tracks into the new playlist;
        /// with no selection nothing is created.
        /// </summary>
        public void radMenuNewFolderFromSelection_Click(object sender, EventArgs e)
        {
            if (this.filelistView.SelectedItems.Count < 1) { return; }
            PlayListItem newItem = new PlayListItem();
            newItem.PlayListName = PlayListManager.GetLastNameInDirectory(SystemInfo.htNewFolderName["UntitledPlaylist"] as string);
            newItem.PlayListIndex = PlayListManager.GetMaxPlayListIndex();
            PlayListManager.AddPlayList(newItem);
            foreach (ListViewItem lstItem in this.filelistView.SelectedItems)
            {
                MusicItem mItem = new MusicItem();
                TreeViewFolderData data = (TreeViewFolderData)lstItem.Tag;
                // Turns the absolute path back into the playlist's relative form by removing the
                // music root. For example "C:\Music\x\a.mp3" becomes "\x\a.mp3", the form
                // GetAllMusicFromPlayList joins back to the root.
                mItem.FullPath = data.FullPath.TrimEnd('\\').Replace(System.IO.Path.GetFullPath(Constants.strModuleMusicFullPath.TrimEnd('\\')), "").Trim();
                PlayListManager.AddMusicInPlayList(newItem, mItem);
            }
            RadTreeView tree = this.Tag as RadTreeView;
            TreeManager.LoadPlayList(tree, "radNodMyPlayList");
        } 
        #endregion;

        #region 文件管理
        private void filelistView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Set before the menu shows so Delete matches the current selection.
                SetContentMenu();
                Point pt = (sender as Control).PointToScreen(e.Location);
                this.myGridViewMenu.radGridViewMenu.Show(pt.X, pt.Y);
            }
        }
        /// <summary>
        /// Delete is enabled only while at least one item is selected.
        /// </summary>
        private void SetContentMenu()
        {
            if (this.filelistView.SelectedItems == null || this.filelistView.SelectedItems.Count == 0)
            {
                this.myGridViewMenu.radMenuDelete.Enabled = false;
                return;
            }
            this.myGridViewMenu.radMenuDelete.Enabled = true;
        }
        public void ChangeLanguageText()
        {
            this.myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
        }
        private void InitGridViewMenu()
        {
            this.myGridViewMenu.radMenuDelete.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuDelete.Click += new EventHandler(this.radMenuDelete_Click);
            this.myGridViewMenu.radMenuRefresh.Visibility = Telerik.WinControls.ElementVisibility.Visible;
            this.myGridViewMenu.radMenuRefresh.Click += new EventHandler(this.radMenuRefresh_Click);
            this.ChangeLanguageText();
        }
        /// <summary>
        /// Reloads the playlist itself, replacing any search results on screen.
        /// </summary>
        private void radMenuRefresh_Click(object sender, EventArgs e)
        {
            BindEntriesToListView("", "", false);
        }
        private void radMenuDelete_Click(object sender, EventArgs e)
        {
            this.DoDelete();
        }
        /// <summary>
        /// Each selected track is removed from the playlist by its full path and from the view. A
        /// failure ends the loop quietly.
        /// </summary>
        private void DoDelete()
        {
            try
            {
                if (this.filelistView.SelectedItems == null || this.filelistView.SelectedItems.Count == 0) { return; }

                foreach (ListViewItem lstviewItem in this.filelistView.SelectedItems)
                {
                    MusicItem deleteitem = new MusicItem();
                    TreeViewFolderData data = (TreeViewFolderData)lstviewItem.Tag;
                    deleteitem.FullPath = data.FullPath;
                    PlayListManager.DelMusicFromPlayList(this._PlayListItem, deleteitem);
                    this.filelistView.Items.Remove(lstviewItem);
                }

                // Only when playback was started from a list view: the shared index table is
                // rebuilt and the delete callback is notified.
                if (SystemInfo.CurrDoubleClick_Page == "listViewThumbNails" || SystemInfo.CurrDoubleClick_Page == "listViewDetails")
                {
                    LoadMusicHash();
                    if (SystemInfo.MydelegateMusicDelete != null)
                    {
                        SystemInfo.MydelegateMusicDelete();
                    }
                }
            }
            catch 
            {
            }
            
        }
        #endregion;

        #region 当前列表是否编辑了

        #region 加载时改变
        /// <summary>
        /// Rebuilds SystemInfo.infoHashlist as item index to full path from the view and keeps the
        /// current track selected. For example, if the playing path was at index 2 and item 0 was
        /// deleted, the new table lists it under index 1. An empty view leaves the old table in
        /// place.
        /// </summary>
        public void LoadMusicHash()
        {
            try
            {
                
                if (SystemInfo.CurrDoubleClick_Page == "listViewThumbNails" || SystemInfo.CurrDoubleClick_Page == "listViewDetails")
                {
                    int MusicIndex = SystemInfo.MusicIndex;
                    string strIndexKey = string.Empty;
                    // The old path is read before the table is replaced, so the current track can
                    // be looked up again in the new one.
                    if (SystemInfo.infoHashlist.Count > MusicIndex) { strIndexKey=SystemInfo.infoHashlist[MusicIndex].ToString(); }
                    Hashtable htLocal = new Hashtable();
                    foreach (ListViewItem lsitem in this.filelistView.Items)
                    {
                        htLocal.Add(lsitem.Index, ((TreeViewFolderData)lsitem.Tag).FullPath);
                    }
                    if (htLocal.Count > 0)
                    {
                        SystemInfo.infoHashlist = htLocal;
                        if(!string.IsNullOrEmpty(strIndexKey))
                        {
                            // playlistFind maps the remembered path to an index in the new table,
                            // and MusicIndex_click highlights that item.
                            SystemInfo.MusicIndex = SystemInfo.playlistFind(strIndexKey);
                            this.MusicIndex_click(new object(), new EventArgs());
                        }
                    }
                }
            }
            catch { }
            
        }
        #endregion

        #endregion

        #region 按钮全播放一次
        /// <summary>
        /// Right-clicks are ignored. The page marker is set even when nothing is selected.
        /// </summary>
        private void filelistView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right) { return; }
            SystemInfo.CurrDoubleClick_Page = "listViewThumbNails";
            if (this.filelistView.SelectedItems.Count == 0)
                return;
            TreeViewFolderData data = this.filelistView.SelectedItems[0].Tag as TreeViewFolderData;
            
            if (data == null) return;
            // The shared table is rebuilt from this view before the play event fires, so the
            // player resolves indexes against these items.
            LoadMusicHash();
            this.FullPathExecute(data.FullPath); //双击时调用播放
            // Highlights the item at SystemInfo.MusicIndex after playback was requested.
            this.MusicIndex_click(sender, e);
            
            

        }
        #endregion;

        #region  记录当前播放列表是否编辑的改变
        /// <summary>
        /// Clears the tracked workers and forces a collection.
        /// </summary>
        private void frmPlaylistViewThumbNails_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (this.thrdList != null)
                {
                    this.thrdList.ClearItems();
                }
                System.GC.Collect();
            }
            catch { }
            
        }
        #endregion

        #region 窗体传入音乐列表窗口
        /// <summary>
        /// Highlights the item at SystemInfo.MusicIndex, but only when playback was started from
        /// one of the list views.
        /// </summary>
        public void MusicIndex_click(object sender, EventArgs e)
        {
            if (SystemInfo.CurrDoubleClick_Page == "listViewThumbNails" || SystemInfo.CurrDoubleClick_Page == "listViewDetails")
            {
                SystemInfo.ListIndexChange(this.filelistView, SystemInfo.MusicIndex);
            }
        }
        #endregion;

        /// <summary>
        /// The Delete key acts like the context menu's Delete when something is selected.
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
    }
}
