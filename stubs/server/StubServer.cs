// Stand-in for the product's servers (the XML query host, the JSON push API, the web pages, the
// analytics log, the recommendations and the store-version lookup): answers every request the
// clients make, on 127.0.0.1 only, computed from data.json. This part: HTTP, forms, the JSON API,
// the web pages, the analytics log and the appointment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Text.Unicode;
using System.Threading;

namespace ixnefen.StubServer
{
    public partial class StubServer
    {
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };

        readonly HttpListener listener = new HttpListener();
        readonly string aesKey;
        readonly JsonNode data;
        readonly object gate = new object();
        readonly List<Dictionary<string, string>> pageViews = new List<Dictionary<string, string>>();
        readonly List<Dictionary<string, string>> appointments = new List<Dictionary<string, string>>();
        // Per uid: saved search settings, subscription flags, user query area, ids read per target.
        readonly Dictionary<string, JsonObject> settings = new Dictionary<string, JsonObject>();
        readonly Dictionary<string, string[]> subscribed = new Dictionary<string, string[]>();
        readonly Dictionary<string, string[]> queryAreas = new Dictionary<string, string[]>();
        readonly Dictionary<string, HashSet<string>> readIds = new Dictionary<string, HashSet<string>>();

        /// <summary>The address it serves, ending in "/".</summary>
        public string BaseUrl { get; private set; }

        /// <summary>Analytics logs, Pvdata decrypted: LogType, Action, Param, iv, url, referrer, t, deviceid.</summary>
        public List<Dictionary<string, string>> PageViews { get { lock (gate) return pageViews.ToList(); } }

        /// <summary>Appointment forms accepted, as received.</summary>
        public List<Dictionary<string, string>> Appointments { get { lock (gate) return appointments.ToList(); } }

        StubServer(string prefix, string aesKey, string dataFile)
        {
            if (new Uri(prefix).Host != "127.0.0.1")
                throw new ArgumentException("the stand-in server binds 127.0.0.1 only");
            this.aesKey = aesKey;
            data = JsonNode.Parse(File.ReadAllText(dataFile));
            BaseUrl = prefix;
            listener.Prefixes.Add(prefix);
        }

        public static StubServer Start(string prefix, string aesKey, string dataFile)
        {
            StubServer server = new StubServer(prefix.TrimEnd('/') + "/", aesKey, dataFile);
            server.listener.Start();
            new Thread(server.Loop) { IsBackground = true }.Start();
            return server;
        }

        public void Stop()
        {
            listener.Close();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            int code = 200;
            string type = "text/plain";
            object body;
            try
            {
                // One request at a time: the data's JSON nodes and the per-uid state are not thread-safe.
                lock (gate)
                    body = Handle(ctx.Request, ref type, ref code);
            }
            catch (Exception e)
            {
                code = 500;
                body = e.GetType().Name;
            }
            byte[] bytes = body as byte[] ?? new UTF8Encoding(false).GetBytes((string)body);
            try
            {
                ctx.Response.StatusCode = code;
                ctx.Response.ContentType = type.StartsWith("image") ? type : type + "; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        object Handle(HttpListenerRequest req, ref string type, ref int code)
        {
            string path = req.Url.AbsolutePath;
            string raw = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            Dictionary<string, string> query = Form(req.RawUrl.Contains('?') ? req.RawUrl.Substring(req.RawUrl.IndexOf('?') + 1) : "");
            if (path == "/" && req.HttpMethod == "POST")
            {
                type = "text/xml";
                Dictionary<string, string> form = Form(raw);
                string xml = form.GetValueOrDefault("param1") ?? form.GetValueOrDefault("parameter1");
                return xml == null ? Fail(ref code, "<result><error>no param1</error></result>") : Query(xml, ref code);
            }
            if (path == "/appoint/")
                return Appoint(Form(raw), ref code);
            if (path.StartsWith("/estate/api/"))
            {
                type = "application/json";
                return Api(path.Substring(12).Trim('/'), raw, ref code);
            }
            if (path.StartsWith("/media/") && (path.EndsWith(".jpg") || path.EndsWith(".png")))
            {
                type = "image/png";
                return Png;
            }
            if (path == "/BuyHouse/app.aspx")
            {
                type = "text/html";
                string[] ids = Multipart(req.ContentType, raw).GetValueOrDefault("q22", "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                List<JsonNode> list = ids.Select(id => Houses().FirstOrDefault(x => S(x, "id") == id)).Where(x => x != null).ToList();
                return Page("物件列表", list.Count == 0 ? "<p>沒有物件</p>" : "<ul>" + string.Concat(list.Select(h => "<li>" + HouseHtml(h) + "</li>")) + "</ul>");
            }
            if (path == "/bd_api/hblog.ashx")
                return Log(Form(raw), ref code);
            if (path == "/bd_api/getRcmd.ashx")
            {
                type = "application/json";
                return Recommend(query);
            }
            if (path == "/lookup")
            {
                type = "application/json";
                JsonArray results = new JsonArray();
                // Any bundleId gets one result carrying the data's iosVersion in this stub, unlike
                // the store's lookup, which answers resultCount 0 with empty results for an id it
                // does not know.
                if (query.ContainsKey("bundleId"))
                    results.Add(new JsonObject { ["bundleId"] = query["bundleId"], ["version"] = S(data, "iosVersion") });
                return new JsonObject { ["resultCount"] = results.Count, ["results"] = results }.ToJsonString(JsonOut);
            }
            return Fail(ref code, "not found", 404);
        }

        static string Fail(ref int code, string body, int status = 400)
        {
            code = status;
            return body;
        }

        static string S(JsonNode node, string key)
        {
            return node?[key]?.ToString();
        }

        /// <summary>Paths under media/ in the data become absolute URLs on this server.</summary>
        string Abs(string value)
        {
            return value != null && value.StartsWith("media/") ? BaseUrl + value : value;
        }

        IEnumerable<JsonNode> Houses()
        {
            return data["sale"].AsArray().Concat(data["rent"].AsArray());
        }

        static Dictionary<string, string> Form(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                form[key] = form.ContainsKey(key) ? form[key] + "," + value : value;
            }
            return form;
        }

        static Dictionary<string, string> Multipart(string contentType, string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            string boundary = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            if (boundary == "")
                return form;
            foreach (string part in body.Split("--" + boundary))
            {
                int split = part.IndexOf("\r\n\r\n");
                Match name = Regex.Match(part, "name=\"?([^\";\r\n]+)");
                if (split >= 0 && name.Success)
                    form[name.Groups[1].Value] = part.Substring(split + 4).TrimEnd('\r', '\n');
            }
            return form;
        }

        static string Page(string title, string body)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title) + "</title></head><body>" + body + "</body></html>";
        }

        string HouseHtml(JsonNode h)
        {
            return "<a href=\"" + BaseUrl + "detail/app.aspx?sn=" + S(h, "id") + "\"><img src=\"" + Abs(S(h, "thumbnail")) + "\"><h3>" + S(h, "name") + "</h3></a><p>"
                + (S(h, "totalPrice") ?? S(h, "rentalPrice")) + " | 建坪" + S(h, "floorSpace") + " | " + S(h, "layout") + " | " + S(h, "address") + "</p>";
        }

        string Appoint(Dictionary<string, string> form, ref int code)
        {
            JsonNode h = Houses().FirstOrDefault(x => S(x, "id") == form.GetValueOrDefault("objno"));
            string phone = form.GetValueOrDefault("reply_tel", "");
            if (h == null || form.GetValueOrDefault("Name", "") == "" || phone == "")
                return Fail(ref code, "預約失敗：請填寫姓名、電話並指定物件");
            lock (gate)
                appointments.Add(form);
            return "預約成功：" + form["Name"] + form.GetValueOrDefault("Sex", "") + "，" + S(h, "name") + "（" + S(h, "id") + "）的看屋需求已送出，我們將以 " + phone + " 與您聯繫。";
        }

        string Log(Dictionary<string, string> form, ref int code)
        {
            Dictionary<string, string> entry;
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(aesKey);
                    aes.IV = Encoding.UTF8.GetBytes(form["iv"]);
                    byte[] cipher = Convert.FromBase64String(form["Pvdata"]);
                    entry = Form(Encoding.UTF8.GetString(aes.DecryptCbc(cipher, aes.IV)).Replace("+", "%2B"));
                }
            }
            catch (Exception)
            {
                return Fail(ref code, "bad Pvdata");
            }
            foreach (string key in new[] { "LogType", "Action", "Param", "iv" })
                if (form.ContainsKey(key))
                    entry[key] = form[key];
            lock (gate)
                pageViews.Add(entry);
            return "ok";
        }

        string Api(string endpoint, string body, ref int code)
        {
            if (endpoint == "getActivities")
            {
                JsonArray list = (JsonArray)data["activities"].DeepClone();
                foreach (JsonNode a in list)
                    a["registration"] = Abs(S(a, "registration"));
                return list.ToJsonString(JsonOut);
            }
            JsonObject req;
            try { req = JsonNode.Parse(body).AsObject(); }
            catch (Exception) { return Status(0, null); }
            string uid = S(req, "uid") ?? S(req, "deviceuid");
            lock (gate)
            {
                switch (endpoint)
                {
                    case "getSearchSettings":
                        return uid == null ? Status(0, null) : Status(1, settings.TryGetValue(uid, out JsonObject saved) ? saved.DeepClone() : new JsonObject());
                    case "setSearchSettings":
                        if (uid == null || S(req, "county") == null || S(req, "region") == null)
                            return Status(0, null);
                        JsonObject keep = new JsonObject();
                        foreach (string key in new[] { "county", "region", "min_price", "max_price", "min_pin", "max_pin", "push_interval" })
                            keep[key] = req[key]?.DeepClone();
                        settings[uid] = keep;
                        return Status(1, null);
                    case "setUserQueryArea":
                        if (uid == null || (S(req, "county") ?? "") == "" || (S(req, "region") ?? "") == "")
                            return Status(0, null);
                        queryAreas[uid] = new[] { S(req, "county"), S(req, "region") };
                        return Status(1, null);
                    case "setSubscribeStatus":
                        string search = S(req, "subscribed_search"), suggest = S(req, "subscribed_suggest");
                        if (uid == null || !new[] { "0", "1" }.Contains(search) || !new[] { "0", "1" }.Contains(suggest))
                            return Status(0, null);
                        subscribed[uid] = new[] { search, suggest };
                        return Status(1, null);
                    case "getSubscribeStatus":
                        if (uid == null)
                            return Status(0, null);
                        string[] flags = subscribed.GetValueOrDefault(uid, new[] { "1", "1" });
                        return Status(1, new JsonObject
                        {
                            ["subscribed_search"] = flags[0], ["subscribed_suggest"] = flags[1],
                            ["unread_obj_count_search"] = flags[0] == "1" ? Unread(uid, "search").Count : 0,
                            ["unread_obj_count_suggest"] = flags[1] == "1" ? Unread(uid, "suggest").Count : 0,
                        });
                    case "cleanUnread":
                        string target = S(req, "target");
                        if (uid == null || !new[] { "search", "suggest", "all" }.Contains(target))
                            return Status(0, null);
                        foreach (string t in target == "all" ? new[] { "search", "suggest" } : new[] { target })
                        {
                            List<string> ids = Unread(uid, t);
                            if (!readIds.ContainsKey(uid + "/" + t))
                                readIds[uid + "/" + t] = new HashSet<string>();
                            readIds[uid + "/" + t].UnionWith(ids);
                        }
                        return Status(1, null);
                    case "getAppVer":
                        string version = S(data["appVersions"], S(req, "app_id") ?? "");
                        return version == null ? Status(0, null) : new JsonObject { ["status"] = 1, ["store_ver"] = version }.ToJsonString(JsonOut);
                }
            }
            return Fail(ref code, "{\"status\":0}", 404);
        }

        static string Status(int status, JsonNode output)
        {
            JsonObject o = new JsonObject { ["status"] = status };
            if (output != null)
                o["output"] = output;
            return o.ToJsonString(JsonOut);
        }

        /// <summary>
        /// Unread ids of a uid: "search" are the listings for sale matching its saved search settings,
        /// "suggest" the listings in its user query area; both fall back to the data's defaultArea.
        /// </summary>
        List<string> Unread(string uid, string target)
        {
            JsonNode area = data["defaultArea"];
            string county = S(area, "county"), region = S(area, "region");
            IEnumerable<JsonNode> list = target == "search" ? data["sale"].AsArray() : Houses();
            if (target == "search" && settings.TryGetValue(uid, out JsonObject s))
            {
                county = S(s, "county");
                region = S(s, "region");
                list = list.Where(h => InRange(Num(S(h, "totalPrice")), S(s, "min_price"), S(s, "max_price"))
                    && InRange(Num(S(h, "floorSpace")), S(s, "min_pin"), S(s, "max_pin")));
            }
            if (target == "suggest" && queryAreas.TryGetValue(uid, out string[] q))
            {
                county = q[0];
                region = q[1];
            }
            HashSet<string> seen = readIds.GetValueOrDefault(uid + "/" + target, new HashSet<string>());
            return list.Where(h => S(h, "county") == county && S(h, "region") == region && !seen.Contains(S(h, "id"))).Select(h => S(h, "id")).ToList();
        }

        static readonly string[] UseCodes = { "O住宅", "B辦公", "C店面", "D農舍", "K廠房", "A住商", "H車位", "I土地", "J其他" };
        static readonly string[] TypeCodes = { "C無電梯公寓", "B電梯大樓", "G透天", "E別墅", "I土地", "O其他" };

        /// <summary>getRcmd.ashx: ids of the listings for sale that the query string's filters pick.</summary>
        string Recommend(Dictionary<string, string> q)
        {
            if (q.GetValueOrDefault("City", "") == "")
                return new JsonObject { ["Result"] = "error", ["data"] = new JsonArray() }.ToJsonString(JsonOut);
            Func<string, string[]> many = key => q.GetValueOrDefault(key, "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            Func<string, double, bool> range = (key, value) =>
            {
                string[] ab = q.GetValueOrDefault(key, "_").Split('_');
                return InRange(value, ab[0], ab.Length > 1 ? ab[1] : "");
            };
            string[] zips = many("Zip");
            string[] uses = many("Use").Select(c => UseCodes.FirstOrDefault(u => u[0].ToString() == c)?.Substring(1)).ToArray();
            string[] types = many("Type").Select(c => TypeCodes.FirstOrDefault(u => u[0].ToString() == c)?.Substring(1)).ToArray();
            IEnumerable<JsonNode> picked = data["sale"].AsArray().Where(h => S(h, "county") == q["City"]
                && (zips.Length == 0 || zips.Contains(S(h, "region"))) && (uses.Length == 0 || uses.Contains(S(h, "function")))
                && (types.Length == 0 || types.Contains(S(h, "type"))) && range("Price", Num(S(h, "totalPrice")))
                && range("Area", Num(S(h, "floorSpace"))) && range("HouseAge", Num(S(h, "houseAge"))) && range("Room", Num(S(h, "layout"))));
            JsonArray list = new JsonArray(picked.Take(10).Select(h => (JsonNode)new JsonObject { ["objId"] = S(h, "id") }).ToArray());
            return new JsonObject { ["Result"] = "ok", ["data"] = list }.ToJsonString(JsonOut);
        }
    }
}
