using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using prinoDor.Entities;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using prinoDorBLL;
using Telerik.WinControls.UI;

namespace prinoDor
{
    /// <summary>
    /// The main window: the module tree (TreeManager), the selected node's module view (hosted by
    /// NavigationManager), a tool bar with the modules, back / forward, the details / thumbnails
    /// switch, the search box and the playlists, and file watchers on the module folders feeding
    /// the open view.
    /// </summary>
    public partial class frmMain : Form
    {
        internal RadTreeView MainTree = new RadTreeView();
        internal Panel pnlBottom = new Panel(), pnlRight = new Panel();
        private NavigationManager navigation = new NavigationManager();
        private ToolStripButton btnThumbnails = new ToolStripButton("Thumbnails") { CheckOnClick = true };
        private ToolStripComboBox cboSearch = new ToolStripComboBox();
        private List<FileWatcherManager> watchers = new List<FileWatcherManager>();
        private RadTreeNode openNode;

        partial void SetupPlayer();
        partial void OnViewOpened(Form view);
        partial void OnViewClosing(Form view);
        partial void SetupServices();
        partial void CloseServices();

        internal Form CurrentView { get { return NavigationManager.CurrentForm; } }
        internal TreeNodObjAttach CurrentAttach { get { return navigation.ObjAttach; } }

        public frmMain()
        {
            Text = "prinoDor";
            Size = new Size(1200, 760);
            navigation.MainTreeView = MainTree;
            navigation.m_rpal = new RadPanel { Dock = DockStyle.Fill };
            MainTree.Dock = DockStyle.Left;
            MainTree.Width = 220;
            // TreeManager draws folder nodes in white, for a dark tree.
            MainTree.BackColor = Color.FromArgb(45, 45, 48);
            MainTree.ForeColor = Color.White;
            pnlRight.Dock = DockStyle.Right;
            pnlBottom.Dock = DockStyle.Bottom;
            pnlRight.Width = 330;
            pnlBottom.Height = 70;
            ToolStrip bar = new ToolStrip();
            // TreeManager.SetupMenu fills the tree with one module of the tree XML, clearing it first:
            // a button per module (named after its node) switches the tree to that module.
            XmlDocument doc = new XmlDocument();
            doc.Load(Constants.strTreeManagerFullPath);
            foreach (XmlNode module in doc.SelectNodes("/Tree/TreeMannger/FirstLevelNode"))
            {
                string name = module.Attributes["Name"].Value;
                bar.Items.Add(SystemInfo.MyResManager.GetString(name + "_Text", SystemInfo.MyCulture) ?? name, null, delegate { ShowModule(name); }).Name = name;
            }
            Load += delegate { bar.Items[0].PerformClick(); };
            bar.Items.Add(new ToolStripSeparator());
            bar.Items.Add("Back", null, delegate { Call(CurrentView, "GoBack"); });
            bar.Items.Add("Forward", null, delegate { Call(CurrentView, "GoForward"); });
            bar.Items.Add(btnThumbnails);
            bar.Items.Add(cboSearch);
            bar.Items.Add("Search", null, Search);
            bar.Items.Add("New playlist", null, delegate { NewPlaylist("radMenuNewFolder_Click"); });
            bar.Items.Add("New playlist from selection", null, delegate { NewPlaylist("radMenuNewFolderFromSelection_Click"); });
            bar.Items.Add("Rename playlist", null, RenamePlaylist);
            bar.Items.Add("Delete playlist", null, DeletePlaylist);
            Controls.AddRange(new Control[] { navigation.m_rpal, MainTree, pnlRight, pnlBottom, bar });
            btnThumbnails.Click += OpenNode;
            cboSearch.KeyDown += delegate (object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) Search(sender, e); };
            MainTree.SelectedNodeChanged += MainTree_SelectedNodeChanged;

            foreach (string folder in new string[] { Constants.strModuleMusicFullPath, Constants.strModuleAlbumFullPath, Constants.strModuleVideoFullPath })
            {
                FileWatcherManager watcher = new FileWatcherManager();
                watcher.OnFileChanged += OnFileChanged;
                watcher.FilesListener(folder);
                watchers.Add(watcher);
            }
            FormClosing += delegate { CloseServices(); };
            FormClosed += delegate { foreach (FileWatcherManager watcher in watchers) watcher.CancelListener(); };
            SetupPlayer();
            SetupServices();
        }

        private void ShowModule(string strModuleName)
        {
            new TreeManager().SetupMenu(MainTree, strModuleName);
            if (MainTree.Nodes.Count > 0)
                MainTree.SelectedNode = MainTree.Nodes[0];
        }

        private void MainTree_SelectedNodeChanged(object sender, RadTreeViewEventArgs e)
        {
            TreeNodObjAttach attach = (TreeNodObjAttach)e.Node.Tag;
            if (!attach.IsBelongPlayList && !string.IsNullOrEmpty(attach.FolderFullPath))
            {
                // A folder node gets its sub-folders as child nodes: a double-click on a folder in a view selects them.
                e.Node.Nodes.Clear();
                TreeManager.CreateSelectedNodeChildNodes(NavigationItem.SUBCHILDNODE, e.Node);
            }
            // The view opens once this event is over: the view that selected the node may still be in its own handler.
            BeginInvoke(new EventHandler(OpenNode), e.Node, EventArgs.Empty);
        }

        /// <summary>Opens the selected node's view; the details / thumbnails switch reopens the same node in the other view type.</summary>
        private void OpenNode(object sender, EventArgs e)
        {
            RadTreeNode node = MainTree.SelectedNode;
            if (node == null || node == openNode && sender != btnThumbnails)
                return;
            TreeNodObjAttach attach = (TreeNodObjAttach)node.Tag;
            string formType = btnThumbnails.Checked ? attach.strThumbnailsModePath : attach.strDetailsModePath;
            if (string.IsNullOrEmpty(formType))
                return;
            openNode = node;
            removedFolder = null;
            if (CurrentView != null)
                OnViewClosing(CurrentView);
            Form view = navigation.ShowForm(attach, formType);
            // The albums and video views go back and forward through a static HistoryManager of their
            // details view (frmAlbumsViewDetails.uAlbumsHistoryManager, frmVideoViewDetails.uVideoHistoryManager).
            foreach (FieldInfo field in view.GetType().Assembly.GetType(attach.strDetailsModePath).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.FieldType != typeof(HistoryManager))
                    continue;
                if (field.GetValue(null) == null)
                    field.SetValue(null, new HistoryManager());
                ((HistoryManager)field.GetValue(null)).Goto(Path.GetFullPath(attach.FolderFullPath));
            }
            OnViewOpened(view);
        }

        private void Search(object sender, EventArgs e)
        {
            Call(CurrentView, "SearchFiles", CurrentAttach.FolderFullPath, cboSearch.Text.Trim());
        }

        private void NewPlaylist(string strMenuHandler)
        {
            if (CurrentAttach.AssemblyName == "prinoDor.Music")
                Call(CurrentView, strMenuHandler, this, EventArgs.Empty);
        }

        private void RenamePlaylist(object sender, EventArgs e)
        {
            PlayListItem playList = SelectedPlayList();
            if (playList == null)
                return;
            Form dialog = new Form { Text = "Rename playlist", ClientSize = new Size(300, 50), StartPosition = FormStartPosition.CenterParent };
            TextBox txtName = new TextBox { Text = playList.PlayListName, Dock = DockStyle.Top };
            Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            dialog.Controls.AddRange(new Control[] { txtName, btnOk });
            dialog.AcceptButton = btnOk;
            string name = dialog.ShowDialog(this) == DialogResult.OK ? txtName.Text.Trim() : "";
            if (name.Length > 0 && PlayListManager.RenamePlayList(playList, name))
            {
                TreeManager.LoadPlayList(MainTree, "radNodMyPlayList");
                TreeManager.SetSelectedNode(MainTree, name, name);
            }
        }

        private void DeletePlaylist(object sender, EventArgs e)
        {
            PlayListItem playList = SelectedPlayList();
            if (playList != null && PlayListManager.DelPlayList(playList))
            {
                TreeManager.LoadPlayList(MainTree, "radNodMyPlayList");
                TreeManager.GetCurrentModuleNodeByName(MainTree, "radNodMyPlayList").Selected = true;
            }
        }

        /// <summary>The playlist of the selected tree node, null when that is no playlist.</summary>
        private PlayListItem SelectedPlayList()
        {
            if (MainTree.SelectedNode == null || !((TreeNodObjAttach)MainTree.SelectedNode.Tag).IsBelongPlayList)
                return null;
            TreeNodObjAttach attach = (TreeNodObjAttach)MainTree.SelectedNode.Tag;
            return new PlayListItem { PlayListName = attach.FolderFullPath, PlayListIndex = attach.PlayListIndex };
        }

        /// <summary>Folder of the last row a deletion took from the open view: Mono reports a rename as a deletion and a creation.</summary>
        private string removedFolder;

        /// <summary>
        /// A change in a module folder, on the watcher's thread (the views' methods marshal to the UI
        /// thread themselves): a file or folder created in the open folder, or in a folder the view shows
        /// rows of, is added unless the view added it itself (copy, paste, new folder), which is checked on
        /// the UI thread after the view's own handler; deleted and renamed ones are looked up by the view.
        /// </summary>
        private void OnFileChanged(FileOperationType OperationType, string strFullPath, string strOldFullPath)
        {
            Form view = CurrentView;
            string key = Path.GetFullPath(strFullPath).TrimEnd('\\'), folder = Path.GetDirectoryName(key);
            if (OperationType == FileOperationType.Created && view != null)
            {
                FileManager.Waiting(strFullPath);
                view.Invoke((MethodInvoker)delegate
                {
                    List<string> rows = Rows(view);
                    string open = Path.GetFullPath(CurrentAttach.FolderFullPath).TrimEnd('\\');
                    // My Music and My Photos list the files of every sub-folder of the open folder as well.
                    if (!rows.Contains(key) && (folder == open || folder == removedFolder || rows.Exists(row => Path.GetDirectoryName(row) == folder)
                        || (CurrentAttach.ModuleName == "MyMusic" || CurrentAttach.ModuleName == "MyPhotos") && folder.StartsWith(open + Path.DirectorySeparatorChar)))
                        Call(view, "AddNewItem", strFullPath);
                });
            }
            else if (OperationType == FileOperationType.Deleted && view != null)
                view.Invoke((MethodInvoker)delegate
                {
                    if (Rows(view).Contains(key))
                        removedFolder = folder;
                    Call(view, "RemoveDeletedItems", strFullPath);
                });
            else if (OperationType == FileOperationType.Renamed)
                Call(view, "RefreshFileRename", strOldFullPath, strFullPath);
        }

        /// <summary>The full paths of the rows <paramref name="view"/> shows, from the tables the views keep in SystemInfo.</summary>
        private static List<string> Rows(Form view)
        {
            return SystemInfo.htTableListViewItem.Cast<DictionaryEntry>().Concat(SystemInfo.htTableTreeListViewItem.Cast<DictionaryEntry>())
                .Where(row => ((ListViewItem)row.Value).ListView != null && ((ListViewItem)row.Value).ListView.FindForm() == view).Select(row => (string)row.Key).ToList();
        }

        /// <summary>Calls the view's public method <paramref name="method"/> if its type has one (the module views share no interface).</summary>
        private static void Call(Form view, string method, params object[] args)
        {
            MethodInfo info = view == null ? null : view.GetType().GetMethod(method);
            if (info != null)
                info.Invoke(view, args);
        }
    }
}
