/*
 * Builds and rearranges the navigation tree of a Telerik RadTreeView. SetupMenu reads the menu
 * layout from an XML file and adds one module's top-level node, or that module's listed child
 * nodes. Each node is tagged with a TreeNodObjAttach that carries its folder path, assembly and
 * view-mode form names. Folder navigation maps a disk path to one of the fixed module roots beside
 * the application folder, rebuilds the ancestor folders as top-level nodes, then adds the current
 * folder and its visible subfolders. A blank placeholder child lets a folder with subfolders show
 * as expandable before it is filled, and the music module also gets playlist nodes.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using prinoDor.Utility;
using Telerik.WinControls.UI;
using prinoDor.Entities;
using System.Collections.Generic;
using System.Collections;
namespace prinoDor.prinoDorBLL
{
    /// <summary>
    /// Every node this class creates carries a TreeNodObjAttach in its Tag, and most lookups cast
    /// Tag back to that type and read NodeName or FolderFullPath, so a node added elsewhere without
    /// such a Tag breaks those lookups.
    /// </summary>
    public class TreeManager
    {
        //加载菜单
        #region
        private delegate void AddNodesDelegate(RadTreeNode parentNode, RadTreeNode childNode, NavigationItem _NavigationItem);
        private delegate void ClearParNodesDelegate(RadTreeNode parentNode);
        /// <summary>
        /// Holds the last result of either GetParentFolderPath overload, a full path ending in a
        /// backslash; no other method here sets it.
        /// </summary>
        public static string CurrentFolderPath;
        /// <summary>
        /// Created on first use by CreateSelectedNodeChildNodes and kept for later calls; it
        /// decides which subfolders are system folders and supplies their localized names.
        /// </summary>
        private static SysFolderManager _SysFolderManager;
        /// <summary>
        /// 加载菜单
        /// </summary>
        /// <param name="radMainTree"></param>
        /// <param name="strCurModuleName"></param>
        public void SetupMenu(RadTreeView radMainTree, string strCurModuleName)
        {
            //Remove tree nodes and re-build
            #region
            radMainTree.Nodes.Clear();
            // Location of the menu layout XML; the code expects a root element Tree holding
            // TreeMannger elements whose FirstLevelNode children describe one module each.
            String filePath = Constants.strTreeManagerFullPath;
            try
            {
                //读入xml文件
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(filePath);
                // The XPath is absolute, so it matches only when the document element itself is
                // named Tree; otherwise root is null, the foreach throws, and the catch below
                // shows the error message.
                XmlNode root = doc.DocumentElement.SelectSingleNode("/Tree");
                foreach (XmlNode ParNode in root)
                {
                    // Other children of Tree are ignored; each TreeMannger element is scanned
                    // separately, because the break statements below only leave the inner loop.
                    if (ParNode.Name == "TreeMannger")
                    {
                        String strName = String.Empty;
                        String strText = String.Empty;
                        String strFolderFullPath = String.Empty;
                        String strModuleName = String.Empty;
                        String strAssemblyFullPath = String.Empty;
                        String strAssemblyName = String.Empty;
                        String strDetailsMode = String.Empty;
                        String strThumbnailsMode = String.Empty;
                        String strCarouselMode = String.Empty;
                        bool blnHasThreeMode = false;
                        RadTreeNode treeNode = null;
                        foreach (XmlNode node in ParNode)
                        {

                            TreeNodObjAttach ParentNodeObjAttach = new TreeNodObjAttach();
                            strName = node.Attributes["Name"] == null ? String.Empty : node.Attributes["Name"].Value;
                            strText = node.Attributes["Text"] == null ? String.Empty : node.Attributes["Text"].Value;
                            strFolderFullPath = node.Attributes["FolderFullPath"] == null ? String.Empty : node.Attributes["FolderFullPath"].Value;
                            strModuleName = node.Attributes["ModuleName"] == null ? String.Empty : node.Attributes["ModuleName"].Value;
                            strAssemblyFullPath = node.Attributes["AssemblyFullPath"] == null ? String.Empty : node.Attributes["AssemblyFullPath"].Value;
                            strAssemblyName = node.Attributes["AssemblyName"] == null ? String.Empty : node.Attributes["AssemblyName"].Value;
                            strDetailsMode = node.Attributes["DetailsMode"] == null ? String.Empty : node.Attributes["DetailsMode"].Value;
                            strThumbnailsMode = node.Attributes["ThumbnailsMode"] == null ? String.Empty : node.Attributes["ThumbnailsMode"].Value;
                            strCarouselMode = node.Attributes["CarouselMode"] == null ? String.Empty : node.Attributes["CarouselMode"].Value;
                            // Boolean.Parse accepts only true or false, in any case and with
                            // surrounding spaces; any other value throws, and because attributes
                            // are read before the name filter, a bad value on any sibling aborts
                            // the whole load into the catch.
                            blnHasThreeMode = node.Attributes["HasThreeMode"] != null && Boolean.Parse(node.Attributes["HasThreeMode"].Value);
                            // Only a FirstLevelNode whose Name equals the requested module is
                            // used; all other elements are skipped after their attributes have
                            // been read.
                            if (node.Name.Trim() != "FirstLevelNode")
                                continue;

                            if (strName != strCurModuleName)
                                continue;
                            ////创建一儿子节点，添加到父节点
                            if (String.IsNullOrEmpty(strText))
                            {
                                // A FirstLevelNode without Text is a container: instead of one
                                // node for itself, each of its child elements becomes a top-level
                                // node, so a module entry with three child elements yields three
                                // root nodes and no node for the module.
                                LoadChildNodes(radMainTree, node);
                                if (strName == "radNodMyMusics")
                                {
                                    // Runs after LoadChildNodes because LoadPlayList looks up a
                                    // top-level node named radNodMyPlayList, which must already be
                                    // in the tree at this point.
                                    LoadPlayList(radMainTree, "radNodMyMusics");
                                }
                                break;
                            }
                            // Display text comes from the language resources under the key Name
                            // plus _Text, not from the Text attribute, which here only decides
                            // between the two branches.
                            treeNode = new RadTreeNode();
                            treeNode.Name = strName;
                            LanguageManager.SetupText(treeNode, treeNode.Name + "_Text");
                            ParentNodeObjAttach.NodeName = strName;
                            // NodeText records the localized text as shown, whereas LoadChildNodes
                            // stores the raw Text attribute instead.
                            ParentNodeObjAttach.NodeText = treeNode.Text.Trim();
                            ParentNodeObjAttach.AssemblyFullPath = strAssemblyFullPath;
                            ParentNodeObjAttach.AssemblyName = strAssemblyName;
                            ParentNodeObjAttach.ModuleName = strModuleName;
                            // Relative folder paths are joined to the startup path by plain
                            // concatenation, e.g. startup D:\Box\App and attribute \..\Files give
                            // D:\Box\App\..\Files; an empty attribute stays empty, which
                            // CreateSelectedNodeChildNodes treats as a node without a folder.
                            ParentNodeObjAttach.FolderFullPath = String.IsNullOrEmpty(strFolderFullPath) ? String.Empty : Constants.strApplicationStartupPath + strFolderFullPath;
                            ParentNodeObjAttach.HasThreeMode = blnHasThreeMode;
                            ParentNodeObjAttach.strCarouselModePath = strCarouselMode;
                            ParentNodeObjAttach.strDetailsModePath = strDetailsMode;
                            ParentNodeObjAttach.strThumbnailsModePath = strThumbnailsMode;
                            treeNode.Tag = ParentNodeObjAttach;
                            // Only this one node is added for the module; the break stops scanning
                            // further FirstLevelNode siblings of this TreeMannger element.
                            radMainTree.Nodes.Add(treeNode);
                            break;

                        }
                    }
                }
                
            }
            catch
            {
                // Any failure, whether a missing or malformed file, a missing Tree root or an
                // unparsable attribute, ends here with a generic localized message; nodes added
                // before the failure stay in the tree.
                SystemInfo.SysInformation(SystemInfo.MyResManager.GetString("ExceptionInfo", SystemInfo.MyCulture));
            }
            #endregion
        }
        #endregion
        //创建一个儿子节点
        #region
        /// <summary>
        /// 创建一个儿子节点
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="path"></param>
        /// <param name="_CurrentNavigationItem"></param>
        public static void CreateChildFolderNodes(RadTreeNode parentNode, string path, NavigationItem _CurrentNavigationItem)
        {
            // A node that already has children, real folders or the placeholder, is left as is, so
            // repeated calls add at most one placeholder.
            if (parentNode.Nodes.Count > 0)
            {
                return;
            }
            // Only the MyFiles and MyDownload sections get placeholders; any other navigation item
            // returns without changing the node.
            switch (_CurrentNavigationItem)
            {
                case NavigationItem.MyFiles:
                case NavigationItem.MyDownload:
                    {
                        if (!Directory.Exists(path))
                        {
                            return;
                        }
                        DirectoryInfo curfolderInfo = new DirectoryInfo(path);
                        //添加子节点
                        int nFolderCount = 0;
                        try
                        {
                            // Only the count matters here; an error while listing is treated like
                            // a folder that cannot be expanded and leaves the node unchanged.
                            nFolderCount = curfolderInfo.GetDirectories().Length;
                        }
                        catch { return; }
                        // The placeholder is added only when the folder has at least one
                        // subfolder, hidden ones included.
                        if (nFolderCount > 0)//有子文件夹则添加，否则不添加
                        {
                            //移除子节点
                            parentNode.Nodes.Clear();
                            ////创建一儿子节点，添加到父节点
                            RadTreeNode treeNode = new RadTreeNode();
                            // The empty-text child is only a placeholder that makes the node
                            // expandable; no real subfolder nodes are built here.
                            treeNode.Text = "";
                            parentNode.Nodes.Add(treeNode);
                        }
                        return;
                    }

            }
        }
        /// <summary>
        /// Null-tolerant removal of all children of one node.
        /// </summary>
        private static void ClearParNodes(RadTreeNode parentNode)
        {
            if (parentNode != null) { parentNode.Nodes.Clear(); }
        }
        #endregion
        #region
        /// <summary>
        /// 创建指定节点下的子节点
        /// </summary>
        /// <param name="_CurrentNavigationItem"></param>
        /// <param name="parentNode"></param>
        public static String CreateSelectedNodeChildNodes(NavigationItem _CurrentNavigationItem, RadTreeNode parentNode)
        {
            // Stays empty unless the navigation items map MyFiles to a different name, which is
            // then returned to the caller.
            String strModuleName = String.Empty;
            if (parentNode == null)
                return null;
            TreeNodObjAttach ParentTreeNodObjAttach = (TreeNodObjAttach)parentNode.Tag;
            // A tag without a folder path produces no children and a null result, as does an
            // unreadable folder below; in those cases blnIsFinishedLoadTreeNodes is left
            // untouched.
            if (String.IsNullOrEmpty(ParentTreeNodObjAttach.FolderFullPath))
                return null;
            DirectoryInfo curfolderInfo = new DirectoryInfo(ParentTreeNodObjAttach.FolderFullPath);
            System.IO.FileSystemInfo[] folderEntries;
            try
            {
                folderEntries = curfolderInfo.GetDirectories();
            }
            catch
            {
                folderEntries = null;
            }

            if (folderEntries == null) { return null; }
            

            if (_SysFolderManager == null)
            {
                _SysFolderManager = new SysFolderManager();
            }
            // The name table comes from a separate new SysFolderManager, not the cached one; an
            // entry MyFiles mapped to, say, Documents makes Documents the return value.
            Hashtable hashNavigationItems = (new SysFolderManager()).GetNavigationItems();
            if (hashNavigationItems.Contains("MyFiles") && (hashNavigationItems["MyFiles"].ToString() != "MyFiles"))
            {
                strModuleName = hashNavigationItems["MyFiles"].ToString();
            }
            foreach (FileSystemInfo fileInfo in folderEntries)
            {
                DirectoryInfo filderInfo = (DirectoryInfo)fileInfo;
                // Skips the application's own folder when it lies inside the listed folder; the
                // comparison is an exact ordinal match of full paths, so a different case or a
                // trailing separator in the startup path prevents the skip.
                if (Constants.strApplicationStartupPath == System.IO.Path.GetFullPath(filderInfo.FullName))
                    continue;
                //去除隐藏目录
                if (((filderInfo.Attributes & FileAttributes.Hidden)) == 0)
                {
                    // Reached only for folders without the Hidden attribute; Name keeps the folder
                    // name on disk, so lookups by name such as SetSelectedNode work even when the
                    // shown text is localized.
                    RadTreeNode childNode = new RadTreeNode();
                    childNode.Name = filderInfo.Name;
                    string strName = filderInfo.Name;
                    // System folders display a language-specific name instead of the name on disk,
                    // while the node Name stays the disk name.
                    if (_SysFolderManager.IsSysFolder(filderInfo.FullName))
                    {
                        strName = _SysFolderManager.GetSysFolderNameByLanguageCode(filderInfo.FullName,filderInfo.Name);
                    }
                    childNode.Text = strName;
                    // The attach object read from the parent's Tag gets this folder's name and
                    // path before being set as the child's Tag, so the child inherits the parent's
                    // module, assembly and view-mode settings.
                    ParentTreeNodObjAttach.NodeName = filderInfo.Name;
                    ParentTreeNodObjAttach.FolderFullPath = filderInfo.FullName;
                    childNode.Tag = ParentTreeNodObjAttach;
                    childNode.ForeColor = Color.White;
                    // AddANode also gives the child a placeholder when it has subfolders, so the
                    // tree grows one level per call.
                    AddANode(parentNode, childNode, _CurrentNavigationItem);
                }
            }
            // Set only when the listing succeeded, after all children have been added.
            SystemInfo.blnIsFinishedLoadTreeNodes = true;
            return strModuleName;
        }
        #endregion
        #region
        /// <summary>
        /// 增加一个节点
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="childNode"></param>
        /// <param name="_CurrentNavigationItem"></param>
        public static void AddANode(RadTreeNode parentNode, RadTreeNode childNode, NavigationItem _CurrentNavigationItem)
        {
            parentNode.Nodes.Add(childNode);
            TreeNodObjAttach childNodeTag = (TreeNodObjAttach)childNode.Tag;
            // Photo album children never get a placeholder; for other modules,
            // CreateChildFolderNodes adds one only in the MyFiles and MyDownload sections.
            if (childNodeTag.ModuleName != "MyAlbums")
            {
                TreeManager.CreateChildFolderNodes(childNode, childNodeTag.FolderFullPath, _CurrentNavigationItem);
            }
        }
        #endregion
        #region
        /// <summary>
        /// 移除根节点
        /// </summary>
        /// <param name="radMainTree"></param>
        public static void RemoveFirstLevelNodes(RadTreeView radMainTree)
        {
            // Keeps the fixed module roots named below but empties them, and removes every other
            // top-level node, such as ancestor folder nodes added by CreateParentNode.
            for (int i = 0; i < radMainTree.Nodes.Count; i++)
            {
                TreeNodObjAttach ParentTreeNodeObjAttach = (TreeNodObjAttach)radMainTree.Nodes[i].Tag;
                if (ParentTreeNodeObjAttach.NodeName.Equals("radNodMyFile") ||
                    ParentTreeNodeObjAttach.NodeName.Equals("radNodMyAlbums") ||
                    ParentTreeNodeObjAttach.NodeName.Equals("radNodMyPhoto") ||
                    ParentTreeNodeObjAttach.NodeName.Equals("radNodMyVideo") ||
                    ParentTreeNodeObjAttach.NodeName.Equals("radNodMyApps") ||
                    ParentTreeNodeObjAttach.NodeName.Equals("radNodMyDownload") ||
                    ParentTreeNodeObjAttach.NodeName.Equals("radNodMyurAppStore") ||
                    ParentTreeNodeObjAttach.NodeName.Equals("radNodMyPurchased")
                    )
                {
                    // Kept roots lose all their children, including folder or playlist entries
                    // added earlier.
                    radMainTree.Nodes[i].Nodes.Clear();
                    continue;
                }
                else
                {
                    // Removing shifts the later nodes down, so the index is reset instead of
                    // advancing past a node.
                    radMainTree.Nodes.Remove(radMainTree.Nodes[i]);
                    i = 0;
                }

            }
        }
        #endregion
        #region
        /// <summary>
        /// 根据名称返回根节点
        /// </summary>
        /// <param name="radMainTree"></param>
        /// <param name="name"></param>
        private static RadTreeNode GetFirstLevelNodeByName(RadTreeView radMainTree, string name)
        {
            // Linear search by the NodeName in each top-level node's tag; only the first level is
            // searched, and null means no match.
            for (int i = 0; i < radMainTree.Nodes.Count; i++)
            {
                TreeNodObjAttach ParentTreeNodeObjAttach = (TreeNodObjAttach)radMainTree.Nodes[i].Tag;
                if (ParentTreeNodeObjAttach.NodeName.Equals(name))
                {
                    return radMainTree.Nodes[i];
                }
            }
            return null;
        }
        #endregion
        #region
        /// <summary>
        /// 移除根节点下的Child nodes
        /// </summary>
        /// <param name="ParentNode"></param>
        public static void RemoveAllChildNodes(RadTreeNode ParentNode)
        {
            // Depth-first removal: a child with its own children is emptied by recursion and then
            // revisited through i--, now as a leaf, and removed. E.g. children A holding A1, and
            // B: A1 goes first, then A, then B, leaving the count at zero.
            for (int i = 0; i < ParentNode.Nodes.Count; i++)
            {
                if (ParentNode.Nodes[i].Nodes.Count > 0)
                {
                    RemoveAllChildNodes(ParentNode.Nodes[i]);
                    i--;
                }
                else
                {
                    ParentNode.Nodes.Remove(ParentNode.Nodes[i]);
                    i--;
                }
            }
        }
        #endregion
        #region
        /// <summary>
        /// 得到父节点路径
        /// </summary>
        /// <param name="path"></param>
        public static string GetParentFolderPath(string path)
        {
            String strParentPath = String.Empty;
            //上一层为module file ;
            strParentPath = Path.GetFullPath(Constants.strModuleFileFullPath.TrimEnd('\\') + "\\..\\");
            // Both paths are brought to the same form, full and ending in one backslash, so the
            // Equals test below compares like with like.
            path = path.TrimEnd('\\');
            path = path + "\\";
            path = Path.GetFullPath(path);
            strParentPath = strParentPath.TrimEnd('\\');
            strParentPath = Path.GetFullPath(strParentPath + "\\");
            if (path.Length == 0)
            {
                return strParentPath;
            }
            // Below the limit the result is one level up, e.g. D:\Box\App\A\B\ becomes
            // D:\Box\App\A\; at the limit the limit itself is returned, so repeated calls stop
            // there.
            if (!path.Equals(strParentPath))
            {
                path = path + "..\\";
                path = Path.GetFullPath(path);
                CurrentFolderPath = path;
                return path;
            }
            else
            {
                CurrentFolderPath = strParentPath;
                return strParentPath;
            }
        }
        /// <summary>
        /// 得到父节点路径
        /// </summary>
        /// <param name="radMainTree"></param>
        /// <param name="path"></param>
        public static string GetParentFolderPath(RadTreeView radMainTree, string path)
        {
            String strParentPath = String.Empty;
            // Same steps as the overload above, but the limit is the root folder of the module
            // that GetTreeNodObjAttachByPath finds for path, e.g. D:\Box\Files\ for anything under
            // Files.
            strParentPath = Path.GetFullPath(GetTreeNodObjAttachByPath(path).FolderFullPath);
            path = path.TrimEnd('\\');
            path = path + "\\";
            path = Path.GetFullPath(path);
            strParentPath = strParentPath.TrimEnd('\\');
            strParentPath = Path.GetFullPath(strParentPath + "\\");
            if (path.Length==0)
            {
                return strParentPath;
            }
            // At the module root the root itself is returned, otherwise the parent folder;
            // CurrentFolderPath is set to the result either way.
            if (!path.Equals(strParentPath))
            {
                path = path + "..\\";
                path = Path.GetFullPath(path);
                CurrentFolderPath = path;
                return path;
            }
            else
            {
                CurrentFolderPath = strParentPath;
                return strParentPath;
            }
        }
        public static TreeNodObjAttach GetTreeNodObjAttachByPath(String path)
        {
            // Module roots are siblings of the application folder: a startup path D:\Box\App gives
            // the base D:\Box\ and roots D:\Box\Files, D:\Box\Photos and so on; a null startup
            // path is treated as empty.
            String strRootPath = Constants.strApplicationStartupPath ?? "";
            strRootPath = strRootPath.TrimEnd('\\') + "\\..\\";
            strRootPath = Path.GetFullPath(strRootPath);
            String strMyFileNode = strRootPath + "Files";
            String strMyAlbumNode = strRootPath + "Photos";
            String strMyMusicNode = strRootPath + "Music";
            String strMyVideoNode = strRootPath + "Video";
            String strMyAppsNode = strRootPath + "Apps";
            path = path.TrimEnd('\\');
            path = Path.GetFullPath(path);
            TreeNodObjAttach ParentTreeNodeObjAttach = new TreeNodObjAttach();
            // Contains is an ordinal substring test, checked in this order with the first hit
            // winning; a path under none of the roots gets a new TreeNodObjAttach with none of
            // these fields set.
            if (path.Contains(strMyFileNode))
            {
                ParentTreeNodeObjAttach.NodeName = "radNodMyFile";
                ParentTreeNodeObjAttach.NodeText = "My Files";
                ParentTreeNodeObjAttach.AssemblyFullPath = "";
                ParentTreeNodeObjAttach.AssemblyName = "prinoDor.Files";
                ParentTreeNodeObjAttach.ModuleName = "MyFiles";
                // FolderFullPath keeps the .. segment unnormalized; the callers here pass it
                // through Path.GetFullPath before comparing.
                ParentTreeNodeObjAttach.FolderFullPath = Constants.strApplicationStartupPath + "\\..\\Files";
                ParentTreeNodeObjAttach.HasThreeMode = true;
                ParentTreeNodeObjAttach.strCarouselModePath = "prinoDor.Files.frmFilesViewCarousel";
                ParentTreeNodeObjAttach.strDetailsModePath = "prinoDor.Files.frmFilesViewDetails";
                ParentTreeNodeObjAttach.strThumbnailsModePath = "prinoDor.Files.frmFilesViewThumbNails";
                return ParentTreeNodeObjAttach;
            }
            if (path.Contains(strMyAlbumNode))
            {
                ParentTreeNodeObjAttach.NodeName = "radNodMyAlbums";
                ParentTreeNodeObjAttach.NodeText = "Photo Albums";
                ParentTreeNodeObjAttach.AssemblyFullPath = "";
                ParentTreeNodeObjAttach.AssemblyName = "prinoDor.Albums";
                // The module name MyAlbums is what AddANode checks to skip placeholder creation.
                ParentTreeNodeObjAttach.ModuleName = "MyAlbums";
                ParentTreeNodeObjAttach.FolderFullPath = Constants.strApplicationStartupPath + "\\..\\Photos";
                ParentTreeNodeObjAttach.HasThreeMode = true;
                ParentTreeNodeObjAttach.strCarouselModePath = "prinoDor.Albums.frmAlbumsViewCarousel";
                ParentTreeNodeObjAttach.strDetailsModePath = "prinoDor.Albums.frmAlbumsViewDetails";
                ParentTreeNodeObjAttach.strThumbnailsModePath = "prinoDor.Albums.frmAlbumsViewThumbNails";
                return ParentTreeNodeObjAttach;
            }
            if (path.Contains(strMyMusicNode))
            {
                ParentTreeNodeObjAttach.NodeName = "radNodMyMusics";
                ParentTreeNodeObjAttach.NodeText = "My Music";
                ParentTreeNodeObjAttach.AssemblyFullPath = "";
                ParentTreeNodeObjAttach.AssemblyName = "prinoDor.Music";
                ParentTreeNodeObjAttach.ModuleName = "MyMusic";
                ParentTreeNodeObjAttach.FolderFullPath = Constants.strApplicationStartupPath + "\\..\\Music";
                // Music has no carousel view, so HasThreeMode is false and the carousel form path
                // is empty.
                ParentTreeNodeObjAttach.HasThreeMode = false;
                ParentTreeNodeObjAttach.strCarouselModePath = "";
                ParentTreeNodeObjAttach.strDetailsModePath = "prinoDor.Music.frmMusicViewDetails";
                ParentTreeNodeObjAttach.strThumbnailsModePath = "prinoDor.Music.frmMusicViewThumbNails";
                return ParentTreeNodeObjAttach;
            }
            if (path.Contains(strMyVideoNode))
            {
                ParentTreeNodeObjAttach.NodeName = "radNodMyVideo";
                ParentTreeNodeObjAttach.NodeText = "My Videos";
                ParentTreeNodeObjAttach.AssemblyFullPath = "";
                ParentTreeNodeObjAttach.AssemblyName = "prinoDor.Video";
                ParentTreeNodeObjAttach.ModuleName = "MyVideo";
                ParentTreeNodeObjAttach.FolderFullPath = Constants.strApplicationStartupPath + "\\..\\Video";
                ParentTreeNodeObjAttach.HasThreeMode = true;
                ParentTreeNodeObjAttach.strCarouselModePath = "prinoDor.Video.frmVideoViewCarousel";
                ParentTreeNodeObjAttach.strDetailsModePath = "prinoDor.Video.frmVideoViewDetails";
                ParentTreeNodeObjAttach.strThumbnailsModePath = "prinoDor.Video.frmVideoViewThumbNails";
                return ParentTreeNodeObjAttach;
            }
            if (path.Contains(strMyAppsNode))
            {
                // The Apps folder maps to the purchased-apps node of the app zone module rather
                // than to a node named after the folder.
                ParentTreeNodeObjAttach.NodeName = "radNodMyPurchased";
                ParentTreeNodeObjAttach.NodeText = "Purchased";
                ParentTreeNodeObjAttach.AssemblyFullPath = "prinoDor.urAppZone.frmPurChasedViewDetails";
                ParentTreeNodeObjAttach.AssemblyName = "prinoDor.urAppZone";
                ParentTreeNodeObjAttach.ModuleName = "MyAppZone";
                ParentTreeNodeObjAttach.FolderFullPath = Constants.strApplicationStartupPath + "\\..\\Apps";
                ParentTreeNodeObjAttach.HasThreeMode = true;
                ParentTreeNodeObjAttach.strCarouselModePath = "prinoDor.urAppZone.frmAppViewCarousel";
                ParentTreeNodeObjAttach.strDetailsModePath = "prinoDor.urAppZone.frmPurChasedViewDetails";
                ParentTreeNodeObjAttach.strThumbnailsModePath = "prinoDor.urAppZone.frmAppsViewThumbNails";
                return ParentTreeNodeObjAttach;
            }
            return ParentTreeNodeObjAttach;
        }
        public static void CreateParentNode(RadTreeView radMainTree, string path)
        {
            // Adds one top-level node per ancestor folder between the module root and path,
            // top-down, with no node for path itself or for the root.
            TreeNodObjAttach ParentTreeNodeObjAttach = GetTreeNodObjAttachByPath(path);
            path = path.TrimEnd('\\');
            path = path + "\\..\\";
            path = Path.GetFullPath(path);
            string strRootPath = Path.GetFullPath(ParentTreeNodeObjAttach.FolderFullPath);
            strRootPath = strRootPath.TrimEnd('\\');
            strRootPath = Path.GetFullPath(strRootPath + "\\");

            List<string> strList = new List<string>();
            // Walks up one level at a time until the normalized module root is reached, so path
            // must lie strictly below that root for the loop to end. E.g. root D:\Box\Files\ and
            // path D:\Box\Files\A\B\C collect D:\Box\Files\A\B\ then D:\Box\Files\A\, which the
            // reversal turns into nodes A then B.
            while (!path.Equals(strRootPath))
            {
                strList.Add(path);
                path = path.TrimEnd('\\');
                path = path + "\\..\\";
                path = Path.GetFullPath(path);
            }
            strList.Reverse();
            foreach (String parentpath in strList)
            {
                RadTreeNode treeNode = new RadTreeNode();
                DirectoryInfo folderInfo = new DirectoryInfo(parentpath);
                DirectorySource source = new DirectorySource(folderInfo);
                // Each node's tag gets the attach object from GetTreeNodObjAttachByPath with that
                // ancestor's path and name written in.
                ParentTreeNodeObjAttach.FolderFullPath = source.FullName;
                ParentTreeNodeObjAttach.NodeName = source.Name;
                treeNode.Tag = ParentTreeNodeObjAttach;
                // The shown text is cut to about 70 pixels, while the tooltip keeps the full
                // folder name.
                treeNode.Text = GetStringByDispLength(radMainTree, source.Name, 70);
                treeNode.ToolTipText = source.Name;
                radMainTree.Nodes.Add(treeNode);
            }
        }
        private static String GetStringByDispLength(RadTreeView radMainTree, String NodeName, int MaxWidth)
        {
            // An empty name returns at once, before any Graphics object is created.
            if (NodeName.Length == 0) return "";
            Graphics g = radMainTree.CreateGraphics();
            System.Drawing.Font fnt = new System.Drawing.Font("Arial", 8.25F);
            char[] chr = NodeName.ToCharArray();


            // Returns the shortest prefix whose measured width in 8.25-point Arial exceeds
            // MaxWidth, followed by three dots, so the result is slightly wider than the limit; a
            // name that fits is returned whole. E.g. if Holid is the first prefix wider than 70,
            // Holiday becomes Holid....
            for (int i = 1; i <= chr.Length; i++)
            {
                char[] prefixChars = NodeName.ToCharArray(0, i);
                String strPrefix = new string(prefixChars);

                if (g.MeasureString(strPrefix, fnt).Width > MaxWidth)
                {
                    return strPrefix + "...";
                }
            }
            return NodeName;
        }
        public void CreateNewFolderAndChild(RadTreeView radMainTree, string path, bool ShowChildNodes)
        {
            // Starts from the fixed module roots with their children removed, then rebuilds the
            // ancestor chain and the current folder below them.
            RemoveFirstLevelNodes(radMainTree);
            TreeNodObjAttach ParentTreeNodeObjAttach = GetTreeNodObjAttachByPath(path);
            path = path.TrimEnd('\\');
            path = path + "\\";
            path = Path.GetFullPath(path);
            string strRootPath = Path.GetFullPath(ParentTreeNodeObjAttach.FolderFullPath);
            strRootPath = strRootPath.TrimEnd('\\');
            strRootPath = Path.GetFullPath(strRootPath + "\\");
            // At the module root nothing is added, and the last remaining top-level node becomes
            // the selected node.
            if (path.Equals(strRootPath))
            {
                //在根节点下创建节点
                radMainTree.SelectedNode = null;
                radMainTree.SelectedNode = radMainTree.Nodes[radMainTree.Nodes.Count - 1];
                return;
            }
            else
            {
                // Ancestors are added first so the current folder node lands after them at the end
                // of the top-level list.
                CreateParentNode(radMainTree, path);
            }
            RadTreeNode treeNode = new RadTreeNode();
            DirectoryInfo folderInfo = new DirectoryInfo(path);
            DirectorySource source = new DirectorySource(folderInfo);
            treeNode.Name = source.Name;
            treeNode.Text = GetStringByDispLength(radMainTree, source.Name, 70);
            ParentTreeNodeObjAttach.FolderFullPath = path;
            // Marks this node as the current folder, unlike its subfolder children below, which
            // get false.
            ParentTreeNodeObjAttach.IsNeedReturnWhenTreeNodeChanged = true;
            ParentTreeNodeObjAttach.NodeName = source.Name;
            treeNode.Tag = ParentTreeNodeObjAttach;
            treeNode.ToolTipText = source.Name;
            radMainTree.SelectedNode = treeNode;
            radMainTree.Nodes.Add(treeNode);
            if (!ShowChildNodes)
                return;
            // Subfolders come from GetDirectorySource, so an unreadable folder simply yields no
            // children; hidden ones are skipped and each remaining one becomes a child of the
            // current folder node.
            foreach (DirectorySource dsource in GetDirectorySource(path))
            {
                if (!dsource.blnHidden)
                {
                    RadTreeNode fNode = new RadTreeNode();
                    fNode.Name = dsource.Name;
                    fNode.Text = GetStringByDispLength(radMainTree, dsource.Name, 70);
                    ParentTreeNodeObjAttach.FolderFullPath = dsource.FullName;
                    ParentTreeNodeObjAttach.NodeName = dsource.Name;
                    ParentTreeNodeObjAttach.IsNeedReturnWhenTreeNodeChanged = false;
                    fNode.Tag = ParentTreeNodeObjAttach;
                    fNode.ToolTipText = dsource.Name;
                    fNode.Expand();
                    // Each subfolder node is expanded before being attached, although it has no
                    // children of its own here.
                    treeNode.Nodes.Add(fNode);
                }
            }
        }
        public static void CreateNextFolderNodes(RadTreeView radMainTree, string fullname, string name, string ModuleName)
        {
            if (radMainTree.SelectedNode == null)
            {
                return;
            }
            // Needs some node selected, but works relative to the top-level node whose NodeName
            // equals ModuleName: with that node at index k, a blank arrow node goes to k+1 and the
            // folder node to k+2.
            RadTreeNode selectedNode = TreeManager.GetCurrentModuleNodeByName(radMainTree, ModuleName);
            TreeNodObjAttach ParentTreeNodObjAttach = (TreeNodObjAttach)selectedNode.Tag;
            RadTreeNode childNode = new RadTreeNode();
            // The arrow node carries no folder path and no text, only a down-arrow image drawn at
            // the far side.
            ParentTreeNodObjAttach.FolderFullPath = "";
            childNode.Tag = ParentTreeNodObjAttach;
            childNode.Text = "";
            ParentTreeNodObjAttach.NodeText = "";
            childNode.TextAlignment = ContentAlignment.MiddleCenter;
            childNode.ImageInFill = true;
            childNode.FarImage = prinoDor.prinoDorBLL.Properties.Resource.DownArrow;
            radMainTree.Nodes.Insert(selectedNode.Index + 1, childNode);

            RadTreeNode folderNode = new RadTreeNode();
            // The folder node's tag gets the given full path and display name from the caller.
            ParentTreeNodObjAttach.FolderFullPath = fullname;
            ParentTreeNodObjAttach.NodeText = name;
            folderNode.Tag = ParentTreeNodObjAttach;
            folderNode.Text = name;
            folderNode.TextAlignment = ContentAlignment.MiddleCenter;
            radMainTree.Nodes.Insert(selectedNode.Index + 2, folderNode);
        }
        /// <summary>
        /// Matches the NodeName in each top-level tag, so callers pass a node name such as
        /// radNodMyFile rather than a module name; a null tree or no match gives null.
        /// </summary>
        public static RadTreeNode GetCurrentModuleNodeByName(RadTreeView MainTreeView, String strCurModuleName)
        {
            if (MainTreeView == null)
            {
                return null;
            }
            for (int i = 0; i < MainTreeView.Nodes.Count; i++)
            {
                TreeNodObjAttach ParentTreeNodeObjAttach = (TreeNodObjAttach)MainTreeView.Nodes[i].Tag;
                if (strCurModuleName.Equals(ParentTreeNodeObjAttach.NodeName))
                {
                    return MainTreeView.Nodes[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Wraps every direct subfolder of path in a DirectorySource; any error while listing gives
        /// an empty list instead of an exception.
        /// </summary>
        private static List<DirectorySource> GetDirectorySource(string path)
        {
            List<DirectorySource> itemSource = new List<DirectorySource>();
            FileSystemInfo[] folderEntries;
            try
            {
                DirectoryInfo curfolder = new DirectoryInfo(path);
                folderEntries = curfolder.GetDirectories();
            }
            catch (Exception)
            {
                folderEntries = new FileSystemInfo[0];
            }
            for (int i = 0; i < folderEntries.Length; i++)
            {

                FileSystemInfo entry = folderEntries[i];
                DirectorySource source = new DirectorySource(entry);
                itemSource.Add(source);
            }
            return itemSource;





        }
        //设置选中的节点
        public static RadTreeNode SetSelectedNode(RadTreeView MainTreeView, string fullname, string name)
        {
            if (MainTreeView == null)
            {
                return null;
            }
            // Find is asked to search below the first level too; folders with equal names are told
            // apart by an exact, case-sensitive match on FolderFullPath, and only the first match
            // is selected and returned.
            RadTreeNode[] nodes = MainTreeView.Nodes.Find(name, true);
            for (int i = 0; i < nodes.Length; i++)
            {
                TreeNodObjAttach ParentTreeNodeObjAttach = (TreeNodObjAttach)nodes[i].Tag;
                if (fullname.Equals(ParentTreeNodeObjAttach.FolderFullPath))
                {
                    nodes[i].Selected = true;
                    return nodes[i];
                }
            }
            return null;
        }
        //清除播放列表
        public static void ClearPlayList(RadTreeView MainTreeView)
        {
            if (MainTreeView == null)
            {
                return;
            }
            else
            {
                // Expects a top-level node named radNodMyPlayList; it is expanded and emptied so
                // LoadPlayList can refill it.
                RadTreeNode playlistnode = GetFirstLevelNodeByName(MainTreeView, "radNodMyPlayList");
                playlistnode.Expand();
                playlistnode.Nodes.Clear();

            }
        }
        //crete playlist nodes
        private static void CreatePlayListNodes(RadTreeNode parentnode, PlayListItem item)
        {
            // Playlist children take the playlist node's attach object with NodeName and
            // FolderFullPath both set to the playlist name, so SetSelectedNode with name and full
            // name equal finds a playlist by its name alone; IsBelongPlayList and PlayListIndex
            // mark it as a playlist entry.
            TreeNodObjAttach ChildTreeNodeObjAttach = (TreeNodObjAttach)parentnode.Tag;
            ChildTreeNodeObjAttach.NodeName = item.PlayListName;
            ChildTreeNodeObjAttach.FolderFullPath = item.PlayListName;
            ChildTreeNodeObjAttach.IsBelongPlayList = true;
            ChildTreeNodeObjAttach.PlayListIndex = item.PlayListIndex;
            RadTreeNode childNode = new RadTreeNode();
            childNode.Text = item.PlayListName;
            childNode.Tag = ChildTreeNodeObjAttach;
            childNode.Name = item.PlayListName;
            parentnode.Nodes.Add(childNode);

        }
        //loadplaylist
        public static void LoadPlayList(RadTreeView MainTreeView, string ModuleName)
        {
            // Clears first, so calling again replaces rather than duplicates entries; one child is
            // added per item, in the order GetPlayListEntry returns them.
            ClearPlayList(MainTreeView);
            List<PlayListItem> itemlist = PlayListManager.GetPlayListEntry();
            foreach (PlayListItem item in itemlist)
            {
                CreatePlayListNodes(GetFirstLevelNodeByName(MainTreeView, "radNodMyPlayList"), item);
            }
        }
        /// <summary>
        /// 创建所有的头节点和它的儿子节点
        /// </summary>
        /// <param name="radMainTree"></param>
        /// <param name="parXmlNode"></param>
        private void LoadChildNodes(RadTreeView radMainTree, XmlNode parXmlNode)
        {
            // Turns each child element of a container FirstLevelNode into a top-level node; only
            // the app store entry gets a further level from its own child elements, and the albums
            // node is expanded right after being added.
            if (radMainTree == null || parXmlNode == null)
                return;
            String strName = String.Empty;
            String strText = String.Empty;
            String strFolderFullPath = String.Empty;
            String strModuleName = String.Empty;
            String strAssemblyFullPath = String.Empty;
            String strAssemblyName = String.Empty;
            String strDetailsMode = String.Empty;
            String strThumbnailsMode = String.Empty;
            String strCarouselMode = String.Empty;
            bool blnHasThreeMode = false;
            RadTreeNode treeNode = null;
            foreach (XmlNode node in parXmlNode)
            {
                TreeNodObjAttach ParentNodeObjAttach = new TreeNodObjAttach();
                strName = node.Attributes["Name"] == null ? String.Empty : node.Attributes["Name"].Value;
                strText = node.Attributes["Text"] == null ? String.Empty : node.Attributes["Text"].Value;
                strFolderFullPath = node.Attributes["FolderFullPath"] == null ? String.Empty : node.Attributes["FolderFullPath"].Value;
                strModuleName = node.Attributes["ModuleName"] == null ? String.Empty : node.Attributes["ModuleName"].Value;
                strAssemblyFullPath = node.Attributes["AssemblyFullPath"] == null ? String.Empty : node.Attributes["AssemblyFullPath"].Value;
                blnHasThreeMode = node.Attributes["HasThreeMode"] != null && Boolean.Parse(node.Attributes["HasThreeMode"].Value);
                strAssemblyName = node.Attributes["AssemblyName"] == null ? String.Empty : node.Attributes["AssemblyName"].Value;
                strDetailsMode = node.Attributes["DetailsMode"] == null ? String.Empty : node.Attributes["DetailsMode"].Value;
                strThumbnailsMode = node.Attributes["ThumbnailsMode"] == null ? String.Empty : node.Attributes["ThumbnailsMode"].Value;
                strCarouselMode = node.Attributes["CarouselMode"] == null ? String.Empty : node.Attributes["CarouselMode"].Value;
                treeNode = new RadTreeNode();
                treeNode.Name = strName;
                LanguageManager.SetupText(treeNode, treeNode.Name + "_Text");
                ParentNodeObjAttach.NodeName = strName;
                // Stores the raw Text attribute, which may be empty, while the shown text comes
                // from the language resources.
                ParentNodeObjAttach.NodeText = strText;
                ParentNodeObjAttach.AssemblyFullPath = strAssemblyFullPath;
                ParentNodeObjAttach.ModuleName = strModuleName;
                ParentNodeObjAttach.FolderFullPath = String.IsNullOrEmpty(strFolderFullPath) ? String.Empty : Constants.strApplicationStartupPath + strFolderFullPath;
                ParentNodeObjAttach.AssemblyName = strAssemblyName;
                ParentNodeObjAttach.HasThreeMode = blnHasThreeMode;
                ParentNodeObjAttach.strCarouselModePath = strCarouselMode;
                ParentNodeObjAttach.strDetailsModePath = strDetailsMode;
                ParentNodeObjAttach.strThumbnailsModePath = strThumbnailsMode;
                treeNode.Tag = ParentNodeObjAttach;
                radMainTree.Nodes.Add(treeNode);
                if (strName == "radNodMyAlbums")
                {
                    treeNode.Expand();
                }
                if (strName == "radNodMyurAppStore")
                {
                    // Recursion goes through the RadTreeNode overload, which adds only the direct
                    // children of this element.
                    LoadChildNodes(treeNode, node);
                }
            }
        }
        private void LoadChildNodes(RadTreeNode parNode, XmlNode parXmlNode)
        {
            // Adds each child element as a child of parNode, one level only; elements nested below
            // those are not read.
            if (parNode == null || parXmlNode == null)
                return;
            String strName = String.Empty;
            String strText = String.Empty;
            String strFolderFullPath = String.Empty;
            String strModuleName = String.Empty;
            String strAssemblyFullPath = String.Empty;
            String strAssemblyName = String.Empty;
            String strDetailsMode = String.Empty;
            String strThumbnailsMode = String.Empty;
            String strCarouselMode = String.Empty;
            bool blnHasThreeMode = false;
            RadTreeNode treeNode = null;
            foreach (XmlNode node in parXmlNode)
            {
                TreeNodObjAttach ParentNodeObjAttach = new TreeNodObjAttach();
                strName = node.Attributes["Name"] == null ? String.Empty : node.Attributes["Name"].Value;
                strText = node.Attributes["Text"] == null ? String.Empty : node.Attributes["Text"].Value;
                strFolderFullPath = node.Attributes["FolderFullPath"] == null ? String.Empty : node.Attributes["FolderFullPath"].Value;
                strModuleName = node.Attributes["ModuleName"] == null ? String.Empty : node.Attributes["ModuleName"].Value;
                strAssemblyFullPath = node.Attributes["AssemblyFullPath"] == null ? String.Empty : node.Attributes["AssemblyFullPath"].Value;
                blnHasThreeMode = node.Attributes["HasThreeMode"] != null && Boolean.Parse(node.Attributes["HasThreeMode"].Value);
                strAssemblyName = node.Attributes["AssemblyName"] == null ? String.Empty : node.Attributes["AssemblyName"].Value;
                strDetailsMode = node.Attributes["DetailsMode"] == null ? String.Empty : node.Attributes["DetailsMode"].Value;
                strThumbnailsMode = node.Attributes["ThumbnailsMode"] == null ? String.Empty : node.Attributes["ThumbnailsMode"].Value;
                strCarouselMode = node.Attributes["CarouselMode"] == null ? String.Empty : node.Attributes["CarouselMode"].Value;
                treeNode = new RadTreeNode();
                treeNode.Name = strName;
                LanguageManager.SetupText(treeNode, treeNode.Name + "_Text");
                ParentNodeObjAttach.NodeName = strName;
                ParentNodeObjAttach.NodeText = strText;
                ParentNodeObjAttach.AssemblyFullPath = strAssemblyFullPath;
                ParentNodeObjAttach.ModuleName = strModuleName;
                ParentNodeObjAttach.FolderFullPath = String.IsNullOrEmpty(strFolderFullPath) ? String.Empty : Constants.strApplicationStartupPath + strFolderFullPath;
                ParentNodeObjAttach.AssemblyName = strAssemblyName;
                ParentNodeObjAttach.HasThreeMode = blnHasThreeMode;
                ParentNodeObjAttach.strCarouselModePath = strCarouselMode;
                ParentNodeObjAttach.strDetailsModePath = strDetailsMode;
                ParentNodeObjAttach.strThumbnailsModePath = strThumbnailsMode;
                treeNode.Tag = ParentNodeObjAttach;
                parNode.Nodes.Add(treeNode);
            }
        }
        #endregion
    }
}
