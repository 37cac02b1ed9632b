/*
 * Checks the strings ASCondition sends as web parameters for its search fields: the shared range
 * encoding of price, area and house age, room numbers, parking, and the function, type and county
 * codes. Each case builds a fresh condition and compares one getter's output with a fixed string.
 */
using Xunit;
using ixnefen;

namespace ixnefen.Tests
{
    public class ConditionTests
    {
        // One row per branch; price, area and house age share the encoding.
        [Theory]
        [InlineData("", "不拘", "")]
        [InlineData("不拘", "800", "0_800")]
        [InlineData("500", "以下", "500_0")]
        [InlineData("500", "800", "500_800")]
        public void RangesSendOpenBoundsAsZero(string start, string end, string expected)
        {
            ASCondition c = new ASCondition();
            c.priceStart = start; c.priceEnd = end;
            c.areaStart = start; c.areaEnd = end;
            c.houseAgeStart = start; c.houseAgeEnd = end;

            // The same start and end go into all three ranges, so a row passes only if every
            // getter encodes alike: 不拘 to 800 must give "0_800" from each, and an open end after
            // 500 must give "500_0".
            Assert.Equal(expected, c.GetWebParamWithPrice());
            Assert.Equal(expected, c.GetWebParamWithArea());
            Assert.Equal(expected, c.GetWebParamWithHouseAge());
        }

        // Room number: an open start with a set end is sent as 0.
        [Theory]
        [InlineData("0", "不拘", "")]
        [InlineData("2", "不拘", "2_0")]
        [InlineData("不拘", "3", "0_3")]
        public void RoomNumberSendsAnOpenStartAsZero(string start, string end, string expected)
        {
            // Unlike the ranges, a start of "0" with an open end gives an empty string, while "2"
            // with an open end gives "2_0".
            ASCondition c = new ASCondition();
            c.roomNumberStart = start; c.roomNumberEnd = end;

            Assert.Equal(expected, c.GetWebParamWithRoomNumber());
        }

        [Fact]
        public void ParkingSentOnlyWhenRequired()
        {
            ASCondition c = new ASCondition();
            // Only the required case is set here, and it must give "1".
            c.parkingSpace = true;

            Assert.Equal("1", c.GetWebParamWithParkingSpace());
        }

        [Theory]
        [InlineData("農舍", "C")]
        [InlineData("別墅", "")]
        public void FunctionCodes(string function, string expected)
        {
            ASCondition c = new ASCondition();
            c.function = function;

            // A name with no function code, such as 別墅, gives an empty string rather than a code.
            Assert.Equal(expected, c.GetWebParamWithFunction());
        }

        [Theory]
        [InlineData("無電梯公寓", "2")]
        [InlineData("土地", "11")]
        [InlineData("住宅", "")]
        public void TypeCodes(string type, string expected)
        {
            ASCondition c = new ASCondition();
            c.type = type;

            // Type codes are numbers ("2", "11"), unlike the letter code of function; 住宅 has none
            // and gives "".
            Assert.Equal(expected, c.GetWebParamWithType());
        }

        // The codes that break the sequence, and the fallback.
        [Theory]
        [InlineData("南投縣", "11")]
        [InlineData("高雄市", "18")]
        [InlineData("屏東縣", "20")]
        [InlineData("東京都", "3")]
        [InlineData(null, "3")]
        public void CountyCodesFallBackToTaipei(string county, string expected)
        {
            // null: the default condition's county.
            ASCondition c = new ASCondition(Consts.COND_BY_REGION);
            // 東京都 has no code and must give "3", the same value the default county gives in the
            // null row.
            if (county != null)
                c.county = county;

            Assert.Equal(expected, c.GetWebParamWithCounty());
        }
    }
}
