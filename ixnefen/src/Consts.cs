/*
 * Gathers the app's shared values as public static fields of one class: web addresses with their
 * query suffixes, encryption settings, storage and preference keys, search-condition, grouping and
 * sort keys, notification names, screen and event labels for the kBd and kGa groups, and message
 * texts shown to users. Nothing here computes anything. Other code reads the fields by name, and
 * wherever a string serves as a key, both the code that writes it and the code that reads it must
 * use the same text, not the same field name. None of the fields is const or readonly, so they are
 * read at run time and any code may reassign one, which changes it for every later reader in the
 * process. No initializer refers to another field, so the order of declarations affects no value.
 */
using System;

namespace ixnefen
{
    /// <summary>
    /// The class is not static and can be instantiated, yet every member is static. C# does not
    /// allow a static field to be read through an instance reference, so callers always write
    /// Consts.FieldName.
    /// </summary>
    public class Consts
    {
        /// <summary>
        /// The constructor sets nothing, so an instance carries no data. All values below come from
        /// static initializers, which run once before the type's static fields are first used.
        /// </summary>
        public Consts()
        {
        }

        /// <summary>
        /// The key is read from here by whatever does the AES work, so it must match the other side
        /// exactly.
        /// </summary>
        public static string AES_KEY = "YOUR_AES_KEY_HERE";
        /// <summary>
        /// Sixteen characters, which matches the 16-byte AES block size when taken as one byte per
        /// character. The analytics payload does not use it: each message gets a fresh random IV
        /// of this size, sent beside it.
        /// </summary>
        public static string AES_IV = "1234567890abcdef";

        /// <value>The app name.</value>
        public static string APP_NAME = "安居地產";

        /// <summary>
        /// These two keys have Pascal-case names ending in Key, while their text drops that suffix;
        /// for example, CompareJsonDataKey holds CompareJsonData. Anything that matches by string
        /// must use the text.
        /// </summary>
        public static string CompareJsonDataKey = "CompareJsonData";
        public static string ContactJsonDataKey = "ContactJsonData";

        /// <summary>
        /// OneSignal issues one app ID per registered application. This field only stores that
        /// text, and it has to equal the ID the service issued for this app.
        /// </summary>
        public static string ONE_SIGNAL_APP_ID = "YOUR_ONESIGNAL_APP_ID";

        /// <summary>
        /// The stored text, OneSignalUserId, is not the field name, unlike the K_ keys below.
        /// Anything reading a value saved under this key must use that text.
        /// </summary>
        public static string ONE_SIGNAL_SAVED_KEY = "OneSignalUserId";

        /// <summary>
        /// Each K_ field holds its own name as its text, so a saved key reads the same as the field
        /// that wrote it. Editing the text of a key already used to save data leaves the earlier
        /// entries under the old key.
        /// </summary>
        public static string K_KEYWORD = "K_KEYWORD";

        public static string K_TEACH_PROCESS = "K_TEACH_PROCESS";

        /// <summary>
        /// The search and suggest subscription keys differ only in their last word. Picking the
        /// wrong one of the pair still compiles and gives a valid but different key.
        /// </summary>
        public static string K_SUBSCRIBE_SEARCH = "K_SUBSCRIBE_SEARCH";
        public static string K_SUBSCRIBE_SUGGEST = "K_SUBSCRIBE_SUGGEST";

        public static string K_IS_UPDATE_VERSION_NO_REMIND = "K_IS_UPDATE_VERSION_NO_REMIND";

        /// <summary>
        /// New HOST
        /// </summary>
        public static string HOST_01 = "https://api.realty.example";


        /// <summary>
        /// 基本 URL
        /// </summary>
        public static string BASE_URL_STRING = "http://push2.housing-group.example:8000/estate/api/";

        /// <summary>
        /// This address shares scheme, host and port with BASE_URL_STRING and differs only in its
        /// last path segment. Both end in a slash, so a relative path is appended by plain
        /// concatenation with no extra separator.
        /// </summary>
        public static string BASE_URL_STRING_2 = "http://push2.housing-group.example:8000/media/";

        /// <summary>
        /// 列表 URL
        /// </summary>
        public static string WEB_URL_HOUSE_LIST = "https://www.realty.example/BuyHouse/app.aspx";

        /// <summary>
        /// 物件詳細 URL
        /// </summary>
        public static string WEB_URL_HOUSE_DETAIL = "https://www.realty.example/detail/app.aspx?sn=";

        /// <summary>
        /// 透過廣告標籤轉發連結
        /// </summary>
        public static string WEB_URL_HOUSE_DETAIL_PARAMETER_BY_SETTINGS = "&utm_source=app&utm_medium=push&utm_campaign=new-arrival";

        /// <summary>
        /// Each of these suffixes starts with an ampersand, so it has to follow a query that
        /// already has a parameter. WEB_URL_HOUSE_DETAIL ends in sn=, so detail URL + 12345 + this
        /// suffix makes 12345 the sn value and then adds utm_source, utm_medium and utm_campaign as
        /// three more parameters.
        /// </summary>
        public static string WEB_URL_HOUSE_DETAIL_PARAMETER_BY_SUGGEST = "&utm_source=app&utm_medium=push&utm_campaign=recommend";

        /// <summary>
        /// Unlike the settings and suggest suffixes, this one sets only utm_medium, so a link built
        /// with it carries no source or campaign value.
        /// </summary>
        public static string WEB_URL_HOUSE_DETAIL_PARAMETER_BY_MESSAGE_PAIR = "&utm_medium=push";

        /// <summary>
        /// 大數據記錄 URL
        /// </summary>
        public static string BIG_DATA_LOG_URL = "https://www.listing-portal.example/bd_api/hblog.ashx";

        /// <summary>
        /// 推薦物件 URL
        /// </summary>
        public static string SUGGEST_OBJS_URL = "https://www.listing-portal.example/bd_api/getRcmd.ashx";

        /// <summary>
        /// App Store 版本查詢 URL
        /// </summary>
        public static string APP_STORE_LOOKUP_URL = "https://itunes.apple.com/lookup?bundleId=YOUR_BUNDLE_ID";

        ///////////////////////////////////////////////////////
        /// 通用文案區

        /// <summary>
        /// 無網路顯示導引文案
        /// </summary>
        public static string TXT_NO_NETWORK = "無網路連線,請檢查您的網路連線!";

        /// <summary>
        /// 留言成功
        /// </summary>
        public static string TXT_MESSAGE_SUCCESS_TO_SEND = "感謝您!留言已成功送出，系統已即時將您的留言需求傳送至[該物件所屬店家]，我們將儘速與您聯繫。";


        /// <summary>
        /// 降價通知提示文案
        /// </summary>
        public static string TXT_DISCOUNT_NOTICE = "我們將會依您需求的通知方式將此物件最新的降價訊息回報給您!";


        /// <summary>
        /// This is the only key in this group whose text is mixed case and differs from its field
        /// name. C# string equality is case-sensitive, so only this exact casing matches.
        /// </summary>
        public static string K_SHARED_PREFERENCES = "IxneFen";


        ///////////////////////////////////////////////////////
        /// 搜尋設定相關

        public static string M_MOVE = "M_MOVE";
        /// <summary>
        /// M_MOVE and M_QUERY hold their own names as text. Because they are plain strings, nothing
        /// limits a variable meant for them to these two values, and an unexpected string compiles
        /// and simply matches neither.
        /// </summary>
        public static string M_QUERY = "M_QUERY";

        /// <summary>
        /// 地圖搜尋
        /// </summary>
        public static string COND_FOR_LOCATION_SALE = "COND_FOR_LOCATION_SALE";

        /// <summary>
        /// 區域搜尋
        /// </summary>
        public static string COND_FOR_REGION_SALE = "COND_FOR_REGION_SALE";

        /// <summary>
        /// 所在地行情
        /// </summary>
        public static string COND_FOR_LOCATION_RENT = "COND_FOR_LOCATION_RENT";

        /// <summary>
        /// 區域行情
        /// </summary>
        public static string COND_FOR_REGION_RENT = "COND_FOR_REGION_RENT";

        /// <summary>
        /// 地圖成交行情
        /// </summary>
        public static string COND_FOR_LOCATION_PRICE = "COND_FOR_LOCATION_PRICE";

        /// <summary>
        /// 區域成交行情
        /// </summary>
        public static string COND_FOR_REGION_PRICE = "COND_FOR_REGION_PRICE";

        /// <summary>
        /// 生活圈
        /// </summary>
        public static string COND_FOR_LIVING_SALE = "COND_FOR_LIVING_SALE";

        /// <summary>
        /// 推薦物件
        /// </summary>
        public static string COND_FOR_SUGGEST_OBJS = "COND_FOR_SUGGEST_OBJS";


        /// <summary>
        /// 搜尋設定
        /// </summary>
        public static string COND_FOR_SETTINGS = "COND_FOR_SETTINGS";

        /// <summary>
        /// Unlike the COND_FOR_ keys above, these two hold text that differs from their names:
        /// GetObjectsByLoaction and GetObjectsByRegion. Any comparison must use that exact text.
        /// </summary>
        public static string COND_BY_LOCATION = "GetObjectsByLoaction";
        public static string COND_BY_REGION = "GetObjectsByRegion";

        /// <summary>
        /// The address keys run from the combined county-and-region key down through county,
        /// region, street, road section, lane, alley and road number. All eight hold their own
        /// names as text.
        /// </summary>
        public static string C_COUNTY_REGION = "C_COUNTY_REGION";
        public static string C_COUNTY = "C_COUNTY";
        public static string C_REGION = "C_REGION";
        public static string C_STREET = "C_STREET";
        public static string C_ROAD_SECTION = "C_ROAD_SECTION";
        public static string C_ROAD_LANE = "C_ROAD_LANE";
        public static string C_ROAD_ALLEY = "C_ROAD_ALLEY";
        public static string C_ROAD_NUMBER = "C_ROAD_NUMBER";

        public static string C_PRICE = "C_PRICE";
        public static string C_FUNCTION = "C_FUNCTION";
        public static string C_AREA_SPACE = "C_AREA_SPACE";
        public static string C_KEYWORD = "C_KEYWORD";

        /// <summary>
        /// 生活圈定義內容
        /// </summary>
        public static string C_LIVING_AREA = "C_LIVING_AREA";

        /// <summary>
        /// 坪數計算類型
        /// </summary>
        public static string C_AREA_COUNT_TYPE = "C_AREA_COUNT_TYPE";

        /// <summary>
        /// 類型
        /// </summary>
        public static string C_TYPE = "C_TYPE";

        /// <summary>
        /// 房間數量
        /// </summary>
        public static string C_ROOM_NUMBER = "C_ROOM_NUMBER";

        /// <summary>
        /// 屋齡
        /// </summary>
        public static string C_HOUSE_AGE = "C_HOUSE_AGE";

        public static string C_TRANSACTION_DATE = "C_TRANSACTION_DATE";

        /// <summary>
        /// 行情區間
        /// </summary>
        public static string C_DATE_INTERVAL = "C_DATE_INTERVAL";


        /// <summary>
        /// C_PARKING, C_VR and C_SHOW_STORE follow the same rule as every other C_ key: the text
        /// equals the name. Any two C_ keys therefore differ whenever their names differ.
        /// </summary>
        public static string C_PARKING = "C_PARKING";
        public static string C_VR = "C_VR";
        public static string C_SHOW_STORE = "C_SHOW_STORE";

        /// <summary>
        /// 相同搜尋條件主動通知自己
        /// </summary>
        public static string C_SAME_COND_NOTIFY = "C_SAME_COND_NOTIFY";

        /// <summary>
        /// The three transaction-type codes, 10001, 100002 and 10003, are distinct ints, so an
        /// equality test or a switch tells them apart. They do not form a contiguous range, so a
        /// check such as value &gt;= 10001 &amp;&amp; value &lt;= 10003 would leave out 100002.
        /// </summary>
        public static int kTransationType_Sale = 10001;

        /// <summary>
        /// 成交行情用法
        /// </summary>
        public static int kTransationType_Price = 100002;

        public static int kTransationType_Rent = 10003;

        public static string GROUP_BY_SALE = "GROUP_BY_SALE";
        public static string GROUP_BY_HBSHOP = "GROUP_BY_HBSHOP";
        public static string GROUP_BY_TRANSACTION = "GROUP_BY_TRANSACTION";
        /// <summary>
        /// The decimal literal 0.000001 cannot be held exactly by a double, so the field keeps the
        /// nearest binary value to one millionth.
        /// </summary>
        public static double kVerySmallValue = 0.000001;

        //---------------------------
        // 搜尋結果顯示method
        //---------------------------
        public static int kTypeByMap = 0;
        /// <summary>
        /// The display-method codes are 0 and 1. Since 0 is the default value of an int, an int
        /// field or array element that was never assigned reads as kTypeByMap.
        /// </summary>
        public static int kTypeByList = 1;

        //---------------------------
        // 地圖結果顯示method
        //---------------------------
        public static string CF_MAP_PROTOCOL = "CF_MAP_PROTOCOL";
        /// <summary>
        /// The CF_MAP_ keys hold their own names as text, including the mixed-case By: PROTOCOL
        /// plus five By_ variants, LOCATION, REGION, LOANS_CALC, MESSAGE and ACT_LIST.
        /// </summary>
        public static string CF_MAP_By_LOCATION = "CF_MAP_By_LOCATION";
        public static string CF_MAP_By_REGION = "CF_MAP_By_REGION";
        public static string CF_MAP_By_LOANS_CALC = "CF_MAP_By_LOANS_CALC";
        public static string CF_MAP_By_MESSAGE = "CF_MAP_By_MESSAGE";
        public static string CF_MAP_By_ACT_LIST = "CF_MAP_By_ACT_LIST";

        /// <summary>
        /// 排序define
        /// </summary>
        public static string SORT_BY_DEFAULT = "SORT_BY_DEFAULT";
        /// <summary>
        /// Sort keys come in ASC and DESC pairs. The HOUSE_ set has price, space, age, discount and
        /// time; the TRANS_ set has price, space, age and time but no discount pair. With
        /// SORT_BY_DEFAULT that makes nineteen keys, each holding its own name.
        /// </summary>
        public static string SORT_BY_HOUSE_PRICE_ASC = "SORT_BY_HOUSE_PRICE_ASC";
        public static string SORT_BY_HOUSE_PRICE_DESC = "SORT_BY_HOUSE_PRICE_DESC"; // default
        public static string SORT_BY_HOUSE_SPACE_ASC = "SORT_BY_HOUSE_SPACE_ASC";
        public static string SORT_BY_HOUSE_SPACE_DESC = "SORT_BY_HOUSE_SPACE_DESC";
        public static string SORT_BY_HOUSE_AGE_ASC = "SORT_BY_HOUSE_AGE_ASC";
        public static string SORT_BY_HOUSE_AGE_DESC = "SORT_BY_HOUSE_AGE_DESC";
        public static string SORT_BY_HOUSE_DISCOUNT_ASC = "SORT_BY_HOUSE_DISCOUNT_ASC";
        public static string SORT_BY_HOUSE_DISCOUNT_DESC = "SORT_BY_HOUSE_DISCOUNT_DESC";
        public static string SORT_BY_HOUSE_TIME_ASC = "SORT_BY_HOUSE_TIME_ASC";
        public static string SORT_BY_HOUSE_TIME_DESC = "SORT_BY_HOUSE_TIME_DESC";
        /// <summary>
        /// The TRANS_ keys are separate strings from the HOUSE_ keys with the same ending, so
        /// SORT_BY_TRANS_PRICE_ASC never equals SORT_BY_HOUSE_PRICE_ASC.
        /// </summary>
        public static string SORT_BY_TRANS_PRICE_ASC = "SORT_BY_TRANS_PRICE_ASC";
        public static string SORT_BY_TRANS_PRICE_DESC = "SORT_BY_TRANS_PRICE_DESC";
        public static string SORT_BY_TRANS_SPACE_ASC = "SORT_BY_TRANS_SPACE_ASC";
        public static string SORT_BY_TRANS_SPACE_DESC = "SORT_BY_TRANS_SPACE_DESC";
        public static string SORT_BY_TRANS_AGE_ASC = "SORT_BY_TRANS_AGE_ASC";
        public static string SORT_BY_TRANS_AGE_DESC = "SORT_BY_TRANS_AGE_DESC";
        public static string SORT_BY_TRANS_TIME_ASC = "SORT_BY_TRANS_TIME_ASC";
        public static string SORT_BY_TRANS_TIME_DESC = "SORT_BY_TRANS_TIME_DESC";


        /// <summary>
        /// 共用通知
        /// </summary>
        public static string N_NO_NETWORK_CONNECTED = "N_NO_NETWORK_CONNECTED";
        /// <summary>
        /// Unlike the other N_ names, this one is mixed case, and its text matches the field name
        /// exactly. Comparisons are case-sensitive, so only MenuDidVisible with this casing
        /// matches.
        /// </summary>
        public static string N_MenuDidVisible = "N_MenuDidVisible";
        public static string N_GET_REGIONS = "N_GET_REGIONS";   // 取得區域資訊
        public static string N_QUERY_CONDITION_CHANGED = "N_QUERY_CONDITION_CHANGED"; // 搜尋條件改變
        public static string N_QUERY_SETTINGS_CHANGED = "N_QUERY_SETTINGS_CHANGED"; // 搜尋設定改變


        /// <summary>
        /// 來自外部導引
        /// </summary>
        public static string N_APPOINTMENT = "N_APPOINTMENT";

        public static string N_GET_NOTIFY_OBJECT = "N_GET_NOTIFY_OBJECT";
        /// <summary>
        /// The text of N_GET_NOTIFY_DETAIL is N_GET_NOTIFY_OBJECT_DETAIL, not its field name, and
        /// it begins with the whole text of N_GET_NOTIFY_OBJECT. An exact comparison still tells
        /// them apart, but a prefix test such as StartsWith(N_GET_NOTIFY_OBJECT) would match both.
        /// </summary>
        public static string N_GET_NOTIFY_DETAIL = "N_GET_NOTIFY_OBJECT_DETAIL";

        public static string N_GET_OBJECTS_BY_ID = "N_GET_OBJECTS_BY_ID";



        /// <summary>
        /// 生活圈
        /// </summary>
        public static string N_GET_LIVING_AREA = "GET_LIVING_AREA";
        /// <summary>
        /// N_GET_HB_STORE keeps the N_ prefix in its text, while N_GET_LIVING_AREA just above holds
        /// GET_LIVING_AREA without it.
        /// </summary>
        public static string N_GET_HB_STORE = "N_GET_HB_STORE";


        /// <summary>
        /// 外部服務
        /// </summary>
        public static string N_GET_VR_LINK_OK = "N_GET_VR_LINK_OK";
        /// <summary>
        /// The external-service results come as OK and FAILED pairs, one for the VR link and one
        /// for ACTIVIES, with each field holding its own name. N_GET_HTML_STRING has no matching
        /// failure name.
        /// </summary>
        public static string N_GET_VR_LINK_FAILED = "N_GET_VR_LINK_FAILED";
        public static string N_GET_ACTIVIES_OK = "N_GET_ACTIVIES_OK";
        public static string N_GET_ACTIVIES_FAILED = "N_GET_ACTIVIES_FAILED";
        public static string N_GET_HTML_STRING = "N_GET_HTML_STRING";



        /// <summary>
        /// 查詢通知
        /// </summary>
        public static string N_GET_HOUSES_OK = "N_GET_HOUSES_OK";
        /// <summary>
        /// Its text is N_GET_HOUSES_OK, the same as the field above. The two fields are therefore
        /// interchangeable wherever the string is used as a key, and a handler keyed on one also
        /// matches the other.
        /// </summary>
        public static string N_GET_HOUSES_BY_DATE_OK = "N_GET_HOUSES_OK";
        public static string N_GET_HOUSES_FAILED = "N_GET_HOUSES_FAILED";
        public static string N_GET_HOUSES_REQUEST_TAG = "N_GET_HOUSES_REQUEST_TAG"; // 每次搜尋都記著開始時間，以取消舊的 request



        /// <summary>
        /// 設定通知
        /// </summary>
        public static string N_GET_SEARCH_SETTINGS_OK = "N_GET_SEARCH_SETTINGS_OK";
        /// <summary>
        /// The settings and user-query operations each have an OK name and a FAILED name. The
        /// subscription and unread-clearing pairs below end in ERR instead, so code that builds or
        /// matches these names by suffix must allow for both endings.
        /// </summary>
        public static string N_GET_SEARCH_SETTINGS_FAILED = "N_GET_SEARCH_SETTINGS_FAILED";

        public static string N_SET_SEARCH_SETTINGS_OK = "N_SET_SEARCH_SETTINGS_OK";
        public static string N_SET_SEARCH_SETTINGS_FAILED = "N_SET_SEARCH_SETTINGS_FAILED";

        public static string N_SET_USER_QUERY_OK = "N_SET_USER_QUERY_OK";
        public static string N_SET_USER_QUERY_FAILED= "N_SET_USER_QUERY_FAILED";

        public static string N_SET_NOTIFICATION_SUBSCRIBED_OK = "N_SET_NOTIFICATION_SUBSCRIBED_OK";
        public static string N_SET_NOTIFICATION_SUBSCRIBED_ERR = "N_SET_NOTIFICATION_SUBSCRIBED_ERR";


        public static string N_GET_NOTIFICATION_SUBSCRIBED_OK = "N_GET_NOTIFICATION_SUBSCRIBED_OK";
        public static string N_GET_NOTIFICATION_SUBSCRIBED_ERR = "N_GET_NOTIFICATION_SUBSCRIBED_ERR";

        public static string N_CLEAN_SUBSCRIBE_UNREAD_OK = "N_CLEAN_SUBSCRIBE_UNREAD_OK";
        public static string N_CLEAN_SUBSCRIBE_UNREAD_ERR = "N_CLEAN_SUBSCRIBE_UNREAD_ERR";


        public static string N_ADDR_TO_COORD_OK = "N_ADDR_TO_COORD_OK";
        public static string N_ADDR_TO_COORD_FAILED = "N_ADDR_TO_COORD_FAILED";

        public static string N_GET_SUGGEST_OBJS_OK = "N_GET_SUGGEST_OBJS_OK";
        public static string N_GET_SUGGEST_OBJS_FAILED = "N_GET_SUGGEST_OBJS_FAILED";

        public static string N_MENU_NOTIFY_DATA_SET_CHANGED = "N_MENU_NOTIFY_DATA_SET_CHANGED";


        /// <summary>
        /// The version-check results come as four names, an OK and a FAILED for each store, each
        /// holding its own field name as text.
        /// </summary>
        public static string N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_OK = "N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_OK";
        public static string N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_FAILED = "N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_FAILED";

        public static string N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_OK = "N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_OK";
        public static string N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_FAILED = "N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_FAILED";


        /// <summary>
        /// 大數據資料蒐集
        /// </summary>
        public static string N_BIG_DATA_RES = "N_BIG_DATA_RES";

        /// <summary>
        /// 大數據記錄格式
        /// </summary>
        public static string kBdLogType_PageView = "pageview";
        /// <summary>
        /// The log types and the action names below are lowercase English words rather than
        /// upper-case key text, so they differ from their field names.
        /// </summary>
        public static string kBdLogType_Event = "event";

        /// <summary>
        /// 行為模式紀錄格式
        /// </summary>
        public static string kBdAction_Search = "search";
        public static string kBdAction_AddFavorite = "addfavorite";         
        public static string kBdAction_Bargain = "bargain";         
        public static string kBdAction_Bookseeing = "bookseeing";
        /// <summary>
        /// The field name ends in Contactm, while the text is the full word contactme.
        /// </summary>
        public static string kBdAction_Contactm = "contactme";
        public static string kBdAction_Reducenotify = "reducenotify"; 
        public static string kBdAction_Caseview = "caseview";
        public static string kBdAction_Login = "login";
        public static string kBdAction_Callagent = "callagent";

        /// <summary>
        /// pageView 內文案
        /// </summary>
        public static string kBdScreenLauncher = "App起始圖片";
        /// <summary>
        /// The kBd screen labels are Chinese display texts, not key names. Several equal the
        /// matching kGa labels further down: kBdScreenMapNormal and kGaScreenSaleByLocal are both
        /// 地圖搜尋. Others differ, such as kBdScreenTeach and kGaScreenTeach.
        /// </summary>
        public static string kBdScreenTeach = "App教學";
        public static string kBdScreenMapNormal = "地圖搜尋";
        public static string kBdScreenMapArea = "區域搜尋";
        public static string kBdScreenMapNormalPrice = "所在地行情";
        public static string kBdScreenMapAreaPrice = "區域行情";
        public static string kBdScreenKeyword = "關鍵字搜尋"; 
        public static string kBdScreenFavorite = "我的最愛"; 
        public static string kBdScreenNews = "即時新聞"; 
        public static string kBdScreenHistory = "瀏覽紀錄"; 
        public static string kBdScreenLoan = "房貸試算"; 
        public static string kBdScreenIntelligentPush = "智能推薦";
        public static string kBdScreenActivity = "活動訊息"; 
        public static string kBdScreenTool = "看屋小工具";
        public static string kBdScreenHouseList = "房屋物件列表"; 
        public static string kBdScreenTransList = "成交行情列表"; 
        public static string kBdScreenHouseDetail = "房屋物件詳細";
        public static string kBdScreenActivityDetail = "活動訊息詳細";
        public static string kBdScreenActListDetail = "活動列表詳細";
        public static string kBdScreenNewsArtaDetail = "即時新聞詳細";
        public static string kBdScreenToolLeveler = "水平儀"; 
        public static string kBdScreenToolCalendar = "黃曆運勢"; 
        public static string kBdScreenToolCompass = "開運羅盤"; 
        public static string kBdScreenToolContact = "緊急聯絡"; 
        public static string kBdScreenToolLed = "手電筒"; 
        public static string kBdScreenToolWhistle = "鳴笛警示"; 
        public static string kBdScreenToolCompare = "比較列表";
        public static string kBdScreenToolActList = "活動列表"; 
        public static string kBdScreenToolStore = "附近加盟店"; 
        public static string kBdScreenToolWebStore = "加盟店登入"; 
        public static string kBdScreenToolWebTrans = "實價登錄";
        public static string kBdScreenLiving = "生活圈搜尋"; 
        public static string kBdScreenLivingQuery = "生活圈搜尋設定";
        public static string kBdScreenReservation = "預約看屋Box"; 
        public static string kBdScreenCallBack = "業務回電Box";
        public static string kBdScreenSetting = "新售物件推播";
        public static string kBdScreenSuggest = "推薦物件";
        /// <summary>
        /// kBdScreenSetting and kBdScreenSuggest share their texts with kGaScreenSettings and
        /// kGaScreenSuggest. kBdScreenPushSettings, however, is only 推播設定, while
        /// kGaScreenPushSettings adds the 智能推薦 prefix.
        /// </summary>
        public static string kBdScreenPushSettings = "推播設定";

        /// <summary>
        /// GA
        /// 團隊敲定畫面統一命名
        /// </summary>
        public static string kGaScreenHome = "App首頁"; // 原本沒有
        public static string kGaScreenSaleByLocal = "地圖搜尋"; // 原名 => 首頁 - 地圖搜尋 
        public static string kGaScreenSaleByRegion = "區域搜尋"; // 原名 => 首頁 - 區域搜尋
        public static string kGaScreenPriceByLocal = "所在地行情"; // 原名 => 地圖搜尋 - 所在地行情 -
        public static string kGaScreenPriceByRegion = "區域行情"; // 原名 => 區域搜尋 - 地圖搜尋 - 區域行情 
        public static string kGaScreenQuery = "條件搜尋"; // 原名 => 條件搜尋 - 區域搜尋 - 所在地行情 - 區域行情 
        public static string kGaScreenKeyword = "關鍵字搜尋"; // 原名 => 首頁 - 關鍵字搜尋 
        public static string kGaScreenFavorite = "我的最愛"; // 原名 => 首頁 - 我的最愛  
        public static string kGaScreenHistory = "瀏覽紀錄"; // 原名 => 首頁 - 瀏覽紀錄
        public static string kGaScreenLoansCalc = "房貸試算"; // 原名 => 首頁 - 房貸試算
        public static string kGaScreenIntelligentPush = "智能推薦"; // 原名 => 首頁 - 智能推薦
        public static string kGaScreenTool = "看屋小工具"; // 原名 => 首頁 - 看屋小工具 
        public static string kGaScreenNewMessage = "最新訊息"; // 原名 => 首頁 - 最新訊息
        public static string kGaScreenSaleByLiving = "生活圈搜尋"; // 原名 => 地圖搜尋 - 生活圈搜尋    

        /// <summary>
        /// These detail labels put the parent screen first and the detail second, joined by a
        /// spaced hyphen, as in 即時新聞 - 文章內容. Splitting on " - " yields the parent name first for
        /// all three.
        /// </summary>
        public static string kGaScreenNewsArtDetail = "即時新聞 - 文章內容"; // 原名 => 智能推薦 - 即時新聞文章 
        public static string kGaScreenActivityDetail = "活動訊息 - 詳細"; // 原名 => 智能推薦 - 即時新聞文章 
        public static string kGaScreenActListDetail = "活動列表 - 詳細"; // 原名 => 即時新聞詳細 
        public static string kGaScreenSettings = "新售物件推播"; // 原名 => 智能推薦 - 新售物件推播 
        public static string kGaScreenSuggest = "推薦物件"; // 原名 => 智能推薦 - 推薦物件 
        public static string kGaScreenPushSettings = "智能推薦 - 推播設定"; // 智能推薦 - 推播設定 
        public static string kGaScreenNewsArticle = "即時新聞 - 文章"; // 原名 => 即時新聞 - 此版本未包含此功能
        public static string kGaScreenNewsMatch = "即時新聞 - 配對"; // 即時新聞 - 此版本未包含此功能
        public static string kGaScreenActivity = "活動訊息"; // 原名 => 智能推薦 - 即時新聞配對 
        /// <summary>
        /// This label shares the 推播設定 part with kGaScreenPushSettings and differs only in its
        /// prefix, so the full text is needed to tell the two apart.
        /// </summary>
        public static string kGaScreenPushSettingsByNews = "最新訊息 - 推播設定"; // 最新訊息 - 推播設定 
        
        /// <summary>
        /// tool group
        /// </summary>
        public static string kGaScreenToolLeveler = "水平儀";
        /// <summary>
        /// The nine tool labels, from kGaScreenToolLeveler to kGaScreenToolStore, hold the same
        /// texts as the matching kBdScreenTool fields.
        /// </summary>
        public static string kGaScreenToolCalendar = "黃曆運勢";
        public static string kGaScreenToolCompass = "開運羅盤";
        public static string kGaScreenToolContact = "緊急聯絡";
        public static string kGaScreenToolLed = "手電筒";
        public static string kGaScreenToolWhistle = "鳴笛警示";
        public static string kGaScreenToolCompare = "比較列表"; // 原名 => 看屋小工具 - 比較列表 
        public static string kGaScreenToolActList = "活動列表"; // 原名 => 看屋小工具 - 活動列表 
        public static string kGaScreenToolStore = "附近加盟店"; // 看屋小工具 - 附近加盟店 

        /// <summary>
        /// All eight list labels start with 列表 - and name the source screen second, the reverse of
        /// the detail labels above. For example, the map search list is 列表 - 地圖搜尋.
        /// </summary>
        public static string kGaScreenList_SaleLocal = "列表 - 地圖搜尋"; // 地圖搜尋 - 列表
        public static string kGaScreenList_SaleRegion = "列表 - 區域搜尋"; // 區域搜尋列表
        public static string kGaScreenList_PriceLocal = "列表 - 所在地行情"; // 所在地行情列表 
        public static string kGaScreenList_PriceRegion = "列表 - 區域行情"; // 區域行情列表 
        public static string kGaScreenList_SaleLiving = "列表 - 生活圈搜尋"; // 生活圈搜尋列表 
        public static string kGaScreenList_Keyword = "列表 - 關鍵字"; // 關鍵字搜尋列表
        public static string kGaScreenList_Settings = "列表 - 新售物件推播"; // 新售物件推播列表 
        public static string kGaScreenList_Suggest = "列表 - 推薦物件"; // 推薦物件列表
        public static string kGaScreenHouseDetail = "房屋物件詳細";
        public static string kGaScreenTeach = "使用教學";

        //--------------
        //
        // Event
        //
        //--------------

        // Event Category
        public static string kGaEventCategoryHouseSale = "查詢物件 - 買屋";
        /// <summary>
        /// Every house-query category starts with 查詢物件, followed either directly by " - " or by a
        /// bracketed qualifier such as (學區), and then the kind of search. The remaining categories
        /// are standalone action names.
        /// </summary>
        public static string kGaEventCategoryHouseRent = "查詢物件 - 租屋";
        public static string kGaEventCategoryHouseTrans = "查詢物件 - 成交行情";
        public static string kGaEventCategoryHouseUrgentSale = "查詢物件 - 急售" ;
        public static string kGaEventCategoryHouseUrgentDiscount = "查詢物件 - 急殺";
        public static string kGaEventCategoryHouseKeyword = "查詢物件 - 關鍵字";
        public static string kGaEventCategoryHouseSettings = "查詢物件 - 新售物件推播";
        public static string kGaEventCategorySchoolSale = "查詢物件(學區) - 買屋";
        public static string kGaEventCategorySchoolRent = "查詢物件(學區) - 租屋";
        public static string kGaEventCategoryMrtSale = "查詢物件(捷運) - 買屋";
        public static string kGaEventCategoryMrtRent = "查詢物件(捷運) - 租屋";
        public static string kGaEventCategoryHsrSale = "查詢物件(高鐵) - 買屋";
        public static string kGaEventCategoryHsrRent = "查詢物件(高鐵) - 租屋";
        public static string kGaEventCategoryLivingSale = "查詢物件(生活圈) - 買屋";
        public static string kGaEventCategoryLivingRent = "查詢物件(生活圈) - 租屋";
        public static string kGaEventCategoryCallTelNumber = "撥號聯絡";
        public static string kGaEventCategoryReservation = "預約看屋";
        public static string kGaEventCategoryEmail = "發送eMail";
        public static string kGaEventCategoryVR = "VR互動看屋";
        public static string kGaEventCategoryLine = "Line分享";
        /// <summary>
        /// The three reservation categories share all their text except the final word, 送出, 成功 or
        /// 失敗. A prefix test on the shared part would match all three together.
        /// </summary>
        public static string kGaEventCategoryReservation_01 = "預約看屋v225+-送出";
        public static string kGaEventCategoryReservation_02 = "預約看屋v225+-成功";
        public static string kGaEventCategoryReservation_03 = "預約看屋v225+-失敗";
        public static string kGaEventCategoryShareTo = "分享至";
        public static string kGaEventCategoryCompareAdd = "比較列表 - 加入";
        public static string kGaEventCategoryCompareDelete = "比較列表 - 移除";
        public static string kGaEventCategoryFavoriteAdd = "我的最愛 - 加入";
        public static string kGaEventCategoryFavoriteDelete = "我的最愛 - 移除";
        public static string kGaEventCategoryTransformMapStreet = "轉換地圖/街景";
        public static string kGaEventCategoryLoansCalcStart = "房貸試算 - 試算" ;
        public static string kGaEventCategorySettingsSend = "新售物件推播 - 送出";
        public static string kGaEventCategoryJumpToStore = "加盟店登入";
        public static string kGaEventCategoryJumpToTrans = "實價登錄";
        public static string kGaEventCategoryPush = "推播";

        // Event Action
        public static string kGaEventActionBP = "按鈕點擊";
        public static string kGaEventActionNotificationOpened = "開啟通知"; // 推播用法

        // Event Label
        public static string kGaEventLabelUrgentD = "急殺";
        /// <summary>
        /// There are eleven labels. kGaEventLabelUrgentD and kGaEventLabelUrgentS hold the same
        /// words as the 急殺 and 急售 endings of the urgent categories above, and kGaEventLabelFavorite
        /// equals kBdScreenFavorite.
        /// </summary>
        public static string kGaEventLabelUrgentS = "急售";
        public static string kGaEventLabelSale = "買屋";
        public static string kGaEventLabelRent = "租屋";
        public static string kGaEventLabelPublic = "最新公告";
        public static string kGaEventLabelArticle = "即時新聞";
        public static string kGaEventLabelFavorite = "我的最愛";
        public static string kGaEventLabelSearch = "新售物件";
        public static string kGaEventLabelUserQueryArea = "推薦物件";
        public static string kGaEventLabelActivity = "活動訊息";
        public static string kGaEventLabelNewMessage = "最新訊息";

        /// <summary>
        /// This holds the four-letter text None, a non-null string. It is not C# null or an empty
        /// string, so a null or empty check will not treat it as missing.
        /// </summary>
        public static string kGaEvent_L_01 = "None";
    }
}
