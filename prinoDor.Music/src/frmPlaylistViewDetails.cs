/*
 * Shows the MP3 tracks of one playlist in a tree list view and fills it from a background thread
 * on each load. BindEntriesToTreeListView clears the view and stores a fresh GUID in strThreadFlg.
 * It gives the new thread that GUID as its name and starts either GetAllMusicFromPlayList or
 * SearchAllMusicInPlayLists. Those workers pass each track to AddItemToFileList through Invoke,
 * and at every step they compare their own thread name with strThreadFlg, so a newer load or an
 * inactive window ends an older one quietly. Sorting, deleting and double-clicking rebuild
 * SystemInfo.infoHashlist through LoadMusicHash, so the player's track index follows the row order
 * on screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;
using prinoDor.Entities;
using prinoDor.Libraries;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;

namespace prinoDor.Music
{
    /// <summary>
    /// Tag must hold the playlist RadTreeView before Load fires, because every load reads the
    /// playlist from its selected node and the new-playlist handlers reload that tree.
    /// </summary>
    public class frmPlaylistViewDetails : ShapedForm
    {
        #region Variables
        /// <summary>
        /// Raised with a full file path only after FullPathExecute finds the path exists and is not
        /// a directory.
        /// </summary>
        public event OnMp3PlayerEventHandler MyMusicItemDoubleClicked;
        /// <summary>
        /// Holds one icon per added row, and each row's ImageIndex is the icon count at the time it
        /// was added minus one, so this list is cleared together with the view's items on every
        /// load.
        /// </summary>
        private ImageList imagelist;
        private FileManager _FileManager;
        /// <summary>
        /// The playlist being shown; each bind refreshes its index and name from the selected tree
        /// node, and DoDelete removes tracks from it.
        /// </summary>
        private PlayListItem _PlayListItem;
        private string ext = "5EEB255733234c4dBECF9A128E896A1EA";

        private string strFocusChildItemName = String.Empty;
        private string strCopyPath = String.Empty;

        private IContainer components;
        private Office2007BlackTheme office2007BlackTheme1;
        private System.Windows.Forms.Timer MoveTimer;
        private TreeListView FileTreeListView;
        private MyGridViewMenu myGridViewMenu;

        /// <summary>
        /// Records the load threads; it is cleared at the start of each bind and again when the
        /// form closes.
        /// </summary>
        private ThreadList thrdList = new ThreadList();
        /// <summary>
        /// GUID of the newest load, also used as that load's thread name; a worker whose name
        /// differs stops at its next check, so starting load B while load A runs makes A break out
        /// of its loop.
        /// </summary>
        private string strThreadFlg = string.Empty;
        /// <summary>
        /// this value is used to detect whether the music window is active or not.
        /// if music window is not activeted,when the musics are searched,we will not change the value in the functions' paramaters
        /// </summary>
        public bool blnActiveWindow = true;
        #endregion//variables

        #region Forms Init

        /// <summary>
        /// init this class
        /// </summary>
        public frmPlaylistViewDetails()
        {
            // Runs only the designer setup, so the playlist, image list, FileManager and item
            // delegate stay unset; those are created only by the constructor that takes a tree
            // node.
            try
            {
                this.InitializeComponent();
            }
            catch
            {
                // A failure during designer setup shows a localized message from the resource
                // manager, and the form carries on partly built.
                SystemInfo.SysInformation(SystemInfo.MyResManager.GetString("ExceptionInfo", SystemInfo.MyCulture));
            }
        }
        /// <summary>
        /// init this class
        /// </summary>
        /// <param name="nodObjAttach">tree node to attach some details infomation</param>
        public frmPlaylistViewDetails(TreeNodObjAttach nodObjAttach, bool isanimation)
        {
            try
            {
                this.InitializeComponent();
                this._PlayListItem = new PlayListItem();
                // The playlist name comes from the node's FolderFullPath, and the same value also
                // goes into the shared static TreeManager.CurrentFolderPath below.
                this._PlayListItem.PlayListName = nodObjAttach.FolderFullPath;
                this._PlayListItem.PlayListIndex = nodObjAttach.PlayListIndex;
                this.strFocusChildItemName = nodObjAttach.FocusChildItemName;
                this.imagelist = new ImageList();
                // The view draws its row icons from this list, which AddItemToFileList fills as
                // rows arrive.
                this.FileTreeListView.SmallImageList = this.imagelist;
                TreeManager.CurrentFolderPath = nodObjAttach.FolderFullPath;
                this._FileManager = new FileManager(this);
                // Bound here so the worker threads can reach the UI thread through Invoke with a
                // typed delegate.
                this.ALID = new AddTreeListViewItemDelegate(AddItemToFileList);
            }
            catch
            {
                // Any failure while building the form state shows the same localized message, and
                // the form keeps whatever was assigned before the failure.
                SystemInfo.SysInformation(SystemInfo.MyResManager.GetString("ExceptionInfo", SystemInfo.MyCulture));
            }
        }

        /// <summary>
        /// DeActive Window Action
        /// </summary>
        /// <param name="flg">true:DeActive ,false:Active</param>
        public void DeActiveWindow(bool flg)
        {
            // The value is stored as given: false makes running loads stop at their next check and
            // makes AddItemToFileList ignore rows, while true lets loads proceed.
            this.blnActiveWindow = flg;
        }

        /// <summary>
        /// search files in specified folder
        /// </summary>
        /// <param name="path">specified folder</param>
        /// <param name="keyword">keyword- folder name</param>
        public void SearchFiles(string path, string keyword)
        {
            // A non-empty keyword selects the recursive search and an empty one reloads the whole
            // playlist; keyword must not be null because Length is read first.
            if (keyword.Length > 0)
            {
                this.BindEntriesToTreeListView(path, keyword, true);
            }
            else
            {
                this.BindEntriesToTreeListView(path, keyword, false);

            }
        }

        /// <summary>
        /// Bind Music till To Grid View
        /// </summary>
        /// <param name="path">Music Full Path</param>
        /// <param name="keyword">Keyword ,folder name</param>
        /// <param name="isSearch">true: is Search gridView,false:load all folders</param>
        public void BindEntriesToTreeListView(string path, string keyword, bool isSearch)
        {
            // A new GUID on every call makes the name of any previous worker thread stale, so that
            // worker breaks at its next comparison.
            this.strThreadFlg = Guid.NewGuid().ToString();


            // Only ".mp3" passes, and the workers compare it against lower-cased extensions, so
            // ".MP3" files also match.
            List<string> formatfilterList = new List<string>();
            formatfilterList.Add(".mp3");

            // The playlist to load is always re-read from the selected node, so that node's Tag
            // must be a TreeNodObjAttach.
            RadTreeView objTreeView = this.Tag as RadTreeView;
            TreeNodObjAttach nodObjAttach = (TreeNodObjAttach)objTreeView.SelectedNode.Tag;
            this._PlayListItem.PlayListIndex = nodObjAttach.PlayListIndex;
            this._PlayListItem.PlayListName = nodObjAttach.FolderFullPath;

            // Icons and rows are cleared together so that each row's ImageIndex (icon count minus
            // one) stays aligned with the icons added after this point.
            this.imagelist.Images.Clear();
            this.thrdList.ClearItems();
            this.FileTreeListView.Items.Clear();

            // Columns are rebuilt with localized headers, and their widths are then overridden
            // below.
            this.CreateTreeListViewColumns();

            Thread loadThread;
            if (isSearch)
            {
                loadThread = new Thread(new ParameterizedThreadStart(this.SearchAllMusicInPlayLists));
            }
            else
            {
                loadThread = new Thread(new ParameterizedThreadStart(this.GetAllMusicFromPlayList));
            }

            // Parameters are keyed by integer: 0 playlist, 1 keyword, 2 extension filter, 3 folder
            // to scan (the music root); the search worker overwrites key 3 as it recurses into
            // subfolders.
            Hashtable objpams = new Hashtable();
            objpams.Add(0, this._PlayListItem);
            objpams.Add(1, keyword);
            objpams.Add(2, formatfilterList);
            objpams.Add(3, Constants.strModuleMusicFullPath);

            // As a background thread, the load does not keep the process alive after the UI
            // closes.
            loadThread.IsBackground = true;
            // The worker reads this name through Thread.CurrentThread.Name and compares it with
            // strThreadFlg to tell whether it is still current.
            loadThread.Name = this.strThreadFlg;

            SearchThread objthrdinfo = new SearchThread();

            objthrdinfo.name = loadThread.Name;
            objthrdinfo.thrd = loadThread;
            objthrdinfo.state = SearchThreadState.SEARCH_THREAD_READDATA;

            this.thrdList.AddItem(objthrdinfo);

            // Final widths are 194 for column 0, 57 for column 1 (the loop below runs once, with i
            // = 1), 97 for column 2 and 77 for every later column, replacing the widths 196, 116,
            // 80, 105 and 105 set in CreateTreeListViewColumns.
            this.FileTreeListView.Columns[0].Width = 194;
            for (int i = 1; i < 2; i++)
            {
                this.FileTreeListView.Columns[i].Width = 57;
            }

            this.FileTreeListView.Columns[2].Width = 97;

            for (int i = 3; i < this.FileTreeListView.Columns.Count; i++)
            {
                this.FileTreeListView.Columns[i].Width = 77;
            }
            // The thread starts only after the columns and widths exist, so the first rows it adds
            // land in a prepared view.
            loadThread.Start(objpams);

        }
        /// <summary>
        /// change language text
        /// </summary>
        public void ChangeLanguageText()
        {
            // Header text is chosen by column index 0 to 4; any column beyond index 4 keeps its
            // text.
            foreach (ColumnHeader ch in FileTreeListView.Columns)
            {
                switch (ch.Index)
                {
                    case 0:
                        {
                            ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture);
                        }
                        break;
                    case 1:
                        {
                            ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Time_Caption", SystemInfo.MyCulture);
                        }
                        break;
                    case 2:
                        {
                            ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Artist_Caption", SystemInfo.MyCulture);
                        }
                        break;
                    case 3:
                        {
                            ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Album_Caption", SystemInfo.MyCulture);
                        }
                        break;
                    case 4:
                        {
                            ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Genre_Caption", SystemInfo.MyCulture);
                        }
                        break;
                }
            }

            this.myGridViewMenu.radMenuArrangeBy.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByName.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByName_Text", SystemInfo.MyCulture);
            // The arrange entries reuse the column captions of the columns they sort: "date
            // modified" sorts column 1 (Time), "size" sorts column 2 (Artist) and "type" sorts
            // column 3 (Album).
            this.myGridViewMenu.radMenuArrangeByDateModified.Text = SystemInfo.MyResManager.GetString("GridHeader_Time_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeBySize.Text = SystemInfo.MyResManager.GetString("GridHeader_Artist_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByType.Text = SystemInfo.MyResManager.GetString("GridHeader_Album_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeGenre.Text = SystemInfo.MyResManager.GetString("GridHeader_Genre_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
        }
        /// <summary>
        /// create gridview header
        /// </summary>
        public void CreateTreeListViewColumns()
        {
            // Five columns are rebuilt in order Name, Time, Artist, Album, Genre, and
            // AddItemToFileList fills sub-items in that same order.
            this.FileTreeListView.Columns.Clear();

            ColumnHeader myHeader = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture), 196, 0);
            this.FileTreeListView.Columns.Add(myHeader);

            // 56 + 60 gives a width of 116; the Album and Genre columns get 90 + 15 = 105.
            myHeader = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Time_Caption", SystemInfo.MyCulture), 56 + 60, 1);
            this.FileTreeListView.Columns.Add(myHeader);

            myHeader = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Artist_Caption", SystemInfo.MyCulture), 80, 2);
            this.FileTreeListView.Columns.Add(myHeader);

            myHeader = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Album_Caption", SystemInfo.MyCulture), 90 + 15, 3);
            this.FileTreeListView.Columns.Add(myHeader);

            myHeader = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Genre_Caption", SystemInfo.MyCulture), 90 + 15, 4);
            this.FileTreeListView.Columns.Add(myHeader);
        }
        private ColumnHeader CreateTemplateViewColumn(string headerText, int width, int ShowIndex)
        {
            ColumnHeader iColumn = new ColumnHeader();
            iColumn.Text = headerText;
            iColumn.Width = width;
            // DisplayIndex is set to the column's position, so the display order matches the order
            // the columns are added in.
            iColumn.DisplayIndex = ShowIndex;
            return iColumn;
        }

        /// <summary>
        /// Signature used with Invoke, so rows are built on the UI thread together with the name of
        /// the thread that produced them.
        /// </summary>
        delegate void AddTreeListViewItemDelegate(MusicFileInfoObject entry, string strTheadName);
        AddTreeListViewItemDelegate ALID;

        /// <summary>
        /// add music item to the gridview
        /// </summary>
        /// <param name="entry">file entity</param>
        /// <param name="strThreadName">current threadname</param>
        public void AddItemToFileList(MusicFileInfoObject entry, string strThreadName)
        {
            // Rows from an older load, or rows that arrive while the window is inactive, are
            // dropped; because this runs on the UI thread through Invoke, it sees the latest flag.
            if (this.strThreadFlg != strThreadName || false == blnActiveWindow)
            {
                return;
            }
            TreeListViewItem item = null;
            bool blnAddFlag = false;
            try
            {
                item = new TreeListViewItem(entry.Name);
                // Sub-items follow column order 1 to 4: Track, Artist, Album, Genre.
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Track));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Artist));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Album));
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, entry.Genre));

                // The full file path stored in Tag is read back as TreeViewFolderData by
                // LoadMusicHash, DoDelete, double-click and new-playlist-from-selection.
                item.Tag = new TreeViewFolderData(entry.FullName, true);
                // Set only when every building step succeeds, so an entry whose fields throw is
                // skipped with no row.
                blnAddFlag = true;
            }
            catch
            {
            }

            if (blnAddFlag)
            {
                try
                {
                    // Locking the view keeps the icon add and the item add together, so when three
                    // icons exist the new row gets ImageIndex 2 and points at its own icon.
                    System.Threading.Monitor.Enter(this.FileTreeListView);

                    this.imagelist.Images.Add(entry.SmallIcon);
                    item.ImageIndex = this.imagelist.Images.Count - 1;

                    this.FileTreeListView.Items.Add(item);
                }
                catch
                {
                }
                finally
                {
                    // Released in finally, so a throwing Add cannot leave the view locked.
                    System.Threading.Monitor.Exit(this.FileTreeListView);
                }
            }
        }
        /// <summary>
        /// get all music item from specified playlist
        /// </summary>
        /// <param name="htp">parameters</param>
        private void GetAllMusicFromPlayList(object htp)
        {
            try
            {
                Hashtable objpams = (Hashtable)htp;
                PlayListItem playListItem = (PlayListItem)objpams[0];
                List<string> formatfilterList = (List<string>)objpams[2];


                // Each playlist entry holds a path relative to the music root, and the loop below
                // resolves it against that root.
                List<MusicItem> entries = PlayListManager.GetMusicEntryFromPlayList(playListItem);

                string strCurrThreadName = Thread.CurrentThread.Name;

                foreach (MusicItem entry in entries)
                {
                    // Checked before every entry, so a newer load or a deactivated window ends
                    // this loop within one entry.
                    if (this.strThreadFlg != strCurrThreadName || false == blnActiveWindow)
                    {
                        break;
                    }

                    List<object> list = null;
                    MusicFileInfoObject objfileinfo = null;
                    // The root has its trailing backslash trimmed before the entry's path is
                    // appended, so the entry path must begin with a separator; for example, root
                    // "C:\Music\" with entry "\a.mp3" gives "C:\Music\a.mp3".
                    string path = Constants.strModuleMusicFullPath.TrimEnd('\\') + entry.FullPath;

                    // Entries whose file no longer exists are skipped with no row.
                    if (File.Exists(path))
                    {
                        // The normalized full path is the key into the shared file cache
                        // SystemInfo.htprinoDorFiles.
                        string FullNameFullPath = Path.GetFullPath(path);

                        if (null != SystemInfo.htprinoDorFiles)
                        {
                            if (null != SystemInfo.htprinoDorFiles[FullNameFullPath])
                            {

                                // A cache value is a list whose first element is the file's
                                // MusicFileInfoObject; a missing or empty list counts as a cache
                                // miss.
                                list = SystemInfo.htprinoDorFiles[FullNameFullPath] as List<object>;
                                if (null != list && 0 < list.Count)
                                {
                                    objfileinfo = list[0] as MusicFileInfoObject;
                                }
                            }
                        }

                        try
                        {
                            // On a cache miss, the info is read from disk and is shown and cached
                            // only if its extension passes the filter.
                            if (null == objfileinfo)
                            {
                                FileInfo fi = new FileInfo(path);
                                objfileinfo = new MusicFileInfoObject(fi);
                                if (formatfilterList.Contains(objfileinfo.ExtensionName.ToLower()))
                                {
                                    if (null == list)
                                    {
                                        list = new List<object>();
                                    }
                                    // The list is cleared first, so the cached list holds exactly
                                    // this one info object.
                                    list.Clear();
                                    list.Add(objfileinfo);


                                    // A stale or inactive load breaks here before showing the row,
                                    // so the cache is not written for this file either.
                                    if (strCurrThreadName != this.strThreadFlg || false == blnActiveWindow)
                                    {
                                        break;
                                    }

                                    try
                                    {
                                        this.Invoke(ALID, new object[] { objfileinfo, strCurrThreadName });
                                    }
                                    catch
                                    {
                                    }

                                    // The cache is written after the Invoke attempt, so the file
                                    // is cached even when adding the row failed.
                                    SystemInfo.htprinoDorFiles[FullNameFullPath] = list;
                                }
                            }
                            else if (formatfilterList.Contains(objfileinfo.ExtensionName.ToLower()))
                            {
                                if (strCurrThreadName != this.strThreadFlg || false == blnActiveWindow)
                                {
                                    break;
                                }

                                // A failure here falls to this entry's catch, so the loop moves on
                                // to the next entry.
                                this.Invoke(ALID, new object[] { objfileinfo, strCurrThreadName });
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                //add hash value to load all music by paging, on the UI thread and only for the current load
                this.Invoke(new MethodInvoker(delegate { if (strCurrThreadName == this.strThreadFlg && blnActiveWindow) { LoadMusicHash(); } }));
            }
            catch
            {
            }
        }

        /// <summary>
        /// search music in specified playlist
        /// </summary>
        /// <param name="htp">parameters</param>
        private void SearchAllMusicInPlayLists(object htp)
        {
            try
            {
                Hashtable objpams = htp as Hashtable;
                // Key 3 starts as the music root and is replaced by each subfolder during
                // recursion.
                string folderPath = (string)objpams[3];
                string keyword = objpams[1] as string;
                List<string> formatfilterList = objpams[2] as List<string>;
                FileSystemInfo[] items;

                // A folder that cannot be listed becomes an empty array, so that level simply adds
                // nothing.
                try
                {
                    DirectoryInfo dirinfo = new DirectoryInfo(folderPath);
                    items = dirinfo.GetFileSystemInfos();
                }
                catch
                {
                    items = new FileSystemInfo[0];
                }

                // Recursive calls run on the same thread, so each level sees the same name and
                // stops together when the load goes stale.
                string strCurrThreadName = Thread.CurrentThread.Name;

                for (int i = 0; i < items.Length; i++)
                {
                    if (strCurrThreadName != this.strThreadFlg || false == blnActiveWindow)
                    {
                        break;
                    }

                    #region Buid FileBrowserItem
                    // Lower-cased so that it can be compared with the lower-case filter list.
                    string extName = items[i].Extension.ToLower();
                    MusicFileInfoObject objfileinfo = new MusicFileInfoObject(items[i]);
                    FileInfo fi = new FileInfo(items[i].FullName);
                    // Hidden entries are skipped, including hidden folders, which are never
                    // descended into.
                    if ((fi.Attributes & FileAttributes.Hidden) == 0)
                    {
                        if ((fi.Attributes & FileAttributes.Directory) != 0)
                        {
                            // The outer call has already read its items array, so overwriting key
                            // 3 only redirects the nested call; each later subfolder sets it again
                            // before recursing.
                            objpams[3] = items[i].FullName;

                            // A break inside the nested call ends only that level, and this loop
                            // then checks the flag again itself.
                            SearchAllMusicInPlayLists(objpams);
                        }
                        else if (null != objfileinfo && formatfilterList.Contains(extName)
                            && PlayListManager.GetMusicEntryFromPlayList((PlayListItem)objpams[0]).Exists(m => string.Equals(Path.GetFullPath(Constants.strModuleMusicFullPath.TrimEnd('\\') + m.FullPath), items[i].FullName, StringComparison.OrdinalIgnoreCase)))
                        {
                            // Files reach this point only when they are .mp3 and their full path
                            // equals, ignoring case, the resolved path of an entry in the
                            // playlist; the playlist is fetched again for every candidate. The
                            // keyword matches as a case-insensitive substring of Album, Artist or
                            // Name, so "bea" matches the artist "The Beatles".
                            if ((objfileinfo.Album != null && objfileinfo.Album.ToLower().IndexOf(keyword.ToLower()) > -1) ||
                              (objfileinfo.Artist != null && objfileinfo.Artist.ToLower().IndexOf(keyword.ToLower()) > -1) ||
                              (objfileinfo.Name != null && objfileinfo.Name.ToLower().IndexOf(keyword.ToLower()) > -1)
                              )
                            {
                                if (strCurrThreadName != this.strThreadFlg || false == blnActiveWindow)
                                {
                                    break;
                                }

                                try
                                {
                                    // A failed add is ignored, and the search continues with the
                                    // next item.
                                    this.Invoke(ALID, new object[] { objfileinfo, strCurrThreadName });
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    #endregion//Buid FileBrowserItem
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// execute
        /// </summary>
        private void Execute()
        {
            FullPathExecute("");
        }

        /// <summary>
        /// execute by full path
        /// </summary>
        /// <param name="fullPath"></param>
        private void FullPathExecute(string fullPath)
        {
            // Only existing paths go on; the directory attribute then filters out folders, so only
            // files raise the event.
            if (!FileManager.FileExists(fullPath))
            {
                return;
            }
            FileInfo fi = new FileInfo(fullPath);

            if ((fi.Attributes & FileAttributes.Directory) == 0)
            {
                OnMyListviewItemDoubleClicked(fullPath);
            }
        }

        /// <summary>
        /// when listview_item is doubleclicked
        /// </summary>
        /// <param name="strFullPath"></param>
        protected virtual void OnMyListviewItemDoubleClicked(string strFullPath)
        {
            // With no subscriber, a double-click does nothing beyond updating the hash and
            // highlight.
            if (this.MyMusicItemDoubleClicked != null)
                this.MyMusicItemDoubleClicked.Invoke(strFullPath);
        }

        /// <summary>
        /// create new playlist
        /// </summary>
        public void radMenuNewFolder_Click(object sender, EventArgs e)
        {
            #region menuItem Event
            PlayListItem playItem = new PlayListItem();
            // The name is derived by GetLastNameInDirectory from the localized "UntitledPlaylist"
            // base, and the index comes from GetMaxPlayListIndex.
            playItem.PlayListName = PlayListManager.GetLastNameInDirectory(SystemInfo.htNewFolderName["UntitledPlaylist"] as string);
            playItem.PlayListIndex = PlayListManager.GetMaxPlayListIndex() ;
            PlayListManager.AddPlayList(playItem);

            // After adding the playlist, the tree under "radNodMyPlayList" is reloaded, and its
            // last visible node is selected if there is one.
            RadTreeView myTreeView = this.Tag as RadTreeView;
            //刷新myPlayList
            TreeManager.LoadPlayList(myTreeView, "radNodMyPlayList");

            if (myTreeView.LastVisibleNode != null)
            {
                myTreeView.LastVisibleNode.Selected = true;
            }
            #endregion//menuItem Event
        }

        /// <summary>
        /// create new playlist from the selection
        /// </summary>
        public void radMenuNewFolderFromSelection_Click(object sender, EventArgs e)
        {

            #region menuItem Event for musics
            // Without a selection, nothing is created, so this handler never adds an empty
            // playlist.
            if (this.FileTreeListView.SelectedItems.Count < 1)
            {
                return;
            }

            PlayListItem playItem = new PlayListItem();
            playItem.PlayListName = PlayListManager.GetLastNameInDirectory(SystemInfo.htNewFolderName["UntitledPlaylist"] as string);
            playItem.PlayListIndex = PlayListManager.GetMaxPlayListIndex() ;
            PlayListManager.AddPlayList(playItem);

            foreach (TreeListViewItem lvi in this.FileTreeListView.SelectedItems)
            {
                MusicItem musicItem = new MusicItem();
                TreeViewFolderData tvfd = (TreeViewFolderData)lvi.Tag;
                // The absolute row path is turned back into a path relative to the music root by
                // removing the normalized root; for example, "C:\Music\a\b.mp3" with root
                // "C:\Music" becomes "\a\b.mp3", the form that GetAllMusicFromPlayList appends to
                // the root.
                musicItem.FullPath = tvfd.FullPath.TrimEnd('\\').Replace(Path.GetFullPath(Constants.strModuleMusicFullPath.TrimEnd('\\')), "").Trim();
                PlayListManager.AddMusicInPlayList(playItem, musicItem);
            }

            RadTreeView myTreeView = this.Tag as RadTreeView;
            //刷新myPlayList
            TreeManager.LoadPlayList(myTreeView, "radNodMyPlayList");
            #endregion//menuItem Event for musics
        }

        /// <summary>
        /// init winform grid view menu
        /// </summary>
        private void InitGridViewMenu()
        {
            // Called once from Load; each call attaches the click handlers again with +=, so
            // repeated calls would run each handler several times.
            this.myGridViewMenu.radMenuArrangeBy.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeBy.Visibility = ElementVisibility.Visible;

            // The new-folder entry is hidden in this view, and the delete and refresh entries are
            // shown.
            this.myGridViewMenu.radMenuNewFolder.Visibility = ElementVisibility.Collapsed;

            this.myGridViewMenu.radMenuArrangeByName.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeByName.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByName_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByName.Click += new EventHandler(radMenuArrangeByName_Click);

            this.myGridViewMenu.radMenuArrangeByDateModified.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeByDateModified.Text = SystemInfo.MyResManager.GetString("GridHeader_Time_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByDateModified.Click += new EventHandler(radMenuArrangeByDateModified_Click);

            this.myGridViewMenu.radMenuArrangeBySize.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeBySize.Text = SystemInfo.MyResManager.GetString("GridHeader_Artist_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeBySize.Click += new EventHandler(radMenuArrangeBySize_Click);

            this.myGridViewMenu.radMenuArrangeByType.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeByType.Text = SystemInfo.MyResManager.GetString("GridHeader_Album_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByType.Click += new EventHandler(radMenuArrangeByType_Click);
            
            this.myGridViewMenu.radMenuArrangeGenre.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeGenre.Text = SystemInfo.MyResManager.GetString("GridHeader_Genre_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeGenre.Click += new EventHandler(radMenuArrangeGenre_Click);

            this.myGridViewMenu.radMenuDelete.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuDelete.Click += new EventHandler(radMenuDelete_Click);

            this.myGridViewMenu.radMenuRefresh.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRefresh.Click += new EventHandler(radMenuRefresh_Click);


            // Re-applies all captions, including the column headers, from the current culture.
            this.ChangeLanguageText();
        }

        /// <summary>
        /// refresh
        /// </summary>
        private void radMenuRefresh_Click(object sender, EventArgs e)
        {
            // Refresh reloads the whole playlist with no keyword.
            this.BindEntriesToTreeListView(String.Empty, String.Empty, false);
        }

        /// <summary>
        /// delete music in selection from specified playList
        /// </summary>
        public void radMenuDelete_Click(object sender, EventArgs e)
        {
            this.DoDelete();
        }

        /// <summary>
        /// delete 
        /// </summary>
        private void DoDelete()
        {
            try
            {
                // Does nothing when no row is selected.
                if (null == this.FileTreeListView.SelectedItems || 0 == this.FileTreeListView.SelectedItems.Count)
                {
                    return;
                }
                foreach (TreeListViewItem lvi in this.FileTreeListView.SelectedItems)
                {
                    //删除playList
                    MusicItem musicItem = new MusicItem();
                    TreeViewFolderData tvfd = (TreeViewFolderData)lvi.Tag;
                    // The absolute path stored in the row's Tag is passed as the music item's path
                    // to DelMusicFromPlayList.
                    musicItem.FullPath = tvfd.FullPath;
                    PlayListManager.DelMusicFromPlayList(this._PlayListItem, musicItem);

                    // Child rows are removed from their parent's collection, and top-level rows
                    // are removed from the view itself.
                    if (null != lvi.Parent)
                    {
                        lvi.Parent.Items.Remove(lvi);
                    }
                    else
                    {
                        this.FileTreeListView.Items.Remove(lvi);
                    }
                }

                //delete selected mp3 from hashlist
                if (SystemInfo.CurrDoubleClick_Page == "listViewThumbNails" || SystemInfo.CurrDoubleClick_Page == "listViewDetails")
                {
                    // When the current play list came from one of the list pages, the hash is
                    // rebuilt from the remaining rows, and any listener registered in
                    // MydelegateMusicDelete is told about the removal.
                    this.LoadMusicHash();
                    //Execute the delegate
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

        /// <summary>
        /// arrange column by type
        /// </summary>
        private void radMenuArrangeByType_Click(object sender, EventArgs e)
        {
            // Each arrange entry sorts a fixed column (Type 3, Genre 4, Name 0, DateModified 1,
            // Size 2) and then rebuilds the hash, so play order follows the new sort.
            ColumnClickEventArgs ne = new ColumnClickEventArgs(3);
            this.FileTreeListView.ExecuteMusicOrder(ne);
            this.LoadMusicHash();
        }

        /// <summary>
        /// arrange column by  Genre
        /// </summary>
        private void radMenuArrangeGenre_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs ne = new ColumnClickEventArgs(4);
            this.FileTreeListView.ExecuteMusicOrder(ne);
            this.LoadMusicHash();
        }

        /// <summary>
        /// arrange column by name
        /// </summary>
        public void radMenuArrangeByName_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs ne = new ColumnClickEventArgs(0);
            this.FileTreeListView.ExecuteMusicOrder(ne);
            this.LoadMusicHash();
        }

        /// <summary>
        /// arrange column by column click
        /// </summary>
        private void FileTreeListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            {
                // Header clicks use the same sort path as the menu entries, followed by a hash
                // rebuild.
                FileTreeListView.ExecuteMusicOrder(e);
                this.LoadMusicHash();
            }
        }

        /// <summary>
        /// arrange column by Date modified
        /// </summary>
        public void radMenuArrangeByDateModified_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs ne = new ColumnClickEventArgs(1);
            this.FileTreeListView.ExecuteMusicOrder(ne);
            this.LoadMusicHash();
        }

        /// <summary>
        /// arrange column by Artist
        /// </summary>
        public void radMenuArrangeBySize_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs ne = new ColumnClickEventArgs(2);
            this.FileTreeListView.ExecuteMusicOrder(ne);
            this.LoadMusicHash();
        }

        #region Gridview Selection Options
        /// <summary>
        /// set context menu's status
        /// </summary>
        private void SetContentMenu()
        {
            // Delete is enabled only while at least one row is selected.
            if (null == this.FileTreeListView.SelectedItems || 0 == this.FileTreeListView.SelectedItems.Count)
            {
                this.myGridViewMenu.radMenuDelete.Enabled = false;
                return;
            }
            this.myGridViewMenu.radMenuDelete.Enabled = true;
        }
        #endregion//GridView Selection Options

        /// <summary>
        /// Remembers the last button released over the view, so that DoubleClick can ignore
        /// right-button double-clicks.
        /// </summary>
        private MouseButtons m_MB;
        private void FileTreeListView_MouseUp(object sender, MouseEventArgs e)
        {
            m_MB = e.Button;

            if (sender != null)
            {
                // A single right-click refreshes the menu state and shows the context menu at the
                // cursor's screen position; any error while showing it is ignored.
                if (e.Clicks < 2)
                {
                    if (e.Button == MouseButtons.Right)
                    {
                        this.SetContentMenu();
                        #region TestForWindowsContextMenu

                        try
                        {
                        
                            Point point = ((Control)sender).PointToScreen(e.Location);
                            this.myGridViewMenu.radGridViewMenu.Show(point.X, point.Y);
                        }
                        catch
                        {
   
                        }



                        #endregion
                    }
                }
            }
        }

        private void frmPlaylistViewDetails_Load(object sender, EventArgs e)
        {
            // This static setting turns off cross-thread access checks for every control in the
            // process, not just this form.
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
            // The first load starts before the menu is wired, so the menu handlers exist only once
            // Load finishes.
            BindEntriesToTreeListView(String.Empty, String.Empty,false);
            this.InitGridViewMenu();
        }


        public void LoadMusicHash()
        {
            try
            {
                // The hash is rebuilt only when the current page is one of the two list pages;
                // otherwise SystemInfo.infoHashlist is left unchanged.
                if (SystemInfo.CurrDoubleClick_Page == "listViewThumbNails" || SystemInfo.CurrDoubleClick_Page == "listViewDetails")
                {
                    //record the index of current playing music
                    int currentMusicindex = SystemInfo.MusicIndex;
                    string currentMusicPath = String.Empty;

                    // The playing track's path is captured before the hash is replaced, so its new
                    // row index can be found afterwards.
                    if (SystemInfo.infoHashlist.Count > currentMusicindex)
                    {
                        currentMusicPath = SystemInfo.infoHashlist[currentMusicindex].ToString();
                    }

                    //start to load hash
                    Hashtable mp3Hashlist = new Hashtable();
                    foreach (TreeListViewItem mp3ListItem in this.FileTreeListView.Items)
                    {
                        // Keys are the row indexes 0 to n-1 in view order, and values are the full
                        // paths from each row's Tag.
                        mp3Hashlist.Add(mp3ListItem.Index, ((TreeViewFolderData)mp3ListItem.Tag).FullPath);
                    }

                    // An empty view leaves the previous hash in place.
                    if (mp3Hashlist.Count > 0)
                    {
                        SystemInfo.infoHashlist = mp3Hashlist;
                        if (!String.IsNullOrEmpty(currentMusicPath))
                        {
                            // The old path is located in the new hash, so a track at index 0 that
                            // sorts to row 3 makes MusicIndex 3, and that row is then highlighted.
                            SystemInfo.MusicIndex = SystemInfo.playlistFind(currentMusicPath);
                            MusicIndex_click(new object(), new EventArgs());
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void FileTreeListView_DoubleClick(object sender, EventArgs e)
        {
            // A right-button double-click is ignored.
            if (m_MB == MouseButtons.Right)
                return;
            // The page is marked before the selection checks, so even a double-click with no
            // selection switches the current page.
            SystemInfo.CurrDoubleClick_Page = "listViewDetails";
            if (this.FileTreeListView.SelectedItems.Count == 0)
            {
                return;
            }
            TreeViewFolderData nodeObj = FileTreeListView.SelectedItems[0].Tag as TreeViewFolderData;
            if (null == nodeObj)
            {
                return;
            }

            // The hash is built before execution, so the player works with this view's order when
            // the event fires.
            this.LoadMusicHash();

            FullPathExecute(nodeObj.FullPath);

            // Highlights the row at the current MusicIndex.
            this.MusicIndex_click(new object(), new EventArgs());

        }

        private void frmPlaylistViewDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (null != this.thrdList)
                {
                    // Clears the recorded load threads and forces a garbage collection while
                    // closing; errors are ignored.
                    this.thrdList.ClearItems();
                }
                GC.Collect();
            }
            catch
            {
            }
        }
        public void MusicIndex_click(object sender, EventArgs e)
        {
            // Only the list pages move the highlight to SystemInfo.MusicIndex in this view.
            if (SystemInfo.CurrDoubleClick_Page == "listViewThumbNails" || SystemInfo.CurrDoubleClick_Page == "listViewDetails")
            {
                //Change the index track from playlist
                SystemInfo.ListIndexChange(this.FileTreeListView, SystemInfo.MusicIndex);
            }
        }

        private void FileTreeListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                // Rename and arrange are disabled while more than one row is selected, and
                // re-enabled otherwise.
                if (this.FileTreeListView.SelectedItems.Count > 1)
                {
                    this.myGridViewMenu.radMenuRename.Enabled = false;
                    this.myGridViewMenu.radMenuArrangeBy.Enabled = false;
                }
                else
                {
                    this.myGridViewMenu.radMenuRename.Enabled = true;
                    this.myGridViewMenu.radMenuArrangeBy.Enabled = true;
                }
            }
            catch
            {
            }
        }

        private void FileTreeListView_MouseMove(object sender, MouseEventArgs e)
        {
            // Resets the cursor to the default arrow on every mouse move over the view.
            this.FileTreeListView.Cursor = Cursors.Default;
        }

        private void FileTreeListView_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key removes the selected rows, using the same path as the menu entry.
            if (e.KeyCode == Keys.Delete)
            {
                if (this.FileTreeListView.SelectedItems.Count > 0)
                {
                    DoDelete();
                }
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer container when disposing, and ignores any error raised during
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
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

        /// <summary>
        /// Designer layout: the view sorts column 0 ascending, all of its event handlers are wired
        /// here, and MoveTimer ticks every 1000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer treeListViewItemCollectionComparer1 = new System.Windows.Forms.TreeListViewItemCollection.TreeListViewItemCollectionComparer();
            this.office2007BlackTheme1 = new Telerik.WinControls.Themes.Office2007BlackTheme();
            this.MoveTimer = new System.Windows.Forms.Timer(this.components);
            this.FileTreeListView = new System.Windows.Forms.TreeListView();
            this.myGridViewMenu = new prinoDor.Libraries.MyGridViewMenu(this.components);
            this.SuspendLayout();
            // 
            // MoveTimer
            // 
            this.MoveTimer.Interval = 1000;
            // 
            // FileTreeListView
            // 
            this.FileTreeListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.FileTreeListView.AllowDrop = true;
            this.FileTreeListView.BackgroundImageTiled = true;
            this.FileTreeListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            treeListViewItemCollectionComparer1.Column = 0;
            treeListViewItemCollectionComparer1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.FileTreeListView.Comparer = treeListViewItemCollectionComparer1;
            this.FileTreeListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FileTreeListView.Font = new System.Drawing.Font("Arial", 8.25F);
            this.FileTreeListView.FullRowSelect = false;
            this.FileTreeListView.HideSelection = false;
            this.FileTreeListView.Location = new System.Drawing.Point(0, 0);
            this.FileTreeListView.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.FileTreeListView.Name = "FileTreeListView";
            this.FileTreeListView.ShowItemToolTips = true;
            this.FileTreeListView.Size = new System.Drawing.Size(518, 269);
            this.FileTreeListView.TabIndex = 4;
            this.FileTreeListView.UseCompatibleStateImageBehavior = false;
            this.FileTreeListView.DoubleClick += new System.EventHandler(this.FileTreeListView_DoubleClick);
            this.FileTreeListView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FileTreeListView_MouseUp);
            this.FileTreeListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.FileTreeListView_ColumnClick);
            this.FileTreeListView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FileTreeListView_MouseMove);
            this.FileTreeListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.FileTreeListView_ItemSelectionChanged);
            this.FileTreeListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FileTreeListView_KeyDown);
            // 
            // myGridViewMenu
            // 
            this.myGridViewMenu.ThemeName = "Office2007Black";
            // 
            // frmPlaylistViewDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(518, 269);
            this.Controls.Add(this.FileTreeListView);
            this.Font = new System.Drawing.Font("Arial", 8.25F);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "frmPlaylistViewDetails";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.frmPlaylistViewDetails_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPlaylistViewDetails_FormClosing);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
