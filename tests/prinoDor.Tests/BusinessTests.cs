/*
 * Tests the business-layer managers against real folders and the shipped config XML files. Every
 * test gets a fresh instance, as xUnit creates one per test. Its field initializers snapshot the
 * config files' bytes and pick a unique folder under testdrive/. The constructor then swaps
 * SystemInfo.ShowMessage for a recorder that logs each text and returns `answer`. Dispose puts the
 * hook and the config bytes back and deletes every folder listed in `made`. Dir and Touch build
 * the folders and zero-filled files that the tests run on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using prinoDor.Entities;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using Telerik.WinControls.UI;
using Xunit;
using static prinoDor.Tests.TestHelper;

namespace prinoDor.Tests
{
    /// <summary>
    /// The business layer's jobs that no view or start reaches yet (history, playlists, navigation
    /// items, file manager, system folder names, startup indexing, the public calls of issue 4), on
    /// real folders under testdrive/ ("Business" names) and the shipped Config XML, which each test
    /// puts back as it found it.
    /// </summary>
    public class BusinessTests : IDisposable
    {
        /// <summary>
        /// These are the four config files that tests write to, through playlists, navigation
        /// items, ads entries and app settings. Dispose rewrites each one from its snapshot.
        /// </summary>
        static readonly string[] Configs = { Constants.strMusicLibraryFullPath, Constants.strNavigationItemFullPath, Constants.strAdsDownloadPath, Constants.strAppConfigPath };
        /// <summary>
        /// Field initializers run before the constructor body, so each snapshot is taken before
        /// Start() or any test code can change the files.
        /// </summary>
        readonly Dictionary<string, byte[]> saved = Configs.ToDictionary(f => f, File.ReadAllBytes);
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test instance works in its
        /// own folder.
        /// </summary>
        readonly string dir = Path.Combine(Constants.strprinoDorRoot, "Business_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Dispose deletes each entry recursively if it is an existing directory. File paths added
        /// here fail Directory.Exists and are skipped, so the unzip test deletes its files itself.
        /// </summary>
        readonly List<string> made = new List<string>();
        readonly List<string> messages = new List<string>();
        /// <summary>
        /// This holds the original message hook so Dispose can restore it for later tests.
        /// </summary>
        readonly Func<string, MessageBoxButtons, DialogResult> showMessage = SystemInfo.ShowMessage;
        /// <summary>
        /// The recorder returns this value, so a test sets No or Yes before a call that asks for
        /// confirmation.
        /// </summary>
        DialogResult answer = DialogResult.Yes;

        public BusinessTests()
        {
            // Start runs before the hook is replaced, so any message it raises goes to the
            // original hook.
            Start();
            // Every message text is kept in `messages`, so a test can count how many confirmations
            // were asked.
            SystemInfo.ShowMessage = (text, buttons) => { messages.Add(text); return answer; };
            Directory.CreateDirectory(dir);
            // The test folder is registered itself, so Dispose removes it together with everything
            // created below it.
            made.Add(dir);
        }

        public void Dispose()
        {
            // The hook is restored first, so it is back even if rewriting a config file throws.
            SystemInfo.ShowMessage = showMessage;
            foreach (KeyValuePair<string, byte[]> config in saved)
                File.WriteAllBytes(config.Key, config.Value);
            foreach (string path in made)
                if (Directory.Exists(path)) Directory.Delete(path, true);
        }

        /// <summary>
        /// Joins the parts under the test folder and creates that folder. CreateDirectory does
        /// nothing for an existing folder, so Dir("B") called twice returns the same path and
        /// recreates B if it was deleted.
        /// </summary>
        string Dir(params string[] parts)
        {
            string path = Path.Combine(new[] { dir }.Concat(parts).ToArray());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Creates the parent folder, then writes `size` zero bytes, replacing any existing file.
        /// The default of 10 bytes is what the own-name rename test checks afterwards.
        /// </summary>
        static string Touch(string path, int size = 10)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        [Fact]
        public void History_goes_back_and_forward_past_deleted_folders()
        {
            string[] d = { Dir("A"), Dir("B"), Dir("C"), Dir("D") };
            HistoryManager h = new HistoryManager();
            // The history now reads [A,B,C,D] with D current.
            foreach (string p in d) h.Goto(p);
            // Back from D returns C and makes it current, so D becomes a later entry.
            Assert.Equal(d[2], h.Back());
            Directory.Delete(d[1]);
            // From C, B is gone: back lands on A, then forward on C and D, then stops.
            Assert.Equal(d[0], h.Back_Folder());
            Assert.Equal(d[2], h.Forward_Folder());
            Assert.Equal(d[3], h.Forward_Folder());
            Assert.Null(h.Forward_Folder());
            // History(0) is the oldest entry, A.
            Assert.Equal(d[0], h.History(0));
            Assert.True(h.CanGoForward);
            // After ClearHistory no entry is left, so Back has nothing to return.
            h.ClearHistory();
            Assert.False(h.HistoryExists);
            Assert.Null(h.Back());
        }

        [Fact]
        public void History_rules_duplicates_left_by_deletion_and_no_earlier_or_later_folder()
        {
            string a = Dir("A"), b = Dir("B"), c = Dir("C");
            HistoryManager h = new HistoryManager();
            // A null folder is refused and not recorded.
            Assert.False(h.Goto(null));
            // A is recorded again after B because it differs from the folder just before it.
            foreach (string p in new[] { a, b, a, c }) Assert.True(h.Goto(p));
            // Going again to the current folder C is refused: two equal neighbours are never
            // stored.
            Assert.False(h.Goto(c));
            Directory.Delete(b);
            // [A,B,A,C] without B is [A,A,C] → [A,C]: one step back is A.
            Assert.Equal(a, h.Back_Folder());
            // From A, the first entry, there is no earlier folder.
            Assert.Null(h.Back_Folder());

            HistoryManager h2 = new HistoryManager();
            h2.Goto(a);
            h2.Goto(c);
            Directory.Delete(a);
            // The only earlier folder, A, no longer exists, so Back_Folder returns null.
            Assert.Null(h2.Back_Folder());
            // Twelve new folders on top of [A,C] make 14 entries. History(0) being N2 matches a
            // history that keeps the ten latest, N2 through N11.
            for (int i = 0; i < 12; i++) h2.Goto(Dir("N" + i));
            Assert.Equal(Path.Combine(dir, "N2"), h2.History(0));

            // At B in [B,C], C is gone: there is no later folder.
            HistoryManager h3 = new HistoryManager();
            // Dir recreates B, deleted above, at the same path.
            h3.Goto(Dir("B"));
            h3.Goto(c);
            // Back makes B current, with C as the only later entry.
            h3.Back();
            Directory.Delete(c);
            Assert.Null(h3.Forward_Folder());
            // The failed forward step leaves the current folder unchanged.
            Assert.Equal(Dir("B"), h3.Current);
        }

        [Fact]
        public void Playlists_are_added_filled_renamed_listed_in_the_tree_and_deleted()
        {
            // With no playlist named BizList yet, the first free name is BizList1.
            // GetMaxPlayListIndex gives the index to use for the new list.
            PlayListItem first = new PlayListItem { PlayListName = PlayListManager.GetLastNameInDirectory("BizList"), PlayListIndex = PlayListManager.GetMaxPlayListIndex() };
            Assert.Equal("BizList1", first.PlayListName);
            PlayListManager.AddPlayList(first);
            PlayListItem second = new PlayListItem { PlayListName = PlayListManager.GetLastNameInDirectory("BizList"), PlayListIndex = PlayListManager.GetMaxPlayListIndex() };
            Assert.Equal("BizList2", second.PlayListName);
            // Once the first list is added, the next index is one higher.
            Assert.Equal(first.PlayListIndex + 1, second.PlayListIndex);
            PlayListManager.AddPlayList(second);

            // Entries are stored with a path relative to the music folder, starting with a
            // backslash.
            Assert.True(PlayListManager.AddMusicInPlayList(first, new MusicItem { MusicName = "a", FullPath = "\\sub\\a.mp3" }));
            Assert.True(PlayListManager.AddMusicInPlayList(first, new MusicItem { MusicName = "b", FullPath = "\\b.mp3" }));
            // Entries come back in the order they were added.
            Assert.Equal(new[] { "\\sub\\a.mp3", "\\b.mp3" }, PlayListManager.GetMusicEntryFromPlayList(first).Select(m => m.FullPath));
            Assert.Empty(PlayListManager.GetMusicEntryFromPlayList(second));
            // The views remove an entry by its absolute path: the music folder + the stored path.
            Assert.True(PlayListManager.DelMusicFromPlayList(first, new MusicItem { FullPath = Constants.strModuleMusicFullPath + "\\sub\\a.mp3" }));
            Assert.Equal(new[] { "b" }, PlayListManager.GetMusicEntryFromPlayList(first).Select(m => m.MusicName));

            // Only the stored list is renamed by the call. The test renames its own item so that
            // later calls, such as DelPlayList, carry the name "Road".
            Assert.True(PlayListManager.RenamePlayList(first, "Road"));
            first.PlayListName = "Road";
            // The filter keeps only this test's lists, since the library also holds shipped ones.
            // The order shows that the rename keeps the list's position.
            Assert.Equal(new[] { "Road", "BizList2" }, PlayListManager.GetPlayListEntry().Select(p => p.PlayListName).Where(n => n == "Road" || n.StartsWith("BizList")));

            // The shipped tree: the music module's nodes, each playlist under radNodMyPlayList with its own index.
            RadTreeView tree = new RadTreeView();
            // SetupMenu builds the music module's top-level nodes from the shipped tree.
            new TreeManager().SetupMenu(tree, "radNodMyMusics");
            Assert.Equal(new[] { "radNodMyMusics", "radNodMyPlayList" }, tree.Nodes.Cast<RadTreeNode>().Select(n => n.Name));
            Assert.Equal("My Music", tree.Nodes[0].Text);
            TreeNodObjAttach musicAttach = (TreeNodObjAttach)tree.Nodes[0].Tag;
            // GetFullPath on both sides makes the comparison ignore relative parts and separator
            // style.
            Assert.Equal(Path.GetFullPath(Constants.strModuleMusicFullPath), Path.GetFullPath(musicAttach.FolderFullPath));
            Assert.Equal("prinoDor.Music.frmMusicViewDetails", musicAttach.strDetailsModePath);
            // This maps each playlist node's name to the index stored in its attach, so each list
            // can be checked against its own index.
            Dictionary<string, int> listed = TreeManager.GetCurrentModuleNodeByName(tree, "radNodMyPlayList").Nodes.Cast<RadTreeNode>()
                .ToDictionary(n => n.Name, n => ((TreeNodObjAttach)n.Tag).PlayListIndex);
            Assert.Equal(first.PlayListIndex, listed["Road"]);
            Assert.Equal(second.PlayListIndex, listed["BizList2"]);
            // Selecting the playlist node gives it the playlist details view, not the music view.
            Assert.Equal("prinoDor.Music.frmPlaylistViewDetails", ((TreeNodObjAttach)TreeManager.SetSelectedNode(tree, "Road", "Road").Tag).strDetailsModePath);

            // Delete asks first: No keeps the playlist, Yes removes it.
            answer = DialogResult.No;
            // The recorder answers No, so the list stays and the call reports false.
            Assert.False(PlayListManager.DelPlayList(first));
            answer = DialogResult.Yes;
            Assert.True(PlayListManager.DelPlayList(first));
            Assert.Equal(new[] { "BizList2" }, PlayListManager.GetPlayListEntry().Select(p => p.PlayListName).Where(n => n == "Road" || n.StartsWith("BizList")));
            // There are two confirmations, one for each DelPlayList call, whatever the answer.
            Assert.Equal(2, messages.Count(m => m == "Are you sure you want to delete it?"));
        }

        [Fact]
        public void Navigation_items_are_added_counted_and_deleted_but_system_items_stay()
        {
            // The count starts from the shipped navigation items, so the test checks only
            // differences.
            int count = NavigationManager.GetItemCount();
            string home = Constants.strModuleHomeFullPath;
            // Dragging two files into the home folder adds one navigation item for each.
            new ListViewManager().DoDragInHome(new[] { Touch(Path.Combine(dir, "x.txt")), Touch(Path.Combine(dir, "y.txt")) }, home);
            Assert.Equal(count + 2, NavigationManager.GetItemCount());

            // The item is described by its name, its full path under home and the type Files. The
            // count falls by one, so exactly that item was removed.
            NavigationItems x = new NavigationItems { Index = -1, Name = "x.txt", FullPath = Path.GetFullPath(home + "\\x.txt"), FunctionType = "Files" };
            Assert.True(NavigationManager.DelNavigationItem(x));
            Assert.Equal(count + 1, NavigationManager.GetItemCount());
            NavigationManager.AddNavigationItem(new NavigationItems { Index = 7, Name = "Site", FullPath = "http://127.0.0.1/", FunctionType = "Link", StringTag = "Site", ToolTip = "Site", visible = "true" });
            Assert.Equal(count + 2, NavigationManager.GetItemCount());
            // A different index is another item; a "System" item is never deleted.
            Assert.True(NavigationManager.DelNavigationItem(new NavigationItems { Index = 8, Name = "Site", FullPath = "http://127.0.0.1/" }));
            Assert.True(NavigationManager.DelNavigationItem(new NavigationItems { Index = 1, Name = "Music", FullPath = "" }));
            // Count+2 is y.txt plus Site: neither the index-8 call nor the System item removed
            // anything.
            Assert.Equal(count + 2, NavigationManager.GetItemCount());
        }

        [Fact]
        public void System_folders_are_named_from_the_strings_or_a_renamed_navigation_item()
        {
            SysFolderManager sys = new SysFolderManager();
            Assert.True(sys.IsSysFolder(Constants.strModuleMusicFullPath));
            Assert.False(sys.IsSysFolder(dir));
            Assert.Equal("My Music", sys.GetSysFolderNameByLanguageCode(Constants.strModuleMusicFullPath));
            Assert.Equal("My Videos", sys.GetSysFolderNameByLanguageCode(Constants.strModuleVideoFullPath, "Video"));
            // A folder that is not a system folder gets an empty name.
            Assert.Equal("", sys.GetSysFolderNameByLanguageCode(dir));
            Assert.Equal("Music", sys.GetNavigationItems()["Music"]);
            // The user renamed the Music item of the navigation bar: that name wins.
            NavigationManager.AddNavigationItem(new NavigationItems { Index = 9, Name = "My Tunes", FullPath = "", FunctionType = "System", StringTag = "Music", ToolTip = "", visible = "true" });
            // The renamed item "My Tunes" comes back as "MyTunes", with its space removed.
            Assert.Equal("MyTunes", sys.GetSysFolderNameByLanguageCode(Constants.strModuleMusicFullPath, "Music"));
        }

        [Fact]
        public void File_manager_creates_renames_pastes_and_deletes_on_real_folders()
        {
            string root = Dir("fm"), dest = Dir("dest"), moved = Dir("moved");
            // The form owns the FileManager's dialogs and supplies the window handle the paste
            // calls take.
            using (Form form = new Form())
            {
                FileManager fm = new FileManager(form);
                // With no folder of that name, the base name is free and comes back unchanged.
                Assert.Equal("New Folder", fm.GetLastNameInDirectory(root, "New Folder"));
                Assert.True(fm.CreateNewFolder(root, "New Folder"));
                // Creating an existing folder fails and reports false.
                Assert.False(fm.CreateNewFolder(root, "New Folder"));
                // With "New Folder" taken, the next free name adds 1.
                Assert.Equal("New Folder1", fm.GetLastNameInDirectory(root, "New Folder"));
                Assert.True(fm.CreateNewFolder(root, fm.GetLastNameInDirectory(root, "New Folder")));
                // GetMaxNameInDirectory returns the highest numbered existing name, not the next
                // free one.
                Assert.Equal("New Folder1", fm.GetMaxNameInDirectory(root, "New Folder"));
                fm.FilePathList.Add(Path.Combine(root, "New Folder"));
                // The new folder is made inside the folder selected in FilePathList.
                fm.CreateNewFolderFromSelection("Untitled Album");
                Assert.True(Directory.Exists(Path.Combine(root, "New Folder", "Untitled Album")));

                // A file keeps its extension; a folder rename is reported; special characters are refused.
                string a = Touch(Path.Combine(root, "a.txt"));
                // The new name "b" has no extension, so a.txt becomes b.txt.
                Assert.True(fm.FileRename(a, Path.GetDirectoryName(a) + "\\b", null));
                string b = Path.Combine(root, "b.txt");
                Assert.True(File.Exists(b) && !File.Exists(a));
                FileRenameEventArgs renamed = null;
                // The handler is subscribed after the file rename, so `renamed` can only come from
                // the folder rename below.
                fm.EventFileRename += e => renamed = e;
                Assert.True(fm.FileRename(Path.Combine(root, "New Folder1"), root + "\\Trip", null));
                Assert.True(Directory.Exists(Path.Combine(root, "Trip")));
                Assert.Equal(Path.Combine(root, "New Folder1"), renamed.OldFileFullPath);
                // A name with * or ? is refused and b.txt stays where it is.
                Assert.False(fm.FileRename(b, root + "\\b*?.txt", null));
                Assert.True(File.Exists(b));
                // The keys are file names without extension: b.txt gives "b", and the folders New
                // Folder and Trip are not included.
                Assert.Equal(new[] { "b" }, fm.GetAllDirectoryFullPathByDirectory(root).Keys.Cast<string>());

                // Paste: 5 copies, 2 moves.
                Assert.True(fm.PasteFiles(dest, new[] { b }, 5, form.Handle));
                Assert.True(File.Exists(b) && File.Exists(Path.Combine(dest, "b.txt")));
                // Mode 2 moves both the file and the folder Trip out of root.
                Assert.True(fm.PasteFiles(moved, new[] { b, Path.Combine(root, "Trip") }, 2, form.Handle));
                Assert.True(!File.Exists(b) && File.Exists(Path.Combine(moved, "b.txt")) && Directory.Exists(Path.Combine(moved, "Trip")));
                // Mode 3 is neither copy nor move, and b.txt has already moved, so the call
                // reports false.
                Assert.False(fm.PasteFiles(dest, new[] { b }, 3, form.Handle));

                fm.FilePathList.Clear();
                fm.FilePathList.AddRange(new[] { Path.Combine(dest, "b.txt"), Path.Combine(moved, "Trip") });
                // With no argument, DeleteFiles removes every path in FilePathList, here one file
                // and one folder.
                Assert.True(fm.DeleteFiles());
                Assert.False(File.Exists(Path.Combine(dest, "b.txt")) || Directory.Exists(Path.Combine(moved, "Trip")));
                Assert.True(fm.DeleteFiles(Path.Combine(moved, "b.txt")));
                Assert.Empty(Directory.GetFileSystemEntries(moved));
                // A path that does not exist reports false.
                Assert.False(fm.DeleteFiles(Path.Combine(moved, "gone.txt")));
            }
        }

        [Fact]
        public void File_manager_keeps_a_file_renamed_to_its_own_name_and_pastes_nothing_without_a_drop_effect()
        {
            string root = Dir("same");
            string a = Touch(Path.Combine(root, "a.txt"));
            // The overwrite question is answered Yes: the file is not deleted as its own target.
            FileManager fm = new FileManager();
            fm.FilePathList.Add(root + "\\a.txt");
            // Renaming a.txt to "a" gives its own name a.txt. The Yes answer to the overwrite
            // question must not delete the file as its own target, so it keeps its 10 bytes.
            Assert.True(fm.FileRename("a"));
            Assert.Equal(10, File.ReadAllBytes(a).Length);

            // Files on the clipboard without a copy or cut effect: nothing to paste.
            OnUiThread(() =>
            {
                // The WinForms clipboard needs an STA thread, which is why these calls run through
                // OnUiThread. The data object holds only a FileDrop list, with no drop-effect
                // entry.
                Clipboard.SetDataObject(new DataObject(DataFormats.FileDrop, new[] { a }));
                // This overload filters by the .txt extension. With no copy or cut effect on the
                // clipboard, it reports false.
                Assert.False(fm.PasteFiles(Dir("dest"), new List<string> { ".txt" }, new List<string>()));
                // The clipboard is cleared so that a.txt does not stay on it for later tests.
                Clipboard.Clear();
            });
        }

        [Fact]
        public void File_manager_lists_one_level_of_files_of_the_given_types_and_files_of_one_name_and_two_types()
        {
            Touch(Path.Combine(dir, "a.txt"));
            Touch(Path.Combine(dir, "a.png"));
            Touch(Path.Combine(dir, "b.png"));
            Touch(Path.Combine(dir, "sub", "c.png"));
            FileManager fm = new FileManager();
            List<DirectorySource> found = new List<DirectorySource>();
            // Only the top level is read, so sub/c.png is left out, and the .png filter drops
            // a.txt.
            fm.GetOneLevelFilterFilesFromDirectory(dir, new List<string> { ".png" }, found);
            Assert.Equal(new[] { "a.png", "b.png" }, found.Select(f => f.Name).OrderBy(n => n));
            // a.txt and a.png share the key "a", so a name with two types gives one key. Key order
            // is not fixed, hence the sort.
            Assert.Equal(new[] { "a", "b" }, fm.GetAllDirectoryFullPathByDirectory(dir).Keys.Cast<string>().OrderBy(k => k));
        }

        [Fact]
        public void Startup_indexes_music_and_photos_in_every_sub_folder_and_prunes_unlisted_banners()
        {
            // These folders sit under the shipped module folders, not the test folder, so they are
            // added to `made` for Dispose.
            string music = Path.Combine(Constants.strModuleMusicFullPath, "Business"), photos = Path.Combine(Constants.strModuleAlbumFullPath, "Business");
            string region = Path.Combine(Constants.strBanerFullpath, "BizRegion");
            made.AddRange(new[] { music, photos, region });
            // One mp3 sits two folders deep and one sits at the top, to show that indexing reaches
            // every level. The .txt file must not be indexed.
            string top = Touch(Path.Combine(music, "top.mp3")), deep = Touch(Path.Combine(music, "a", "b", "deep.mp3")), other = Touch(Path.Combine(music, "a", "note.txt"));
            // q.JPG has an upper-case extension and still counts as a photo.
            string png = Touch(Path.Combine(photos, "p.png")), sub = Touch(Path.Combine(photos, "x", "q.JPG"));
            foreach (string banner in new[] { "Banner3", "Banner5", "default" })
                Directory.CreateDirectory(Path.Combine(region, "en", banner));
            XmlDocument ads = new XmlDocument();
            ads.Load(Constants.strAdsDownloadPath);
            // Removing every shipped entry leaves the test's entry as the only one that decides
            // which banners stay.
            ads.DocumentElement.RemoveAll();
            XmlElement entry = ads.CreateElement("Dashbanner");
            // Listing banner id 3 keeps Banner3, and the default folder stays too. Banner5 is not
            // listed, so it is pruned.
            foreach (string[] attr in new[] { new[] { "Region", "BizRegion" }, new[] { "Country", "zz" }, new[] { "LanguageCode", "en" }, new[] { "Dashbanner_ids", "3" }, new[] { "UpdateDashBoardSuccess", "True" } })
                entry.SetAttribute(attr[0], attr[1]);
            ads.DocumentElement.AppendChild(entry);
            ads.Save(Constants.strAdsDownloadPath);
            // Nulling the table lets the wait below see when Main has filled it again.
            SystemInfo.htNewFolderName = null;

            // The results are waited for rather than asserted at once, because the indexing and
            // pruning finish after Main returns.
            new prinoDorManager().Main();

            // A null entry means a file is not indexed. The wait ends when all four files are
            // indexed, the folder-name table is filled and Banner5 is gone.
            WaitFor(() => new[] { top, deep, png, sub }.All(f => SystemInfo.htprinoDorFiles[f] != null) && SystemInfo.htNewFolderName != null && !Directory.Exists(Path.Combine(region, "en", "Banner5")));
            // Each indexed file holds a list of objects. For music the first one is a
            // MusicFileInfoObject; for photos it is a DirectorySource.
            Assert.IsType<MusicFileInfoObject>(((List<object>)SystemInfo.htprinoDorFiles[deep])[0]);
            Assert.IsType<DirectorySource>(((List<object>)SystemInfo.htprinoDorFiles[sub])[0]);
            Assert.Null(SystemInfo.htprinoDorFiles[other]);
            Assert.True(Directory.Exists(Path.Combine(region, "en", "Banner3")) && Directory.Exists(Path.Combine(region, "en", "default")));
            Assert.Equal("Untitled Playlist", SystemInfo.htNewFolderName["UntitledPlaylist"]);
            Assert.Equal("New Folder", SystemInfo.htNewFolderName["NewFolder"]);
        }

        [Fact]
        public void A_photo_folder_opens_as_a_breadcrumb_of_its_parents_under_the_module_node()
        {
            string photos = Path.Combine(Constants.strModuleAlbumFullPath, "Business");
            made.Add(photos);
            string deep = Path.Combine(photos, "trip", "day1");
            Directory.CreateDirectory(Path.Combine(deep, "am"));
            // A path under the music folder maps to the music module's node.
            Assert.Equal("radNodMyMusics", TreeManager.GetTreeNodObjAttachByPath(Path.Combine(Constants.strModuleMusicFullPath, "x")).NodeName);
            Assert.Equal("prinoDor.Albums", TreeManager.GetTreeNodObjAttachByPath(deep).AssemblyName);
            // The parent folder comes back with a trailing separator.
            Assert.Equal(Path.Combine(photos, "trip") + Path.DirectorySeparatorChar, TreeManager.GetParentFolderPath(null, deep));
            using (Form form = new Form())
            {
                RadTreeView tree = new RadTreeView();
                form.Controls.Add(tree);
                new TreeManager().SetupMenu(tree, "radNodMyPhoto");
                // With true, the deep folder is opened as a chain of top-level nodes and selected.
                new TreeManager().CreateNewFolderAndChild(tree, deep, true);
                // Module node, Business, trip, day1 (selected) with its sub-folder am.
                Assert.Equal(new[] { "My Photos", "Business", "trip", "day1" }, tree.Nodes.Cast<RadTreeNode>().Select(n => n.Text));
                // The selected node's path ends with a separator.
                Assert.Equal(deep + Path.DirectorySeparatorChar, ((TreeNodObjAttach)tree.SelectedNode.Tag).FolderFullPath);
                // Child folder nodes store their path without a trailing separator.
                Assert.Equal(Path.Combine(deep, "am"), ((TreeNodObjAttach)tree.Nodes[3].Nodes[0].Tag).FolderFullPath);
                // The parent node may carry a trailing separator, so it is trimmed before
                // comparing.
                Assert.Equal(Path.Combine(photos, "trip"), ((TreeNodObjAttach)tree.Nodes[2].Tag).FolderFullPath.TrimEnd(Path.DirectorySeparatorChar));
                // The module folder itself selects the module node.
                new TreeManager().CreateNewFolderAndChild(tree, Constants.strModuleAlbumFullPath, false);
                Assert.Equal(new[] { "My Photos" }, tree.Nodes.Cast<RadTreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void The_file_watcher_keeps_the_file_table_current_and_reports_changes()
        {
            string music = Path.Combine(Constants.strModuleMusicFullPath, "BusinessWatch");
            made.Add(music);
            string a = Touch(Path.Combine(music, "a.mp3"));
            // The table is seeded by hand, so the watcher has an entry to move when the file is
            // renamed.
            SystemInfo.htprinoDorFiles[a] = new List<object> { new MusicFileInfoObject(new FileInfo(a)) };
            // global:: reaches the top-level prinoDorBLL namespace, not prinoDor.prinoDorBLL,
            // which is imported.
            global::prinoDorBLL.FileWatcherManager watcher = new global::prinoDorBLL.FileWatcherManager();
            watcher.FilesListener(music);
            List<string> seen = new List<string>();
            try
            {
                // No subscriber yet: a change must not break the watcher.
                string b = Path.Combine(music, "b.mp3");
                // The move is a rename inside the watched folder. The table should then hold b.mp3
                // and no a.mp3.
                File.Move(a, b);
                WaitFor(() => SystemInfo.htprinoDorFiles[b] != null && SystemInfo.htprinoDorFiles[a] == null);
                // The moved entry's object is updated to the new path, not only its key.
                Assert.Equal(b, ((FileInfoObj)((List<object>)SystemInfo.htprinoDorFiles[b])[0]).FullName);
                // FileSystemWatcher raises its events on pool threads, so the list is locked. For
                // created and deleted files the old path gives an empty name, hence the trailing
                // space in the expected strings.
                watcher.OnFileChanged += (op, path, old) => { lock (seen) seen.Add(op + " " + Path.GetFileName(path) + " " + Path.GetFileName(old)); };
                string c = Touch(Path.Combine(music, "c.mp3"));
                WaitFor(() => SystemInfo.htprinoDorFiles[c] != null);
                File.Delete(b);
                WaitFor(() => SystemInfo.htprinoDorFiles[b] == null);
                WaitFor(() => { lock (seen) return seen.Contains("Created c.mp3 ") && seen.Contains("Deleted b.mp3 "); });
            }
            finally
            {
                // The watcher is stopped even when a wait fails, so it does not report changes
                // during later tests.
                watcher.CancelListener();
            }
            // CancelListener on a watcher that never listened is expected to return without
            // throwing.
            new global::prinoDorBLL.FileWatcherManager().CancelListener();
        }

        [Fact]
        public void The_file_watcher_drops_a_deleted_file_from_its_folders_list()
        {
            string folder = Dir("watch");
            string x = Touch(Path.Combine(folder, "x.txt")), y = Touch(Path.Combine(folder, "y.txt"));
            // The folder's own list of entries is stored under the folder's key. The test keeps a
            // reference to it.
            List<object> listed = new List<object> { new DirectorySource(new FileInfo(x)), new DirectorySource(new FileInfo(y)) };
            SystemInfo.htprinoDorFiles[folder] = listed;
            global::prinoDorBLL.FileWatcherManager watcher = new global::prinoDorBLL.FileWatcherManager();
            watcher.FilesListener(folder);
            try
            {
                File.Delete(x);
                // The watcher removes x.txt from this same list object, leaving only y.txt.
                WaitFor(() => listed.Count == 1);
                Assert.Equal(y, ((FileInfoObj)listed[0]).FullName);
            }
            finally
            {
                watcher.CancelListener();
                // The folder's key is removed so that the shared table does not keep a stale
                // entry.
                SystemInfo.htprinoDorFiles.Remove(folder);
            }
        }

        [Fact]
        public void Removing_all_child_nodes_empties_the_parent()
        {
            RadTreeNode parent = new RadTreeNode();
            foreach (string name in new[] { "a", "b", "c", "d" })
                parent.Nodes.Add(new RadTreeNode { Name = name });
            // The last child has two children of its own, so removal has to cope with nested
            // nodes.
            parent.Nodes[3].Nodes.Add(new RadTreeNode { Name = "e" });
            parent.Nodes[3].Nodes.Add(new RadTreeNode { Name = "f" });
            TreeManager.RemoveAllChildNodes(parent);
            Assert.Equal(0, parent.Nodes.Count);
        }

        [Fact]
        public void Public_file_calls_unzip_an_app_check_modules_and_fill_a_list_view()
        {
            // UnZipFile: %TEMP%\<AppID>.zip → Apps\<AppName><entry ext> for each entry, the zip deleted.
            string appId = "biz" + Guid.NewGuid().ToString("N");
            string zip = Path.Combine(Path.GetTempPath(), appId + ".zip");
            // The entries "bin/Game.exe" and "bin/Game.dll" should become Apps\BizApp.exe and
            // Apps\BizApp.dll: the entry's folder and name are dropped and only its extension is
            // kept.
            using (ZipOutputStream z = new ZipOutputStream(File.Create(zip)))
                foreach (string name in new[] { "bin/Game.exe", "bin/Game.dll" })
                {
                    z.PutNextEntry(new ZipEntry(name));
                    z.Write(new byte[] { 1, 2, 3 }, 0, 3);
                }
            // A download manager is created only when none exists, so one set up earlier is
            // reused.
            if (SystemInfo.prinoDorDM == null) SystemInfo.prinoDorDM = new Melrito.DownloadManager();
            Melrito.statusPair status = new Melrito.statusPair { AppID = appId, item = new Melrito.DownLoadItem { AppID = appId, AppName = "BizApp" } };
            bool notEnoughSpace = false;
            Directory.CreateDirectory(Constants.strModuleAppsFullPath);
            // These are the two files the unzip should create. They are files, so Dispose skips
            // them and the finally below deletes them.
            made.AddRange(new[] { Path.Combine(Constants.strModuleAppsFullPath, "BizApp.exe"), Path.Combine(Constants.strModuleAppsFullPath, "BizApp.dll") });
            try
            {
                Assert.True(FileManager.UnZipFile(status, ref notEnoughSpace));
                Assert.True(File.Exists(made[made.Count - 2]) && File.Exists(made[made.Count - 1]));
                Assert.False(File.Exists(zip) || notEnoughSpace);
                // The zip was deleted by the first call, so a second unzip has nothing to read and
                // reports false.
                Assert.False(FileManager.UnZipFile(status, ref notEnoughSpace));
            }
            finally
            {
                foreach (string f in made.Skip(made.Count - 2)) File.Delete(f);
            }

            // IsExistItem: the module folder (from the tree XML) holds a visible folder or a file of its kind.
            string video = Path.Combine(Constants.strModuleVideoFullPath, "Business");
            made.Add(video);
            Directory.CreateDirectory(video);
            // The Business folder under the video module is enough for the module to count as
            // having items.
            Assert.True(FileManager.IsExistItem("MyVideo", NavigationItem.nVideos));
            // The list and its order are File, Album, Music, Apps; the video folder is not among
            // them.
            Assert.Equal(new[] { Constants.strModuleFileFullPath, Constants.strModuleAlbumFullPath, Constants.strModuleMusicFullPath, Constants.strModuleAppsFullPath }, FileManager.GetAllModuleFilePath());

            // The list view of a folder: a row per entry with its path; search rows; rows under a folder.
            string folder = Dir("list");
            Touch(Path.Combine(folder, "n.txt"));
            Dir("list", "sub");
            Touch(Path.Combine(folder, "sub", "s.txt"));
            using (Form form = new Form())
            {
                // The view needs a LargeImageList, because the manager adds an image for its rows,
                // here two images for two rows.
                ListView view = new ListView { LargeImageList = new ImageList() };
                form.Controls.Add(view);
                ListViewManager lvm = new ListViewManager(view, form);
                lvm.CreateFilesViewItems(folder);
                Assert.Equal(new[] { "n.txt", "sub" }, view.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t));
                Assert.Equal(2, view.LargeImageList.Images.Count);
                List<DirectorySource> found = new List<DirectorySource>();
                // The keyword "s" with the .txt filter finds sub/s.txt; n.txt does not contain an
                // s.
                new FileManager().GetAllFilesByKeyWordFromDirectory(folder, "s", found, new List<string> { ".txt" });
                lvm.AddSearchItems(found);
                // Search rows replace the folder's rows, so only s.txt is shown.
                Assert.Equal(new[] { "s.txt" }, view.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void The_rows_under_a_folder_are_its_own_and_not_those_of_a_folder_whose_name_starts_alike()
        {
            string album = Path.Combine(dir, "Album1");
            Touch(Path.Combine(album, "a.png"));
            // "Album10" starts with the same characters as "Album1", so a plain prefix match on
            // the path would include b.png.
            Touch(Path.Combine(dir, "Album10", "b.png"));
            using (Form form = new Form())
            {
                ListViewManager lvm = new ListViewManager(new ListView { LargeImageList = new ImageList() }, form);
                List<DirectorySource> found = new List<DirectorySource>();
                // An empty keyword matches every .png below the test folder, so both a.png and
                // b.png become rows.
                new FileManager().GetAllFilesByKeyWordFromDirectory(dir, "", found, new List<string> { ".png" });
                lvm.AddSearchItems(found);
                // Only a.png, which lies directly under Album1, is returned for that folder.
                Assert.Equal(new[] { Path.Combine(album, "a.png") }, lvm.FindItemByParentPath(album).Select(i => ((TreeViewFolderData)i.Tag).FullPath));
            }
        }

        [Fact]
        public void The_parents_of_a_folder_below_a_root_are_listed_once_each_from_the_top()
        {
            string deep = Dir("docs", "deep");
            // The result lists each folder below the root down to the target, top first, without
            // the root.
            Assert.Equal(new[] { Path.Combine(dir, "docs"), deep }, FileManager.GetAllParentFullPath(dir, deep));
            // When the folder is the root itself, the root alone comes back.
            Assert.Equal(new[] { dir }, FileManager.GetAllParentFullPath(dir, dir));
        }
    }
}
