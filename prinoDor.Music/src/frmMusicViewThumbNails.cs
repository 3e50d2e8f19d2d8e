/*
 * Shows the .mp3 files under a folder as a large-icon list and keeps that list in step with
 * searches, pastes, drops, renames and deletes. Each load clears the list, stores a fresh GUID in
 * strThreadFlg and starts a background thread named with that GUID. The thread walks the folder
 * tree recursively and hands each matching file to AddAItemInTreeListView through Invoke; a thread
 * whose name no longer equals strThreadFlg stops adding, and so does every thread once
 * blnActiveWindow is false. SystemInfo.htTableListViewItem maps each shown file's normalized full
 * path to its ListViewItem, and later paste, delete and rename updates use it to find the row to
 * change. LoadMusicHash publishes the shown row order to the player as its index-to-path playlist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using prinoDor.Libraries;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using prinoDorBLL;
using System.Drawing;
using prinoDor.Entities;

namespace prinoDor.Music
{
	public class frmMusicViewThumbNails : ShapedForm
	{
		/// <summary>
		/// Signature used to marshal AddNewItemInTreeListView onto the list view's thread from
		/// AddNewItem.
		/// </summary>
		public delegate void AddNewItemDelgete(MusicFileInfoObject entry, bool IsEdit);

		private delegate void AddTreeListViewItemDelegate(MusicFileInfoObject entry, string strTheadName);

		private delegate void AfterCopyDelegate(string[] _Drop_files, string fullpath);

		private delegate void FileTreeListBind();

		private delegate void RefreshFileRenameDelegate(string OldFileFullPath, string NewFileFullPath);

		private delegate void AfterCutRefresh(string FullPath);

		private const int SB_HORZ = 0;

		private const int SB_VERT = 1;

		private const int WM_HSCROLL = 276;

		private const int WM_VSCROLL = 277;

		private const int SB_THUMBPOSITION = 4;

		private IContainer components;

		private System.Windows.Forms.Timer ScrollTimer;

		private System.Windows.Forms.Timer MoveTimer;

		private MyListview filelistView;

		private MyGridViewMenu myGridViewMenu;

		private string[] _Drop_files;

		private Point _Drop_p;

		/// <summary>
		/// When true, DragEnter leaves the drop effect untouched instead of accepting file drops.
		/// </summary>
		private bool isDragAndDrap;

		private int min;

		private int max;

		private int pos;

		private int endPos;

		private bool IsAnimation;

		/// <summary>
		/// Folder bound on load. SearchFiles overwrites it for keyword searches, and
		/// FullPathExecute overwrites it when a directory row is opened.
		/// </summary>
		private string FilePath = string.Empty;

		private string strFocusChildItemName = string.Empty;

		/// <summary>
		/// Registry of the loader threads started here; it is emptied through ClearItems when the
		/// form closes.
		/// </summary>
		private ThreadList thrdList = new ThreadList();

		/// <summary>
		/// Generation token: the name of the only loader thread whose results may still be added.
		/// Replacing it with a new GUID makes older threads quit at their next check.
		/// </summary>
		private string strThreadFlg = string.Empty;

		/// <summary>
		/// Cleared through DeActiveWindow; while false, every loader thread stops adding rows.
		/// </summary>
		public bool blnActiveWindow = true;

		private OnMp3PlayerEventHandler myMusicItemDoubleClicked;

		/// <summary>
		/// Holds one icon per added row, in add order, so a row's ImageIndex is the image count
		/// right after its icon was appended.
		/// </summary>
		private ImageList imagelist;

		private ListViewManager _ListViewManager;

		private FileManager _FileManager;

		private FileWatcherManager fwManager;

		/// <summary>
		/// Worker threads pass this to Invoke, so rows are created on the UI thread.
		/// </summary>
		private AddTreeListViewItemDelegate AddADelegate;

		private string ext = "5EEB255733234c4dBECF9A128E896A1EA";

		private System.Windows.Forms.Timer _DragDropTimer;

		/// <summary>
		/// Button of the last mouse-up on the list; a double-click that follows a right-button
		/// release is ignored.
		/// </summary>
		private MouseButtons m_MB;

		public event OnMp3PlayerEventHandler MyMusicItemDoubleClicked
		{
			// Synchronized accessors lock the form instance while handlers are added or removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				myMusicItemDoubleClicked += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				myMusicItemDoubleClicked -= value;
			}
		}

		/// <summary>
		/// Builds the controls only. imagelist, the two managers and AddADelegate stay unset, and
		/// BindEntriesToListView and the worker methods use them.
		/// </summary>
		public frmMusicViewThumbNails()
		{
			try
			{
				InitializeComponent();
				// Replaces the DarkGreen that InitializeComponent assigns.
				filelistView.BackColor = Color.FromArgb(59, 116, 18);
			}
			catch
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(frmMusicViewThumbNails));
			ScrollTimer = new System.Windows.Forms.Timer(components);
			MoveTimer = new System.Windows.Forms.Timer(components);
			filelistView = new MyListview();
			myGridViewMenu = new MyGridViewMenu(components);
			SuspendLayout();
			filelistView.AllowDrop = true;
			filelistView.BackColor = Color.DarkGreen;
			filelistView.BackgroundImage = (Image)resources.GetObject("filelistView.BackgroundImage");
			filelistView.BackgroundImageTiled = true;
			filelistView.BorderStyle = BorderStyle.None;
			filelistView.Dock = DockStyle.Fill;
			filelistView.Font = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			filelistView.ForeColor = Color.White;
			filelistView.HideSelection = false;
			filelistView.Location = new Point(0, 0);
			filelistView.Margin = new Padding(0);
			filelistView.Name = "filelistView";
			filelistView.Size = new System.Drawing.Size(518, 249);
			filelistView.TabIndex = 3;
			filelistView.UseCompatibleStateImageBehavior = false;
			filelistView.SelectedIndexChanged += filelistView_SelectedIndexChanged;
			filelistView.DoubleClick += filelistView_DoubleClick;
			filelistView.MouseUp += filelistView_MouseUp;
			filelistView.DragDrop += filelistView_DragDrop;
			filelistView.MouseDown += filelistView_MouseDown;
			filelistView.DragEnter += filelistView_DragEnter;
			filelistView.KeyDown += filelistView_KeyDown;
			filelistView.ItemDrag += filelistView_ItemDrag;
			myGridViewMenu.ThemeName = "Office2007Black";
			AutoScaleMode = AutoScaleMode.None;
			BackColor = Color.DarkGreen;
			BackgroundImage = Properties.Resources.Innerbac;
			BackgroundImageLayout = ImageLayout.Stretch;
			BorderColor = Color.Transparent;
			ClientSize = new System.Drawing.Size(518, 249);
			Controls.Add(filelistView);
			Font = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ForeColor = Color.White;
			Name = "frmMusicViewThumbNails";
			WindowState = FormWindowState.Maximized;
			Load += UFormViewThumbNails_Load;
			SizeChanged += frmMusicViewThumbNails_SizeChanged;
			FormClosing += frmMusicViewThumbNails_FormClosing;
			ResumeLayout(false);
		}

		public void DeActiveWindow(bool flg)
		{
			blnActiveWindow = flg;
		}

		/// <summary>
		/// Order matters. TreeManager.CurrentFolderPath is set here and later read by refresh,
		/// paste and drop as the target folder. AddADelegate must exist before Load starts the
		/// first loader thread.
		/// </summary>
		public frmMusicViewThumbNails(TreeNodObjAttach nodObjAttach, bool isanimation)
		{
			try
			{
				InitializeComponent();
				FilePath = nodObjAttach.FolderFullPath;
				strFocusChildItemName = nodObjAttach.FocusChildItemName;
				IsAnimation = isanimation;
				imagelist = new ImageList();
				// Each row's icon is scaled into a 32x32 slot.
				imagelist.ImageSize = new System.Drawing.Size(32, 32);
				filelistView.LargeImageList = imagelist;
				TreeManager.CurrentFolderPath = FilePath;
				_ListViewManager = new ListViewManager(filelistView, this);
				_FileManager = new FileManager(this);
				InitGridViewMenu();
				filelistView.BackColor = Color.FromArgb(59, 116, 18);
				AddADelegate = AddAItemInTreeListView;
			}
			catch
			{
			}
		}

		protected virtual void OnMyListviewItemDoubleClicked(string strFullPath)
		{
			if (myMusicItemDoubleClicked != null)
			{
				myMusicItemDoubleClicked(strFullPath);
			}
		}

		private void UFormViewThumbNails_Load(object sender, EventArgs e)
		{
			try
			{
				// Turns off the cross-thread control check for this form, so control access from
				// the loader threads does not throw.
				CheckForIllegalCrossThreadCalls = false;
				//Set the spacing between two icons (58 x 70)
				Win32API.SendMessage(filelistView.Handle, Win32API.LVM_SETICONSPACING, 0, 4587578);
				// Initial load of FilePath with an empty keyword, which lists every .mp3 file in
				// the folder tree.
				BindEntriesToListView(FilePath, string.Empty, false);
			}
			catch
			{
			}
		}

		/// <summary>
		/// A non-empty keyword runs the recursive name, artist and album search and stores path in
		/// FilePath. An empty keyword reloads the full listing and leaves FilePath unchanged.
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
				BindEntriesToListView(path, string.Empty, false);
			}
		}

		private void InitFileTreeList()
		{
			filelistView.Items.Clear();
		}

		/// <summary>
		/// Watches the folder and its subfolders for .mp3 changes, with a 32 KB buffer and a 2000
		/// ms path check interval. Only deletions are acted on, through OnFileChanged. The
		/// parameter is an object so the method can also serve as a thread start.
		/// </summary>
		private void StartFileWatcher(object path)
		{
			try
			{
				string fullPath = Path.GetFullPath(path.ToString());
				fwManager = new FileWatcherManager();
				FileWatcher.WatcherInfo watcherInfo = new FileWatcher.WatcherInfo();
				watcherInfo.ChangesFilters = (NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime | NotifyFilters.Security);
				watcherInfo.IncludeSubFolders = true;
				watcherInfo.WatchesFilters = WatcherChangeTypes.All;
				watcherInfo.WatchForDisposed = true;
				watcherInfo.WatchForError = false;
				watcherInfo.WatchPath = fullPath;
				watcherInfo.BufferKBytes = 32u;
				watcherInfo.MonitorPathInterval = 2000;
				watcherInfo.FileFilter = "*.mp3";
				fwManager.FilesListener(watcherInfo, fullPath);
				fwManager.OnFileChanged += OnFileChanged;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Resets all per-listing state (path table, selection paths, icons, rows) before starting
		/// the loader, so the new thread fills an empty view.
		/// </summary>
		public void BindEntriesToListView(string path, string keyword, bool isSearch)
		{
			SystemInfo.htTableListViewItem.Clear();
			_FileManager.FilePathList.Clear();
			// New generation: any loader still running from an earlier call sees that its name
			// differs from this value and stops.
			strThreadFlg = Guid.NewGuid().ToString();
			// Normalizes the root the same way htTableListViewItem keys are built (GetFullPath,
			// then trailing backslashes trimmed), e.g. "C:\Music\" becomes "C:\Music".
			path = Path.GetFullPath(path).TrimEnd('\\');
			List<string> newFileExtList = new List<string>();
			newFileExtList.Add(".mp3");
			imagelist.Images.Clear();
			try
			{
				// The clearing runs on the list view's thread, whichever thread called this
				// method.
				filelistView.Invoke(new FileTreeListBind(InitFileTreeList));
			}
			catch
			{
			}
			Thread thread;
			if (isSearch)
			{
				thread = new Thread(SearchFilesByKeyWordFromDirectory);
			}
			else
			{
				thread = new Thread(GetAllFilesByKeyWordFromDirectory);
			}
			// Argument bag that the worker reads by key: 0 is the root path, 1 the keyword, 2 the
			// allowed extensions and 3 the search flag.
			Hashtable hashtable = new Hashtable();
			hashtable.Add(0, path);
			hashtable.Add(1, keyword);
			hashtable.Add(2, newFileExtList);
			hashtable.Add(3, isSearch);
			thread.IsBackground = true;
			// The thread name carries the generation token that the worker and
			// AddAItemInTreeListView compare with strThreadFlg.
			thread.Name = strThreadFlg;
			SearchThread myThread = new SearchThread();
			myThread.searchdir = path;
			myThread.name = thread.Name;
			myThread.thrd = thread;
			myThread.state = SearchThreadState.New;
			thrdList.AddItem(myThread);
			thread.Start(hashtable);
		}

		/// <summary>
		/// Recursive depth-first search. Subfolders reuse the same argument table with key 0
		/// overwritten; each level has already read its own path, so this does not disturb it. A
		/// file matches when the keyword occurs, ignoring case, in its Name, Artist or Album.
		/// </summary>
		public void SearchFilesByKeyWordFromDirectory(object htp)
		{
			try
			{
				Hashtable hashtable = htp as Hashtable;
				string path = hashtable[0] as string;
				string keyword = hashtable[1] as string;
				List<string> newFileExtList = hashtable[2] as List<string>;
				FileSystemInfo[] fileSystemInfos;
				try
				{
					DirectoryInfo directoryInfo = new DirectoryInfo(path);
					fileSystemInfos = directoryInfo.GetFileSystemInfos();
				}
				catch
				{
					// A folder that cannot be read is treated as empty, so the walk continues with
					// its siblings.
					fileSystemInfos = new FileSystemInfo[0];
				}
				string strThreadName = Thread.CurrentThread.Name;
				for (int i = 0; i < fileSystemInfos.Length; i++)
				{
					// Checked once per entry, so an outdated or deactivated search ends after the
					// current entry.
					if (strThreadName != strThreadFlg || !blnActiveWindow)
					{
						break;
					}
					string extension = fileSystemInfos[i].Extension.ToLower();
					MusicFileInfoObject songFileInfoObject = new MusicFileInfoObject(fileSystemInfos[i]);
					FileInfo fileInfo = new FileInfo(fileSystemInfos[i].FullName);
					if ((fileInfo.Attributes & FileAttributes.Hidden) != 0)
					{
						continue;
					}
					// Folders are always searched into, whatever their name. Files must match the
					// keyword and also carry an allowed extension.
					if ((fileSystemInfos[i].Attributes & FileAttributes.Directory) != 0)
					{
						hashtable[0] = fileSystemInfos[i].FullName;
						SearchFilesByKeyWordFromDirectory(hashtable);
					}
					else if (songFileInfoObject != null && ((!string.IsNullOrEmpty(songFileInfoObject.Name) && songFileInfoObject.Name.ToLower().IndexOf(keyword.ToLower()) > -1) || (!string.IsNullOrEmpty(songFileInfoObject.Artist) && songFileInfoObject.Artist.ToLower().IndexOf(keyword.ToLower()) > -1) || (!string.IsNullOrEmpty(songFileInfoObject.Album) && songFileInfoObject.Album.ToLower().IndexOf(keyword.ToLower()) > -1)))
					{
						if (newFileExtList.Contains(extension))
						{
							// Rechecked just before marshalling, because reading the tags may have
							// taken long enough for a newer load to start.
							if (strThreadName != strThreadFlg || !blnActiveWindow)
							{
								break;
							}
							try
							{
								// Invoke waits until the row has been added on the UI thread. A
								// failure for one file is swallowed, and the walk goes on.
								Invoke(AddADelegate, songFileInfoObject, strThreadName);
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
		/// Lists every non-hidden .mp3 file in the folder tree. It reuses MusicFileInfoObject
		/// instances cached in SystemInfo.htprinoDorFiles by path, each stored as a
		/// List&lt;object&gt; whose first element is the object, and adds newly read files to that
		/// cache. A directory entry is searched into only after the entry itself has been handled,
		/// so the rows follow a depth-first walk in GetFileSystemInfos order.
		/// </summary>
		public void GetAllFilesByKeyWordFromDirectory(object htp)
		{
			try
			{
				Hashtable hashtable = htp as Hashtable;
				string path = hashtable[0] as string;
				List<string> newFileExtList = hashtable[2] as List<string>;
				FileSystemInfo[] fileSystemInfos;
				try
				{
					DirectoryInfo directoryInfo = new DirectoryInfo(path);
					fileSystemInfos = directoryInfo.GetFileSystemInfos();
				}
				catch
				{
					fileSystemInfos = new FileSystemInfo[0];
				}
				List<object> fileList = null;
				string strThreadName = Thread.CurrentThread.Name;
				for (int i = 0; i < fileSystemInfos.Length; i++)
				{
					if (strThreadName != strThreadFlg || !blnActiveWindow)
					{
						break;
					}
					FileInfo fileInfo = new FileInfo(fileSystemInfos[i].FullName);
					if ((fileInfo.Attributes & FileAttributes.Hidden) != 0)
					{
						continue;
					}
					string extension = fileSystemInfos[i].Extension.ToLower();
					MusicFileInfoObject songFileInfoObject = null;
					// Cache hit: reuses the metadata read earlier instead of opening the file
					// again.
					if (SystemInfo.htprinoDorFiles[fileSystemInfos[i].FullName] != null)
					{
						fileList = (SystemInfo.htprinoDorFiles[fileSystemInfos[i].FullName] as List<object>);
						if (fileList != null && fileList.Count > 0)
						{
							songFileInfoObject = (fileList[0] as MusicFileInfoObject);
						}
					}
					try
					{
						if (songFileInfoObject == null)
						{
							songFileInfoObject = new MusicFileInfoObject(fileSystemInfos[i]);
							if (newFileExtList.Contains(extension))
							{
								fileList = new List<object>();
								fileList.Add(songFileInfoObject);
								// Caches the new entry, so the next load of this folder skips
								// reading the file.
								SystemInfo.htprinoDorFiles[Path.GetFullPath(songFileInfoObject.FullName)] = fileList;
								if (strThreadName != strThreadFlg || !blnActiveWindow)
								{
									break;
								}
								Invoke(AddADelegate, songFileInfoObject, strThreadName);
							}
						}
						else if (newFileExtList.Contains(extension))
						{
							if (strThreadName != strThreadFlg || !blnActiveWindow)
							{
								break;
							}
							Invoke(AddADelegate, songFileInfoObject, strThreadName);
						}
					}
					catch
					{
					}
					// Recurses after the entry has been handled. The shared table's key 0 is
					// overwritten, and this level no longer needs it.
					if ((fileSystemInfos[i].Attributes & FileAttributes.Directory) != 0)
					{
						hashtable[0] = fileSystemInfos[i].FullName;
						GetAllFilesByKeyWordFromDirectory(hashtable);
					}
				}
				// Rebuilds the player's playlist on the UI thread, but only while this walk is
				// still current. It runs at the end of every recursion level, nested folders
				// included.
				Invoke(new MethodInvoker(delegate { if (strThreadName == strThreadFlg && blnActiveWindow) { LoadMusicHash(); } }));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Final gate on the UI thread: rows from an outdated generation, or added after
		/// deactivation, are dropped. The row gets five subitems (track, artist, album, genre, full
		/// path), and its Tag holds the path that identifies the file everywhere else.
		/// </summary>
		public void AddAItemInTreeListView(MusicFileInfoObject entry, string strThreadName)
		{
			if (strThreadName != strThreadFlg || !blnActiveWindow)
			{
				return;
			}
			bool blnAddFlag = false;
			ListViewItem listViewItem = null;
			try
			{
				listViewItem = new ListViewItem(entry.Name);
				imagelist.Images.Add(entry.MiddleIcon);
				// Example: with two icons already in the list, the new icon sits at index 2, and
				// Count - 1 gives 2.
				listViewItem.ImageIndex = imagelist.Images.Count - 1;
				listViewItem.SubItems.Add(entry.Track.ToString());
				listViewItem.SubItems.Add(entry.Artist);
				listViewItem.SubItems.Add(entry.Album);
				listViewItem.SubItems.Add(entry.Genre);
				listViewItem.SubItems.Add(entry.FullName);
				listViewItem.Tag = new TreeViewFolderData(entry.FullName, true);
				blnAddFlag = true;
			}
			catch
			{
			}
			if (!blnAddFlag)
			{
				return;
			}
			try
			{
				try
				{
					Monitor.Enter(filelistView);
					filelistView.Items.Add(listViewItem);
					// If the path is already in the table, Add throws. The catch then leaves the
					// row in the list with no table entry.
					SystemInfo.htTableListViewItem.Add(Path.GetFullPath(entry.FullName).TrimEnd('\\'), listViewItem);
				}
				catch
				{
				}
			}
			finally
			{
				Monitor.Exit(filelistView);
			}
		}

		/// <summary>
		/// Passes the current generation, so the row passes the gate in AddAItemInTreeListView
		/// whenever the window is active.
		/// </summary>
		public void AddNewItemInTreeListView(MusicFileInfoObject entry, bool isEdit)
		{
			AddAItemInTreeListView(entry, strThreadFlg);
		}

		public void AddNewItem(string FullPath)
		{
			FileManager.Waiting(FullPath);
			FileInfo fileInfo = new FileInfo(FullPath);
			// Accepted only for a file, not a directory, whose path contains the music module root
			// (compared ignoring case) and whose lower-cased extension is in
			// SystemInfo.htMusicExtensionNamelist.
			if ((fileInfo.Attributes & FileAttributes.Directory) == 0 && FullPath.ToLower().IndexOf(Constants.strModuleMusicFullPath.ToLower()) >= 0 && SystemInfo.htMusicExtensionNamelist.Contains(fileInfo.Extension.ToLower()))
			{
				try
				{
					MusicFileInfoObject entry = new MusicFileInfoObject(fileInfo);
					AddNewItemDelgete method = AddNewItemInTreeListView;
					filelistView.Invoke(method, entry, false);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Offers Copy for any drag that carries a file list and refuses every other drag.
		/// </summary>
		private void filelistView_DragEnter(object sender, DragEventArgs e)
		{
			if (!isDragAndDrap)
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
		}

		/// <summary>
		/// The copy runs on a background thread. The window handle is read here on the UI thread
		/// and passed in key 2.
		/// </summary>
		private void filelistView_DragDrop(object sender, DragEventArgs e)
		{
			string[] files = e.Data.GetData(DataFormats.FileDrop, false) as string[];
			try
			{
				Point point = filelistView.PointToClient(new Point(e.X, e.Y));
				Thread thread = new Thread(HandleDragDrop);
				thread.IsBackground = true;
				Hashtable hashtable = new Hashtable();
				hashtable.Add(0, files);
				hashtable.Add(1, point);
				hashtable.Add(2, base.Handle);
				thread.Start(hashtable);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Runs on the UI thread after a paste or drop. It maps each dropped source to its path in
		/// the target folder and expands dropped folders into their .mp3 files. Rows already shown
		/// for those paths are removed, and the paths are re-added through a loader thread, so a
		/// file pasted over an existing one is listed once.
		/// </summary>
		private void AfterCopyProcess(string[] _Drop_files, string fullpath)
		{
			List<string> musicList = new List<string>();
			musicList.Add(".mp3");
			List<string> FilterFileList = new List<string>();
			foreach (string src in _Drop_files)
			{
				// Example: source "C:\A\song.mp3" dropped on "D:\Music\" gives
				// "D:\Music\song.mp3".
				FileInfo fileInfo = new FileInfo(fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(src));
				if ((fileInfo.Attributes & FileAttributes.Directory) != 0)
				{
					string directoryName = Path.GetDirectoryName(src);
					// Example: source folder "C:\A\Album" has parent "C:\A"; replacing that parent
					// with "D:\Music" gives "D:\Music\Album", which is then searched for .mp3
					// files.
					string folderPath = src.Replace(directoryName, fullpath);
					_FileManager.GetAllFiterFilesFromDirectory(folderPath, musicList, FilterFileList);
					continue;
				}
				string pasteFileName = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(src);
				if (musicList.Contains(fileInfo.Extension.ToLower()))
				{
					FilterFileList.Add(pasteFileName);
				}
			}
			foreach (string item in FilterFileList)
			{
				ListViewItem listViewItem = SystemInfo.htTableListViewItem[Path.GetFullPath(item).TrimEnd('\\')] as ListViewItem;
				if (listViewItem != null)
				{
					listViewItem.Remove();
					SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(item).TrimEnd('\\'));
				}
			}
			try
			{
				CopyItemInListView(FilterFileList, fullpath);
			}
			catch
			{
			}
		}

		private void HandlePaste(object ob)
		{
			string fullpath = string.Empty;
			Hashtable hashtable = ob as Hashtable;
			string[] files = hashtable[0] as string[];
			// The first byte of the clipboard's Preferred DropEffect, which tells whether the
			// files were cut or copied.
			int cutDrop = (int)hashtable[1];
			IntPtr hWnd = (IntPtr)hashtable[2];
			if (files == null)
			{
				return;
			}
			try
			{
				// The paste target is the folder currently selected in the tree, not FilePath.
				fullpath = TreeManager.CurrentFolderPath;
			}
			catch
			{
			}
			// The file operation runs on this worker thread. The list update is then marshalled to
			// the UI thread.
			_FileManager.PasteFiles(fullpath, files, cutDrop, hWnd);
			AfterCopyDelegate method = AfterCopyProcess;
			try
			{
				Invoke(method, files, fullpath);
			}
			catch
			{
			}
		}

		private void HandleDragDrop(object ob)
		{
			Hashtable hashtable = ob as Hashtable;
			string[] files = hashtable[0] as string[];
			IntPtr hWnd = (IntPtr)hashtable[2];
			if (files == null)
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
				_ListViewManager.DoDragDropFiles(fullpath, files, hWnd);
				AfterCopyDelegate method = AfterCopyProcess;
				try
				{
					Invoke(method, files, fullpath);
				}
				catch
				{
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Names the thread with the current generation, so its rows pass the gate. If a reload
		/// starts in the meantime, they are dropped.
		/// </summary>
		private void CopyItemInListView(List<string> AllFileList, string fullpath)
		{
			Thread thread = new Thread(AddItemInListView);
			thread.IsBackground = true;
			thread.Name = strThreadFlg;
			Hashtable hashtable = new Hashtable();
			hashtable.Add(0, AllFileList);
			hashtable.Add(1, fullpath);
			SearchThread myThread = new SearchThread();
			myThread.name = thread.Name;
			myThread.thrd = thread;
			myThread.state = SearchThreadState.New;
			thrdList.AddItem(myThread);
			thread.Start(hashtable);
		}

		private void AddItemInListView(object o)
		{
			Hashtable hashtable = (Hashtable)o;
			List<string> AllFileList = (List<string>)hashtable[0];
			string strThreadName = Thread.CurrentThread.Name;
			foreach (string srcFullname in AllFileList)
			{
				// Paths that do not exist at this point are skipped.
				if (!FileManager.FileExists(srcFullname))
				{
					continue;
				}
				try
				{
					FileInfo fileInfo = new FileInfo(srcFullname);
					MusicFileInfoObject musicFileInfoObject = new MusicFileInfoObject(fileInfo);
					// Sets FullName explicitly to the destination path, which is the key
					// AddAItemInTreeListView stores.
					musicFileInfoObject.FullName = srcFullname;
					Invoke(AddADelegate, musicFileInfoObject, strThreadName);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Only a left-button drag starts an item drag out of the list.
		/// </summary>
		private void filelistView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				_ListViewManager.DoItemDrag(sender, e);
			}
		}

		/// <summary>
		/// A directory becomes the new FilePath and clears the selection paths, without raising the
		/// event. An existing file is reported to MyMusicItemDoubleClicked subscribers with its
		/// full path.
		/// </summary>
		private void FullPathExecute(string fullPath)
		{
			if (FileManager.FileExists(fullPath))
			{
				FileInfo fileInfo = new FileInfo(fullPath);
				if ((fileInfo.Attributes & FileAttributes.Directory) != 0)
				{
					_FileManager.FilePathList.Clear();
					FilePath = fullPath;
					return;
				}
				OnMyListviewItemDoubleClicked(fullPath);
			}
		}

		private void filelistView_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicks that follow a right-button release are ignored.
			if (m_MB != MouseButtons.Right)
			{
				// Marks this view as the playing source before LoadMusicHash, which rebuilds the
				// playlist only for ViewDetails or ViewThumbNails. The file is then started, and
				// its row is highlighted.
				SystemInfo.CurrDoubleClick_Page = "ViewThumbNails";
				if (filelistView.SelectedItems.Count != 0)
				{
					TreeViewFolderData treeViewFolderData = filelistView.SelectedItems[0].Tag as TreeViewFolderData;
					if (treeViewFolderData != null)
					{
						LoadMusicHash();
						FullPathExecute(treeViewFolderData.FullPath);
						MusicIndex_click(sender, e);
					}
				}
			}
		}

		/// <summary>
		/// Reloads the context menu captions from the resource manager for the current culture.
		/// </summary>
		public void ChangeLanguageText()
		{
			myGridViewMenu.radMenuDelete.Text = SystemInfo.MyResManager.GetString("radMenuDelete_Text", SystemInfo.MyCulture);
			myGridViewMenu.radMenuCut.Text = SystemInfo.MyResManager.GetString("radMenuCut_Text", SystemInfo.MyCulture);
			myGridViewMenu.radMenuCopy.Text = SystemInfo.MyResManager.GetString("radMenuCopy_Text", SystemInfo.MyCulture);
			myGridViewMenu.radMenuPaste.Text = SystemInfo.MyResManager.GetString("radMenuPaste_Text", SystemInfo.MyCulture);
			myGridViewMenu.radMenuRefresh.Text = SystemInfo.MyResManager.GetString("radMenuRefresh_Text", SystemInfo.MyCulture);
		}

		private void InitGridViewMenu()
		{
			myGridViewMenu.radMenuDelete.Visibility = ElementVisibility.Visible;
			myGridViewMenu.radMenuDelete.Click += radMenuDelete_Click;
			myGridViewMenu.radMenuCut.Visibility = ElementVisibility.Visible;
			myGridViewMenu.radMenuCut.Click += radMenuCut_Click;
			myGridViewMenu.radMenuCopy.Visibility = ElementVisibility.Visible;
			myGridViewMenu.radMenuCopy.Click += radMenuCopy_Click;
			myGridViewMenu.radMenuPaste.Visibility = ElementVisibility.Visible;
			myGridViewMenu.radMenuPaste.Click += radMenuPaste_Click;
			myGridViewMenu.radMenuRefresh.Visibility = ElementVisibility.Visible;
			myGridViewMenu.radMenuRefresh.Click += radMenuRefresh_Click;
			ChangeLanguageText();
		}

		private void radMenuRefresh_Click(object sender, EventArgs e)
		{
			// Reloads TreeManager.CurrentFolderPath with an empty keyword, not FilePath.
			BindEntriesToListView(TreeManager.CurrentFolderPath, string.Empty, false);
		}

		private void radMenuPaste_Click(object sender, EventArgs e)
		{
			IDataObject dataObject = Clipboard.GetDataObject() ?? new DataObject();
			if (!dataObject.GetDataPresent(DataFormats.FileDrop))
			{
				return;
			}
			// Only the first byte of the shell's Preferred DropEffect stream is read; it is passed
			// to HandlePaste as key 1 to choose between cut and copy.
			MemoryStream memoryStream = (MemoryStream)dataObject.GetData("Preferred DropEffect", autoConvert: true);
			int dropEffect = memoryStream.ReadByte();
			string[] files = (string[])dataObject.GetData(DataFormats.FileDrop);
			try
			{
				Thread thread = new Thread(HandlePaste);
				thread.IsBackground = true;
				Hashtable hashtable = new Hashtable();
				hashtable.Add(0, files);
				hashtable.Add(1, dropEffect);
				hashtable.Add(2, base.Handle);
				thread.Start(hashtable);
			}
			catch
			{
			}
		}

		private void radMenuCopy_Click(object sender, EventArgs e)
		{
			_FileManager.CopyFileToClipboard();
		}

		private void radMenuCut_Click(object sender, EventArgs e)
		{
			_FileManager.CutFileToClipboard();
		}

		/// <summary>
		/// Called from the file watcher's thread; the row removal is marshalled onto the form's
		/// thread.
		/// </summary>
		public void RemoveDeletedItems(string FullPath)
		{
			try
			{
				AfterCutRefresh method = CutRefresh;
				Invoke(method, FullPath);
			}
			catch
			{
			}
		}

		private void CutRefresh(string FullPath)
		{
			// Removes the row only if the file is really gone, so a changed file that still exists
			// stays listed.
			if (!FileManager.FileExists(FullPath))
			{
				ListViewItem listViewItem = SystemInfo.htTableListViewItem[Path.GetFullPath(FullPath).TrimEnd('\\')] as ListViewItem;
				if (listViewItem != null)
				{
					listViewItem.Remove();
					SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(FullPath).TrimEnd('\\'));
				}
			}
		}

		private void radMenuDelete_Click(object sender, EventArgs e)
		{
			DoDelete();
		}

		/// <summary>
		/// Deletes through FileManager, then removes each selected row whose file no longer exists,
		/// so a file that could not be deleted stays listed.
		/// </summary>
		private void DoDelete()
		{
			try
			{
				_FileManager.DeleteFiles();
				foreach (ListViewItem selectedItem in filelistView.SelectedItems)
				{
					TreeViewFolderData treeViewFolderData = selectedItem.Tag as TreeViewFolderData;
					if (!FileManager.FileExists(treeViewFolderData.FullPath))
					{
						selectedItem.Remove();
						SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(treeViewFolderData.FullPath).TrimEnd('\\'));
					}
				}
				int count = SystemInfo.infoHashlist.Count;
				// When this view or the details view owns a non-empty playlist, the playlist is
				// rebuilt from the remaining rows and the registered delete callback is raised.
				if (count > 0 && (SystemInfo.CurrDoubleClick_Page == "ViewDetails" || SystemInfo.CurrDoubleClick_Page == "ViewThumbNails"))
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

		private void filelistView_MouseUp(object sender, MouseEventArgs e)
		{
			m_MB = e.Button;
			if (e.Button == MouseButtons.Right)
			{
				// The enabled states are recomputed just before the menu opens at the cursor's
				// screen position.
				SetContentMenu();
				Point point = (sender as Control).PointToScreen(e.Location);
				myGridViewMenu.radGridViewMenu.Show(point.X, point.Y);
			}
		}

		private void SetContentMenu()
		{
			// Delete, Copy, Cut and Rename need at least one selected row.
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
			// Paste needs file data on the clipboard. If rows are selected, the first selected
			// path must also be a directory.
			IDataObject dataObject = Clipboard.GetDataObject() ?? new DataObject();
			if (!dataObject.GetDataPresent(DataFormats.FileDrop))
			{
				myGridViewMenu.radMenuPaste.Enabled = false;
			}
			else if (_FileManager.FilePathList != null && _FileManager.FilePathList.Count > 0)
			{
				FileInfo fileInfo = new FileInfo(_FileManager.FilePathList[0].ToString());
				if ((fileInfo.Attributes & FileAttributes.Directory) != 0)
				{
					myGridViewMenu.radMenuPaste.Enabled = true;
					try
					{
						// Paste stays enabled only if the Preferred DropEffect stream can be read;
						// any failure while reading it disables Paste.
						MemoryStream memoryStream = (MemoryStream)dataObject.GetData("Preferred DropEffect", autoConvert: true);
						memoryStream.ReadByte();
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
			else if (dataObject.GetDataPresent(DataFormats.FileDrop))
			{
				myGridViewMenu.radMenuPaste.Enabled = true;
				try
				{
					MemoryStream memoryStream = (MemoryStream)dataObject.GetData("Preferred DropEffect", autoConvert: true);
					memoryStream.ReadByte();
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

		private void filelistView_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Keeps FileManager.FilePathList equal to the paths of the selected rows, in
				// selection order; SetContentMenu reads it.
				_FileManager.FilePathList.Clear();
				foreach (ListViewItem selectedItem in filelistView.SelectedItems)
				{
					TreeViewFolderData treeViewFolderData = (TreeViewFolderData)selectedItem.Tag;
					string fullPath = treeViewFolderData.FullPath;
					_FileManager.FilePathList.Add(fullPath);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Creates a playlist named from the "UntitledPlaylist" base through
		/// GetLastNameInDirectory, with the index from GetMaxPlayListIndex. It then reloads the
		/// playlist branch of the tree held in the form's Tag and selects the last visible node.
		/// </summary>
		public void radMenuNewFolder_Click(object sender, EventArgs e)
		{
			PlayListItem playListItem = new PlayListItem();
			playListItem.PlayListName = PlayListManager.GetLastNameInDirectory(SystemInfo.htNewFolderName["UntitledPlaylist"] as string);
			playListItem.PlayListIndex = PlayListManager.GetMaxPlayListIndex();
			PlayListManager.AddPlayList(playListItem);
			RadTreeView radTreeView = base.Tag as RadTreeView;
			TreeManager.LoadPlayList(radTreeView, "radNodMyPlayList");
			if (radTreeView.LastVisibleNode != null)
			{
				radTreeView.LastVisibleNode.Selected = true;
			}
		}

		public void radMenuNewFolderFromSelection_Click(object sender, EventArgs e)
		{
			// Same playlist creation, but each selected row is added to it; nothing happens when
			// no row is selected.
			if (filelistView.SelectedItems.Count >= 1)
			{
				PlayListItem playListItem = new PlayListItem();
				playListItem.PlayListName = PlayListManager.GetLastNameInDirectory(SystemInfo.htNewFolderName["UntitledPlaylist"] as string);
				playListItem.PlayListIndex = PlayListManager.GetMaxPlayListIndex();
				PlayListManager.AddPlayList(playListItem);
				{
					foreach (ListViewItem selectedItem in filelistView.SelectedItems)
					{
						MusicItem musicItem = new MusicItem();
						TreeViewFolderData treeViewFolderData = (TreeViewFolderData)selectedItem.Tag;
						// Stores the path relative to the music module root, e.g. root
						// "C:\Lib\Music" and row "C:\Lib\Music\Rock\a.mp3" give "\Rock\a.mp3".
						musicItem.FullPath = treeViewFolderData.FullPath.TrimEnd('\\').Replace(Path.GetFullPath(Constants.strModuleMusicFullPath.TrimEnd('\\')), "").Trim();
						PlayListManager.AddMusicInPlayList(playListItem, musicItem);
					}
					RadTreeView radTreeView = base.Tag as RadTreeView;
					TreeManager.LoadPlayList(radTreeView, "radNodMyPlayList");
					return;
				}
			}
		}

		private void frmMusicViewThumbNails_SizeChanged(object sender, EventArgs e)
		{
			// Above 251 pixels of height the list uses the Innerbac background; at 251 or less it
			// uses bg_Listview.
			if (base.Height > 251)
			{
				filelistView.BackgroundImage = Properties.Resources.Innerbac;
			}
			else
			{
				filelistView.BackgroundImage = Properties.Resources.bg_Listview;
			}
		}

		private void frmMusicViewThumbNails_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				// Hands the registered loader threads to ThreadList.ClearItems before the form
				// goes away.
				thrdList.ClearItems();
				GC.Collect();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Replaces SystemInfo.infoHashlist with the shown rows in display order and moves
		/// SystemInfo.MusicIndex to wherever the current track now sits. It acts only when this
		/// view or the details view is the playing source.
		/// </summary>
		public void LoadMusicHash()
		{
			try
			{
				if (SystemInfo.CurrDoubleClick_Page == "ViewDetails" || SystemInfo.CurrDoubleClick_Page == "ViewThumbNails")
				{
					int currMusicIndex = SystemInfo.MusicIndex;
					string currentFile = string.Empty;
					// The current track is captured only if MusicIndex is within the old playlist.
					if (SystemInfo.infoHashlist != null && SystemInfo.infoHashlist.Count > currMusicIndex)
					{
						currentFile = SystemInfo.infoHashlist[currMusicIndex].ToString();
					}
					Hashtable hashtable = new Hashtable();
					foreach (ListViewItem item in filelistView.Items)
					{
						// Keys are row indexes and values are paths, e.g. three rows give 0, 1 and
						// 2 mapped to their files.
						hashtable.Add(item.Index, ((TreeViewFolderData)item.Tag).FullPath);
					}
					// An empty list leaves the previous playlist in place.
					if (hashtable != null && hashtable.Count > 0)
					{
						SystemInfo.infoHashlist = hashtable;
						if (!string.IsNullOrEmpty(currentFile))
						{
							// Finds the captured track's new index in the rebuilt playlist, then
							// highlights that row.
							SystemInfo.MusicIndex = SystemInfo.playlistFind(currentFile);
							MusicIndex_click(new object(), new EventArgs());
						}
					}
				}
			}
			catch
			{
			}
		}

		public void MusicIndex_click(object sender, EventArgs e)
		{
			if (SystemInfo.CurrDoubleClick_Page == "ViewDetails" || SystemInfo.CurrDoubleClick_Page == "ViewThumbNails")
			{
				SystemInfo.ListIndexChange(filelistView, SystemInfo.MusicIndex);
			}
		}

		/// <summary>
		/// Only Delete notifications change the list; every other change type is ignored.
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
			}
		}

		private void filelistView_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// Enables Delete whenever the list has rows. The mouse-up handler then recomputes
				// it from the selection through SetContentMenu.
				myGridViewMenu.radMenuDelete.Enabled = filelistView.Items != null && filelistView.Items.Count > 0;
			}
		}

		/// <summary>
		/// Applies a rename or tag edit to the existing row and rekeys it in htTableListViewItem.
		/// The new path always stays in the old file's folder.
		/// </summary>
		private void ExecuteRefresh(string OldFileFullPath, string NewFileFullPath)
		{
			string newFileName = Path.GetFileName(NewFileFullPath);
			string srcFileExtension = new FileInfo(OldFileFullPath).Extension;
			string dstFileExtension = new FileInfo(NewFileFullPath).Extension;
			// A new name without an extension keeps the old one, e.g. "Old.mp3" renamed to "New"
			// gives "New.mp3".
			if (dstFileExtension.Length == 0)
			{
				newFileName += srcFileExtension;
			}
			string renamedFilePath = Path.GetDirectoryName(OldFileFullPath.TrimEnd('\\')) + "\\" + newFileName;
			ListViewItem listViewItem = SystemInfo.htTableListViewItem[Path.GetFullPath(OldFileFullPath).TrimEnd('\\')] as ListViewItem;
			// Paths equal apart from case mean the file kept its name, so the row's tag columns
			// are refreshed from the file. The cache entry is then dropped, so the next load reads
			// the file again.
			if (OldFileFullPath.ToLower().Equals(NewFileFullPath.ToLower()))
			{
				MusicFileInfoObject musicFileInfoObject = new MusicFileInfoObject(new FileInfo(OldFileFullPath));
				listViewItem.Text = musicFileInfoObject.Name;
				listViewItem.SubItems[1].Text = musicFileInfoObject.Track;
				listViewItem.SubItems[2].Text = musicFileInfoObject.Artist;
				listViewItem.SubItems[3].Text = musicFileInfoObject.Album;
				listViewItem.SubItems[4].Text = musicFileInfoObject.Genre;
				SystemInfo.htprinoDorFiles.Remove(renamedFilePath);
			}
			else
			{
				MusicFileInfoObject fileNew = new MusicFileInfoObject(new FileInfo(NewFileFullPath));
				listViewItem.Text = fileNew.Name;
				// A real rename updates only the caption and the Tag path; the tag columns keep
				// their values.
				listViewItem.Tag = new TreeViewFolderData(renamedFilePath, false);
			}
			// The renamed file becomes the only selection path.
			_FileManager.FilePathList.Clear();
			_FileManager.FilePathList.Add(renamedFilePath);
			SystemInfo.htTableListViewItem.Remove(Path.GetFullPath(OldFileFullPath).TrimEnd('\\'));
			SystemInfo.htTableListViewItem.Add(Path.GetFullPath(renamedFilePath).TrimEnd('\\'), listViewItem);
		}

		/// <summary>
		/// Marshals ExecuteRefresh onto the form's thread; any failure during the update is
		/// swallowed.
		/// </summary>
		public void RefreshFileRename(string OldFileFullPath, string NewFileFullPath)
		{
			try
			{
				RefreshFileRenameDelegate method = ExecuteRefresh;
				Invoke(method, OldFileFullPath, NewFileFullPath);
			}
			catch
			{
			}
		}

		private void filelistView_KeyDown(object sender, KeyEventArgs e)
		{
			// The Delete key does the same as the menu's Delete, but only while rows are selected.
			if (e.KeyCode == Keys.Delete && filelistView.SelectedItems.Count > 0)
			{
				DoDelete();
			}
		}
	}
}
