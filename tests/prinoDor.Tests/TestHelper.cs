using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using prinoDor.prinoDorBLL;
using prinoDor.Utility;
using Xunit;

namespace prinoDor.Tests
{
    /// <summary>
    /// What the tests share: files laid out under testdrive/ (mp3 frames, pictures), the start's set-up as
    /// Program.Main does it, a UI thread, the main window on it, and waiting while that thread's messages run.
    /// </summary>
    static class TestHelper
    {
        /// <summary>MPEG audio frames of <paramref name="length"/> bytes (bitrate byte <paramref name="rate"/>: 0x90 is
        /// 128 kbit/s, 0x10 32 kbit/s, at 44.1 kHz), then an ID3v1 tag naming <paramref name="artist"/> when given.</summary>
        public static byte[] Mp3(string artist = null, byte rate = 0x90, int length = 417, int count = 10)
        {
            IEnumerable<byte> frames = Enumerable.Repeat(new byte[] { 0xFF, 0xFB, rate, 0x00 }.Concat(new byte[length - 4]), count).SelectMany(b => b);
            if (artist == null)
                return frames.ToArray();
            byte[] tag = new byte[128];
            Encoding.ASCII.GetBytes("TAG").CopyTo(tag, 0);
            Encoding.ASCII.GetBytes(artist).CopyTo(tag, 33);
            return frames.Concat(tag).ToArray();
        }

        /// <summary>A PNG of the given size, last written in <paramref name="year"/> when given.</summary>
        public static void Picture(string path, int width = 8, int height = 8, int year = 0)
        {
            using (Bitmap picture = new Bitmap(width, height))
                picture.Save(path, ImageFormat.Png);
            if (year > 0)
                File.SetLastWriteTime(path, new DateTime(year, 1, 1));
        }

        /// <summary>What Program.Main sets up before the main window: SystemInfo and the new-folder names.</summary>
        public static void Start()
        {
            SystemInfo.Init();
            new prinoDorManager().InitNewFolder();
        }

        /// <summary>Calls the view's method <paramref name="method"/>, public or not, as its own handlers would.</summary>
        public static void Call(Form view, string method, params object[] args)
        {
            view.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, args);
        }

        /// <summary>Runs <paramref name="test"/> on a new STA thread, as the program's UI thread, and rethrows what it threw.</summary>
        public static void OnUiThread(Action test)
        {
            ExceptionDispatchInfo error = null;
            Thread ui = new Thread(() =>
            {
                try { test(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            if (error != null)
                error.Throw();
        }

        /// <summary>Runs <paramref name="test"/> on the main window as Program.Main creates it, shown with its first view
        /// open. No message box: an error box fails the test, a question is answered Yes.</summary>
        public static void OnMainWindow(Action<frmMain> test)
        {
            List<string> messages = new List<string>();
            Func<string, MessageBoxButtons, DialogResult> showMessage = SystemInfo.ShowMessage;
            SystemInfo.ShowMessage = delegate (string text, MessageBoxButtons buttons)
            {
                if (buttons == MessageBoxButtons.OK)
                    messages.Add(text + Environment.StackTrace);
                return DialogResult.Yes;
            };
            try
            {
                OnUiThread(() =>
                {
                    Start();
                    using (frmMain form = new frmMain())
                    {
                        form.Show();
                        WaitFor(() => form.CurrentAttach.FolderFullPath != null && form.CurrentView != null && form.CurrentView.Visible);
                        try { test(form); }
                        finally { form.Close(); }
                    }
                });
            }
            finally { SystemInfo.ShowMessage = showMessage; }
            Assert.True(messages.Count == 0, string.Join("\n", messages));
        }

        /// <summary>Waits until <paramref name="done"/>, running the thread's messages meanwhile.</summary>
        public static void WaitFor(Func<bool> done, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>The modules of the shipped tree XML, as the tool bar's buttons are named.</summary>
        public static IEnumerable<string> Modules()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Constants.strTreeManagerFullPath);
            return doc.SelectNodes("/Tree/TreeMannger/FirstLevelNode").Cast<XmlNode>().Select(n => n.Attributes["Name"].Value).ToList();
        }
    }
}
