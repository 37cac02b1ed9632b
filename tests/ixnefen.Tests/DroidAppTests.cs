/*
 * Drives the Android app end to end: each test starts a DroidSession, sends it runner input lines
 * such as "tap id", "item list index", "back", "push …" or "camera lat lng zoom", and asserts on
 * the text screen printed back, on the activity at the top of AndroidHost's stack and on state
 * kept in MainApplication, ASRequestManager and shared preferences. Screens are read line by line:
 * Rows finds a list's header line and takes its printed row count, and Field pulls one quoted
 * value out of a row by view id. Every runner call goes through Checked, so any input the runner
 * reports with a "! " line fails the test at once.
 */
extern alias droidrunner;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Views;
using droidrunner::ixnefen.DroidRunner;
using ixnefen.Droid;
using Newtonsoft.Json;
using Xunit;

namespace ixnefen.Tests
{
    /// <summary>
    /// The Android app's jobs, run as a user would through the runner (stubs/DroidRunner) on the
    /// stand-in Android, against the stand-in server.
    /// </summary>
    public class DroidAppTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// session, ended in Dispose.
        /// </summary>
        readonly DroidSession session = new DroidSession();

        public DroidAppTests()
        {
            TestServer.EnsureStarted();
        }

        public void Dispose()
        {
            session.Dispose();
            TestServer.EnsureStarted();
        }

        string Start(string resourcesDir = null, double? latitude = null, double? longitude = null)
        {
            // Every test but the permission one starts through here with GrantAll set; the
            // resource folder and coordinates are passed as null unless a test gives them.
            return Checked(session.Start(new DroidOptions { GrantAll = true, ResourcesDir = resourcesDir, Latitude = latitude, Longitude = longitude }));
        }

        /// <summary>Runs one input line; an input that the runner could not do fails the test.</summary>
        string Run(string line)
        {
            return Checked(session.Run(line));
        }

        static string Checked(string screen)
        {
            // Each line of the screen is checked, so a "! " anywhere in the printout fails the
            // test, not only on the first line.
            Assert.DoesNotContain(screen.Split('\n'), l => l.StartsWith("! "));
            return screen;
        }

        static MainApplication App { get { return (MainApplication)AndroidHost.App; } }

        /// <summary>The printed rows of the list with that id.</summary>
        static List<string> Rows(string screen, string listId)
        {
            // The header is the first line containing "[id] ListView"; with "[listView] ListView
            // (3 rows)" the count is 3 and the three lines after the header are returned as the
            // rows.
            string[] lines = screen.Split('\n');
            int at = Array.FindIndex(lines, l => l.Contains("[" + listId + "] ListView"));
            Assert.True(at >= 0, listId + " is not on the screen:\n" + screen);
            int count = int.Parse(Regex.Match(lines[at], @"\((\d+) rows\)").Groups[1].Value);
            return lines.Skip(at + 1).Take(count).ToList();
        }

        static string Field(string row, string id)
        {
            // Looks for `[id] "value"` in the row; when the id is absent the failed match gives an
            // empty string, not null.
            return Regex.Match(row, @"\[" + id + @"\] ""([^""]*)""").Groups[1].Value;
        }

        static double RowPrice(string row)
        {
            return Price(Field(row, "item_house_price"));
        }

        [Fact]
        public void StartShowsTheRegionSaleListFromTheServerAndTheMenuWithItsBadge()
        {
            string screen = Start();

            Assert.IsType<ASHouseListActivity>(session.Top);
            Assert.Contains("[txtTitle] TextView \"區域搜尋\"", screen);
            List<string> rows = Rows(screen, "listView");
            Assert.NotEmpty(rows);
            Assert.All(rows, row => Assert.StartsWith("台北市", Field(row, "item_house_address")));
            // The number badge beside the title must equal the count of rows printed in the list.
            Assert.Contains("[txtvwNum] TextView \"" + rows.Count + "\"", screen);

            List<string> menu = Rows(Run("tap imgBtnMenu"), "menulistview");
            // The menu order fixed here is the index order that OnMenuItemClick and "item
            // menulistview n" use in the other tests: 0 is 區域搜尋, 8 is 智能推薦, 10 is 看屋小工具.
            Assert.Equal(new[] { "區域搜尋", "租屋搜尋", "區域行情", "關鍵字搜尋", "我的最愛", "即時新聞", "瀏覽紀錄", "房貸試算", "智能推薦", "活動訊息", "看屋小工具" },
                menu.Select(row => Field(row, "item_outmenu_title_textview")));
            // Badge 8 is read from ASRequestManager after start; it must be above zero and show
            // the same number in row 8, while row 7 must carry no badge view at all.
            int badge = ASRequestManager.Instance().GetMenuBadge(8);
            Assert.True(badge > 0, "the server's unread counts reach the badge");
            Assert.Equal(badge.ToString(), Field(menu[8], "item_outmenu_badge_textview"));
            Assert.DoesNotContain("item_outmenu_badge_view", menu[7]);
        }

        [Fact]
        public void EachMenuItemOpensItsPageWithItsExtrasAndFlagsAndEachPageHasTheMenu()
        {
            Start();
            // pages[i] and nowPages[i] line up with menu index i; entries 0 to 2 share
            // ASHouseListActivity, and only now_page tells 區域行情 (kBdScreenTransList) apart from
            // the two list searches.
            Type[] pages = { typeof(ASHouseListActivity), typeof(ASHouseListActivity), typeof(ASHouseListActivity), typeof(ASKeyWordActivity), typeof(ASFavorListActivity),
                typeof(ASMessageActivity), typeof(ASHistoryActivity), typeof(ASLoansCalcActivity), typeof(ASPushActivity), typeof(ASActListActivity), typeof(ASToolActivity) };
            string[] nowPages = { Consts.kBdScreenHouseList, Consts.kBdScreenHouseList, Consts.kBdScreenTransList, Consts.kBdScreenKeyword, Consts.kBdScreenFavorite,
                Consts.kBdScreenNews, Consts.kBdScreenHistory, Consts.kBdScreenLoan, Consts.kBdScreenIntelligentPush, Consts.kBdScreenActivity, Consts.kBdScreenTool };
            // From 我的最愛 back to 區域搜尋, then each page from the menu of the page before it.
            foreach (int index in new[] { 4, 0, 1, 2, 3, 5, 6, 7, 8, 9, 10 })
            {
                Run("tap imgBtnMenu");
                string screen = Run("item menulistview " + index);
                if (index == 2)
                {
                    // 區域行情 asks for its condition first.
                    Assert.IsType<ASQueryActivity>(session.Top);
                    // Backing out of the query page leaves the list page beneath it, which the
                    // rest of the loop body checks.
                    Run("back");
                }
                // The first activity in the stack that is not finishing is taken as the page just
                // opened; the ClearTask flag asserted next is what marks the pages before it as
                // finishing.
                Activity page = AndroidHost.Stack.First(a => !a.IsFinishing);
                Assert.IsType(pages[index], page);
                Assert.Equal(ActivityFlags.ClearTask | ActivityFlags.NewTask | ActivityFlags.NoAnimation, page.Intent.Flags);
                Assert.Equal(nowPages[index], page.Intent.GetStringExtra("now_page"));
                // The application's page index must follow the menu index chosen, e.g. 9 after
                // 活動訊息.
                Assert.Equal(index, App.CurPageIndex);
                if (index == 0)
                {
                    // Only the sale search is expected to have rows on arrival, so only index 0
                    // checks the list.
                    Assert.NotEmpty(Rows(screen, "listView"));
                }
            }
        }

        [Fact]
        public void MenuBadgeShowsItsSizeRangeAndCapsAt999()
        {
            Start();
            Run("tap imgBtnMenu");
            // Each tuple is the count set, the image size expected and the text shown: 7 is small,
            // 42 mid, 100 large, and 1200 shows "999+" instead of the number.
            foreach (var (badge, image, text) in new[] { (7, "small", "7"), (42, "mid", "42"), (100, "large", "100"), (1200, "large", "999+") })
            {
                ASRequestManager.Instance().SetMenuBadge(8, badge);
                // SetMenuBadge changes the count without reopening the menu, so "screen" reprints
                // the same menu to read row 8 again.
                string row = Rows(Run("screen"), "menulistview")[8];
                Assert.Contains("[item_outmenu_badge_" + image + "]", row);
                // Exactly one of the three badge images may be present at each size, so a row
                // showing two sizes at once fails.
                Assert.Single(Regex.Matches(row, @"item_outmenu_badge_(small|mid|large)"));
                Assert.Equal(text, Field(row, "item_outmenu_badge_textview"));
            }
            ASRequestManager.Instance().SetMenuBadge(8, 0);
            // A count of zero must remove every badge view and its text from row 8, not just set
            // the text to 0.
            Assert.DoesNotContain("badge", Rows(Run("screen"), "menulistview")[8]);
        }

        [Fact]
        public void HouseListSortsByEachTitleRequestsThePagePickedAndReportsAnEmptyResult()
        {
            string screen = Start();
            Rows(Run("tap btnSortInTop"), "listview_sort");
            // Sort item 2 is 依總價 低-高 and must list prices rising; item 1 must list them falling,
            // as RowPrice reads them back.
            screen = Run("item listview_sort 2");
            Assert.Contains("[btnSortInTop] Button \"依總價 低-高\"", screen);
            List<double> prices = Rows(screen, "listView").Select(RowPrice).ToList();
            Assert.Equal(prices.OrderBy(p => p), prices);
            Run("tap btnSortInTop");
            prices = Rows(Run("item listview_sort 1"), "listView").Select(RowPrice).ToList();
            Assert.Equal(prices.OrderByDescending(p => p), prices);

            List<string> pages = Rows(Run("tap btnPageInTop"), "listview_page");
            // The last row of the page list must read 第 1 頁.
            Assert.Equal("第 1 頁", pages.Last().Trim().Split('"')[1]);
            screen = Run("item listview_page " + (pages.Count - 1));
            // Choosing the last page row must leave mCondition.page equal to the number of page
            // rows, and the sort button must return to 依系統預設.
            Assert.Equal(pages.Count.ToString(), ASRequestManager.Instance().mCondition.page);
            Assert.Contains("[btnSortInTop] Button \"依系統預設\"", screen);

            // No house in the data costs 500萬元 or less.
            Run("tap imgBtnQuery");
            Run("item listview_query 2");
            Run("item listview_option 1");
            // The whole screen is the failure message, so a missing 搜尋到0物件 prints what was shown
            // instead.
            screen = Run("tap btnQuerySubmit");
            Assert.True(screen.Contains("搜尋到0物件"), screen);
            Assert.Empty(Rows(screen, "listView"));
        }

        [Fact]
        public void AFailedSearchEndsTheLoadingState()
        {
            Start();
            Consts.HOST_01 = "http://127.0.0.1:1";
            Run("tap imgBtnQuery");
            string screen = Run("tap btnQuerySubmit");
            Assert.Contains("[txtTitle] TextView \"區域搜尋\"", screen);
            // After the failed request neither the loading text nor any disabled view may remain
            // on the page.
            Assert.DoesNotContain("Loading...", screen);
            Assert.DoesNotContain("(disabled)", screen);
        }

        [Fact]
        public void PricesByRegionAskForTheConditionFirstThenListTheSalesThere()
        {
            Start();
            Run("tap imgBtnMenu");
            string screen = Run("item menulistview 2");
            Assert.IsType<ASQueryActivity>(session.Top);
            // Leaving the query page without a condition lands on the list with no rows.
            screen = Run("back");
            Assert.IsType<ASHouseListActivity>(session.Top);
            Assert.Empty(Rows(screen, "listView"));

            // OnMenuItemClick is called on the app's thread through AndroidHost.Invoke, for 租屋搜尋
            // and then 區域行情, each followed by a "screen" line so the runner prints and Checked
            // inspects the result.
            AndroidHost.Invoke(() => App.OnMenuItemClick(AndroidHost.Top, 1));
            Run("screen");
            AndroidHost.Invoke(() => App.OnMenuItemClick(AndroidHost.Top, 2));
            Run("screen");
            // Query row 1 with option 6 is expected to choose 信義區, as the row and condition
            // asserts below require.
            Run("item listview_query 1");
            Run("item listview_option 6");
            screen = Run("tap btnQuerySubmit");
            Assert.Contains("[txtTitle] TextView \"區域行情\"", screen);
            List<string> rows = Rows(screen, "listView");
            Assert.NotEmpty(rows);
            Assert.All(rows, row => Assert.Contains("信義區", Field(row, "item_trans_address")));
            // The region picked for 區域行情 is stored under "price" and must not change the "sale"
            // condition, which stays at 大安區.
            Assert.Equal("信義區", App.LoadCondition(Consts.COND_BY_REGION, "price").region);
            Assert.Equal("大安區", App.LoadCondition(Consts.COND_BY_REGION, "sale").region);
        }

        [Fact]
        public void MapShowsAMarkerPerHouseGroupsThemOnZoomAndOpensAHouseFromAMarker()
        {
            int houses = Rows(Start(), "listView").Count;
            string screen = Run("tap imgBtnMap");
            Assert.IsType<ASMapActivity>(session.Top);
            // Before any zoom there is one marker line per house in the list just shown.
            Assert.Equal(houses, Regex.Matches(screen, "marker #").Count);

            screen = Run("camera 25.04 121.55 11");
            // Each group marker line ends in ": n" with the count of houses it holds; the pattern
            // captures the marker number and that count.
            MatchCollection groups = Regex.Matches(screen, @"marker #(\d+) ""\d+"" at [^:]*: (\d+)\r?\n");
            Assert.True(groups.Count > 0, screen);
            // Zooming out to level 11 must merge houses, so fewer markers than houses are printed.
            Assert.True(Regex.Matches(screen, "marker #").Count < houses);
            int count = int.Parse(groups[0].Groups[2].Value);
            screen = Run("marker " + groups[0].Groups[1].Value);
            // Tapping a group marker must list exactly as many houses as the marker's count.
            Assert.Equal(count, Rows(screen, "map_house_listview02").Count);

            Run("item map_house_listview02 0");
            Assert.IsType<ASHouseDetailWebActivity>(session.Top);
            string back = Run("back");
            // Back from a detail opened from the map must return to the map, whose list button
            // then returns to the house list.
            Assert.True(session.Top is ASMapActivity, back);
            Run("tap map_query_list_button");
            Assert.IsType<ASHouseListActivity>(session.Top);
        }

        [Fact]
        public void SearchByThePositionQueriesAroundEachFixAndSendsTheQueryArea()
        {
            // The session starts with a position in 信義區, and the list page is opened with no
            // extras, which must give 地圖搜尋 with its first row in 信義區.
            Start(null, 25.0330, 121.5654);
            using (MessageInbox inbox = new MessageInbox())
            {
                // The message is subscribed before the page starts, so one sent while the page
                // loads is not lost; Wait then requires that it came.
                var area = inbox.On(Consts.N_SET_USER_QUERY_OK);
                AndroidHost.Invoke(() => AndroidHost.Top.StartActivity(new Intent(AndroidHost.Top, typeof(ASHouseListActivity))));
                string screen = Run("screen");
                Assert.Contains("[txtTitle] TextView \"地圖搜尋\"", screen);
                Assert.Contains("信義區", Rows(screen, "listView")[0]);
                MessageInbox.Wait(area);
            }
            // The latitude 25.0330 is kept as the string "25.033", without the trailing zero.
            Assert.Equal("25.033", ASRequestManager.Instance().mCondition.latitude);

            // A new position in 新北市 must reload the list so that every address begins with 新北市.
            List<string> rows = Rows(Run("location 25.0130 121.4650"), "listView");
            Assert.All(rows, row => Assert.StartsWith("新北市", Field(row, "item_house_address")));

            Run("tap imgBtnMap");
            Run("camera 25.0330 121.5654 15");
            // Moving the map camera back to the first position leaves mCondition.latitude at
            // "25.033" again.
            Assert.Equal("25.033", ASRequestManager.Instance().mCondition.latitude);
        }

        [Fact]
        public void HouseDetailKeepsHistoryFavouriteAndCompareAndShowsTheHouseChosenThere()
        {
            List<string> rows = Rows(Start(), "listView");
            string screen = Run("item listView 1");
            Assert.IsType<ASHouseDetailWebActivity>(session.Top);
            // Row 1 of the list is entry 1 of mHouseDetailSimilarArray; the web view must load
            // WEB_URL_HOUSE_DETAIL followed by that house's uid, and history must start with it.
            ASHbHouse house = (ASHbHouse)App.mHouseDetailSimilarArray[1];
            Assert.Contains("web: " + Consts.WEB_URL_HOUSE_DETAIL + house.uid, screen);
            Assert.Contains("[txtTitle] TextView \"" + house.name + "\"", screen);
            Assert.Equal(house.uid, App.LoadHistories(App)[0].uid);

            // Tapping the favourite button flips it to 取消最愛 and selected, and back on the list row
            // 1 must show the favourite mark.
            Assert.Contains("[btnFavorite] Button \"取消最愛\" (selected)", Run("tap btnFavorite"));
            Assert.Contains("[item_house_favorite]", Rows(Run("back"), "listView")[1]);

            // Row 0 is added to the compare list first; row 1's compare tap is the one expected to
            // open ASCompareActivity.
            Run("item listView 0");
            Run("tap btnCompare");
            Run("back");
            Run("back");
            Run("item listView 1");
            screen = Run("tap btnCompare");
            Assert.IsType<ASCompareActivity>(session.Top);
            string first = Field(rows[0], "item_house_name");
            // Tapping the first row's name on the compare page must open that house's detail.
            screen = Run("tap " + first);
            Assert.IsType<ASHouseDetailWebActivity>(session.Top);
            Assert.Contains("[txtTitle] TextView \"" + first + "\"", screen);
            // The stored compare list must then hold exactly the two houses added.
            Assert.Equal(2, JsonConvert.DeserializeObject<List<ASHbHouse>>(PreferenceManager.GetDefaultSharedPreferences(App).GetString(Consts.CompareJsonDataKey, null)).Count);
        }

        [Fact]
        public void CompareListSortsDeletesAndWarnsOfASingleHouse()
        {
            List<string> rows = Rows(Start(), "listView");
            List<ASHbHouse> houses = ASRequestManager.Instance().GetHouseList().Cast<ASHbHouse>().Take(4).ToList();
            // Four houses are written straight into the compare preference, then menu 10 is opened
            // and its row 0 leads to the compare page.
            PreferenceManager.GetDefaultSharedPreferences(App).Edit().PutString(Consts.CompareJsonDataKey, JsonConvert.SerializeObject(houses)).Commit();
            AndroidHost.Invoke(() => App.OnMenuItemClick(AndroidHost.Top, 10));
            string screen = Run("item listView 0");
            Assert.IsType<ASCompareActivity>(session.Top);
            // Orders the four names by where each first appears in the screen text, which gives
            // the column order on screen; a name not on screen has IndexOf -1 and sorts first.
            Func<string, List<string>> columns = s => houses.Select(h => h.name).OrderBy(n => s.IndexOf("\"" + n + "\"")).ToList();

            // The sort menu must offer nine options.
            Assert.Equal(9, Rows(Run("tap button_icon"), "listView_sort").Count);
            Func<ASHbHouse, double> price = h => Price(h.totalPrice);
            screen = Run("item listView_sort 1");
            // Option 1 must order the columns by total price, highest first; option 0 must restore
            // the stored order.
            Assert.Equal(houses.Select(price).OrderByDescending(p => p), columns(screen).Select(n => price(houses.First(h => h.name == n))));
            Run("tap button_icon");
            Assert.Equal(houses.Select(h => h.name), columns(Run("item listView_sort 0")));

            Run("tap button_edit");
            Run("tap tag:100");
            Run("tap tag:102");
            screen = Run("tap layout_delete");
            List<ASHbHouse> kept = JsonConvert.DeserializeObject<List<ASHbHouse>>(PreferenceManager.GetDefaultSharedPreferences(App).GetString(Consts.CompareJsonDataKey, null));
            // Tags 100 and 102 must pick houses 0 and 2, since deleting them leaves houses 1 and 3
            // in the stored list, in that order.
            Assert.Equal(new[] { houses[1].uid, houses[3].uid }, kept.Select(h => h.uid));
            Assert.DoesNotContain("\"" + houses[0].name + "\"", screen);

            Run("tap button_edit");
            Run("tap tag:100");
            Run("tap layout_delete");
            Run("back");
            // With a single house left, opening the compare page only gives the toast asking for
            // another house.
            Assert.Contains("toast: 請再加入其他物件進行比較", Run("item listView 0"));
        }

        static double Price(string value)
        {
            // Strips the units so "1280萬元", "35坪" or "12年" parse as plain numbers.
            return double.Parse(value.Replace("萬元", "").Replace("坪", "").Replace("年", ""));
        }

        [Theory]
        [InlineData("article", typeof(ASMessageActivity))]
        [InlineData("favorite", typeof(ASFavorListActivity))]
        [InlineData("search", typeof(ASPushActivity))]
        [InlineData("user_query_area", typeof(ASPushActivity))]
        [InlineData("activity", typeof(ASActListActivity))]
        public void AnOpenedPushOpensThePageOfItsType(string type, Type page)
        {
            Start();
            Run("push opened " + type + " activityid=7 objectId=S002");
            Assert.IsType(page, session.Top);
            // Only search and user_query_area set GoToPushNext, only user_query_area keeps
            // objectId S002, and only activity passes activityid 7 on as the AutoPushUid extra; an
            // absent or empty extra counts as null.
            Assert.Equal(type == "search" || type == "user_query_area", App.GoToPushNext);
            Assert.Equal(type == "user_query_area" ? "S002" : "", App.mHbObjectId);
            Assert.Equal(type == "activity" ? "7" : null, session.Top.Intent.GetStringExtra("AutoPushUid") is string uid && uid != "" ? uid : null);
        }

        [Fact]
        public void APushInTheForegroundShowsItsAlertWhichOpensItsPage()
        {
            Start();
            string screen = Run("push received search 新物件 有符合條件的新物件");
            // The expected dialog text ends in a space after the message, as the runner prints it.
            Assert.Contains("dialog \"新物件\": 有符合條件的新物件 ", screen);
            Assert.Contains("[轉入畫面]", screen);
            Run("dialog 轉入畫面");
            Assert.IsType<ASPushActivity>(session.Top);

            screen = Run("push received public 公告 系統維護");
            // A push of type public offers only 關閉, with no button that opens a page.
            Assert.Contains("[關閉]", screen);
            Assert.DoesNotContain("[轉入畫面]", screen);
        }

        [Theory]
        [InlineData("0.9.9", true)]
        [InlineData("1.0.0", false)]
        public void ANewerStoreVersionShowsTheVersionDialog(string installed, bool shown)
        {
            // The resources are copied into a fresh folder under the temp path so the manifest's
            // version can be edited without touching the built copy; the Guid keeps each case's
            // folder apart.
            string resources = Path.Combine(Path.GetTempPath(), "ixnefen-res-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(resources, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "Resources"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            string manifest = Path.Combine(resources, "AndroidManifest.xml");
            // Only versionName="1.0.0" is replaced, so 0.9.9 must show the version dialog and
            // 1.0.0 must not, against the store version the server gives.
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("versionName=\"1.0.0\"", "versionName=\"" + installed + "\""));

            string screen = Start(resources);
            Assert.Equal(shown, screen.Contains("dialog CustomAppVersionDialog"));
            if (shown)
            {
                Run("dialog 不再提醒");
                // 不再提醒 must store the no-remind flag that LoadIsUpdateVersionNoRemind reads back
                // as true.
                Assert.True(App.LoadIsUpdateVersionNoRemind());
            }
        }

        [Fact]
        public void ResumeSyncsTheSearchSettingsAndReportsPageViewsAndPermissionsAreAskedOnce()
        {
            // Started without GrantAll, yet ReadPhoneState must end up granted.
            session.Start(new DroidOptions());
            Assert.Contains(Android.Manifest.Permission.ReadPhoneState, AndroidHost.Granted);
            // Page views logged before this point are skipped, so only views caused by this test
            // are checked.
            int views = TestServer.Server.PageViews.Count;
            AndroidHost.Invoke(() => App.OnMenuItemClick(AndroidHost.Top, 1));
            Run("screen");
            Assert.Contains(TestServer.Server.PageViews.Skip(views), v => v["url"] == Consts.kBdScreenHouseList && v["referrer"] == "None");
            AndroidHost.Invoke(() => App.ReportBigData(new BigData(Consts.kBdLogType_PageView, "")));
            Run("screen");
            List<string> ivs = TestServer.Server.PageViews.Skip(views).Select(v => v["iv"]).ToList();
            Assert.True(ivs.Count >= 2);
            // Each report must carry a distinct iv, so every logged view has its own.
            Assert.Equal(ivs.Count, ivs.Distinct().Count());

            using (MessageInbox inbox = new MessageInbox())
            {
                var settings = inbox.On<System.Json.JsonValue>(Consts.N_GET_SEARCH_SETTINGS_OK);
                ASRequestManager.Instance().DoGetSettingsRequest(App.LoadOneSignalPlayerId(), "android");
                // The settings fetched for this device's player id must come back with county 台北市.
                Assert.Equal("台北市", (string)MessageInbox.Wait(settings)["output"]["county"]);
            }

            AndroidHost.Granted.Clear();
            AndroidHost.Invoke(() => App.OnMenuItemClick(AndroidHost.Top, 0));
            Run("screen");
            // After the granted list is cleared, opening another page must not ask again, so the
            // list stays empty.
            Assert.Empty(AndroidHost.Granted);
        }

        [Fact]
        public void ContactsFavouritesAndHistoryAreKeptWithTheirLimits()
        {
            Start();
            MainApplication app = App;
            app.AddContact(new ASContact { name = "王小明", phone = "0912345678", nickname = "" });
            app.AddContact(new ASContact());
            app.AddContact(new ASContact { name = "李大華", phone = "0922000111", nickname = "阿華" });
            app.RemoveContact(0);
            app.RemoveContact(5);
            // Trace: if the empty contact had been kept, removing index 0 would leave it ahead of
            // 李大華, so the result requires it dropped; index 5 is past the end and must change
            // nothing.
            Assert.Equal(new[] { "李大華" }, app.LoadContacts().Select(c => c.name));

            ASHbHouse house = (ASHbHouse)ASRequestManager.Instance().GetHouseList()[0];
            MainApplication.AddFavorite(app, house);
            MainApplication.AddFavorite(app, house);
            // Adding the same house twice must keep it once, and removing it must leave the
            // favourites empty.
            Assert.Single(MainApplication.LoadFavorites(app));
            MainApplication.RemoveFavorite(app, house);
            Assert.Empty(MainApplication.LoadFavorites(app));

            for (int i = 0; i < 101; i++)
            {
                app.AddHistory(app, new ASHbHouse { uid = "H" + i });
            }
            app.AddHistory(app, new ASHbHouse { uid = "H50" });
            List<ASHb> history = app.LoadHistories(app);
            Assert.Equal(100, history.Count);
            // 101 houses H0 to H100 are cut to the newest 100, dropping H0; adding H50 again moves
            // it to the front without growing the list, giving H50, H100, H99.
            Assert.Equal(new[] { "H50", "H100", "H99" }, history.Take(3).Select(h => h.uid));
            Assert.DoesNotContain(history, h => h.uid == "H0");
        }
    }
}
