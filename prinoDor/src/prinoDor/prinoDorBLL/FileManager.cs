/*
 * Performs the file-system work behind the module folders: deciding whether a module folder has
 * anything to show, unpacking a downloaded app archive, deleting, clearing, copying, renaming and
 * listing files and folders, and formatting sizes. Clipboard copy, cut and paste form one path:
 * the selection in FilePathList goes on the clipboard as a file drop plus a drop-effect stream,
 * and PasteFiles reads the first byte of that stream back to choose a shell move or copy into the
 * target folder. Shell operations take their owner window from the Form given to the constructor,
 * so an instance built without one fails in the methods that read FormHandle.Handle, except
 * DeleteFiles(string), which passes a zero handle. Paste sets the shared
 * SystemInfo.IsCopyInProcess flag around the shell call, and a successful folder rename through
 * the three-argument FileRename raises EventFileRename.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melrito;
using System.IO;
using prinoDor.Utility;
using prinoDor.Entities;
using System.Windows.Forms;
using System.IO.Compression;
using System.ComponentModel;
using System.Collections;
using ShellLib;
using System.Threading;

namespace prinoDor.prinoDorBLL
{
    /// <summary>
    /// This class provides methods to manage file items in the prinoDor
    /// </summary>
    /// <remarks>
    /// </remarks>
    /// <history>
    /// */201110  Create*/
    /// </history>
    public class FileManager
    {
        #region Fields
        /// <summary>
        /// The current selection. Copy, cut and DeleteFiles() act on every entry, while
        /// CreateNewFolderFromSelection and FileRename(string) use only the last entry, so the item
        /// to act on must be added last. Both constructors create it empty, and a null or empty
        /// list makes those methods return without touching the disk.
        /// </summary>
        public List<string> FilePathList;
        /// <summary>
        /// Owner window for shell file operations; it stays null with the parameterless
        /// constructor, and then the methods that read FormHandle.Handle throw or, inside their
        /// catch blocks, return false.
        /// </summary>
        private Form FormHandle;
        /// <summary>
        /// Raised only by FileRename(string, string, LabelEditEventArgs), and only after the shell
        /// rename succeeds and the renamed item is a folder.
        /// </summary>
        public event DelFileRename EventFileRename;
        #endregion

        #region Delegates
        public delegate void DelFileRename(FileRenameEventArgs e);
        public delegate void DelFolderMegre(FileRenameEventArgs e);
        public delegate void DelFolderRename(FileRenameEventArgs e);
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the FileManager class.
        /// </summary>
        public FileManager()
        {
            FilePathList = new List<string>();
        }
        /// <summary>
        /// Initializes a new instance of the FilePathList class.
        /// </summary>
        /// <remarks>
        /// This constructor will initialize the Form's handle in dialog
        /// </remarks>
        public FileManager(Form handle)
        {
            FilePathList = new List<string>();
            // Needed by PasteFiles, DeleteFiles() and the three-argument FileRename, which pass
            // this form's handle to ShellFileOperation as the owner window.
            this.FormHandle = handle;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Check the module folder is not empty.
        /// </summary>
        /// <param name="curNavigationItem">
        /// NavigatorItem
        /// </param>
        /// <returns>
        /// return true if module folder is exist
        /// </returns>
        /// <history>
        /// */201110  Create*/
        /// </history>
        public static bool IsExistItem(string strModuleNameName, NavigationItem curNavigationItem)
        {
            // Both branches reset this to false before scanning, so true comes only from a match
            // or from the IOException handler at the end.
            bool blnRetuvalue = true;
            try
            {
                // The startup path and the module's configured folder path are joined by plain
                // concatenation with no separator added between them.
                string filepath = Constants.strApplicationStartupPath + XMLHelper.GetFolderFullPathByModuleName(strModuleNameName);
                if (!Directory.Exists(filepath))
                {
                    // Creating an absent folder lets GetFileSystemInfos below succeed; a newly
                    // created folder is empty, so the result for it is false.
                    Directory.CreateDirectory(filepath);
                }
                
                NavigationEventArgs.LockModuleFolder(curNavigationItem);
                DirectoryInfo Mode_root = new DirectoryInfo(filepath);
                // Only the top level is listed; neither branch searches inside subfolders.
                FileSystemInfo[] fileLists = Mode_root.GetFileSystemInfos();
                // Game module: true only when a non-hidden top-level entry that is not a folder
                // matches an app node in the download manager XML by its DirectorySource name with
                // the ExtensionName text removed. For a name 'chess.exe' and extension '.exe' the
                // lookup key is 'chess'. Folders never count in this branch.
                if (NavigationItem.nGame == curNavigationItem)
                {
                    blnRetuvalue = false;
                    //先检查目录下或者子目录下是否含有游戏的文件
                    try
                    {
                        if (!Directory.Exists(filepath) || fileLists == null || fileLists.Length == 0)
                        {
                            blnRetuvalue = false;
                        }
                        else
                        {
                            DownloadManagerXMLManager mXMLManager = new DownloadManagerXMLManager();
                            DirectorySource[] AllDirectorySource = new DirectorySource[fileLists.Length];
                            for (int i = 0; i < fileLists.Length; i++)
                            {
                                if ((fileLists[i].Attributes & FileAttributes.Hidden) == 0)
                                {
                                    AllDirectorySource[i] = new DirectorySource(fileLists[i]);
                                    if (!AllDirectorySource[i].IsDiretory)
                                    {
                                        // Replace removes every occurrence of the extension text
                                        // in the name, not only the trailing one.
                                        if (mXMLManager.GetAppNodeByAppName(AllDirectorySource[i].Name.Replace(AllDirectorySource[i].ExtensionName, string.Empty)) != null)
                                        {
                                            blnRetuvalue = true;
                                            break;
                                        }

                                    }

                                }

                            }
                        }
                    }
                    catch
                    {
                        // Any failure while matching against the XML makes the game module report
                        // no content instead of reaching the caller.
                        blnRetuvalue = false;
                    }
                }
                else
                {
                    blnRetuvalue = false;
                    // Other modules: true on the first non-hidden subfolder, or on the first
                    // non-hidden file that passes the module's extension table; hidden entries are
                    // ignored.
                    foreach (FileSystemInfo fileSystemInfo in fileLists)
                    {
                        //Check the file info if is a hidden file
                        if ((fileSystemInfo.Attributes & FileAttributes.Hidden) == 0)
                        {
                            //check the file info if is a directory
                            if ((fileSystemInfo.Attributes & FileAttributes.Directory) != 0)
                            {
                                blnRetuvalue = true;
                                break;
                            }
                            else
                            {
                                // Images, music and videos filter files by their lowercased
                                // extension; any other NavigationItem accepts every non-hidden
                                // file. Example: a music folder holding only 'cover.jpg' returns
                                // false unless '.jpg' is in htMusicExtensionNamelist.
                                switch (curNavigationItem)
                                {
                                    case Utility.NavigationItem.nImages:
                                        // Here continue moves on to the next entry of the foreach,
                                        // while the break after each case only leaves the switch
                                        // and falls through to the match below.
                                        if (!SystemInfo.htPhotosExtensionNamelist.Contains(fileSystemInfo.Extension.ToLower()))
                                            continue;
                                        break;
                                    case Utility.NavigationItem.nMusic:
                                        if (!SystemInfo.htMusicExtensionNamelist.Contains(fileSystemInfo.Extension.ToLower()))
                                            continue;
                                        break;
                                    case Utility.NavigationItem.nVideos:
                                        if (!SystemInfo.htVideoExtensionNamelist.Contains(fileSystemInfo.Extension.ToLower()))
                                            continue;
                                        break;
                                }
                                blnRetuvalue = true;
                                break;
                            }
                        }
                    }
                }


            }
            catch (IOException ex)
            {
                if (ex != null)
                {
                    SystemInfo.SysInformation(string.Format(SystemInfo.MyResManager.GetString("ErrorInfoNotEnoughSpace", SystemInfo.MyCulture), Path.GetPathRoot(Constants.strApplicationStartupPath)));
                }
                // An IOException during the check shows the not-enough-space message for the drive
                // holding the startup path and reports the folder as having content. Exceptions of
                // other types are not caught here and reach the caller.
                blnRetuvalue = true;
            }
            return blnRetuvalue;
        }
        /// <summary>
        /// Extracts the job's downloaded archive from the temp folder into the apps module folder,
        /// deletes the archive and marks the job complete, returning true. An IOException sets
        /// blnNotEnoughSpace, shows the space message and returns false. The flag is only ever set
        /// to true here, so the caller has to reset it; exceptions of other types propagate.
        /// </summary>
        public static bool UnZipFile(statusPair _status, ref bool blnNotEnoughSpace)
        {
            DownloadManagerXMLManager mDMXmlManager = new DownloadManagerXMLManager();
            // The archive sits directly in the temp folder and is named after the AppID, e.g.
            // AppID 42 gives '<temp folder>\42.zip', since GetTempPath ends with a separator.
            string _FilePath = Path.GetTempPath() + _status.AppID + ".zip";
            string AppName = _status.item.AppName;
            string unzipAppPath = Constants.strModuleAppsFullPath;
            bool blnRetuvalue = false;
            ICSharpCode.SharpZipLib.Zip.ZipInputStream s = null;
            FileStream streamWriter = null;
            try
            {
                s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(_FilePath));
                ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Folder entries end in a separator, so GetFileName yields an empty string and
                    // they are skipped; any folder structure inside the archive is flattened.
                    string fileName = Path.GetFileName( theEntry.Name);

                    if (fileName != string.Empty)
                    {
                        // Adds the trailing backslash once; after the first file entry the path
                        // already ends with it.
                        if (!unzipAppPath.EndsWith(@"\"))
                        {
                            unzipAppPath += @"\";
                        }
                        // Each file entry is written under the app name plus that entry's own
                        // extension, so 'bin/game.exe' in the archive for app 'Chess' becomes
                        // 'Chess.exe' in the apps folder, and a later entry with the same
                        // extension replaces an earlier one because File.Create truncates.
                        streamWriter = File.Create(unzipAppPath + AppName + Path.GetExtension(theEntry.Name));
                        int size = 2048;
                        // Copies the current entry in 2048-byte chunks; ZipInputStream.Read
                        // returns 0 at the end of the current entry, which ends the inner loop
                        // before GetNextEntry moves on.
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);

                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                                break;

                        }
                        streamWriter.Close();
                    }
                }
                // The archive stream must be closed before File.Delete, or its open handle would
                // make the delete fail.
                s.Close();
                s.Dispose();
                File.Delete(_FilePath);
                SystemInfo.prinoDorDM.ChangetheDownItemStatusByJobID(_status.jobID, downloadStatus.TransJobCompleteSuccessful);
                blnRetuvalue = true;
            }
            catch (IOException e)
            {
                try
                {
                    if (e != null)
                    {
                        // Any IOException is reported with the not-enough-space message; the
                        // nested try keeps a failure during reporting or closing from escaping the
                        // method.
                        blnNotEnoughSpace = true;
                        SystemInfo.prinoDorDM.ChangetheDownItemStatusByJobID(_status.jobID, downloadStatus.TransJobCompleteSuccessful);
                        SystemInfo.SysInformation(string.Format(SystemInfo.MyResManager.GetString("ErrorInfoNotEnoughSpace", SystemInfo.MyCulture), Path.GetPathRoot(Constants.strApplicationStartupPath)));
                    }
                    blnRetuvalue = false;
                    if (s != null) s.Close();
                    if (streamWriter != null) streamWriter.Close();
                }
                catch
                { }
            }
            return blnRetuvalue;
        }
        #region Delete procudure
        /// <summary>
        /// Delete all files and subdirectories from specific directory
        /// </summary>
        /// <param name="dir">directory path</param>
        public void DeleteDirectory(string dir)
        {
            // DeleteDirectoryCopy already removes dir when it exists; the check keeps this second
            // delete from throwing DirectoryNotFoundException.
            DeleteDirectoryCopy(dir);
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
        /// <summary>
        /// Depth-first delete: each file has its read-only flag cleared, since File.Delete refuses
        /// read-only files, each subfolder is handled by recursion, and then dir itself is removed.
        /// Only files are made writable, and nothing is caught, so an exception stops the walk
        /// partway.
        /// </summary>
        public void DeleteDirectoryCopy(string dir)
        {
            if (Directory.Exists(dir))
            {
                foreach (string d in Directory.GetFileSystemEntries(dir))
                {
                    if (File.Exists(d))
                    {
                        FileInfo fi = new FileInfo(d);
                        if ((fi.Attributes & FileAttributes.ReadOnly) != 0)
                        {
                            File.SetAttributes(d, FileAttributes.Normal);
                        }
                        File.Delete(d);//直接删除其中的文件  
                    }
                    else
                    {
                        DeleteDirectoryCopy(d);//递归删除子文件夹
                    }
                }
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
        /// <summary>
        ///  Clear all files and subdirectories from specific directory.
        ///  Not delete directory.
        /// </summary>
        /// <param name="dir">directory path</param>
        public static void ClearDirectory(string dir)
        {
            // Empties dir but keeps it: files are made writable and deleted, subfolders are
            // emptied by recursion and then removed. Each call swallows every exception, so a
            // failure quietly ends the clearing of the folder being processed at that level and
            // leaves its remaining entries in place.
            try
            {
                if (Directory.Exists(dir))
                {
                    foreach (string d in Directory.GetFileSystemEntries(dir))
                    {
                        if (File.Exists(d))
                        {
                            FileInfo fi = new FileInfo(d);
                            if ((fi.Attributes & FileAttributes.ReadOnly) != 0)
                            {
                                File.SetAttributes(d, FileAttributes.Normal);
                            }
                            File.Delete(d);//直接删除其中的文件  
                        }
                        else
                        {
                            // Emptying the subfolder first makes its read-only files writable
                            // before the recursive delete below removes it.
                            ClearDirectory(d);//递归删除子文件夹
                            if (Directory.Exists(d))
                            {
                                Directory.Delete(d, true);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion Delete procudure
        /// <summary>
        /// 获取指定文件夹下所有文件
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static int GetDirectoryLength(string dir)
        {
            // Counts files only, recursing into every subfolder; folders themselves add nothing.
            // Example: a folder holding 'a.txt' and a subfolder with two files returns 3. A folder
            // that does not exist returns 0, while an unreadable one throws.
            int indexCount = 0;
            if (Directory.Exists(dir))
            {
                foreach (string d in Directory.GetFileSystemEntries(dir))
                {
                    if (File.Exists(d))
                    {
                        indexCount += 1;
                    }
                    else
                    {
                        // Reassigning the parameter does not affect the loop, which enumerates the
                        // array fetched before it started.
                        dir = d;
                        indexCount += GetDirectoryLength(dir);
                    }
                }
            }
            return indexCount;
        }

        /// <summary>
        /// This static method will obtain the paths to each module.
        /// </summary>
        /// <returns>
        /// Returns a string list with the paths.
        /// </returns>
        /// <history>
        /// */201112  Create*/
        /// </history>
        public static List<string> GetAllModuleFilePath()
        {
            // Returns the file, album, music and apps module paths in that fixed order; a new list
            // is built on each call, so callers may change it freely.
            List<string> AllModulePathcollcetion = new List<string>();
            AllModulePathcollcetion.Add(Constants.strModuleFileFullPath);
            AllModulePathcollcetion.Add(Constants.strModuleAlbumFullPath);
            AllModulePathcollcetion.Add(Constants.strModuleMusicFullPath);
            AllModulePathcollcetion.Add(Constants.strModuleAppsFullPath);
            return AllModulePathcollcetion;
        }
        /// <summary>
        /// Copy folder or files
        /// </summary>
        /// <remarks>
        /// This method will copy selected folder or files to the clipboard. 
        /// And then you can paste files by the <see cref="PasteFiles(string)"/> method
        /// </remarks>
        /// <history>
        /// */201110  Create*/
        /// </history>
        public void CopyFileToClipboard()
        {
            //Get the files's data to the Clipboard
            if (FilePathList == null || FilePathList.Count == 0)
            {
                return;
            }
            // The selection goes on the clipboard as a file drop list together with a 'Preferred
            // DropEffect' stream, the Windows shell format that PasteFiles also reads to tell copy
            // from cut.
            DataObject d = new DataObject(DataFormats.FileDrop, FilePathList.ToArray());
            var moveEffect = new MemoryStream(4);
            // PasteFiles reads only the first byte of this stream and treats 5 as copy;
            // CutFileToClipboard writes 2, which it treats as move.
            byte[] bytes = new byte[] { 5, 0, 0, 0 };
            moveEffect.Write(bytes, 0, bytes.Length);
            moveEffect.Position = 0;
            d.SetData("Preferred DropEffect", moveEffect);
            Clipboard.SetDataObject(d);
        }
        /// <summary>
        /// Cut folder or files
        /// </summary>
        /// <remarks>
        /// This method will cut selected folder or files to the clipboard. 
        /// And then you can paste files by the <see cref="PasteFiles(string)"/> method
        /// </remarks>
        /// <history>
        /// */201110  Create*/
        /// </history>
        public void CutFileToClipboard()
        {
            //Get the files's data to the Clipboard
            if (FilePathList == null || FilePathList.Count == 0) return;
            DataObject d = new DataObject(DataFormats.FileDrop, FilePathList.ToArray());
            var moveEffect = new MemoryStream(4);
            // A first byte of 2 makes PasteFiles perform a shell move instead of a copy, so the
            // pasted items leave their source folder.
            byte[] bytes = new byte[] { 2, 0, 0, 0 };
            moveEffect.Write(bytes, 0, bytes.Length);
            moveEffect.Position = 0;
            d.SetData("Preferred DropEffect", moveEffect);
            Clipboard.SetDataObject(d);
        }


        /// <summary>
        /// Create new folder from selection
        /// </summary>
        /// <param name="strFolderName">new Folder Name</param>
        public void CreateNewFolderFromSelection(string strFolderName)
        {
            // Creates a subfolder inside the last selected item when that item is a folder,
            // choosing a free name with GetLastNameInDirectory; a selected file does nothing.
            // Example: with 'New Folder' and 'New Folder2' present and strFolderName 'New Folder',
            // the new folder is 'New Folder3'. Creation errors are shown through
            // SystemInfo.SysInformation instead of being thrown.
            if (FilePathList == null || FilePathList.Count == 0) return;
            //Get the file's full path 
            string FilePath = FilePathList[FilePathList.Count - 1];
            // Normalises to exactly one trailing backslash so the generated name can be appended
            // directly.
            FilePath = FilePath.TrimEnd('\\') + "\\";
            if (FilePath == null || FilePath == "")
            {
                return;
            }
            FileInfo info = new FileInfo(FilePath);
            //Check the fileinfo if is a directory
            if ((info.Attributes & FileAttributes.Directory) != 0)
            {
                // The Exists check below skips creation without any message if the chosen name is
                // already taken.
                string fileName = GetLastNameInDirectory(FilePath, strFolderName);
                //check the file if exist
                if (!Directory.Exists(FilePath + fileName))
                {
                    try
                    {
                        string fileNewDir = FilePath + fileName;
                        Directory.CreateDirectory(fileNewDir);//创建目录
                    }
                    catch (Exception ex)
                    {
                        SystemInfo.SysInformation(ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// check out the last name in directory
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="FileName">the original value for check out the result</param>
        /// <returns></returns>
        public string GetLastNameInDirectory(string path, string FileName)
        {
            // Returns FileName when no subfolder of path starts with it (ignoring case), otherwise
            // FileName plus one more than the highest numeric suffix seen. Example: subfolders
            // 'New Folder' and 'New Folder2' give suffixes '' and '2', hence indexes 1 and 3 and
            // the result 'New Folder3'; with only 'New Folder' present the result is 'New
            // Folder1'. Only folders are checked, so a file with that name is not avoided.
            FileInfo info = new FileInfo(path);
            FileSystemInfo[] fileLists;
            try
            {
                // An unreadable or absent path is treated as having no subfolders, so FileName
                // comes back unchanged.
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetDirectories();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            List<string> list = new List<string>();
            int index = 0;
            for (int i = 0; i < fileLists.Length; i++)
            {
                if (fileLists[i].Name.ToLower().StartsWith(FileName.ToLower()))
                {
                    // The suffix is whatever follows the prefix, e.g. 'new folder12' matched
                    // against 'New Folder' gives '12'.
                    string strNo = fileLists[i].Name.Substring(FileName.Length, fileLists[i].Name.Length - FileName.Length);
                    int tmpIndex = 0;
                    try
                    {
                        // Convert.ToInt32 throws on '' or on text such as ' (copy)'; the empty
                        // catch leaves tmpIndex at 0, so such folders still count as index 1.
                        tmpIndex = Convert.ToInt32(strNo);
                    }
                    catch
                    {
                    }
                    // Adding 1 makes the bare name (suffix 0) push the result to 1, and any
                    // numbered folder push it one past its own number.
                    tmpIndex += 1;
                    if (tmpIndex > index)
                    {
                        index = tmpIndex;
                    }
                }
            }
            if (index == 0)
            {
                return FileName;
            }
            else
            {
                return (FileName + index.ToString());
            }
        }

        /// <summary>
        /// Get max value in directory
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="FileName">the original value for check out the result</param>
        /// <returns>the max value in directory</returns>
        public string GetMaxNameInDirectory(string path, string FileName)
        {
            // Same scan as GetLastNameInDirectory but without the +1, so it returns the existing
            // name with the highest numeric suffix instead of a free one. Example: 'New Folder'
            // and 'New Folder2' give 'New Folder2'; with only 'New Folder' present, or no match at
            // all, FileName itself is returned.
            FileInfo info = new FileInfo(path);
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetDirectories();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            int index = 0;
            for (int i = 0; i < fileLists.Length; i++)
            {
                if (fileLists[i].Name.ToLower().StartsWith(FileName.ToLower()))
                {
                    string strNo = fileLists[i].Name.Substring(FileName.Length, fileLists[i].Name.Length - FileName.Length);
                    int tmpIndex = 0;
                    try
                    {
                        tmpIndex = Convert.ToInt32(strNo);
                    }
                    catch
                    {
                    }
                    if (tmpIndex > index)
                    {
                        index = tmpIndex;
                    }
                }
            }
            if (index == 0)
            {
                return FileName;
            }
            else
            {
                return (FileName + index.ToString());
            }
        }
        /// <summary>
        /// Create new folder 
        /// </summary>
        /// <param name="FilePath">anchor folder</param>
        /// <param name="strFolderName">new folder name</param>
        public bool CreateNewFolder(string FilePath, string strFolderName)
        {
            //Get the fileinfo
            FileInfo info = new FileInfo(FilePath);
            //Check the fileinfo if is a directory
            if ((info.Attributes & FileAttributes.Directory) != 0)
            {
                // Returns true only when it actually created the folder: false when FilePath is
                // not a folder, when the target already exists, or after an IOException, which is
                // reported as low disk space. Other exceptions such as denied access are not
                // caught. Trailing backslashes are trimmed and exactly one is re-added before
                // appending strFolderName.
                FilePath = FilePath.TrimEnd('\\');
                FilePath += "\\";
                //check the file if exist
                if (!Directory.Exists(FilePath + strFolderName))
                {
                    try
                    {
                        Directory.CreateDirectory(FilePath + strFolderName);//创建目录
                        return true;
                    }
                    catch (IOException ex)
                    {
                        if (ex != null)
                        {
                            SystemInfo.SysInformation(string.Format(SystemInfo.MyResManager.GetString("ErrorInfoNotEnoughSpace", SystemInfo.MyCulture), Path.GetPathRoot(Constants.strApplicationStartupPath)));
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// paste files
        /// Flag:2=Cut
        ///      5=Copy
        /// </summary>
        /// <param name="fullpath">anchor folder</param>
        public bool PasteFiles(string fullpath)
        {
            // Pastes the clipboard's file drop into fullpath through the shell, moving when the
            // drop-effect byte is 2 and copying when it is 5; any other byte returns false. Each
            // source keeps its name under fullpath, e.g. 'D:\a\x.jpg' pasted into 'E:\pics\'
            // targets 'E:\pics\x.jpg'. The catch turns every failure, including an absent
            // drop-effect stream or a null FormHandle, into false.
            try
            {
                //Get the compentent of data
                IDataObject file = Clipboard.GetDataObject() ?? new DataObject();
                // Falling back to an empty DataObject makes an empty clipboard read as having no
                // file drop.
                if (!file.GetDataPresent(DataFormats.FileDrop))
                {
                    return false;
                }
                //Get the selected files's path
                string[] fileList = (string[])file.GetData(DataFormats.FileDrop);
                MemoryStream stream = (MemoryStream)file.GetData("Preferred DropEffect", true);
                // Only the first byte matters; ReadByte returns -1 on an empty stream, which falls
                // through to the final return false.
                int flag = stream.ReadByte();

                switch (flag)
                {
                    //Cut
                    case 2:
                    //Copy
                    case 5:
                        bool Cut = flag == 2;
                        ShellFileOperation fo = new ShellFileOperation();
                        string[] source_Files = fileList;
                        string[] destination_Files = new string[fileList.Length];
                        for (int i = 0; i < fileList.Length; i++)
                        {
                            destination_Files[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(fileList[i]);
                        }
                        fo.OwnerWindow = FormHandle.Handle;
                        fo.SourceFiles = source_Files;
                        fo.DestFiles = destination_Files;
                        if (Cut)
                            fo.Operation = ShellFileOperation.FileOperations.FO_MOVE;
                        else
                            fo.Operation = ShellFileOperation.FileOperations.FO_COPY;
                        SystemInfo.IsCopyInProcess = true;
                        bool Result = fo.DoOperation();
                        SystemInfo.IsCopyInProcess = false;
                        return Result;

                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// paste files
        /// Flag:2=Cut
        ///      5=Copy
        /// </summary>
        /// <param name="fullpath">anchor folder</param>
        /// <param name="flag">operator flag</param>
        /// <param name="p">Form handle</param>
        public bool PasteFiles(string fullpath, string[] files, int flag, IntPtr p)
        {
            // Same move-or-copy logic as the clipboard overload, but the caller supplies the
            // source paths, the 2 or 5 flag and the owner window handle, so neither the clipboard
            // nor FormHandle is used. Any other flag value, or any exception such as a null files
            // array, gives false.
            try
            {

                switch (flag)
                {
                    //Cut
                    case 2:
                    //Copy
                    case 5:
                        bool Cut = flag == 2;
                        ShellFileOperation fo = new ShellFileOperation();
                        string[] source_Files = files;
                        string[] destination_Files = new string[files.Length];
                        for (int i = 0; i < files.Length; i++)
                        {
                            destination_Files[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(files[i]);
                        }
                        fo.OwnerWindow = p;
                        fo.SourceFiles = source_Files;
                        fo.DestFiles = destination_Files;
                        if (Cut)
                            fo.Operation = ShellFileOperation.FileOperations.FO_MOVE;
                        else
                            fo.Operation = ShellFileOperation.FileOperations.FO_COPY;
                        SystemInfo.IsCopyInProcess = true;
                        bool Result = fo.DoOperation();
                        SystemInfo.IsCopyInProcess = false;
                        return Result;

                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Paste files
        /// </summary>
        /// <param name="fullpath">Anchor folder</param>
        /// <param name="ExtensionNameList">files type</param>
        /// <param name="AllFileList">All files in the directory</param>
        public bool PasteFiles(string fullpath, List<string> ExtensionNameList, List<string> AllFileList)
        {
            //Get the data in the Clipboard
            IDataObject file = Clipboard.GetDataObject() ?? new DataObject();
            // Pastes only files whose lowercased extension is in ExtensionNameList: folders on the
            // clipboard are searched recursively and their matching files are all placed directly
            // in fullpath, without their folder structure. Chosen paths are appended to the
            // caller's AllFileList, and every entry already in that list is pasted too. This
            // overload has no catch, so clipboard and shell errors reach the caller.
            if (!file.GetDataPresent(DataFormats.FileDrop))
            {
                return false;
            }
            string[] fileList = (string[])file.GetData(DataFormats.FileDrop);
            MemoryStream stream = (MemoryStream)file.GetData("Preferred DropEffect", true);
            // A file drop without the drop-effect stream cannot be told apart as copy or cut, so
            // nothing is pasted.
            if (stream == null)
            {
                return false;
            }
            int flag = stream.ReadByte();
            switch (flag)
            {
                //Cut
                case 2:
                //Copy
                case 5:
                    bool Cut = flag == 2;
                    ShellFileOperation fo = new ShellFileOperation();
                    for (int i = 0; i < fileList.Length; i++)
                    {
                        //Check the file Attribute if is a directory
                        FileInfo info = new FileInfo(fileList[i]);
                        // Folders are expanded through GetAllFiterFilesFromDirectory, which skips
                        // hidden entries; top-level files are tested directly. Example: pasting
                        // folder 'Album' holding '1.mp3' and 'notes.txt' with the list {'.mp3'}
                        // adds only 'Album\1.mp3'.
                        if ((info.Attributes & FileAttributes.Directory) != 0)
                        {
                            List<string> childFileList = new List<string>();
                            //Get all files filter by the extenion
                            GetAllFiterFilesFromDirectory(fileList[i], ExtensionNameList, childFileList);
                            AllFileList.AddRange(childFileList.ToArray());
                        }
                        else
                        {
                            // ExtensionNameList entries must be lowercase and include the dot to
                            // match FileInfo.Extension after ToLower.
                            if (ExtensionNameList.Contains(info.Extension.ToLower()))
                            {
                                AllFileList.Add(info.FullName);
                            }
                        }
                    }
                    string[] source_Files = AllFileList.ToArray();
                    string[] destination_Files = new string[AllFileList.Count];
                    for (int i = 0; i < AllFileList.Count; i++)
                    {
                        string strFilepath = AllFileList[i];//文件夹下查找出来的文件的路径
                        // Destinations use only the file name, so two sources with the same name
                        // from different folders target the same path.
                        destination_Files[i] = fullpath.TrimEnd('\\') + "\\" + Path.GetFileName(strFilepath);
                    }

                    fo.OwnerWindow = FormHandle.Handle;
                    fo.SourceFiles = source_Files;
                    fo.DestFiles = destination_Files;
                    if (Cut)
                        fo.Operation = ShellFileOperation.FileOperations.FO_MOVE;
                    else
                        fo.Operation = ShellFileOperation.FileOperations.FO_COPY;
                    SystemInfo.IsCopyInProcess = true;
                    bool Result = fo.DoOperation();
                    SystemInfo.IsCopyInProcess = false;
                    return Result;

            }
            return false;
        }
        /// <summary>
        ///  Delete selected files or folders
        /// </summary>
        public bool DeleteFiles()
        {
            // Deletes every path in FilePathList in a single shell delete operation and returns
            // the shell's result; an empty selection, a null FormHandle or any exception gives
            // false.
            if (FilePathList == null || FilePathList.Count == 0) return false;
            try
            {
                //Get the selected files
                ShellFileOperation fo = new ShellFileOperation();
                string[] source_Files = FilePathList.ToArray();
                fo.Operation = ShellFileOperation.FileOperations.FO_DELETE;
                fo.OwnerWindow = FormHandle.Handle;
                fo.SourceFiles = source_Files;
                try
                {
                    return fo.DoOperation();
                }
                catch { return false; }
            }
            catch { return false; }
        }
        /// <summary>
        ///  Delete  the files or folders by the fullpath 
        /// </summary>
        /// <param name="FullPath">fullpath</param>
        public bool DeleteFiles(string FullPath)
        {
            // Single-path shell delete that works without a form by passing a zero owner handle
            // when FormHandle is null; a null or empty path returns false.
            if (string.IsNullOrEmpty(FullPath)) return false;
            try
            {
                ShellFileOperation fo = new ShellFileOperation();
                string[] source_Files = new string[] { FullPath };
                fo.Operation = ShellFileOperation.FileOperations.FO_DELETE;
                fo.OwnerWindow = FormHandle == null ? IntPtr.Zero : FormHandle.Handle;
                fo.SourceFiles = source_Files;
                return fo.DoOperation();
            }
            catch { return false; }
        }
        /// <summary>
        ///  Rename the folder and files
        /// </summary>
        /// <param name="strFolderName"> NewName</param>
        public bool FileRename(string strFolderName)
        {
            // Renames the last selected item to strFolderName within the same folder and reports
            // whether it was done. Folders are moved with Directory.Move; files get their old
            // extension appended to the new name, e.g. 'C:\m\song.mp3' with 'tune' becomes
            // 'C:\m\tune.mp3', so the name is passed without an extension ('tune.mp3' would give
            // 'tune.mp3.mp3'). Every failure is caught and returns false.
            bool result = false;
            if (FilePathList == null || FilePathList.Count == 0) return false;
            string FilePath = FilePathList[FilePathList.Count - 1];//选择的文件
            // Index just past the last backslash, so the substring keeps the parent path with its
            // separator; a path without any backslash gives 0 and the new name alone.
            int pIndexNum = FilePath.LastIndexOf('\\') + 1;//出路径名 
            string strNewFullPath = FilePath.Substring(0, pIndexNum) + strFolderName;

            FileInfo info = new FileInfo(FilePath);//File Info
            if ((info.Attributes & FileAttributes.Directory) != 0)//Directory
            {
                DirectoryInfo dir = new DirectoryInfo(FilePath);//修改文件名为新名字
                if (dir.Exists)
                {
                    try
                    {
                        // Clears read-only and other flags on the folder before moving it.
                        dir.Attributes = FileAttributes.Normal;
                        //Using Directory FullPath Rename
                        Directory.Move(FilePath, strNewFullPath);
                        result = true;
                    }
                    catch (Exception)
                    {
                        result = false;
                    }
                }
            }
            else//File
            {
                if (File.Exists(FilePath))
                {
                    try
                    {
                        string OldFileExtensionString = info.Extension;
                        info.Attributes = FileAttributes.Normal;
                        // Collision test target; it equals NewFlie below, both being the new name
                        // plus the old extension.
                        string AllNewFilePath = strNewFullPath + info.Extension;
                        if (File.Exists(AllNewFilePath))
                        {
                            // When the target exists the user is asked to replace it; answering no
                            // leaves everything as it was yet still returns true.
                            if (DialogResult.Yes == SystemInfo.SysQuestion(SystemInfo.MyResManager.GetString("FileAlreadyExist", SystemInfo.MyCulture)))
                            {
                                try
                                {
                                    string NewFlie = strNewFullPath + OldFileExtensionString;
                                    // Skips the delete when old and new paths differ only in case,
                                    // e.g. renaming 'Song.mp3' to 'song', where the existing file
                                    // is the source itself and deleting it would lose it.
                                    if (!string.Equals(NewFlie, FilePath, StringComparison.OrdinalIgnoreCase))
                                        File.Delete(NewFlie);
                                    File.Move(FilePath, NewFlie);
                                    result = true;
                                }
                                catch
                                {
                                    result = false;
                                }
                            }
                            else 
                                result = true;
                        }
                        else
                        {
                            try
                            {
                                string NewFlie = strNewFullPath + OldFileExtensionString;
                                // File.Delete does nothing when the file does not exist, which is
                                // the case on this branch, so the move proceeds.
                                File.Delete(NewFlie);
                                File.Move(FilePath, NewFlie);
                                result = true;
                            }
                            catch
                            {
                                result = false;
                            }
                        }
                    }
                    catch
                    {
                        result = false;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Set all the file attributes
        /// </summary>
        /// <param name="path">the path to set all file attributes</param>
        public void SetAllFileAttributes(string path)
        {
            // Walks path depth-first and replaces the attributes of every entry below it with
            // Normal, handling a folder's contents before the folder itself; path's own attributes
            // are left as they are. Nothing is caught, so an unreadable folder or a locked entry
            // stops the walk with an exception.
            DirectoryInfo SD_dir = new DirectoryInfo(path);
            FileSystemInfo[] FSDirList = SD_dir.GetFileSystemInfos();
            for (int i = 0; i < FSDirList.Length; i++)
            {
                FileInfo info = new FileInfo(FSDirList[i].FullName);
                if ((info.Attributes & FileAttributes.Directory) != 0)//Directory
                {
                    SetAllFileAttributes(FSDirList[i].FullName);
                }
                info.Attributes = FileAttributes.Normal;
            }
            
        }
        /// <summary>
        /// Copy directory exclude the same file
        /// </summary>
        /// <param name="srcDirectory">srcDirectory</param>
        /// <param name="destDirectory">destDirectory</param>
        public void CopyDirctoryWithoutReplace(string srcDirectory, string destDirectory)
        {
            // Copies the tree under srcDirectory into destDirectory. A source subfolder that
            // already exists at the destination is skipped together with all its contents, while
            // files always overwrite their destination: an existing target is made writable and
            // deleted first, and if that fails File.Copy with overwrite still tries. destDirectory
            // itself must already exist, since only subfolders are created.
            foreach (string srcChildFullPath in Directory.GetFileSystemEntries(srcDirectory))
            {
                FileInfo info = new FileInfo(srcChildFullPath);//File Info
                if ((info.Attributes & FileAttributes.Directory) != 0)//Directory
                {
                    string destChildFullPath = destDirectory + "\\" + Path.GetFileName(srcChildFullPath);
                    if (!Directory.Exists(destChildFullPath))
                    {
                        Directory.CreateDirectory(destChildFullPath);
                        CopyDirctoryWithoutReplace(srcChildFullPath, destChildFullPath);
                    }
                }
                else  //File
                {
                    string destChildFullPath = destDirectory + "\\" + Path.GetFileName(srcChildFullPath);
                    FileInfo destFileInfo = new FileInfo(destChildFullPath);
                    if (destFileInfo.Exists)
                    {
                        try
                        {
                            destFileInfo.Attributes = FileAttributes.Normal;
                            destFileInfo.Delete();
                        }
                        catch
                        {
                        }
                    }
                    File.Copy(srcChildFullPath, destChildFullPath, true);
                }
            }
        }
        /// <summary>
        /// Get all directory full path by directory
        /// </summary>
        /// <param name="path">Directory</param>
        /// <returns></returns>
        public Hashtable GetAllDirectoryFullPathByDirectory(string path)
        {
            // Maps each non-hidden file directly in path (no recursion, no folders) from its name
            // without extension to its full path; an unreadable path gives an empty table.
            Hashtable htAllFiles = new Hashtable();
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetFiles();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    // Files sharing a base name collide on one key and the one enumerated last
                    // wins, e.g. 'a.mp3' and 'a.wav' leave a single 'a' entry.
                    htAllFiles[info.Name.Replace(info.Extension, string.Empty)] = info.FullName;
                }
            }
            return htAllFiles;
        }
        /// <summary>
        /// recursive get all file from in the directory fliter by <see cref="keyword"/> and <see cref="ExtensionNameList"/>
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="keyword">keyword</param>
        /// <param name="list">The container for the all files</param>
        /// <param name="ExtensionNameList">files type</param>
        public void GetAllFilesByKeyWordFromDirectory(string path, string keyword, List<DirectorySource> list, List<string> ExtensionNameList)
        {
            // Recursively adds every non-hidden file or folder whose name contains keyword,
            // ignoring case. With a non-empty ExtensionNameList an entry must also carry a listed
            // lowercase extension, which for a folder means a name ending in something like
            // '.mp3'; with a null or empty list every name match is kept. An empty keyword matches
            // every name.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetFileSystemInfos();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    DirectorySource source = new DirectorySource(fileLists[i]);
                    if ((fileLists[i].Attributes & FileAttributes.Directory) != 0)//文件夹
                    {
                        if (fileLists[i].Name.ToLower().IndexOf(keyword.ToLower()) >= 0)
                        {
                            if (ExtensionNameList != null && ExtensionNameList.Count > 0)
                            {
                                string etxensionName = info.Extension.ToLower();
                                if (ExtensionNameList.Contains(etxensionName))
                                {
                                    // The duplicate check uses DirectorySource's Equals; without
                                    // an override that compares references, and each source here
                                    // is a newly created object.
                                    if (!list.Contains(source))
                                    {
                                        list.Add(source);
                                    }
                                }
                            }
                            else
                            {
                                if (!list.Contains(source))
                                {
                                    list.Add(source);
                                }
                            }
                        }
                        // Every visible folder is searched whether or not its own name matched, so
                        // matches inside non-matching folders are still found.
                        GetAllFilesByKeyWordFromDirectory(fileLists[i].FullName, keyword, list, ExtensionNameList);//递归获取里面的文件
                    }
                    else
                    {
                        if (fileLists[i].Name.ToLower().IndexOf(keyword.ToLower()) >= 0)
                        {
                            if (ExtensionNameList != null && ExtensionNameList.Count > 0)
                            {
                                string etxensionName = info.Extension.ToLower();
                                if (ExtensionNameList.Contains(etxensionName))
                                {
                                    if (!list.Contains(source))
                                    {
                                        list.Add(source);
                                    }
                                }
                            }
                            else
                            {
                                if (!list.Contains(source))
                                {
                                    list.Add(source);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// recursive get all file from in the directory fliter by <see cref="keyword"/> and <see cref="ExtensionNameList"/>
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="keyword">keyword</param>
        /// <param name="list">The container for the all files</param>
        /// <param name="ExtensionNameList">files type</param>
        public void GetAllFilesByKeyWordFromDirectory(string path, string keyword, List<MusicFileInfoObject> list, List<string> ExtensionNameList)
        {
            // Same search as the DirectorySource overload, building MusicFileInfoObject items
            // instead.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetFileSystemInfos();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    MusicFileInfoObject source = new MusicFileInfoObject(fileLists[i]);
                    if ((fileLists[i].Attributes & FileAttributes.Directory) != 0)//文件夹
                    {
                        if (fileLists[i].Name.ToLower().IndexOf(keyword.ToLower()) >= 0)
                        {
                            if (ExtensionNameList != null && ExtensionNameList.Count > 0)
                            {
                                string etxensionName = info.Extension.ToLower();
                                if (ExtensionNameList.Contains(etxensionName))
                                {
                                    list.Add(source);

                                }
                            }
                            else
                            {
                                if (!list.Contains(source))
                                {
                                    list.Add(source);
                                }
                            }
                        }
                        GetAllFilesByKeyWordFromDirectory(fileLists[i].FullName, keyword, list, ExtensionNameList);//递归获取里面的文件
                    }
                    else
                    {
                        if (fileLists[i].Name.ToLower().IndexOf(keyword.ToLower()) >= 0)
                        {
                            if (ExtensionNameList != null && ExtensionNameList.Count > 0)
                            {
                                string etxensionName = info.Extension.ToLower();
                                if (ExtensionNameList.Contains(etxensionName))
                                {
                                    if (!list.Contains(source))
                                    {
                                        list.Add(source);
                                    }
                                }
                            }
                            else
                            {
                                if (!list.Contains(source))
                                {
                                    list.Add(source);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// recursive get all file from in the directory fliter by <see cref="ExtensionNameList"/>
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="ExtensionNameList">files type</param>
        /// <param name="list">The container for the all files</param>
        public void GetAllFiterFilesFromDirectory(string path, List<string> FiterExtensionNameList, List<DirectorySource> list)
        {
            // Recursively adds every non-hidden file whose lowercased extension is in
            // FiterExtensionNameList; folders are only descended into, never added, and hidden
            // folders are not entered. Unreadable folders count as empty and are passed over
            // without any error.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetFileSystemInfos();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                // Because of the lowercasing the list must hold lowercase extensions with their
                // dot: 'Song.MP3' matches '.mp3' but never '.MP3'.
                string etxensionName = info.Extension.ToLower();
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    if ((fileLists[i].Attributes & FileAttributes.Directory) != 0)//文件夹
                    {
                        GetAllFiterFilesFromDirectory(fileLists[i].FullName, FiterExtensionNameList, list);//递归获取里面的文件
                    }
                    else
                    {
                        if (FiterExtensionNameList.Contains(etxensionName))
                        {
                            DirectorySource source = new DirectorySource(fileLists[i]);
                            list.Add(source);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// recursive get all file from in the directory fliter by <see cref="ExtensionNameList"/>
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="ExtensionNameList">files type</param>
        /// <param name="list">The container for the all files</param>
        public void GetAllFiterFilesFromDirectory(string path, List<string> FiterExtensionNameList, List<MusicFileInfoObject> list)
        {
            // Same walk as the DirectorySource overload, producing MusicFileInfoObject items.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetFileSystemInfos();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                string etxensionName = info.Extension.ToLower();
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    if ((fileLists[i].Attributes & FileAttributes.Directory) != 0)//Directory
                    {
                        GetAllFiterFilesFromDirectory(fileLists[i].FullName, FiterExtensionNameList, list);//递归获取里面的文件
                    }
                    else
                    {
                        if (FiterExtensionNameList.Contains(etxensionName))
                        {
                            MusicFileInfoObject source = new MusicFileInfoObject(fileLists[i]);
                            list.Add(source);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// recursive full path get all file from in the directory fliter by <see cref="ExtensionNameList"/>
        /// </summary>
        /// <param name="FullPath">Full Path</param>
        /// <param name="ExtensionNameList">files type</param>
        /// <param name="list">The container for the all files</param>
        public void GetAllFiterFilesFromDirectory(string path, List<string> FiterExtensionNameList, List<string> list)
        {
            // Same walk, collecting full path strings; the extension-filtered PasteFiles uses this
            // overload to expand pasted folders.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetFileSystemInfos();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                string etxensionName = info.Extension.ToLower();
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    if ((fileLists[i].Attributes & FileAttributes.Directory) != 0)//文件夹
                    {
                        GetAllFiterFilesFromDirectory(fileLists[i].FullName, FiterExtensionNameList, list);//递归获取里面的文件
                    }
                    else
                    {
                        if (FiterExtensionNameList.Contains(etxensionName))
                        {
                            list.Add(fileLists[i].FullName);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// recursive full path get all file from in the directory fliter by <see cref="ExtensionNameList"/>
        /// </summary>
        /// <param name="FullPath">Full Path</param>
        /// <param name="ExtensionNameList">files type</param>
        /// <param name="list">The container for the all files</param>
        public void GetAllFiterFilesFromDirectory(string SrcPath, string DestPath, List<string> FiterExtensionNameList, List<string> list)
        {
            // Collects the same full paths under SrcPath as the three-argument string overload;
            // DestPath is handed down through the recursion unchanged and does not alter what is
            // added.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(SrcPath);
                fileLists = directoryInfo.GetFileSystemInfos();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                string etxensionName = info.Extension.ToLower();
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    if ((fileLists[i].Attributes & FileAttributes.Directory) != 0)//文件夹
                    {
                        GetAllFiterFilesFromDirectory(fileLists[i].FullName, DestPath, FiterExtensionNameList, list);//递归获取里面的文件
                    }
                    else
                    {
                        if (FiterExtensionNameList.Contains(etxensionName))
                        {
                            list.Add(fileLists[i].FullName);
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Get One Level Filter Files From Directory
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="ExtensionNameList">files type</param>
        /// <param name="list">The container for the all files</param>
        public void GetOneLevelFilterFilesFromDirectory(string path, List<string> FiterExtensionNameList, List<DirectorySource> list)
        {
            // Non-recursive: adds only the non-hidden files directly in path whose lowercased
            // extension is listed; folders are ignored.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetFileSystemInfos();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    if ((fileLists[i].Attributes & FileAttributes.Directory) == 0 && FiterExtensionNameList.Contains(info.Extension.ToLower()))//Not Directory Only is Files
                    {
                        DirectorySource source = new DirectorySource(fileLists[i]);
                        list.Add(source);
                    }
                }
            }
        }

        /// <summary>
        /// Get One Level Directory From Directory
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="list">The container for the all files</param>
        public void GetOneLevelDirectoryFromDirectory(string path, List<DirectorySource> list)
        {
            // Adds each non-hidden immediate subfolder; GetDirectories returns only folders, so
            // the Directory test below passes for each.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetDirectories();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    if ((fileLists[i].Attributes & FileAttributes.Directory) != 0)//Directory
                    {
                        DirectorySource source = new DirectorySource(fileLists[i]);
                        list.Add(source);
                    }
                }
            }
        }

        /// <summary>
        /// Get One Level All Files From Directory
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="list">The container for the all files</param>
        public void GetOneLevelAllFilesFromDirectory(string path, List<DirectorySource> list)
        {
            // Adds every non-hidden immediate entry, folders and files alike, with no extension
            // filter.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetFileSystemInfos();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                string etxensionName = info.Extension.ToLower();
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    DirectorySource source = new DirectorySource(fileLists[i]);
                    list.Add(source);
                }
            }
        }
        /// <summary>
        /// Get Directory And Filer Files From Directory
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="ExtensionNameList">files type</param>
        /// <param name="list">The container for the all files</param>
        public void GetDirctoryAndFiterFilesFromDirectory(string path, List<string> FiterExtensionNameList, List<DirectorySource> list)
        {
            // One level only: every non-hidden folder is added, while files are added only when
            // their lowercased extension is listed.
            FileSystemInfo[] fileLists;
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                fileLists = directoryInfo.GetFileSystemInfos();
            }
            catch (Exception ex)
            {
                fileLists = new FileSystemInfo[0] { };
            }
            for (int i = 0; i < fileLists.Length; i++)
            {
                FileInfo info = new FileInfo(fileLists[i].FullName);
                string etxensionName = info.Extension.ToLower();
                if ((info.Attributes & FileAttributes.Hidden) == 0)
                {
                    DirectorySource source = new DirectorySource(fileLists[i]);
                    if ((fileLists[i].Attributes & FileAttributes.Directory) != 0)//Directory
                    {
                        list.Add(source);
                    }
                    else
                    {
                        if (FiterExtensionNameList.Contains(etxensionName))
                        {
                            list.Add(source);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 文件或文件夹重命名
        /// </summary>
        /// <param name="OldFullPath">旧文件的全路径</param>
        /// <param name="NewFullPath">新文件的全路径</param>
        /// <param name="e">LabelEditEventArgs</param>
        public bool FileRename(string OldFullPath, string NewFullPath, LabelEditEventArgs e)
        {
            NewFullPath = NewFullPath.TrimEnd('\n'); //Mono's LargeIcon edit box keeps the Enter's line break
            // Renames one file or folder through the shell and returns the shell's result. The new
            // name is rejected up front when SystemInfo.IsContainsSpecialChar flags it or when it
            // cannot form a FileInfo. FormHandle must be set, since it is read outside any try.
            ShellFileOperation fo = new ShellFileOperation();
            FileInfo info = new FileInfo(OldFullPath);
            string parten = OldFullPath.Substring(0, OldFullPath.LastIndexOf("\\") + 1);
            string strFileName = string.Empty;
            try
            {
                // Path.GetFileName throws on characters invalid in paths; the fallback hands a
                // lone backslash to the special-character check instead.
                strFileName = Path.GetFileName(NewFullPath);
            }
            catch
            {
                strFileName = "\\";
            }
            if (SystemInfo.IsContainsSpecialChar(strFileName)) //检查非法字符  
            {
                return false;
            }
            FileInfo NewFileInfo;

            try
            {
                NewFileInfo = new FileInfo(NewFullPath);
            }
            catch
            {
                return false;
            }
            // Keeps the old extension when the new name has none: renaming 'C:\m\a.mp3' to
            // 'C:\m\b' makes the target 'C:\m\b.mp3'. Folders take this path too, so a folder
            // 'v1.0' renamed to 'v2' becomes 'v2.0'.
            if (info.Extension.Length > 0 && (NewFileInfo.Extension.Length == 0))
            {

                // GetFullPath normalises the typed path and the trim drops any trailing backslash
                // before the extension is appended.
                NewFullPath = Path.GetFullPath(NewFullPath).TrimEnd(new char[] { '\\' }) + info.Extension;

            }
            string[] oldNames = new string[1] { OldFullPath };
            string[] newName = new string[1] { NewFullPath };
            fo.OwnerWindow = FormHandle.Handle;
            fo.SourceFiles = oldNames;
            fo.DestFiles = newName;
            fo.Operation = ShellFileOperation.FileOperations.FO_RENAME;
            bool result = false;
            try
            {
                result = fo.DoOperation();
            }
            catch
            {
                return false;
            }
            // The event arguments capture NewFullPath before the GetFullPath call below, so
            // subscribers receive the path as built above, not the normalised one.
            FileRenameEventArgs eArgs = new FileRenameEventArgs();
            eArgs.NewFileFullPath = NewFullPath;
            eArgs.OldFileFullPath = OldFullPath;
            eArgs.LEEventArgs = e;
            NewFullPath = Path.GetFullPath(NewFullPath);
            if (result)
            {
                NewFileInfo = new FileInfo(NewFullPath);
                // Attributes are read from the new path after the rename; the event fires only for
                // folders, so a renamed file raises nothing.
                if ((NewFileInfo.Attributes & FileAttributes.Directory) != 0)//Directory
                {
                    if (EventFileRename != null)
                        EventFileRename(eArgs);
                }
            }
            return result;
        }
        /// <summary>
        /// 获取当前节点的的所有节点串
        /// </summary>
        /// <param name="CurrentPath">当前节点的FullPath</param>
        /// <returns>返回当前节点的的所有节点串</returns>
        public static List<string> GetAllParentFullPath(string RootPath, string CurrentPath)
        {
            // Returns the chain of folders from just below RootPath down to CurrentPath, in that
            // order; RootPath itself is excluded. Example: root 'C:\Music' and current
            // 'C:\Music\A\B\' give 'C:\Music\A' then 'C:\Music\A\B'. If the two paths are equal
            // the list holds only CurrentPath.
            CurrentPath = CurrentPath.TrimEnd(new char[] { '\\' });
            CurrentPath = Path.GetFullPath(CurrentPath);
            RootPath = RootPath.TrimEnd(new char[] { '\\' });
            try
            {
                // A bare drive such as 'C:' is turned into 'C:\' by hand, the form
                // GetDirectoryName yields for a drive root, because GetFullPath on 'C:' would
                // resolve to that drive's current directory.
                if (!RootPath.EndsWith(":"))
                {
                    RootPath = Path.GetFullPath(RootPath);
                }
                else
                {
                    RootPath += "\\";
                }
            }
            catch (Exception ex)
            {
            }

            List<string> fullpath = new List<string>();
            fullpath.Add(CurrentPath);
            if (RootPath.Equals(CurrentPath)) return fullpath;
            CurrentPath = Path.GetDirectoryName(CurrentPath);
            // The comparison is ordinal and case-sensitive; if CurrentPath is not under RootPath
            // or differs from it in case, the walk goes on until GetDirectoryName returns null
            // past the drive root, so every ancestor up to the drive is included.
            while (!RootPath.Equals(CurrentPath) && CurrentPath != null)
            {
                fullpath.Add(CurrentPath);
                CurrentPath = Path.GetDirectoryName(CurrentPath);
            }
            // Ancestors were added walking upward, so reversing puts the highest one first and
            // CurrentPath last.
            fullpath.Reverse();
            return fullpath;
        }
        /// <summary>
        /// Check file is exists.
        /// </summary>
        /// <param name="fullpath">file full path</param>
        /// <returns>return true if it is exists</returns>
        public static bool FileExists(string fullpath)
        {
            // True for either a folder or a file at fullpath; null or invalid paths give false,
            // since both Exists calls return false for them.
            if (Directory.Exists(fullpath))
            {
                return true;
            }
            if (File.Exists(fullpath))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Waiting to end file used.
        /// </summary>
        /// <param name="path">file path</param>
        public static void Waiting(string path)
        {
            // Blocks the calling thread, polling the file length once a second until it stops
            // growing. It always sleeps at least once, returns when two reads match or the size
            // drops, and swallows every error, so a file that does not exist returns at once.
            try
            {
                FileInfo fileInfo = new FileInfo(path);
                long previousLength;
                long length = fileInfo.Length;
                do
                {
                    previousLength = length; Thread.Sleep(1000); fileInfo.Refresh(); length = fileInfo.Length;
                }
                while (previousLength < length);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Get fact size the file
        /// </summary>
        /// <param name="Size">file size</param>
        /// <returns>return the fact size</returns>
        public static string GetFileFactSize(long Size)
        {
            // Formats a byte count with binary units: 0 gives '--', under 1024 gives e.g. '512
            // Byte', then KB, MB and GB start at 1024, 1048576 and 1073741824. Unit values come
            // from float division and are cut, not rounded, to two decimals: 1500 bytes is
            // 1.4648438 and shows as '1.46KB', while 1536 shows as '1.5KB'.
            string urFileSizeString = "";
            long urFileIntSize = 0;
            urFileIntSize = Size;
            if (urFileIntSize == 0)
            {
                urFileSizeString = "--";
            }
            else
            {
                if (urFileIntSize < 1024)
                {
                    urFileSizeString = urFileIntSize.ToString() + " Byte";
                }
                else
                {
                    if (urFileIntSize >= 1024 && urFileIntSize < 1048576)
                    {
                        urFileSizeString = Convert.ToString(urFileIntSize / 1024.0f);
                        // Truncates only when at least two digits follow the dot; the search is
                        // for '.', so under a culture whose decimal separator is a comma the full
                        // float text is kept.
                        if (urFileSizeString.IndexOf(".") > 0 && (urFileSizeString.Length - urFileSizeString.IndexOf(".")) >= 3)
                        {
                            urFileSizeString = urFileSizeString.Substring(0, urFileSizeString.IndexOf(".") + 3);
                        }
                        urFileSizeString = urFileSizeString + "KB";
                    }
                    else
                    {
                        if (urFileIntSize >= 1048576 && urFileIntSize < 1073741824)
                        {
                            urFileSizeString = Convert.ToString(urFileIntSize / 1048576.0f);
                            if (urFileSizeString.IndexOf(".") > 0 && (urFileSizeString.Length - urFileSizeString.IndexOf(".")) >= 3)
                            {
                                urFileSizeString = urFileSizeString.Substring(0, urFileSizeString.IndexOf(".") + 3);
                            }
                            urFileSizeString = urFileSizeString + "MB";
                        }
                        else
                        {
                            // Every size reaching here is at least 1073741824; negative sizes were
                            // already taken by the under-1024 test and printed in bytes.
                            if (urFileIntSize >= 1073741824)
                            {
                                urFileSizeString = Convert.ToString(urFileIntSize / 1073741824.0f);
                                if (urFileSizeString.IndexOf(".") > 0 && (urFileSizeString.Length - urFileSizeString.IndexOf(".")) >= 3)
                                {
                                    urFileSizeString = urFileSizeString.Substring(0, urFileSizeString.IndexOf(".") + 3);
                                }
                                urFileSizeString = urFileSizeString + "GB";
                            }
                        }
                    }
                }
            }
            return urFileSizeString;
        }
        /// <summary>
        /// Get Integer the file size
        /// </summary>
        /// <param name="str">file size</param>
        /// <returns>return the Integer file size</returns>
        private static string GetIntFactSize(string str)
        {
            // Turns a formatted number string into a whole-number string: text containing '.00'
            // has it removed, e.g. '12.00' gives '12', and any other decimal is raised by adding 1
            // and cutting at the dot, e.g. '1.5' gives '2'. Strings without a dot pass through
            // unchanged, and null or empty input gives an empty string.
            if (!string.IsNullOrEmpty(str))
            {
                if (str.IndexOf('.') > -1)
                {
                    if (str.IndexOf(".00") > -1)
                    {
                        return str.Replace(".00", "");
                    }
                    string temp = (double.Parse(str) + 1).ToString();
                    return temp.Substring(0, temp.IndexOf('.'));
                }
                return str;
            }
            return string.Empty;
        }
        #endregion
    }
}
