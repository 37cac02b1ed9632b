using Xunit;
using ixnefen;

namespace ixnefen.Tests
{
    public class ConditionTests
    {
        [Fact]
        public void DefaultConditionGivesTheWebParamsOfItsDefaults()
        {
            ASCondition c = new ASCondition(Consts.COND_BY_REGION);

            Assert.Equal("", c.GetWebParamWithPrice());
            Assert.Equal("", c.GetWebParamWithArea());
            Assert.Equal("", c.GetWebParamWithHouseAge());
            Assert.Equal("1_0", c.GetWebParamWithRoomNumber());
            Assert.Equal("", c.GetWebParamWithParkingSpace());
            Assert.Equal("", c.GetWebParamWithFunction());
            Assert.Equal("", c.GetWebParamWithType());
            Assert.Equal("3", c.GetWebParamWithCounty());
        }

        // Every open-bound word on either side; price, area and house age share the encoding.
        [Theory]
        [InlineData("", "不拘", "")]
        [InlineData("0", "以上", "")]
        [InlineData("以下", "0", "")]
        [InlineData("不拘", "800", "0_800")]
        [InlineData("以上", "800", "0_800")]
        [InlineData("500", "", "500_0")]
        [InlineData("500", "以下", "500_0")]
        [InlineData("500", "800", "500_800")]
        public void RangesSendOpenBoundsAsZero(string start, string end, string expected)
        {
            ASCondition c = new ASCondition();
            c.priceStart = start; c.priceEnd = end;
            c.areaStart = start; c.areaEnd = end;
            c.houseAgeStart = start; c.houseAgeEnd = end;

            Assert.Equal(expected, c.GetWebParamWithPrice());
            Assert.Equal(expected, c.GetWebParamWithArea());
            Assert.Equal(expected, c.GetWebParamWithHouseAge());
        }

        // Room number has no open-start branch: an open start with a set end is sent as given.
        [Theory]
        [InlineData("0", "不拘", "")]
        [InlineData("2", "不拘", "2_0")]
        [InlineData("0", "3", "0_3")]
        [InlineData("2", "4", "2_4")]
        public void RoomNumberHasNoOpenStartBranch(string start, string end, string expected)
        {
            ASCondition c = new ASCondition();
            c.roomNumberStart = start; c.roomNumberEnd = end;

            Assert.Equal(expected, c.GetWebParamWithRoomNumber());
        }

        [Fact]
        public void ParkingSentOnlyWhenRequired()
        {
            ASCondition c = new ASCondition();
            c.parkingSpace = true;

            Assert.Equal("1", c.GetWebParamWithParkingSpace());
        }

        [Theory]
        [InlineData("住宅", "1")]
        [InlineData("店面", "2")]
        [InlineData("辦公", "3")]
        [InlineData("廠房", "4")]
        [InlineData("住商", "5")]
        [InlineData("車位", "6")]
        [InlineData("土地", "7")]
        [InlineData("其他", "8")]
        [InlineData("農舍", "C")]
        [InlineData("別墅", "")]
        public void FunctionCodes(string function, string expected)
        {
            ASCondition c = new ASCondition();
            c.function = function;

            Assert.Equal(expected, c.GetWebParamWithFunction());
        }

        [Theory]
        [InlineData("無電梯公寓", "2")]
        [InlineData("電梯大樓", "3")]
        [InlineData("透天", "4")]
        [InlineData("別墅", "5")]
        [InlineData("土地", "11")]
        [InlineData("其他", "12")]
        [InlineData("住宅", "")]
        public void TypeCodes(string type, string expected)
        {
            ASCondition c = new ASCondition();
            c.type = type;

            Assert.Equal(expected, c.GetWebParamWithType());
        }

        [Theory]
        [InlineData("宜蘭縣", "1")]
        [InlineData("基隆市", "2")]
        [InlineData("新北市", "4")]
        [InlineData("桃園市", "5")]
        [InlineData("新竹市", "6")]
        [InlineData("新竹縣", "7")]
        [InlineData("苗栗縣", "8")]
        [InlineData("台中市", "9")]
        [InlineData("南投縣", "11")]
        [InlineData("彰化縣", "12")]
        [InlineData("雲林縣", "13")]
        [InlineData("嘉義市", "14")]
        [InlineData("嘉義縣", "15")]
        [InlineData("台南市", "16")]
        [InlineData("高雄市", "18")]
        [InlineData("屏東縣", "20")]
        [InlineData("台東縣", "21")]
        [InlineData("花蓮縣", "22")]
        [InlineData("澎湖縣", "23")]
        [InlineData("金門縣", "24")]
        [InlineData("連江縣", "25")]
        [InlineData("東京都", "3")]
        public void CountyCodesFallBackToTaipei(string county, string expected)
        {
            ASCondition c = new ASCondition();
            c.county = county;

            Assert.Equal(expected, c.GetWebParamWithCounty());
        }
    }
}
