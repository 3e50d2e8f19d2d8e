/*
 * Tests the main window's music player and its two photo slideshows (the preview and the
 * full-screen show) against fixture files written once by the static constructor. Each test runs
 * its body through OnMainWindow or OnUiThread from TestHelper. Shared helpers open a module, find
 * rows in the current view's ListView and map a row to its file through the TreeViewFolderData in
 * its Tag. Private handlers and fields are reached by reflection. Tests that replace static
 * slideshow state (hashPath, strRecordpath, strCurrNodeText) restore it in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using prinoDor.Albums;
using prinoDor.Entities;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using Telerik.WinControls.UI;
using Xunit;
using static prinoDor.Tests.TestHelper;

namespace prinoDor.Tests
{
    /// <summary>
    /// Music playback and the photo slideshow of the main window as Program.Main creates it (SystemInfo.Init,
    /// new frmMain), shown under Xvfb on testdrive/Music/Player and testdrive/Photos/Player Album.
    /// </summary>
    public class PlayerTests
    {
        /// <summary>
        /// Folders under the music and album module roots that every test reads from, filled by the
        /// static constructor.
        /// </summary>
        static readonly string Music = Path.Combine(Constants.strModuleMusicFullPath, "Player");
        static readonly string Album = Path.Combine(Constants.strModuleAlbumFullPath, "Player Album");

        /// <summary>
        /// Runs once before the first test in this class, so all tests see the same three tracks
        /// and four album files.
        /// </summary>
        static PlayerTests()
        {
            Directory.CreateDirectory(Music);
            Directory.CreateDirectory(Album);
            // "pl short" lasts a quarter second at 128 kbit/s, the others a minute at 32 kbit/s.
            File.WriteAllBytes(Path.Combine(Music, "pl short.mp3"), Mp3());
            File.WriteAllBytes(Path.Combine(Music, "pl long1.mp3"), Mp3(null, 0x10, 104, 2300));
            File.WriteAllBytes(Path.Combine(Music, "pl long2.mp3"), Mp3(null, 0x10, 104, 2300));
            for (int i = 1; i <= 3; i++)
                Picture(Path.Combine(Album, "pa" + i + ".png"), 20 * i, 10);
            // A text file with a .jpg name stands for a broken picture; it is also why the opened
            // album shows four rows.
            File.WriteAllText(Path.Combine(Album, "pa2 broken.jpg"), "not a picture");
        }

        [Fact]
        public void A_double_click_on_a_track_plays_it_and_highlights_its_row_in_a_folder_and_a_playlist_view()
        {
            OnMainWindow(form =>
            {
                OpenMusic(form);
                PlayAndCheck(form, "pl long1.mp3");

                // The GUID suffix keeps the playlist name unique, so Find(..., true).Single()
                // below matches exactly one node.
                PlayListItem list = new PlayListItem { PlayListName = "Player list " + Guid.NewGuid().ToString("N"), PlayListIndex = PlayListManager.GetMaxPlayListIndex() };
                PlayListManager.AddPlayList(list);
                // Added as long2 then long1, so long2 is row 0 of the playlist view.
                foreach (string track in new[] { "pl long2.mp3", "pl long1.mp3" })
                    PlayListManager.AddMusicInPlayList(list, new MusicItem { FullPath = "\\Player\\" + track, MusicName = track });
                TreeManager.LoadPlayList(form.MainTree, "radNodMyPlayList");
                form.MainTree.Nodes.Find(list.PlayListName, true).Single().Selected = true;
                // The view must switch to the playlist and list both tracks before a row can be
                // double-clicked.
                WaitFor(() => form.CurrentAttach.IsBelongPlayList && Rows(form).Count == 2);
                PlayAndCheck(form, "pl long2.mp3");
                // OnMainWindow answers the delete question Yes.
                PlayListManager.DelPlayList(list);
            });
        }

        [Fact]
        public void Next_previous_and_the_end_of_a_track_step_through_the_play_order()
        {
            OnMainWindow(form =>
            {
                OpenMusic(form);
                // "pl short" ends after a quarter second, so the player should move on by itself
                // to the next row in the play order.
                int start = PlayAndCheck(form, "pl short.mp3");
                int count = SystemInfo.infoHashlist.Count;
                // The modulo wraps past the last row: with start 2 and 3 tracks, (2 + 1) % 3 plays
                // row 0.
                WaitFor(() => Playing(form, (start + 1) % count));
                // Next moves from start+1 to start+2, then Previous returns to start+1, again
                // modulo the count.
                form.btnNext.PerformClick();
                Assert.True(Playing(form, (start + 2) % count));
                form.btnPrevious.PerformClick();
                Assert.True(Playing(form, (start + 1) % count));
                // Pause and then Play must resume the same track, not restart the order.
                form.btnPause.PerformClick();
                Assert.Equal(WMPLib.WMPPlayState.wmppsPaused, form.mediaPlayer.playState);
                form.btnPlay.PerformClick();
                Assert.True(Playing(form, (start + 1) % count));
            });
        }

        [Fact]
        public void Deleting_the_playing_track_from_the_view_stops_it_shows_nothing_playing_and_Next_plays_from_the_order_left()
        {
            // A one-minute track made only for this test, so the folder shows four rows until it
            // is deleted.
            string gone = Path.Combine(Music, "pl gone.mp3");
            File.WriteAllBytes(gone, Mp3(null, 0x10, 104, 2300));
            OnMainWindow(form =>
            {
                OpenMusic(form, 4);
                PlayAndCheck(form, "pl gone.mp3");
                // Calls the view's delete menu handler directly, with a null sender.
                form.CurrentView.GetType().GetMethod("radMenuDelete_Click").Invoke(form.CurrentView, new object[] { null, EventArgs.Empty });
                Assert.False(File.Exists(gone));
                Assert.Equal(WMPLib.WMPPlayState.wmppsStopped, form.mediaPlayer.playState);
                // Reads the private lblPlaying label of frmMain, which must be emptied once the
                // playing track is gone.
                Assert.Equal("", ((Label)typeof(frmMain).GetField("lblPlaying", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text);
                Assert.DoesNotContain(Rows(form), r => r.Selected);
                // The play order drops from four entries to the three fixture tracks.
                Assert.Equal(3, SystemInfo.infoHashlist.Count);
                form.btnNext.PerformClick();
                // Next plays whatever row SystemInfo.MusicIndex points at afterwards, and that
                // must not be the deleted file.
                Assert.True(Playing(form, SystemInfo.MusicIndex));
                Assert.NotEqual(gone, form.mediaPlayer.URL);
            });
        }

        [Fact]
        public void An_album_or_a_broken_picture_clicked_shows_in_the_preview()
        {
            OnMainWindow(form =>
            {
                // Starts at the album root, where selecting the album folder itself should fill
                // the preview.
                OpenAlbums(form, false);
                Select(form, Album);
                // strRecordpath must point inside the album, and the preview must be visible with
                // an image.
                WaitFor(() => frmSildeShowMainPath().StartsWith(Album) && Shows(form));
                // Kept so that selecting the broken picture can be shown to replace the preview
                // with a new form.
                Form preview = form.slideShowPreview;
                OpenAlbums(form, true);
                Select(form, Path.Combine(Album, "pa2 broken.jpg"));
                // Lets the selection handlers run before the preview is checked.
                Application.DoEvents();
                Assert.NotSame(preview, form.slideShowPreview);
                Assert.False(form.slideShowPreview.IsDisposed);
            });
        }

        [Fact]
        public void Play_steps_the_pictures_past_a_broken_one()
        {
            OnMainWindow(form =>
            {
                OpenAlbums(form, true);
                // Starts the slideshow from the opened album.
                Bar(form, "Play");
                HashSet<string> shown = new HashSet<string>();
                // HashSet.Add returns false for a path already seen, so the condition only passes
                // on a poll that records a new path once at least three .png paths have been
                // collected, proving the show got past the broken file.
                WaitFor(() => shown.Add(frmSildeShowMainPath()) && shown.Count(p => p.EndsWith(".png")) >= 3, 30);
                Assert.False(form.slideShowPreview.IsDisposed);
            });
        }

        [Fact]
        public void Max_opens_the_full_screen_slideshow_modally_and_the_preview_keeps_its_last_picture()
        {
            OnMainWindow(form =>
            {
                OpenAlbums(form, true);
                // The full-screen show moves on to a picture (pa1 2:1, pa3 6:1) other than the preview's.
                int last = frmSildeShowMainPath().EndsWith("pa3.png") ? 1 : 3;
                Form shown = null;
                Image picture = null;
                // The timer ticks on the UI thread while Bar(form, "Max") is still running, so it
                // can reach and close the modal full-screen form.
                System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 500 };
                close.Tick += delegate
                {
                    // Returns until the full-screen form exists; then it feeds that form the other
                    // picture, records its background image and closes it, which lets Bar return.
                    shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "frmSildeShowMain1");
                    if (shown == null)
                        return;
                    shown.GetType().GetMethod("AddSiglePicture").Invoke(shown, new object[] { Path.Combine(Album, "pa" + last + ".png") });
                    picture = shown.BackgroundImage;
                    shown.Close();
                };
                close.Start();
                Bar(form, "Max");
                // Stopped so that the timer cannot tick again after the show has been closed.
                close.Stop();
                Assert.NotNull(picture);
                Assert.False(shown.Visible);
                Image preview = form.slideShowPreview.Controls.OfType<PictureBox>().Single().Image;
                // The preview must show the full-screen show's last picture: with last = 3 the
                // ratio must lie in 5.5 to 6.5, matching pa3's 60x10.
                Assert.InRange(preview.Width / (double)preview.Height, last * 2 - 0.5, last * 2 + 0.5);
            });
        }

        [Fact]
        public void Both_slideshows_step_one_picture_from_the_one_shown_and_free_the_picture_they_replace()
        {
            string pa1 = Path.Combine(Album, "pa1.png"), pa3 = Path.Combine(Album, "pa3.png");
            // The static path table is shared with the rest of the program; it is swapped for a
            // two-entry table and restored in finally.
            Hashtable shared = PhotoAlbumViewerElement.hashPath;
            PhotoAlbumViewerElement.hashPath = new Hashtable { { 0, pa1 }, { 1, pa3 } };
            // Resets static slideshow state that an earlier test may have left set.
            USlideShowControlerLeft.isPlay = false;
            frmSildeShowMain.strRecordpath = string.Empty;
            try
            {
                OnUiThread(() =>
                {
                    Start();
                    frmSildeShowMain preview = new frmSildeShowMain(pa1, false);
                    using (preview)
                    {
                        preview.Show();
                        Image first = preview.Controls.OfType<PictureBox>().Single().Image;
                        // A tick shows the next picture; Forward and Next then step from it.
                        Call(preview, "timer1_Tick", null, EventArgs.Empty);
                        // The tick moves from pa1 to pa3 and must dispose the pa1 image it
                        // replaces.
                        Assert.Equal(pa3, frmSildeShowMain.strRecordpath);
                        Assert.True(Disposed(first));
                        // Steps back from pa3 to pa1.
                        preview.ForwardPreImg();
                        Assert.Equal(pa1, frmSildeShowMain.strRecordpath);
                        // A tick moves to pa3 again; Next then wraps from the last entry of the
                        // two-entry table back to pa1.
                        Call(preview, "timer1_Tick", null, EventArgs.Empty);
                        preview.ForwardNextImg();
                        Assert.Equal(pa1, frmSildeShowMain.strRecordpath);
                    }
                    // A disposed preview no longer takes the full-screen show's picture.
                    Assert.DoesNotContain(preview, (frmSildeShowMain.ChangeNowPhoto?.GetInvocationList() ?? new Delegate[0]).Select(d => d.Target));

                    // Cleared so that the full-screen show starts from its own picture and not
                    // from the preview's last path.
                    frmSildeShowMain.strRecordpath = string.Empty;
                    using (frmSildeShowMain1 show = new frmSildeShowMain1(pa1))
                    {
                        show.Show();
                        Image shown = show.BackgroundImage;
                        Call(show, "timer1_Tick", null, EventArgs.Empty);
                        // Ratio 6 means pa3 is now shown; the earlier pa1 image must have been
                        // disposed.
                        Assert.Equal(6, Ratio(show.BackgroundImage));
                        Assert.True(Disposed(shown));
                        // Forward returns to pa1 (ratio 2); the next tick and Next then step from
                        // pa3 and wrap back to pa1.
                        Call(show, "picForward_Click", null, EventArgs.Empty);
                        Assert.Equal(2, Ratio(show.BackgroundImage));
                        Call(show, "timer1_Tick", null, EventArgs.Empty);
                        Call(show, "picNext_Click", null, EventArgs.Empty);
                        Assert.Equal(2, Ratio(show.BackgroundImage));
                    }
                });
            }
            finally { PhotoAlbumViewerElement.hashPath = shared; }
        }

        [Fact]
        public void The_preview_lists_a_read_only_folder_and_the_full_screen_show_the_picture_folder_at_the_album_root()
        {
            // Saves both statics restored in the finally block; the empty table and the root node
            // text put the show at the album root.
            Hashtable shared = PhotoAlbumViewerElement.hashPath;
            string node = frmSildeShowMain.strCurrNodeText;
            PhotoAlbumViewerElement.hashPath = new Hashtable();
            USlideShowControlerLeft.isPlay = false;
            frmSildeShowMain.strRecordpath = string.Empty;
            frmSildeShowMain.strCurrNodeText = "radNodMyAlbums";
            try
            {
                OnUiThread(() =>
                {
                    Start();
                    // With an empty path table, the full-screen show must still display pa1, whose
                    // ratio is 2.
                    using (frmSildeShowMain1 show = new frmSildeShowMain1(Path.Combine(Album, "pa1.png")))
                    {
                        show.Show();
                        Assert.Equal(2, Ratio(show.BackgroundImage));
                    }
                    // Makes the album folder read-only; the inner finally clears the flag so later
                    // tests can still write to it.
                    new DirectoryInfo(Album).Attributes |= FileAttributes.ReadOnly;
                    try
                    {
                        // The preview is given the folder itself and must still load a picture
                        // from it.
                        using (frmSildeShowMain preview = new frmSildeShowMain(Album, false))
                        {
                            preview.Show();
                            Assert.NotNull(preview.Controls.OfType<PictureBox>().Single().Image);
                        }
                    }
                    finally { new DirectoryInfo(Album).Attributes &= ~FileAttributes.ReadOnly; }
                });
            }
            finally
            {
                PhotoAlbumViewerElement.hashPath = shared;
                frmSildeShowMain.strCurrNodeText = node;
            }
        }

        [Fact]
        public void The_full_screen_size_of_a_landscape_picture_keeps_its_proportions()
        {
            OnUiThread(() =>
            {
                // A 200x100 picture in a 400x300 form fills the width at 400, and keeping 2:1
                // gives a height of 200, which fits within 300.
                using (frmSildeShowMain1 show = new frmSildeShowMain1 { Width = 400, Height = 300 })
                using (Bitmap picture = new Bitmap(200, 100))
                    Assert.Equal(new Size(400, 200), show.SetSize(picture));
            });
        }

        /// <summary>
        /// Rounds the width-to-height ratio to a whole number, so pa1 gives 2 and pa3 gives 6.
        /// </summary>
        static int Ratio(Image picture)
        {
            return (int)Math.Round(picture.Width / (double)picture.Height);
        }

        /// <summary>
        /// A live image never has a negative width, so this returns false; reading Width from a
        /// disposed System.Drawing image throws ArgumentException, which counts as disposed.
        /// </summary>
        static bool Disposed(Image picture)
        {
            try { return picture.Width < 0; }
            catch (ArgumentException) { return true; }
        }

        /// <summary>
        /// Clicks the music module, selects its Player node, and waits until the detail view lists
        /// the music folder with the expected number of rows.
        /// </summary>
        static void OpenMusic(frmMain form, int rows = 3)
        {
            ClickModule(form, "radNodMyMusics");
            WaitFor(() => form.MainTree.Nodes.Find("Player", true).Length == 1);
            form.MainTree.Nodes.Find("Player", true)[0].Selected = true;
            WaitFor(() => form.CurrentView.GetType().Name == "frmMusicViewDetails" && form.CurrentAttach.FolderFullPath == Music && Rows(form).Count == rows);
        }

        /// <summary>The album root, or (<paramref name="inside"/>) the test album opened by a double-click on it.</summary>
        static void OpenAlbums(frmMain form, bool inside)
        {
            // Waits until the album view and the slideshow bar exist and the album folder is
            // listed as a row.
            ClickModule(form, "radNodMyAlbums");
            WaitFor(() => form.CurrentView.GetType().Name == "frmAlbumsViewDetails" && form.slideShowBar != null && Rows(form).Any(r => FileOf(r) == Album));
            if (!inside)
                return;
            // Calls the view's private FullPathExecute with the album path, in place of a
            // double-click on its row.
            form.CurrentView.GetType().GetMethod("FullPathExecute", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.CurrentView, new object[] { Album });
            // Four rows are the three pictures and the broken file.
            WaitFor(() => form.CurrentAttach.FolderFullPath == Album && Rows(form).Count == 4 && Shows(form));
        }

        static void ClickModule(frmMain form, string module)
        {
            // Uses the first ToolStrip that has an item keyed by the module name; the indexer
            // gives null for ToolStrips without that key.
            form.Controls.OfType<ToolStrip>().Select(s => s.Items[module]).First(i => i != null).PerformClick();
        }

        /// <summary>Double-clicks the row of <paramref name="track"/>; returns its row index, which must then be playing and highlighted.</summary>
        static int PlayAndCheck(frmMain form, string track)
        {
            // Clearing the other selected rows first matters because Playing requires exactly one
            // selected row.
            ListViewItem row = Rows(form).First(r => FileOf(r) == Path.Combine(Music, track));
            row.ListView.SelectedItems.Clear();
            row.Selected = true;
            // Raises both the mouse double-click and the plain double-click events on the list, so
            // a handler on either one runs.
            foreach (string raise in new[] { "OnMouseDoubleClick", "OnDoubleClick" })
                typeof(ListView).GetMethod(raise, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(row.ListView, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 1, 1, 0) });
            // Checked without waiting, so playback must have started by the time the handlers
            // return.
            Assert.True(Playing(form, row.Index));
            return row.Index;
        }

        /// <summary>The player plays the row at <paramref name="index"/> and that row alone is highlighted.</summary>
        static bool Playing(frmMain form, int index)
        {
            // True only if URL, play state, SystemInfo.MusicIndex and the single selection all
            // agree on this row.
            ListViewItem row = Rows(form)[index];
            return form.mediaPlayer.URL == FileOf(row) && form.mediaPlayer.playState == WMPLib.WMPPlayState.wmppsPlaying
                && SystemInfo.MusicIndex == index && row.ListView.SelectedItems.Count == 1 && row.Selected;
        }

        static void Select(frmMain form, string path)
        {
            ListViewItem row = Rows(form).First(r => FileOf(r) == path);
            // Focus and selection are set together, as a click would set them.
            row.Focused = true;
            row.Selected = true;
        }

        static bool Shows(frmMain form)
        {
            // The preview must exist, be undisposed and visible, and its single PictureBox must
            // hold an image.
            return form.slideShowPreview != null && !form.slideShowPreview.IsDisposed && form.slideShowPreview.Visible
                && form.slideShowPreview.Controls.OfType<PictureBox>().Single().Image != null;
        }

        static string frmSildeShowMainPath()
        {
            // Reads the static strRecordpath field by reflection, looking up the type by its
            // assembly-qualified name.
            return (string)Type.GetType("prinoDor.Albums.frmSildeShowMain, prinoDor.Albums").GetField("strRecordpath").GetValue(null);
        }

        /// <summary>Clicks the slideshow bar's button tagged <paramref name="tag"/>.</summary>
        static void Bar(frmMain form, string tag)
        {
            // The bar's buttons are PictureBoxes inside its first child control, picked by their
            // string Tag.
            PictureBox button = form.slideShowBar.Controls[0].Controls.OfType<PictureBox>().Single(p => (string)p.Tag == tag);
            // PictureBox has no PerformClick, so the protected OnClick is invoked by reflection.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
        }

        static List<ListViewItem> Rows(frmMain form)
        {
            // The ListView is either a direct child of the view or one level deeper; First throws
            // if neither exists.
            ListView list = form.CurrentView.Controls.OfType<ListView>().FirstOrDefault()
                ?? form.CurrentView.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<ListView>()).First();
            return list.Items.Cast<ListViewItem>().ToList();
        }

        static string FileOf(ListViewItem row)
        {
            // Every row's Tag is expected to hold a TreeViewFolderData; the cast throws on any
            // other value.
            return ((TreeViewFolderData)row.Tag).FullPath;
        }

    }
}
