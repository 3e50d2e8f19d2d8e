/*
 * Lists the .mp3 files under a folder in a tree list view with name, track, artist, album and
 * genre columns, and lets the user sort, copy, cut, paste, drag in, delete and play them. Loading
 * runs on background threads: BindEntriesToTreeListView stores a fresh GUID in strThreadFlg and
 * names the scan thread with it, and the scanners and AddAItemInTreeListView compare their thread
 * name with it, so rows from a superseded scan are dropped. Each row is added on the UI thread
 * through Invoke and indexed in SystemInfo.htTableTreeListViewItem by normalized full path, which
 * the paste, cut, delete and rename handlers use to find rows. LoadMusicHash copies the current
 * row order into SystemInfo.infoHashlist so the player's index follows sorting and edits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using prinoDor.Entities;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using Telerik.WinControls;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Telerik.WinControls.Themes;
using Telerik.WinControls.Layouts;
using prinoDor.Libraries;

namespace prinoDor.Music
{
    public partial class frmMusicViewDetails : ShapedForm
    {
        /// <summary>
        /// Signature used to run InitFileTreeList on the list's UI thread through Invoke.
        /// </summary>
        private delegate void FileTreeListBind();

        private List<GridViewColumn> columnsTemplate;
        /// <summary>
        /// Backing delegate for MyMusicItemDoubleClicked; OnMyListviewItemDoubleClicked calls it
        /// with the full path of the activated file.
        /// </summary>
        private OnMp3PlayerEventHandler myMusicItemDoubleClicked;
        private bool IsAnimation;
        /// <summary>
        /// Folder that a full listing shows; it is set by the main constructor and replaced by
        /// SearchFiles whenever a non-empty keyword is given.
        /// </summary>
        private string FilePath = "";
        /// <summary>
        /// Small-icon list bound to the view; every added row appends its own image here and points
        /// at it, and each bind clears it.
        /// </summary>
        private ImageList imagelist;
        /// <summary>
        /// Copied from the TreeNodObjAttach passed to the main constructor.
        /// </summary>
        private string strFocusChildItemName = string.Empty;
        /// <summary>
        /// Holds FilePathList, the full paths of the selected rows, which the copy, cut and delete
        /// commands act on.
        /// </summary>
        private FileManager _FileManager;

        /// <summary>
        /// Folder watcher; StartFileWatcher cancels the previous one before creating a new one, so
        /// at most one listener feeds OnFileChanged.
        /// </summary>
        private global::prinoDorBLL.FileWatcherManager fwManager;

        private TreeListViewManager _ListViewManager;
        private TreeNodObjAttach _TreeNodObjAttach;
        /// <summary>
        /// Matches AddAItemInTreeListView; the thread name travels with each item so the UI thread
        /// can reject items from a superseded scan.
        /// </summary>
        private delegate void AddTreeListViewItemDelegate(MusicFileInfoObject entry, string strThreadName);
        private delegate void RefreshFileRenameDelegate(string OldFileFullPath, string NewFileFullPath);
        private System.Windows.Forms.Timer _DragDropTimer;
        /// <summary>
        /// Set only by the two-argument constructor; scan and copy threads Invoke it to add one row
        /// on the UI thread.
        /// </summary>
        private AddTreeListViewItemDelegate ALBIDelegate;
        /// <summary>
        /// Button of the last MouseUp on the list; the DoubleClick handler ignores double clicks
        /// made with the right button.
        /// </summary>
        private MouseButtons m_MB;

        /// <summary>
        /// Raised with the full path of a file double-clicked in the list; add and remove combine
        /// handlers into myMusicItemDoubleClicked.
        /// </summary>
        public event OnMp3PlayerEventHandler MyMusicItemDoubleClicked
        {
            add
            {
                myMusicItemDoubleClicked = (OnMp3PlayerEventHandler)Delegate.Combine(myMusicItemDoubleClicked, value);
            }
            remove
            {
                myMusicItemDoubleClicked = (OnMp3PlayerEventHandler)Delegate.Remove(myMusicItemDoubleClicked, value);
            }
        }

        /// <summary>
        /// Every scan and copy thread is registered here, and the list is cleared when the form
        /// closes.
        /// </summary>
        private ThreadList thrdList = new ThreadList();
        /// <summary>
        /// Generation token: the Name of the current scan thread. Threads whose name differs stop
        /// their loops, and their queued rows are discarded. Copy threads reuse the current value,
        /// so their rows count as current until the next bind.
        /// </summary>
        private string strThreadFlg = string.Empty;
        /// <summary>
        /// When false, scan loops break at their next check and AddAItemInTreeListView ignores
        /// incoming items; DeActiveWindow sets it.
        /// </summary>
        public bool blnActiveWindow = true;


        /// <summary>
        /// Sets up only the designer controls and the context menu; imagelist, the managers and
        /// ALBIDelegate stay null, so list binding needs the two-argument constructor.
        /// </summary>
        public frmMusicViewDetails()
        {
            try
            {
                InitializeComponent();
                InitGridViewMenu();
            }
            catch (Exception ex)
            {
                // Any construction failure shows the localized ExceptionInfo message instead of
                // propagating.
                SystemInfo.SysInformation(SystemInfo.MyResManager.GetString("ExceptionInfo", SystemInfo.MyCulture));
            }
        }

        /// <summary>
        /// Main constructor: records the folder to list, publishes it as
        /// TreeManager.CurrentFolderPath, and creates the image list, managers and add delegate the
        /// bind path depends on. Exceptions are swallowed, so a failure leaves the later fields
        /// null.
        /// </summary>
        public frmMusicViewDetails(TreeNodObjAttach nodObjAttach, bool isanimation)
        {
            try
            {
                InitializeComponent();
                this.FilePath = nodObjAttach.FolderFullPath;
                this._TreeNodObjAttach = nodObjAttach;
                this.strFocusChildItemName = nodObjAttach.FocusChildItemName;
                // Paste, drag-drop and the Refresh command all target this shared current folder
                // rather than FilePath.
                TreeManager.CurrentFolderPath = FilePath;

                imagelist = new ImageList();
                // Binding the list before rows exist lets each row's ImageIndex resolve against
                // imagelist.
                FileTreeListView.SmallImageList = imagelist;
                _ListViewManager = new TreeListViewManager(this.FileTreeListView, this);
                _FileManager = new FileManager(this);
                // Must be set before any scan starts, because every scan thread Invokes this
                // delegate to add rows.
                ALBIDelegate = AddAItemInTreeListView;

                // Runs after InitializeComponent because it configures myGridViewMenu, which the
                // designer code creates.
                InitGridViewMenu();
            }
            catch
            {

            }
            
        }

        /// <summary>
        /// Passing false stops running scans at their next check and makes rows still queued for
        /// the UI thread be dropped.
        /// </summary>
        public void DeActiveWindow(bool flg)
        {
            blnActiveWindow = flg;
        }

        /// <summary>
        /// First display runs a full listing of FilePath on a background thread.
        /// </summary>
        private void UFormViewDetails_Load(object sender, EventArgs e)
        {
            try
            {
                // This static setting turns off the WinForms cross-thread access check for all
                // controls in the process, not only this form.
                System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;

                BindEntriesToTreeListView(FilePath, "", false);

                
            }
            catch (Exception ex)
            {
                SystemInfo.SysInformation(SystemInfo.MyResManager.GetString("ExceptionInfo", SystemInfo.MyCulture));
            }
        }

        /// <summary>
        /// A non-empty keyword searches under path and makes path the new FilePath; an empty
        /// keyword lists FilePath in full. For example SearchFiles(@"C:\M", "abc") then
        /// SearchFiles(x, "") lists C:\M, whatever x is. A null keyword throws on Length.
        /// </summary>
        public void SearchFiles(string path, string keyword)
        {
            if (keyword.Length > 0)
            {
                FilePath = path;
                BindEntriesToTreeListView(path, keyword,true);
            }
            else
            {
                BindEntriesToTreeListView(FilePath, "",false);
            }
        }

        /// <summary>
        /// Empties the rows and rebuilds all six columns with the current language's captions.
        /// </summary>
        private void InitFileTreeList()
        {
            FileTreeListView.Items.Clear();

            CreateTreeListViewColumns();

        }

        #region listen 对 指定文件夹监听
        /// <summary>
        /// Watches the folder and all subfolders for *.mp3 changes of any kind and routes them to
        /// OnFileChanged. Exceptions, such as an invalid path, are swallowed and leave no watcher
        /// running.
        /// </summary>
        private void StartFileWatcher(Object path)
        {
            try
            {
                string strWatchPath = Path.GetFullPath(path.ToString());


                if (fwManager != null)
                {
                    // Cancels the old listener first so events from a previous folder stop
                    // arriving.
                    fwManager.CancelListener();
                }

                fwManager = new global::prinoDorBLL.FileWatcherManager();

                FileWatcher.WatcherInfo _WatcherInfo = new FileWatcher.WatcherInfo();

                // Reports renames, attribute, size, time and security changes as well as creations
                // and deletions.
                _WatcherInfo.ChangesFilters = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime | NotifyFilters.Security;
                _WatcherInfo.IncludeSubFolders = true;
                _WatcherInfo.WatchesFilters = WatcherChangeTypes.All;
                _WatcherInfo.WatchForDisposed = true;
                _WatcherInfo.WatchForError = false;
                _WatcherInfo.WatchPath = strWatchPath;
                _WatcherInfo.BufferKBytes = 32;
                _WatcherInfo.MonitorPathInterval = 2000;
                _WatcherInfo.FileFilter = "*.mp3";

                // Listening starts before the handler below is attached.
                fwManager.FilesListener(_WatcherInfo, strWatchPath);

                fwManager.OnFileChanged += new global::prinoDorBLL.FileChanged(OnFileChanged);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Starts a new listing generation: clears the path index and image list, empties the rows
        /// on the UI thread, then starts a background thread that walks path recursively and adds
        /// rows one at a time. isSearch picks keyword search or a full listing. Any thread from an
        /// earlier call sees the new token and stops.
        /// </summary>
        public void BindEntriesToTreeListView(string path, string keyword,bool isSearch)
        {
            // Row index is rebuilt by this generation; paste, cut and rename lookups miss until
            // rows are added again.
            SystemInfo.htTableTreeListViewItem.Clear();
            // New token; every earlier scan and copy thread now carries a stale name.
            strThreadFlg = Guid.NewGuid().ToString();

            // Normalizes the root the same way the index keys are built, e.g. "C:\Music\" becomes
            // "C:\Music".
            path = Path.GetFullPath(path).TrimEnd('\\');

            List<string> newFileExtList = new List<string>();
            // Only this extension is listed, compared against lower-cased file extensions.
            newFileExtList.Add(".mp3");

            // Images are cleared here and rows inside InitFileTreeList, so a fresh generation
            // starts its image indexes at 0.
            imagelist.Images.Clear();

            try
            {
                // Invoke runs InitFileTreeList on the list's UI thread and waits for it; when the
                // caller is already on that thread it runs directly. Failures are swallowed so the
                // scan still starts.
                FileTreeListView.Invoke(new FileTreeListBind(InitFileTreeList));
            }
            catch
            {
            }

            Thread scan;

            if (isSearch)
            {
                scan = new Thread(SearchFilesByKeyWordFromDirectory);
            }
            else
            {
                scan = new Thread(GetAllFilesByKeyWordFromDirectory);
            }

            

            // Thread argument with keys 0 path, 1 keyword, 2 extension list, 3 isSearch; the
            // recursive scanners reuse this table and overwrite key 0 for each subfolder.
            Hashtable htp = new Hashtable();
            htp.Add(0, path);
            htp.Add(1, keyword);
            htp.Add(2, newFileExtList);
            htp.Add(3, isSearch);

            scan.IsBackground = true;
            // The thread name is the generation token the scanners compare with strThreadFlg.
            scan.Name = strThreadFlg;

            SearchThread myThread = new SearchThread();
            myThread.searchdir = path;
            myThread.name = scan.Name;
            myThread.thrd = scan;
            myThread.state = SearchThreadState.SEARCH_THREAD_UNKNOWN;
            thrdList.AddItem(myThread);
            // Resets widths after InitFileTreeList rebuilt the columns; column 5 keeps width 0 and
            // stays hidden.
            FileTreeListView.Columns[0].Width = 194;
            FileTreeListView.Columns[1].Width = 57;
            FileTreeListView.Columns[2].Width = 97;
            for (int i = 3; i < 5; i++)
            {
                FileTreeListView.Columns[i].Width = 77;
            }
            // The scan runs as a background thread, so it does not keep the process alive after
            // the form closes.
            scan.Start(htp);


        }

        /// <summary>
        /// 通过关键字获得符合条件的文件
        /// </summary>
        /// <param name="htp"></param>
        public void SearchFilesByKeyWordFromDirectory(Object htp)
        {
            // Depth-first walk of the folder in hashtable[0]; each non-hidden .mp3 whose name,
            // artist or album contains the keyword, case-insensitively, is sent to the UI thread
            // as a row. Folders are searched recursively on the same thread.
            try
            {
                Hashtable hashtable = htp as Hashtable;
                string path = hashtable[0] as string;
                string keyword = hashtable[1] as string;
                List<string> newFileExtList = hashtable[2] as List<string>;
                bool isSearch = (bool)hashtable[3];
                FileSystemInfo[] directoryInfos;

                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(path);
                    // A missing or unreadable folder yields an empty array, so it contributes
                    // nothing and the walk continues with its siblings.
                    directoryInfos = dirInfo.GetFileSystemInfos();
                }
                catch
                {
                    directoryInfos = new FileSystemInfo[0];
                }

                string fileType;
                // Read once; recursive calls run on the same thread and therefore carry the same
                // name.
                string strThreadName = Thread.CurrentThread.Name;
                for (int i = 0; i < directoryInfos.Length; i++)
                {
                    // Break ends only this folder's loop; the parent level checks again at its
                    // next entry, so the whole walk unwinds quickly.
                    if (strThreadName != strThreadFlg || blnActiveWindow == false)
                    {
                        break;
                    }

                    fileType = directoryInfos[i].Extension.ToLower();

                    // A metadata object is built for every entry, folders included, before the
                    // type test.
                    MusicFileInfoObject file = new MusicFileInfoObject(directoryInfos[i]);
                    FileInfo Info = new FileInfo(directoryInfos[i].FullName);
                    // Hidden entries are skipped, and a hidden folder's contents are never
                    // searched.
                    if ((Info.Attributes & FileAttributes.Hidden) == 0)
                    {
                        if ((directoryInfos[i].Attributes & FileAttributes.Directory) != 0)
                        {
                            // Overwrites the shared path slot before recursing; this level already
                            // read its own path, so it is not disturbed.
                            hashtable[0] = directoryInfos[i].FullName;
                            SearchFilesByKeyWordFromDirectory(hashtable);
                        }
                        else
                        {
                            if (file != null )
                            {
                                // Case-insensitive substring match: keyword "day" matches a file
                                // named "Lovely Day", or one whose artist or album contains "Day".
                                if ((!string.IsNullOrEmpty(file.Name) && file.Name.ToLower().IndexOf(keyword.ToLower()) > -1)
                                    || (!string.IsNullOrEmpty(file.Artist) && file.Artist.ToLower().IndexOf(keyword.ToLower()) > -1)
                                    || (!string.IsNullOrEmpty(file.Album) && file.Album.ToLower().IndexOf(keyword.ToLower()) > -1))
                                {
                                    // The extension test comes after the tag match, so only
                                    // matching .mp3 files are added.
                                    if (newFileExtList.Contains(fileType))
                                    {
                                        if (strThreadName != strThreadFlg || blnActiveWindow == false)
                                        {
                                            break;
                                        }
                                        try
                                        {
                                            // Blocks this thread until the UI thread has handled
                                            // the row; a failure, such as a closed form, is
                                            // swallowed and the walk goes on.
                                            this.Invoke(ALBIDelegate, file, strThreadName);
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
            }
            catch
            {
            }
        }


        /// <summary>
        /// Full listing: depth-first walk adding every non-hidden .mp3 whose CorrectFormatMp3 is
        /// set. The keyword is ignored. Metadata is cached in SystemInfo.htprinoDorFiles by full
        /// path as a list whose first element is the MusicFileInfoObject, so a later bind of the
        /// same folder skips reading tags again.
        /// </summary>
        public void GetAllFilesByKeyWordFromDirectory(Object htp)
        {
            try
            {
                Hashtable hashtable = htp as Hashtable;
                string path = hashtable[0] as string;
                string keyword = hashtable[1] as string;
                List<string> newFileExtList = hashtable[2] as List<string>;
                bool isSearch = (bool)hashtable[3];
                FileSystemInfo[] directoryInfos;

                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(path);
                    directoryInfos = dirInfo.GetFileSystemInfos();
                }
                catch
                {
                    directoryInfos = new FileSystemInfo[0];
                }

                List<object> fileList = null;
                string fileType;
                string strThreadName = Thread.CurrentThread.Name;
                for (int i = 0; i < directoryInfos.Length; i++)
                {
                    if (strThreadName != strThreadFlg || blnActiveWindow == false)
                    {
                        break;
                    }

                    // Hidden files and hidden folders, with all their contents, are skipped.
                    FileInfo Info = new FileInfo(directoryInfos[i].FullName);
                    if ((Info.Attributes & FileAttributes.Hidden) == 0)
                    {
                        fileType = directoryInfos[i].Extension.ToLower();


                        MusicFileInfoObject file = null;
                        // Cache lookup by the entry's full name; a hit reuses the object built by
                        // an earlier scan.
                        if (SystemInfo.htprinoDorFiles[directoryInfos[i].FullName] != null)
                        {
                            fileList = SystemInfo.htprinoDorFiles[directoryInfos[i].FullName] as List<object>;

                            if (fileList != null && fileList.Count > 0)
                            {
                                file = fileList[0] as MusicFileInfoObject;
                            }
                        }

                        try
                        {                            
                            // Cache miss: only .mp3 files are parsed and cached; other entries,
                            // folders included, fall through to the recursion test below.
                            if (file == null)
                            {
                                if (newFileExtList.Contains(fileType.ToLower()))
                                {
                                    file = new MusicFileInfoObject(directoryInfos[i]);
                                    


                                    fileList = new List<object>();
                                    fileList.Add(file);


                                    // Cached whether or not the format check passed, so a rejected
                                    // file stays rejected on later binds until its cache entry is
                                    // removed.
                                    SystemInfo.htprinoDorFiles[Path.GetFullPath(file.FullName)] = fileList;

                                    // Checked after caching, so work already done is kept even
                                    // when this generation is abandoned.
                                    if (strThreadName != strThreadFlg || blnActiveWindow == false)
                                    {
                                        break;
                                    }

                                    if (file.CorrectFormatMp3)
                                    {
                                        this.Invoke(ALBIDelegate, file, strThreadName);
                                    }
                                }
                            }
                            else
                            {
                                // Cache hit: the entry is added again for this generation if it is
                                // an .mp3 that passed the format check.
                                if (newFileExtList.Contains(fileType))
                                {
                                    if (strThreadName != strThreadFlg || blnActiveWindow == false)
                                    {
                                        break;
                                    }
                                    if (file.CorrectFormatMp3)
                                    {
                                        this.Invoke(ALBIDelegate, file, strThreadName);
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }

                        // Folders recurse after the file handling; the slot is overwritten the
                        // same way as in the keyword search.
                        if ((directoryInfos[i].Attributes & FileAttributes.Directory) != 0)
                        {
                            hashtable[0] = directoryInfos[i].FullName;
                            GetAllFilesByKeyWordFromDirectory(hashtable);
                        }
                    }
                   

                }

                // Runs at the end of every folder level, deepest folder first, and only while this
                // thread is still current, so the play order hash is refreshed once per visited
                // folder.
                this.Invoke(new MethodInvoker(delegate { if (strThreadName == strThreadFlg && blnActiveWindow) { LoadMusicHash(); } }));

            }
            catch
            {
            }
        }

        /// <summary>
        /// Reapplies localized captions to the existing columns and the context menu. The arrange
        /// items reuse the column captions of the columns their handlers sort: the DateModified
        /// item shows the Time caption and sorts column 1, Size shows Artist for column 2, Type
        /// shows Album for column 3, Genre sorts column 4.
        /// </summary>
        public void ChangeLanguageText()
        {
            foreach (ColumnHeader ch in FileTreeListView.Columns)
            {
                switch (ch.Index)
                {
                    case 0:
                        ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture);
                        break;
                    case 1:
                        ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Time_Caption", SystemInfo.MyCulture);
                        break;
                    case 2:
                        ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Artist_Caption", SystemInfo.MyCulture);
                        break;
                    case 3:
                        ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Album_Caption", SystemInfo.MyCulture);
                        break;
                    case 4:
                        ch.Text = SystemInfo.MyResManager.GetString("GridHeader_Genre_Caption", SystemInfo.MyCulture);
                        break;
                }
            }

            myGridViewMenu.radMenuArrangeBy.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeByName.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByName_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeByDateModified.Text = SystemInfo.MyResManager.GetString("GridHeader_Time_Caption", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeBySize.Text = SystemInfo.MyResManager.GetString("GridHeader_Artist_Caption", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeByType.Text = SystemInfo.MyResManager.GetString("GridHeader_Album_Caption", SystemInfo.MyCulture);
            myGridViewMenu.radMenuArrangeGenre.Text = SystemInfo.MyResManager.GetString("GridHeader_Genre_Caption", SystemInfo.MyCulture);
            
            myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
            myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
        }

        /// <summary>
        /// Rebuilds six columns. Row sub-items are name, track, artist, album, genre, full name and
        /// size, so column 1, captioned with GridHeader_Time_Caption, shows the track text; the
        /// hidden zero-width column 5 lines up with the full path; the size sub-item at index 6 has
        /// no column.
        /// </summary>
        public void CreateTreeListViewColumns()
        {
            FileTreeListView.Columns.Clear();

            ColumnHeader chName = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Name_Caption", SystemInfo.MyCulture), 196, 0);
            FileTreeListView.Columns.Add(chName);

            ColumnHeader chTime = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Time_Caption", SystemInfo.MyCulture), 116, 1);
            FileTreeListView.Columns.Add(chTime);

            ColumnHeader chArtist = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Artist_Caption", SystemInfo.MyCulture), 80, 2);
            FileTreeListView.Columns.Add(chArtist);

            ColumnHeader chAlbum = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Album_Caption", SystemInfo.MyCulture), 105, 3);
            FileTreeListView.Columns.Add(chAlbum);

            ColumnHeader chGenre = CreateTemplateViewColumn(SystemInfo.MyResManager.GetString("GridHeader_Genre_Caption", SystemInfo.MyCulture), 105, 4);
            FileTreeListView.Columns.Add(chGenre);

            ColumnHeader chFullPath = CreateTemplateViewColumn("LongSize", 0, 5);
            FileTreeListView.Columns.Add(chFullPath);
        }

        /// <summary>
        /// Builds an unattached header; DisplayIndex is its intended position, which matches the
        /// add order used in CreateTreeListViewColumns.
        /// </summary>
        private ColumnHeader CreateTemplateViewColumn(string headerText, int width, int ShowIndex)
        {
            ColumnHeader col = new ColumnHeader();
            col.Text = headerText;
            col.Width = width;
            col.DisplayIndex = ShowIndex;
            return col;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke; it builds one row with its own icon, adds it to
        /// the list, and indexes it by normalized full path. Items whose thread name is not the
        /// current token, or that arrive while the window is inactive, are dropped silently.
        /// </summary>
        public void AddAItemInTreeListView(MusicFileInfoObject entry, string strThreadName)
        {
            if (strThreadName != strThreadFlg || blnActiveWindow == false)
            {
                return;
            }

            bool blnAddFlag = false;

            TreeListViewItem listViewItem = null;
            Image imgIcon;

            try
            {
                // The image index given here is replaced below by the index of the icon this row
                // adds.
                listViewItem = new TreeListViewItem(entry.Name, 1);

                //代码说明，如果没有图标，加载一个默认的mp3图标
                if (entry.SmallIcon == null)
                {
                    imgIcon = MediaIcon.getMp3Icon();
                }
                else
                {
                    imgIcon = entry.SmallIcon;
                }
                // Each row adds its own image, even when it is the shared default icon, so the
                // image count grows with the rows until the next bind clears it.
                imagelist.Images.Add(imgIcon);
                  
                // Points at the image just added; in a fresh generation the third row gets index
                // 2.
                listViewItem.ImageIndex = imagelist.Images.Count - 1;

                listViewItem.SubItems.Add(entry.Track);
                listViewItem.SubItems.Add(entry.Artist);
                listViewItem.SubItems.Add(entry.Album);
                listViewItem.SubItems.Add(entry.Genre);

                listViewItem.SubItems.Add(entry.FullName);
                // Reads the file length now; if the file has vanished this throws, the catch runs,
                // and no row is added.
                listViewItem.SubItems.Add(new FileInfo(entry.FullName).Length.ToString());

                // The row's full path, read by selection, delete, double click, sorting and
                // LoadMusicHash.
                listViewItem.Tag = new TreeViewFolderData(entry.FullName, true);

                blnAddFlag = true;
            }
            catch
            {

            }
       
            if (blnAddFlag)
            {
                try
                {
                    // The row and its index entry are added together under this lock.
                    Monitor.Enter(this.FileTreeListView);
                    this.FileTreeListView.Items.Add(listViewItem);

                    // Hashtable.Add throws on a key already present; the catch swallows it, so the
                    // new row stays in the list while the index keeps pointing at the earlier row
                    // for that path.
                    SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd('\\'), listViewItem);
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
        public delegate void AddNewItemDelgete(MusicFileInfoObject entry);
        /// <summary>
        /// Stamps the current token so the item passes the generation check; it is still dropped
        /// while the window is inactive.
        /// </summary>
        public void AddNewItemInTreeListView(MusicFileInfoObject entry)
        {
            AddAItemInTreeListView(entry, strThreadFlg);
        }

        /// <summary>
        /// Adds a single newly appeared file from any thread. Folders, paths that do not contain
        /// Constants.strModuleMusicFullPath (case-insensitive), extensions outside
        /// SystemInfo.htMusicExtensionNamelist and files failing CorrectFormatMp3 are ignored.
        /// FileManager.Waiting is called before the file is inspected.
        /// </summary>
        public void AddNewItem(string FullPath)
        {
            FileManager.Waiting(FullPath);
            FileInfo _FileInfo = new FileInfo(FullPath);
            if ((_FileInfo.Attributes & FileAttributes.Directory) != 0
                || FullPath.ToLower().IndexOf(Constants.strModuleMusicFullPath.ToLower()) < 0)
            {
                return;
            }
            if (!SystemInfo.htMusicExtensionNamelist.Contains(_FileInfo.Extension.ToLower()))
            {
                return;
            }
            try
            {
                MusicFileInfoObject file = new MusicFileInfoObject(_FileInfo);

                if (file.CorrectFormatMp3)
                {
                    AddNewItemDelgete delegteNewItem = AddNewItemInTreeListView;
                    // Marshals the add onto the list's UI thread and waits for it.
                    this.FileTreeListView.Invoke(delegteNewItem, file);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Configures a read-only, left-aligned Telerik grid column whose UniqueName and FieldName
        /// are both fieldName, and returns the same instance.
        /// </summary>
        private GridViewDataColumn CreateFilesTemplateViewColumn(GridViewDataColumn col, string fieldName, string headerText, Type dataType)
        {
            col.UniqueName = col.FieldName = fieldName;
            col.HeaderText = headerText;
            col.ReadOnly = true;
            col.DataType = dataType;
            col.IsVisible = true;
            col.TextAlignment = ContentAlignment.MiddleLeft;
            return col;
        }
        #endregion
        #region listview double click, rename
        /// <summary>
        /// Raises the double-click event only for a path that exists and is not a folder.
        /// </summary>
        private void FullPathExecute(string fullPath)
        {
            if (!FileManager.FileExists(fullPath))
            {
                return;
            }
            FileInfo _FileInfo = new FileInfo(fullPath);
            if ((_FileInfo.Attributes & FileAttributes.Directory) == 0)
            {
                this.OnMyListviewItemDoubleClicked(fullPath);
            }
        }

        /// <summary>
        /// No subscribers means nothing happens; derived forms may override to change how the path
        /// is reported.
        /// </summary>
        protected virtual void OnMyListviewItemDoubleClicked(string strFullPath)
        {
            if (myMusicItemDoubleClicked != null)
            {
                myMusicItemDoubleClicked(strFullPath);
            }
        }
        #endregion


        #region contextmenu



        /// <summary>
        /// Shows the arrange, delete, cut, copy, paste and refresh items, hides New Folder, and
        /// wires their click handlers. Each call adds the handlers again, so it is called once per
        /// constructor. The closing ChangeLanguageText call finds no columns yet at construction,
        /// so it only sets menu texts.
        /// </summary>
        private void InitGridViewMenu()
        {
            //Arrange By
            this.myGridViewMenu.radMenuArrangeBy.Text = SystemInfo.MyResManager.GetString("radMenuArrangeBy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeBy.Visibility = ElementVisibility.Visible;

            //NewFolder
            this.myGridViewMenu.radMenuNewFolder.Visibility = ElementVisibility.Collapsed;


            //CustomName
            this.myGridViewMenu.radMenuArrangeByName.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeByName.Text = SystemInfo.MyResManager.GetString("radMenuArrangeByName_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByName.Click += new EventHandler(radMenuArrangeByName_Click);


            //Time
            this.myGridViewMenu.radMenuArrangeByDateModified.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeByDateModified.Text = SystemInfo.MyResManager.GetString("GridHeader_Time_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByDateModified.Click += new EventHandler(radMenuArrangeByDateModified_Click);
            //Artist
            this.myGridViewMenu.radMenuArrangeBySize.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeBySize.Text = SystemInfo.MyResManager.GetString("GridHeader_Artist_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeBySize.Click += new EventHandler(radMenuArrangeBySize_Click);
            //Album
            this.myGridViewMenu.radMenuArrangeByType.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeByType.Text = SystemInfo.MyResManager.GetString("GridHeader_Album_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeByType.Click += new EventHandler(radMenuArrangeByType_Click);

            ////Genre
            this.myGridViewMenu.radMenuArrangeGenre.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuArrangeGenre.Text = SystemInfo.MyResManager.GetString("GridHeader_Genre_Caption", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuArrangeGenre.Click += new EventHandler(radMenuArrangeGenre_Click);

            ////Delete
            this.myGridViewMenu.radMenuDelete.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuDelete.Click += new EventHandler(radMenuDelete_Click);

            //Cut
            this.myGridViewMenu.radMenuCut.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuCut.Click += new EventHandler(radMenuCut_Click);
            //Copy
            this.myGridViewMenu.radMenuCopy.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuCopy.Click += new EventHandler(radMenuCopy_Click);
            //Paste
            this.myGridViewMenu.radMenuPaste.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuPaste.Click += new EventHandler(radMenuPaste_Click);

            //radMenuRefresh
            this.myGridViewMenu.radMenuRefresh.Visibility = ElementVisibility.Visible;
            this.myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
            this.myGridViewMenu.radMenuRefresh.Click += new EventHandler(radMenuRefresh_Click);

            ChangeLanguageText();
        }

        /// <summary>
        /// Rebinds the shared current folder as a full listing, which can differ from FilePath
        /// after a search.
        /// </summary>
        private void radMenuRefresh_Click(object sender, EventArgs e)
        {
            BindEntriesToTreeListView(TreeManager.CurrentFolderPath, "", false);
        }

        private delegate void AfterCopyDelegate(string[] _Drop_files, string fullpath);
        /// <summary>
        /// Runs on the UI thread after a paste or drop into fullpath. It works out the destination
        /// paths of the .mp3 files among the dropped items (folders are expanded through
        /// GetAllFiterFilesFromDirectory), removes any rows already shown for those paths, then
        /// adds rows for them on a background thread.
        /// </summary>
        private void AfterCopyProcess(string[] _Drop_files, string fullpath)
        {
            List<string> musicList = new List<string>();
            musicList.Add(".mp3");
            List<string> FilterFileList = new List<string>();
            foreach (string src in _Drop_files)
            {
                // Destination path: dropping "D:\a\song.mp3" into "C:\Music\" gives
                // "C:\Music\song.mp3".
                FileInfo finfo = new FileInfo(fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(src));
                if ((finfo.Attributes & FileAttributes.Directory) != 0)
                {
                    string parent = Path.GetDirectoryName(src);
                    // Maps the dropped folder to its copy: parent "D:\a" of "D:\a\Album" is
                    // replaced by fullpath, giving "C:\Music\Album".
                    string dest = src.Replace(parent, fullpath);
                    this._FileManager.GetAllFiterFilesFromDirectory(dest, musicList, FilterFileList);
                }
                else
                {
                    string pasteFileName = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(src);

                    if (musicList.Contains(finfo.Extension.ToLower()))
                    {
                        FilterFileList.Add(pasteFileName);
                    }
                }
            }

            

            // Removing rows for overwritten files first keeps the index free of these keys, so the
            // re-added rows can be indexed.
            foreach (string name in FilterFileList)
            {
                TreeListViewItem _item = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(name).TrimEnd('\\')] as TreeListViewItem;
                if (_item != null)
                {
                    _item.Remove();
                    SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(name).TrimEnd('\\'));
                }
            }
            try
            {
                this.CopyItemInListView(FilterFileList, fullpath);
            }
            catch
            {

            }
          
        }

        /// <summary>
        /// Background-thread paste: key 0 is the file list, 1 the drop-effect byte, 2 the form
        /// handle. The files are pasted into the shared current folder, then AfterCopyProcess runs
        /// on the UI thread to update the rows. Nothing happens when the file list is missing.
        /// </summary>
        private void HandlePaste(Object ob)
        {
            string fullpath = string.Empty;
            Hashtable htp = ob as Hashtable;
            string[] _Drop_files = htp[0] as string[];
            int dropEffect = (int)htp[1];
            IntPtr handle = (IntPtr)htp[2];
            if (_Drop_files == null)
            {
                return;
            }
            try
            {
                fullpath = TreeManager.CurrentFolderPath;
            }
            catch
            {
            }
            // Called from the worker thread, with the handle captured on the UI thread.
            this._FileManager.PasteFiles(fullpath, _Drop_files, dropEffect, handle);

            AfterCopyDelegate delegateAfterCopy = AfterCopyProcess;
            try
            {
                this.Invoke(delegateAfterCopy, _Drop_files, fullpath);
            }
            catch { }
        }


        /// <summary>
        /// Reads the clipboard on the UI thread, because the WinForms Clipboard needs an STA
        /// thread, then does the paste on a background thread. The first byte of the shell's
        /// "Preferred DropEffect" stream tells the paste whether the files were cut or copied.
        /// </summary>
        public void radMenuPaste_Click(System.Object sender, System.EventArgs e)
        {
            IDataObject _IDataObject = Clipboard.GetDataObject() ?? new DataObject();
            if (!_IDataObject.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }
            MemoryStream dropEffect = (MemoryStream)_IDataObject.GetData("Preferred DropEffect", true);
            int _dropEffect = dropEffect.ReadByte();
            string[] _Drop_files = (string[])_IDataObject.GetData(DataFormats.FileDrop);

            try
            {
                Thread scan = new Thread(HandlePaste);
                scan.IsBackground = true;

                Hashtable htp = new Hashtable();
                htp.Add(0, _Drop_files);
                htp.Add(1, _dropEffect);
                // Handle is read here on the UI thread and passed to the worker.
                htp.Add(2, this.Handle);
                scan.Start(htp);
               

            }
            catch
            {

            }
        }

        /// <summary>
        /// Acts on FilePathList, which SelectedIndexChanged keeps equal to the selected rows.
        /// </summary>
        public void radMenuCopy_Click(System.Object sender, System.EventArgs e)
        {
            this._FileManager.CopyFileToClipboard();
        }
        public void radMenuCut_Click(System.Object sender, System.EventArgs e)
        {
            this._FileManager.CutFileToClipboard();
        }
        private delegate void AfterCutRefresh(string FullPath);

        /// <summary>
        /// Entry point from the watcher thread; the row update is marshalled to the UI thread, and
        /// failures such as a closed form are swallowed.
        /// </summary>
        public void RemoveDeletedItems(string FullPath)
        {
            try
            {
                AfterCutRefresh delegateAfterCutRefresh = CutRefresh;
                this.Invoke(delegateAfterCutRefresh, FullPath);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Removes the row only if the file is really gone, using the same normalized key as the
        /// index.
        /// </summary>
        private void CutRefresh(string FullPath)
        {
            if (!FileManager.FileExists(FullPath))
            {
                TreeListViewItem item = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(FullPath).TrimEnd('\\')] as TreeListViewItem;
                if (item != null)
                {
                    item.Remove();
                    SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(FullPath).TrimEnd('\\'));
                }
            }
        }

        public void radMenuDelete_Click(System.Object sender, System.EventArgs e)
        {

            DoDelete();
        }
        /// <summary>
        /// Deletes the files in FilePathList, then removes each selected row whose file no longer
        /// exists, so files that survive the delete keep their rows. If a play order exists and the
        /// list page is the active play source, the order is rebuilt and the registered delete
        /// callback is run.
        /// </summary>
        private void DoDelete()
        {
            try
            {
                this._FileManager.DeleteFiles();
                foreach (TreeListViewItem item in this.FileTreeListView.SelectedItems)
                {
                    TreeViewFolderData fData = (TreeViewFolderData)(item.Tag);
                    if (!FileManager.FileExists(fData.FullPath))
                    {
                        item.Remove();
                        SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(fData.FullPath).TrimEnd('\\'));
                    }
                }

                int hashCount = SystemInfo.infoHashlist.Count;
                if (hashCount > 0)
                {
                    if (SystemInfo.CurrDoubleClick_Page == "ViewDetails" || SystemInfo.CurrDoubleClick_Page == "ViewThumbNails")
                    {
                        LoadMusicHash();
                        if (SystemInfo.MydelegateMusicDelete != null)
                        {
                            SystemInfo.MydelegateMusicDelete();
                        }
                    }
                }
            }
            catch
            {

            }
        }
        #endregion


        #region SortItem
        #region Arrange cmd
        /// <summary>
        /// Sorts by column 3 (album) and rebuilds the play order so playback follows the new row
        /// order.
        /// </summary>
        private void radMenuArrangeByType_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs columnClick = new ColumnClickEventArgs(3);
            FileTreeListView.ExecuteMusicOrder(columnClick);
            LoadMusicHash();
        }

        /// <summary>
        /// Sorts by column 4 (genre), then rebuilds the play order.
        /// </summary>
        private void radMenuArrangeGenre_Click(object sender, EventArgs e)
        {
            ColumnClickEventArgs columnClick = new ColumnClickEventArgs(4);
            FileTreeListView.ExecuteMusicOrder(columnClick);
            LoadMusicHash();
        }

        /// <summary>
        /// Sorts by column 0 (name), then rebuilds the play order.
        /// </summary>
        public void radMenuArrangeByName_Click(System.Object sender, System.EventArgs e)
        {
            ColumnClickEventArgs columnClick = new ColumnClickEventArgs(0);
            FileTreeListView.ExecuteMusicOrder(columnClick);
            LoadMusicHash();
        }

        /// <summary>
        /// Header clicks sort by the clicked column and rebuild the play order the same way as the
        /// menu commands.
        /// </summary>
        private void FileTreeListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            FileTreeListView.ExecuteMusicOrder(e);
            LoadMusicHash();
        }

        /// <summary>
        /// Sorts by column 1, which holds the track text, then rebuilds the play order.
        /// </summary>
        public void radMenuArrangeByDateModified_Click(System.Object sender, System.EventArgs e)
        {
            ColumnClickEventArgs columnClick = new ColumnClickEventArgs(1);
            FileTreeListView.ExecuteMusicOrder(columnClick);
            LoadMusicHash();
        }
        /// <summary>
        /// Sorts by column 2 (artist), then rebuilds the play order.
        /// </summary>
        public void radMenuArrangeBySize_Click(System.Object sender, System.EventArgs e)
        {
            ColumnClickEventArgs columnClick = new ColumnClickEventArgs(2);
            FileTreeListView.ExecuteMusicOrder(columnClick);

            LoadMusicHash();
        }
        #endregion
        #endregion

        /// <summary>
        /// Stores the released button for the DoubleClick check; a single right click refreshes the
        /// menu state and opens the menu at the cursor's screen position.
        /// </summary>
        private void FileTreeListView_MouseUp(object sender, MouseEventArgs e)
        {
            m_MB = e.Button;
            if (sender != null && e.Clicks < 2)
            {
                if (e.Button == MouseButtons.Right)
                {
                    SetContentMenu();

                    try
                    {

                        Point defPoint = (sender as Control).PointToScreen(e.Location);


                        myGridViewMenu.radGridViewMenu.Show(defPoint.X, defPoint.Y);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds FilePathList from the Tag paths of the selected rows; copy, cut, delete and the
        /// menu state read it.
        /// </summary>
        private void FileTreeListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                _FileManager.FilePathList.Clear();
                foreach (ListViewItem item in FileTreeListView.SelectedItems)
                {
                    TreeViewFolderData fData = (TreeViewFolderData)(item.Tag);
                    string fullPath = fData.FullPath;

                    _FileManager.FilePathList.Add(fullPath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enables delete, copy, cut and rename only when rows are selected, and paste only when
        /// the clipboard holds a file drop whose "Preferred DropEffect" stream can be read. Delete
        /// is finally governed by FilePathList, and the method returns early when that list is
        /// empty.
        /// </summary>
        private void SetContentMenu()
        {
            if (FileTreeListView.Items.Count == 0
                || FileTreeListView.SelectedItems.Count == 0)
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
            IDataObject data = Clipboard.GetDataObject() ?? new DataObject();
            if (!data.GetDataPresent(DataFormats.FileDrop))
            {
                this.myGridViewMenu.radMenuPaste.Enabled = false;
            }
            else
            {
                this.myGridViewMenu.radMenuPaste.Enabled = true;
                try
                {
                    MemoryStream dropEffect = (MemoryStream)data.GetData("Preferred DropEffect", true);
                    int _dropEffect = dropEffect.ReadByte();
                }
                catch
                {
                    this.myGridViewMenu.radMenuPaste.Enabled = false;
                }
            }
            if (_FileManager.FilePathList == null || _FileManager.FilePathList.Count == 0)
            {
                this.myGridViewMenu.radMenuDelete.Enabled = false;
                return;
            }

            //除了回收站所有操作支持删除功能
            this.myGridViewMenu.radMenuDelete.Enabled = true;
            try
            {
                MemoryStream dropEffect = (MemoryStream)data.GetData("Preferred DropEffect", true);
                int _dropEffect = dropEffect.ReadByte();
            }
            catch
            {
                this.myGridViewMenu.radMenuPaste.Enabled = false;
            }
        }

        /// <summary>
        /// Copies the dropped paths, the drop point and the form handle into a table and handles
        /// the drop on a background thread, so the drag operation returns at once.
        /// </summary>
        private void FileTreeListView_DragDrop(object sender, DragEventArgs e)
        {
            string[] _Drop_files = e.Data.GetData(DataFormats.FileDrop, false) as string[];
            try
            {
                Point pt = this.FileTreeListView.PointToClient(new Point(e.X, e.Y));
                Thread handleThread = new Thread(this.HandleDragDrop);
                handleThread.IsBackground = true;
                Hashtable htp = new Hashtable();
                htp.Add(0, _Drop_files);
                htp.Add(1, pt);
                htp.Add(2, this.Handle);
                handleThread.Start(htp);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Background handler: copies the dropped files into the shared current folder through the
        /// list manager, then runs AfterCopyProcess on the UI thread to refresh the rows. A missing
        /// file list ends the call.
        /// </summary>
        private void HandleDragDrop(object ob)
        {
            Hashtable htp = ob as Hashtable;
            string[] _Drop_files = htp[0] as string[];
            Point pt = (Point)htp[1];
            IntPtr handle = (IntPtr)htp[2];

            if (_Drop_files == null)
            {
                return;
            }
            try
            {

                string fullpath = string.Empty;
                try
                {
                    fullpath = TreeManager.CurrentFolderPath;
                }
                catch
                {
                }

                _ListViewManager.DoDragDropFiles(fullpath, _Drop_files, handle);

                AfterCopyDelegate delegateAfterCopy = AfterCopyProcess;
                
                try
                {                    
                    this.Invoke(delegateAfterCopy, _Drop_files, fullpath);

                }
                catch { }
               
            }
            catch
            {
            }

        }



        /// <summary>
        /// Adds rows for freshly copied files on a background thread named with the current token,
        /// so its rows are accepted until the next bind starts a new generation.
        /// </summary>
        private void CopyItemInListView(List<string> AllFileList, string fullpath)
        {
            Thread scan = new Thread(AddItemInListView);

            scan.IsBackground = true;
            scan.Name = strThreadFlg;

            Hashtable htp = new Hashtable();
            htp.Add(0, AllFileList);
            htp.Add(1, fullpath);


            SearchThread myThread = new SearchThread();
            myThread.name = scan.Name;
            myThread.thrd = scan;
            myThread.state = SearchThreadState.SEARCH_THREAD_UNKNOWN;
            thrdList.AddItem(myThread);
            scan.Start(htp);

        }

        /// <summary>
        /// For each destination path that exists and passes CorrectFormatMp3, builds its metadata,
        /// sets FullName to that path and Invokes the row add; any failure skips that one file.
        /// </summary>
        private void AddItemInListView(Object o)
        {
            Hashtable htp = (Hashtable)o;
            List<string> AllFileList = (List<string>)htp[0];
            string fullpath = (string)htp[1];

            string strThreadName = Thread.CurrentThread.Name;
            foreach (string srcFullname in AllFileList)
            {
                if (FileManager.FileExists(srcFullname))
                {
                    try
                    {
                        FileInfo _FileInfo = new FileInfo(srcFullname);
                        MusicFileInfoObject file = new MusicFileInfoObject(_FileInfo);
                        if (file.CorrectFormatMp3)
                        {
                            file.FullName = srcFullname;
                            this.Invoke(ALBIDelegate, file, strThreadName);
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }


        /// <summary>
        /// Any file drop is accepted as a copy; other data is refused.
        /// </summary>
        private void FileTreeListView_DragEnter(object sender, DragEventArgs e)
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



        private void FileTreeListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            _ListViewManager.DoItemDrag(sender, e);
        }

        /// <summary>
        /// Ignores right-button double clicks. Otherwise it marks this list as the play source,
        /// rebuilds the play order, raises the play event for the first selected file, and
        /// highlights the playing row.
        /// </summary>
        private void FileTreeListView_DoubleClick(object sender, EventArgs e)
        {
            if (m_MB == MouseButtons.Right)
            {
                return;
            }

            // This page value is what lets LoadMusicHash and MusicIndex_click act.
            SystemInfo.CurrDoubleClick_Page = "ViewDetails";
            if (FileTreeListView.SelectedItems == null || FileTreeListView.SelectedItems.Count == 0) return;

            TreeViewFolderData fData = (TreeViewFolderData)(FileTreeListView.SelectedItems[0].Tag);
            string fullPath = fData.FullPath;
            LoadMusicHash();
            FullPathExecute(fullPath);

            MusicIndex_click(new object(), new EventArgs());
        }

        /// <summary>
        /// Creates a new empty playlist named from the "UntitledPlaylist" template with the next
        /// index, reloads the playlist nodes of the RadTreeView stored in this form's Tag, and
        /// selects its last visible node. The Tag must hold that tree view.
        /// </summary>
        public void radMenuNewFolder_Click(System.Object sender, System.EventArgs e)
        {
            PlayListItem playList = new PlayListItem();
            playList.PlayListName = PlayListManager.GetLastNameInDirectory(SystemInfo.htNewFolderName["UntitledPlaylist"] as string);
                
            playList.PlayListIndex = PlayListManager.GetMaxPlayListIndex();
            PlayListManager.AddPlayList(playList);

            RadTreeView radTreeView = this.Tag as RadTreeView;
            TreeManager.LoadPlayList(radTreeView, "radNodMyPlayList");

            if (radTreeView.LastVisibleNode != null)
            {
                radTreeView.LastVisibleNode.Selected = true;
            }
        }

        /// <summary>
        /// Creates a new playlist and adds every selected file, then reloads the playlist nodes.
        /// Paths are stored relative to the music module root, so "C:\Music\Pop\a.mp3" under root
        /// "C:\Music" becomes "\Pop\a.mp3".
        /// </summary>
        public void radMenuNewFolderFromSelection_Click(System.Object sender, System.EventArgs e)
        {
            if (FileTreeListView.SelectedItems.Count < 1)
            {
                return;
            }

            PlayListItem playList = new PlayListItem();
            playList.PlayListName = PlayListManager.GetLastNameInDirectory(SystemInfo.htNewFolderName["UntitledPlaylist"] as string);
            playList.PlayListIndex = PlayListManager.GetMaxPlayListIndex();
            PlayListManager.AddPlayList(playList);

            MusicItem itemPrinoDor;
            TreeViewFolderData fData;
            RadTreeView radTreeView;
            foreach (TreeListViewItem item in FileTreeListView.SelectedItems)
            {
                itemPrinoDor = new MusicItem();
                fData = (TreeViewFolderData)(item.Tag);
                itemPrinoDor.FullPath = fData.FullPath.TrimEnd('\\').Replace(Path.GetFullPath(Constants.strModuleMusicFullPath.TrimEnd('\\')), "").Trim();
                PlayListManager.AddMusicInPlayList(playList, itemPrinoDor);
            }

            radTreeView = this.Tag as RadTreeView;
            TreeManager.LoadPlayList(radTreeView, "radNodMyPlayList");
        }

        /// <summary>
        /// Clears the registered thread list when the form closes.
        /// </summary>
        private void frmMusicViewDetails_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                thrdList.ClearItems();
                GC.Collect();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Rebuilds SystemInfo.infoHashlist as row index to full path in the current row order,
        /// only while this list or the thumbnail page is the play source. The path at the old
        /// MusicIndex is remembered first, located again in the new order through playlistFind, and
        /// then highlighted. An empty list leaves the old order in place.
        /// </summary>
        public void LoadMusicHash()
        {
            try
            {
                if (SystemInfo.CurrDoubleClick_Page == "ViewDetails" || SystemInfo.CurrDoubleClick_Page == "ViewThumbNails")
                {
                    int currMusicIndex = SystemInfo.MusicIndex;
                    string currFullname = string.Empty;
                    if (SystemInfo.infoHashlist.Count > currMusicIndex)
                    {
                        currFullname = SystemInfo.infoHashlist[currMusicIndex].ToString();
                    }

                    Hashtable HashFileInfo = new Hashtable();
                    foreach (TreeListViewItem item in this.FileTreeListView.Items)
                    {
                        HashFileInfo.Add(item.Index, ((TreeViewFolderData)(item.Tag)).FullPath);
                    }

                    if (HashFileInfo != null && HashFileInfo.Count > 0)
                    {
                        SystemInfo.infoHashlist = HashFileInfo;
                        if (!string.IsNullOrEmpty(currFullname))
                        {
                            SystemInfo.MusicIndex = SystemInfo.playlistFind(currFullname);
                            MusicIndex_click(new object(), new EventArgs());
                        }
                    }
                }

            }
            catch
            {
            }
        }
        /// <summary>
        /// Highlights the row at SystemInfo.MusicIndex when the list or thumbnail page is the play
        /// source.
        /// </summary>
        public void MusicIndex_click(System.Object sender, System.EventArgs e)
        {
            if (SystemInfo.CurrDoubleClick_Page == "ViewDetails" || SystemInfo.CurrDoubleClick_Page == "ViewThumbNails")
            {

                SystemInfo.ListIndexChange(this.FileTreeListView, SystemInfo.MusicIndex);
            }
        }

        /// <summary>
        /// Only file deletions reported by the watcher change the view; folder events and renames
        /// are ignored here.
        /// </summary>
        private void OnFileChanged(global::prinoDorBLL.FileOperationType OperationType, string strFullName, string strOldFullPath)
        {
            switch (OperationType)
            {
                case global::prinoDorBLL.FileOperationType.FileDeleted:

                    try
                    {
                        RemoveDeletedItems(strFullName);
                    }
                    catch
                    {
                    }
                    break;
                case global::prinoDorBLL.FileOperationType.DirectoryDeleted:
                case global::prinoDorBLL.FileOperationType.DirectoryRenamed:
                case global::prinoDorBLL.FileOperationType.FileRenamed:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// With more than one row selected, Rename and Arrange By are disabled.
        /// </summary>
        private void FileTreeListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                if (FileTreeListView.SelectedItems.Count > 1)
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

        /// <summary>
        /// A right press enables Delete whenever the list has rows; SetContentMenu on the following
        /// MouseUp then sets the final state.
        /// </summary>
        private void FileTreeListView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.myGridViewMenu.radMenuDelete.Enabled = (FileTreeListView.Items != null && FileTreeListView.Items.Count > 0);
            }
        }

        /// <summary>
        /// Resets the cursor on every move over the list.
        /// </summary>
        private void FileTreeListView_MouseMove(object sender, MouseEventArgs e)
        {
            FileTreeListView.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Updates a row after a rename on the UI thread. A new name without an extension keeps the
        /// old one: "C:\M\a.mp3" renamed to "b" becomes "C:\M\b.mp3" in the same folder. When the
        /// old and new paths are equal ignoring case, the tags are reread into the row and the
        /// cached metadata is dropped; otherwise the row takes the new name and path. Finally the
        /// selection list and the index key move to the new path.
        /// </summary>
        private void ExecuteRefresh(string OldFileFullPath, string NewFileFullPath)
        {
            string newFileName = Path.GetFileName(NewFileFullPath);
            string srcFileExtension = new FileInfo(OldFileFullPath).Extension;
            string dstFileExtension = new FileInfo(NewFileFullPath).Extension;

            if (dstFileExtension.Length == 0)
            {
                newFileName += srcFileExtension;
            }

            MusicFileInfoObject file;
            string renamedFilePath;
            TreeListViewItem _item;

            renamedFilePath = Path.GetDirectoryName(OldFileFullPath.TrimEnd('\\')) + "\\" + newFileName;
            _item = SystemInfo.htTableTreeListViewItem[Path.GetFullPath(OldFileFullPath).TrimEnd('\\')] as TreeListViewItem;

            // Compares the raw paths passed in, not the path rebuilt with the extension.
            if (OldFileFullPath.ToLower().Equals(NewFileFullPath.ToLower()))
            {
                file = new MusicFileInfoObject(new FileInfo(OldFileFullPath));
                _item.Text = file.Name;
                _item.SubItems[1].Text = file.Track;
                _item.SubItems[2].Text = file.Artist;
                _item.SubItems[3].Text = file.Album;
                _item.SubItems[4].Text = file.Genre;

                // Dropping the cache entry makes the next bind reread this file's tags.
                SystemInfo.htprinoDorFiles.Remove(renamedFilePath);
            }
            else
            {
                MusicFileInfoObject fileNew = new MusicFileInfoObject(new FileInfo(NewFileFullPath));
                _item.Text = fileNew.Name;
                _item.Tag = new TreeViewFolderData(renamedFilePath, false);
            }


            _FileManager.FilePathList.Clear();
            _FileManager.FilePathList.Add(renamedFilePath);

            SystemInfo.htTableTreeListViewItem.Remove(Path.GetFullPath(OldFileFullPath).TrimEnd('\\'));
            SystemInfo.htTableTreeListViewItem.Add(Path.GetFullPath(renamedFilePath).TrimEnd('\\'), _item);

        }
        /// <summary>
        /// Runs the rename update on the UI thread; any failure is swallowed.
        /// </summary>
        public void RefreshFileRename(string OldFileFullPath, string NewFileFullPath)
        {
            try
            {
                RefreshFileRenameDelegate delegateRefreshRename = ExecuteRefresh;

                this.Invoke(delegateRefreshRename, OldFileFullPath, NewFileFullPath);

                
            }
            catch
            {
            }
        }

        /// <summary>
        /// The Delete key deletes the selection in the same way as the menu command, and only when
        /// at least one row is selected.
        /// </summary>
        private void FileTreeListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                if (this.FileTreeListView.SelectedItems.Count > 0)
                {
                    DoDelete();
                }
            }
        }

        
    }
}
