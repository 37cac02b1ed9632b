/*
 * Models property listings and their attached store records, and moves listing data between XML, a
 * flat string dictionary and map positions. ASHb carries the fields shared by listings and stores.
 * ASHbHouse adds listing details, pictures and one ASHbStore; it reads itself from an XML node
 * through parse, writes itself back through ToElement, and flattens to and from a dictionary.
 * parse also derives the discount and merges paging counters that the caller passes in from
 * earlier pages. ASHbGroup collects listings and averages their coordinates into a map position,
 * and ASHbDate groups listings under an update date string.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms.Maps;
using System.Xml.Linq;

namespace ixnefen
{
    /// <summary>
    /// Groups listings under one update date string; isExpand starts out false.
    /// </summary>
    public class ASHbDate
    {
        public List<ASHb> groups { get; set; }
        public string update_date { get; set; }
        public bool isExpand { get; set; }

        public ASHbDate()
        {
            groups = new List<ASHb>();
            update_date = "";
            isExpand = false;
        }
    }


    /// <summary>
    /// Collects listings with one map position and a type label. position keeps its default until
    /// calculateCenter finds at least one parsable coordinate pair, and type starts as
    /// Consts.GROUP_BY_SALE.
    /// </summary>
    public class ASHbGroup
    {
        public List<ASHb> groups { get; set; }
        public Position position { get; set; }
        public string type { get; set; }

        public ASHbGroup()
        {
            groups = new List<ASHb>();
            position = new Position();
            type = Consts.GROUP_BY_SALE;
        }

        /// <summary>
        /// Averages the listings' coordinates. A listing whose coordinates fail to parse is left
        /// out of both sums and the divisor. For example, (25,121) and (25,121) give (25,121).
        /// With no parsable listing the position is left unchanged.
        /// </summary>
        public void calculateCenter()
        {
            double latitude = 0;
            double longitude = 0;
            int count = 0;

            foreach (var house in groups)
            {
                try
                {
                    // Latitude is parsed into a local and added only after the longitude parse
                    // succeeds. That way a failure on either value leaves both sums and the count
                    // untouched.
                    double houseLatitude = Convert.ToDouble(house.latitude);
                    longitude += Convert.ToDouble(house.longitude);
                    latitude += houseLatitude;
                    ++count;
                }
                catch (Exception e)
                {
                    // A parse failure is only logged, so one malformed listing does not stop the
                    // averaging.
                    Console.WriteLine(e.Message);
                }
            }

            if (count > 0)
            {
                position = new Position(latitude / count, longitude / count);
            }
        }
    }




    /// <summary>
    /// Base record shared by listings and stores. Coordinates and updateTime are kept as the
    /// strings received, and each consumer parses them when needed.
    /// </summary>
    public class ASHb
    {
        public string uid { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string updateTime { get; set; }
        public string vr { get; set; }

        /// <summary>
        /// Sets every field except updateTime to an empty string; ASHbHouse sets updateTime itself.
        /// </summary>
        public ASHb()
        {
            uid = "";
            name = "";
            address = "";
            latitude = "";
            longitude = "";
            vr = "";
        }

        /// <summary>
        /// Packs an updateTime of the form a/b/c into one comparable integer: the first segment
        /// times 10000, plus the second times 100, plus the third. For example, "12/3/4" gives
        /// 120000 + 300 + 4 = 120304. Segments past the third are ignored, an empty updateTime
        /// gives 0, and a non-numeric segment makes int.Parse throw.
        /// </summary>
        public int UpdateTime2Int()
        {
            if (updateTime == "")
                return 0;

            string[] arr = updateTime.Split(new string[] { "/" }, StringSplitOptions.None);
            int count = arr.Length, result = 0;
            for (int i = 0; i < count; ++i)
            {
                if (i == 0)
                    result += int.Parse(arr[i]) * 10000;
                if (i == 1)
                    result += int.Parse(arr[i]) * 100;
                if (i == 2)
                    result += int.Parse(arr[i]);
            }
            return result;
        }

        /// <summary>
        /// Renders the same slash-separated segments with the units 年, 月 and 日. For example,
        /// "12/3/4" becomes "12 年 3 月 4 日 " with a trailing space. Segments past the third are
        /// dropped, and an empty updateTime gives an empty string.
        /// </summary>
        public string UpdateTimeFormat()
        {
            if (updateTime == "")
                return "";

            string[] arr = updateTime.Split(new string[] { "/" }, StringSplitOptions.None);
            int count = arr.Length;
            string updateFormat = "";
            for (int i = 0; i < count; ++i)
            {
                if (i == 0)
                    updateFormat += (arr[i] + " 年 ");
                if (i == 1)
                    updateFormat += (arr[i] + " 月 ");
                if (i == 2)
                    updateFormat += (arr[i] + " 日 ");
            }
            return updateFormat;
        }
    }


    public class ASHbRent
    {
    }


    /// <summary>
    /// A listing with its details as strings, a picture list and an attached store record. Prices
    /// keep their text form, including the 萬元 unit that CalDuscount removes before computing.
    /// </summary>
    public class ASHbHouse : ASHb
    {
        public string distance { get; set; }
        public string type { get; set; }
        public string prePrice { get; set; }
        public string totalPrice { get; set; }
        public string rentalPrice { get; set; }
        public string floorSpace { get; set; }
        public string layout { get; set; }
        public string houseAge { get; set; }
        public string direction { get; set; }
        public string stories { get; set; }
        public string floor { get; set; }
        public string function { get; set; }
        public string parkingSpace { get; set; }
        public string wallMaterials { get; set; }
        public string monthlyManagementFee { get; set; }
        public string elevator { get; set; }
        public string shoppingArea { get; set; }
        public string schoolDistrict { get; set; }
        public string parksAndGreen { get; set; }
        public string hits { get; set; }
        public string housingCharacteristics { get; set; }
        public string thumbnail { get; set; }
        /// <summary>
        /// discount starts as "0" and is recomputed by parse from prePrice and totalPrice.
        /// </summary>
        public string discount { get; set; }
        /// <summary>
        /// These paging counters are filled by parse from optional nodes and merged with the
        /// caller's previous values. They are not part of the XML or dictionary forms.
        /// </summary>
        public int totalPage { get; set; }
        public int page { get; set; }
        public int totalCount { get; set; }

        public List<string> pictures { get; set; }
        public ASHbStore store { get; set; }

        public ASHbHouse()
        {
            distance = "";
            type = "";
            prePrice = "";
            totalPrice = "";
            rentalPrice = "";
            floorSpace = "";
            layout = "";
            houseAge = "";
            direction = "";
            stories = "";
            floor = "";
            function = "";
            parkingSpace = "";
            wallMaterials = "";
            monthlyManagementFee = "";
            elevator = "";
            shoppingArea = "";
            schoolDistrict = "";
            parksAndGreen = "";
            hits = "";
            housingCharacteristics = "";
            thumbnail = "";
            discount = "0";
            pictures = new List<string>();
            updateTime = "";
            store = new ASHbStore();
        }

        /// <summary>
        /// Writes the listing as an object element whose child names match those parse reads, so
        /// the result can be parsed back. discount and the paging counters are not written; parse
        /// recomputes discount instead.
        /// </summary>
        public XElement ToElement()
        {
            XElement houseElem = new XElement("object");
            houseElem.Add(new XElement("id", uid));
            houseElem.Add(new XElement("name", name));
            houseElem.Add(new XElement("address", address));
            houseElem.Add(new XElement("longitude", longitude));
            houseElem.Add(new XElement("latitude", latitude));
            houseElem.Add(new XElement("prePrice", prePrice));
            houseElem.Add(new XElement("totalPrice", totalPrice));
            houseElem.Add(new XElement("rentalPrice", rentalPrice));
            houseElem.Add(new XElement("type", type));
            houseElem.Add(new XElement("floorSpace", floorSpace));
            houseElem.Add(new XElement("layout", layout));
            houseElem.Add(new XElement("houseAge", houseAge));
            houseElem.Add(new XElement("direction", direction));
            houseElem.Add(new XElement("stories", stories));
            houseElem.Add(new XElement("floor", floor));
            houseElem.Add(new XElement("function", function));
            houseElem.Add(new XElement("parkingSpace", parkingSpace));
            houseElem.Add(new XElement("wallMaterials", wallMaterials));
            houseElem.Add(new XElement("monthlyManagementFee", monthlyManagementFee));
            houseElem.Add(new XElement("elevator", elevator));
            houseElem.Add(new XElement("shoppingArea", shoppingArea));
            houseElem.Add(new XElement("schoolDistrict", schoolDistrict));
            houseElem.Add(new XElement("parksAndGreen", parksAndGreen));
            houseElem.Add(new XElement("hits", hits));
            houseElem.Add(new XElement("housingCharacteristics", housingCharacteristics));
            houseElem.Add(new XElement("thumbnail", thumbnail));
            houseElem.Add(new XElement("vr", vr));
            houseElem.Add(new XElement("updateTime", updateTime));

            // Pictures go in a pictures wrapper with one picture child each, which is the shape
            // parse reads back.
            XElement picturesElem = new XElement("pictures");
            foreach (string pic in pictures)
                picturesElem.Add(new XElement("picture", pic));
            houseElem.Add(picturesElem);

            houseElem.Add(store.ToElement());

            return houseElem;
        }

        /// <summary>
        /// Copies each child element that is present into the matching field and leaves a field at
        /// its current value when its element is missing. Calling it again on a partial node
        /// therefore updates only what that node holds. The optional paging nodes and previous
        /// counts let the caller combine results across pages.
        /// </summary>
        public void parse(XElement node,
                          XElement totalPageNode = null, XElement pageNode = null, XElement totalCountNode = null,
                          int preTotalPage = 0, int prePage = 0, int preTotalCount = 0)
        {
            // A null node leaves the object unchanged, including the paging counters.
            if (node == null)
                return;

            XElement elem = node.Element("id");
            if (elem != null)
                uid = elem.Value;

            elem = node.Element("name");
            if (elem != null)
                name = elem.Value;

            elem = node.Element("address");
            if (elem != null)
                address = elem.Value;

            elem = node.Element("longitude");
            if (elem != null)
                longitude = elem.Value;

            elem = node.Element("latitude");
            if (elem != null)
                latitude = elem.Value;

            elem = node.Element("prePrice");
            if (elem != null)
                prePrice = elem.Value;

            elem = node.Element("totalPrice");
            if (elem != null)
                totalPrice = elem.Value;

            elem = node.Element("rentalPrice");
            if (elem != null)
            {
                rentalPrice = elem.Value;
                // When totalPrice is still empty, the rental price fills it, so later reads of
                // totalPrice, including CalDuscount, see a price. This relies on totalPrice being
                // read before rentalPrice.
                if (totalPrice == "")
                    totalPrice = elem.Value;
            }

            elem = node.Element("type");
            if (elem != null)
                type = elem.Value;

            elem = node.Element("floorSpace");
            if (elem != null)
                floorSpace = elem.Value;

            elem = node.Element("layout");
            if (elem != null)
                layout = elem.Value;

            elem = node.Element("houseAge");
            if (elem != null)
                houseAge = elem.Value;

            elem = node.Element("direction");
            if (elem != null)
                direction = elem.Value;

            elem = node.Element("stories");
            if (elem != null)
                stories = elem.Value;

            elem = node.Element("floor");
            if (elem != null)
                floor = elem.Value;

            elem = node.Element("function");
            if (elem != null)
                function = elem.Value;

            elem = node.Element("parkingSpace");
            if (elem != null)
                parkingSpace = elem.Value;

            elem = node.Element("wallMaterials");
            if (elem != null)
                wallMaterials = elem.Value;

            elem = node.Element("monthlyManagementFee");
            if (elem != null)
                monthlyManagementFee = elem.Value;

            elem = node.Element("elevator");
            if (elem != null)
                elevator = elem.Value;

            elem = node.Element("shoppingArea");
            if (elem != null)
                shoppingArea = elem.Value;

            elem = node.Element("schoolDistrict");
            if (elem != null)
                schoolDistrict = elem.Value;

            elem = node.Element("parksAndGreen");
            if (elem != null)
                parksAndGreen = elem.Value;

            elem = node.Element("hits");
            if (elem != null)
                hits = elem.Value;

            elem = node.Element("housingCharacteristics");
            if (elem != null)
                housingCharacteristics = elem.Value;

            elem = node.Element("thumbnail");
            if (elem != null)
            {
                // Thumbnails on the image host are normalized. Every copy of the small-pictures
                // prefix is removed, and if the rest no longer names the host, a single prefix is
                // put back. A URL with the prefix once comes out unchanged, one with the prefix
                // repeated comes out with it once, and other addresses on the host are left as
                // they are.
                string thumb = elem.Value;
                if (thumb.Contains("img.housedata.example"))
                {
                    thumb = thumb.Replace("https://img.housedata.example/smallpictures/", "");
                    if (thumb.Contains("img.housedata.example") == false)
                        thumb = "https://img.housedata.example/smallpictures/" + thumb;
                }
                thumbnail = thumb;
            }

            elem = node.Element("vr");
            if (elem != null)
                vr = elem.Value;

            elem = node.Element("updateTime");
            if (elem != null)
                updateTime = elem.Value;



            IEnumerable<XElement> picturesElem = node.Element("pictures")?.Elements("picture");
            if (picturesElem != null)
            {
                // The list is cleared only when a pictures element exists, so a node without one
                // keeps the pictures already held.
                pictures.Clear();
                foreach (XElement picture in picturesElem)
                {
                    string pic = picture.Value;
                    // Unlike the thumbnail, a picture entry on the image host keeps only the text
                    // after the small-pictures prefix, and the prefix is not added back.
                    if (pic.Contains("img.housedata.example"))
                    {
                        pic = pic.Replace("https://img.housedata.example/smallpictures/", "");
                    }
                    pictures.Add(pic);
                }
            }

            elem = node.Element("store");
            // The store's own parse fills the attached ASHbStore in place.
            if (elem != null)
                store.parse(elem);


            // Discount is derived after all prices are read, so it reflects the values set above,
            // including the rental-price fallback for totalPrice.
            discount = CalDuscount();



            if (totalPageNode != null)
            {
                try
                {
                    // A value that does not parse is logged, and totalPage keeps its current value
                    // before the floor below is applied.
                    totalPage = Int32.Parse(totalPageNode.Value);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                // totalPage never drops below the count from earlier pages; for example, a
                // previous value of 5 and a node of 3 keep 5.
                if (totalPage < preTotalPage)
                    totalPage = preTotalPage;
            }

            if (pageNode != null)
            {
                try
                {
                    page = Int32.Parse(pageNode.Value);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                // The current page gets the same floor: a page number lower than prePage is raised
                // to prePage.
                if (page < prePage)
                    page = prePage;
            }

            if (totalCountNode != null)
            {
                try
                {
                    totalCount = Int32.Parse(totalCountNode.Value);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                // Unlike the page fields, totalCount is summed: a node of 30 with preTotalCount
                // 150 gives 180. If the parse fails, preTotalCount is added to the value the field
                // already held.
                totalCount += preTotalCount;
            }
        }

        /// <summary>
        /// Returns the percentage drop from prePrice to totalPrice with two decimals, after
        /// removing the 萬元 unit from both. For example, 1000萬元 before and 900萬元 now give (1000 -
        /// 900) / 1000 * 100 = 10, formatted as "10.00". An empty prePrice gives "0", and
        /// Single.Parse throws if either remaining text is not a number.
        /// </summary>
        string CalDuscount()
        {
            if (prePrice != "")
            {
                float pre = Single.Parse(prePrice.Replace("萬元", ""));
                float total = Single.Parse(totalPrice.Replace("萬元", ""));
                float result = ((pre - total) / pre) * 100;

                return String.Format("{0:0.00}", result);
            }
            return "0";
        }

        /// <summary>
        /// Flattens the listing and its store into string pairs, with store fields under
        /// store_-prefixed keys, so FromDictionary can rebuild the listing from the same keys.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["id"] = uid;
            dict["name"] = name;
            dict["address"] = address;
            dict["latitude"] = latitude;
            dict["longitude"] = longitude;
            dict["prePrice"] = prePrice;
            dict["totalPrice"] = totalPrice;
            dict["rentalPrice"] = rentalPrice;
            // A totalPrice that is empty or only the 萬元 unit is replaced by rentalPrice in the
            // output, while the field itself is left unchanged.
            if (totalPrice == "" || totalPrice == "萬元")
                dict["totalPrice"] = rentalPrice;
            dict["type"] = type;
            dict["floorSpace"] = floorSpace;
            dict["layout"] = layout;
            dict["houseAge"] = houseAge;
            dict["direction"] = direction;
            dict["stories"] = stories;
            dict["floor"] = floor;
            dict["function"] = function;
            dict["parkingSpace"] = parkingSpace;
            dict["wallMaterials"] = wallMaterials;
            dict["monthlyManagementFee"] = monthlyManagementFee;
            dict["elevator"] = elevator;
            dict["shoppingArea"] = shoppingArea;
            dict["schoolDistrict"] = schoolDistrict;
            dict["parksAndGreen"] = parksAndGreen;
            dict["hits"] = hits;
            dict["housingCharacteristics"] = housingCharacteristics;
            dict["thumbnail"] = thumbnail;
            dict["vr"] = vr;
            dict["updateTime"] = updateTime;
            dict["discount"] = discount;


            // Pictures are joined with a space after each name, for example "a.jpg b.jpg ".
            // FromDictionary splits on spaces and drops empty pieces, so the trailing space adds
            // no entry.
            string pictures = "";
            foreach (string pic in this.pictures)
            {
                pictures += pic;
                pictures += " ";
            }
            dict["pictures"] = pictures;

            dict["store_id"] = store.uid;
            dict["store_name"] = store.name;
            dict["store_address"] = store.address;
            dict["store_latitude"] = store.latitude;
            dict["store_longitude"] = store.longitude;
            dict["store_phone"] = store.phone;
            dict["store_web"] = store.web;
            dict["store_mail"] = store.mail;

            return dict;
        }

        /// <summary>
        /// Rebuilds a listing from the keys ToDictionary writes. Every key other than rentalPrice
        /// must be present, because the indexer throws on a missing key. A missing rentalPrice is
        /// logged and skipped, which leaves rentalPrice and the totalPrice fallback untouched.
        /// </summary>
        public void FromDictionary(Dictionary<string, string> dict)
        {
            uid = dict["id"];
            name = dict["name"];
            address = dict["address"];
            latitude = dict["latitude"];
            longitude = dict["longitude"];
            prePrice = dict["prePrice"];
            totalPrice = dict["totalPrice"];
            try
            {
                rentalPrice = dict["rentalPrice"];
                if (totalPrice == "")
                    totalPrice = dict["rentalPrice"];
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            type = dict["type"];
            floorSpace = dict["floorSpace"];
            layout = dict["layout"];
            houseAge = dict["houseAge"];
            direction = dict["direction"];
            stories = dict["stories"];
            floor = dict["floor"];
            function = dict["function"];
            parkingSpace = dict["parkingSpace"];
            wallMaterials = dict["wallMaterials"];
            monthlyManagementFee = dict["monthlyManagementFee"];
            elevator = dict["elevator"];
            shoppingArea = dict["shoppingArea"];
            schoolDistrict = dict["schoolDistrict"];
            parksAndGreen = dict["parksAndGreen"];
            hits = dict["hits"];
            housingCharacteristics = dict["housingCharacteristics"];
            thumbnail = dict["thumbnail"];
            vr = dict["vr"];
            updateTime = dict["updateTime"];
            // discount is restored as stored rather than recomputed from the prices.
            discount = dict["discount"];

            store.uid = dict["store_id"];
            store.name = dict["store_name"];
            store.address = dict["store_address"];
            store.latitude = dict["store_latitude"];
            store.longitude = dict["store_longitude"];
            store.phone = dict["store_phone"];
            store.web = dict["store_web"];
            store.mail = dict["store_mail"];


            // Non-empty pieces are added to the current pictures list, which is not cleared first.
            string[] picArr = dict["pictures"].Split(new string[] { " " }, StringSplitOptions.None);
            foreach (var pic in picArr)
            {
                if (pic != "")
                    pictures.Add(pic);
            }
        }
    }

    /// <summary>
    /// A store record that reuses the base fields and adds phone, web and mail.
    /// </summary>
    public class ASHbStore : ASHb
    {
        public string phone { get; set; }
        public string web { get; set; }
        public string mail { get; set; }

        public ASHbStore()
        {
            phone = "";
            web = "";
            mail = "";

        }
        /// <summary>
        /// Writes a store element whose child names match those parse reads. vr and updateTime from
        /// the base are not written.
        /// </summary>
        public XElement ToElement()
        {
            XElement storeElem = new XElement("store");
            storeElem.Add(new XElement("id", uid));
            storeElem.Add(new XElement("name", name));
            storeElem.Add(new XElement("longitude", longitude));
            storeElem.Add(new XElement("latitude", latitude));
            storeElem.Add(new XElement("phone", phone));
            storeElem.Add(new XElement("web", web));
            storeElem.Add(new XElement("mail", mail));
            storeElem.Add(new XElement("address", address));

            return storeElem;
        }

        /// <summary>
        /// Works like the listing's parse: only elements present in the node overwrite fields, and
        /// a null node changes nothing.
        /// </summary>
        public void parse(XElement node)
        {
            if (node == null)
                return;

            XElement elem = node.Element("id");
            if (elem != null)
                uid = elem.Value;

            elem = node.Element("name");
            if (elem != null)
                name = elem.Value;

            elem = node.Element("latitude");
            if (elem != null)
                latitude = elem.Value;

            elem = node.Element("longitude");
            if (elem != null)
                longitude = elem.Value;

            elem = node.Element("phone");
            if (elem != null)
                phone = elem.Value;

            elem = node.Element("web");
            if (elem != null)
                web = elem.Value;

            elem = node.Element("mail");
            if (elem != null)
                mail = elem.Value;

            elem = node.Element("address");
            if (elem != null)
                address = elem.Value;
        }
    }
}
