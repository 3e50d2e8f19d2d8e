// Stand-in for the urFooz ad / banner and update web service that prinoDor's UpdateImageManager talks to
// (form POSTs through UrFoozWebPostAction; banner zips fetched by Melrito with HTTP GET). The real service is not
// reachable from here; this one listens on http://127.0.0.1:<port>/ and answers from a folder it is given:
//   whatsnew/<id>.zip        what's-new banners            dash/<id>.zip   dash (ads) banners
//   client/<version>/<file>  client builds, ids 1, 2, ... in version order
//   usage.log                the usage records it receives, one "<session id> <record>" a line
// Each POST answer is JSON built from the request and the folder, "status" "ok" or "error" (with "message");
// a GET serves the folder's file at that path, with its Content-Length.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UrFoozService
{
    public class UrFoozServer : IDisposable
    {
        private class Session
        {
            public string Id, Uuid, Language;
        }

        /// <summary>A JSON object: names in order, each value a string or a nested Fields.</summary>
        private class Fields : List<KeyValuePair<string, object>>
        {
            public void Add(string name, object value) { Add(new KeyValuePair<string, object>(name, value)); }
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        public string BaseUrl { get; private set; }
        public string Folder { get; private set; }

        public UrFoozServer(int port, string folder)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            Folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                byte[] body;
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/');
                if (context.Request.HttpMethod == "POST")
                {
                    string form;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.ASCII))
                        form = reader.ReadToEnd();
                    body = Encoding.ASCII.GetBytes(Reply(path.ToLowerInvariant(), ParseForm(form)));
                    response.ContentType = "application/json";
                }
                else
                {
                    string file = Path.GetFullPath(Path.Combine(Folder, path));
                    if (!file.StartsWith(Folder + Path.DirectorySeparatorChar) || !File.Exists(file))
                    {
                        response.StatusCode = 404;
                        body = new byte[0];
                    }
                    else
                    {
                        body = File.ReadAllBytes(file);
                        response.ContentType = "application/octet-stream";
                    }
                }
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        private static Dictionary<string, string> ParseForm(string form)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in form.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    fields[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return fields;
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value.Trim() : string.Empty;
        }

        private string Reply(string endpoint, Dictionary<string, string> form)
        {
            if (Field(form, "apikey") == string.Empty)
                return Error("apikey missing");
            if (endpoint == "setsession")
                return SetSession(form);

            Session session;
            lock (sessions)
                sessions.TryGetValue(Field(form, "sessid"), out session);
            if (session == null)
                return Error("unknown session");
            if (form.ContainsKey("uuid") && Field(form, "uuid") != session.Uuid)
                return Error("uuid does not match the session");

            switch (endpoint)
            {
                case "getwhatsbanner": return Banners(Field(form, "bannerids"), "whatsnew", null);
                case "getdashbanner": return Banners(Field(form, "bannerids"), "dash", session);
                case "getlatestdashbanner": return Json(new Fields { { "status", "ok" }, { "db_banner_ids", Ids("dash") } });
                case "getlatestclient": return Json(new Fields { { "status", "ok" }, { "client_soft_id", NewerClient(Field(form, "clientver")) } });
                case "getclient": return Client(Field(form, "clientid"));
                case "usagetracking": return Usage(session, Field(form, "logfile"));
                default: return Error("unknown endpoint " + endpoint);
            }
        }

        private string SetSession(Dictionary<string, string> form)
        {
            if (Field(form, "uuid") == string.Empty)
                return Error("uuid missing");
            string country = Field(form, "country").ToLowerInvariant();
            if (country == "unknown")
                country = string.Empty;
            Session session = new Session { Id = Guid.NewGuid().ToString("N"), Uuid = Field(form, "uuid"), Language = Field(form, "language").ToLowerInvariant() };
            lock (sessions)
                sessions[session.Id] = session;
            return Json(new Fields
            {
                { "status", "ok" },
                { "session_id", session.Id },
                { "region", country == string.Empty ? "US" : country.ToUpperInvariant() },
                { "country", country == string.Empty ? "unknown" : country },
                { "banner_ids", Ids("whatsnew") },
                { "db_banner_ids", Ids("dash") },
                { "client_soft_id", NewerClient(Field(form, "clientver")) }
            });
        }

        /// <summary>The ids of the kind's zips, "3,7"; "0" when there are none.</summary>
        private string Ids(string kind)
        {
            string dir = Path.Combine(Folder, kind);
            if (!Directory.Exists(dir))
                return "0";
            int id = 0;
            List<int> ids = Directory.GetFiles(dir, "*.zip")
                .Where(f => int.TryParse(Path.GetFileNameWithoutExtension(f), NumberStyles.None, CultureInfo.InvariantCulture, out id))
                .Select(f => int.Parse(Path.GetFileNameWithoutExtension(f), CultureInfo.InvariantCulture)).OrderBy(i => i).ToList();
            return ids.Count == 0 ? "0" : string.Join(",", ids);
        }

        /// <summary>The banners asked for that the folder holds; a dash banner also carries the session's language and its dates.</summary>
        private string Banners(string bannerIds, string kind, Session dash)
        {
            Fields banners = new Fields();
            foreach (string id in bannerIds.Split(',').Select(s => s.Trim()))
            {
                int n;
                string zip = Path.Combine(Path.Combine(Folder, kind), id + ".zip");
                if (!int.TryParse(id, NumberStyles.None, CultureInfo.InvariantCulture, out n) || !File.Exists(zip))
                    continue;
                Fields banner = new Fields();
                if (dash != null && dash.Language != string.Empty)
                    banner.Add("language", dash.Language);
                banner.Add("path", id + ".zip");
                if (dash != null)
                {
                    banner.Add("date_active", File.GetLastWriteTime(zip).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    banner.Add("date_expiry", string.Empty);
                }
                banners.Add(id, banner);
            }
            if (banners.Count == 0)
                return Error("no banner " + bannerIds);
            return Json(new Fields { { "status", "ok" }, { "banner_url", BaseUrl + kind + "/" }, { "banners", banners } });
        }

        /// <summary>The names of the client/&lt;version&gt; folders holding a file, in version order (the client id is the place + 1).</summary>
        private List<string> ClientVersions()
        {
            string dir = Path.Combine(Folder, "client");
            if (!Directory.Exists(dir))
                return new List<string>();
            return Directory.GetDirectories(dir).Where(d => VersionOf(Path.GetFileName(d)) != null && Directory.GetFiles(d).Length > 0)
                .Select(Path.GetFileName).OrderBy(VersionOf).ToList();
        }

        /// <summary>"2.0" as 2.0.0.0, so that it equals "2.0.0.0"; null when it is no version.</summary>
        private static Version VersionOf(string text)
        {
            Version v;
            return Version.TryParse(text, out v) ? new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0)) : null;
        }

        /// <summary>The id of the newest client above <paramref name="clientVer"/>, "0" when there is none.</summary>
        private string NewerClient(string clientVer)
        {
            Version current = VersionOf(clientVer) ?? new Version(0, 0, 0, 0);
            List<string> versions = ClientVersions();
            return versions.Count > 0 && VersionOf(versions[versions.Count - 1]) > current ? versions.Count.ToString(CultureInfo.InvariantCulture) : "0";
        }

        private string Client(string clientId)
        {
            List<string> versions = ClientVersions();
            int id;
            if (!int.TryParse(clientId, NumberStyles.None, CultureInfo.InvariantCulture, out id) || id < 1 || id > versions.Count)
                return Error("no client " + clientId);
            string version = versions[id - 1];
            FileInfo file = new DirectoryInfo(Path.Combine(Path.Combine(Folder, "client"), version)).GetFiles().OrderBy(f => f.Name).First();
            return Json(new Fields
            {
                { "status", "ok" },
                { "client_url", BaseUrl + "client/" + version + "/" },
                { "client", file.Name },
                { "file_size", file.Length.ToString(CultureInfo.InvariantCulture) },
                { "client_ver", version }
            });
        }

        /// <summary>Appends the posted records (separated by "\r\t") to usage.log.</summary>
        private string Usage(Session session, string logfile)
        {
            string[] records = logfile.Split(new[] { "\r\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (records.Length == 0)
                return Error("empty logfile");
            lock (sessions)
                File.AppendAllText(Path.Combine(Folder, "usage.log"), string.Concat(records.Select(r => session.Id + " " + r + "\n")));
            return Json(new Fields { { "status", "ok" }, { "records", records.Length.ToString(CultureInfo.InvariantCulture) } });
        }

        private static string Error(string message)
        {
            return Json(new Fields { { "status", "error" }, { "message", message } });
        }

        private static string Json(object value)
        {
            Fields fields = value as Fields;
            if (fields == null)
            {
                StringBuilder text = new StringBuilder("\"");
                foreach (char c in (string)value)
                {
                    if (c == '"' || c == '\\') text.Append('\\').Append(c);
                    else if (c < ' ' || c > '~') text.AppendFormat("\\u{0:x4}", (int)c);
                    else text.Append(c);
                }
                return text.Append('"').ToString();
            }
            return "{" + string.Join(",", fields.Select(f => Json(f.Key) + ":" + Json(f.Value))) + "}";
        }
    }
}
