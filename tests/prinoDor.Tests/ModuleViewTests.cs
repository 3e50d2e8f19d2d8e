/*
 * Opens the music, album, photo and video views the way the program does and checks what they
 * list, how they search, sort, create folders, copy, paste and rename, on files the static
 * constructor writes once under the module folders. OnView builds the navigation tree with
 * TreeManager.SetupMenu, finds the requested node, points its TreeNodObjAttach at a test folder,
 * shows the form through NavigationManager.ShowForm inside a host form, and runs the test body on
 * the UI thread. SystemInfo.ShowMessage is swapped for a recorder during each view, so any message
 * box fails the test. Private handlers and fields such as SearchFiles, thrdList, myGridViewMenu
 * and _FileManager are reached by reflection, and since listings fill in the background,
 * assertions poll with WaitFor. Call, WaitFor, Start, Mp3, Picture, OnUiThread and Modules come
 * from TestHelper through using static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using prinoDor.Entities;
using prinoDor.Libraries;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using Telerik.WinControls.UI;
using Xunit;
using static prinoDor.Tests.TestHelper;

namespace prinoDor.Tests
{
    /// <summary>
    /// The module views (prinoDor.Music, .Albums, .Video) as the program opens them: the node's TreeNodObjAttach from
    /// the tree TreeManager.SetupMenu builds, NavigationManager.ShowForm (constructor (TreeNodObjAttach, bool), Tag = the
    /// tree, a child form in a panel), under Xvfb, on folders laid out under testdrive/ (ModuleView* names).
    /// </summary>
    public class ModuleViewTests
    {
        /// <summary>
        /// Each test folder sits inside its module root under a ModuleView name, so its entries are
        /// told apart from anything else in testdrive.
        /// </summary>
        static readonly string Music = Path.Combine(Constants.strModuleMusicFullPath, "ModuleView");
        static readonly string Album = Path.Combine(Constants.strModuleAlbumFullPath, "ModuleView Album");
        static readonly string Video = Path.Combine(Constants.strModuleVideoFullPath, "ModuleView");

        /// <summary>
        /// Runs once, before the class is first used, so every test sees the same layout; tests
        /// that change it put it back in finally blocks.
        /// </summary>
        static ModuleViewTests()
        {
            Start();
            Directory.CreateDirectory(Path.Combine(Music, "Sub"));
            File.WriteAllBytes(Path.Combine(Music, "mv one.mp3"), Mp3("Zed Artist"));
            File.WriteAllBytes(Path.Combine(Music, "Sub", "mv two.mp3"), Mp3("Other"));
            // Each module folder gets a .txt file that is not media; the expected listings leave
            // it out, so each view filters by kind.
            File.WriteAllText(Path.Combine(Music, "mv notes.txt"), "not music");
            Directory.CreateDirectory(Path.Combine(Album, "Sub"));
            Picture(Path.Combine(Album, "mv pic.png"), year: 2004);
            Picture(Path.Combine(Album, "Sub", "mv deep.png"), year: 2005);
            File.WriteAllText(Path.Combine(Album, "mv notes.txt"), "not a photo");
            Directory.CreateDirectory(Path.Combine(Video, "Sub"));
            // Name, size and date orders all differ: size small < mid < big, date big < mid < small.
            Clip("a big.mp4", 3000, 2001);
            Clip("b small.avi", 10, 2003);
            Clip("c mid.wmv", 500, 2002);
            // The clip in Sub is below the video view's single level, so it shows only in
            // searches.
            File.WriteAllBytes(Path.Combine(Video, "Sub", "mv deep clip.avi"), new byte[20]);
            File.WriteAllText(Path.Combine(Video, "mv notes.txt"), "not a video");
            // Sub's write time is set to 2000, making it the oldest entry by date; tests that add
            // or rename files in Sub reset it afterwards because that changes the folder's time.
            Directory.SetLastWriteTime(Path.Combine(Video, "Sub"), new DateTime(2000, 1, 1));
        }

        [Fact]
        public void Music_views_list_the_mp3s_below_the_folder_and_playlist_views_the_entries()
        {
            string[] both = { "mv one.mp3", "mv two.mp3" };
            foreach (string mode in new[] { "strDetailsModePath", "strThumbnailsModePath" })
                OnView("radNodMyMusics", Music, mode, view =>
                {
                    // mv two.mp3 lies in Sub, so the music view lists mp3s at every depth, and mv
                    // notes.txt stays out.
                    WaitFor(() => Listed(view).SetEquals(both));
                    // A file added outside shows through the view's AddNewItem (the host's file watcher calls it).
                    string added = Path.Combine(Music, "mv added.mp3");
                    File.WriteAllBytes(added, Mp3("New"));
                    try
                    {
                        // Call reaches the view's private AddNewItem by name; the new file must
                        // then appear in the listing.
                        Call(view, "AddNewItem", added);
                        WaitFor(() => Listed(view).Contains("mv added.mp3"));
                    }
                    finally { File.Delete(added); }
                });

            // The Guid makes the playlist name unique across runs, and GetMaxPlayListIndex
            // supplies its index.
            PlayListItem list = new PlayListItem { PlayListName = "ModuleView list " + Guid.NewGuid().ToString("N"), PlayListIndex = PlayListManager.GetMaxPlayListIndex() };
            PlayListManager.AddPlayList(list);
            // The entry's FullPath is given relative to the music root, with backslashes.
            PlayListManager.AddMusicInPlayList(list, new MusicItem { MusicName = "mv two.mp3", FullPath = "\\ModuleView\\Sub\\mv two.mp3" });
            try
            {
                foreach (string mode in new[] { "strDetailsModePath", "strThumbnailsModePath" })
                    OnView(list.PlayListName, null, mode, view =>
                    {
                        WaitFor(() => Listed(view).SetEquals(new[] { "mv two.mp3" }));
                        // A search keeps to the playlist: "mv one.mp3" matches too but is not in it.
                        Call(view, "SearchFiles", "", "MV ");
                        WaitFor(() => Idle(view));
                        Assert.Equal(new[] { "mv two.mp3" }, Listed(view));
                    });
            }
            finally
            {
                // DelPlayList asks for confirmation through SystemInfo.ShowMessage, so it is
                // answered Yes here and the previous handler is restored even if deletion fails.
                Func<string, MessageBoxButtons, DialogResult> showMessage = SystemInfo.ShowMessage;
                SystemInfo.ShowMessage = delegate { return DialogResult.Yes; };
                try { PlayListManager.DelPlayList(list); }
                finally { SystemInfo.ShowMessage = showMessage; }
            }
        }

        [Fact]
        public void A_playlist_thumbnails_load_hands_the_play_order_over_on_the_ui_thread_and_only_when_current()
        {
            PlayListItem list = new PlayListItem { PlayListName = "ModuleView order " + Guid.NewGuid().ToString("N"), PlayListIndex = PlayListManager.GetMaxPlayListIndex() };
            PlayListManager.AddPlayList(list);
            PlayListManager.AddMusicInPlayList(list, new MusicItem { MusicName = "mv one.mp3", FullPath = "\\ModuleView\\mv one.mp3" });
            PlayListManager.AddMusicInPlayList(list, new MusicItem { MusicName = "mv two.mp3", FullPath = "\\ModuleView\\Sub\\mv two.mp3" });
            try
            {
                OnView(list.PlayListName, null, "strThumbnailsModePath", view =>
                {
                    // Waits for the first load to finish with both entries before replacing the
                    // play order table.
                    WaitFor(() => Idle(view) && Listed(view).Count == 2);
                    // Marks the thumbnails list as the current page, the case in which the view
                    // hands its play order over to SystemInfo.infoHashlist.
                    SystemInfo.CurrDoubleClick_Page = "listViewThumbNails";
                    ReadTable before = new ReadTable();
                    // The ReadTable notes every thread that reads its Count before the view swaps
                    // it out.
                    SystemInfo.infoHashlist = before;
                    // A refresh, and a second one that supersedes it before it has listed anything.
                    Call(view, "SearchFiles", "", "");
                    Call(view, "SearchFiles", "", "");
                    // After both refreshes, infoHashlist is a new table with 2 entries in playlist
                    // order, and before.Readers holds the test's own thread exactly once, so only
                    // one read happened, on the UI thread.
                    WaitFor(() => Idle(view) && SystemInfo.infoHashlist != before);
                    Assert.Equal(new[] { System.Threading.Thread.CurrentThread }, before.Readers);
                    Assert.Equal(2, SystemInfo.infoHashlist.Count);
                    Assert.EndsWith("mv one.mp3", (string)SystemInfo.infoHashlist[0]);
                    Assert.EndsWith("mv two.mp3", (string)SystemInfo.infoHashlist[1]);
                });
            }
            finally
            {
                Func<string, MessageBoxButtons, DialogResult> showMessage = SystemInfo.ShowMessage;
                SystemInfo.ShowMessage = delegate { return DialogResult.Yes; };
                try { PlayListManager.DelPlayList(list); }
                finally { SystemInfo.ShowMessage = showMessage; }
            }
        }

        [Fact]
        public void Album_views_list_the_albums_at_the_root_and_every_photo_below_an_album()
        {
            foreach (string mode in new[] { "strDetailsModePath", "strThumbnailsModePath" })
            {
                OnView("radNodMyAlbums", Constants.strModuleAlbumFullPath, mode, view =>
                {
                    WaitFor(() => Listed(view).Contains("ModuleView Album"));
                    // At the album root, album folders are listed but Sub, which lies inside an
                    // album, is not.
                    Assert.DoesNotContain("Sub", Listed(view));
                });
                // Inside an album, and in the photo node on the same folder, photos at every depth
                // are listed and the .txt is not.
                OnView("radNodMyAlbums", Album, mode, view => WaitFor(() => Listed(view).SetEquals(new[] { "mv pic.png", "mv deep.png" })));
                OnView("radNodMyPhoto", Album, mode, view => WaitFor(() => Listed(view).SetEquals(new[] { "mv pic.png", "mv deep.png" })));
            }
        }

        [Fact]
        public void Video_views_list_one_level_of_folders_and_video_files()
        {
            foreach (string mode in new[] { "strDetailsModePath", "strThumbnailsModePath" })
                OnView("radNodMyVideo", Video, mode, view => WaitFor(() => Listed(view).SetEquals(new[] { "Sub", "a big.mp4", "b small.avi", "c mid.wmv" })));
        }

        [Fact]
        public void Search_lists_the_matches_below_the_folder_ignoring_case_and_an_empty_keyword_the_folder()
        {
            var cases = new[] {
                new { Node = "radNodMyMusics", Folder = Music, Keyword = "zed ARTIST", Found = new[] { "mv one.mp3" }, All = new[] { "mv one.mp3", "mv two.mp3" } },
                new { Node = "radNodMyAlbums", Folder = Album, Keyword = "DEEP", Found = new[] { "mv deep.png" }, All = new[] { "mv pic.png", "mv deep.png" } },
                new { Node = "radNodMyVideo", Folder = Video, Keyword = "CLIP", Found = new[] { "mv deep clip.avi" }, All = new[] { "Sub", "a big.mp4", "b small.avi", "c mid.wmv" } } };
            foreach (var c in cases)
                foreach (string mode in new[] { "strDetailsModePath", "strThumbnailsModePath" })
                    OnView(c.Node, c.Folder, mode, view =>
                    {
                        WaitFor(() => Listed(view).SetEquals(c.All));
                        Call(view, "SearchFiles", c.Folder, c.Keyword);
                        // The video search reaches the clip in Sub, although the plain video
                        // listing stays one level deep.
                        WaitFor(() => Listed(view).SetEquals(c.Found));
                        // An empty keyword brings back the folder's plain listing.
                        Call(view, "SearchFiles", c.Folder, "");
                        WaitFor(() => Listed(view).SetEquals(c.All));
                    });
        }

        [Fact]
        public void Arrange_by_size_and_by_date_orders_the_rows()
        {
            OnView("radNodMyVideo", Video, "strDetailsModePath", view =>
            {
                WaitFor(() => Listed(view).Count == 4);
                // By size, the Sub folder comes first, then 10, 500 and 3000 bytes; the first
                // click by date sorts Sub (2000) then 2001, 2002, 2003, and the second click
                // reverses the files to 2003, 2002, 2001 with Sub last.
                Menu(view).radMenuArrangeBySize.PerformClick();
                Assert.Equal(new[] { "Sub", "b small.avi", "c mid.wmv", "a big.mp4" }, Rows(view));
                Menu(view).radMenuArrangeByDateModified.PerformClick();
                Assert.Equal(new[] { "Sub", "a big.mp4", "c mid.wmv", "b small.avi" }, Rows(view));
                Menu(view).radMenuArrangeByDateModified.PerformClick();
                Assert.Equal(new[] { "b small.avi", "c mid.wmv", "a big.mp4", "Sub" }, Rows(view));
            });
            OnView("radNodMyAlbums", Album, "strDetailsModePath", view =>
            {
                WaitFor(() => Listed(view).Count == 2);
                // The album photos were made with years 2004 and 2005, so the first click puts mv
                // pic.png first and the second reverses them.
                Menu(view).radMenuArrangeByDateModified.PerformClick();
                Assert.Equal(new[] { "mv pic.png", "mv deep.png" }, Rows(view));
                Menu(view).radMenuArrangeByDateModified.PerformClick();
                Assert.Equal(new[] { "mv deep.png", "mv pic.png" }, Rows(view));
            });
        }

        [Fact]
        public void New_folder_and_new_album_get_unique_names_and_naming_renames_the_new_unselected_row()
        {
            var cases = new[] {
                new { Node = "radNodMyVideo", Folder = Video, Name = (string)SystemInfo.htNewFolderName["NewFolder"] },
                new { Node = "radNodMyAlbums", Folder = Constants.strModuleAlbumFullPath, Name = (string)SystemInfo.htNewFolderName["UntitledAlbum"] } };
            foreach (var c in cases)
            {
                string named = Path.Combine(c.Folder, "ModuleView named");
                List<string> made = new[] { c.Name, c.Name + "1", c.Name + "2", "ModuleView named" }.Select(n => Path.Combine(c.Folder, n)).ToList();
                // Deletes leftovers from earlier runs so the first click gets the plain name and
                // the second gets the name plus "1".
                made.Where(Directory.Exists).ToList().ForEach(d => Directory.Delete(d, true));
                try
                {
                    OnView(c.Node, c.Folder, "strDetailsModePath", view =>
                    {
                        TreeListView list = view.Controls.OfType<TreeListView>().Single();
                        // Sub appears in the video folder and ModuleView Album in the album root,
                        // so either means the listing has loaded.
                        WaitFor(() => Listed(view).Contains("Sub") || Listed(view).Contains("ModuleView Album"));
                        Call(view, "radMenuNewFolder_Click", null, EventArgs.Empty);
                        Call(view, "radMenuNewFolder_Click", null, EventArgs.Empty);
                        Assert.True(Directory.Exists(made[0]) && Directory.Exists(made[1]));
                        Assert.Contains(c.Name + "1", Listed(view));

                        // Naming the new row (edited, nothing selected) renames its folder.
                        TreeListViewItem row = list.Items.Cast<TreeListViewItem>().Single(i => i.Text == c.Name + "1");
                        // The second new folder, still unselected, is renamed through the private
                        // label-edit handler; its directory must move to the new name.
                        Call(view, "FileTreeListView_AfterLabelEdit", list, new TreeListViewLabelEditEventArgs(row, "ModuleView named"));
                        Assert.True(Directory.Exists(named) && !Directory.Exists(made[1]));
                    });
                }
                finally { made.Where(Directory.Exists).ToList().ForEach(d => Directory.Delete(d, true)); }
            }
        }

        [Fact]
        public void A_right_click_on_an_empty_clipboard_sets_up_the_menu_of_every_view()
        {
            foreach (string[] node in new[] { new[] { "radNodMyMusics", Music }, new[] { "radNodMyAlbums", Constants.strModuleAlbumFullPath }, new[] { "radNodMyPhoto", Album }, new[] { "radNodMyVideo", Video } })
                foreach (string mode in new[] { "strDetailsModePath", "strThumbnailsModePath" })
                    OnView(node[0], node[1], mode, view =>
                    {
                        // With the clipboard empty, SetContentMenu builds the right-click menu
                        // with nothing to paste; the test passes if no exception or message box
                        // comes from any view.
                        Clipboard.Clear();
                        Call(view, "SetContentMenu");
                    });
        }

        [Fact]
        public void Copy_then_a_right_click_and_paste_on_a_folder_copies_the_file_into_it()
        {
            string copied = Path.Combine(Video, "Sub", "b small.avi");
            OnView("radNodMyVideo", Video, "strDetailsModePath", view =>
            {
                TreeListView list = view.Controls.OfType<TreeListView>().Single();
                WaitFor(() => Listed(view).Count == 4);
                try
                {
                    // Copies b small.avi, then selects Sub and runs SetContentMenu before pasting,
                    // as a right click would, so the paste targets that folder.
                    list.Items.Cast<ListViewItem>().Single(i => i.Text == "b small.avi").Selected = true;
                    Call(view, "radMenuCopy_Click", null, EventArgs.Empty);
                    list.SelectedItems.Clear();
                    list.Items.Cast<ListViewItem>().Single(i => i.Text == "Sub").Selected = true;
                    Call(view, "SetContentMenu");
                    Call(view, "radMenuPaste_Click", null, EventArgs.Empty);
                    WaitFor(() => File.Exists(copied));
                    // The original stays in place, so the paste copies rather than moves.
                    Assert.True(File.Exists(Path.Combine(Video, "b small.avi")));
                }
                finally
                {
                    File.Delete(copied);
                    // Pasting into Sub changes its write time, so the 2000 date that the sort test
                    // relies on is restored.
                    Directory.SetLastWriteTime(Path.Combine(Video, "Sub"), new DateTime(2000, 1, 1));
                }
            });
        }

        [Fact]
        public void Renaming_a_photo_of_a_sub_folder_in_album_thumbnails_keeps_it_in_its_folder()
        {
            string renamed = Path.Combine(Album, "Sub", "mv renamed.png");
            OnView("radNodMyAlbums", Album, "strThumbnailsModePath", view =>
            {
                // In thumbnails mode the album view shows its items in a MyListview, and label
                // edits address items by index.
                ListView list = Lists(view).OfType<MyListview>().Single();
                WaitFor(() => Listed(view).Count == 2);
                int deep = list.Items.Cast<ListViewItem>().Single(i => i.Text == "mv deep.png").Index;
                try
                {
                    // Mono's LargeIcon edit box hands on the label with the Enter's line break.
                    Call(view, "filelistView_AfterLabelEdit", list, new LabelEditEventArgs(deep, "mv renamed.png\n"));
                    Assert.True(File.Exists(renamed));
                    // The renamed photo stays in Sub rather than moving up to the album folder.
                    Assert.False(File.Exists(Path.Combine(Album, "mv renamed.png")));
                }
                finally
                {
                    // Restores the original name so the layout matches the static constructor's.
                    if (File.Exists(renamed)) File.Move(renamed, Path.Combine(Album, "Sub", "mv deep.png"));
                }
            });
        }

        [Fact]
        public void Renaming_a_search_result_of_a_sub_folder_in_the_video_views_keeps_it_in_its_folder()
        {
            string deep = Path.Combine(Video, "Sub", "mv deep clip.avi"), renamed = Path.Combine(Video, "Sub", "mv renamed.avi"), moved = Path.Combine(Video, "mv renamed.avi");
            foreach (string mode in new[] { "strDetailsModePath", "strThumbnailsModePath" })
                OnView("radNodMyVideo", Video, mode, view =>
                {
                    // Each mode shows a single list: a TreeListView in details mode, whose label
                    // edits take the row, and otherwise a ListView, whose edits take the item
                    // index.
                    ListView list = Lists(view).Single();
                    Call(view, "SearchFiles", Video, "CLIP");
                    WaitFor(() => Listed(view).SetEquals(new[] { "mv deep clip.avi" }));
                    try
                    {
                        if (list is TreeListView)
                            Call(view, "FileTreeListView_AfterLabelEdit", list, new TreeListViewLabelEditEventArgs((TreeListViewItem)list.Items[0], "mv renamed.avi"));
                        else
                            Call(view, "filelistView_AfterLabelEdit", list, new LabelEditEventArgs(0, "mv renamed.avi\n"));
                        Assert.True(File.Exists(renamed));
                        // The renamed search result stays in Sub instead of being moved into the
                        // video folder being searched.
                        Assert.False(File.Exists(moved));
                    }
                    finally
                    {
                        // Moves back whichever name exists, so a rename that went to the wrong
                        // folder is also undone.
                        foreach (string done in new[] { renamed, moved }.Where(File.Exists))
                            File.Move(done, deep);
                        Directory.SetLastWriteTime(Path.Combine(Video, "Sub"), new DateTime(2000, 1, 1));
                    }
                });
        }

        [Fact]
        public void A_rename_left_unchanged_or_cancelled_ends_and_a_rename_with_the_path_list_empty_renames_the_edited_row()
        {
            string renamed = Path.Combine(Album, "mv renamed.png");
            OnView("radNodMyPhoto", Album, "strDetailsModePath", view =>
            {
                TreeListView list = view.Controls.OfType<TreeListView>().Single();
                WaitFor(() => Listed(view).Count == 2);
                TreeListViewItem row = list.Items.Cast<TreeListViewItem>().Single(i => i.Text == "mv pic.png");
                row.Selected = true;
                // The name confirmed unchanged ends the rename: files dragged onto the list are taken again.
                Call(view, "FileTreeListView_BeforeLabelEdit", list, new TreeListViewBeforeLabelEditEventArgs(row));
                Call(view, "FileTreeListView_AfterLabelEdit", list, new TreeListViewLabelEditEventArgs(row, "mv pic.png"));
                // DragEnter takes a file drop; an effect of Copy means dropped files are accepted
                // again once the unchanged rename has ended.
                DragEventArgs drag = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { renamed }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                Call(view, "FileTreeListView_DragEnter", list, drag);
                Assert.Equal(DragDropEffects.Copy, drag.Effect);

                // The view's path list emptied (as opening an entry does) while the row stays selected.
                ((FileManager)view.GetType().GetField("_FileManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).FilePathList.Clear();
                try
                {
                    // With the path list empty, the rename still applies to the edited row, and
                    // the file must appear under its new name.
                    Call(view, "FileTreeListView_AfterLabelEdit", list, new TreeListViewLabelEditEventArgs(row, "mv renamed.png"));
                    Assert.True(File.Exists(renamed));
                }
                finally
                {
                    if (File.Exists(renamed)) File.Move(renamed, Path.Combine(Album, "mv pic.png"));
                }
            });
            OnView("radNodMyAlbums", Constants.strModuleAlbumFullPath, "strDetailsModePath", view =>
            {
                TreeListView list = view.Controls.OfType<TreeListView>().Single();
                WaitFor(() => Listed(view).Contains("ModuleView Album"));
                TreeListViewItem row = list.Items.Cast<TreeListViewItem>().Single(i => i.Text == "ModuleView Album");
                // A cancelled rename hands on no label.
                Call(view, "FileTreeListView_AfterLabelEdit", list, new TreeListViewLabelEditEventArgs(row, null));
                // The album folder must still exist after the cancelled edit.
                Assert.True(Directory.Exists(Album));
            });
        }

        /// <summary>Opens the view <paramref name="mode"/> of tree node <paramref name="node"/> on <paramref name="folder"/>
        /// (null: the node's own folder) as NavigationManager does, then runs <paramref name="test"/> on the UI thread.</summary>
        static void OnView(string node, string folder, string mode, Action<Form> test)
        {
            // Message boxes are recorded and answered Yes while the view runs; the old handler is
            // restored in finally, and any recorded message fails the test afterwards.
            Func<string, MessageBoxButtons, DialogResult> showMessage = SystemInfo.ShowMessage;
            List<string> messages = new List<string>();
            SystemInfo.ShowMessage = (text, buttons) => { messages.Add(text); return DialogResult.Yes; };
            try
            {
                OnUiThread(() =>
                {
                    Start();
                    RadTreeView tree = new RadTreeView { Dock = DockStyle.Left };
                    RadTreeNode found = null;
                    // Builds each module's tree in turn and stops at the first that contains the
                    // node; the music tree also gets its playlists loaded so playlist names can be
                    // found as nodes.
                    foreach (string module in Modules())
                    {
                        new TreeManager().SetupMenu(tree, module);
                        if (module == "radNodMyMusics" && tree.Nodes.Find("radNodMyPlayList", true).Length > 0)
                            TreeManager.LoadPlayList(tree, "radNodMyPlayList");
                        if ((found = tree.Nodes.Find(node, true).FirstOrDefault()) != null)
                            break;
                    }
                    Assert.NotNull(found);
                    found.Selected = true;
                    // The node's Tag carries its TreeNodObjAttach; setting FolderFullPath points
                    // the view at the test folder.
                    TreeNodObjAttach attach = (TreeNodObjAttach)found.Tag;
                    if (folder != null)
                        attach.FolderFullPath = folder;
                    using (Form host = new Form { Width = 800, Height = 500 })
                    {
                        NavigationManager navigation = new NavigationManager { m_rpal = new RadPanel { Dock = DockStyle.Fill }, MainTreeView = tree };
                        host.Controls.Add(navigation.m_rpal);
                        host.Controls.Add(tree);
                        host.Show();
                        // mode names a public field of TreeNodObjAttach, strDetailsModePath or
                        // strThumbnailsModePath; its value, read by reflection, is ShowForm's
                        // second argument.
                        Form view = navigation.ShowForm(attach, (string)typeof(TreeNodObjAttach).GetField(mode).GetValue(attach));
                        // The host takes the album views' item clicks (to the slideshow preview).
                        EventInfo clicked = view.GetType().GetEvent("MyItemClicked");
                        // Album views raise MyItemClicked, so a handler that does nothing is
                        // attached when the event exists.
                        if (clicked != null)
                            clicked.AddEventHandler(view, new OnAblumnsEventHandler(path => { }));
                        test(view);
                        // The view is closed before the host form is disposed by the using block.
                        view.Close();
                    }
                });
            }
            finally { SystemInfo.ShowMessage = showMessage; }
            Assert.Empty(messages);
        }

        static IEnumerable<ListView> Lists(Control control)
        {
            // Walks the control tree and collects every ListView, without looking inside one it
            // has found.
            return control.Controls.Cast<Control>().SelectMany(c => c is ListView ? new[] { (ListView)c } : Lists(c));
        }

        static HashSet<string> Listed(Form view)
        {
            // Item texts from every list, gathered into a set, so order and duplicates are
            // ignored.
            return new HashSet<string>(Lists(view).SelectMany(l => l.Items.Cast<ListViewItem>()).Select(i => i.Text));
        }

        static bool Idle(Form view)
        {
            // Reads the view's private thrdList and reports whether its background work has
            // finished.
            return !((ThreadList)view.GetType().GetField("thrdList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view)).isInProgress();
        }

        static string[] Rows(Form view)
        {
            // Row texts of the details list in display order, for the sort assertions.
            return view.Controls.OfType<TreeListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        static MyGridViewMenu Menu(Form view)
        {
            // The private grid menu holds the arrange items whose PerformClick drives sorting.
            return (MyGridViewMenu)view.GetType().GetField("myGridViewMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        }

        /// <summary>A play order table that notes each thread reading its size (as a view does before replacing it).</summary>
        class ReadTable : System.Collections.Hashtable
        {
            /// <summary>
            /// Also used as the lock object, since Count may be read from more than one thread.
            /// </summary>
            public readonly List<System.Threading.Thread> Readers = new List<System.Threading.Thread>();

            public override int Count
            {
                get
                {
                    lock (Readers) Readers.Add(System.Threading.Thread.CurrentThread);
                    return base.Count;
                }
            }
        }

        static void Clip(string name, int size, int year)
        {
            string path = Path.Combine(Video, name);
            File.WriteAllBytes(path, new byte[size]);
            // The write time is set after the bytes are written, since writing the file would
            // change it.
            File.SetLastWriteTime(path, new DateTime(year, 1, 1));
        }
    }
}
