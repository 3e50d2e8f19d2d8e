/*
 * Wraps an embedded Windows Media Player control: AddFile sets its URL, and Play, Resume, Stop and
 * Pause map to its controls. Every call swallows exceptions, so a failing player simply does
 * nothing.
 */
using prinoDor.Entities;
using prinoDor.Libraries;
using System.Windows.Forms;
using AxWMPLib;
namespace prinoDor.Music
{
    /// <summary>
    /// 播放器控件
    /// </summary>
    public class Mp3Player
    {
        private AxWindowsMediaPlayer myPlayer;
        /// <summary>
        /// Returns true when the media has ended, and also when reading the state throws.
        /// </summary>
        public bool IsPlayDone()
        {
            bool IsPlayDone = true;
            try
            {
                IsPlayDone = myPlayer.playState == WMPLib.WMPPlayState.wmppsMediaEnded;
            }
            catch 
            {
            }
            return IsPlayDone;
        }
        public Mp3Player(AxWindowsMediaPlayer mediaPlayer)
        {
            myPlayer = mediaPlayer;
        }
        public void AddFile(string path)
        {
            try
            {
                myPlayer.URL = path;
            }
            catch 
            {
            }
        }
        public void Play()
        {
            try
            {
                myPlayer.Ctlcontrols.play();
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Same call as Play; the player resumes a paused track from where it stopped.
        /// </summary>
        public void Resume()
        {
            try
            {
                myPlayer.Ctlcontrols.play();
            }
            catch 
            {
            }
        }

        public void Stop()
        {
            try
            {
                myPlayer.Ctlcontrols.stop();
            }
            catch 
            {
            }
        }

        public void Pause()
        {
            try
            {
                myPlayer.Ctlcontrols.pause();
            }
            catch 
            {
            }
        }
    }
}
