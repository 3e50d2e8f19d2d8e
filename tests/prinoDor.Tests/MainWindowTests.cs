/*
 * Tests the main window by driving its tool bar, tree, navigation bar and module views through
 * reflection and WinForms calls. The static constructor lays out a music, album and video folder
 * with a file in each, once for the whole class. Bar finds the tool bar by its Back button, and
 * Click and Search press items on it. Open picks the module button whose tree holds a node, then
 * selects that node. At and Opened compare the selected node's attach with the window's current
 * attach and view. Rows walks the current view's controls and collects the items of every
 * ListView, and Listed reads their texts. WithOpener puts a logging xdg-open first on PATH.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using prinoDor.Entities;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using Telerik.WinControls.UI;
using Xunit;
using static prinoDor.Tests.TestHelper;

namespace prinoDor.Tests
{
    /// <summary>
    /// The main window as Program.Main creates it (SystemInfo.Init, then new frmMain), shown under Xvfb on
    /// folders laid out under testdrive/ (MainWindow* names, so other tests' files do not matter), driven
    /// through its tool bar, its tree and the module views it loads.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// The MainWindow names mark the folders this class reads, so other tests' files in the
        /// same module folders do not change its results.
        /// </summary>
        static readonly string Music = Path.Combine(Constants.strModuleMusicFullPath, "MainWindow");
        /// <summary>
        /// The album name contains a space, so it is used as one path segment, as in the
        /// "MainWindow Album" row checked below.
        /// </summary>
        static readonly string Album = Path.Combine(Constants.strModuleAlbumFullPath, "MainWindow Album");
        static readonly string Video = Path.Combine(Constants.strModuleVideoFullPath, "MainWindow");

        /// <summary>
        /// This runs once before the class is first used. The files are left in place after the
        /// tests.
        /// </summary>
        static MainWindowTests()
        {
            Directory.CreateDirectory(Music);
            Directory.CreateDirectory(Album);
            Directory.CreateDirectory(Path.Combine(Video, "Sub"));
            File.WriteAllBytes(Path.Combine(Music, "mw song.mp3"), Mp3());
            Picture(Path.Combine(Album, "mw pic.png"));
            File.WriteAllBytes(Path.Combine(Video, "mw clip.avi"), new byte[100]);
        }

        [Fact]
        public void A_node_selected_opens_its_view_listing_the_folder()
        {
            // Each entry maps a view type to the start of a row it must show. StartsWith lets "mw
            // song" match however the music view writes the row.
            Dictionary<string, string> listed = new Dictionary<string, string> {
                { "prinoDor.Music.frmMusicViewDetails", "mw song" }, { "prinoDor.Albums.frmAlbumsViewDetails", "MainWindow Album" },
                { "prinoDor.Albums.frmPhotosViewDetails", "mw pic" }, { "prinoDor.Video.frmVideoViewDetails", "MainWindow" } };
            List<string> opened = new List<string>();
            OnMainWindow(form =>
            {
                foreach (string module in Modules())
                {
                    Bar(form).Items[module].PerformClick();
                    // Nodes whose attach has no details view are skipped.
                    foreach (RadTreeNode node in form.MainTree.Nodes.Cast<RadTreeNode>().Where(n => ((TreeNodObjAttach)n.Tag).strDetailsModePath != ""))
                    {
                        node.Selected = true;
                        string type = ((TreeNodObjAttach)node.Tag).strDetailsModePath;
                        // A view type with no entry in `listed` only has to open; one with an
                        // entry must also show its row.
                        WaitFor(() => Opened(form, type) && (!listed.ContainsKey(type) || Listed(form).Any(t => t.StartsWith(listed[type]))));
                        opened.Add(type);
                    }
                }
            });
            // Every view type in `listed` must have been opened at least once.
            Assert.Empty(listed.Keys.Except(opened));
        }

        [Fact]
        public void The_view_switch_reopens_the_node_as_thumbnails_and_back()
        {
            OnMainWindow(form =>
            {
                Open(form, "radNodMyVideo", Constants.strModuleVideoFullPath);
                // The Thumbnails button switches between the details and thumbnail views of the
                // same node, so pressing it twice returns to details.
                Click(form, "Thumbnails");
                WaitFor(() => Opened(form, "prinoDor.Video.frmVideoViewThumbNails") && Listed(form).Contains("MainWindow"));
                Click(form, "Thumbnails");
                WaitFor(() => Opened(form, "prinoDor.Video.frmVideoViewDetails") && Listed(form).Contains("MainWindow"));
            });
        }

        [Fact]
        public void Search_lists_the_matches_and_an_empty_search_the_folder_again()
        {
            OnMainWindow(form =>
            {
                Open(form, "radNodMyVideo", Constants.strModuleVideoFullPath);
                WaitFor(() => Listed(form).Contains("MainWindow"));
                // The upper-case keyword still finds "mw clip.avi", and the folder row is replaced
                // by the search results.
                Search(form, "MW CLIP");
                WaitFor(() => Listed(form).Contains("mw clip.avi") && !Listed(form).Contains("MainWindow"));
                // An empty search lists the folder again.
                Search(form, "");
                WaitFor(() => Listed(form).Contains("MainWindow") && !Listed(form).Contains("mw clip.avi"));
            });
        }

        [Fact]
        public void Back_and_forward_follow_the_folders_opened_by_a_double_click_in_the_view()
        {
            OnMainWindow(form =>
            {
                // Each row gives the node, the module folder and the sub-folder to open from it.
                foreach (string[] module in new[] { new[] { "radNodMyAlbums", Constants.strModuleAlbumFullPath, Album }, new[] { "radNodMyVideo", Constants.strModuleVideoFullPath, Video } })
                {
                    Open(form, module[0], module[1]);
                    // Opening the sub-folder from the view adds it to the history after the module
                    // folder, so Back returns to the module folder.
                    DoubleClick(form, module[2]);
                    WaitFor(() => At(form, module[2]));
                    Click(form, "Back");
                    WaitFor(() => At(form, module[1]));
                    Click(form, "Forward");
                    WaitFor(() => At(form, module[2]));
                }
                // After the loop the view is at Video, so Sub is opened from there and Back leads
                // back to Video.
                DoubleClick(form, Path.Combine(Video, "Sub"));
                WaitFor(() => At(form, Path.Combine(Video, "Sub")));
                Click(form, "Back");
                WaitFor(() => At(form, Video));
            });
        }

        [Fact]
        public void New_rename_and_delete_playlist_change_the_library_and_the_tree()
        {
            OnMainWindow(form =>
            {
                Bar(form).Items[Modules().First(m => m.Contains("Music"))].PerformClick();
                WaitFor(() => Opened(form, "prinoDor.Music.frmMusicViewDetails"));
                Click(form, "New playlist");
                WaitFor(() => Opened(form, "prinoDor.Music.frmPlaylistViewDetails"));
                // The new playlist's node is selected. Its attach marks it as a playlist and holds
                // the playlist name in FolderFullPath.
                TreeNodObjAttach created = (TreeNodObjAttach)form.MainTree.SelectedNode.Tag;
                Assert.True(created.IsBelongPlayList);
                Assert.Contains(created.FolderFullPath, PlayLists());

                // The name includes the playlist index, so it differs from names used by earlier
                // runs.
                string name = "MainWindow list " + created.PlayListIndex;
                // The delegate is queued before the click, so it runs while the rename dialog is
                // open. It takes the last open form as the dialog, fills its only text box and
                // presses its only button.
                form.BeginInvoke((MethodInvoker)delegate
                {
                    Form dialog = Application.OpenForms.Cast<Form>().Last();
                    dialog.Controls.OfType<TextBox>().Single().Text = name;
                    dialog.Controls.OfType<Button>().Single().PerformClick();
                });
                Click(form, "Rename playlist");
                Assert.Contains(name, PlayLists());
                Assert.DoesNotContain(created.FolderFullPath, PlayLists());
                // The view is reopened for the renamed playlist, whose attach now carries the new
                // name.
                WaitFor(() => Opened(form, "prinoDor.Music.frmPlaylistViewDetails") && form.CurrentAttach.FolderFullPath == name);

                Click(form, "Delete playlist");
                Assert.DoesNotContain(name, PlayLists());
                // searchAllChildren is true, so the node is looked for at every depth.
                Assert.Empty(form.MainTree.Nodes.Find(name, true));
            });
        }

        [Fact]
        public void A_file_created_renamed_or_deleted_outside_shows_in_the_open_view()
        {
            OnMainWindow(form =>
            {
                Open(form, "radNodMyVideo", Constants.strModuleVideoFullPath);
                DoubleClick(form, Video);
                WaitFor(() => At(form, Video) && Listed(form).Contains("mw clip.avi"));
                // The new-folder names come from the table loaded at startup: the base name, then
                // the base name with 1 and with 2.
                string created = Path.Combine(Video, "mw new.avi"), renamed = Path.Combine(Video, "mw renamed.avi"), folder = (string)SystemInfo.htNewFolderName["NewFolder"];
                List<string> made = new[] { folder, folder + "1", folder + "2" }.Select(n => Path.Combine(Video, n)).ToList();
                // Folders left from an earlier run are removed first, so the three creations get
                // exactly these names.
                made.Where(Directory.Exists).ToList().ForEach(d => Directory.Delete(d));
                File.Delete(renamed);
                try
                {
                    // New Folder in the view: the watcher's event for the folder adds no second row.
                    made.ForEach(d => form.CurrentView.GetType().GetMethod("radMenuNewFolder_Click").Invoke(form.CurrentView, new object[] { null, EventArgs.Empty }));
                    File.WriteAllBytes(created, new byte[10]);
                    WaitFor(() => Listed(form).Contains("mw new.avi"));
                    File.Move(created, renamed);
                    WaitFor(() => Listed(form).Contains("mw renamed.avi") && !Listed(form).Contains("mw new.avi"));
                    File.Delete(renamed);
                    WaitFor(() => !Listed(form).Contains("mw renamed.avi"));
                    // Assert.Single with a value checks that exactly one item equals it.
                    Assert.Single(Listed(form), "mw clip.avi");
                    made.ForEach(d => Assert.Single(Listed(form), Path.GetFileName(d)));
                }
                finally { made.Where(Directory.Exists).ToList().ForEach(d => Directory.Delete(d)); }
                // Deleted outside, the folders leave the view before another view opens.
                WaitFor(() => !made.Exists(d => Listed(form).Contains(Path.GetFileName(d))));

                // My Photos lists the pictures below its folder: one renamed in an album keeps its row.
                Open(form, "radNodMyPhoto", Constants.strModuleAlbumFullPath);
                WaitFor(() => Listed(form).Contains("mw pic.png"));
                // The move is a rename inside an album, below the folder that My Photos lists.
                File.Move(Path.Combine(Album, "mw pic.png"), Path.Combine(Album, "mw moved.png"));
                try { WaitFor(() => Listed(form).Contains("mw moved.png") && !Listed(form).Contains("mw pic.png")); }
                finally { File.Move(Path.Combine(Album, "mw moved.png"), Path.Combine(Album, "mw pic.png")); }
                // A picture made in a new sub-folder, which has no rows yet, is listed once.
                string trip = Path.Combine(Constants.strModuleAlbumFullPath, "MainWindow Trip");
                Directory.CreateDirectory(trip);
                Thread.Sleep(1000); // Mono's watcher watches a new folder only once it has reported it
                try
                {
                    Picture(Path.Combine(trip, "mw trip.png"));
                    WaitFor(() => Listed(form).Contains("mw trip.png"));
                    // The new folder had no rows before, and the picture still shows once.
                    Assert.Single(Listed(form), "mw trip.png");
                }
                finally { Directory.Delete(trip, true); }
            });
        }

        [Fact]
        public void A_double_click_on_a_picture_hands_it_to_the_desktop_opener()
        {
            string picture = Path.Combine(Album, "mw pic.png");
            // The opener log is read through `opened`, which returns one line for each call of
            // xdg-open.
            WithOpener(opened => OnMainWindow(form =>
            {
                Open(form, "radNodMyAlbums", Constants.strModuleAlbumFullPath);
                DoubleClick(form, Album);
                WaitFor(() => At(form, Album));
                DoubleClick(form, picture);
                WaitFor(() => opened().Contains(picture));

                // My Photos: a double-click on the picture's row, in details and then thumbnails.
                Open(form, "radNodMyPhoto", Constants.strModuleAlbumFullPath);
                // Each pair names a photo view and the private handler that handles its
                // double-click.
                foreach (string[] view in new[] { new[] { "frmPhotosViewDetails", "FileTreeListView_DoubleClick" }, new[] { "frmPhotosViewThumbNails", "filelistView_MouseDoubleClick" } })
                {
                    if (view[0] == "frmPhotosViewThumbNails")
                        Click(form, "Thumbnails");
                    WaitFor(() => Opened(form, "prinoDor.Albums." + view[0]) && Listed(form).Contains("mw pic.png"));
                    int count = opened().Length;
                    Rows(form).Single(i => i.Text == "mw pic.png").Selected = true;
                    // The MouseEventArgs carries a click count of 2, as a real double-click would.
                    form.CurrentView.GetType().GetMethod(view[1], BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.CurrentView, new object[] { null, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
                    // A new line must be logged, and its last line must be the picture's path.
                    WaitFor(() => opened().Length > count && opened().Last() == picture);
                }
            }));
        }

        [Fact]
        public void A_system_navigation_item_shows_its_module_and_home_opens_its_folder()
        {
            WithOpener(opened => OnMainWindow(form =>
            {
                // The navigation bar is a private field, so it is read through reflection.
                ListView bar = (ListView)typeof(frmMain).GetField("lvNavigation", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                foreach (string item in new[] { "Video", "Home" })
                {
                    bar.Items.Cast<ListViewItem>().Single(i => i.Text == item).Selected = true;
                    // OnItemActivate is protected, so it is invoked through reflection to raise
                    // ItemActivate on the selected item.
                    typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { EventArgs.Empty });
                }
                // The Video item opens the video module's view, and Home hands the home folder to
                // the opener.
                WaitFor(() => Opened(form, "prinoDor.Video.frmVideoViewDetails") && opened().Contains(Constants.strModuleHomeFullPath));
            }));
        }

        /// <summary>Runs <paramref name="test"/> from the program's folder (as the README starts it) with a logging
        /// xdg-open first on PATH; the test reads the lines it logged.</summary>
        static void WithOpener(Action<Func<string[]>> test)
        {
            // A unique folder for each call keeps the logs of separate tests apart.
            string bin = Path.Combine(Path.GetTempPath(), "opener_" + Guid.NewGuid().ToString("N")), log = Path.Combine(bin, "log");
            Directory.CreateDirectory(bin);
            // The script appends all its arguments as one line to the log.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$@\" >> '" + log + "'\n");
            // The script must be executable for the program to run it as xdg-open.
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH"), folder = Environment.CurrentDirectory;
            // Prepending the folder makes this xdg-open the first one found on PATH.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            Environment.CurrentDirectory = Constants.strApplicationStartupPath;
            // The log does not exist until the first call, so an empty array means nothing was
            // opened yet.
            try { test(() => File.Exists(log) ? File.ReadAllLines(log) : new string[0]); }
            finally
            {
                // PATH and the working folder are restored even if the test fails.
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.CurrentDirectory = folder;
                Directory.Delete(bin, true);
            }
        }

        [Fact]
        public void A_second_start_is_refused_while_one_runs()
        {
            // This process holds the program's instance lock (or another running prinoDor does).
            OneInstanceManager.CheckDuplicateInstance("prinoDor");
            // The start runs on a background STA thread, so a start that does not return cannot
            // keep the test process alive.
            Thread start = new Thread(() => typeof(frmMain).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true };
            start.SetApartmentState(ApartmentState.STA);
            start.Start();
            // Join returns true only if Program.Main returned within 20 seconds instead of opening
            // a window.
            Assert.True(start.Join(TimeSpan.FromSeconds(20)), "Program.Main went on to open a main window");
        }

        static List<string> PlayLists()
        {
            return PlayListManager.GetPlayListEntry().Select(p => p.PlayListName).ToList();
        }

        static ToolStrip Bar(frmMain form)
        {
            // The tool bar is recognised by its Back item, among the window's ToolStrips.
            return form.Controls.OfType<ToolStrip>().First(s => s.Items.Cast<ToolStripItem>().Any(i => i.Text == "Back"));
        }

        static void Click(frmMain form, string text)
        {
            Bar(form).Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
        }

        static void Search(frmMain form, string keyword)
        {
            // The keyword goes into the tool bar's only combo box before Search is pressed.
            Bar(form).Items.OfType<ToolStripComboBox>().Single().Text = keyword;
            Click(form, "Search");
        }

        /// <summary>Switches the tree to the module holding <paramref name="node"/> and waits until its view shows <paramref name="folder"/>.</summary>
        static void Open(frmMain form, string node, string folder)
        {
            // The module button is the one named after the node, or the one whose tree XML holds
            // the node.
            Bar(form).Items[Modules().First(m => m == node || TreeHolds(m, node))].PerformClick();
            // Find with false searches only the top-level nodes, where a module's nodes sit once
            // its button is pressed.
            form.MainTree.Nodes.Find(node, false).Single().Selected = true;
            WaitFor(() => At(form, folder));
        }

        static bool TreeHolds(string module, string node)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Constants.strTreeManagerFullPath);
            // The XPath matches a FirstLevelNode named after the module that has a descendant at
            // any depth with the node's name.
            return doc.SelectSingleNode("/Tree/TreeMannger/FirstLevelNode[@Name='" + module + "']//*[@Name='" + node + "']") != null;
        }

        /// <summary>What a double-click on a folder row does: the view's own FullPathExecute.</summary>
        static void DoubleClick(frmMain form, string folder)
        {
            // FullPathExecute is private, so it is invoked through reflection with the folder to
            // open.
            form.CurrentView.GetType().GetMethod("FullPathExecute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.CurrentView, new object[] { folder });
        }

        static bool At(frmMain form, string folder)
        {
            RadTreeNode node = form.MainTree.SelectedNode;
            // Both paths are compared in full form. The selected node must also carry the same
            // attach path, and the view must be visible.
            return form.CurrentView != null && node != null && Path.GetFullPath(form.CurrentAttach.FolderFullPath) == Path.GetFullPath(folder)
                && ((TreeNodObjAttach)node.Tag).FolderFullPath == form.CurrentAttach.FolderFullPath && form.CurrentView.Visible;
        }

        static bool Opened(frmMain form, string type)
        {
            // The view's type must match, and the selected node must be the node the window's
            // current attach names.
            return form.CurrentView != null && form.CurrentView.GetType().FullName == type && form.MainTree.SelectedNode != null
                && ((TreeNodObjAttach)form.MainTree.SelectedNode.Tag).NodeName == form.CurrentAttach.NodeName;
        }

        static List<string> Listed(frmMain form)
        {
            return Rows(form).Select(i => i.Text).ToList();
        }

        static List<ListViewItem> Rows(frmMain form)
        {
            // A stack walks all nested controls of the view, so a ListView inside panels is found
            // too.
            List<ListViewItem> rows = new List<ListViewItem>();
            Stack<Control> controls = new Stack<Control>(new Control[] { form.CurrentView });
            while (controls.Count > 0)
            {
                Control control = controls.Pop();
                foreach (Control child in control.Controls)
                    controls.Push(child);
                if (control is ListView)
                    rows.AddRange(((ListView)control).Items.Cast<ListViewItem>());
            }
            return rows;
        }
    }
}
