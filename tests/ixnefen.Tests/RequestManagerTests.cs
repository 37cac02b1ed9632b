/*
 * Checks ASRequestManager without a network. BuildXmlString turns an ASCondition into a query
 * document, which Query parses and Values and One read back by condition name. The favourites
 * helpers edit an XML list string that ParseHouse reads back. OrderBy sorts listings and
 * transactions by text fields, and the menu badges and street lookup are read directly. Every test
 * goes through Manager, which overwrites mCondition on whatever Instance() returns, so each test
 * sets all of the condition it relies on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using ixnefen;

namespace ixnefen.Tests
{
    public class RequestManagerTests
    {
        /// <summary>
        /// Instance() is called on every use and its mCondition is replaced, so a condition left by
        /// an earlier test does not shape the next one.
        /// </summary>
        static ASRequestManager Manager(ASCondition condition)
        {
            ASRequestManager manager = ASRequestManager.Instance();
            manager.mCondition = condition;
            return manager;
        }

        /// <summary>
        /// The given order is kept, which is the order the builder's checked values are expected
        /// in. TrimStart removes every leading '-': for example "-中和區" becomes title 中和區 with isOn
        /// false.
        /// </summary>
        static List<ASCheckboxData> Boxes(params string[] titles)
        {
            // A title starting with '-' is unchecked.
            return titles.Select(t => new ASCheckboxData { title = t.TrimStart('-'), isOn = !t.StartsWith("-") }).ToList();
        }

        static XElement Query(string xml)
        {
            return XDocument.Parse(xml).Root;
        }

        /// <summary>
        /// Collects the text of every condition element under conditions whose name attribute
        /// matches, in document order. No match gives an empty array, which the Assert.Empty checks
        /// use to show a field was left out.
        /// </summary>
        static string[] Values(XElement query, string name)
        {
            return query.Element("conditions").Elements("condition")
                        .Where(c => (string)c.Attribute("name") == name).Select(c => c.Value).ToArray();
        }

        /// <summary>
        /// Fails the test unless the name occurs exactly once, so it also catches a field sent
        /// twice.
        /// </summary>
        static string One(XElement query, string name)
        {
            return Assert.Single(Values(query, name));
        }

        [Fact]
        public void BuildXmlByLocation()
        {
            ASCondition c = new ASCondition(Consts.COND_BY_LOCATION);
            c.latitude = "25.03"; c.longitude = "121.56"; c.limit = "80";
            // Only coordinates and limit are set, so the expected distance 2500, transaction type
            // sale and page 1 are what the builder fills in for a fresh location condition. County
            // and region must not appear at all.
            XElement q = Query(Manager(c).BuildXmlString(false));

            Assert.Equal(Consts.COND_BY_LOCATION, q.Element("name").Value);
            Assert.Equal(new[] { "25.03", "121.56", "2500", "sale", "80", "1" },
                new[] { One(q, "latitude"), One(q, "longitude"), One(q, "distance"), One(q, "transactionType"), One(q, "limit"), One(q, "page") });
            Assert.Empty(Values(q, "county"));
            Assert.Empty(Values(q, "region"));
        }

        [Fact]
        public void BuildXmlByRegionSendsEveryCheckedFilter()
        {
            ASCondition c = new ASCondition(Consts.COND_BY_REGION, "rent");
            c.county = "新北市"; c.limit = "80"; c.page = "3";
            c.regionDataArray = Boxes("板橋區", "-中和區", "永和區");
            c.typeDataArray = Boxes("電梯大樓", "-透天");
            c.functionDataArray = Boxes("-住宅", "店面");
            c.priceStart = "500"; c.priceEnd = "1000"; c.rentStart = "1"; c.rentEnd = "3";
            c.areaCountType = "平方公尺"; c.areaStart = "20"; c.areaEnd = "以上";
            c.roomNumberStart = "2"; c.roomNumberEnd = "4"; c.houseAgeStart = "5"; c.houseAgeEnd = "20";
            c.livingArea.num = "L7"; c.keyword = "捷運"; c.parkingSpace = true; c.vr = true;
            XElement q = Query(Manager(c).BuildXmlString(false));

            Assert.Equal(Consts.COND_BY_REGION, q.Element("name").Value);
            // Only checked boxes are sent, each as its own element, in list order; the unchecked
            // 中和區 is dropped.
            Assert.Equal(new[] { "板橋區", "永和區" }, Values(q, "region"));
            Assert.Equal(new[] { "電梯大樓" }, Values(q, "type"));
            Assert.Equal(new[] { "店面" }, Values(q, "function"));
            string[] names = { "county", "transactionType", "limit", "page", "priceStart", "priceEnd", "rentStart", "rentEnd",
                               "areaCountType", "areaStart", "areaEnd", "roomNumberStart", "roomNumberEnd",
                               "houseAgeStart", "houseAgeEnd", "livingArea", "keyword", "parkingSpace", "vr" };
            // The limit comes back as 500 although the condition holds 80, while page 3 is kept,
            // so for a rent query by region the builder replaces the limit. parkingSpace and vr,
            // set to true, go out as empty elements.
            Assert.Equal(new[] { "新北市", "rent", "500", "3", "500", "1000", "1", "3", "平方公尺", "20", "以上", "2", "4",
                                 "5", "20", "L7", "捷運", "", "" }, names.Select(n => One(q, n)));
            // Street belongs to price queries and stays out of this rent query.
            Assert.Empty(Values(q, "street"));
        }

        // Room and age go out only when neither bound is at its default; the optional flags stay out by default.
        [Theory]
        [InlineData("2", "不拘", "5", "不拘")]
        [InlineData("1", "4", "0", "20")]
        public void BuildXmlLeavesOutUnsetRoomAgeAndFlags(string roomStart, string roomEnd, string ageStart, string ageEnd)
        {
            ASCondition c = new ASCondition(Consts.COND_BY_REGION);
            c.roomNumberStart = roomStart; c.roomNumberEnd = roomEnd; c.houseAgeStart = ageStart; c.houseAgeEnd = ageEnd;
            XElement q = Query(Manager(c).BuildXmlString(false));

            foreach (string name in new[] { "roomNumberStart", "roomNumberEnd", "houseAgeStart", "houseAgeEnd",
                                            "livingArea", "keyword", "parkingSpace", "vr", "region", "type", "function" })
                Assert.Empty(Values(q, name));
        }

        [Fact]
        public void BuildXmlSingleRegionQuerySendsTheConditionRegion()
        {
            ASCondition c = new ASCondition(Consts.COND_BY_REGION);
            c.region = "信義區";
            c.regionDataArray = Boxes("板橋區");
            // Passing true makes the builder send the condition's single region in place of the
            // checked boxes, so 板橋區 never appears.
            XElement q = Query(Manager(c).BuildXmlString(true));

            Assert.Equal("信義區", One(q, "region"));
        }

        [Fact]
        public void BuildXmlPriceByRegionSendsStreetAddressAndDates()
        {
            ASCondition c = new ASCondition(Consts.COND_BY_REGION, "price");
            c.region = "大安區"; c.street = "和平東路"; c.addr_x = "二段"; c.addr_a = "1"; c.addr_b = "2"; c.addr_c = "3";
            c.transactionDateStart = "10801"; c.transactionDateEnd = "11305";
            c.typeDataArray = Boxes("電梯大樓");
            XElement q = Query(Manager(c).BuildXmlString(false));

            Assert.Equal("price", One(q, "transactionType"));
            Assert.Equal("大安區", One(q, "region"));
            // Assert.All accepts any number of street elements, as long as each one carries the
            // street.
            Assert.All(Values(q, "street"), s => Assert.Equal("和平東路", s));
            Assert.Equal(new[] { "二段", "1", "2", "3", "10801", "11305" },
                new[] { "addr_x", "addr_a", "addr_b", "addr_c", "transactionDateStart", "transactionDateEnd" }.Select(n => One(q, n)));
            // In price mode the type boxes and the price range are not sent, even when they are
            // set.
            Assert.Empty(Values(q, "type"));
            Assert.Empty(Values(q, "priceStart"));
        }

        [Fact]
        public void BuildXmlPriceLeavesOutUnsetAddressAndDates()
        {
            ASCondition c = new ASCondition(Consts.COND_BY_REGION, "price");
            XElement q = Query(Manager(c).BuildXmlString(false));

            // Unlike the address parts and dates, street is always sent in price mode, empty when
            // unset.
            Assert.Equal("", One(q, "street"));
            foreach (string name in new[] { "addr_x", "addr_a", "addr_b", "addr_c", "transactionDateStart", "transactionDateEnd" })
                Assert.Empty(Values(q, name));
        }

        [Fact]
        public void BuildXmlFromSaleRentTypeOverridesTypeAndLimit()
        {
            ASCondition c = new ASCondition(Consts.COND_BY_LOCATION, "sale");
            // The extra argument replaces the condition's sale with rent, and the limit is then
            // expected as 250.
            XElement q = Query(Manager(c).BuildXmlString(false, "rent"));

            Assert.Equal("rent", One(q, "transactionType"));
            Assert.Equal("250", One(q, "limit"));
        }

        static ASHbHouse House(string id, string name = "")
        {
            ASHbHouse h = new ASHbHouse();
            h.uid = id;
            h.name = name;
            return h;
        }

        static string Ids(List<ASHb> list)
        {
            // Joins uids with no separator, so one-letter ids read as a word such as DCBA.
            return string.Concat(list.Select(h => h.uid));
        }

        [Fact]
        public void FavouritesListKeepsNewestFirstLimitsReplacesAndRemoves()
        {
            ASRequestManager m = Manager(new ASCondition());
            string xml = "<objects />";
            // AddToXmlString puts each new house first, so adding A, B, C and D gives DCBA.
            foreach (string id in new[] { "A", "B", "C", "D" })
                xml = m.AddToXmlString(xml, House(id, "舊" + id));
            Assert.Equal("DCBA", Ids(m.ParseHouse(xml)));

            // Trace: limiting to 3 drops the oldest, A, leaving DCB. Replacing C swaps its name to
            // 新C in place. Removing D leaves CB, with B's name untouched.
            xml = m.CheckAndLimitFromXmlString(xml, 3);
            xml = m.ReplaceFromXmlString(xml, House("C", "新C"));
            xml = m.RemoveFromXmlString(xml, House("D"));

            List<ASHb> list = m.ParseHouse(xml);
            Assert.Equal("CB", Ids(list));
            Assert.Equal(new[] { "新C", "舊B" }, list.Select(h => h.name));
        }

        [Fact]
        public void FavouritesListUnchangedForUnknownIdOrShortList()
        {
            ASRequestManager m = Manager(new ASCondition());
            string xml = m.AddToXmlString(m.AddToXmlString("<objects />", House("A")), House("B"));

            // A limit equal to the list length, and an id missing from the list, leave the list as
            // it was for all three edits.
            Assert.Equal("BA", Ids(m.ParseHouse(m.CheckAndLimitFromXmlString(xml, 2))));
            Assert.Equal("BA", Ids(m.ParseHouse(m.RemoveFromXmlString(xml, House("Z")))));
            Assert.Equal("BA", Ids(m.ParseHouse(m.ReplaceFromXmlString(xml, House("Z")))));
        }

        static ASHbHouse Listing(string id, string total, string rent, string space, string age, string discount, string time)
        {
            ASHbHouse h = House(id);
            h.totalPrice = total; h.rentalPrice = rent; h.floorSpace = space; h.houseAge = age; h.discount = discount; h.updateTime = time;
            return h;
        }

        static ASTransaction Deal(string id, string price, string space, string age, string month)
        {
            ASTransaction t = new ASTransaction();
            t.uid = id; t.price = price; t.floorSpace = space; t.age = age; t.updateTime = month;
            return t;
        }

        // Suffixes 萬元/坪/年 are dropped and unparsable values count as 0; rent mode orders price by rent.
        [Theory]
        [InlineData("SORT_BY_HOUSE_PRICE_ASC", "sale", "CAB")]
        [InlineData("SORT_BY_HOUSE_PRICE_DESC", "sale", "BAC")]
        [InlineData("SORT_BY_HOUSE_PRICE_ASC", "rent", "CBA")]
        [InlineData("SORT_BY_HOUSE_PRICE_DESC", "rent", "ABC")]
        [InlineData("SORT_BY_HOUSE_SPACE_ASC", "sale", "BCA")]
        [InlineData("SORT_BY_HOUSE_SPACE_DESC", "sale", "ACB")]
        [InlineData("SORT_BY_HOUSE_AGE_ASC", "sale", "CBA")]
        [InlineData("SORT_BY_HOUSE_AGE_DESC", "sale", "ABC")]
        [InlineData("SORT_BY_HOUSE_DISCOUNT_ASC", "sale", "BAC")]
        [InlineData("SORT_BY_HOUSE_DISCOUNT_DESC", "sale", "CAB")]
        [InlineData("SORT_BY_HOUSE_TIME_ASC", "sale", "CAB")]
        [InlineData("SORT_BY_HOUSE_TIME_DESC", "sale", "BAC")]
        [InlineData("SORT_BY_DEFAULT", "sale", "ABC")]
        [InlineData("SORT_BY_NOTHING", "sale", "ABC")]
        [InlineData("SORT_BY_TRANS_PRICE_ASC", "sale", "ABC")]
        public void OrderByHouseKeys(string order, string transactionType, string expected)
        {
            // Trace for the price keys: 洽詢 parses as 0, so ascending sale is C(0), A(900),
            // B(1200). In rent mode rentalPrice is used and C's empty text counts as 0, giving
            // C(0), B(2), A(3).
            ASRequestManager m = Manager(new ASCondition(Consts.COND_BY_REGION, transactionType));
            // Discount ascending is B 0, A 5.00, C 12.50, and time ascending is C 112/12/30, A
            // 113/5/3, B 113/6/1. The default key, nothing, and a transaction key leave the input
            // order ABC.
            List<ASHb> list = new List<ASHb> {
                Listing("A", "900萬元", "3萬元", "45坪", "10年", "5.00", "113/5/3"),
                Listing("B", "1200萬元", "2萬元", "12.5坪", "3年", "0", "113/6/1"),
                Listing("C", "洽詢", "", "20坪", "", "12.50", "112/12/30") };

            Assert.Equal(expected, Ids(m.OrderBy(order, list)));
        }

        [Theory]
        [InlineData("SORT_BY_TRANS_PRICE_ASC", "321")]
        [InlineData("SORT_BY_TRANS_PRICE_DESC", "123")]
        [InlineData("SORT_BY_TRANS_SPACE_ASC", "213")]
        [InlineData("SORT_BY_TRANS_SPACE_DESC", "312")]
        [InlineData("SORT_BY_TRANS_AGE_ASC", "213")]
        [InlineData("SORT_BY_TRANS_AGE_DESC", "312")]
        [InlineData("SORT_BY_TRANS_TIME_ASC", "231")]
        [InlineData("SORT_BY_TRANS_TIME_DESC", "132")]
        public void OrderByTransactionKeys(string order, string expected)
        {
            // Trace: 不詳 counts as 0, so price ascending is 3(0), 2(800), 1(1500). Space 25.5, 40,
            // 60 gives 213, age 5, 20, 35 gives 213, and months 112/11, 113/1, 113/5 give 231.
            ASRequestManager m = Manager(new ASCondition(Consts.COND_BY_REGION, "price"));
            List<ASHb> list = new List<ASHb> {
                Deal("1", "1500萬元", "40坪", "20年", "113/5"),
                Deal("2", "800萬元", "25.5坪", "5年", "112/11"),
                Deal("3", "不詳", "60坪", "35年", "113/1") };

            Assert.Equal(expected, Ids(m.OrderBy(order, list)));
        }

        [Fact]
        public void MenuBadgeEightSumsSearchAndSuggestAndOutOfRangeIsIgnored()
        {
            ASRequestManager m = Manager(new ASCondition());
            m.SetMenuSearchBadge(3);
            m.SetMenuSuggestBadge(4);
            // Index 8 reads back as search plus suggest, 3 + 4 = 7. The 9 set at index 11 is not
            // kept, and index 11 reads as 0.
            m.SetMenuBadge(11, 9);

            Assert.Equal(7, m.GetMenuBadge(8));
            Assert.Equal(0, m.GetMenuBadge(11));
        }

        [Fact]
        public void StreetsOfAnUnknownRegionAreOneEmptyName()
        {
            // A region with no known streets yields an array holding one empty name, not an empty
            // array.
            Assert.Equal(new[] { "" }, Manager(new ASCondition()).GetStreetsBy("不存在區"));
        }
    }
}
