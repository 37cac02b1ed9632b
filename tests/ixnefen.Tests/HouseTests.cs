/*
 * Unit tests for how ASHbHouse reads an object element, carries paging values over, round-trips
 * through a dictionary and through XML, puts the rent in place of an empty total, and computes the
 * discount and update-time values, plus how ASHbGroup averages its centre. House wraps field XML
 * in an object root. AllFields fills every field once, so a single parse can be checked field by
 * field and then reused for the round trips. No server or host is involved.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Xunit;
using ixnefen;

namespace ixnefen.Tests
{
    public class HouseTests
    {
        /// <summary>
        /// Thumbnails and pictures are checked against this prefix: a picture under it loses the
        /// prefix, while a thumbnail keeps it unless the prefix appears twice.
        /// </summary>
        const string Small = "https://img.housedata.example/smallpictures/";

        static XElement House(string fields)
        {
            // XElement.Parse needs a single root, so bare field elements are wrapped in one object
            // element.
            return XElement.Parse("<object>" + fields + "</object>");
        }

        /// <summary>
        /// One picture carries the Small prefix and one does not, rentalPrice is empty and a
        /// prePrice is given, so the picture, rent and discount rules all run in one parse.
        /// </summary>
        const string AllFields =
            "<id>H1</id><name>信義華廈</name><address>台北市大安區信義路</address><longitude>121.5</longitude>" +
            "<latitude>25.03</latitude><prePrice>1000萬元</prePrice><totalPrice>900萬元</totalPrice><rentalPrice></rentalPrice>" +
            "<type>電梯大樓</type><floorSpace>30.5坪</floorSpace><layout>3房2廳</layout><houseAge>10年</houseAge>" +
            "<direction>坐北朝南</direction><stories>12</stories><floor>5</floor><function>住宅</function>" +
            "<parkingSpace>有</parkingSpace><wallMaterials>磁磚</wallMaterials><monthlyManagementFee>2000</monthlyManagementFee>" +
            "<elevator>有</elevator><shoppingArea>商圈</shoppingArea><schoolDistrict>學區</schoolDistrict>" +
            "<parksAndGreen>公園</parksAndGreen><hits>42</hits><housingCharacteristics>採光好</housingCharacteristics>" +
            "<thumbnail>" + Small + "t.jpg</thumbnail><vr>http://vr.example/1</vr><updateTime>113/5/3</updateTime>" +
            "<pictures><picture>" + Small + "p1.jpg</picture><picture>p2.jpg</picture></pictures>" +
            "<store><id>S1</id><name>大安店</name><latitude>25.1</latitude><longitude>121.6</longitude>" +
            "<phone>02-1234</phone><web>http://s.example</web><mail>s@s.example</mail><address>店址</address></store>";

        [Fact]
        public void ParseReadsEveryFieldOfAnObject()
        {
            ASHbHouse h = new ASHbHouse();
            // The paging values arrive as separate elements next to the object, and parse reads
            // them as integers.
            h.parse(House(AllFields), new XElement("totalPage", "4"), new XElement("page", "2"), new XElement("totalCount", "35"));

            Assert.Equal(new[] { "H1", "信義華廈", "台北市大安區信義路", "121.5", "25.03", "1000萬元", "900萬元", "" },
                new[] { h.uid, h.name, h.address, h.longitude, h.latitude, h.prePrice, h.totalPrice, h.rentalPrice });
            Assert.Equal(new[] { "電梯大樓", "30.5坪", "3房2廳", "10年", "坐北朝南", "12", "5", "住宅", "有", "磁磚", "2000", "有" },
                new[] { h.type, h.floorSpace, h.layout, h.houseAge, h.direction, h.stories, h.floor, h.function,
                        h.parkingSpace, h.wallMaterials, h.monthlyManagementFee, h.elevator });
            Assert.Equal(new[] { "商圈", "學區", "公園", "42", "採光好", Small + "t.jpg", "http://vr.example/1", "113/5/3" },
                new[] { h.shoppingArea, h.schoolDistrict, h.parksAndGreen, h.hits, h.housingCharacteristics,
                        h.thumbnail, h.vr, h.updateTime });
            // The prefixed picture comes back as the bare name "p1.jpg", and an unprefixed picture
            // is kept as it is.
            Assert.Equal(new[] { "p1.jpg", "p2.jpg" }, h.pictures);
            Assert.Equal(new[] { "S1", "大安店", "25.1", "121.6", "02-1234", "http://s.example", "s@s.example", "店址" },
                new[] { h.store.uid, h.store.name, h.store.latitude, h.store.longitude, h.store.phone,
                        h.store.web, h.store.mail, h.store.address });
            // A prePrice of 1000萬元 and a totalPrice of 900萬元 give "10.00", a two-decimal string,
            // so the unit suffix is dropped before the arithmetic.
            Assert.Equal("10.00", h.discount);
            Assert.Equal(new[] { 4, 2, 35 }, new[] { h.totalPage, h.page, h.totalCount });
        }

        // A rent listing has no totalPrice, so the rent stands in for it; a sale keeps its own total.
        [Theory]
        [InlineData("<rentalPrice>2.5萬元</rentalPrice>", "2.5萬元")]
        [InlineData("<totalPrice>900萬元</totalPrice><rentalPrice>2.5萬元</rentalPrice>", "900萬元")]
        public void ParseTakesRentAsTotalPriceWhenTotalIsEmpty(string fields, string expectedTotal)
        {
            ASHbHouse h = new ASHbHouse();
            // Only the object is passed, so the paging arguments take their defaults.
            h.parse(House(fields));

            Assert.Equal("2.5萬元", h.rentalPrice);
            Assert.Equal(expectedTotal, h.totalPrice);
        }

        // A thumbnail under the small-pictures prefix is kept; a double-prefixed one keeps the inner URL.
        [Theory]
        [InlineData(Small + "t.jpg", Small + "t.jpg")]
        [InlineData(Small + "https://img.housedata.example/big/t.jpg", "https://img.housedata.example/big/t.jpg")]
        [InlineData("http://other.example/t.jpg", "http://other.example/t.jpg")]
        public void ParseThumbnailPrefixRule(string thumbnail, string expected)
        {
            ASHbHouse h = new ASHbHouse();
            h.parse(House("<thumbnail>" + thumbnail + "</thumbnail>"));

            Assert.Equal(expected, h.thumbnail);
        }

        [Fact]
        public void ParseKeepsDefaultsForMissingElements()
        {
            ASHbHouse h = new ASHbHouse();
            // The existing entry survives because the parsed object has no pictures element, so
            // the list is not cleared.
            h.pictures.Add("old.jpg");
            h.parse(House("<id>H2</id>"));

            Assert.Equal("H2", h.uid);
            Assert.Equal("", h.name);
            Assert.Equal("", h.totalPrice);
            // Without a prePrice the discount is "0" rather than a computed value.
            Assert.Equal("0", h.discount);
            Assert.Equal(new[] { "old.jpg" }, h.pictures);
            Assert.Equal("", h.store.uid);
            Assert.Equal(new[] { 0, 0, 0 }, new[] { h.totalPage, h.page, h.totalCount });
        }

        // totalPage and page never drop below the earlier pages' values; totalCount adds onto them.
        [Theory]
        [InlineData("2", "1", "10", 5, 3, 20, 5, 3, 30)]
        [InlineData("7", "4", "10", 5, 3, 20, 7, 4, 30)]
        public void ParsePagingRules(string totalPage, string page, string totalCount, int preTotalPage, int prePage,
                                     int preTotalCount, int expectedTotalPage, int expectedPage, int expectedTotalCount)
        {
            // Row one: totalPage 2 under the earlier 5 stays 5, page 1 under 3 stays 3, and count
            // 10 plus the earlier 20 gives 30. Row two: the larger 7 and 4 replace 5 and 3.
            ASHbHouse h = new ASHbHouse();
            h.parse(House("<id>H3</id>"), new XElement("totalPage", totalPage), new XElement("page", page),
                    new XElement("totalCount", totalCount), preTotalPage, prePage, preTotalCount);

            Assert.Equal(new[] { expectedTotalPage, expectedPage, expectedTotalCount }, new[] { h.totalPage, h.page, h.totalCount });
        }

        [Fact]
        public void ParseBadPagingValueKeepsTheOldValue()
        {
            ASHbHouse h = new ASHbHouse();
            h.totalPage = 6; h.page = 2; h.totalCount = 12;
            // The unparsable values leave the totalPage 6 and page 2 set above, since the earlier
            // values 0 are lower. The failed count keeps 12 and still adds the earlier 5, giving
            // 17.
            h.parse(House("<id>H3</id>"), new XElement("totalPage", "x"), new XElement("page", "y"), new XElement("totalCount", "z"), 0, 0, 5);

            Assert.Equal(new[] { 6, 2, 17 }, new[] { h.totalPage, h.page, h.totalCount });
        }

        [Fact]
        public void ToElementParsesBackToTheSameHouse()
        {
            ASHbHouse h = new ASHbHouse();
            h.parse(House(AllFields));

            ASHbHouse back = new ASHbHouse();
            // The element goes through text and back, so whatever ToElement writes must be
            // readable by parse.
            back.parse(XElement.Parse(h.ToElement().ToString()));

            // Comparing dictionaries checks every field that ToDictionary exports.
            Assert.Equal(h.ToDictionary(), back.ToDictionary());
        }

        [Fact]
        public void DictionaryRoundTrip()
        {
            ASHbHouse h = new ASHbHouse();
            h.parse(House(AllFields));
            Dictionary<string, string> dict = h.ToDictionary();

            ASHbHouse back = new ASHbHouse();
            back.FromDictionary(dict);

            // Each picture is followed by one space, trailing space included, and FromDictionary
            // still gives exactly two names with no empty third entry.
            Assert.Equal("p1.jpg p2.jpg ", dict["pictures"]);
            Assert.Equal(new[] { "p1.jpg", "p2.jpg" }, back.pictures);
            Assert.Equal(dict, back.ToDictionary());
        }

        // A rental's dictionary carries the rent under totalPrice when the total is empty or only the unit.
        [Theory]
        [InlineData("", "2.5萬元")]
        [InlineData("萬元", "2.5萬元")]
        [InlineData("900萬元", "900萬元")]
        public void ToDictionaryStoresRentAsTotalPrice(string totalPrice, string expected)
        {
            ASHbHouse h = new ASHbHouse();
            h.totalPrice = totalPrice;
            h.rentalPrice = "2.5萬元";

            // An empty total, or one that holds only the unit, is replaced by the rent. A real
            // total such as 900萬元 is kept.
            Assert.Equal(expected, h.ToDictionary()["totalPrice"]);
        }

        [Fact]
        public void FromDictionaryTakesRentForAnEmptyTotalAndToleratesNoRentKey()
        {
            ASHbHouse h = new ASHbHouse();
            // Starting from a default house's dictionary means every key that FromDictionary reads
            // is present.
            Dictionary<string, string> dict = h.ToDictionary();
            dict["rentalPrice"] = "3萬元";
            dict["totalPrice"] = "";
            h.FromDictionary(dict);
            Assert.Equal("3萬元", h.totalPrice);

            dict.Remove("rentalPrice");
            dict["totalPrice"] = "800萬元";
            ASHbHouse old = new ASHbHouse();
            // A dictionary with no rentalPrice key still loads, leaving rentalPrice empty.
            old.FromDictionary(dict);
            Assert.Equal(new[] { "800萬元", "" }, new[] { old.totalPrice, old.rentalPrice });
        }

        [Fact]
        public void DiscountIsZeroWithoutPrePriceAndThrowsForANonNumericPrice()
        {
            ASHbHouse h = new ASHbHouse();
            h.parse(House("<totalPrice>900萬元</totalPrice>"));
            Assert.Equal("0", h.discount);

            // A prePrice with a non-numeric total makes the discount arithmetic throw out of
            // parse.
            Assert.Throws<FormatException>(() => h.parse(House("<prePrice>1000萬元</prePrice><totalPrice>洽詢</totalPrice>")));
        }

        [Theory]
        [InlineData("108/5/3", 1080503, "108 年 5 月 3 日 ")]
        [InlineData("108/12", 1081200, "108 年 12 月 ")]
        [InlineData("108/5/3/9", 1080503, "108 年 5 月 3 日 ")]
        [InlineData("", 0, "")]
        public void UpdateTimePacksAndFormats(string updateTime, int packed, string formatted)
        {
            ASHbHouse h = new ASHbHouse();
            h.updateTime = updateTime;

            // Packing is year × 10000 + month × 100 + day: "108/5/3" gives 1080503, a missing day
            // counts as 0 (1081200), parts after the third are ignored, and an empty string gives
            // 0.
            Assert.Equal(packed, h.UpdateTime2Int());
            Assert.Equal(formatted, h.UpdateTimeFormat());
        }

        [Fact]
        public void UpdateTime2IntThrowsForANonNumericPart()
        {
            ASHbHouse h = new ASHbHouse();
            h.updateTime = "108/五/3";

            // A part that is not a number throws instead of being skipped.
            Assert.Throws<FormatException>(() => h.UpdateTime2Int());
        }

        static ASHb At(string latitude, string longitude)
        {
            ASHb h = new ASHb();
            h.latitude = latitude;
            h.longitude = longitude;
            return h;
        }

        [Fact]
        public void GroupCentreIsTheAveragePosition()
        {
            ASHbGroup g = new ASHbGroup();
            g.groups.Add(At("25", "121"));
            g.groups.Add(At("25.2", "121.4"));
            // (25 + 25.2) / 2 = 25.1 and (121 + 121.4) / 2 = 121.2, compared to six decimal
            // places.
            g.calculateCenter();

            Assert.Equal(25.1, g.position.Latitude, 6);
            Assert.Equal(121.2, g.position.Longitude, 6);
        }

        [Fact]
        public void GroupCentreLeavesOutAnUnparsableCoordinate()
        {
            ASHbGroup g = new ASHbGroup();
            g.groups.Add(At("25", "121"));
            g.groups.Add(At("北緯", "121"));
            g.calculateCenter();
            // Counting the bad latitude as zero would give 12.5. The expected 25 shows that it is
            // left out of the mean rather than averaged in.
            Assert.Equal(25, g.position.Latitude, 6);
            Assert.Equal(121, g.position.Longitude, 6);
        }
    }
}
