// Stand-in for the product's XML query host (form field param1 or parameter1, POST to "/"): object
// searches by location, region and id, transactions, stores, living areas, regions, VR links and
// notifications, filtered for real from data.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ixnefen.StubServer
{
    public partial class StubServer
    {
        static readonly string[] OpenBounds = { "", "0", "不拘", "以上", "以下" };
        static readonly string[] Hidden = { "county", "region", "street", "livingArea", "store", "pictures", "activities" };

        /// <summary>Reads the query loosely (the client does not escape values) and answers it.</summary>
        string Query(string xml, ref int code)
        {
            string name = Regex.Match(xml, "<name>(.*?)</name>", RegexOptions.Singleline).Groups[1].Value;
            Match device = Regex.Match(xml, "<deviceID>(.*?)</deviceID>", RegexOptions.Singleline);
            ILookup<string, string> c = Regex.Matches(xml, "<condition name=\"([^\"]*)\">(.*?)</condition>", RegexOptions.Singleline)
                .ToLookup(m => m.Groups[1].Value, m => m.Groups[2].Value.Trim());
            XElement root = new XElement("result");
            switch (name)
            {
                case "GetObjectsByLoaction":
                case "GetObjectsByRegion":
                case "GetObjectsById":
                    bool price = One(c, "transactionType") == "price";
                    IEnumerable<JsonNode> all = price ? data["transactions"].AsArray() : One(c, "transactionType") == "rent" ? data["rent"].AsArray()
                        : name == "GetObjectsById" ? Houses() : data["sale"].AsArray();
                    List<JsonNode> found = Filter(all, c, name == "GetObjectsById").ToList();
                    int limit = Int(One(c, "limit"), Math.Max(found.Count, 1)), page = Int(One(c, "page"), 1);
                    root.Add(new XElement("totalPage", (found.Count + limit - 1) / limit), new XElement("page", page), new XElement("totalCount", found.Count),
                        new XElement("objects", found.Skip((page - 1) * limit).Take(limit).Select(h => ToXml("object", h))));
                    break;
                case "GetTransactedObjects":
                    root.Add(new XElement("transactedObjects", Filter(data["transactions"].AsArray(), c, false).Select(t => ToXml("transactedObject", t))));
                    break;
                case "GetStoresByLocation":
                    IEnumerable<JsonNode> stores = data["stores"].AsArray().Where(s => One(c, "activity") == null || s["activities"].AsArray().Any(a => a.ToString() == One(c, "activity")));
                    root.Add(new XElement("stores", Near(stores, c, 10000).Select(s => ToXml("store", s))));
                    break;
                case "GetLivingArea":
                    JsonNode areas = data["livingAreas"][One(c, "county") ?? ""]?[One(c, "region") ?? ""];
                    root.Add(new XElement("living_areas", areas == null ? null : areas.AsArray().Select(a => new XElement("living_area",
                        new XElement("num", a[0].ToString()), new XElement("name", a[1].ToString())))));
                    break;
                case "GetRegions":
                    JsonObject county = data["counties"][One(c, "county") ?? ""]?.AsObject();
                    if (county == null)
                        return Fail(ref code, "<result><error>unknown county</error></result>", 404);
                    root.Add(new XElement("county", new XElement("name", One(c, "county")), new XElement("regions", county.Select(r => new XElement("region",
                        new XElement("name", r.Key), new XElement("streets", r.Value.AsArray().Select(s => new XElement("street", new XElement("name", s.ToString())))))))));
                    break;
                case "GetVRLinkByObject":
                    JsonNode house = Houses().FirstOrDefault(h => S(h, "id") == One(c, "id"));
                    if (house != null)
                        root.Add(new XElement("id", S(house, "id")));
                    root.Add(new XElement("vrlinks", house == null || S(house, "vr") == "" ? null
                        : new XElement("vrlink", new XElement("url", BaseUrl + "media/vr/" + S(house, "id") + ".html"))));
                    break;
                default:
                    if (device.Success || One(c, "day") != null)
                    {
                        int days = Int(One(c, "day"), 365);
                        root.Add(new XElement("notifyObjects", data["notifications"].AsArray()
                            .Where(n => Int(S(n, "daysAgo"), 0) <= days && (S(n, "device") == null || S(n, "device") == device.Groups[1].Value))
                            .Select(n => Notification(n, false))));
                    }
                    else if (One(c, "id") != null)
                        root.Add(new XElement("notifyObjects", data["notifications"].AsArray().Where(n => S(n, "notifyID") == One(c, "id")).Select(n => Notification(n, true))));
                    else
                        return Fail(ref code, "<result><error>unknown query</error></result>");
                    break;
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + root.ToString(SaveOptions.DisableFormatting);
        }

        static string One(ILookup<string, string> c, string key)
        {
            return c[key].FirstOrDefault();
        }

        static int Int(string s, int fallback)
        {
            return int.TryParse(s, out int n) && n > 0 ? n : fallback;
        }

        /// <summary>The leading number of "1080萬元", "18.0坪", "3房2廳1衛", "15年"; NaN when none.</summary>
        static double Num(string s)
        {
            Match m = Regex.Match(s ?? "", "^\\s*([0-9]+(\\.[0-9]+)?)");
            return m.Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : double.NaN;
        }

        /// <summary>Range test; a bound in OpenBounds (or not a number) leaves that side open.</summary>
        static bool InRange(double value, string start, string end, double scale = 1)
        {
            double a = Num(start), b = Num(end);
            bool openA = OpenBounds.Contains(start ?? "") || double.IsNaN(a), openB = OpenBounds.Contains(end ?? "") || double.IsNaN(b);
            if (openA && openB)
                return true;
            return !double.IsNaN(value) && (openA || value >= a / scale) && (openB || value <= b / scale);
        }

        /// <summary>"Y/M" (or "Y") as Y*100+M; an open bound gives fallback.</summary>
        static int YearMonth(string s, int fallback, int month)
        {
            if (s == null || OpenBounds.Contains(s))
                return fallback;
            string[] p = s.Split('/');
            int y = int.Parse(p[0]);
            return (y > 1911 ? y - 1911 : y) * 100 + (p.Length > 1 ? int.Parse(p[1]) : month);
        }

        static double Metres(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLon = (lon2 - lon1) * r;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }

        /// <summary>Within distance (metres) of the query's latitude/longitude, nearest first; all when no point.</summary>
        static IEnumerable<JsonNode> Near(IEnumerable<JsonNode> list, ILookup<string, string> c, double radius)
        {
            if (!double.TryParse(One(c, "latitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                || !double.TryParse(One(c, "longitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                return list;
            double max = double.TryParse(One(c, "distance"), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : radius;
            return list.Select(h => new { h, m = Metres(lat, lon, double.Parse(S(h, "latitude"), CultureInfo.InvariantCulture), double.Parse(S(h, "longitude"), CultureInfo.InvariantCulture)) })
                .Where(x => x.m <= max).OrderBy(x => x.m).Select(x => x.h);
        }

        /// <summary>Applies each condition the query carries to listings or transactions.</summary>
        static IEnumerable<JsonNode> Filter(IEnumerable<JsonNode> list, ILookup<string, string> c, bool byId)
        {
            Func<string, string[]> many = key => c[key].Where(v => v != "").ToArray();
            string[] regions = many("region"), types = many("type"), functions = many("function"), ids = many("id");
            string[] streets = many("street").Concat(many("addr_x")).Concat(many("addr_a").Select(v => v + "巷"))
                .Concat(many("addr_b").Select(v => v + "弄")).Concat(many("addr_c").Select(v => v + "號")).ToArray();
            double scale = One(c, "areaCountType") == "平方公尺" ? 3.3058 : 1;
            int from = YearMonth(One(c, "transactionDateStart"), 0, 1), to = YearMonth(One(c, "transactionDateEnd"), 99999, 12);
            string keyword = One(c, "keyword") ?? "", living = One(c, "livingArea") ?? "";
            list = list.Where(h =>
            {
                bool trans = h["price"] != null, rent = h["rentalPrice"] != null;
                string address = S(h, "address"), type = trans ? S(h, "buildingType") : S(h, "type");
                return (!byId || ids.Contains(S(h, "id")))
                    && (One(c, "county") == null || (trans ? address.StartsWith(One(c, "county")) : S(h, "county") == One(c, "county")))
                    && (regions.Length == 0 || regions.Any(r => trans ? address.Contains(r) : S(h, "region") == r))
                    && streets.All(s => address.Contains(s))
                    && (types.Length == 0 || types.Any(t => t == type || (t == "無電梯公寓" && type == "公寓") || (t == "電梯大樓" && type == "大廈")))
                    && (functions.Length == 0 || functions.Contains(S(h, "function")))
                    && (trans ? InRange(YearMonth(S(h, "transactionDate"), 0, 1), from.ToString(), to.ToString())
                        : rent ? InRange(Num(S(h, "rentalPrice")), One(c, "rentStart"), One(c, "rentEnd")) : InRange(Num(S(h, "totalPrice")), One(c, "priceStart"), One(c, "priceEnd")))
                    && InRange(Num(S(h, "floorSpace")), One(c, "areaStart"), One(c, "areaEnd"), scale)
                    && InRange(Num(S(h, "layout")), One(c, "roomNumberStart"), One(c, "roomNumberEnd"))
                    && InRange(Num(S(h, trans ? "age" : "houseAge")), One(c, "houseAgeStart"), One(c, "houseAgeEnd"))
                    && (keyword == "" || (S(h, "name") + address + S(h, "housingCharacteristics")).Contains(keyword))
                    && (One(c, "parkingSpace") == null || (S(h, "parkingSpace") ?? "無") != "無")
                    && (One(c, "vr") == null || (S(h, "vr") ?? "") != "")
                    && (living == "" || (h["livingArea"]?.AsArray().Any(a => a.ToString() == living) ?? false));
            });
            return byId ? ids.Select(id => list.FirstOrDefault(h => S(h, "id") == id)).Where(h => h != null) : Near(list, c, double.MaxValue);
        }

        /// <summary>A listing, transaction or store as the client reads it (filter-only data left out).</summary>
        XElement ToXml(string tag, JsonNode node)
        {
            XElement e = new XElement(tag, node.AsObject().Where(p => !Hidden.Contains(p.Key)).Select(p => new XElement(p.Key, Abs(p.Value.ToString()))));
            if (node["pictures"] != null)
                e.Add(new XElement("pictures", node["pictures"].AsArray().Select(p => new XElement("picture", Abs(p.ToString())))));
            JsonNode store = data["stores"].AsArray().FirstOrDefault(s => S(s, "id") == S(node, "store"));
            if (store != null)
                e.Add(ToXml("store", store));
            return e;
        }

        XElement Notification(JsonNode n, bool detail)
        {
            return new XElement("notifyObject", new XElement("notifyID", S(n, "notifyID")), new XElement("objectID", S(n, "objectID")),
                new XElement("type", S(n, "type")), new XElement("date", DateTime.Today.AddDays(-Int(S(n, "daysAgo"), 0)).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)),
                new XElement("title", S(n, "title")), S(n, "thumbnail") == null ? null : new XElement("thumbnail", Abs(S(n, "thumbnail"))),
                detail ? new XElement("text", S(n, "text")) : null);
        }
    }
}
