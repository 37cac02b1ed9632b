/*
 * Holds the filters of one property search as public fields with defaults, and turns them into the
 * short strings a web request uses. Each numeric range is stored as start and end text and becomes
 * "start_end". An unbounded side is sent as 0, and a fully open range gives an empty string. Label
 * fields such as function, type and county are mapped to fixed codes. The methods only read the
 * fields, so they can be called in any order once the fields are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ixnefen
{
    public class ASCondition
    {
        /// <summary>
        /// These values mean no bound on a range side: empty, zero, 不拘, 以上 and 以下. Because "0" is
        /// in the list, a start of 0 is handled the same as an open start.
        /// </summary>
        readonly string[] mExceptions = {"", "0", "不拘", "以上", "以下"};

        /// <summary>
        /// These are flags for boolean filters. Of them, only parkingSpace is turned into a
        /// parameter by the methods here.
        /// </summary>
        public bool parkingSpace = false;
        public bool vr = false;
        public bool showStore = false;
        public bool moreSameHouse = false;

        public string name = Consts.COND_BY_LOCATION;
        public string latitude = "0";
        public string longitude = "0";
        public string county = "台北市";
        public string region = "大安區";
        /// <summary>
        /// The parameter methods here read none of the three checkbox lists. Function and type are
        /// taken from their single string fields.
        /// </summary>
        public List<ASCheckboxData> regionDataArray = new List<ASCheckboxData>();
        public string street = "";
        public string addr_x = "無路段";
        public string addr_a = "";
        public string addr_b = "";
        public string addr_c = "";
        public string transactionType = "sale";
        public string distance = "500";
        /// <summary>
        /// Ranges are kept as text so they can hold either a number or one of the open-bound words.
        /// The defaults 0 and 不拘 are both in the exception list, so a new condition sends no price,
        /// area or house-age bound. The room range is the exception: its start of "1" gives "1_0".
        /// </summary>
        public string priceStart = "0";
        public string priceEnd = "不拘";
        public string rentStart = "0";
        public string rentEnd = "不拘";
        public string areaCountType = Utilities.GetAreaCountTypeArray()[0];   //單位
        public string areaStart = "0";
        public string areaEnd = "不拘";
        public string function = "不拘";
        public List<ASCheckboxData> functionDataArray = new List<ASCheckboxData>();
        public string type = "不拘";
        public List<ASCheckboxData> typeDataArray = new List<ASCheckboxData>();
        public ASLivingArea livingArea = new ASLivingArea();
        public string roomNumberStart = "1";
        public string roomNumberEnd = "不拘";
        public string houseAgeStart = "0";
        public string houseAgeEnd = "不拘";
        public string transactionDateStart = "0";
        public string transactionDateEnd = "不拘";

        public string keyword = "";
        /// <summary>
        /// Paging and output settings are also held as strings, with a limit of 150, page 1 and
        /// simple set to "false" by default.
        /// </summary>
        public string limit = "150";
        public string simple = "false";
        public string page = "1";


        public ASCondition()
        {
        }

        /// <summary>
        /// Sets only the name and the transaction type; every other field keeps its initializer
        /// default.
        /// </summary>
        public ASCondition(string name, string transactionType = "sale")
        {
            this.name = name;
            this.transactionType = transactionType;
        }

        /// <summary>
        /// Builds the price range parameter. For example, "500" with "不拘" gives "500_0", "0" with
        /// "1000" gives "0_1000", and the defaults give an empty string. rentStart and rentEnd are
        /// not read here.
        /// </summary>
        public string GetWebParamWithPrice()
        {
            if (mExceptions.Contains(priceStart) && mExceptions.Contains(priceEnd))
                return "";
            else if (mExceptions.Contains(priceStart))
                return "0_" + priceEnd;
            else if (mExceptions.Contains(priceEnd))
                return priceStart + "_0";
            else
                return priceStart + "_" + priceEnd;
        }

        /// <summary>
        /// Applies the same rule as the price parameter to areaStart and areaEnd, so "20" and "40"
        /// give "20_40". The unit in areaCountType is not part of the result.
        /// </summary>
        public string GetWebParamWithArea()
        {
            if (mExceptions.Contains(areaStart) && mExceptions.Contains(areaEnd))
                return "";
            else if (mExceptions.Contains(areaStart))
                return "0_" + areaEnd;
            else if (mExceptions.Contains(areaEnd))
                return areaStart + "_0";
            else
                return areaStart + "_" + areaEnd;
        }

        /// <summary>
        /// Applies the same rule to house age. An end of 以下 counts as open, so "10" with "以下" gives
        /// "10_0".
        /// </summary>
        public string GetWebParamWithHouseAge()
        {
            if (mExceptions.Contains(houseAgeStart) && mExceptions.Contains(houseAgeEnd))
                return "";
            else if (mExceptions.Contains(houseAgeStart))
                return "0_" + houseAgeEnd;
            else if (mExceptions.Contains(houseAgeEnd))
                return houseAgeStart + "_0";
            else
                return houseAgeStart + "_" + houseAgeEnd;
        }

        /// <summary>
        /// An open start with a set end is sent as 0, so 不拘 with an end of 3 gives "0_3". The
        /// default start of "1" with an open end gives "1_0".
        /// </summary>
        public string GetWebParamWithRoomNumber()
        {
            if (mExceptions.Contains(roomNumberStart) && mExceptions.Contains(roomNumberEnd))
                return "";
            else if (mExceptions.Contains(roomNumberStart))
                return "0_" + roomNumberEnd;
            else if (mExceptions.Contains(roomNumberEnd))
                return roomNumberStart + "_0";
            else
                return roomNumberStart + "_" + roomNumberEnd;
        }

        /// <summary>
        /// Sends "1" only when the parking filter is on. Otherwise the parameter is left empty
        /// rather than sent as 0.
        /// </summary>
        public string GetWebParamWithParkingSpace()
        {
            if (parkingSpace == true)
                return "1";
            else
                return "";
        }

        /// <summary>
        /// Maps the function label to its code. The default 不拘, or any unlisted label, gives an
        /// empty string, so no function filter is sent. The letter code C is returned as text, like
        /// the digit codes.
        /// </summary>
        public string GetWebParamWithFunction()
        {
            if (function == "住宅")
                return "1";
            else if (function == "店面")
                return "2";
            else if (function == "辦公")
                return "3";
            else if (function == "廠房")
                return "4";
            else if (function == "住商")
                return "5";
            else if (function == "車位")
                return "6";
            else if (function == "土地")
                return "7";
            else if (function == "其他")
                return "8";
            else if (function == "農舍")
                return "C";
            else
                return "";
        }

        /// <summary>
        /// Maps the building type label to its code. 不拘 or an unlisted label gives an empty string.
        /// </summary>
        public string GetWebParamWithType()
        {
            if (type == "無電梯公寓")
                return "2";
            else if (type == "電梯大樓")
                return "3";
            else if (type == "透天")
                return "4";
            else if (type == "別墅")
                return "5";
            else if (type == "土地")
                return "11";
            else if (type == "其他")
                return "12";
            else
                return "";
        }

        /// <summary>
        /// Maps the county name to its code. Unlike the other mappers, an unmatched name falls back
        /// to "3", the same code as 台北市, so a county code is always returned.
        /// </summary>
        public string GetWebParamWithCounty()
        {
            if (county == "宜蘭縣")
                return "1";
            else if (county == "基隆市")
                return "2";
            else if (county == "台北市")
                return "3";
            else if (county == "新北市")
                return "4";
            else if (county == "桃園市")
                return "5";
            else if (county == "新竹市")
                return "6";
            else if (county == "新竹縣")
                return "7";
            else if (county == "苗栗縣")
                return "8";
            else if (county == "台中市")
                return "9";
            else if (county == "南投縣")
                return "11";
            else if (county == "彰化縣")
                return "12";
            else if (county == "雲林縣")
                return "13";
            else if (county == "嘉義市")
                return "14";
            else if (county == "嘉義縣")
                return "15";
            else if (county == "台南市")
                return "16";
            else if (county == "高雄市")
                return "18";
            else if (county == "屏東縣")
                return "20";
            else if (county == "台東縣")
                return "21";
            else if (county == "花蓮縣")
                return "22";
            else if (county == "澎湖縣")
                return "23";
            else if (county == "金門縣")
                return "24";
            else if (county == "連江縣")
                return "25";
            else
                return "3";
        }
    }

}
