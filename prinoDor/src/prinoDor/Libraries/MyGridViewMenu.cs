/*
 * Builds one context menu that the views share. Every item is created hidden in the field
 * initializers, the constructor only arranges them, and the component's container owns the menu's
 * lifetime.
 */
using System.ComponentModel;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace prinoDor.Libraries
{
    /// <summary>
    /// The views' context menu. Every item starts Collapsed: each view makes visible the items it
    /// uses, sets their texts and handles their Click. The Arrange By item holds the sort items.
    /// </summary>
    public class MyGridViewMenu : Component
    {
        public RadContextMenu radGridViewMenu = new RadContextMenu();
        /// <summary>
        /// Its five sort items become its submenu in the constructor.
        /// </summary>
        public RadMenuItem radMenuArrangeBy = NewItem("Arrange By");
        public RadMenuItem radMenuArrangeByName = NewItem("Name");
        public RadMenuItem radMenuArrangeByDateModified = NewItem("Date Modified");
        public RadMenuItem radMenuArrangeBySize = NewItem("Size");
        public RadMenuItem radMenuArrangeByType = NewItem("Type");
        public RadMenuItem radMenuArrangeGenre = NewItem("Genre");
        public RadMenuItem radMenuNewFolder = NewItem("New Folder");
        public RadMenuItem radMenuRename = NewItem("Rename");
        public RadMenuItem radMenuDelete = NewItem("Delete");
        public RadMenuItem radMenuCut = NewItem("Cut");
        public RadMenuItem radMenuCopy = NewItem("Copy");
        public RadMenuItem radMenuPaste = NewItem("Paste");
        public RadMenuItem radMenuMove = NewItem("Move");
        public RadMenuItem radMenuRefresh = NewItem("Refresh");

        public MyGridViewMenu(IContainer container)
        {
            // Registering with the container means that disposing the container calls
            // Dispose(true) here, which frees the context menu.
            container.Add(this);
            radMenuArrangeBy.Items.AddRange(new RadItem[] { radMenuArrangeByName, radMenuArrangeByDateModified, radMenuArrangeBySize, radMenuArrangeByType, radMenuArrangeGenre });
            // The array order is the order in which the items appear in the menu.
            radGridViewMenu.Items.AddRange(new RadItem[] { radMenuNewFolder, radMenuArrangeBy, radMenuCut, radMenuCopy, radMenuPaste, radMenuMove, radMenuRename, radMenuDelete, radMenuRefresh });
        }

        public string ThemeName
        {
            // The theme is read from and set on the context menu itself.
            get { return radGridViewMenu.ThemeName; }
            set { radGridViewMenu.ThemeName = value; }
        }

        private static RadMenuItem NewItem(string text)
        {
            RadMenuItem item = new RadMenuItem(text);
            // A Collapsed item takes no space until a view makes it visible.
            item.Visibility = ElementVisibility.Collapsed;
            return item;
        }

        protected override void Dispose(bool disposing)
        {
            // The menu is disposed only on the managed path, so a finalizer call touches no other
            // object.
            if (disposing)
                radGridViewMenu.Dispose();
            base.Dispose(disposing);
        }
    }
}
