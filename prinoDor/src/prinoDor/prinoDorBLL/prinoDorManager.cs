/*
 * Prepares the companion's startup state: Main launches four background threads with no ordering
 * or joining, so it returns before any of them finish. Two threads walk the music and photo module
 * folders and record each visible file with a listed extension in the shared
 * SystemInfo.htprinoDorFiles table, keyed by full path. One prunes banner folders not listed in the
 * downloaded ads XML, and one fills SystemInfo.htNewFolderName with localized default names. Every
 * worker swallows its own exceptions, so a failure leaves its work partly done with no error
 * reported.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using prinoDor.Utility;
using System.Collections;
using FileWatcher;
using Microsoft.Win32;
using prinoDor.Entities;
using System.Threading;

namespace prinoDor.prinoDorBLL
{
    public class prinoDorManager
    {
        /// <summary>
        /// reading mp3 file
        /// </summary>
        private void ReadFileMp3(string mp3Path)
        {
            foreach (string dir in Directory.GetDirectories(mp3Path))
            {
                ReadFileMp3(Path.GetFullPath(dir));
            }

            List<object> filelist = null;

            DirectoryInfo folder = new DirectoryInfo(mp3Path);
            foreach (FileSystemInfo fileInfo in folder.GetFileSystemInfos())
            {
                // Hidden entries are skipped, and the extension is lowercased before lookup, so
                // "Song.MP3" matches a ".mp3" entry in the music list; an entry already keyed by
                // this full path is left as it is, so a second scan adds nothing.
                if (((fileInfo.Attributes & FileAttributes.Hidden) == 0) && (SystemInfo.htMusicExtensionNamelist.Contains(fileInfo.Extension.ToLower())))
                    if (SystemInfo.htprinoDorFiles[fileInfo.FullName] == null)
                    {
                        // Each indexed file maps to its own one-element list holding a
                        // MusicFileInfoObject built from the file's info.
                        filelist = new List<object>();
                        filelist.Add(new MusicFileInfoObject(fileInfo));

                        if (SystemInfo.htprinoDorFiles[fileInfo.FullName] == null)
                        {
                            SystemInfo.htprinoDorFiles[fileInfo.FullName] = filelist;
                        }
                    }
            }
        }

        private void ReadFilePhoto(string photoPath)
        {
            foreach (string dir in Directory.GetDirectories(photoPath))
            {
                ReadFilePhoto(Path.GetFullPath(dir));
            }

            List<object> filelist = null;

            DirectoryInfo folder = new DirectoryInfo(photoPath);
            foreach (FileSystemInfo fileInfo in folder.GetFileSystemInfos())
            {
                // Same filter as the music scan but against the photo extension list; matches go
                // into the same shared table as music files, as a one-element list holding a
                // DirectorySource.
                if (((fileInfo.Attributes & FileAttributes.Hidden) == 0) && (SystemInfo.htPhotosExtensionNamelist.Contains(fileInfo.Extension.ToLower())))
                    if (SystemInfo.htprinoDorFiles[fileInfo.FullName] == null)
                    {
                        filelist = new List<object>();
                        filelist.Add(new DirectorySource(fileInfo));

                        if (SystemInfo.htprinoDorFiles[fileInfo.FullName] == null)
                        {
                            SystemInfo.htprinoDorFiles[fileInfo.FullName] = filelist;
                        }
                    }
            }
        }

        /// <summary>
        /// reading photo from photo module 
        /// </summary>
        private void ReadPhotos()
        {
            try
            {
                // The scan is skipped when the album folder is absent; any I/O error during the
                // walk, such as a denied subfolder, is swallowed and the entries added so far stay
                // in place.
                if (Directory.Exists(Constants.strModuleAlbumFullPath))
                    ReadFilePhoto(Constants.strModuleAlbumFullPath);
            }
            catch
            { }
        }

        /// <summary>
        /// reading mp3 from mp3 module 
        /// </summary>
        private void ReadMp3()
        {
            try
            {
                // Same guard and error handling as ReadPhotos, applied to the music module folder.
                if (Directory.Exists(Constants.strModuleMusicFullPath))
                    ReadFileMp3(Constants.strModuleMusicFullPath);
            }
            catch
            { }
        }

        /// <summary>
        /// cleaning ads banner from dash folder
        /// </summary>
        private void DeleteInvalidAdsBanner()
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(Constants.strAdsDownloadPath);
                // Each Dashbanner element gives a Region, a LanguageCode and a comma-separated
                // Dashbanner_ids list; a missing attribute throws, and the outer catch then
                // abandons all remaining elements.
                XmlNodeList Nodelist = xdoc.GetElementsByTagName("Dashbanner");
                string temp_Id_String = string.Empty;
                foreach (XmlNode node in Nodelist)
                {
                    temp_Id_String = node.Attributes["Dashbanner_ids"].Value;

                    // An empty list or the value "0" leaves that region's folders untouched.
                    if (!string.IsNullOrEmpty(temp_Id_String) && !"0".Equals(temp_Id_String))
                    {
                        if (!string.IsNullOrEmpty(temp_Id_String) && temp_Id_String != "0")
                        {
                            string region = node.Attributes["Region"].Value;
                            // Builds root\Region\LanguageCode; the root's trailing backslashes are
                            // trimmed first so exactly one separator joins the parts. A folder that
                            // resolves outside the banner root is left alone.
                            string temp_Path = Constants.strBanerFullpath.TrimEnd("\\".ToCharArray()) + "\\" + region + "\\" + node.Attributes["LanguageCode"].Value;
                            string[] temp_Banner_ids = temp_Id_String.Split(",".ToCharArray());
                            DirectoryInfo temp_Directory = new DirectoryInfo(temp_Path);

                            if (temp_Directory.Exists && Path.GetFullPath(temp_Path).StartsWith(Path.GetFullPath(Constants.strBanerFullpath.TrimEnd("\\".ToCharArray()) + "\\")))
                            {
                                foreach (DirectoryInfo temp_Child_Directory in temp_Directory.GetDirectories())
                                {
                                    // A subfolder named "default", in any case and ignoring
                                    // surrounding spaces, is always kept.
                                    if (!"default".ToLower().Equals(temp_Child_Directory.Name.Trim().ToLower()))
                                    {
                                        bool temp_Is_IDIndex = false;
                                        foreach (string temp_Id in temp_Banner_ids)
                                        {
                                            // Case-insensitive match of "Banner" plus each id
                                            // against the folder name: with ids "3,7", Banner3 and
                                            // banner7 are kept and Banner5 is deleted with all its
                                            // contents. Trim only strips the ends of the joined
                                            // name, so the ids must be listed without spaces.
                                            if (("Banner" + temp_Id).Trim().ToLower() == temp_Child_Directory.Name.Trim().ToLower())
                                            {
                                                temp_Is_IDIndex = true;
                                                break;
                                            }
                                        }
                                        if (!temp_Is_IDIndex)
                                            temp_Child_Directory.Delete(true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// main for prinoDor to loading some initial resource
        /// </summary>
        public void Main()
        {
            // Background threads do not keep the process alive, so an exit during startup can cut
            // any of these tasks off midway.
            Thread tDeleteInvalidAds = new Thread(new ThreadStart(DeleteInvalidAdsBanner));
            tDeleteInvalidAds.IsBackground = true;
            tDeleteInvalidAds.Start();

            Thread loadUserPhotos = new Thread(new ThreadStart(ReadPhotos));
            loadUserPhotos.IsBackground = true;
            loadUserPhotos.Start();

            Thread loadUserMp3 = new Thread(new ThreadStart(ReadMp3));
            loadUserMp3.IsBackground = true;
            loadUserMp3.Start();

            Thread loadLocalString = new Thread(new ThreadStart(InitNewFolder));
            loadLocalString.IsBackground = true;
            loadLocalString.Start();
        }

        /// <summary>
        /// loading initial naming resource for new folder
        /// </summary>
        public void InitNewFolder()
        {
            SystemInfo.htNewFolderName = new Hashtable();

            // Each name is looked up for SystemInfo.MyCulture; a null or empty result falls back
            // to the English text, so all three keys are always set.
            string temp_newFolder = SystemInfo.MyResManager.GetString("NewFolder_Text", SystemInfo.MyCulture);
            if (string.IsNullOrEmpty(temp_newFolder))
                temp_newFolder = "New Folder";
            SystemInfo.htNewFolderName["NewFolder"] = temp_newFolder;

            string temp_newPlaylist = SystemInfo.MyResManager.GetString("UntitledPlaylist_Text", SystemInfo.MyCulture);
            if (string.IsNullOrEmpty(temp_newPlaylist))
                temp_newPlaylist = "Untitled Playlist";
            SystemInfo.htNewFolderName["UntitledPlaylist"] = temp_newPlaylist;

            string temp_newAlbum = SystemInfo.MyResManager.GetString("UntitledAlbum_Text", SystemInfo.MyCulture);
            if (string.IsNullOrEmpty(temp_newAlbum))
                temp_newAlbum = "Untitled Album";
            SystemInfo.htNewFolderName["UntitledAlbum"] = temp_newAlbum;

            NavigationEventArgs.LockModuleFolder();
        }
    }
}
