/*
 * Rotates through HTML banner pages stored on disk and keeps a small XML record of banner update
 * status. LoadContent walks the banner folder tree for the configured region and fills a shared
 * static hashtable with .htm/.html paths. getURL loads that list on its first call, drops paths
 * whose files have vanished, advances a round-robin index and returns the next page as a Uri,
 * tagged with its folder name. While LoadContent is running, getURL serves the default URL
 * instead. GetDashBannerInfo and UpdateTheStatusOfRelatedDashBanner read and rewrite a separate
 * XML file of region/country/language entries; they share no state with the rotation. All members
 * are static, so every caller sees one list and one index.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using prinoDor.Utility;
using prinoDor.prinoDorBLL.Manager;
using System.Xml;

namespace prinoDor.prinoDorBLL.Manager
{
    public class AdsManager
    {

        /// <summary>
        /// Invoked at the end of every LoadContent with the number of banner paths then in
        /// hashpath, including zero and including runs where scanning threw.
        /// </summary>
        public static event OnAdsBannerEventHander MyAdsBannerChanged;
        /// <summary>
        /// Returned, with tag "default", whenever no banner page can be served.
        /// </summary>
        static private Uri defaultURL = null;
        /// <summary>
        /// True only while LoadContent runs, so getURL hands out the default instead of reading a
        /// list that is being cleared and refilled.
        /// </summary>
        static private bool updating = false;
        /// <summary>
        /// Position of the page last returned. getURL advances it before reading, so after
        /// LoadContent resets it to 0 the first page served is key 1 when there are three pages (0
        /// &lt; 2, so index becomes 1), but key 0 when there is just one (0 &lt; 0 is false, so it
        /// stays 0).
        /// </summary>
        static private int index = 0;
        /// <summary>
        /// Used as a list: integer keys 0..Count-1 in insertion order, each value a full file path.
        /// Code reads it by key, so the keys must stay contiguous.
        /// </summary>
        static private Hashtable hashpath = new Hashtable();
        /// <summary>
        /// Set after the first LoadContent triggered by getURL; ReloadContent leaves it alone.
        /// </summary>
        static private bool Init = false;
        /// <summary>
        /// Set inside the try, so if scanning throws before this line it keeps the count from the
        /// previous load.
        /// </summary>
        static public int BanerCount = 0;





        /// <summary>
        /// Picks the next page in rotation and reports through tag the name of the folder holding
        /// it; every failure path ends in the default URL with tag "default".
        /// </summary>
        public static Uri getURL(out string tag)
        {
            // Lazy first load: the list is only built when a banner is first requested.
            if (!Init)
            {
               
                LoadContent();
                Init = true;
            }

            if (updating)
            {
                tag = "default";
                return defaultURL;
            }

            try
            {
                // Rebuilds with fresh contiguous keys so lookups by index still work after
                // removals; e.g. {0:a, 1:b, 2:c} with b deleted becomes {0:a, 1:c}. If anything
                // throws, hashpath is left as it was, because it is only replaced at the end.
                Hashtable kept = new Hashtable();
                for (int i = 0; i < hashpath.Count; i++)
                {
                    if (File.Exists(hashpath[i] as string))
                    {
                        kept.Add(kept.Count, hashpath[i]);
                    }
                }
                hashpath = kept;
            }
            catch
            {

            }

            // Wraps around: with 3 pages the index runs 1, 2, 0, 1, and so on. If pruning shrank
            // the list below the current index (index 2, Count now 2), the test 2 < 1 fails and
            // the index restarts at 0.
            if (index<hashpath.Count-1)
            {
                index++;
            }
            else
            {
                index = 0;
            }

            if (hashpath.Count>0)
            {
                string tmp = hashpath[index].ToString();
                // Tag is the name of the file's immediate parent folder with every "Banner"
                // removed (case-sensitive); e.g. a page in folder SpringBanner gives "Spring".
                string strFileParent = Path.GetFileName(Path.GetDirectoryName(tmp)).Replace("Banner", string.Empty);

                try
                {
                    // The view is recorded before the Uri is built, so a path that then fails to
                    // parse is still counted; either failure drops to the default below.
                    SystemInfo.RecodeDashBanner(NavigationItem.Ads, eventActionType.View.ToString(), strFileParent);
                    Uri url = new Uri(tmp);
                    tag = strFileParent;
                    return url;
                }
                catch
                {

                }
            }

            tag = "default";
            return defaultURL;
 
        }





        /// <summary>
        /// Rebuilds hashpath from Constants.strBanerFullpath, expected to hold region folders, each
        /// holding language-region folders with pages nested beneath them. Only the first folder
        /// whose name matches the configured region is read.
        /// </summary>
        public static void LoadContent()
        {
            // Set before any change to hashpath; cleared again after the try whether or not
            // scanning succeeded.
            updating = true;
            try
            {
                string strDownDashBanners = Constants.strBanerFullpath;
                DirectoryInfo di=new DirectoryInfo(strDownDashBanners);
                // If the banner root is missing, the old list is kept, not cleared, and BanerCount
                // is set to its size.
                if (di.Exists)
                {
                    hashpath.Clear();

                    // Region name comes from the app config file; a null value makes the ToLower
                    // below throw, which ends the scan through the catch.
                    string strRegion = Utility.XMLHelper.ReadWhatsNew(Utility.Constants.strAppConfigPath, Utility.Constants.prinoDorRegion);

                    foreach (DirectoryInfo regions in di.GetDirectories())
                    {
                        if (regions.Name.ToLower() == strRegion.ToLower())
                        {
                            // With exactly one subfolder, its name is ignored and pages are taken
                            // three levels down: subfolder, language code folder, theme folder,
                            // then files.
                            if (regions.GetDirectories().Length == 1)
                            {
                                DirectoryInfo itemLanguage_Region = (DirectoryInfo)regions.GetDirectories().GetValue(0);

                                foreach (DirectoryInfo languagecodes in itemLanguage_Region.GetDirectories())
                                {
                                    foreach (DirectoryInfo orgThemes in languagecodes.GetDirectories())
                                    {
                                        foreach (FileInfo banerPage in orgThemes.GetFiles())
                                        {
                                            // The full name is lowercased first, so .HTM and .Html
                                            // also qualify; all other files are skipped.
                                            if (banerPage.FullName.ToLower().EndsWith(".htm") || banerPage.FullName.ToLower().EndsWith(".html"))
                                            {
                                                hashpath.Add(hashpath.Count, banerPage.FullName);
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // With several subfolders, the one whose name matches
                                // SystemInfo.DefaultLanguage (case-insensitive, never "default")
                                // is used, and pages are taken only two levels down: folder, child
                                // folder, files.
                                foreach (DirectoryInfo itemLanguage_Region in regions.GetDirectories())
                                {
                                    if (itemLanguage_Region.Name.ToLower() != "default")
                                    {
                                        if (itemLanguage_Region.Name.ToLower() == SystemInfo.DefaultLanguage.ToLower())
                                        {
                                            foreach (DirectoryInfo languagecodes in itemLanguage_Region.GetDirectories())
                                            {
                                                foreach (FileInfo banerPage in languagecodes.GetFiles())
                                                {
                                                    if (banerPage.FullName.ToLower().EndsWith(".htm") || banerPage.FullName.ToLower().EndsWith(".html"))
                                                    {
                                                        hashpath.Add(hashpath.Count, banerPage.FullName);
                                                    }
                                                }
                                            }
                                            // Stops after the first folder matching the language,
                                            // even if it held no pages.
                                            break;
                                        }
                                    }
                                }
                                // Falls back to the folder named "default", searched three levels
                                // deep like the single-subfolder case, when the language folder
                                // was missing or empty.
                                if (hashpath == null || hashpath.Count <= 0)
                                {
                                    foreach (DirectoryInfo itemLanguage_Region in regions.GetDirectories())
                                    {
                                        if (itemLanguage_Region.Name.ToLower() == "default")
                                        {
                                            foreach (DirectoryInfo languagecodes in itemLanguage_Region.GetDirectories())
                                            {
                                                foreach (DirectoryInfo orgThemes in languagecodes.GetDirectories())
                                                {
                                                    foreach (FileInfo banerPage in orgThemes.GetFiles())
                                                    {
                                                        if (banerPage.FullName.ToLower().EndsWith(".htm") || banerPage.FullName.ToLower().EndsWith(".html"))
                                                        {
                                                            hashpath.Add(hashpath.Count, banerPage.FullName);
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                            // Only the first matching region folder is processed.
                            break;
                        }
                    }

                }
                BanerCount = hashpath.Count;

            }
            catch (Exception ex)
            {
                index = 0;
                updating = false;
            }
            // Reached after the catch as well, so a failed scan still restarts the rotation and
            // lets getURL serve pages again.
            index = 0;
            updating = false;
            if (hashpath != null && MyAdsBannerChanged != null)
            {
                MyAdsBannerChanged(hashpath.Count);
            }

        }

        /// <summary>
        /// Forces a full rescan; does not change Init.
        /// </summary>
        public static void ReloadContent()
        {
            LoadContent();
        }

        /// <summary>
        /// If DashBanners Update fail,record the Region&Country&LanguageCode.
        /// </summary>
        /// <returns></returns>
        public static XmlNode GetDashBannerInfo(string strRegion,string strCountry,string strLanguageCode)
        {
            // Looks up the entry for the given region, country and language, creating and saving
            // one if none exists; returns null when any argument is null or empty.
            if (string.IsNullOrEmpty(strRegion) || string.IsNullOrEmpty(strCountry) || string.IsNullOrEmpty(strLanguageCode))
            {
                return null;
            }
            XmlNode xmlNodSelected = null;

            try
            {
                string strAdsDownloadPath = Constants.strAdsDownloadPath;
                XmlDocument xmlDotNet = new XmlDocument();
                // With no resolver, the loader does not fetch external DTDs or entities.
                xmlDotNet.XmlResolver = null;
                xmlDotNet.Load(strAdsDownloadPath);
                XmlNode xmlNodRoot = xmlDotNet.DocumentElement;

                string curRegion = string.Empty;
                string curCountry = string.Empty;
                string curLanguageCode = string.Empty;
                // Only direct children of the root are checked. A missing attribute counts as
                // empty, values are compared trimmed and case-insensitively, and the first match
                // wins.
                foreach (XmlNode xmlNodo in xmlNodRoot.ChildNodes)
                {
                    curRegion = string.Empty;
                    curCountry = string.Empty;
                    curLanguageCode = string.Empty;
                    if (xmlNodo.Attributes["Region"] != null)
                    {
                        curRegion = xmlNodo.Attributes["Region"].Value;
                    }
                    if (xmlNodo.Attributes["Country"] != null)
                    {
                        curCountry = xmlNodo.Attributes["Country"].Value;
                    }
                    if (xmlNodo.Attributes["LanguageCode"] != null)
                    {
                        curLanguageCode = xmlNodo.Attributes["LanguageCode"].Value;
                    }

                    if (curRegion.Trim().ToLower() == strRegion.Trim().ToLower() && curCountry.Trim().ToLower() == strCountry.Trim().ToLower() && curLanguageCode.Trim().ToLower() == strLanguageCode.Trim().ToLower())
                    {
                        xmlNodSelected = xmlNodo;
                        break;
                    }
                }

                // A new entry stores the lowercased (not trimmed) values, Dashbanner_ids "0" and
                // UpdateDashBoardSuccess "False", and is saved to disk at once.
                if (xmlNodSelected == null)
                {
                    XmlElement setting = xmlDotNet.CreateElement("Dashbanner");
                    setting.SetAttribute("Region", strRegion.ToLower());
                    setting.SetAttribute("Country", strCountry.ToLower());
                    setting.SetAttribute("LanguageCode", strLanguageCode.ToLower());
                    setting.SetAttribute("Dashbanner_ids", "0");
                    setting.SetAttribute("UpdateDashBoardSuccess", Boolean.FalseString);
                    xmlNodRoot.AppendChild(setting);

                    xmlDotNet.Save(strAdsDownloadPath);

                    xmlNodSelected = setting;
                }
            }
            catch
            { }

            // Null if loading failed or if saving a new entry threw, because the node is assigned
            // only after Save returns.
            return xmlNodSelected;
        }

        /// <summary>
        /// Uses the same matching as GetDashBannerInfo, but writes nothing when no entry matches;
        /// it never creates one.
        /// </summary>
        public static void UpdateTheStatusOfRelatedDashBanner(string strRegion, string strCountry, string strLanguageCode, string strDashbanner_ids, string blnUpdateDashBoardSuccess)
        {
            if (string.IsNullOrEmpty(strRegion) || string.IsNullOrEmpty(strCountry) || string.IsNullOrEmpty(strLanguageCode))
            {
                return;
            }
            try
            {
                string strAdsDownloadPath = Constants.strAdsDownloadPath;
                XmlDocument xmlDotNet = new XmlDocument();
                xmlDotNet.XmlResolver = null;
                xmlDotNet.Load(strAdsDownloadPath);
                XmlNode xmlNodRoot = xmlDotNet.DocumentElement;

                XmlNode xmlNodSelected = null;

                string curRegion=string.Empty;
                string curCountry=string.Empty;
                string curLanguageCode=string.Empty;
                foreach (XmlNode xmlNodo in xmlNodRoot.ChildNodes)
                {
                    curRegion = string.Empty;
                    curCountry = string.Empty;
                    curLanguageCode = string.Empty;
                    if (xmlNodo.Attributes["Region"] != null)
                    {
                        curRegion = xmlNodo.Attributes["Region"].Value;
                    }
                    if (xmlNodo.Attributes["Country"] != null)
                    {
                        curCountry = xmlNodo.Attributes["Country"].Value;
                    }
                    if (xmlNodo.Attributes["LanguageCode"] != null)
                    {
                        curLanguageCode = xmlNodo.Attributes["LanguageCode"].Value;
                    }

                    if (curRegion.Trim().ToLower() == strRegion.Trim().ToLower() && curCountry.Trim().ToLower() == strCountry.Trim().ToLower() && curLanguageCode.Trim().ToLower()==strLanguageCode.Trim().ToLower())
                    {
                        xmlNodSelected = xmlNodo;
                        break;
                    }
                }

                if (xmlNodSelected != null)
                {
                    // A null or empty id list keeps the stored ids; only the status is then
                    // changed.
                    if (!string.IsNullOrEmpty(strDashbanner_ids))
                    {
                        // If the matched element lacks this attribute or UpdateDashBoardSuccess,
                        // the exception is swallowed and the file is not saved.
                        xmlNodSelected.Attributes["Dashbanner_ids"].Value = strDashbanner_ids;
                    }
                    // Stored exactly as given; the value is not checked to be a boolean string.
                    xmlNodSelected.Attributes["UpdateDashBoardSuccess"].Value = blnUpdateDashBoardSuccess;
                    xmlDotNet.Save(strAdsDownloadPath);
                }
            }
            catch
            { }
        }
    }
}
