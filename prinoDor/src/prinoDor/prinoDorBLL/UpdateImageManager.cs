/*
 * Talks to a web service that opens a session and hands back banner, "what's new" and
 * client-update data, then downloads and unpacks the related images and zip files into local
 * resource folders and records progress in the app config XML. UpdateWhatsNewImage is the entry
 * point: its session reply, handled in UpdateWhatsNewCompleted, stores the session id and then
 * chains further posts whose Completed handlers queue downloads through the shared download
 * manager. Those download callbacks extract archives and flip the UpdateWhatsNewSuccess and
 * UpdateDashBoardSuccess flags. Several steps block on static ManualResetEvents that the matching
 * callbacks set, with 5, 10 or 60 second timeouts. GetLastetDashBanner and DoUpdateLatestClient's
 * follow-up post both need a session id from an earlier session reply.
 */
#region namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Json;
using System.Text;
using System.Threading;
using System.Xml;
using prinoDor.Entities;
using prinoDor.Utility;

#endregion

namespace prinoDor.prinoDorBLL
{
    /// <summary>
    /// Holds per-user request parameters plus transient state that is handed between a request
    /// method and its completion callbacks, so a single instance is expected to carry one update
    /// flow at a time.
    /// </summary>
    public class UpdateImageManager
    {
        /// <summary>
        /// Static, so shared by every instance: reset before the dashboard banner info post and set
        /// by DoUpdateDashBoard (or a catch or timeout), releasing the caller that waits up to 60
        /// seconds.
        /// </summary>
        private static ManualResetEvent clientDoneDoAdsbanner = new ManualResetEvent(false);

        /// <summary>
        /// Static gate for one dashboard ad zip download: DoUpdateDashBoard resets it before
        /// queueing a job and waits up to 60 seconds, and MyAdsCompleted sets it when extraction
        /// ends, which runs banner downloads one after another.
        /// </summary>
        private static ManualResetEvent clientDoneAdsbanner = new ManualResetEvent(false);

        /// <summary>
        /// Static gate for the usage-tracking post: reset before posting, set by
        /// PostUsageTrackingToServercompleted, and waited on for up to 10 seconds.
        /// </summary>
        private static ManualResetEvent clientDone = new ManualResetEvent(false);

        /// <summary>
        /// Raised by OnurFoozSignCompleted with the full path of the image that
        /// DownloadImageFromWeb moved into the WhatsNew resources folder.
        /// </summary>
        public event WhatsNewCompleted AfterGetWhatsNewCompleted;

        /// <summary>
        /// Each URL field starts from its Constants value and may be replaced by the parameterless
        /// constructor with a non-empty value read from the app config.
        /// </summary>
        private string SETSESSION_URL = Constants.SETSESSION;

        /// <summary>
        /// Placeholders in order: key, uuid, client version, banner version, browser, language,
        /// country, pidvid and ip; UpdateWhatsNewImage fills the ip slot with an empty string.
        /// </summary>
        private string SETSESSION_DATA_TEMPLATE = "apikey={0}&uuid={1}&clientver={2}&bannerver={3}&browser={4}&language={5}&country={6}&pidvid={7}&ip={8}";

        private string GETWHATSBANNER_URL = Constants.GETWHATSBANNER;

        private string GETDASHBANNER_URL = Constants.GETDASHBANNER;

        private string USAGETRACKING_URL = Constants.USAGETRACKING;

        private string GETCLIENT_URL = Constants.GETCLIENT;

        private string GETLATESTBANNERS = Constants.GETLATESTDASHBANNER;

        /// <summary>
        /// Filled by GetLastetDashBanner; the ip placeholder {7} is passed an empty string there.
        /// </summary>
        private string GetLATESTBANNERS_DATA_TEMPLATE = "apikey={0}&uuid={1}&sessid={2}&clientver={3}&bannerver={4}&language={5}&country={6}&ip={7}";

        private string GETLATESTCLIENT_URL = Constants.GETLATESTCLIENT;

        private string GETLATESTCLIENT_DATA_TEMPLATE = "apikey={0}&uuid={1}&sessid={2}&clientver={3}&browser={4}";

        /// <summary>
        /// The logfile value is the URL-encoded, joined usage-tracking text built in
        /// PostUsageTrackingToServer.
        /// </summary>
        private string UsageTracking_DATA_TEMPLATE = "apikey={0}&sessid={1}&logfile={2}";

        /// <summary>
        /// Shared by the WhatsNew and dashboard banner info requests; {3} carries the
        /// comma-separated id list taken from the session reply.
        /// </summary>
        private string GETINFO_DATA_TEMPLATE = "apikey={0}&uuid={1}&sessid={2}&bannerids={3}";

        /// <summary>
        /// {3} is the client_soft_id from a session or latest-client reply; the reply to this post
        /// is read by DoUpdateprinoDorClient.
        /// </summary>
        private string GETCLIENT_DATA_TEMPLATE = "apikey={0}&uuid={1}&sessid={2}&clientid={3}";

        private readonly string API_KEY = Constants.URFOOZ_SESSION_API_KEY;

        /// <summary>
        /// Name of the home banner image being replaced, set through the out argument in
        /// UpdateHomeBannerImage and consumed and cleared by HandleCustomEvent once the new image's
        /// download callback runs.
        /// </summary>
        private string strOldurAppZoneImageName = string.Empty;
        
         /// <summary>
         /// db_banner_ids from the last session reply; MyAdsCompleted uses it to decide which
         /// Banner folders to keep and then clears it.
         /// </summary>
         private string strTempDashBannerNewID = string.Empty;

        /// <summary>
        /// Language of the banner most recently read in DoUpdateDashBoard; MyAdsCompleted uses it
        /// to pick the language folder and falls back to SystemInfo.DefaultLanguage when it is
        /// empty.
        /// </summary>
        private string strTempLanguageCode = string.Empty;

        private string _uuid;

        private string _clientver;

        /// <summary>
        /// Region last read from the WhatsNew config node or config reader; DoUpdateLatestDashBoard
        /// substitutes "US" when it comes back empty.
        /// </summary>
        private string _region;
        private string _bannerver;

        private string _browser;

        private string _language;
        private string _country;
        private string _pidvid;
        /// <summary>
        /// Set only from the session_id field in UpdateWhatsNewCompleted; PostUsageTrackingToServer
        /// returns early while it is empty, so tracking needs a session reply on this same instance
        /// first.
        /// </summary>
        private string _session_id;


        private string banner_ids;

        /// <summary>
        /// Base URL and relative path set by get_urFooz_info_completed and concatenated by
        /// DownloadImageFromWeb.
        /// </summary>
        private string banner_url;

        private string banner_path;

        /// <summary>
        /// client_soft_id from the latest reply; a value that is empty or parses to zero or less
        /// means no client download is offered.
        /// </summary>
        private string strclient_soft_ID;
        /// <summary>
        /// Created lazily on the first DownloadImageFromWeb call and reused; DownloadFileCompleted
        /// sets it to release the 5 second wait.
        /// </summary>
        private ManualResetEvent evtPerDonwload;

        /// <summary>
        /// When false, UpdateWhatsNewCompleted also runs the client update check and raises
        /// MyUpdateEventHandler after the session reply.
        /// </summary>
        private bool _welcome_shown;

        /// <summary>
        /// Invoked with seven strings: uuid, client_soft_id, session id, client URL, file name,
        /// file size and client version; a "0" or empty id with empty remaining fields means no
        /// client package was found.
        /// </summary>
        public event OnUpdateEventHandler MyUpdateEventHandler;

        /// <summary>
        /// Chains to the parameterless constructor first, so the config URL overrides are loaded
        /// before these request parameters are stored.
        /// </summary>
        public UpdateImageManager(string uuid, string clientver, string bannerver, string browser, string language, string country, string pidvid, bool welcome_shown):this()
        {
            this._uuid = uuid;
            this._clientver = clientver;
            this._bannerver = bannerver;
            this._browser = browser;
            this._language = language;
            this._country = country;
            this._pidvid = pidvid;
            this._welcome_shown = welcome_shown;
        }

        /// <summary>
        /// Same as the other overload but always sets _welcome_shown to false, so the client update
        /// check runs after the session reply.
        /// </summary>
        public UpdateImageManager(string uuid, string clientver, string bannerver, string browser, string language, string country, string pidvid)
            : this()
        {
            this._uuid = uuid;
            this._clientver = clientver;
            this._bannerver = bannerver;
            this._browser = browser;
            this._language = language;
            this._country = country;
            this._pidvid = pidvid;
            this._welcome_shown = false;
            
        }

        /// <summary>
        /// Each setting is read from the config file and only a non-empty value replaces the
        /// Constants default; any exception is swallowed and leaves the remaining URLs at their
        /// defaults.
        /// </summary>
        public UpdateImageManager()
        {
            try
            {
                string strSets = XMLHelper.ReadDefaultLanguage(Constants.strAppConfigPath, "SETSESSION_URL");
                if (!string.IsNullOrEmpty(strSets))
                {
                    SETSESSION_URL = strSets;
                }

                string strGetWhatsBanner = XMLHelper.ReadDefaultLanguage(Constants.strAppConfigPath, "GETWHATSBANNER_URL");
                if (!string.IsNullOrEmpty(strGetWhatsBanner))
                {
                    GETWHATSBANNER_URL = strGetWhatsBanner;
                }

                string strGetDashBanner = XMLHelper.ReadDefaultLanguage(Constants.strAppConfigPath, "GETDASHBANNER_URL");
                if (!string.IsNullOrEmpty(strGetDashBanner))
                {
                    GETDASHBANNER_URL = strGetDashBanner;
                }

                string strGetLatestDashBanner = XMLHelper.ReadDefaultLanguage(Constants.strAppConfigPath, "GETLATESTDASHBANNER_URL");
                if (!string.IsNullOrEmpty(strGetLatestDashBanner))
                {
                    GETLATESTBANNERS = strGetLatestDashBanner;
                }

                string strUsageTracking = XMLHelper.ReadDefaultLanguage(Constants.strAppConfigPath, "USAGETRACKING_URL");
                if (!string.IsNullOrEmpty(strUsageTracking))
                {
                    USAGETRACKING_URL = strUsageTracking;
                }

                string strGetLatestClient = XMLHelper.ReadDefaultLanguage(Constants.strAppConfigPath, "GETLATESTCLIENT_URL");
                if (!string.IsNullOrEmpty(strGetLatestClient))
                {
                    GETLATESTCLIENT_URL = strGetLatestClient;
                }

                string strGetClient = XMLHelper.ReadDefaultLanguage(Constants.strAppConfigPath, "GETCLIENT_URL");
                if (!string.IsNullOrEmpty(strGetClient))
                {
                    GETCLIENT_URL = strGetClient;
                }

            }
            catch
            { }
        }

        /// <summary>
        /// Returns true unconditionally; it reads no state.
        /// </summary>
        public bool NeedUpdate()
        {
            return true;
        }

        /// <summary>
        /// Runs only when checkJsonStatus sees "ok". It takes banner_url and, for each banner, the
        /// first "path" property, so with several banners the last banner's path is the one kept.
        /// If the reply has no banners field the list stays empty but non-null and the download
        /// still runs with whatever banner_path already holds; a banners value that is not a list
        /// turns into null and skips the download.
        /// </summary>
        private void get_urFooz_info_completed(string result)
        {
            try
            {
                if (checkJsonStatus(result) == false)
                {
                    return;
                }

                JsonTextParser parser = new JsonTextParser();
                JsonObject root = parser.Parse(result);
                List<JsonObject> fields = (List<JsonObject>)root.GetValue();

                List<JsonObject> banners = new List<JsonObject>();
                foreach (JsonObject jo in fields)
                {
                    if (jo.Name == "banner_url")
                    {
                        banner_url = jo.GetValue() as string;
                    }
                    else if (jo.Name == "banners")
                    {
                        banners = jo.GetValue() as List<JsonObject>;
                    }
                }
                if (banners != null)
                {
                    foreach (JsonObject jo in banners)
                    {
                        foreach (JsonObject job in (List<JsonObject>)jo.GetValue())
                        {
                            if (job.Name == "path")
                            {
                                banner_path = job.GetValue() as string;
                                break;
                            }
                        }
                    }
                    DownloadImageFromWeb();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The file name is the last path segment of banner_url + banner_path. The file is
        /// downloaded into the system temp folder, and only if DownloadFileCompleted signals within
        /// 5 seconds is any existing target deleted and the temp file moved into the WhatsNew
        /// resources folder, after which AfterGetWhatsNewCompleted is raised. On timeout the event
        /// is set and nothing is moved.
        /// </summary>
        private void DownloadImageFromWeb()
        {
            string imageURL = banner_url + banner_path;
            string fileName = System.IO.Path.GetFileName(imageURL);
            string filePath = System.IO.Path.Combine(prinoDor.Utility.Constants.strResourcesFull_WhatsNew_Path, fileName);
            string tempFilePath = System.IO.Path.GetTempPath();
            try
            {
                // The DownloadFileInfo is passed as the async user token of the WebClient call.
                DownloadFileInfo fileInfo = new DownloadFileInfo(filePath, string.Empty, string.Empty, 12302);
                System.Net.WebClient client = new System.Net.WebClient();
                System.Uri uri = new System.Uri(imageURL);

                client.DownloadFileCompleted += DownloadFileCompleted;
                if (evtPerDonwload == null)
                {

                    evtPerDonwload = new ManualResetEvent(false);

                }
                // Reset before each download so an earlier signal cannot release this wait early.
                evtPerDonwload.Reset();
                client.DownloadFileAsync(uri, tempFilePath + fileName, fileInfo);

                if (evtPerDonwload.WaitOne(new TimeSpan(0, 0, 0, 5, 0), false) == false)
                {
                    evtPerDonwload.Set();
                }
                else
                {
                    // File.Move does not overwrite, so the existing target is deleted first.
                    if (System.IO.File.Exists(filePath))
                    {
                        System.IO.File.Delete(filePath);
                    }
                    // If the download ended without writing the temp file, this move throws and
                    // the outer catch ends the method without raising the event.
                    System.IO.File.Move(tempFilePath + fileName, filePath);

                    if (System.IO.Directory.Exists(System.IO.Path.Combine(tempFilePath, fileName)))
                        System.IO.Directory.Delete(System.IO.Path.Combine(tempFilePath, fileName));
                    this.OnurFoozSignCompleted(filePath);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sets the event whatever the outcome, because the completion arguments are not inspected:
        /// a failed or cancelled download releases the wait in DownloadImageFromWeb just as a
        /// successful one does.
        /// </summary>
        void DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (evtPerDonwload != null)
            {
                evtPerDonwload.Set();
            }
        }

        /// <summary>
        /// Passes the downloaded file's path to any AfterGetWhatsNewCompleted subscribers and does
        /// nothing when there are none.
        /// </summary>
        protected virtual void OnurFoozSignCompleted(string strFileName)
        {
            if (AfterGetWhatsNewCompleted != null)
            {
                AfterGetWhatsNewCompleted(strFileName);
            }
        }

        /// <summary>
        /// Parses the reply and reads the first top-level "status" field. Only "ok" yields true;
        /// "error", any other value, a missing field or a parse failure all yield false.
        /// </summary>
        private bool checkJsonStatus(string result)
        {
            try
            {
                string status = "";
                JsonTextParser parser = new JsonTextParser();
                JsonObject root = parser.Parse(result);
                List<JsonObject> fields = (List<JsonObject>)root.GetValue();
                foreach (JsonObject jo in fields)
                {
                    if (jo.Name == "status")
                    {
                        status = jo.GetValue().ToString();
                        break;
                    }
                }
                if (status == "error")
                {
                    return false;
                }
                else if (status == "ok")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the text after the last '/' as the image name, e.g. "x/y/a.png" gives "a.png", and
        /// a URL with no '/' gives the whole string. Returns true when the HomeBannerImage config
        /// node is empty or holds a different name, handing back the old name and saving the new
        /// name to config right away, before any download happens. Returns false when the names
        /// match, when the node is missing or on any exception.
        /// </summary>
        public bool IsNeedUpdateHomeBannerImage(string strImageURL, out string strOldImageName)
        {
            strOldImageName = string.Empty;
            try
            {
                bool blMain = false;
                string strNewImageName = strImageURL.Substring(strImageURL.LastIndexOf('/') + 1,
                                                               strImageURL.Length -
                                                               strImageURL.LastIndexOf('/') - 1);
                XmlDocument xmldoc = new XmlDocument();
                // Loads and saves go through XMLHelper.ConfigLock so other readers and writers of
                // the same config file are serialised with this one.
                lock (XMLHelper.ConfigLock) xmldoc.Load(Constants.strAppConfigPath);
                XmlNode node = xmldoc.SelectSingleNode("//HomeBannerImage");
                if (node != null)
                {
                    if (string.IsNullOrEmpty(node.InnerText) || node.InnerText != strNewImageName)
                    {
                        strOldImageName = node.InnerText;
                        blMain = true;
                    }
                    else
                    {
                        blMain = false;
                    }
                }
                if (blMain)
                {
                    node.InnerText = strNewImageName;
                    lock (XMLHelper.ConfigLock) xmldoc.Save(Constants.strAppConfigPath);
                }
                return blMain;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the first homeBannerImage element of the given XML, and when its trimmed text is
        /// non-empty, the download manager exists and the name has changed, queues a download of
        /// that URL under the new file name into the home banner resources folder, with
        /// HandleCustomEvent as the callback.
        /// </summary>
        public void UpdateHomeBannerImage(string strHomeBannerImageXML)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = strHomeBannerImageXML;
                XmlNode node = doc.SelectSingleNode("//appstore/cms/homeBannerImages/homeBannerImage");
                string strImageURL = string.Empty;
                string strImageLink = string.Empty;
                if (node != null)
                {
                    strImageURL = node.InnerText.Trim();
                }
                if (string.IsNullOrEmpty(strImageURL))
                {
                    return;
                }
                if (SystemInfo.prinoDorDM != null)
                {

                    long jobId = 0;

                    // Cleared before the check so a previous run's old name cannot reach
                    // HandleCustomEvent; the out argument then sets it to the replaced image's
                    // name.
                    strOldurAppZoneImageName = string.Empty;

                    if (IsNeedUpdateHomeBannerImage(strImageURL, out strOldurAppZoneImageName))
                    {

                        string strNewImageName = strImageURL.Substring(strImageURL.LastIndexOf('/') + 1,
                                                                       strImageURL.Length -
                                                                       strImageURL.LastIndexOf('/') - 1);
                        Melrito.DownLoadItem item = new Melrito.DownLoadItem();
                        // A fresh GUID gives the job a unique AppID, which HandleCustomEvent uses
                        // to mark this item completed.
                        item.AppID = Guid.NewGuid().ToString();
                        item.AppName = strNewImageName;
                        SystemInfo.prinoDorDM.JobAdd(strImageURL, item, ref jobId, System.IO.Path.GetTempPath(),
                                                    prinoDor.Utility.Constants.strResourcesFull_HomeBannerImage_Path,
                                                    strNewImageName, HandleCustomEvent);

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Download-manager callback for the home banner image: deletes the previous image file,
        /// clearing its read-only attribute first, then marks the job completed by AppID. The
        /// old-name field is cleared afterwards even when a step threw, so a later callback does
        /// not delete the same file again.
        /// </summary>
        void HandleCustomEvent(object sender, Melrito.DownloadManagerArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(strOldurAppZoneImageName))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(prinoDor.Utility.Constants.strResourcesFull_HomeBannerImage_Path + "\\" + strOldurAppZoneImageName);
                    if (fi.Exists)
                    {
                        if ((fi.Attributes & System.IO.FileAttributes.ReadOnly) != 0)
                        {
                            fi.Attributes = System.IO.FileAttributes.Normal;
                        }
                    }
                    fi.Delete();
                }
                if (SystemInfo.prinoDorDM != null)
                    SystemInfo.prinoDorDM.ChangetheDownItemStatusByAppID(e.Message.AppID, Melrito.downloadStatus.Completed);
            }
            catch
            {
            }

            strOldurAppZoneImageName = string.Empty;
        }
        

        /// <summary>
        /// Handler for the latest-client reply. When the status is "ok" and client_soft_id is
        /// present and not "0", and a session id exists, it posts a client info request whose reply
        /// goes to DoUpdateprinoDorClient. Otherwise, and on any exception, it raises
        /// MyUpdateEventHandler with id "0" and empty fields to report that no update is available.
        /// </summary>
        private void DoUpdateLatestClient(string result)
        {
            try
            {
                string strID = "0";
                if (checkJsonStatus(result))
                {
                    JsonTextParser parser = new JsonTextParser();
                    JsonObject root = parser.Parse(result);
                    List<JsonObject> fields = (List<JsonObject>)root.GetValue();
                    foreach (JsonObject jo in fields)
                    {
                        if (jo.Name == "client_soft_id")
                        {
                            // "as string" returns null for a non-string value, which the empty
                            // check below treats like "0".
                            strID = jo.GetValue() as string;
                            this.strclient_soft_ID = strID;
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strID) && (!"0".Equals(strID)) && !string.IsNullOrEmpty(SystemInfo.SessionID))
                {
                    byte[] postPostData = Encoding.ASCII.GetBytes(string.Format(GETCLIENT_DATA_TEMPLATE, this.API_KEY, this._uuid, SystemInfo.SessionID, strID));
                    UrFoozWebPostAction postAction = new UrFoozWebPostAction(postPostData, GETCLIENT_URL);
                    postAction.Completed += DoUpdateprinoDorClient;
                    postAction.Post();
                }
                else
                {
                     if (MyUpdateEventHandler != null)
                    {
                        MyUpdateEventHandler(string.Empty, "0", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                     }
                }
            }
            catch
            {
                if (MyUpdateEventHandler != null)
                {
                    MyUpdateEventHandler(string.Empty, "0", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
        }

        /// <summary>
        /// Handler for the latest dashboard banner reply. A non-empty db_banner_ids refreshes the
        /// AdsManager state for the stored region and then requests banner details, blocking up to
        /// 60 seconds for DoUpdateDashBoard. A reply with no ids, or one that is not "ok", leaves
        /// the value at "0" and only reloads the ads content.
        /// </summary>
        private void DoUpdateLatestDashBoard(string result)
        {
            try
            {
                string strbannerIDs = "0";

                if (checkJsonStatus(result))
                {
                    JsonTextParser parser = new JsonTextParser();
                    JsonObject root = parser.Parse(result);
                    List<JsonObject> fields = (List<JsonObject>)root.GetValue();
                    foreach (JsonObject jo in fields)
                    {
                        if (jo.Name == "db_banner_ids")
                        {
                            strbannerIDs = jo.GetValue().ToString();

                            try
                            {
                                if (!string.IsNullOrEmpty(strbannerIDs))
                                {
                                    // The stored region comes from the config file, with "US" used
                                    // when it is empty.
                                    _region = XMLHelper.ReadWhatsNew(Constants.strAppConfigPath, Constants.prinoDorRegion);

                                    if (string.IsNullOrEmpty(_region))
                                    {
                                        _region = "US";
                                    }

                                    prinoDor.prinoDorBLL.Manager.AdsManager.GetDashBannerInfo(_region, _country, SystemInfo.DefaultLanguage);

                                    // Marks the related dashboard banners with "True" for these
                                    // ids before their details are fetched.
                                    prinoDor.prinoDorBLL.Manager.AdsManager.UpdateTheStatusOfRelatedDashBanner(_region, _country, SystemInfo.DefaultLanguage, strbannerIDs, "True");
                                }
                            }
                            catch
                            {
                            }
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strbannerIDs) && (!"0".Equals(strbannerIDs)) && !string.IsNullOrEmpty(SystemInfo.SessionID))
                {

                    byte[] postPostData = Encoding.ASCII.GetBytes(string.Format(GETINFO_DATA_TEMPLATE, this.API_KEY, this._uuid, SystemInfo.SessionID, strbannerIDs));
                    UrFoozWebPostAction postAction = new UrFoozWebPostAction(postPostData, GETDASHBANNER_URL);

                    postAction.Completed += DoUpdateDashBoard;
                    // Reset before posting so only DoUpdateDashBoard for this request, a timeout
                    // or the catch below can release the wait.
                    clientDoneDoAdsbanner.Reset();
                    postAction.Post();

                    // On timeout the event is set so it is not left in the reset state for the
                    // next waiter.
                    if (clientDoneDoAdsbanner.WaitOne(new TimeSpan(0, 0, 0, 60*1, 0), false) == false)
                    {
                        clientDoneDoAdsbanner.Set();
                    }
                }
                else
                {
                    // An empty id string that is not "0" takes neither branch and does nothing.
                    if (strbannerIDs.Equals("0"))
                    {
                        prinoDor.prinoDorBLL.Manager.AdsManager.ReloadContent();
                    }
                }
            }
            catch
            {
                // Sets the gate on any failure so a waiter elsewhere is not held until its
                // timeout.
                clientDoneDoAdsbanner.Set();
            }
        }

        /// <summary>
        /// Handler for the session reply. It stores the session id globally, compares the returned
        /// region, country and banner ids with the WhatsNew config node and the dashboard info,
        /// optionally starts the client update check, and then starts a WhatsNew banner fetch and a
        /// dashboard banner fetch whenever ids changed or the matching success flag is not "True".
        /// An empty reply is ignored, and exceptions are swallowed after the dashboard gate is set.
        /// </summary>
        private void UpdateWhatsNewCompleted(string result)
        {
            if (string.IsNullOrEmpty(result))
            {
                return;
            }

            bool blUpdateTag = false;
            try
            {
                XmlDocument doc = new XmlDocument();
                lock (XMLHelper.ConfigLock) doc.Load(Constants.strAppConfigPath);

                XmlNode node = doc.SelectSingleNode("//WhatsNew");

                // Locals shadow the banner_ids field; only this method's copy is used here.
                string banner_ids = string.Empty;

                string db_banner_ids = string.Empty;

                string strRegion = string.Empty;

                string strCountry = string.Empty;
                string strSessionID = string.Empty;

                if (checkJsonStatus(result))
                {

                    JsonTextParser parser = new JsonTextParser();
                    JsonObject root = parser.Parse(result);
                    List<JsonObject> fields = (List<JsonObject>)root.GetValue();
                    foreach (JsonObject jo in fields)
                    {
                        if (jo.Name == "region")
                        {
                            strRegion = jo.GetValue().ToString();
                        }
                        else if (jo.Name == "banner_ids")
                        {
                            banner_ids = jo.GetValue().ToString();
                        }
                        else if (jo.Name == "country")
                        {
                            strCountry = jo.GetValue().ToString();
                            // A country of "unknown" from the server is treated as "us".
                            if (strCountry == "unknown")
                                strCountry = "us";
                        }
                        else if (jo.Name == "session_id")
                        {
                            strSessionID = jo.GetValue().ToString();
                            _session_id = jo.GetValue().ToString();
                            // Publishing the session id globally is what lets GetLastetDashBanner
                            // and the client info requests run later.
                            SystemInfo.SessionID = strSessionID;
                        }
                        else if (jo.Name == "db_banner_ids")
                        {
                            db_banner_ids = jo.GetValue().ToString();
                            this.strTempDashBannerNewID = db_banner_ids;
                        }
                        else if (jo.Name == "client_soft_id")
                        {
                            this.strclient_soft_ID = jo.GetValue().ToString();
                        }
                    }

                    {
                                var strTempReigion = string.Empty;
                                var strTempCountry = string.Empty;
                                var strTempOldBanners = string.Empty;
                                var strTempOldDashBanners = "0";
                                var strTempIsSetDefult = "False";
                                var strTempIsDashBoardDefult = "False";
                                

                                // Without a WhatsNew node the stored values stay at their
                                // defaults: empty banners and region, and "False" for the success
                                // flag.
                                if (node != null)
                                {
                                    strTempOldBanners = node.Attributes["banner_ids"].Value;
                                    strTempReigion = node.Attributes["region"].Value;

                                    _region = strTempReigion;
                                    
                                    strTempCountry = node.Attributes["country"].Value;

                                    // A stored region that is empty or "unknown" becomes "US";
                                    // otherwise a differing server region replaces it. Either
                                    // change sets blUpdateTag so the node is saved below.
                                    if (string.IsNullOrEmpty(strTempReigion) || strTempReigion == "unknown")
                                    {
                                        blUpdateTag = true;
                                        strTempReigion = "US";
                                    }
                                    else if (strRegion != strTempReigion)
                                    {
                                        blUpdateTag = true;
                                        strTempReigion = strRegion;
                                    }

                                    node.Attributes["region"].Value = strTempReigion;

                                    // Both countries are lower-cased so a case-only difference,
                                    // e.g. "US" against "us", is not counted as a change.
                                    strTempCountry = strTempCountry.ToLower();
                                    strCountry = strCountry.ToLower();

                                    if (string.IsNullOrEmpty(strTempCountry) || strTempCountry == "unknown")
                                    {
                                        blUpdateTag = true;
                                        strTempCountry = "us";
                                    }
                                    else if (strCountry != strTempCountry)
                                    {
                                        blUpdateTag = true;
                                        strTempCountry = strCountry;
                                    }

                                    node.Attributes["country"].Value = strTempCountry;
                                    strTempIsSetDefult = node.Attributes["UpdateWhatsNewSuccess"].Value;
                                }

                                // Looks up the dashboard info for the resolved region, country and
                                // language; its Dashbanner_ids and UpdateDashBoardSuccess
                                // attributes are read only when present.
                                XmlNode nodeDashBoard = prinoDor.prinoDorBLL.Manager.AdsManager.GetDashBannerInfo(strTempReigion, strTempCountry, SystemInfo.DefaultLanguage);
                                if (nodeDashBoard != null)
                                {
                                    if (nodeDashBoard.Attributes["Dashbanner_ids"] != null)
                                    {
                                        strTempOldDashBanners = nodeDashBoard.Attributes["Dashbanner_ids"].Value;
                                    }

                                    if (nodeDashBoard.Attributes["UpdateDashBoardSuccess"] != null)
                                    {
                                        strTempIsDashBoardDefult = nodeDashBoard.Attributes["UpdateDashBoardSuccess"].Value;
                                    }
                                }

                                if (_welcome_shown == false)
                                {
                                    if (this.MyUpdateEventHandler != null)
                                    {
                                        try
                                        {
                                            // int.Parse throws on non-numeric text; the catch then
                                            // raises the handler with the same arguments as the
                                            // no-update path.
                                            if (string.IsNullOrEmpty(this.strclient_soft_ID) || int.Parse(this.strclient_soft_ID) <= 0)
                                            {
                                                this.MyUpdateEventHandler(this._uuid, this.strclient_soft_ID, strSessionID, string.Empty, string.Empty, string.Empty, string.Empty);
                                            }
                                            else
                                            {
                                                // A positive client_soft_id requests client details
                                                // with the fresh session id; DoUpdateprinoDorClient
                                                // raises MyUpdateEventHandler with the result.
                                                byte[] postPostData = Encoding.ASCII.GetBytes(string.Format(GETCLIENT_DATA_TEMPLATE, this.API_KEY, this._uuid, strSessionID, this.strclient_soft_ID));
                                                UrFoozWebPostAction postAction = new UrFoozWebPostAction(postPostData, GETCLIENT_URL);
                                                postAction.Completed += DoUpdateprinoDorClient;
                                                postAction.Post();
                                            }
                                        }
                                        catch
                                        {
                                            this.MyUpdateEventHandler(this._uuid, this.strclient_soft_ID, strSessionID, string.Empty, string.Empty, string.Empty, string.Empty);
                                        }

                                    }
                                }

                                if (SystemInfo.prinoDorDM != null)
                                {
                                    // A refetch happens when the ids, region or country differ
                                    // from what is stored, or when UpdateWhatsNewSuccess is empty
                                    // or "False", which is how an interrupted earlier update gets
                                    // retried.
                                    if (strTempOldBanners != banner_ids || strTempReigion != strRegion || strTempCountry != strCountry || (string.IsNullOrEmpty(strTempIsSetDefult) || strTempIsSetDefult == "False"))
                                    {
                                        if (!string.IsNullOrEmpty(banner_ids) && (!"0".Equals(banner_ids)))
                                        {
                                            node.Attributes["banner_ids"].Value = banner_ids;
                                            node.Attributes["region"].Value = strRegion;
                                            node.Attributes["country"].Value = strCountry;
                                            // The flag is saved as "False" before the fetch and
                                            // only MyWhatsNewCompleted sets it to "True", so a
                                            // download or extraction that never finishes is
                                            // retried on the next session.
                                            node.Attributes["UpdateWhatsNewSuccess"].Value = "False";
                                            lock (XMLHelper.ConfigLock) doc.Save(Constants.strAppConfigPath);
                                            // The save just above already wrote any region or
                                            // country change, so the pending save flag is cleared.
                                            blUpdateTag = false;
                                            byte[] postPostData = Encoding.ASCII.GetBytes(string.Format(GETINFO_DATA_TEMPLATE, this.API_KEY, this._uuid, strSessionID, banner_ids));
                                            UrFoozWebPostAction postAction = new UrFoozWebPostAction(postPostData, GETWHATSBANNER_URL);

                                            // The reply chain runs DoUpdateWhatNew, then a
                                            // WhatsNew.zip download, then MyWhatsNewCompleted.
                                            postAction.Completed += DoUpdateWhatNew;
                                            postAction.Post();
                                        }
                                    }
                                }

                                if (blUpdateTag && doc != null)
                                {
                                    lock (XMLHelper.ConfigLock) doc.Save(Constants.strAppConfigPath);
                                    blUpdateTag = false;
                                }


                                if (nodeDashBoard != null && SystemInfo.prinoDorDM != null)
                                {
                                    // The same retry rule as for WhatsNew: changed ids or an
                                    // UpdateDashBoardSuccess that is empty or "False" triggers a
                                    // fetch, and only when the dashboard node exists.
                                    if (strTempOldDashBanners != db_banner_ids || string.IsNullOrEmpty(strTempIsDashBoardDefult) || strTempIsDashBoardDefult == "False")
                                    {
                                        if (!string.IsNullOrEmpty(db_banner_ids) && (!"0".Equals(db_banner_ids)))
                                        {
                                            // Marks the related dashboard banners "False" before
                                            // fetching; MyAdsCompleted marks them "True" after
                                            // extraction.
                                            prinoDor.prinoDorBLL.Manager.AdsManager.UpdateTheStatusOfRelatedDashBanner(strTempReigion, strTempCountry, SystemInfo.DefaultLanguage, db_banner_ids, "False");

                                            byte[] postPostData = Encoding.ASCII.GetBytes(string.Format(GETINFO_DATA_TEMPLATE, this.API_KEY, this._uuid, strSessionID, db_banner_ids));
                                            UrFoozWebPostAction postAction = new UrFoozWebPostAction(postPostData, GETDASHBANNER_URL);

                                            postAction.Completed += DoUpdateDashBoard;
                                            clientDoneDoAdsbanner.Reset();
                                            postAction.Post();

                                            // Blocks up to 60 seconds for DoUpdateDashBoard, which
                                            // itself waits on each banner download, so this thread
                                            // can be held for a long time when there are many
                                            // banners.
                                            if (clientDoneDoAdsbanner.WaitOne(new TimeSpan(0, 0, 0, 60*1, 0), false) == false)
                                            {
                                                clientDoneDoAdsbanner.Set();
                                            }
                                        }
                                    }
                                }
                    }
                }
                // Saves region and country changes that are still pending; blUpdateTag was cleared
                // wherever an earlier save already wrote them.
                if (blUpdateTag&&doc!=null)
                {
                    lock (XMLHelper.ConfigLock) doc.Save(Constants.strAppConfigPath);
                }
            }
            catch
            {
                // Sets the dashboard gate so any thread waiting on it is released when this
                // handler fails.
                clientDoneDoAdsbanner.Set();
            }
        }

        /// <summary>
        /// Handler for dashboard banner details. After a reload of ads content, it walks the first
        /// "banners" field, queues each banner whose path and name are known and whose active
        /// window contains now, and waits up to 60 seconds per download on MyAdsCompleted. It
        /// always finishes by setting clientDoneDoAdsbanner; a reply without "ok" sets it and
        /// returns straight away.
        /// </summary>
        private void DoUpdateDashBoard(string strResult)
        {
            prinoDor.prinoDorBLL.Manager.AdsManager.ReloadContent();
            if (!checkJsonStatus(strResult))
            {
                clientDoneDoAdsbanner.Set();
                return;
            }

            JsonTextParser parser = new JsonTextParser();
            JsonObject root = parser.Parse(strResult);
            List<JsonObject> fields = (List<JsonObject>)root.GetValue();

            string bannerURL = string.Empty;
            string path = string.Empty;
            string appName = string.Empty;

            foreach (JsonObject jo in fields)
            {
                if (jo.Name == "banner_url")
                {
                    bannerURL = jo.GetValue().ToString();
                }

                if (jo.Name == "banners")
                {
                    List<JsonObject> banners = (List<JsonObject>) jo.GetValue();

                    var expirydate = string.Empty;
                    var activedate = string.Empty;

                    foreach (JsonObject joBanner in banners)
                    {
                        // The banner's JSON property name serves as its app name; it becomes
                        // item.Desc, which MyAdsCompleted uses to find the zip file and name the
                        // Banner folder.
                        appName = joBanner.Name;
                        List<JsonObject> pathobj = (List<JsonObject>) joBanner.GetValue();
                        foreach (JsonObject jobj in pathobj)
                        {
                            if (jobj.Name == "path")
                            {
                                path = jobj.GetValue().ToString();
                            }
                            else if (jobj.Name == "date_active")
                            {
                                activedate = jobj.GetValue() as string;
                                if (string.IsNullOrEmpty(activedate))
                                {
                                    // Missing dates are widened so the window check passes: an
                                    // empty active date becomes 1900-01-01 and an empty expiry
                                    // becomes 9999-12-31.
                                    activedate = "1900-01-01";
                                }
                            }
                            else if (jobj.Name == "date_expiry")
                            {
                                expirydate = jobj.GetValue() as string;
                                if (string.IsNullOrEmpty(expirydate))
                                {
                                    expirydate = "9999-12-31";
                                }
                            }
                            else if (jobj.Name == "language")
                            {
                                strTempLanguageCode = jobj.GetValue() as string;
                            }

                            // The check runs after each property of the banner, so a download is
                            // queued as soon as both dates and the path have been read, and the
                            // language used is whatever has been read by then. Example: with
                            // date_active 2000-01-01 and expiry 9999-12-31, any current time
                            // passes.
                            try
                            {
                                if (!string.IsNullOrEmpty(activedate) && !string.IsNullOrEmpty(expirydate) && !string.IsNullOrEmpty(appName) && !string.IsNullOrEmpty(path) && DateTime.Now >= DateTime.Parse(activedate)&&DateTime.Now<=DateTime.Parse(expirydate))
                                {
                                    if (SystemInfo.prinoDorDM != null && !string.IsNullOrEmpty(bannerURL))
                                    {
                                        long jobId = 0;
                                        Melrito.DownLoadItem item = new Melrito.DownLoadItem();
                                        item.AppID = Guid.NewGuid().ToString();
                                        // The zip is saved to the temp folder as appName +
                                        // "Ads.zip", which is the same name MyAdsCompleted builds
                                        // from item.Desc.
                                        item.AppName = "AdsBanner" + appName;
                                        item.Desc = appName;
                                        // Reset right before queueing so only MyAdsCompleted for
                                        // this job, a timeout or the catch can release this wait.
                                        clientDoneAdsbanner.Reset();
                                        SystemInfo.prinoDorDM.JobAdd(bannerURL + path, item, ref jobId, System.IO.Path.GetTempPath(),
                                                                    System.IO.Path.GetTempPath(), appName + "Ads.zip", MyAdsCompleted);
                                        if (clientDoneAdsbanner.WaitOne(new TimeSpan(0, 0, 0, 60 * 1, 0), false) == false)
                                        {
                                            clientDoneAdsbanner.Set();
                                        }

                                        // Fields are cleared after a queued download so the next
                                        // banner cannot reuse this banner's path, dates or
                                        // language.
                                        strTempLanguageCode = string.Empty;
                                        path = string.Empty;
                                        activedate = string.Empty;
                                        expirydate = string.Empty;
                                    }
                                }
                            }
                            catch
                            {
                                // A failed date parse or queueing error sets the gate and moves on
                                // to the next property.
                                clientDoneAdsbanner.Set();
                            }
                        }

                    }
                    // Only the first "banners" field is processed.
                    break;
                }
            }
            // Releases whichever caller is waiting on the dashboard gate.
            clientDoneDoAdsbanner.Set();
        }

        /// <summary>
        /// Download callback for one dashboard ad zip. It extracts the zip into a
        /// "&lt;language&gt;Temp&lt;name&gt;" folder under the region's banner folder, copies each
        /// extracted subfolder into "Banner&lt;name&gt;" in the language folder, deletes the temp
        /// folder, marks the dashboard banners "True", prunes Banner folders whose ids are not in
        /// the latest id list, and reloads ads content. It sets clientDoneAdsbanner on every path
        /// so DoUpdateDashBoard can move on.
        /// </summary>
        void MyAdsCompleted(object sender, Melrito.DownloadManagerArgs e)
        {
            string strRemoveBanerFolder = "Banner" + e.Message.item.Desc;
            string strTempRegion = prinoDor.Utility.XMLHelper.ReadWhatsNew(prinoDor.Utility.Constants.strAppConfigPath, prinoDor.Utility.Constants.prinoDorRegion);
            string strTempCountry = prinoDor.Utility.XMLHelper.ReadWhatsNew(prinoDor.Utility.Constants.strAppConfigPath, prinoDor.Utility.Constants.prinoDorCountry);

            // Built the same way DoUpdateDashBoard named the download, from the system temp path,
            // the banner name and "Ads.zip".
            string strTempZipFilePath = System.IO.Path.GetTempPath() + e.Message.item.Desc + "Ads.zip";

            string strOtherBannerPath = string.Empty;
            if (!string.IsNullOrEmpty(strTempLanguageCode))
            {
                // Example: region "US", language "en" and Desc "12" give the language folder
                // ...\US\en, the temp folder ...\US\enTemp12 and the target folder Banner12.
                strOtherBannerPath = prinoDor.Utility.Constants.strBanerFullpath.TrimEnd('\\') + "\\" + strTempRegion + "\\" + strTempLanguageCode;
            }
            else
            {
                strOtherBannerPath = prinoDor.Utility.Constants.strBanerFullpath.TrimEnd('\\') + "\\" + strTempRegion + "\\" + SystemInfo.DefaultLanguage;
            }


            string strLastFilePath = string.Empty;

            if (!string.IsNullOrEmpty(strTempLanguageCode))
            {
                strLastFilePath = prinoDor.Utility.Constants.strBanerFullpath.TrimEnd('\\') + "\\" + strTempRegion + "\\" + strTempLanguageCode + "Temp" + e.Message.item.Desc;
            }
            else
            {
                strLastFilePath = prinoDor.Utility.Constants.strBanerFullpath.TrimEnd('\\') + "\\" + strTempRegion + "\\" + SystemInfo.DefaultLanguage + "Temp" + e.Message.item.Desc;
            }


            FileManager fileMgr = new FileManager();


            try
            {
                string strErrorMsg = string.Empty;
                // Extraction only happens when the resources root exists; a leftover temp folder
                // from a previous run is deleted first so stale files do not mix in.
                if (System.IO.Directory.Exists(Constants.strResourcesFullPath))
                {

                    System.IO.DirectoryInfo dyir = new System.IO.DirectoryInfo(strLastFilePath);
                    if (dyir.Exists == true)
                    {
                        fileMgr.DeleteDirectory(strLastFilePath);
                    }

                    System.IO.Directory.CreateDirectory(strLastFilePath);
                    // UnZip throws IOException on any failure, which the IOException catch below
                    // handles.
                    UnZip(strLastFilePath, strTempZipFilePath);

                    try
                    {
                        fileMgr.DeleteFiles(strTempZipFilePath);
                    }
                    catch
                    {
                    }
                }

                System.IO.DirectoryInfo parentDir = new System.IO.DirectoryInfo(strLastFilePath);

                if (parentDir.Exists)
                {
                    string strOtherBannerFolder = strOtherBannerPath.TrimEnd('\\') + "\\";
                    foreach (System.IO.DirectoryInfo cdir in parentDir.GetDirectories())
                    {
                        try
                        {
                            // The target Banner folder is deleted and recreated before copying so
                            // files from an older version of this banner do not remain.
                            if (System.IO.Directory.Exists(strOtherBannerFolder + strRemoveBanerFolder))
                            {
                                fileMgr.DeleteDirectory(strOtherBannerFolder + strRemoveBanerFolder);
                            }

                            System.IO.Directory.CreateDirectory(strOtherBannerFolder + strRemoveBanerFolder);

                            fileMgr.CopyDirctoryWithoutReplace(strLastFilePath.TrimEnd('\\') + "\\" + cdir.Name, strOtherBannerFolder.TrimEnd('\\') + "\\" + strRemoveBanerFolder);
                        }
                        catch
                        {
                        }
                    }
                }

                try
                {
                    fileMgr.DeleteDirectory(strLastFilePath);
                }
                catch
                {
                }

                try
                {
                    // Passes an empty id list with "True" to mark the related dashboard banners as
                    // updated for the stored region and country.
                    prinoDor.prinoDorBLL.Manager.AdsManager.UpdateTheStatusOfRelatedDashBanner(strTempRegion, strTempCountry, SystemInfo.DefaultLanguage, string.Empty, "True");
                }
                catch
                {
                }

                try
                {
                    // Only runs when the session supplied a non-"0" id list; the list is
                    // comma-split and the field is cleared afterwards so pruning happens once per
                    // session reply.
                    if (!string.IsNullOrEmpty(this.strTempDashBannerNewID) && strTempDashBannerNewID != "0")
                    {
                        string[] strids = this.strTempDashBannerNewID.Split(new char[] { ',' });

                        System.IO.DirectoryInfo dyir = new System.IO.DirectoryInfo(strOtherBannerPath);
                        if (dyir.Exists == true)
                        {


                            foreach (System.IO.DirectoryInfo cimgdir in dyir.GetDirectories())
                            {
                                // The "default" folder is always kept; any other folder survives
                                // only if its name equals "Banner" + id for some listed id,
                                // compared trimmed and lower-cased. Example: ids "3,7" keep
                                // Banner3 and Banner7 and remove Banner5.
                                if (!("default".Equals(cimgdir.Name.Trim().ToLower())))
                                {
                                    bool blIsDelete = false;
                                    foreach (string strID in strids)
                                    {

                                        if (("Banner" + strID).Trim().ToLower() == cimgdir.Name.Trim().ToLower())
                                        {
                                            blIsDelete = true;
                                            break;
                                        }
                                    }

                                    if (!blIsDelete)
                                    {
                                        DeleteFileSystemInfo(cimgdir);
                                    }
                                }
                            }
                        }
                    }

                    this.strTempDashBannerNewID = string.Empty;
                }
                catch
                {
                }

                prinoDor.prinoDorBLL.Manager.AdsManager.ReloadContent();
            }
            catch (System.IO.IOException ex)
            {
                // An IOException marks the job completed in the download manager and removes the
                // temp extraction folder.
                if (ex != null)
                {
                    SystemInfo.prinoDorDM.ChangetheDownItemStatusByJobID(e.Message.jobID, Melrito.downloadStatus.Completed);
                }
                try
                {

                    System.IO.DirectoryInfo dyir = new System.IO.DirectoryInfo(strLastFilePath);
                    if (dyir.Exists == true)
                    {
                        fileMgr.DeleteDirectory(strLastFilePath);
                    }
                }
                catch
                {
                    // Sets the gate if cleanup itself fails; the set after the try blocks runs as
                    // well.
                    clientDoneAdsbanner.Set();
                }

            }
            clientDoneAdsbanner.Set();
        }

        /// <summary>
        /// Recursively clears attributes, including read-only, and deletes children before the
        /// entry itself, since a non-recursive directory delete needs an empty directory and
        /// read-only entries would otherwise block deletion.
        /// </summary>
        private static void DeleteFileSystemInfo(System.IO.FileSystemInfo fsi)
        {
            fsi.Attributes = System.IO.FileAttributes.Normal;

            if (fsi as System.IO.DirectoryInfo != null)
            {
                foreach (System.IO.FileSystemInfo cfsi in (fsi as System.IO.DirectoryInfo).GetFileSystemInfos())
                {
                    DeleteFileSystemInfo(cfsi);
                }
            }
            fsi.Delete();
        }

        /// <summary>
        /// Extracts every entry of the zip at ZipPath under the given folder in 2048-byte chunks.
        /// Directory entries only create folders, and existing files are overwritten by
        /// File.Create. Any failure closes open streams and is rethrown as IOException so callers
        /// can catch a single type.
        /// </summary>
        public void UnZip(string folderOrFilePath, string ZipPath)
        {
            ICSharpCode.SharpZipLib.Zip.ZipInputStream zipInput = null;
            FileStream FileOutput = null;
            try
            {
                // The trailing backslash makes the prefix check exact: "C:\a\b\" does not match an
                // entry resolved to "C:\a\bc\x".
                folderOrFilePath = folderOrFilePath.TrimEnd('\\') + "\\";
                string baseFullPath = Path.GetFullPath(folderOrFilePath);
                zipInput = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(File.OpenRead(ZipPath));
                ICSharpCode.SharpZipLib.Zip.ZipEntry zip;

                while ((zip = zipInput.GetNextEntry()) != null)
                {
                    // PATH
                    string entryFullPath = Path.GetFullPath(folderOrFilePath + zip.Name);
                    // Entries whose resolved path falls outside the base folder, such as
                    // "..\x.txt", are skipped instead of written.
                    if (!entryFullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    string DPath = Path.GetDirectoryName(entryFullPath);
                    string DName = Path.GetFileName(zip.Name);

                    Directory.CreateDirectory(DPath);

                    // An entry name ending in a separator has an empty file name, so only its
                    // directory is created.
                    if (DName != string.Empty)
                    {

                        FileOutput = File.Create(entryFullPath);

                        int Size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            // Read returns 0 at the end of the current entry, which ends the copy
                            // loop for that file.
                            Size = zipInput.Read(data, 0, data.Length);
                            if (Size > 0)
                            {
                                FileOutput.Write(data, 0, Size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        FileOutput.Close();
                    }
                }
                zipInput.Close();
            }
            catch (Exception ex)
            {
                if (zipInput != null) zipInput.Close();
                if (FileOutput != null) FileOutput.Close();
                throw new IOException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Reads client_url, client, file_size and client_ver from an "ok" reply and raises
        /// MyUpdateEventHandler with them plus the stored uuid, client_soft_id and global session
        /// id. Nothing is raised when there is no subscriber, the status is not "ok" or parsing
        /// throws.
        /// </summary>
        private void DoUpdateprinoDorClient(string result)
        {
            try
            {
                if (MyUpdateEventHandler != null && checkJsonStatus(result))
                {
                    string strClientURL = string.Empty;
                    string strFileName = string.Empty;
                    string strFileSize = string.Empty;
                    string strClientVer = string.Empty;

                    JsonTextParser parser = new JsonTextParser();
                    JsonObject root = parser.Parse(result);
                    List<JsonObject> fields = (List<JsonObject>)root.GetValue();
                    foreach (JsonObject jo in fields)
                    {
                        if (jo.Name == "client_url")
                        {
                            strClientURL = jo.GetValue().ToString();
                        }
                        else if (jo.Name == "client")
                        {
                            strFileName = jo.GetValue().ToString();
                        }
                        else if (jo.Name == "file_size")
                        {
                            strFileSize = jo.GetValue().ToString();
                        }
                        else if (jo.Name == "client_ver")
                        {
                            strClientVer = jo.GetValue().ToString();
                        }
                    }

                    this.MyUpdateEventHandler(this._uuid, this.strclient_soft_ID, SystemInfo.SessionID, strClientURL, strFileName, strFileSize, strClientVer);

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handler for WhatsNew banner details: takes banner_url and the first banner's "path"
        /// only, then queues a download of their concatenation to the temp folder as "WhatsNew.zip"
        /// with MyWhatsNewCompleted as callback. It does not check the status field; a missing
        /// banner_url or download manager skips the download.
        /// </summary>
        private void DoUpdateWhatNew(string strResult)
        {
            try
            {
                JsonTextParser parser = new JsonTextParser();
                JsonObject root = parser.Parse(strResult);
                List<JsonObject> fields = (List<JsonObject>)root.GetValue();

                string banner_url = string.Empty;

                string path = string.Empty;

                foreach (JsonObject jo in fields)
                {
                    if (jo.Name == "banner_url")
                    {
                        banner_url = jo.GetValue().ToString();
                    }

                    if (jo.Name == "banners")
                    {
                        List<JsonObject> banners = (List<JsonObject>)jo.GetValue();
                        foreach (JsonObject job in banners)
                        {
                            List<JsonObject> jopath = (List<JsonObject>)job.GetValue();
                            foreach (JsonObject jojob in jopath)
                            {
                                if (jojob.Name == "path")
                                {
                                    path = jojob.GetValue().ToString();
                                    break;
                                }
                            }
                            break;
                        }

                        break;
                    }
                }

                if (SystemInfo.prinoDorDM != null && !string.IsNullOrEmpty(banner_url))
                {

                    long jobId = 0;
                    Melrito.DownLoadItem item = new Melrito.DownLoadItem();
                    item.AppID = Guid.NewGuid().ToString();
                    item.AppName = "WhatsNew";
                    SystemInfo.prinoDorDM.JobAdd(banner_url + path, item, ref jobId, System.IO.Path.GetTempPath(), System.IO.Path.GetTempPath(), "WhatsNew.zip", MyWhatsNewCompleted);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Download callback for WhatsNew.zip: extracts into "&lt;region&gt;Temp" beside the
        /// WhatsNew region folder, replaces the region folder with it by delete and move, and only
        /// then sets UpdateWhatsNewSuccess to "True" in config. Extracting into a temp folder first
        /// keeps the current region folder in place until extraction has succeeded.
        /// </summary>
        void MyWhatsNewCompleted(object sender, Melrito.DownloadManagerArgs e)
        {
            string strTempRegion = prinoDor.Utility.XMLHelper.ReadWhatsNew(prinoDor.Utility.Constants.strAppConfigPath, prinoDor.Utility.Constants.prinoDorRegion);

            string strTempZipFilePath = System.IO.Path.GetTempPath() + "WhatsNew.zip";
            string strLastFilePath = prinoDor.Utility.Constants.strResourcesFull_WhatsNew_Path + "\\" + strTempRegion;
            string strLastTempFilePath = prinoDor.Utility.Constants.strResourcesFull_WhatsNew_Path + "\\" + strTempRegion + "Temp";

            FileManager fileMgr = new FileManager();

            try
            {
                string strErrorMsg = string.Empty;
                if (System.IO.Directory.Exists(Constants.strResourcesFullPath))
                {

                    System.IO.DirectoryInfo dyir = new System.IO.DirectoryInfo(strLastTempFilePath);
                    if (dyir.Exists == true)
                    {
                        fileMgr.DeleteDirectory(strLastTempFilePath);
                    }

                    System.IO.Directory.CreateDirectory(strLastTempFilePath);
                    UnZip(strLastTempFilePath, strTempZipFilePath);
                }

                System.IO.DirectoryInfo lastDir = new System.IO.DirectoryInfo(strLastFilePath);
                if (lastDir.Exists == true)
                {
                    fileMgr.DeleteDirectory(strLastFilePath);
                }


                // Directory.Move fails if the target exists, which is why the old region folder is
                // deleted first.
                System.IO.Directory.Move(strLastTempFilePath, strLastFilePath);

                XmlDocument doc = new XmlDocument();
                lock (XMLHelper.ConfigLock) doc.Load(Constants.strAppConfigPath);

                XmlNode node = doc.SelectSingleNode("//WhatsNew");
                node.Attributes["UpdateWhatsNewSuccess"].Value = "True";
                lock (XMLHelper.ConfigLock) doc.Save(Constants.strAppConfigPath);
            }
            catch (System.IO.IOException ex)
            {
                // Treats an IOException as a shortage of disk space: marks the job completed,
                // shows the localized message with the drive root of the startup path, and removes
                // the temp folder. UpdateWhatsNewSuccess stays "False", so the next session
                // retries.
                if (ex != null)
                {
                    SystemInfo.prinoDorDM.ChangetheDownItemStatusByJobID(e.Message.jobID, Melrito.downloadStatus.Completed);
                    SystemInfo.SysInformation(string.Format(SystemInfo.MyResManager.GetString("ErrorInfoNotEnoughSpace", SystemInfo.MyCulture),
                        System.IO.Path.GetPathRoot(prinoDor.Utility.Constants.strApplicationStartupPath)));
                }

                System.IO.DirectoryInfo tempDir = new System.IO.DirectoryInfo(strLastTempFilePath);
                if (tempDir.Exists == true)
                {
                    tempDir.Delete(true);
                }
            }
        }

        /// <summary>
        /// Entry point that opens a session; browser, language and country are lower-cased and the
        /// ip slot is left empty. The reply goes to UpdateWhatsNewCompleted, which drives the rest
        /// of the update chain. A null parameter makes ToLower throw, and the catch then ends the
        /// call without posting.
        /// </summary>
        public void UpdateWhatsNewImage()
        {
            try
            {
                string postdata = string.Format(this.SETSESSION_DATA_TEMPLATE, this.API_KEY, this._uuid, this._clientver,
                                                this._bannerver, this._browser.ToLower(), this._language.ToLower(), this._country.ToLower(), this._pidvid, "");
                byte[] postPostData = Encoding.ASCII.GetBytes(postdata);
                UrFoozWebPostAction postAction = new UrFoozWebPostAction(postPostData, this.SETSESSION_URL);
                postAction.Completed += UpdateWhatsNewCompleted;
                postAction.Post();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns without posting until a session id has been published; the language defaults to
        /// "en" when none is set, and the reply goes to DoUpdateLatestDashBoard.
        /// </summary>
        public void GetLastetDashBanner()
        {
            if (string.IsNullOrEmpty(SystemInfo.SessionID))
            {
                return;
            }

            string strTemplanguage = string.IsNullOrEmpty(SystemInfo.DefaultLanguage) ? "en" : SystemInfo.DefaultLanguage;

            string postdata = string.Format(this.GetLATESTBANNERS_DATA_TEMPLATE, this.API_KEY, this._uuid, SystemInfo.SessionID, this._clientver,
                                            this._bannerver, strTemplanguage, this._country, "");
            byte[] postPostData = Encoding.ASCII.GetBytes(postdata);
            UrFoozWebPostAction postAction = new UrFoozWebPostAction(postPostData, this.GETLATESTBANNERS);
            postAction.Completed += DoUpdateLatestDashBoard;
            postAction.Post();
        }

        /// <summary>
        /// Posts the latest-client request with whatever SystemInfo.SessionID holds;
        /// DoUpdateLatestClient then needs a non-empty session id before it asks for client
        /// details.
        /// </summary>
        public void GetLastetClient()
        {
            if (!string.IsNullOrEmpty(SystemInfo.DefaultLanguage))
            {
                string strTemplanguage = SystemInfo.DefaultLanguage;
            }

            byte[] postPostData = Encoding.ASCII.GetBytes(string.Format(GETLATESTCLIENT_DATA_TEMPLATE, this.API_KEY, this._uuid, SystemInfo.SessionID, this._clientver, this._browser));
            UrFoozWebPostAction postAction = new UrFoozWebPostAction(postPostData, GETLATESTCLIENT_URL);
            postAction.Completed += DoUpdateLatestClient;
            postAction.Post();
        }


        /// <summary>
        /// Sends the values of SystemInfo.htUsageTracking, each followed by "\r\t" and then
        /// URL-encoded as one logfile field, and blocks up to 10 seconds for the reply. Example:
        /// values "a" and "b" give "a\r\tb\r\t", in the hashtable's enumeration order. Nothing is
        /// sent without a table, without a session id on this instance or when the joined text is
        /// empty.
        /// </summary>
        public void PostUsageTrackingToServer()
        {
            try
            {
                if (SystemInfo.htUsageTracking == null || string.IsNullOrEmpty(this._session_id))
                {
                    return;
                }
                StringBuilder strValue = new StringBuilder();

                foreach (DictionaryEntry entry in SystemInfo.htUsageTracking)
                {
                    strValue.Append(entry.Value.ToString() + "\r\t");
                }
                if (string.IsNullOrEmpty(strValue.ToString()))
                {
                    return;
                }
                // Reset before posting so only this post's completion, the timeout or the catch
                // can release the wait.
                clientDone.Reset();
                MemoryStream file = new MemoryStream(getByteData(strValue.ToString()));
                byte[] postPostData = Encoding.ASCII.GetBytes(string.Format(this.UsageTracking_DATA_TEMPLATE, this.API_KEY, this._session_id, System.Net.WebUtility.UrlEncode(strValue.ToString())));
                UrFoozWebPostAction postAction = new UrFoozWebPostAction(postPostData, this.USAGETRACKING_URL);
                postAction.Completed += PostUsageTrackingToServercompleted;
                postAction.Post();
                if (clientDone.WaitOne(new TimeSpan(0, 0, 0, 10, 0), false) == false)
                {
                    clientDone.Set();
                }
            }
            catch
            {
                clientDone.Set();
            }

        }

        /// <summary>
        /// Only signals the waiting PostUsageTrackingToServer; the reply content is not read.
        /// </summary>
        private void PostUsageTrackingToServercompleted(string result)
        {
            clientDone.Set();
        }

        /// <summary>
        /// Encodes the string as UTF-16 little-endian, two bytes per character, so "ab" gives 4
        /// bytes; returns null if encoding throws.
        /// </summary>
        private byte[] getByteData(string str)
        {
            try
            {
                UnicodeEncoding converter = new UnicodeEncoding();
                return converter.GetBytes(str);
            }
            catch
            {
                return null;
            }

        }
        

    }
}
