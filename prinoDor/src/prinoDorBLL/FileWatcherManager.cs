/*
 * Turns events from a FileWatcher.WatcherEx on one folder tree into FileChanged notifications and
 * keeps SystemInfo.htprinoDorFiles in step with them. A FilesListener overload builds the watcher
 * and hooks its events. The create, delete, rename and attribute handlers cast the event
 * arguments, hand the change to UpdateprinoDorFiles to edit the cached lists, then raise
 * OnFileChanged. The cache, shared through the static SystemInfo class, maps a folder path, or a
 * music or album file's own path, to a List<object> of entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using Microsoft.Win32;
using System.Security.Permissions;


namespace prinoDorBLL
{
    public class FileWatcherManager
    {
        private FileWatcher.WatcherEx fileWatcher, folderWatcher;
        private FileSystemWatcher watcher; 

        /// <summary>
        /// Subscribers get the operation, the new path and the old path; the old path is empty for
        /// Created and Deleted, and both paths are empty for PathAvailability.
        /// </summary>
        public event FileChanged OnFileChanged;
        [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
        public void FilesListener(string strFolderFullPath)
        {
            // An empty or missing folder returns without building a watcher, so fileWatcher keeps
            // whatever it held before.
            if (string.IsNullOrEmpty(strFolderFullPath) || !Directory.Exists(strFolderFullPath))
            {
                return;
            }

            // Fixed settings for this overload: subfolders included, every change type watched,
            // and a 32 KB buffer as the name states.
            FileWatcher.WatcherInfo info = new FileWatcher.WatcherInfo();
            info.ChangesFilters = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.CreationTime | NotifyFilters.Security;
            info.IncludeSubFolders = true;
            info.WatchesFilters = WatcherChangeTypes.All;
            info.WatchForDisposed = true;
            info.WatchForError = false;
            info.WatchPath = strFolderFullPath;

            info.BufferKBytes = 32;
            info.MonitorPathInterval = 2000;
            
            // Each call stores a new watcher in fileWatcher, so CancelListener can stop only the
            // most recently started one.
            fileWatcher = new FileWatcher.WatcherEx(info);
            fileWatcher.EventRenamed += new FileWatcher.WatcherExEventHandler(fileWatcher_EventRenamed);
            fileWatcher.EventDeleted += new FileWatcher.WatcherExEventHandler(fileWatcher_EventDeleted);
            fileWatcher.EventCreated += new FileWatcher.WatcherExEventHandler(fileWatcher_EventCreated);
            fileWatcher.EventPathAvailability += new FileWatcher.WatcherExEventHandler(fileWatcher_EventPathAvailability);
            fileWatcher.EventChangedAttribute += new FileWatcher.WatcherExEventHandler(fileWatcher_EventChangedAttribute);
            fileWatcher.Start();
        }

        /// <summary>
        /// The caller's WatcherInfo is used as given; strFolderFullPath is only checked for
        /// existence and is not copied into info.WatchPath.
        /// </summary>
        public void FilesListener(FileWatcher.WatcherInfo info, string strFolderFullPath)
        {
            if (string.IsNullOrEmpty(strFolderFullPath) || !Directory.Exists(strFolderFullPath))
            {
                return;
            }
            fileWatcher = new FileWatcher.WatcherEx(info);
            fileWatcher.EventPathAvailability += new FileWatcher.WatcherExEventHandler(fileWatcher_EventPathAvailability);
            fileWatcher.EventRenamed += new FileWatcher.WatcherExEventHandler(fileWatcher_EventRenamed);
            fileWatcher.EventCreated += new FileWatcher.WatcherExEventHandler(fileWatcher_EventCreated);
            fileWatcher.EventDeleted += new FileWatcher.WatcherExEventHandler(fileWatcher_EventDeleted);
            fileWatcher.EventChangedAttribute += new FileWatcher.WatcherExEventHandler(fileWatcher_EventChangedAttribute);
            fileWatcher.Start();
        }

        void fileWatcher_EventChangedAttribute(object sender, FileWatcher.WatcherExEventArgs e)
        {
            // The cast runs outside any try, so arguments of another runtime type throw back into
            // the watcher.
            OnChangedAttribute(sender, (FileSystemEventArgs)e.Arguments);
        }
        
       
        void fileWatcher_EventPathAvailability(object sender, FileWatcher.WatcherExEventArgs e)
        {
            // The null check is needed because an event with no subscribers is null and Invoke
            // would throw.
            if (OnFileChanged != null)
                OnFileChanged.Invoke(FileOperationType.PathAvailability,"", "");
        }

        void fileWatcher_EventDeleted(object sender, FileWatcher.WatcherExEventArgs e)
        {
            OnDeleted(sender, (FileSystemEventArgs)e.Arguments);
        }

        void fileWatcher_EventCreated(object sender, FileWatcher.WatcherExEventArgs e)
        {
            OnCreated(sender, (FileSystemEventArgs)e.Arguments);
        }

        void fileWatcher_EventRenamed(object sender, FileWatcher.WatcherExEventArgs e)
        {
            OnRenamed(sender, (RenamedEventArgs)e.Arguments);
        }

        public void CancelListener()
        {
            if (fileWatcher != null)
                fileWatcher.Stop();
        }

        private void OnDeleted(object source, FileSystemEventArgs e)
        {
            // The empty catch swallows failures from the cache update and from subscribers; when
            // one subscriber throws, later subscribers in the invocation list are not called.
            try
            {
                string strOldName = string.Empty;
                UpdateprinoDorFiles(FileOperationType.Deleted, e.FullPath, ref strOldName);
                if (OnFileChanged != null)
                {
                    OnFileChanged.Invoke(FileOperationType.Deleted, e.FullPath, strOldName);
                }
            }
            catch { }
        }

        private void OnChangedAttribute(object source, FileSystemEventArgs e)
        {
            #region
            // Trimming first stops a trailing separator from making GetDirectoryName return the
            // path itself: "C:\Music\Album\" becomes "C:\Music\Album", whose folder is "C:\Music".
            string strFolderFullName = Path.GetDirectoryName(e.FullPath.TrimEnd('\\'));
            // Only changes whose parent folder lies under the music module path are handled; all
            // others are dropped.
            if (! strFolderFullName.StartsWith(Constants.strModuleMusicFullPath.TrimEnd('\\')))
            {
                return;
             }
            // An attribute change is reported as a rename onto the same path, so
            // UpdateprinoDorFiles refreshes the matching entry's Name and FullName without moving
            // its key.
            string strOldFullName = e.FullPath;
            UpdateprinoDorFiles(FileOperationType.Renamed, e.FullPath, ref strOldFullName);
            if (OnFileChanged != null)
            {
                OnFileChanged.Invoke(FileOperationType.Renamed, e.FullPath, strOldFullName);
            }
           #endregion 
        }

        private void OnRenamed(object source, RenamedEventArgs e)
        {
            try
            {
                string strOldFullName = e.OldFullPath;
                UpdateprinoDorFiles(FileOperationType.Renamed, e.FullPath, ref strOldFullName);
                if (OnFileChanged != null)
                {
                    OnFileChanged.Invoke(FileOperationType.Renamed, e.FullPath, strOldFullName);
                }
            }
            catch { }
        }

        private void OnCreated(object source, FileSystemEventArgs e)
        {
            try
            {
                string strOldFullName = string.Empty;
                UpdateprinoDorFiles(FileOperationType.Created, e.FullPath, ref strOldFullName);
                if (OnFileChanged != null)
                {
                    OnFileChanged.Invoke(FileOperationType.Created, e.FullPath, strOldFullName);
                }
            }
            catch { }
        }

        /// <summary>
        /// Edits the cached lists for one change: it picks the key whose list holds the entry, then
        /// renames, adds or removes that entry by its full path.
        /// </summary>
        private void UpdateprinoDorFiles(FileOperationType FileType, string strFullName, ref string strOldFullName)
        {
            //Files are not exist any more;
            if (! prinoDor.prinoDorBLL.FileManager.FileExists(strFullName))
            {
                // A path that no longer exists loses its own entry; only Deleted carries on, since
                // the other operations have nothing left to update.
                if (SystemInfo.htprinoDorFiles != null)
                {
                    SystemInfo.htprinoDorFiles.Remove(strFullName);
                }
                //a deleted path goes on: its attributes read as all set, so it is taken from its folder's list below;
                if (FileType != FileOperationType.Deleted)
                    return;
            }

            FileInfo fsinfo = new FileInfo(strFullName);
            // For a Deleted path this is true, so a music file's deletion is handled through its
            // folder's list in the else branch.
            bool blnFileIsDir = (fsinfo.Attributes & FileAttributes.Directory) == 0 ? false : true;

            string strRealFolderName = null;
            // IndexOf matches the module paths anywhere in the string, not only as a prefix;
            // folders always go to the else branch.
            if ((strFullName.IndexOf(Constants.strModuleMusicFullPath) > -1 || strFullName.IndexOf(Constants.strModuleAlbumFullPath) > -1) && !blnFileIsDir)
            {
                strRealFolderName = strFullName;
                //each music or photo file has its own entry: a renamed one is still under the old path, a created one has none yet
                if (FileType == FileOperationType.Renamed && SystemInfo.htprinoDorFiles != null && SystemInfo.htprinoDorFiles[strOldFullName] != null && strOldFullName != strFullName)
                {
                    // The list moves to the new key before the old key is removed, so the entry is
                    // never lost between the two steps.
                    SystemInfo.htprinoDorFiles[strFullName] = SystemInfo.htprinoDorFiles[strOldFullName];
                    SystemInfo.htprinoDorFiles.Remove(strOldFullName);
                }
                else if (FileType == FileOperationType.Created && SystemInfo.htprinoDorFiles != null && SystemInfo.htprinoDorFiles[strFullName] == null)
                    SystemInfo.htprinoDorFiles[strFullName] = new List<object>();
            }
            else
            {
                // "C:\Music\a.mp3" gives "C:\Music"; a file at a drive root, "C:\a.mp3", gives
                // "C:\" trimmed to "C:", matching how folder keys are stored.
                strRealFolderName = Path.GetDirectoryName(strFullName).TrimEnd('\\');
            }
            if (prinoDor.Utility.SystemInfo.htprinoDorFiles != null && prinoDor.Utility.SystemInfo.htprinoDorFiles[strRealFolderName] != null)
            {
                List<object> listNewfiles = (List<object>)prinoDor.Utility.SystemInfo.htprinoDorFiles[strRealFolderName];

                prinoDor.Entities.FileInfoObj eachFile = null;

                //rename;
                switch (FileType)
                {
                    // Matches on the old full path; for an attribute change old and new are equal,
                    // so the entry is rewritten with the same values.
                    case FileOperationType.Renamed:
                        foreach (prinoDor.Entities.FileInfoObj file in listNewfiles)
                        {
                            eachFile = file;
                            //the file that changed;
                            if (eachFile != null && eachFile.FullName == strOldFullName)
                            {
                                eachFile.Name = Path.GetFileName(strFullName);
                                eachFile.FullName = Path.GetFullPath(strFullName);
                                break;
                            }
                        }
                        break;
                    case FileOperationType.Created:
                        // Hidden is read from fsinfo, the FileInfo of the new path, and copied
                        // onto the entry.
                        DirectorySource curchild = new DirectorySource(new FileInfo(strFullName));
                        if ((fsinfo.Attributes & FileAttributes.Hidden) == 0)
                        {
                            curchild = new DirectorySource(new FileInfo(strFullName));
                            curchild.blnHidden = false;
                        }
                        else
                        {
                            curchild.blnHidden = true;
                        }
                        if (listNewfiles != null)
                        {
                            listNewfiles.Add(curchild);
                        }
                        break;
                    case FileOperationType.Deleted:
                        foreach (prinoDor.Entities.FileInfoObj thefile in listNewfiles)
                        {
                            eachFile = thefile;
                            //the file that changed;
                            if (eachFile != null && eachFile.FullName == strFullName)
                            {
                                // Breaking right after Remove keeps the foreach from stepping over
                                // a changed list, which would throw.
                                listNewfiles.Remove(thefile);
                                break;
                            }
                        }
                        break;
                }
                SystemInfo.htprinoDorFiles[strRealFolderName] = listNewfiles;
                // A folder whose list becomes empty loses its key, so the cache holds no empty
                // lists after a delete.
                if (listNewfiles != null && listNewfiles.Count == 0)
                {
                  SystemInfo.htprinoDorFiles.Remove(strRealFolderName);
                }
            }
        }
    }
}
