/*
 * Fills a WinForms ListView with folder entries or search results, finds items by path, and copies
 * dropped files into target folders. Every item added here gets a TreeViewFolderData tag holding
 * its full path, and the lookup and drag methods read the path back through that tag. Thumbnails
 * and icons are appended to the LargeImageList captured at construction, and each item points at
 * the last index. The copy methods build one destination per file as target folder plus file name.
 * They set SystemInfo.IsCopyInProcess around ShellFileOperation.DoOperation, and they report
 * exceptions through SystemInfo.SysInformation and return false. The navigation methods either
 * append entries to an XML file or copy files into fixed folders taken from Constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using prinoDor.prinoDorBLL.Properties;
using prinoDor.Entities;
using prinoDor.Utility;
using ShellLib;

namespace prinoDor.prinoDorBLL
{
    public class ListViewManager
    {
        /// <summary>
        /// The list being filled. It is null when the instance is built through the parameterless
        /// or Form-only constructor, so every fill, lookup and drag method needs the ListView
        /// constructor.
        /// </summary>
        private ListView filelistView;
        /// <summary>
        /// The ListView's LargeImageList, read once here. New images are appended to it and items
        /// point at the last index, so if LargeImageList is replaced later, this field still refers
        /// to the old list.
        /// </summary>
        private ImageList imagelist;
        /// <summary>
        /// Its Handle is the owner window for the copy in every copy method except the overload
        /// that takes OwnerHandle.
        /// </summary>
        private Form FormHandle;
        private FileManager _FileManager;

        /// <summary>
        /// Leaves all fields null. Only methods that touch none of them, such as AddNavigationItem
        /// or the OwnerHandle copy overload, work on this instance.
        /// </summary>
        public ListViewManager() { }

        public ListViewManager(ListView listview, Form handle)
        {
            filelistView = listview;
            imagelist = listview.LargeImageList;
            FormHandle = handle;
            _FileManager = new FileManager(handle);
        }

        /// <summary>
        /// With no ListView, only the copy and navigation methods are usable.
        /// </summary>
        public ListViewManager(Form handle)
        {
            FormHandle = handle;
            _FileManager = new FileManager(handle);
        }

        public void AddSearchItems(List<DirectorySource> listfile)
        {
            // Clearing removes items but not images, so each fill appends more images and the
            // indices keep rising.
            filelistView.Items.Clear();
            // BeginUpdate and EndUpdate stop repainting while items are added one by one.
            // EndUpdate must still be reached for the list to repaint.
            filelistView.BeginUpdate();
            foreach (DirectorySource di in listfile)
            {
                ListViewItem lvi = null;

                // Starts with image index 1, which is kept when the entry has no icon of its own.
                lvi = new System.Windows.Forms.TreeListViewItem(di.Name, 1);
                if (di.Icon != null)
                {
                    // Appending and then taking Count - 1 gives the index of the image just added.
                    // For example, with 5 images already present, Count becomes 6 and the new item
                    // gets index 5.
                    imagelist.Images.Add(di.Icon);
                    lvi.ImageIndex = imagelist.Images.Count - 1;
                }

                // Sub-items follow the name column in this order: modified date, size, type, full
                // path, folder path. The ListView's columns must be laid out to match.
                lvi.SubItems.Add(new ListViewItem.ListViewSubItem(lvi, di.DateModified.ToString()));
                lvi.SubItems.Add(new ListViewItem.ListViewSubItem(lvi, di.FileSize));
                lvi.SubItems.Add(new ListViewItem.ListViewSubItem(lvi, di.Type));
                lvi.SubItems.Add(new ListViewItem.ListViewSubItem(lvi, di.FullName));
                lvi.SubItems.Add(new ListViewItem.ListViewSubItem(lvi, di.DirectoryName));

                // FindItemByPath, FindItemByParentPath and DoItemDrag cast Tag back to
                // TreeViewFolderData to read this path.
                lvi.Tag = new TreeViewFolderData(di.FullName, true);
                filelistView.Items.Add(lvi);
            }

            filelistView.EndUpdate();

        }
        
        public void CreateFilesViewItems(string path)
        {
            // The list is cleared before the folder is read, so an unreadable path leaves an empty
            // list rather than the previous contents.
            filelistView.Items.Clear();

            FileSystemInfo[] fileSystemEntries;
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                fileSystemEntries = dirInfo.GetFileSystemInfos();
            }
            catch (Exception)
            {
                // Any failure to read the folder, such as a missing path or denied access, is
                // treated as an empty folder.
                fileSystemEntries = new FileSystemInfo[0];
            }
            DirectorySource di = null;
            filelistView.BeginUpdate();
            for (int i = 0; i < fileSystemEntries.Length; i++)
            {
                di = new DirectorySource(fileSystemEntries[i]);
                ListViewItem lvi = new ListViewItem(di.Name);
                Image img;
                // FileInfo.Attributes also reports on directories, so the Directory flag is what
                // separates folders from files here.
                FileInfo info = new FileInfo(di.FullName);
                if ((info.Attributes & FileAttributes.Directory) != 0)
                {
                    // All folders share the same resource image.
                    img = Resource.Folder_B;
                }
                else
                {//真正获取文件的缩略图
                    try
                    {
                        // Disposing the loaded image right after taking the 32x32 thumbnail
                        // releases the file that Image.FromFile keeps open.
                        using (Image im = Image.FromFile(di.FullName))
                            img = im.GetThumbnailImage(32, 32, null, IntPtr.Zero);
                    }
                    catch//非图片
                    {
                        // A file that cannot be loaded as an image falls back to a 32x32 thumbnail
                        // of the entry's icon.
                        img = di.Icon.GetThumbnailImage(32, 32, null, IntPtr.Zero);
                    }
                }
                if (img != null)
                {
                    imagelist.Images.Add(img);
                    lvi.ImageIndex = imagelist.Images.Count - 1;
                }
                // Uses the same tag format as search results, so path lookup and dragging work in
                // both views.
                lvi.Tag = new TreeViewFolderData(di.FullName, true);
                lvi.ToolTipText = di.Name;
                lvi.BackColor = Color.FromArgb(255, 255, 255);
                filelistView.Items.Add(lvi);
            }
            filelistView.EndUpdate();
        }

        /// <summary>
        /// 通过路径查找此路径对应的item，若未找到则返回null
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public ListViewItem FindItemByPath(string filepath)
        {
            // Both sides drop trailing backslashes and pass through GetFullPath, so "C:\Docs\"
            // finds an item tagged "C:\Docs". Equals is ordinal and case-sensitive, so "c:\docs"
            // does not match. The first match wins, and an item whose Tag is not a
            // TreeViewFolderData makes the lookup throw.
            foreach (ListViewItem li in filelistView.Items)
            {
                TreeViewFolderData tfd = (TreeViewFolderData)li.Tag;
                string strfullpath = Path.GetFullPath(tfd.FullPath.TrimEnd('\\'));
                if (strfullpath.Equals(Path.GetFullPath(filepath.TrimEnd('\\'))))
                {
                    return li;
                }
            }
            return null;
        }

        public ListViewItem[] FindItemByParentPath(string filepath)
        {
            // Returns an empty array, not null, when nothing matches.
            List<ListViewItem> vList = new List<ListViewItem>();
            foreach (ListViewItem li in filelistView.Items)
            {
                TreeViewFolderData tfd = (TreeViewFolderData)li.Tag;
                string strfullpath = Path.GetFullPath(tfd.FullPath.TrimEnd('\\'));
                // Appending the separator limits matches to paths strictly below filepath, at any
                // depth. For filepath "C:\a" the prefix is "C:\a\", so "C:\a\b.txt" and "C:\a\x\y"
                // match, while "C:\a" itself and "C:\ab\c" do not.
                if (strfullpath.StartsWith(Path.GetFullPath(filepath.TrimEnd('\\')) + Path.DirectorySeparatorChar))
                {
                    vList.Add(li);
                }
            }

            return vList.ToArray();
        }

        public void DoItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            //左键开始拖动，右键呼出上下文菜单
            if (e.Button == MouseButtons.Left)
            {
                // Nothing selected means no drag starts.
                if (filelistView.SelectedItems.Count <= 0)
                {
                    return;
                }

                //定义拖动的文件path
                string[] fileNames = new string[filelistView.SelectedItems.Count];
                // Paths are collected in SelectedItems order, and the first one is also offered as
                // plain text.
                int i = 0;
                foreach (ListViewItem lvi in filelistView.SelectedItems)
                {
                    TreeViewFolderData tfd = (TreeViewFolderData)lvi.Tag;
                    string fullpath = tfd.FullPath;
                    fileNames[i++] = fullpath;                  
                }
                //开始拖动
                DataObject dataObj =
                    new DataObject(DataFormats.FileDrop, fileNames);
                // Targets that accept only text receive just the first selected path. The
                // DoDragDrop call that follows does not return until the drag ends.
                dataObj.SetData(DataFormats.StringFormat, fileNames[0]);
                //所做的操作是复制
                filelistView.DoDragDrop(dataObj, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// 从外部拖进文件
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool DoDragDrop(string fullpath, DragEventArgs e)
        {
            // If the drag carries no file list, the as-cast yields null, items.Length throws, and
            // the catch reports the message and returns false.
            try
            {
                //获取拖动进程序的文件数组
                string[] items = e.Data.GetData(DataFormats.FileDrop, false) as string[];
                ShellFileOperation op = new ShellFileOperation();
                string[] sourcePath = items;
                string[] destinationPathArray = new string[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    // Each file keeps its name but lands directly in fullpath. With fullpath
                    // "D:\Music\" and item "C:\x\song.mp3", the target is "D:\Music\song.mp3"; the
                    // trim prevents a doubled backslash.
                    destinationPathArray[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(items[i]);
                }
                op.OwnerWindow = FormHandle.Handle;
                op.SourceFiles = sourcePath;
                op.DestFiles = destinationPathArray;
                op.Operation = ShellFileOperation.FileOperations.FO_COPY;
                // IsCopyInProcess is true only while DoOperation runs, and DoOperation's result is
                // returned unchanged.
                SystemInfo.IsCopyInProcess = true;
                bool result = op.DoOperation();
                SystemInfo.IsCopyInProcess = false;
                return result;
            }
            catch (Exception ex)
            {
                // Errors are shown through SysInformation rather than rethrown, so callers see
                // only false.
                SystemInfo.SysInformation(ex.Message);
            }
            return false;
        }

        public bool DoDragDropFiles(string fullpath, string[] files)
        {
            // Same copy as the drag-event overload, but the file list is passed in directly. A
            // null files array ends in the catch and returns false.
            try
            {
                ShellFileOperation op = new ShellFileOperation();
                string[] sourcePath = files;
                string[] destinationPathArray = new string[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    destinationPathArray[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(files[i]);
                }
                op.OwnerWindow = FormHandle.Handle;
                op.SourceFiles = sourcePath;
                op.DestFiles = destinationPathArray;
                op.Operation = ShellFileOperation.FileOperations.FO_COPY;
                SystemInfo.IsCopyInProcess = true;
                bool result = op.DoOperation();
                SystemInfo.IsCopyInProcess = false;
                return result;
            }
            catch (Exception ex)
            {
                SystemInfo.SysInformation(ex.Message);
            }
            return false;
        }

        public bool DoDragDropFiles(string fullpath, string[] files, IntPtr OwnerHandle)
        {
            try
            {
                ShellFileOperation op = new ShellFileOperation();
                string[] sourcePath = files;
                string[] destinationPathArray = new string[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    destinationPathArray[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(files[i]);
                }
                // The owner window comes from the caller, so this is the only copy overload that
                // works on an instance built without a Form.
                op.OwnerWindow = OwnerHandle;
                op.SourceFiles = sourcePath;
                op.DestFiles = destinationPathArray;
                op.Operation = ShellFileOperation.FileOperations.FO_COPY;
                SystemInfo.IsCopyInProcess = true;
                bool result = op.DoOperation();
                SystemInfo.IsCopyInProcess = false;
                return result;
            }
            catch (Exception ex)
            {
                SystemInfo.SysInformation(ex.Message);
            }
            return false;
        }
        /// <summary>
        /// 从外部拖进文件
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool DoDragDrop(string fullpath, DragEventArgs e, List<string> ExtensionNameList, List<string> AllFileList)
        {
            try
            {
                //获取拖动进程序的文件数组
                string[] items = e.Data.GetData(DataFormats.FileDrop, false) as string[];
                ShellFileOperation op = new ShellFileOperation();
                FileManager fmObj = new FileManager();

                // Dropped folders are expanded into their matching files. A dropped file is kept
                // only when its lower-cased extension, dot included, is in ExtensionNameList, so
                // entries must look like ".jpg": "A.JPG" matches, "A.jpeg" does not.
                for (int i = 0; i < items.Length; i++)
                {
                    FileInfo fileinfo = new FileInfo(items[i]);
                    if ((fileinfo.Attributes & FileAttributes.Directory) != 0)
                    {//对文件夹递归读取文件
                        List<string> vAllFileList = new List<string>();
                        fmObj.GetAllFiterFilesFromDirectory(items[i], ExtensionNameList, vAllFileList);
                        AllFileList.AddRange(vAllFileList.ToArray());
                    }
                    else if (ExtensionNameList.Contains(fileinfo.Extension.ToLower()))
                    {
                        AllFileList.Add(fileinfo.FullName);
                    }
                }
                // AllFileList is appended to, not cleared. Anything the caller already put in it
                // is copied too, and the caller sees the full list afterwards.
                string[] sourcePath = AllFileList.ToArray();
                string[] destinationPathArray = new string[AllFileList.Count];
                for (int i = 0; i < AllFileList.Count; i++)
                {
                    string strfilename = AllFileList[i];
                    // Folder structure is flattened: every file goes straight into fullpath, so
                    // two "a.jpg" files from different subfolders get the same destination.
                    destinationPathArray[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(strfilename);
                }
                op.OwnerWindow = FormHandle.Handle;
                op.SourceFiles = sourcePath;
                op.DestFiles = destinationPathArray;
                op.Operation = ShellFileOperation.FileOperations.FO_COPY;
                SystemInfo.IsCopyInProcess = true;
                bool result = op.DoOperation();
                SystemInfo.IsCopyInProcess = false;
                return result;
            }
            catch (Exception ex)
            {
                SystemInfo.SysInformation(ex.Message);
            }
            return false;
        }

        public bool DoDragDrop(string[] files, string fullpath)
        {
            // Same as DoDragDropFiles(fullpath, files) with the arguments swapped; the owner is
            // the form's window.
            try
            {
                ShellFileOperation op = new ShellFileOperation();
                string[] sourcePath = files;
                string[] destinationPathArray = new string[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    destinationPathArray[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(files[i]);
                }
                op.OwnerWindow = FormHandle.Handle;
                op.SourceFiles = sourcePath;
                op.DestFiles = destinationPathArray;
                op.Operation = ShellFileOperation.FileOperations.FO_COPY;
                SystemInfo.IsCopyInProcess = true;
                bool result = op.DoOperation();
                SystemInfo.IsCopyInProcess = false;
                return result;
            }
            catch (Exception ex)
            {
                SystemInfo.SysInformation(ex.Message);
            }
            return false;
        }

        public bool DoDragDrop(string[] files, string fullpath, List<string> ExtensionNameList)
        {
            try
            {
                // Works like the filtered drag-event overload but collects into a fresh list, so
                // nothing from earlier calls is copied and the caller gets no list back.
                List<string> allFiles = new List<string>();
                ShellFileOperation op = new ShellFileOperation();
                FileManager fmObj = new FileManager();

                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo fileinfo = new FileInfo(files[i]);
                    if ((fileinfo.Attributes & FileAttributes.Directory) != 0)
                    {//对文件夹递归读取文件
                        List<string> folderFiles = new List<string>();
                        fmObj.GetAllFiterFilesFromDirectory(files[i], ExtensionNameList, folderFiles);
                        allFiles.AddRange(folderFiles.ToArray());
                    }
                    else if (ExtensionNameList.Contains(fileinfo.Extension.ToLower()))
                    {
                        allFiles.Add(fileinfo.FullName);
                    }
                }
                string[] sourcePath = allFiles.ToArray();
                string[] destinationPathArray = new string[allFiles.Count];
                for (int i = 0; i < allFiles.Count; i++)
                {
                    string strfilename = allFiles[i];
                    destinationPathArray[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(strfilename);
                }
                op.OwnerWindow = FormHandle.Handle;
                op.SourceFiles = sourcePath;
                op.DestFiles = destinationPathArray;
                op.Operation = ShellFileOperation.FileOperations.FO_COPY;
                SystemInfo.IsCopyInProcess = true;
                bool result = op.DoOperation();
                SystemInfo.IsCopyInProcess = false;
                return result;
            }
            catch (Exception ex)
            {
                SystemInfo.SysInformation(ex.Message);
            }
            return false;
        }


        private bool IsAllowDragIn(string strFileFullName, NavigationItem NavItem)
        {
            bool flag = false;
            string strFileName = System.IO.Path.GetFileName(strFileFullName);
            return flag;
        }

        public void DoDragInHome(string[] files, string destPath)
        {
            // Every entry is written with Index -1 and ImageIndex -1. No file is copied here; only
            // navigation records are added.
            int intIndex = -1;
            foreach (string strFileFullName in files)
            {
                FileInfo info = new FileInfo(strFileFullName);
                NavigationItems Item = new NavigationItems();
                Item.Index = intIndex;
                Item.FunctionType = "Files";
                Item.StringTag = info.Name;
                Item.Name = info.Name;
                Item.ToolTip = info.Name;
                // The stored path is where the file would sit inside destPath. For destPath
                // "D:\Home" and file "C:\x\a.txt", it is "D:\Home\a.txt".
                Item.FullPath = Path.GetFullPath(destPath + "\\" + Path.GetFileName(info.FullName));
                Item.ImageIndex = -1;
                Item.visible = "true";
                // Each file loads and saves the XML once, and there is no duplicate check, so
                // dropping the same file twice adds two entries.
                AddNavigationItem(Item);
            }
        }

        public void AddNavigationItem(NavigationItems Item)
        {
            // Loads the whole XML file, appends one Item element and saves it back. Read and write
            // errors are not caught and reach the caller.
            string strPath = Constants.strNavigationItemFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(strPath);
            // The absolute XPath needs a root element named NavigationItems. Otherwise rootNode is
            // null and AppendChild throws.
            XmlNode rootNode = xmlDoc.DocumentElement.SelectSingleNode("/NavigationItems");
            XmlElement AttrbuteElement = xmlDoc.CreateElement("Item");
            AttrbuteElement.SetAttribute("Index", Item.Index.ToString());
            AttrbuteElement.SetAttribute("Name", Item.Name);
            AttrbuteElement.SetAttribute("FullPath", Item.FullPath);
            AttrbuteElement.SetAttribute("FunctionType", Item.FunctionType);
            AttrbuteElement.SetAttribute("ImageIndex", Convert.ToString(Item.ImageIndex));
            // StringTag is stored under the attribute name Tag, and visible under Visible.
            AttrbuteElement.SetAttribute("Tag", Item.StringTag);
            AttrbuteElement.SetAttribute("ToolTip", Item.ToolTip);
            AttrbuteElement.SetAttribute("Visible", Item.visible);
            rootNode.AppendChild(AttrbuteElement);
            xmlDoc.Save(strPath);
        }

        public void DragIntoNavigationBar(string[] files, NavigationItem NavItem, IntPtr OwnerHandle)
        {
            // A null or empty drop does nothing.
            if (files == null || files.Length == 0)
            {
                return;
            }
            string destPath = string.Empty;
            List<string> validFilesList = new List<string>();
            // Each navigation target maps to a fixed folder from Constants, and any other value
            // copies nothing. The copy result is not returned; failures are only reported inside
            // DoDragDropFiles.
            switch (NavItem)
            {
                case NavigationItem.Home:
                    DoDragDropFiles(Constants.strModuleHomeFullPath, files, OwnerHandle);
                    break;
                case NavigationItem.Files:
                    destPath = Constants.strprinoDorRoot;
                    DoDragDropFiles(destPath, files, OwnerHandle);
                    break;
                case NavigationItem.Photo:
                    destPath = Constants.strModuleAlbumFullPath;
                    DoDragDropFiles(destPath, files, OwnerHandle);
                    break;
                case NavigationItem.Music:
                    destPath = Constants.strModuleMusicFullPath;
                    DoDragDropFiles(destPath, files, OwnerHandle);
                    break;
                case NavigationItem.Video:
                    destPath = Constants.strModuleVideoFullPath;
                    DoDragDropFiles(destPath, files, OwnerHandle);
                    break;
                default:
                    break;
            }
        }
    }
}
