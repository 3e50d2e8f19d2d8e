/*
 * Hosts one module view at a time inside a panel and keeps the navigation item list in an XML
 * file, with a small theme loader beside it. ShowForm closes the previous view through its
 * DeActiveWindow method, loads the new view type from the assembly named by a tree-node
 * attachment, and embeds it in m_rpal, so m_rpal and MainTreeView must be set before it is called.
 * The static navigation methods each reload the file at Constants.strNavigationItemFullPath, read
 * or change the NavigationItems root, and save it back, so no state is kept between calls.
 * URThemeManager collects theme files in one call and registers them in a second.
 */
using System;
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
using prinoDor.Entities;
using prinoDor.Utility;

namespace prinoDor.prinoDorBLL
{
    /// <summary>
    /// prinoDor's <typeparamref name="..."> Navigation manager.</typeparamref>
    /// </summary>
    public class NavigationManager
    {
        public Telerik.WinControls.UI.RadPanel m_rpal;
        public TreeNodObjAttach ObjAttach;
        public static Form CurrentForm;

        public event OnMp3PlayerEventHandler MyMusicItemDoubleClicked;
        public event OnurAppZoneEventHandler MyurAppZoneItemDoubleClicked;    
        
        public event OnAblumnsEventHandler MyAblumnsClicked;
        public event OnAblumnsEventHandler MyAblumnsItemClicked;

        public Telerik.WinControls.UI.RadTreeView MainTreeView;
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        public NavigationManager()
        {
        }

        /// <summary>
        /// Shows the module view <paramref name="strFormType"/> of <paramref name="objAttach"/>'s assembly in m_rpal
        /// in place of the current one; the views read the tree from their Tag while they load.
        /// </summary>
        public Form ShowForm(TreeNodObjAttach objAttach, string strFormType)
        {
            if (CurrentForm != null)
            {
                // The previous view is told to deactivate by reflection, so every view shown here
                // needs a public DeActiveWindow method taking one bool; without it GetMethod
                // returns null and Invoke throws before the old view is closed.
                CurrentForm.GetType().GetMethod("DeActiveWindow").Invoke(CurrentForm, new object[] { false });
                CurrentForm.Close();
            }
            ObjAttach = objAttach;
            TreeManager.CurrentFolderPath = objAttach.FolderFullPath;
            // The type is looked up with throwOnError true, so a wrong type name throws instead of
            // giving null; the view type needs a constructor taking the attachment and a bool,
            // which here is passed false.
            CurrentForm = (Form)Activator.CreateInstance(System.Reflection.Assembly.Load(objAttach.AssemblyName).GetType(strFormType, true), objAttach, false);
            CurrentForm.Tag = MainTreeView;
            // A Form can only be added to another control's Controls collection once TopLevel is
            // false; Dock Fill then sizes it to the panel.
            CurrentForm.TopLevel = false;
            CurrentForm.Dock = DockStyle.Fill;
            CurrentForm.Opacity = 1;
            m_rpal.Controls.Add(CurrentForm);
            CurrentForm.Show();
            return CurrentForm;
        }



        public static int GetItemCount()
        {
            string PathFileName = Constants.strNavigationItemFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver the loader fetches no external resources, such as a referenced DTD,
            // while reading the file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/NavigationItems");
            // Only children of the NavigationItems root that carry at least one attribute are
            // counted, so comments, text and bare elements are skipped.
            int itemCount = 0;
            foreach (XmlNode childNode in root)
            {
                if ((childNode.Attributes != null) && (childNode.Attributes.Count != 0))
                {
                    itemCount++;
                }
            }
            return itemCount;
        }

        public static void AddNavigationItem(NavigationItems Item)
        {
            string PathFileName = Constants.strNavigationItemFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/NavigationItems");
            // The new Item element gets every field as an attribute and is saved at once; there is
            // no duplicate check, and a failing save throws to the caller.
            XmlElement newNode = xmlDoc.CreateElement("Item");
            newNode.SetAttribute("Index", Item.Index.ToString());
            newNode.SetAttribute("Name", Item.Name);
            newNode.SetAttribute("FullPath", Item.FullPath);
            newNode.SetAttribute("FunctionType", Item.FunctionType);
            newNode.SetAttribute("ImageIndex", Convert.ToString(Item.ImageIndex));
            newNode.SetAttribute("Tag", Item.StringTag);
            newNode.SetAttribute("ToolTip", Item.ToolTip);
            newNode.SetAttribute("Visible", Item.visible);
            root.AppendChild(newNode);
            xmlDoc.Save(PathFileName);
        }

        public static bool DelNavigationItem(NavigationItems Item)
        {
            string PathFileName = Constants.strNavigationItemFullPath.Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(PathFileName);
            XmlNode root = xmlDoc.DocumentElement.SelectSingleNode("/NavigationItems");
            foreach (XmlNode childNode in root)
            {
                // An entry matches only when name, full path and index all equal the item's and
                // its FunctionType is not System, so System entries are never removed here; the
                // index is compared as text, so a stored 03 does not match 3.
                if ((childNode.Attributes.Count != 0) && (childNode.Attributes["Name"].Value == Item.Name) && (childNode.Attributes["FunctionType"].Value != "System") && (childNode.Attributes["FullPath"].Value == Item.FullPath))
                {
                    if (childNode.Attributes["Index"].Value == Item.Index.ToString())
                    {
                        childNode.ParentNode.RemoveChild(childNode);
                        break;
                    }
                }
            }
            // True means the save worked, not that an entry was found and removed; a save error is
            // caught and returned as false.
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
    }

    /// <summary>
    /// Theme manager for PrinoDorUI(Telerik)
    /// </summary>
    public class URThemeManager
    {
        /// <summary>
        /// Filled by LoadThemeSource and handed to the theme manager only by AddThemesSource, so
        /// the two must be called in that order; calling LoadThemeSource twice adds every source
        /// twice.
        /// </summary>
        private List<Telerik.WinControls.ThemeSource> ThemeSourceList = new List<Telerik.WinControls.ThemeSource>();
        private Telerik.WinControls.RadThemeManager tm = new Telerik.WinControls.RadThemeManager();

        public URThemeManager()
        {           
        }

        // Loads Theme source files into ThemeSourceList
        public void LoadThemeSource()
        {
            Telerik.WinControls.ThemeSource tsbutton = new Telerik.WinControls.ThemeSource();
            // The file names are appended to the config path with no separator, so that path has
            // to end in one for the themes to be found inside it.
            tsbutton.ThemeLocation = Constants.strConfigFullPath + "Button.xml";

            Telerik.WinControls.ThemeSource tstool = new Telerik.WinControls.ThemeSource();
            tstool.ThemeLocation = Constants.strConfigFullPath + "ToolMenu.xml";

            Telerik.WinControls.ThemeSource tscombolist = new Telerik.WinControls.ThemeSource();
            tscombolist.ThemeLocation = Constants.strConfigFullPath + "ComboList.xml";

            Telerik.WinControls.ThemeSource tstreeview = new Telerik.WinControls.ThemeSource();
            tstreeview.ThemeLocation = Constants.strConfigFullPath + "TreeView.xml";

            Telerik.WinControls.ThemeSource tsgridview = new Telerik.WinControls.ThemeSource();
            tsgridview.ThemeLocation = Constants.strConfigFullPath + "GridView.xml"; 
            
            Telerik.WinControls.ThemeSource tsbuttonml = new Telerik.WinControls.ThemeSource();
            tsbuttonml.ThemeLocation = Constants.strConfigFullPath + "ButtonMusicLibrary.xml"; 

            ThemeSourceList.Add(tsbuttonml);
            ThemeSourceList.Add(tsgridview);
            ThemeSourceList.Add(tscombolist);
            ThemeSourceList.Add(tstool);
            ThemeSourceList.Add(tstreeview);
            ThemeSourceList.Add(tsbutton);
        }

        // Add Theme Source for DLL assembly( installed app)
        public void AddThemesSource()
        {
            Telerik.WinControls.ThemeSource[] arrTsList = ThemeSourceList.ToArray();
            tm.LoadedThemes.AddRange(arrTsList);
        }
    }
}
