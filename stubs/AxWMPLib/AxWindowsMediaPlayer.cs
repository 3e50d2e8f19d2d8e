// Stand-in for the Windows Media Player ActiveX control (AxWMPLib.AxWindowsMediaPlayer and WMPLib), which no
// registry serves. It renders nothing: it keeps the URL and the play state (a new URL starts playing, as the
// player's autoStart does), and a playing MP3 reaches "media ended" once its length (estimated from the first
// frame's bit rate) has elapsed; a missing file ends at once. It never throws.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsMediaEnded = 8,
        wmppsReady = 10
    }

    public interface IWMPControls
    {
        void play();
        void stop();
        void pause();
    }
}

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control, WMPLib.IWMPControls
    {
        private string url = "";
        private WMPLib.WMPPlayState state = WMPLib.WMPPlayState.wmppsUndefined;
        private readonly Stopwatch played = new Stopwatch();
        private TimeSpan length = TimeSpan.MaxValue;

        public string URL
        {
            get { return url; }
            set
            {
                url = value ?? "";
                length = Length(url);
                played.Reset();
                state = WMPLib.WMPPlayState.wmppsReady;
                Ctlcontrols.play(); // the player starts a new URL by itself (autoStart)
            }
        }

        public WMPLib.WMPPlayState playState
        {
            get
            {
                if (state == WMPLib.WMPPlayState.wmppsPlaying && played.Elapsed >= length)
                {
                    played.Reset();
                    state = WMPLib.WMPPlayState.wmppsMediaEnded;
                }
                return state;
            }
        }

        public WMPLib.IWMPControls Ctlcontrols { get { return this; } }

        void WMPLib.IWMPControls.play()
        {
            if (url.Length == 0) return;
            played.Start();
            state = WMPLib.WMPPlayState.wmppsPlaying;
        }

        void WMPLib.IWMPControls.stop()
        {
            played.Reset();
            state = WMPLib.WMPPlayState.wmppsStopped;
        }

        void WMPLib.IWMPControls.pause()
        {
            if (state != WMPLib.WMPPlayState.wmppsPlaying) return;
            played.Stop();
            state = WMPLib.WMPPlayState.wmppsPaused;
        }

        private static readonly int[] Mpeg1Layer3Kbps = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
        private static readonly int[] Mpeg2Layer3Kbps = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };

        /// <summary>Length of an MP3 from its size and first frame's bit rate; a missing file has none,
        /// anything else plays until stopped.</summary>
        private static TimeSpan Length(string path)
        {
            try
            {
                if (!File.Exists(path)) return TimeSpan.Zero;
                using (FileStream fs = File.OpenRead(path))
                {
                    byte[] head = new byte[10];
                    long start = 0;
                    if (fs.Read(head, 0, 10) == 10 && head[0] == 'I' && head[1] == 'D' && head[2] == '3')
                        start = 10 + ((head[6] & 0x7F) << 21 | (head[7] & 0x7F) << 14 | (head[8] & 0x7F) << 7 | (head[9] & 0x7F));
                    fs.Position = start;
                    int prev = fs.ReadByte(), cur;
                    for (int i = 0; i < 65536 && (cur = fs.ReadByte()) >= 0; i++, prev = cur)
                    {
                        if (prev != 0xFF || (cur & 0xE6) != 0xE2) continue; // frame sync, layer III
                        int kbps = ((cur & 0x08) != 0 ? Mpeg1Layer3Kbps : Mpeg2Layer3Kbps)[fs.ReadByte() >> 4 & 0x0F];
                        if (kbps == 0) break;
                        return TimeSpan.FromSeconds((fs.Length - start) * 8.0 / (kbps * 1000));
                    }
                }
            }
            catch { }
            return TimeSpan.MaxValue;
        }
    }
}
