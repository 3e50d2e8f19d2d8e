using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using prinoDor.Entities;
using prinoDor.prinoDorBLL;
using prinoDor.prinoDorBLL.Manager;
using prinoDor.Utility;

namespace prinoDor
{
    /// <summary>
    /// The main window's services part, in pnlRight: the navigation bar of the navigation items XML
    /// (files dropped on an item are copied into its module folder, on Home they also become items;
    /// an item that is not "System" can be removed), the ads banner that AdsManager turns, and the
    /// session / update client (UpdateImageManager): session and banners at start, the latest dash
    /// banners and client now and then, a notice when a new client is available, usage at exit.
    /// </summary>
    public partial class frmMain
    {
        /// <summary>How often the banner turns, and how often the latest dash banners and client are asked for.</summary>
        private const int AdsInterval = 15 * 1000, LatestCheckInterval = 60 * 60 * 1000;

        private UpdateImageManager updateManager;
        private Timer adsTimer = new Timer { Interval = AdsInterval };
        private Timer latestTimer = new Timer { Interval = LatestCheckInterval };
        private Control bannerView;
        private LinkLabel lnkNewClient = new LinkLabel { Dock = DockStyle.Top, Height = 40, Visible = false };
        private ListView lvNavigation = new ListView { Dock = DockStyle.Fill, View = View.List, AllowDrop = true, MultiSelect = false, ShowItemToolTips = true };

        partial void SetupServices()
        {
            pnlRight.MinimumSize = new Size(180, 0);
            // An answer's handler keeps its connection while it waits for the banner downloads from the same
            // service; .NET lifts the limit of 2 connections a host for loopback, Mono does not.
            ServicePointManager.DefaultConnectionLimit = 16;
            // The banner downloads unpack only where the program's Resources folder exists.
            Directory.CreateDirectory(Constants.strResourcesFullPath);
            // Mono's WebBrowser renders nothing: there the banner page's URL is a link that opens it.
            if (Type.GetType("Mono.Runtime") == null)
                bannerView = new WebBrowser { ScrollBarsEnabled = false };
            else
                bannerView = new LinkLabel { AutoEllipsis = true };
            bannerView.Dock = DockStyle.Bottom;
            bannerView.Height = 120;
            bannerView.Visible = false;
            if (bannerView is LinkLabel)
                ((LinkLabel)bannerView).LinkClicked += delegate { OpenUrl(bannerView.Text); };
            lnkNewClient.LinkClicked += delegate { OpenUrl((string)lnkNewClient.Tag); };
            pnlRight.Controls.AddRange(new Control[] { lvNavigation, bannerView, lnkNewClient });

            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripItem mnuRemove = menu.Items.Add("Remove", null, delegate { RemoveNavigationItem(); });
            menu.Opening += delegate { mnuRemove.Enabled = SelectedNavigationItem() != null && SelectedNavigationItem().FunctionType != "System"; };
            lvNavigation.ContextMenuStrip = menu;
            lvNavigation.DragEnter += NavigationDragOver;
            lvNavigation.DragOver += NavigationDragOver;
            lvNavigation.DragDrop += NavigationDragDrop;
            lvNavigation.ItemActivate += delegate
            {
                NavigationItems item = SelectedNavigationItem();
                if (item != null && item.FunctionType != "System")
                    OpenUrl(item.FullPath);
                else if (item != null)
                    OpenModuleFolder(Path.Combine(Constants.strprinoDorRoot, item.StringTag));
            };
            LoadNavigationItems();

            string country = XMLHelper.ReadWhatsNew(Constants.strAppConfigPath, Constants.prinoDorCountry);
            updateManager = new UpdateImageManager(InstallId(), typeof(frmMain).Assembly.GetName().Version.ToString(),
                XMLHelper.ReadWhatsNew(Constants.strAppConfigPath, "banner_ids"), Environment.OSVersion.Platform.ToString(),
                SystemInfo.DefaultLanguage, string.IsNullOrEmpty(country) ? "unknown" : country, string.Empty);
            updateManager.MyUpdateEventHandler += NewClientAvailable;
            AdsManager.MyAdsBannerChanged += AdsBannerChanged;
            adsTimer.Tick += delegate { ShowNextBanner(); };
            latestTimer.Tick += delegate
            {
                updateManager.GetLastetDashBanner();
                updateManager.GetLastetClient();
            };
            // Answers come on pool threads and are shown through BeginInvoke, so the window's handle must exist first.
            Load += delegate
            {
                updateManager.UpdateWhatsNewImage();
                ShowNextBanner();
                adsTimer.Start();
                latestTimer.Start();
            };
        }

        partial void CloseServices()
        {
            adsTimer.Stop();
            latestTimer.Stop();
            AdsManager.MyAdsBannerChanged -= AdsBannerChanged;
            updateManager.PostUsageTrackingToServer();
        }

        /// <summary>This drive's install id: the same on every start from the same folder.</summary>
        private static string InstallId()
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Constants.strprinoDorRoot.ToLowerInvariant()))).ToString();
        }

        private void RunOnWindow(MethodInvoker action)
        {
            try
            {
                if (IsHandleCreated && !IsDisposed)
                    BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // the window is closing
            }
        }

        private static void OpenUrl(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Windows' URL opener, as the views fall back to its "Open with".
                try { Process.Start("rundll32.exe", "url.dll,FileProtocolHandler " + url); }
                catch (System.ComponentModel.Win32Exception) { SystemInfo.SysInformation(ex.Message); }
            }
        }

        /// <summary>A system navigation item: its module in the tree, as the tool bar's module button shows it, else its folder opened.</summary>
        private void OpenModuleFolder(string folder)
        {
            string node = TreeManager.GetTreeNodObjAttachByPath(folder).NodeName;
            ToolStripItem module = node == null ? null : Controls.OfType<ToolStrip>().First().Items[node];
            if (module != null)
                module.PerformClick();
            else
                OpenUrl(folder);
        }

        /// <summary>Shows the next banner page, or hides the banner area when there is none.</summary>
        private void ShowNextBanner()
        {
            string tag;
            Uri url = AdsManager.getURL(out tag);
            bannerView.Visible = url != null;
            if (url == null)
                return;
            if (bannerView is WebBrowser)
                ((WebBrowser)bannerView).Navigate(url);
            else
                bannerView.Text = url.AbsoluteUri;
        }

        /// <summary>The banners were reloaded (on any thread; also inside getURL's first call): show one of the new set.</summary>
        private void AdsBannerChanged(int count)
        {
            RunOnWindow(ShowNextBanner);
        }

        /// <summary>The update client's answer; an empty client URL means there is no newer client.</summary>
        private void NewClientAvailable(string uuid, string clientSoftId, string sessionId, string clientUrl, string fileName, string fileSize, string clientVer)
        {
            if (string.IsNullOrEmpty(clientUrl))
                return;
            long size;
            RunOnWindow(delegate
            {
                lnkNewClient.Text = string.Format("A new prinoDor ({0}) is available: {1} ({2})", clientVer, fileName,
                    long.TryParse(fileSize, out size) ? FileManager.GetFileFactSize(size) : fileSize);
                lnkNewClient.Tag = clientUrl + fileName;
                lnkNewClient.Visible = true;
            });
        }

        private void LoadNavigationItems()
        {
            lvNavigation.Items.Clear();
            if (!File.Exists(Constants.strNavigationItemFullPath))
                return;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Constants.strNavigationItemFullPath);
            foreach (XmlNode node in doc.SelectNodes("/NavigationItems/Item"))
            {
                NavigationItems item = new NavigationItems
                {
                    Index = int.Parse(node.Attributes["Index"].Value),
                    ImageIndex = int.Parse(node.Attributes["ImageIndex"].Value),
                    Name = node.Attributes["Name"].Value,
                    FullPath = node.Attributes["FullPath"].Value,
                    FunctionType = node.Attributes["FunctionType"].Value,
                    StringTag = node.Attributes["Tag"].Value,
                    ToolTip = node.Attributes["ToolTip"].Value,
                    visible = node.Attributes["Visible"].Value
                };
                if (item.visible.ToLower() == "true")
                    lvNavigation.Items.Add(new ListViewItem(item.Name) { Tag = item, ToolTipText = item.ToolTip });
            }
        }

        private NavigationItems SelectedNavigationItem()
        {
            return lvNavigation.SelectedItems.Count == 0 ? null : (NavigationItems)lvNavigation.SelectedItems[0].Tag;
        }

        private void RemoveNavigationItem()
        {
            NavigationItems item = SelectedNavigationItem();
            if (item != null && NavigationManager.DelNavigationItem(item))
                LoadNavigationItems();
        }

        /// <summary>The module folders that files dropped on an item go to, by the item's Tag (else its Name).</summary>
        private static readonly Dictionary<string, NavigationItem> navigationModules = new Dictionary<string, NavigationItem>(StringComparer.OrdinalIgnoreCase)
        {
            { "Home", NavigationItem.Home }, { "Files", NavigationItem.Files }, { "Photo", NavigationItem.Photo }, { "Photos", NavigationItem.Photo },
            { "Music", NavigationItem.Music }, { "Video", NavigationItem.Video }
        };

        private static bool TryGetModule(NavigationItems item, out NavigationItem module)
        {
            return navigationModules.TryGetValue(item.StringTag, out module) || navigationModules.TryGetValue(item.Name, out module);
        }

        private NavigationItems DropTarget(DragEventArgs e)
        {
            Point p = lvNavigation.PointToClient(new Point(e.X, e.Y));
            ListViewItem target = lvNavigation.GetItemAt(p.X, p.Y);
            NavigationItem module;
            if (target == null || !e.Data.GetDataPresent(DataFormats.FileDrop) || !TryGetModule((NavigationItems)target.Tag, out module))
                return null;
            return (NavigationItems)target.Tag;
        }

        private void NavigationDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DropTarget(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void NavigationDragDrop(object sender, DragEventArgs e)
        {
            NavigationItems target = DropTarget(e);
            NavigationItem module;
            if (target == null || !TryGetModule(target, out module))
                return;
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            ListViewManager manager = new ListViewManager(this);
            manager.DragIntoNavigationBar(files, module, Handle);
            if (module == NavigationItem.Home)
            {
                manager.DoDragInHome(files, Constants.strModuleHomeFullPath);
                LoadNavigationItems();
            }
        }
    }
}
