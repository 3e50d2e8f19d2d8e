using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxWMPLib;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;

namespace prinoDor
{
    /// <summary>
    /// The main window's music player (the media player control and an Mp3Player over it, playing
    /// through the play order the music views publish in SystemInfo.infoHashlist) and, while an
    /// albums or photos view is open, the slideshow preview and its control bar. The module
    /// assemblies reference this one, so their types are reached by reflection.
    /// </summary>
    public partial class frmMain
    {
        internal AxWindowsMediaPlayer mediaPlayer = new AxWindowsMediaPlayer { Size = Size.Empty };
        internal Button btnPlay = new Button { Text = "Play" }, btnPause = new Button { Text = "Pause" }, btnStop = new Button { Text = "Stop" },
            btnPrevious = new Button { Text = "Previous" }, btnNext = new Button { Text = "Next" };
        private Label lblPlaying = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
        private Timer playTimer = new Timer { Interval = 1000 };
        /// <summary>prinoDor.Music.Mp3Player; null when the music module is missing.</summary>
        private object mp3Player;
        /// <summary>prinoDor.Albums.USlideShowControlerLeft and frmSildeShowMain, while an albums or photos view is open.</summary>
        internal Control slideShowBar;
        internal Form slideShowPreview;

        partial void SetupPlayer()
        {
            Type player = Type.GetType("prinoDor.Music.Mp3Player, prinoDor.Music");
            if (player == null)
                return;
            mp3Player = Activator.CreateInstance(player, mediaPlayer);
            FlowLayoutPanel controls = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            controls.Controls.AddRange(new Control[] { mediaPlayer, btnPrevious, btnPlay, btnPause, btnStop, btnNext, lblPlaying });
            pnlBottom.Controls.Add(controls);
            btnPlay.Click += delegate
            {
                if (mediaPlayer.playState == WMPLib.WMPPlayState.wmppsPaused)
                    Run(mp3Player, "Resume");
                else if (mediaPlayer.playState != WMPLib.WMPPlayState.wmppsPlaying)
                    PlayTrack(SystemInfo.MusicIndex);
            };
            btnPause.Click += delegate { Run(mp3Player, mediaPlayer.playState == WMPLib.WMPPlayState.wmppsPaused ? "Resume" : "Pause"); };
            btnStop.Click += delegate { Run(mp3Player, "Stop"); };
            btnPrevious.Click += delegate { PlayTrack(SystemInfo.MusicIndex - 1); };
            btnNext.Click += delegate { PlayTrack(SystemInfo.MusicIndex + 1); };
            playTimer.Tick += delegate
            {
                if ((bool)Run(mp3Player, "IsPlayDone"))
                    PlayTrack(SystemInfo.MusicIndex + 1);
            };
            playTimer.Start();
            SystemInfo.MydelegateMusicDelete = MusicDeleted;
        }

        /// <summary>A music view's double-click: plays that file.</summary>
        private void PlayMusic(string fullPath)
        {
            SystemInfo.MusicIndex = SystemInfo.playlistFind(fullPath);
            Run(mp3Player, "AddFile", fullPath);
            lblPlaying.Text = Path.GetFileName(fullPath);
            Run(mp3Player, "Play");
        }

        /// <summary>Plays the track at <paramref name="index"/> of the play order (wrapping round) and highlights its row.</summary>
        private void PlayTrack(int index)
        {
            int count = SystemInfo.infoHashlist.Count;
            if (count == 0)
                return;
            PlayMusic((string)SystemInfo.infoHashlist[(index + count) % count]);
            Call(CurrentView, "MusicIndex_click", null, EventArgs.Empty);
        }

        /// <summary>
        /// A view deleted music files and rebuilt the play order; a deleted track that is playing stops
        /// and nothing shows as playing (the rebuilt order lacks it, so the view highlighted its first row).
        /// </summary>
        private void MusicDeleted()
        {
            if (FileManager.FileExists(mediaPlayer.URL))
                return;
            Run(mp3Player, "Stop");
            lblPlaying.Text = "";
            foreach (ListView list in CurrentView.Controls.OfType<ListView>())
                list.SelectedItems.Clear();
        }

        partial void OnViewOpened(Form view)
        {
            EventInfo music = view.GetType().GetEvent("MyMusicItemDoubleClicked");
            if (music != null && mp3Player != null)
                music.AddEventHandler(view, new OnMp3PlayerEventHandler(PlayMusic));
            EventInfo photo = view.GetType().GetEvent("MyItemClicked");
            if (photo == null)
                return;
            Assembly albums = view.GetType().Assembly;
            albums.GetType("prinoDor.Albums.frmSildeShowMain").GetField("strCurrNodeText").SetValue(null, CurrentAttach.NodeName);
            slideShowBar = (Control)Activator.CreateInstance(albums.GetType("prinoDor.Albums.USlideShowControlerLeft"));
            slideShowBar.Dock = DockStyle.Top;
            pnlRight.Controls.Add(slideShowBar);
            Run(slideShowBar, "Reload");
            Hook(slideShowBar, "MyPhotoLoadClicked", delegate { Call(CurrentView, "PhotoLoadPath_Click", null, EventArgs.Empty); });
            Hook(slideShowBar, "MyPlayButtonClicked", delegate { Call(slideShowPreview, "StartSlideShow"); });
            Hook(slideShowBar, "MyStopButtonClicked", delegate { Call(slideShowPreview, "StopSlideShow"); });
            Hook(slideShowBar, "MyPreButtonClicked", delegate { Call(slideShowPreview, "ForwardPreImg"); });
            Hook(slideShowBar, "MyNextButtonClicked", delegate { Call(slideShowPreview, "ForwardNextImg"); });
            // The full-screen slideshow hands its picture back to the preview through frmSildeShowMain.ChangeNowPhoto when it closes.
            Hook(slideShowBar, "MyMaxButtonClicked", delegate
            {
                ((Form)Activator.CreateInstance(albums.GetType("prinoDor.Albums.frmSildeShowMain1"), slideShowBar.Tag.ToString())).ShowDialog(this);
            });
            photo.AddEventHandler(view, new OnAblumnsEventHandler(ShowPhoto));
            // The view raised MyItemClicked(its folder) in its Load, before this subscription.
            ShowPhoto(CurrentAttach.FolderFullPath);
        }

        /// <summary>Shows <paramref name="fullPath"/> (a picture or a folder) in a new preview, playing if the bar plays.</summary>
        private void ShowPhoto(string fullPath)
        {
            if (slideShowPreview != null)
                slideShowPreview.Dispose();
            Type preview = slideShowBar.GetType().Assembly.GetType("prinoDor.Albums.frmSildeShowMain");
            slideShowPreview = (Form)Activator.CreateInstance(preview, fullPath, slideShowBar.GetType().GetProperty("blnPlay").GetValue(slideShowBar));
            slideShowPreview.TopLevel = false;
            slideShowPreview.Height = 220;
            slideShowPreview.Dock = DockStyle.Top;
            pnlRight.Controls.Add(slideShowPreview);
            slideShowPreview.Show();
            // Showing the preview takes the keyboard; the view's list that was clicked gets it back.
            if (CurrentView.ActiveControl != null)
                CurrentView.ActiveControl.Focus();
        }

        partial void OnViewClosing(Form view)
        {
            if (slideShowBar == null)
                return;
            if (slideShowPreview != null)
                slideShowPreview.Dispose();
            slideShowBar.Dispose();
            slideShowPreview = null;
            slideShowBar = null;
        }

        /// <summary>Calls the public method <paramref name="method"/> of a module object.</summary>
        private static object Run(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method).Invoke(target, args);
        }

        /// <summary>Adds <paramref name="handler"/> to a module object's event.</summary>
        private static void Hook(object source, string name, EventHandler handler)
        {
            source.GetType().GetEvent(name).AddEventHandler(source, handler);
        }
    }
}
