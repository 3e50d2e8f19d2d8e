/*
 * Exercises the client's session, banner, update and usage-tracking calls and the navigation bar's
 * item handling against a UrFoozServer. The constructor starts that server on a loopback port,
 * serving zips and files written into a temporary folder. The constructor also saves the three
 * config files, points each service URL in the app config at that server and resets the WhatsNew
 * attributes, so every test starts from the same region "ZZ" state. Dispose writes the saved bytes
 * back, deletes the folders and reloads AdsManager. Downloads finish on other threads, so tests
 * poll config attributes and banner folders with WaitFor, and message boxes go into a list rather
 * than on screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using prinoDor.Entities;
using prinoDor.prinoDorBLL;
using prinoDor.prinoDorBLL.Manager;
using prinoDor.Utility;
using UrFoozService;
using Xunit;

namespace prinoDor.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running beside other collections, since
    /// its tests rewrite the shared config files and SystemInfo statics.
    /// </summary>
    [CollectionDefinition("Services", DisableParallelization = true)]
    public class ServicesCollection { }

    /// <summary>
    /// The session / banner / update client, the ads rotation and the navigation bar's BLL calls, against the
    /// UrFoozService stand-in started here on a free loopback port with a folder of zips made here. The app
    /// config points at it; the config files are restored and the region "ZZ" folders removed after each test.
    /// </summary>
    [Collection("Services")]
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// These are the config files a test may rewrite; each test instance reads their bytes into
        /// saved and writes them back in Dispose.
        /// </summary>
        static readonly string[] Configs = { Constants.strAppConfigPath, Constants.strAdsDownloadPath, Constants.strNavigationItemFullPath };
        static readonly string[] UrlNames = { "SETSESSION", "GETWHATSBANNER", "GETDASHBANNER", "GETLATESTDASHBANNER", "USAGETRACKING", "GETCLIENT", "GETLATESTCLIENT" };
        /// <summary>
        /// Field initializers run before the constructor body, so these are the bytes before this
        /// test's EditXml call.
        /// </summary>
        readonly Dictionary<string, byte[]> saved = Configs.ToDictionary(f => f, File.ReadAllBytes);
        /// <summary>
        /// A fresh folder per test instance that the server serves from: a subfolder per kind
        /// (whatsnew, dash, client) holds what a test publishes, and the usage test reads usage.log
        /// from it.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "urfooz_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This is the banner folder of the region the constructor writes into the WhatsNew
        /// element; Dispose deletes it whole.
        /// </summary>
        readonly string region = Path.Combine(Constants.strBanerFullpath, "ZZ");
        readonly string lang;
        /// <summary>
        /// The constructor hands this to SystemInfo.prinoDorDM; its working folder lies inside
        /// folder, so it is deleted with it.
        /// </summary>
        readonly Melrito.DownloadManager dm = new Melrito.DownloadManager();
        readonly int port = FreePort();
        UrFoozServer server;
        readonly List<string> messages = new List<string>();
        /// <summary>
        /// Kept so Dispose can put the program's own message handler back.
        /// </summary>
        readonly Func<string, System.Windows.Forms.MessageBoxButtons, System.Windows.Forms.DialogResult> showMessage = SystemInfo.ShowMessage;

        public ServicesTests()
        {
            SystemInfo.Init();
            // Records each message instead of showing a box; the lock is there because banner
            // downloads may report from pool threads while a test reads the list.
            SystemInfo.ShowMessage = (text, buttons) => { lock (messages) messages.Add(text); return System.Windows.Forms.DialogResult.OK; };
            ServicePointManager.DefaultConnectionLimit = 16; // as frmMain.SetupServices sets it
            // Read after SystemInfo.Init; banner folders and DashXPath are keyed by this language
            // code.
            lang = SystemInfo.DefaultLanguage;
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Constants.strResourcesFullPath);
            server = new UrFoozServer(port, folder);
            server.Start();
            // The download manager must be initialized and started before SystemInfo gets it,
            // since the session call starts downloads through it.
            dm.Initialize(Path.Combine(folder, "tmp"), Path.Combine(folder, "tmp"));
            dm.Start();
            SystemInfo.prinoDorDM = dm;
            // Runs under the config lock so no handler of the program saves the app config halfway
            // through the edit.
            EditXml(Constants.strAppConfigPath, doc =>
            {
                foreach (string name in UrlNames)
                    doc.SelectSingleNode("//" + name + "_URL").InnerText = "http://127.0.0.1:" + port + new Uri((string)typeof(Constants).GetField(name).GetValue(null)).AbsolutePath;
                XmlElement whatsNew = (XmlElement)doc.SelectSingleNode("//WhatsNew");
                // The tests read these back: a finished what's-new download turns banner_ids from
                // "0" into the zip id (e.g. "5") and UpdateWhatsNewSuccess from "False" into
                // "True".
                whatsNew.SetAttribute("banner_ids", "0");
                whatsNew.SetAttribute("region", "ZZ");
                whatsNew.SetAttribute("country", "zz");
                whatsNew.SetAttribute("UpdateWhatsNewSuccess", "False");
            });
            // The region's shipped default banner: AdsManager looks for downloaded ones beside it.
            Page(Path.Combine(region, "default", lang, "Banner0"), "default");
        }

        /// <summary>
        /// The server is stopped first so no request reaches the program after this point;
        /// Task.Wait(15000) only waits, so a download manager that will not close cannot hang the
        /// test run.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
            SystemInfo.ShowMessage = showMessage;
            Task.Run(() => dm.Close()).Wait(15000);
            foreach (KeyValuePair<string, byte[]> config in saved)
                File.WriteAllBytes(config.Key, config.Value);
            // The configs are restored before the folders go, and AdsManager reloads only after
            // the ZZ banners are gone, so later tests do not rotate over them.
            foreach (string dir in new[] { region, Path.Combine(Constants.strResourcesFull_WhatsNew_Path, "ZZ"), folder })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            AdsManager.ReloadContent();
        }

        static int FreePort()
        {
            // Binding port 0 lets the system pick an unused loopback port; the listener is stopped
            // so the server or a dead URL can use that number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void EditXml(string path, Action<XmlDocument> edit)
        {
            // XMLHelper.ConfigLock is the lock the program takes around its own config writes, so
            // load, edit and save happen as one step.
            lock (XMLHelper.ConfigLock)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                edit(doc);
                doc.Save(path);
            }
        }

        /// <summary>Reads without keeping the program's handlers from saving the file meanwhile; null while one does.</summary>
        static string Attr(string path, string xpath, string name)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                lock (XMLHelper.ConfigLock)
                    using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        doc.Load(file);
                XmlNode node = doc.SelectSingleNode(xpath);
                // A missing node or attribute also gives null, so callers comparing with "True"
                // keep waiting.
                return node == null || node.Attributes[name] == null ? null : node.Attributes[name].Value;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        static void WaitFor(Func<bool> cond, int seconds = 30)
        {
            // Polls every 50 ms, seconds * 20 times (600 for the 30 second default); the closing
            // Assert checks once more so a timeout fails the test.
            for (int i = 0; i < seconds * 20 && !cond(); i++) Thread.Sleep(50);
            Assert.True(cond());
        }

        static void Page(string dir, string text)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "index.htm"), "<html>" + text + "</html>");
        }

        /// <summary>A banner zip as the service holds them: one folder holding the page.</summary>
        void Zip(string kind, int id, string entry)
        {
            Directory.CreateDirectory(Path.Combine(folder, kind));
            // The file is named by id inside the kind folder; e.g. Zip("dash", 3,
            // "theme/index.htm") writes dash/3.zip whose one entry holds "<html>dash 3</html>".
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(folder, kind, id + ".zip"))))
            {
                zip.PutNextEntry(new ZipEntry(entry));
                byte[] page = Encoding.ASCII.GetBytes("<html>" + kind + " " + id + "</html>");
                zip.Write(page, 0, page.Length);
            }
        }

        /// <summary>
        /// The region and country are the lower-case "zz" set as country in the constructor; the
        /// program writes one Dashbanner element per region, country and language.
        /// </summary>
        string DashXPath { get { return "/root/Dashbanner[@Region='zz' and @Country='zz' and @LanguageCode='" + lang + "']"; } }

        /// <summary>
        /// uuid defaults to "drive-1"; the error test passes "" to get a failed session.
        /// </summary>
        UpdateImageManager Client(string clientVer, string uuid = "drive-1")
        {
            return new UpdateImageManager(uuid, clientVer, "0", "unix", lang, "zz", "");
        }

        string[] Tags(int count)
        {
            // Each getURL call advances the rotation and records one view, so Tags(n) both reads
            // and counts n banners.
            return Enumerable.Range(0, count).Select(i => { string tag; AdsManager.getURL(out tag); return tag; }).ToArray();
        }

        [Fact]
        public void Session_downloads_whats_new_banners_then_the_latest_dash_banners_and_updates_the_config()
        {
            // Zip id 5 under whatsnew is expected to land in banner_ids and unpack to ZZ/news
            // under the what's-new folder.
            Zip("whatsnew", 5, "news/index.htm");
            UpdateImageManager manager = Client("1.0.0.0");
            manager.UpdateWhatsNewImage();
            WaitFor(() => Attr(Constants.strAppConfigPath, "//WhatsNew", "UpdateWhatsNewSuccess") == "True");
            Assert.True(File.Exists(Path.Combine(Constants.strResourcesFull_WhatsNew_Path, "ZZ", "news", "index.htm")));
            Assert.Equal("5", Attr(Constants.strAppConfigPath, "//WhatsNew", "banner_ids"));
            // A started session sets SessionID, here expected as 32 characters.
            Assert.Equal(32, SystemInfo.SessionID.Length);

            Zip("dash", 3, "theme/index.htm");
            Zip("dash", 7, "theme/index.htm");
            // Both dash zips 3 and 7 are expected, unpacked as Banner3 and Banner7 and listed as
            // "3,7".
            manager.GetLastetDashBanner();
            string dash = Path.Combine(region, lang);
            WaitFor(() => File.Exists(Path.Combine(dash, "Banner3", "index.htm")) && File.Exists(Path.Combine(dash, "Banner7", "index.htm"))
                && Attr(Constants.strAdsDownloadPath, DashXPath, "UpdateDashBoardSuccess") == "True" && Attr(Constants.strAdsDownloadPath, DashXPath, "Dashbanner_ids") == "3,7");
            Assert.Equal("<html>dash 7</html>", File.ReadAllText(Path.Combine(dash, "Banner7", "index.htm")));
            Assert.Empty(messages);
            AdsManager.ReloadContent();
            // Sorted because which banner the rotation starts on is not fixed.
            Assert.Equal(new[] { "3", "7" }, Tags(2).OrderBy(t => t));
        }

        [Fact]
        public void Session_downloads_the_dash_banners_it_names_and_deletes_their_zips()
        {
            Zip("dash", 3, "theme/index.htm");
            Client("1.0.0.0").UpdateWhatsNewImage();
            // The session call alone fetches the dash banner the server names, without
            // GetLastetDashBanner.
            WaitFor(() => File.Exists(Path.Combine(region, lang, "Banner3", "index.htm")) && Attr(Constants.strAdsDownloadPath, DashXPath, "UpdateDashBoardSuccess") == "True"
                && Attr(Constants.strAdsDownloadPath, DashXPath, "Dashbanner_ids") == "3");
            // The downloaded zip is deleted once unpacked.
            WaitFor(() => !File.Exists(Path.GetTempPath() + "3Ads.zip"));
        }

        [Fact]
        public void A_banner_download_that_is_no_zip_leaves_the_banners_as_they_were_and_the_update_not_done()
        {
            string whatsNew = Path.Combine(Constants.strResourcesFull_WhatsNew_Path, "ZZ", "old");
            Page(whatsNew, "old");
            Page(Path.Combine(region, lang, "Banner9"), "9");
            foreach (string kind in new[] { "whatsnew", "dash" })
            {
                Directory.CreateDirectory(Path.Combine(folder, kind));
                // Both kinds publish id 4 with HTML in place of a zip, so each download succeeds
                // but cannot unpack.
                File.WriteAllText(Path.Combine(folder, kind, "4.zip"), "<html>not found</html>");
            }
            Client("1.0.0.0").UpdateWhatsNewImage();
            // Either outcome ends the wait; the asserts below then require the failing one.
            WaitFor(() => messages.Count > 0 || Attr(Constants.strAppConfigPath, "//WhatsNew", "UpdateWhatsNewSuccess") == "True");
            WaitFor(() => File.Exists(Path.GetTempPath() + "4Ads.zip") || Attr(Constants.strAdsDownloadPath, DashXPath, "UpdateDashBoardSuccess") == "True");
            // Gives any late unpacking or config save time to show up before the asserts check
            // that nothing changed.
            Thread.Sleep(1000);
            Assert.True(File.Exists(Path.Combine(whatsNew, "index.htm")));
            Assert.Equal("False", Attr(Constants.strAppConfigPath, "//WhatsNew", "UpdateWhatsNewSuccess"));
            Assert.True(File.Exists(Path.Combine(region, lang, "Banner9", "index.htm")));
            Assert.Equal("False", Attr(Constants.strAdsDownloadPath, DashXPath, "UpdateDashBoardSuccess"));
            // Removes the non-zip download that the wait above saw in the temp folder.
            File.Delete(Path.GetTempPath() + "4Ads.zip");
        }

        [Fact]
        public void GetUrl_rotates_over_the_unpacked_banners_and_records_each_view_and_drops_a_deleted_one()
        {
            Page(Path.Combine(region, lang, "Banner3"), "3");
            Page(Path.Combine(region, lang, "Banner7"), "7");
            int changed = -1;
            OnAdsBannerEventHander onChanged = n => changed = n;
            AdsManager.MyAdsBannerChanged += onChanged;
            // ReloadContent reports the banner count through MyAdsBannerChanged, here 2 for
            // Banner3 and Banner7.
            AdsManager.ReloadContent();
            AdsManager.MyAdsBannerChanged -= onChanged;
            Assert.Equal(2, changed);

            string tag;
            Uri url = AdsManager.getURL(out tag);
            Assert.True(url.IsFile && File.Exists(url.LocalPath));
            // If the first tag was "3", the next three are 7, 3, 7; otherwise 3, 7, 3.
            Assert.Equal(new[] { "3", "7", "3", "7" }.Skip(tag == "3" ? 1 : 0).Take(3), Tags(3));
            // Either way banner 3 was shown twice among the four calls, giving the count 2 at the
            // end of the entry.
            Assert.Equal("Ads,View,3,2", SystemInfo.htUsageTracking["Ads,View,3"]);

            Directory.Delete(Path.Combine(region, lang, "Banner7"), true);
            // The deleted folder is skipped without a ReloadContent call, so only 3 is left to
            // show.
            Assert.Equal(new[] { "3", "3", "3" }, Tags(3));
        }

        [Fact]
        public void Update_event_tells_of_a_newer_client_at_start_and_on_the_latest_client_check()
        {
            Directory.CreateDirectory(Path.Combine(folder, "client", "2.0.0.0"));
            // A setup file under client/<version>/ publishes that version with its size, here 1234
            // bytes.
            File.WriteAllBytes(Path.Combine(folder, "client", "2.0.0.0", "prinoDorSetup.exe"), new byte[1234]);
            List<string[]> raised = new List<string[]>();
            UpdateImageManager manager = Client("2.0.0.0");
            manager.MyUpdateEventHandler += (uuid, id, sess, url, file, size, ver) => { lock (raised) raised.Add(new[] { id, url, file, size, ver }); };
            manager.UpdateWhatsNewImage();
            WaitFor(() => raised.Count == 1);
            Assert.Equal(new[] { "0", "", "", "", "" }, raised[0]);

            Directory.CreateDirectory(Path.Combine(folder, "client", "3.0.0.0"));
            File.WriteAllBytes(Path.Combine(folder, "client", "3.0.0.0", "prinoDorSetup3.exe"), new byte[99]);
            manager.GetLastetClient();
            WaitFor(() => raised.Count == 2);
            // The event carries the server's folder URL, file name, byte size and version of the
            // newest published client.
            Assert.Equal(new[] { "2", server.BaseUrl + "client/3.0.0.0/", "prinoDorSetup3.exe", "99", "3.0.0.0" }, raised[1]);

            UpdateImageManager older = Client("1.0");
            older.MyUpdateEventHandler += (uuid, id, sess, url, file, size, ver) => { lock (raised) raised.Add(new[] { id, url, file, size, ver }); };
            older.UpdateWhatsNewImage();
            WaitFor(() => raised.Count == 3);
            // A client at "1.0" is told of the same newest client on its session call.
            Assert.Equal(raised[1], raised[2]);
        }

        [Fact]
        public void Usage_tracking_is_posted_at_exit_with_the_session_id()
        {
            UpdateImageManager manager = Client("1.0.0.0");
            manager.PostUsageTrackingToServer(); // no session yet: nothing to post to
            manager.UpdateWhatsNewImage();
            WaitFor(() => !string.IsNullOrEmpty(SystemInfo.SessionID));
            // Recording the same view twice builds one entry counted 2.
            SystemInfo.RecodeDashBanner(NavigationItem.Ads, eventActionType.View.ToString(), "3");
            SystemInfo.RecodeDashBanner(NavigationItem.Ads, eventActionType.View.ToString(), "3");
            manager.PostUsageTrackingToServer();
            // The server logs each post as one line: session id, a space, then the entry.
            Assert.Equal(new[] { SystemInfo.SessionID + " Ads,View,3,2" }, File.ReadAllLines(Path.Combine(folder, "usage.log")));
        }

        [Fact]
        public void Files_dropped_on_a_navigation_item_are_copied_into_its_module_folder_and_on_home_become_items()
        {
            string src = Path.Combine(folder, "dropped song.mp3");
            File.WriteAllBytes(src, new byte[10]);
            string music = Path.Combine(Constants.strModuleMusicFullPath, "dropped song.mp3");
            string home = Path.Combine(Constants.strModuleHomeFullPath, "dropped song.mp3");
            Directory.CreateDirectory(Constants.strModuleMusicFullPath); // a drive's module folder, whichever test runs first
            Directory.CreateDirectory(Constants.strModuleHomeFullPath);
            try
            {
                ListViewManager manager = new ListViewManager();
                // IntPtr.Zero is passed as the window handle.
                manager.DragIntoNavigationBar(new[] { src }, NavigationItem.Music, IntPtr.Zero);
                Assert.True(File.Exists(music));
                int count = NavigationManager.GetItemCount();
                manager.DragIntoNavigationBar(new[] { src }, NavigationItem.Home, IntPtr.Zero);
                // Dropping on Home copies into the home module folder; DoDragInHome then adds the
                // item to the navigation XML.
                manager.DoDragInHome(new[] { src }, Constants.strModuleHomeFullPath);
                Assert.True(File.Exists(home));
                Assert.Equal(count + 1, NavigationManager.GetItemCount());
                // The item is stored with its full path, looked up by the file name.
                Assert.Equal(Path.GetFullPath(home), Attr(Constants.strNavigationItemFullPath, "//Item[@Name='dropped song.mp3']", "FullPath"));
            }
            finally
            {
                File.Delete(music);
                File.Delete(home);
            }
        }

        [Fact]
        public void A_navigation_item_is_added_and_removed_but_never_a_system_one()
        {
            int count = NavigationManager.GetItemCount();
            NavigationItems item = new NavigationItems { Index = -1, Name = "a.txt", FullPath = "/x/a.txt", FunctionType = "Files", ImageIndex = -1, StringTag = "a.txt", ToolTip = "a.txt", visible = "true" };
            NavigationManager.AddNavigationItem(item);
            Assert.Equal(count + 1, NavigationManager.GetItemCount());
            // A delete whose Index does not match still returns true but removes nothing.
            Assert.True(NavigationManager.DelNavigationItem(new NavigationItems { Index = 0, Name = "a.txt", FullPath = "/x/a.txt" })); // other index: kept
            Assert.Equal(count + 1, NavigationManager.GetItemCount());
            Assert.True(NavigationManager.DelNavigationItem(item));
            Assert.Equal(count, NavigationManager.GetItemCount());

            XmlNode home = new XmlDocument { InnerXml = File.ReadAllText(Constants.strNavigationItemFullPath) }.SelectSingleNode("//Item[@FunctionType='System']");
            // Given every field of a System item, the delete still leaves the count unchanged.
            NavigationManager.DelNavigationItem(new NavigationItems { Index = int.Parse(home.Attributes["Index"].Value), Name = home.Attributes["Name"].Value, FullPath = home.Attributes["FullPath"].Value });
            Assert.Equal(count, NavigationManager.GetItemCount());
        }

        [Fact]
        public void An_error_answer_or_an_unreachable_service_leaves_the_program_running_and_its_banners_as_they_were()
        {
            Page(Path.Combine(region, lang, "Banner9"), "9");
            Zip("dash", 3, "theme/index.htm");
            string appConfig;
            // Read under the config lock so the snapshot is not taken mid-write.
            lock (XMLHelper.ConfigLock) appConfig = File.ReadAllText(Constants.strAppConfigPath);
            List<string> raised = new List<string>();
            UpdateImageManager manager = Client("1.0.0.0", uuid: "");
            manager.MyUpdateEventHandler += (uuid, id, sess, url, file, size, ver) => raised.Add(id);
            manager.UpdateWhatsNewImage(); // the service answers {"status":"error"}: no session
            Thread.Sleep(1500);
            // The app config text must be byte for byte unchanged, so a failed session writes
            // nothing to it.
            lock (XMLHelper.ConfigLock) Assert.Equal(appConfig, File.ReadAllText(Constants.strAppConfigPath));
            Assert.Equal("", SystemInfo.SessionID);
            Assert.Empty(raised);

            // Session ok, but the dash banner request finds nobody: the handler gets "" on a pool thread.
            EditXml(Constants.strAppConfigPath, doc => doc.SelectSingleNode("//GETDASHBANNER_URL").InnerText = "http://127.0.0.1:" + FreePort() + "/getdashbanner");
            ManualResetEvent reloaded = new ManualResetEvent(false);
            OnAdsBannerEventHander onChanged = n => reloaded.Set();
            AdsManager.MyAdsBannerChanged += onChanged;
            try
            {
                Client("1.0.0.0").UpdateWhatsNewImage();
                // MyAdsBannerChanged firing is the sign the failed dash request has been handled;
                // dash zip 3 is never fetched.
                Assert.True(reloaded.WaitOne(30000));
                // Lets a config save that follows the event finish before the asserts.
                Thread.Sleep(1000);
            }
            finally
            {
                AdsManager.MyAdsBannerChanged -= onChanged;
            }
            Assert.Equal("False", Attr(Constants.strAdsDownloadPath, DashXPath, "UpdateDashBoardSuccess"));
            Assert.Equal(new[] { "Banner9" }, Directory.GetDirectories(Path.Combine(region, lang)).Select(Path.GetFileName));
            // Only Banner9 is left to rotate, so two calls both return it.
            Assert.Equal(new[] { "9", "9" }, Tags(2));
        }
    }
}
