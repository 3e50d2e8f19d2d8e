/*
 * Keeps playlists and their tracks in the music library XML file at
 * Constants.strMusicLibraryFullPath, whose MusicLibrary root holds one PlayListItem element per
 * playlist with MusicItem children. Every method loads the file afresh, and the writers save it
 * straight back, so nothing is cached and each call sees the last saved state. A playlist is
 * identified by its name together with its index, both compared as text, which is why
 * GetMaxPlayListIndex and GetLastNameInDirectory exist to pick a fresh index and name before
 * AddPlayList. Both adding methods first check the reserved free disk space and refuse the write
 * when it is short.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using prinoDor.Utility;
using prinoDor.Entities;

namespace prinoDor.prinoDorBLL
{
    /// <summary>
    /// prinoDor's<typeparamref name="..."> Playlist manager.</typeparamref>
    /// </summary>
    public class PlayListManager
    {
        public PlayListManager()
        {
        }

        // Obtainment Playlist Entry in the sole directory
        public static List<PlayListItem> GetPlayListEntry()
        {
            string PathFileName = Constants.strMusicLibraryFullPath.Trim();
            List<PlayListItem> Items = new List<PlayListItem>();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver the loader fetches no external resources, such as a referenced DTD,
            // while reading the library file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/MusicLibrary");
            PlayListItem item;

            foreach (XmlNode node in root)
            {
                item = new PlayListItem();
                // A missing name becomes an empty string and a missing index becomes 1, so
                // playlists without those attributes still load.
                item.PlayListName = node.Attributes["PlayListName"] == null ? string.Empty : node.Attributes["PlayListName"].Value;
                item.PlayListIndex = node.Attributes["PlayListIndex"] == null ? 1 : Convert.ToInt32(node.Attributes["PlayListIndex"].Value);
                Items.Add(item);
            }
            return Items;
        }

        // Obtainment Music Entry in Playlist Node
        public static List<MusicItem> GetMusicEntryFromPlayList(PlayListItem Item)
        {
            string PathFileName = Constants.strMusicLibraryFullPath.Trim();
            List<MusicItem> Items = new List<MusicItem>();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/MusicLibrary");
            foreach (XmlNode rothNode in root)
            {
                // Both name and index must match; the loop does not stop at the first match, so
                // tracks of duplicate name-and-index entries are merged into one list, and an
                // unknown playlist gives an empty list.
                if (rothNode.Attributes["PlayListName"].Value == Item.PlayListName)
                {
                    if (rothNode.Attributes["PlayListIndex"].Value == Item.PlayListIndex.ToString())
                    {
                        MusicItem item;
                        // Each child of the playlist is read as a track from its MusicName and
                        // FullPath attributes.
                        foreach (XmlNode node in rothNode.ChildNodes)
                        {
                            item = new MusicItem();
                            item.MusicName = node.Attributes["MusicName"].Value;
                            item.FullPath = node.Attributes["FullPath"].Value;
                            Items.Add(item);
                        }
                    }
                }
            }
            return Items;
        }

        //  Add Playlist into Xml file
        public static void AddPlayList(PlayListItem Item)
        {
            // Nothing is written when the free space reserve is not available; the user is shown
            // the root of the startup drive and the method returns without signalling the caller.
            if (!USBDiskManager.CheckDiskSpace(Constants.ReservedFreeSpace))
            {
                // disk is full
                SystemInfo.SysInformation(string.Format(SystemInfo.MyResManager.GetString("ErrorInfoNotEnoughSpace", SystemInfo.MyCulture), System.IO.Path.GetPathRoot(Constants.strApplicationStartupPath)));
               
                return;
            }

            string PathFileName = Constants.strMusicLibraryFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/MusicLibrary");
            // The new element is appended with no check for an existing name or index, so the
            // caller has to supply a unique pair, for example from GetMaxPlayListIndex.
            XmlElement newNode = xmlDoc.CreateElement("PlayListItem");
            newNode.SetAttribute("PlayListIndex", Item.PlayListIndex.ToString());
            newNode.SetAttribute("PlayListName", Item.PlayListName);
            root.AppendChild(newNode);
            xmlDoc.Save(PathFileName);
        }

        // Rename Playlist into Xml file
        public static bool RenamePlayList(PlayListItem Item, string NewName)
        {
            string PathFileName = Constants.strMusicLibraryFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/MusicLibrary");
            foreach (XmlNode childNode in root)
            {
                if (childNode.Attributes["PlayListName"].Value == Item.PlayListName)
                {
                    if (childNode.Attributes["PlayListIndex"].Value == Item.PlayListIndex.ToString())
                    {
                        // Every entry matching name and index is renamed, not just the first.
                        childNode.Attributes["PlayListName"].Value = NewName;
                    }
                }
            }
            try
            {
                // True means only that the save worked, so renaming a missing playlist still
                // returns true; a save error is caught as false, while a load error still throws.
                xmlDoc.Save(PathFileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Delete Playlist into Xml file
        public static bool DelPlayList(PlayListItem Item)
        {
            // The user is asked to confirm first; any answer other than Yes leaves the file
            // untouched and returns false.
            if (DialogResult.Yes != SystemInfo.SysQuestion(SystemInfo.MyResManager.GetString("prmDeleteInfo", SystemInfo.MyCulture)))
            {
                return false;
            }

            string PathFileName = Constants.strMusicLibraryFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/MusicLibrary");
            foreach (XmlNode childNode in root)
            {
                if (childNode.Attributes["PlayListName"].Value == Item.PlayListName)
                {
                    if (childNode.Attributes["PlayListIndex"].Value == Item.PlayListIndex.ToString())
                    {
                        // Each matching entry is removed together with all its MusicItem children.
                        childNode.ParentNode.RemoveChild(childNode);
                    }
                }
            }
            try
            {
                xmlDoc.Save(PathFileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Append Music into Playlist into Xml file
        public static bool AddMusicInPlayList(PlayListItem playlistitem, MusicItem musicitem)
        {
            // Same reserve check as AddPlayList, but here a shortage is also reported to the
            // caller as false.
            if (!USBDiskManager.CheckDiskSpace(Constants.ReservedFreeSpace))
            {
                // disk is full
                SystemInfo.SysInformation(string.Format(SystemInfo.MyResManager.GetString("ErrorInfoNotEnoughSpace", SystemInfo.MyCulture), System.IO.Path.GetPathRoot(Constants.strApplicationStartupPath)));
                return false;
            }

            string PathFileName = Constants.strMusicLibraryFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/MusicLibrary");
            foreach (XmlNode childNode in root)
            {
                if (childNode.Attributes["PlayListName"].Value == playlistitem.PlayListName)
                {
                    if (childNode.Attributes["PlayListIndex"].Value == playlistitem.PlayListIndex.ToString())
                    {
                        // A new MusicItem is appended to every matching playlist without checking
                        // whether the track is already there, so a track can appear twice.
                        XmlElement newNode = xmlDoc.CreateElement("MusicItem");
                        newNode.SetAttribute("MusicName", musicitem.MusicName);
                        newNode.SetAttribute("FullPath", musicitem.FullPath);
                        childNode.AppendChild(newNode);
                    }
                }
            }
            try
            {
                xmlDoc.Save(PathFileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Delete Music from PlayList Node in the music_library_config.xml file
        public static bool DelMusicFromPlayList(PlayListItem playlistitem, MusicItem item)
        {
            string PathFileName = Constants.strMusicLibraryFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/MusicLibrary");
            foreach (XmlNode childNode in root)
            {
                if (childNode.Attributes["PlayListName"].Value == playlistitem.PlayListName)
                {
                    if (childNode.Attributes["PlayListIndex"].Value == playlistitem.PlayListIndex.ToString())
                    {
                        foreach (XmlNode musicnode in childNode.ChildNodes)
                        {
                            // Stored paths are relative to the music module folder: its trailing
                            // backslash is trimmed and the stored value appended, so D:\Music\ and
                            // \a.mp3 give D:\Music\a.mp3, which must equal the item's full path
                            // exactly, case included.
                            string path = Constants.strModuleMusicFullPath.TrimEnd('\\') + musicnode.Attributes["FullPath"].Value;
                            if (path == item.FullPath)
                            {
                                // Only the first matching track in each matching playlist is
                                // removed.
                                childNode.RemoveChild(musicnode);
                                break;
                            }
                        }
                    }
                }
            }
            try
            {
                xmlDoc.Save(PathFileName);
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Is an append fileName which has appended number of suffix as.
        /// </summary>
        /// <param name="FileName">exist fileName without path</param>
        /// <returns>return <![CDATA[FileName + Next Suffix number]]>"/></returns>
        public static string GetLastNameInDirectory(string FileName)
        {
            string PathFileName = Constants.strMusicLibraryFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/MusicLibrary");
            // Starts at 1, so with no matching playlist the result is FileName followed by 1.
            int maxSuffix = 1;           
            foreach (XmlNode itemNode in root)
            {
                // Matching is a case-insensitive prefix test, and the rest of the stored name is
                // read as the number: with FileName List and playlists List and List2, the empty
                // rest fails to parse and counts as 0, giving 1, while 2 gives 3, so List3 is
                // returned.
                if (itemNode.Attributes["PlayListName"].Value.ToLower().StartsWith(FileName.ToLower()))
                {   
                    string name = itemNode.Attributes["PlayListName"].Value;
                    if (!string.IsNullOrEmpty(name))
                    {
                        string sufSt = name.Substring(FileName.Length, name.Length - FileName.Length);
                        int suffix = 0;
                        try
                        {
                            // A rest that is not a whole number, such as ening in Listening,
                            // throws here and counts as 0, which still makes the result at least
                            // FileName plus 1.
                            suffix = Convert.ToInt32(sufSt);
                        }
                        catch
                        {
                        }
                        suffix++;
                        if (suffix > maxSuffix)
                        {
                            maxSuffix = suffix;
                        }
                    }
                }
            }
            return FileName + maxSuffix.ToString();
        }

        /// <summary>
        /// Obtains max PlayListIndex in the Playlist node.
        /// </summary>
        /// <returns>return max PlayListIndex in the Playlist node.</returns>
        public static int GetMaxPlayListIndex()
        {
            string PathFileName = Constants.strMusicLibraryFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/MusicLibrary");
            int index = 0;
            int maxIndex = 0;
            foreach (XmlNode itemNode in root)
            {
                try
                {
                    index = Convert.ToInt32(itemNode.Attributes["PlayListIndex"].Value);
                }
                catch
                {
                }
                // Each parsed index is raised by one before the comparison, so the result is one
                // above the highest stored index, the next free one: indices 1 and 4 give 5, and
                // an empty library gives 0.
                index++;
                if (index > maxIndex)
                {
                    maxIndex = index;
                }
            }
            return maxIndex;
        }
    }
}
