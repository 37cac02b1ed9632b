/*
 * Runs ASRequestManager's requests against TestServer and checks each result through the
 * MessagingCenter message the request posts. MessageInbox subscribes to a message as a task before
 * the request is sent, waits on that task, and unsubscribes on Dispose. Houses wraps this for the
 * N_GET_HOUSES_OK list. The manager from Instance() is shared, so the constructor resets its
 * condition, and tests that store per-user data on the server use a fresh Guid. Several tests then
 * read state the manager kept after the message, such as the shop list, the streets and the menu
 * badges.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Json;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace ixnefen.Tests
{
    /// <summary>Receives what ASRequestManager sends; Dispose unsubscribes.</summary>
    sealed class MessageInbox : IDisposable
    {
        /// <summary>
        /// Each inbox has its own key object, so Unsubscribe removes only this inbox's handlers and
        /// two inboxes on one message don't clash.
        /// </summary>
        readonly object subscriber = new object();
        /// <summary>
        /// Holds one undo action per On call; Dispose runs them all.
        /// </summary>
        readonly List<Action> offs = new List<Action>();

        public Task<T> On<T>(string message)
        {
            // RunContinuationsAsynchronously keeps code waiting on the task off the thread that
            // posts the message. TrySetResult keeps the first arguments and ignores any later
            // repeat.
            TaskCompletionSource<T> tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            MessagingCenter.Subscribe<ASRequestManager, T>(subscriber, message, (s, a) => tcs.TrySetResult(a));
            offs.Add(() => MessagingCenter.Unsubscribe<ASRequestManager, T>(subscriber, message));
            return tcs.Task;
        }

        public Task<bool> On(string message)
        {
            // For messages posted with no arguments, the task just completes with true.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            MessagingCenter.Subscribe<ASRequestManager>(subscriber, message, s => tcs.TrySetResult(true));
            offs.Add(() => MessagingCenter.Unsubscribe<ASRequestManager>(subscriber, message));
            return tcs.Task;
        }

        public static T Wait<T>(Task<T> task)
        {
            // Blocks up to 10 seconds and fails the test on timeout; otherwise it returns what the
            // message carried.
            Assert.True(task.Wait(TimeSpan.FromSeconds(10)), "no message within 10 s");
            return task.Result;
        }

        public void Dispose()
        {
            offs.ForEach(off => off());
        }
    }

    /// <summary>One test per job: ASRequestManager against the stand-in server, down to the message it sends.</summary>
    public class ServerRequestTests
    {
        /// <summary>
        /// Daan and DaanLon are the latitude and longitude strings the location tests search
        /// around.
        /// </summary>
        const string Daan = "25.0268", DaanLon = "121.5434";
        readonly ASRequestManager rm = ASRequestManager.Instance();

        public ServerRequestTests()
        {
            // EnsureStarted runs for each test, and the fresh ASCondition keeps filters set by an
            // earlier test out of these requests.
            TestServer.EnsureStarted();
            rm.mCondition = new ASCondition();
        }

        static string Ids(IEnumerable<ASHb> list)
        {
            // Comma-joined uids, so order and count are checked in one comparison.
            return string.Join(",", list.Select(h => h.uid));
        }

        static List<ASCheckboxData> Checks(string on)
        {
            // Every title given is checked. An empty string still gives one box, with an empty
            // title.
            return on.Split(',').Select(t => new ASCheckboxData { title = t, isOn = true }).ToList();
        }

        List<ASHb> Houses(Action send)
        {
            // Subscribes before send runs, then returns a new list built from the one the
            // N_GET_HOUSES_OK message carried.
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<List<ASHb>> ok = inbox.On<List<ASHb>>(Consts.N_GET_HOUSES_OK);
                send();
                return MessageInbox.Wait(ok).ToList();
            }
        }

        // Within 2500 m nearest first (S004,S002,S003,S001,S005,S009), four a page.
        [Fact]
        public void SearchByLocationGivesThePageAskedForWithPagingAndTheTag()
        {
            // Trace: six matches at four a page leave S005 and S009, the fifth and sixth nearest,
            // for page 2. The last house carries totalPage 2, page 2 and totalCount 6.
            rm.mCondition.latitude = Daan;
            rm.mCondition.longitude = DaanLon;
            rm.mCondition.limit = "4";
            rm.mCondition.page = "2";
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<List<ASHb>> ok = inbox.On<List<ASHb>>(Consts.N_GET_HOUSES_OK);
                // The tag passed to DoHbHouseRequest, 7, comes back in its own message.
                Task<int> tag = inbox.On<int>(Consts.N_GET_HOUSES_REQUEST_TAG);
                rm.DoHbHouseRequest(7);
                List<ASHb> page = MessageInbox.Wait(ok).ToList();

                Assert.Equal("S005,S009", Ids(page));
                ASHbHouse last = (ASHbHouse)page.Last();
                Assert.Equal(new[] { 2, 2, 6 }, new[] { last.totalPage, last.page, last.totalCount });
                Assert.Equal(7, MessageInbox.Wait(tag));
            }
        }

        // The region price list: the street narrows it; ASTransaction reads each.
        [Theory]
        [InlineData("", "不拘", "T001,T002,T003")]
        [InlineData("敦化南路", "不拘", "T002")]
        public void PricesByRegionGiveTheTransactionsOfTheRegion(string street, string dateEnd, string expected)
        {
            // With no street, the region's three transactions come back; naming 敦化南路 leaves only
            // T002. The date end 不拘 is passed as it is.
            rm.mCondition = new ASCondition(Consts.COND_BY_REGION, "price") { region = "大安區", street = street, transactionDateStart = "114/1", transactionDateEnd = dateEnd };

            List<ASHb> list = Houses(() => rm.DoHbHouseRequest(0, true));

            Assert.Equal(expected, Ids(list));
            Assert.All(list, t => Assert.Contains("大安區", t.address));
            // Prices arrive with their 萬元 suffix, the text the OrderBy keys strip before
            // comparing.
            Assert.EndsWith("萬元", ((ASTransaction)list[0]).price);
        }

        [Fact]
        public void PricesByLocationGiveTheTransactedObjectsOfTheCheckedTypes()
        {
            // Only 無電梯公寓 is checked, and the single match reads back with building type 公寓, so the
            // checked title and the parsed type differ.
            rm.mCondition = new ASCondition(Consts.COND_BY_LOCATION, "price") { latitude = Daan, longitude = DaanLon, typeDataArray = Checks("無電梯公寓") };

            List<ASHb> list = Houses(() => rm.DoTransactedRequest(3));

            ASTransaction t = Assert.IsType<ASTransaction>(Assert.Single(list));
            Assert.Equal(new[] { "T002", "公寓", "1705萬元", "114/6" }, new[] { t.uid, t.buildingType, t.price, t.updateTime });
        }

        // Sale then rent together: the rent query keeps the single region too.
        [Fact]
        public void SaleAndRentOfOneRegionComeTogether()
        {
            rm.mCondition = new ASCondition(Consts.COND_BY_REGION) { region = "大安區", regionDataArray = Checks("信義區") };

            // Sale results S001 to S004 come first, then rent R021 and R022, all in one
            // N_GET_HOUSES_OK message.
            List<ASHb> list = Houses(() => rm.DoHbHouseRequestAll(0, true));

            Assert.Equal("S001,S002,S003,S004,R021,R022", Ids(list));
        }

        [Fact]
        public void HousesByIdsComeInTheOrderAsked()
        {
            // S999 has no match and is dropped without an error message. The rest keep the order
            // asked for, and the rent listing's price is read into totalPrice.
            List<ASHb> list = Houses(() => rm.DoHbHouseRequest(new[] { "R021", "S003", "S999" }));

            Assert.Equal("R021,S003", Ids(list));
            Assert.Equal("1.2萬元", ((ASHbHouse)list[0]).totalPrice);
        }

        [Fact]
        public void HouseDetailReadsTheHouseUnderParameter1()
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<ASHbHouse> ok = inbox.On<ASHbHouse>(Consts.N_GET_OBJECTS_BY_ID);
                rm.DoGetHouseDetailRequest("S002");
                ASHbHouse house = MessageInbox.Wait(ok);

                // The thumbnail is expected as an absolute URL under the server's /media/, and the
                // store is read along with the house.
                Assert.Equal(new[] { "陽明敦化", "2006萬元", "1921萬元", "4.24", "安居不動產大安店" }, new[] { house.name, house.prePrice, house.totalPrice, house.discount, house.store.name });
                Assert.StartsWith(TestServer.Address + "/media/", house.thumbnail);
                Assert.Equal(2, house.pictures.Count);
            }
        }

        [Theory]
        [InlineData("", "ST01,ST02,ST05,ST03,ST04")]
        [InlineData("2", "ST02,ST04")]
        public void StoresByLocationComeNearestFirst(string activity, string expected)
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<List<ASHb>> ok = inbox.On<List<ASHb>>(Consts.N_GET_HB_STORE);
                // An empty activity returns all five stores, and activity 2 keeps ST02 and ST04.
                // GetShopList then gives the same list, so the manager keeps what it posted.
                rm.DoGetHbStoreRequest(25.0268, 121.5434, activity);

                Assert.Equal(expected, Ids(MessageInbox.Wait(ok)));
                Assert.Equal(expected, Ids(rm.GetShopList()));
            }
        }

        [Fact]
        public void LivingAreasOfARegionNarrowTheSearch()
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<List<ASLivingArea>> ok = inbox.On<List<ASLivingArea>>(Consts.N_GET_LIVING_AREA);
                rm.DoGetLivingAreaRequest("台北市", "大安區");
                List<ASLivingArea> areas = MessageInbox.Wait(ok);

                Assert.Equal("A01 大安森林公園,A02 東區商圈", string.Join(",", areas.Select(a => a.num + " " + a.name)));
            }
        }

        [Fact]
        public void RegionsComeWithTheirStreets()
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<bool> ok = inbox.On(Consts.N_GET_REGIONS);
                rm.DoGetRegionsRequest("新北市");
                MessageInbox.Wait(ok);

                // The streets are read after N_GET_REGIONS, from what the manager kept for each
                // region of 新北市.
                Assert.Equal(new[] { "文化路", "中山路", "縣民大道" }, rm.GetStreetsBy("板橋區"));
            }
        }

        [Fact]
        public void NotificationListKeepsTheDaysAskedAndTheDetailHasItsText()
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<List<ASNotification>> list = inbox.On<List<ASNotification>>(Consts.N_GET_NOTIFY_OBJECT);
                Task<ASNotification> detail = inbox.On<ASNotification>(Consts.N_GET_NOTIFY_DETAIL);
                // Both requests go out before either wait, and each message has its own task, so
                // the replies may arrive in either order.
                rm.DoMsgListRequest("GetNotifyObjects", "device-1");
                rm.DoMsgDetailRequest("GetNotifyObjectDetail", "N002");

                Assert.Equal("N001,N002,N003", string.Join(",", MessageInbox.Wait(list).Select(n => n.notifyID)));
                ASNotification n2 = MessageInbox.Wait(detail);
                Assert.Equal(new[] { "S005", "search", "信義區有新物件上架。" }, new[] { n2.objectID, n2.type, n2.content });
                // The date is checked against today minus ten days in yyyy/MM/dd with the
                // invariant culture, so the expected value follows the day the test runs.
                Assert.Equal(DateTime.Today.AddDays(-10).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), n2.date);
            }
        }

        [Theory]
        [InlineData("S002", true)]
        [InlineData("S001", false)]
        public void VrLinkIsGivenForAHouseWithVr(string id, bool hasVr)
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<Dictionary<string, string>> ok = inbox.On<Dictionary<string, string>>(Consts.N_GET_VR_LINK_OK);
                rm.DoGetVrLinkRequest(id);
                Dictionary<string, string> link = MessageInbox.Wait(ok);

                // uid always comes back; url is present and points at /media/vr/<id>.html only for
                // a house with VR.
                Assert.Equal(id, link["uid"]);
                Assert.Equal(hasVr, link.ContainsKey("url") && link["url"] == TestServer.Address + "/media/vr/" + id + ".html");
            }
        }

        [Fact]
        public void ActivitiesComeWithTheirMediaUrls()
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<List<ASActivity>> ok = inbox.On<List<ASActivity>>(Consts.N_GET_ACTIVIES_OK);
                rm.DoGetActivitiesRequest();
                List<ASActivity> list = MessageInbox.Wait(ok);

                Assert.Equal("1,2", string.Join(",", list.Select(a => a.activityId)));
                // Media paths come back as absolute URLs under the server address.
                Assert.Equal(TestServer.Address + "/media/activities/1-thumb.jpg", list[0].thumb_url);
            }
        }

        [Fact]
        public void CheckingSettingsSetsThemAndTheQueryAreaWhenTheServerHasNone()
        {
            // A fresh uid means the server holds no settings for this user, which is the case
            // under test.
            string uid = Guid.NewGuid().ToString();
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<JsonValue> got = inbox.On<JsonValue>(Consts.N_GET_SEARCH_SETTINGS_OK);
                Task<bool> set = inbox.On(Consts.N_SET_SEARCH_SETTINGS_OK), area = inbox.On(Consts.N_SET_USER_QUERY_OK);
                // The call first gets the settings and posts an empty output. It then sets the
                // given settings and the query area, posting both OK messages.
                rm.CheckIsGetSettingsRequest(uid, "android", new ASSettings { region = "信義區", priceEnd = "2000" });

                Assert.Equal(0, MessageInbox.Wait(got)["output"].Count);
                MessageInbox.Wait(set);
                MessageInbox.Wait(area);
            }
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<JsonValue> got = inbox.On<JsonValue>(Consts.N_GET_SEARCH_SETTINGS_OK);
                rm.DoGetSettingsRequest(uid, "android");
                JsonValue output = MessageInbox.Wait(got)["output"];

                // Reading back shows that region is stored as given and that priceEnd is stored
                // under max_price.
                Assert.Equal(new[] { "信義區", "2000" }, new[] { (string)output["region"], (string)output["max_price"] });
            }
        }

        [Fact]
        public void SubscriptionIsKeptAndItsUnreadCountsMakeTheMenuBadge()
        {
            string uid = Guid.NewGuid().ToString();
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<bool> set = inbox.On(Consts.N_SET_NOTIFICATION_SUBSCRIBED_OK), menu = inbox.On(Consts.N_MENU_NOTIFY_DATA_SET_CHANGED);
                Task<JsonValue> got = inbox.On<JsonValue>(Consts.N_GET_NOTIFICATION_SUBSCRIBED_OK);
                // Search is subscribed and suggest is not.
                rm.DoSetNotificationSubscribedRequest(uid, "android", true, false);
                MessageInbox.Wait(set);
                rm.DoGetNotificationSubscribedRequest(uid, "android");
                JsonValue output = MessageInbox.Wait(got)["output"];
                // The menu change is awaited so the badges are read only after the get request has
                // set them. Search is 4, suggest is 0, and index 8 is their sum.
                MessageInbox.Wait(menu);

                Assert.Equal(new[] { "1", "0" }, new[] { (string)output["subscribed_search"], (string)output["subscribed_suggest"] });
                Assert.Equal(new[] { 4, 0, 4 }, new[] { rm.GetMenuSearchBadge(), rm.GetMenuSuggestBadge(), rm.GetMenuBadge(8) });
            }
        }

        // The local badge is zeroed for search or suggest only; the server clears what it was told.
        [Theory]
        [InlineData("search", 0, 6, 0, 6)]
        [InlineData("suggest", 4, 0, 4, 0)]
        [InlineData("all", 4, 6, 0, 0)]
        public void CleanUnreadClearsTheTargetsCounts(string target, int localSearch, int localSuggest, int serverSearch, int serverSuggest)
        {
            string uid = Guid.NewGuid().ToString();
            // A fresh user is loaded first, so the badges start at the server's counts, 4 and 6 as
            // the all row shows, before the clean.
            Subscription(uid);
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<bool> ok = inbox.On(Consts.N_CLEAN_SUBSCRIBE_UNREAD_OK), menu = inbox.On(Consts.N_MENU_NOTIFY_DATA_SET_CHANGED);
                rm.DoCleanSubscribeUnreadRequest(uid, "android", target);
                MessageInbox.Wait(ok);
                MessageInbox.Wait(menu);
            }
            // These are the local badges right after the clean; index 8 is their sum.
            Assert.Equal(new[] { localSearch, localSuggest, localSearch + localSuggest }, new[] { rm.GetMenuSearchBadge(), rm.GetMenuSuggestBadge(), rm.GetMenuBadge(8) });
            // Reloading from the server shows what it cleared: for all, both counts drop to 0,
            // although the local badges kept 4 and 6.
            Subscription(uid);
            Assert.Equal(new[] { serverSearch, serverSuggest }, new[] { rm.GetMenuSearchBadge(), rm.GetMenuSuggestBadge() });
        }

        /// <summary>
        /// Loads the subscription of uid and waits for the menu change, so the badges hold the
        /// server's counts when this returns.
        /// </summary>
        void Subscription(string uid)
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<bool> menu = inbox.On(Consts.N_MENU_NOTIFY_DATA_SET_CHANGED);
                rm.DoGetNotificationSubscribedRequest(uid, "android");
                MessageInbox.Wait(menu);
            }
        }

        [Fact]
        public void StoreVersionComesFromBothStores()
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<string> play = inbox.On<string>(Consts.N_GET_GREATE_HOME_VERSION_FROM_GOOGLE_PLAY_STORE_OK);
                Task<string> apple = inbox.On<string>(Consts.N_GET_GREATE_HOME_VERSION_FROM_APP_STORE_OK);
                rm.DoGetIxneFenVersionFromGooglePlayStore("com.ixnefen.droid");
                rm.DoGetIxneFenVersionFromAppStore();

                Assert.Equal("1.0.0", MessageInbox.Wait(play));
                Assert.Equal("1.0.0", MessageInbox.Wait(apple));
            }
        }

        [Fact]
        public void RecommendationsLeadToTheHousesById()
        {
            ASCondition c = new ASCondition(Consts.COND_BY_REGION) { regionDataArray = Checks("大安區"), priceEnd = "3000" };
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<string> ok = inbox.On<string>(Consts.N_GET_SUGGEST_OBJS_OK);
                Task<List<ASHb>> houses = inbox.On<List<ASHb>>(Consts.N_GET_HOUSES_OK);
                // The suggestion request posts N_GET_SUGGEST_OBJS_OK and also the suggested houses
                // on N_GET_HOUSES_OK; here these are S001 and S002 for 大安區 up to 3000.
                rm.DoGetSuggestObjsRequest(c);

                MessageInbox.Wait(ok);
                Assert.Equal("S001,S002", Ids(MessageInbox.Wait(houses)));
            }
        }

        [Fact]
        public void HtmlListShowsTheHousesAsked()
        {
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<string> ok = inbox.On<string>(Consts.N_GET_HTML_STRING);
                rm.DoHTMLStringRequest(new List<string> { "S001", "R021" });
                string html = MessageInbox.Wait(ok);

                Assert.Contains("晴光復興", html);
                Assert.Contains("春天復興出租", html);
                // The HTML carries each house's name and a detail link under the server address,
                // with the house id as sn.
                Assert.Contains(TestServer.Address + "/detail/app.aspx?sn=R021", html);
            }
        }

        [Fact]
        public void AppointmentIsAnsweredAndLogged()
        {
            // A fresh device id picks out this test's entry among the appointments the server has
            // logged.
            string device = Guid.NewGuid().ToString();
            using (MessageInbox inbox = new MessageInbox())
            {
                Task<string> ok = inbox.On<string>(Consts.N_APPOINTMENT);
                rm.DoAppointmentRequest("王小明", "先生", "0912345678", device, "S001");

                Assert.StartsWith("預約成功", MessageInbox.Wait(ok));
            }
            Dictionary<string, string> logged = TestServer.Server.Appointments.Single(a => a["deviceID"] == device);
            // The server's log records the posted house id as objno and the phone number as
            // reply_tel.
            Assert.Equal(new[] { "S001", "0912345678" }, new[] { logged["objno"], logged["reply_tel"] });
        }
    }
}
