/*
 * Holds one house record as settable properties. Prices are whole numbers and discount, area and
 * age are doubles. Coordinates, times and store details stay strings.
 */
using System.Collections.Generic;


namespace ixnefen
{
//---------------------------------------------------
//           房屋資料
//---------------------------------------------------
    public class LoactionData
    {

        public LoactionData()
        {
            // Starts empty so picture entries can be added to a new record without a null check,
            // though the setter can still replace the list.
            pic_array = new List<string>();
        }
        // 物件Json資料
        public string id { get; set; } //物件編號
        public string name { get; set; } // 物件名稱
        public string HBShop { get; set; } //開發店家
        public string type { get; set; } //交易類型
        public int prePrice { get; set; }  //物件訂金
        /// <summary>
        /// An int, so prices hold whole amounts only.
        /// </summary>
        public int totalPrice { get; set; }    //物件總價
        public double discount { get; set; } //物件折扣

        public double floorSpace { get; set; }  //物件坪數
        public string layout { get; set; } //物件格局
        public string address { get; set; } //物件地址
        /// <summary>
        /// Longitude and latitude are strings, unlike floorSpace, and must be parsed before use as
        /// numbers.
        /// </summary>
        public string longitude { get; set; } //物件經度
        public string latitude { get; set; } //物件緯度
        public string thumbnail { get; set; } //物件圖面
        // 物件其他資訊
        public double houseAge { get; set; }
        public string direction { get; set; }
        public string floor { get; set; }
        public string store_name { get; set; }
        public string store_phone { get; set; }
        public string store_address { get; set; }
        public string updateTime { get; set; }
        public string aaaaaa { get; set; }
        public List<string> pic_array { get; set; }
    }
}
