/*
 * Recognises the five module folders by their full paths and maps each to a display name. Names
 * come from the resource manager for SystemInfo.MyCulture. The two-argument overload can replace
 * that name with one from the navigation-item XML file, looked up by a navigation item name with
 * its spaces removed. GetNavigationItems reads that file afresh on each call and builds a
 * Tag-to-Name table, with spaces stripped from both sides.
 */
using System;
using System.Collections;
using System.Xml;
using prinoDor.Utility;
using System.Text;

namespace prinoDor.prinoDorBLL
{
    public class SysFolderManager
    {
        /// <summary>
        /// Verify the folder path is the system folder path
        /// </summary>
        /// <param name="strFullPath"></param>
        /// <returns></returns>
        public bool IsSysFolder(string strFullPath)
        {
            // Plain ordinal string equality: a different case or a trailing separator makes a
            // system folder path return false.
            if (strFullPath == Constants.strModuleHomeFullPath
                  || strFullPath == Constants.strModuleAlbumFullPath
                  || strFullPath == Constants.strModuleMusicFullPath
                  || strFullPath == Constants.strModuleAppsFullPath
                  || strFullPath == Constants.strModuleVideoFullPath)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get the system folder name by language code.
        /// </summary>
        /// <param name="strFullPath"></param>
        /// <returns></returns>
        public string GetSysFolderNameByLanguageCode(string strFullPath)
        {
            // Stays empty for a path that is not a system folder; a resource key missing for the
            // culture gives null, since ResourceManager.GetString returns null then.
            string strName = string.Empty;
            if (strFullPath == Constants.strModuleHomeFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyHome", SystemInfo.MyCulture);
            }
            else if (strFullPath == Constants.strModuleAlbumFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyAlbums", SystemInfo.MyCulture);
            }
            else if (strFullPath == Constants.strModuleMusicFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyMusic", SystemInfo.MyCulture);
            }
            else if (strFullPath == Constants.strModuleAppsFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyApps", SystemInfo.MyCulture);
            }
            else if (strFullPath == Constants.strModuleVideoFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyVideos", SystemInfo.MyCulture);
            }
            return strName;
        }

        /// <summary>
        /// Get System Folder Name By Language Code And OneLevel Name
        /// </summary>
        /// <param name="strFullPath"></param>
        /// <param name="NavigationItemName"></param>
        /// <returns></returns>
        public string GetSysFolderNameByLanguageCode(string strFullPath, string NavigationItemName)
        {
            string strName = string.Empty;
            if (strFullPath == Constants.strModuleHomeFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyHome", SystemInfo.MyCulture);
            }
            else if (strFullPath == Constants.strModuleAlbumFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyAlbums", SystemInfo.MyCulture);
            }
            else if (strFullPath == Constants.strModuleMusicFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyMusic", SystemInfo.MyCulture);
            }
            else if (strFullPath == Constants.strModuleAppsFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyApps", SystemInfo.MyCulture);
            }
            else if (strFullPath == Constants.strModuleVideoFullPath)
            {
                strName = SystemInfo.MyResManager.GetString("SysFolderName_MyVideos", SystemInfo.MyCulture);
            }

            // Reads the config file on every call with no error handling, so a missing or
            // malformed file throws to the caller.
            Hashtable _hashNavigationItems = GetNavigationItems();

            // Spaces are removed to match how the table keys were built. E.g. "My Music" becomes
            // "MyMusic"; if the file maps Tag "My Music" to Name "Songs Library", the stored value
            // "SongsLibrary" differs from the key and replaces the resource name. This also
            // happens for paths that are not system folders. A null name throws here.
            string strNewName = NavigationItemName.Replace(" ", "");
            if (_hashNavigationItems.Contains(strNewName) && strNewName != (string)_hashNavigationItems[strNewName])
            {
                strName = _hashNavigationItems[strNewName].ToString();
            }
            return strName;
        }

        public Hashtable GetNavigationItems()
        {
            Hashtable _hashNavigationItems = new Hashtable();
            //read from config file;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(Constants.strNavigationItemFullPath);
            string newStr = "";
            // The absolute XPath selects the root only if it is named NavigationItems; otherwise
            // SelectSingleNode returns null and enumerating it throws. Comments and whitespace
            // nodes are skipped below.
            foreach (XmlNode xmlNodNavigationItemsChildren in xmlDoc.DocumentElement.SelectSingleNode("/NavigationItems"))
            {
                if (xmlNodNavigationItemsChildren.NodeType != XmlNodeType.Element)
                    continue;
                // An element missing Tag or Name throws. Later entries with the same
                // space-stripped Tag overwrite earlier ones, because the indexer assigns rather
                // than adds.
                newStr = xmlNodNavigationItemsChildren.Attributes["Tag"].Value.Replace(" ", "");
                _hashNavigationItems[newStr] = xmlNodNavigationItemsChildren.Attributes["Name"].Value.Replace(" ", "");
            }
            return _hashNavigationItems;
        }
    }
}
